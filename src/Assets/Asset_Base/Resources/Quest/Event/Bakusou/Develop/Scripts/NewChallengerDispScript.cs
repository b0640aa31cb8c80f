using UnityEngine;

/// <summary>
/// Restores the texture's uvRect, size and position, taken in Awake, once resetCount seconds have
/// passed.
/// </summary>
public class NewChallengerDispScript : MonoBehaviour {
	/// <summary>
	/// 表示するテクスチャ
	/// </summary>
	public UITexture		mTexture;

	private Rect			mRect;
	private int				mWidth;
	private int				mHeight;

	public float resetCount = 1.0f;

	/// //////////////////////////////// ///
	/// Unityイベント
	/// //////////////////////////////// ///
	// Use this for initialization
	void Awake() {
		mRect = mTexture.uvRect;
		mWidth = mTexture.width;
		mHeight = mTexture.height;
	}
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// After the count goes negative this block no longer runs, so the restore happens at most
		// once.
		if( 0.0f < resetCount ) {
			resetCount -= Time.deltaTime;
			if( 0.0f > resetCount ) {
				mTexture.uvRect = mRect;
				mTexture.width = mWidth;
				mTexture.height = mHeight;
				mTexture.gameObject.transform.localPosition = Vector3.zero;
			}
		}
	}
}
