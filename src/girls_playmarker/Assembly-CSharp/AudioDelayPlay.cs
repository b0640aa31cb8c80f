using UnityEngine;

/// <summary>
/// 遅れ再生Audio
/// </summary>
public class AudioDelayPlay : MonoBehaviour
{
	public float			mCount;	/// 再生までの時間
	public AudioDB.Game		mSE;	/// 再生するSE

	/// <summary>
	/// 毎フレーム更新
	/// </summary>
	void Update()
	{
		mCount -= Time.deltaTime;

		if (mCount < 0.0f)
		{
			GameContext.instance.playSE(AudioDB.Category.Game, (int)mSE);
			// Removes only this component; the GameObject stays and the SE plays once.
			Destroy(this);
		}
	}
}
