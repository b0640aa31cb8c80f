/*
 * Plays a level-up effect. The effect object turns by mAddRoll degrees every frame, one sound
 * plays on Start and a second plays once about 0.3 seconds later, and a button press is stored for
 * polling through isClick.
 */
using UnityEngine;

public class QuestResultLevelUpScript : MonoBehaviour 
{
	public Transform		mEffectObj;
	public UILabel			mLabelRank;

	private float			mRoll = 0.0f;
	public float			mAddRoll = 0.0f;
	private float			mCount = 0.3f;
	private bool			mIsClick = false;

	void Start()
	{
		GameContext.instance.playSE(AudioDB.Category.Game, 30);
	}

	// Update is called once per frame
	void Update () 
	{
		mRoll += mAddRoll;
		mEffectObj.localEulerAngles = new Vector3(0.0f, 0.0f, mRoll);

		if( mCount > 0 )
		{
			mCount  -= Time.deltaTime;

			if( mCount < 0 )
			{
				GameContext.instance.playSE(AudioDB.Category.Game, 29);
			}
		}
	}

	public void setText(string txt)
	{
		mLabelRank.text = txt;
	}

	public void OnClickButton()
	{
		mIsClick = true;
	}

	public bool isClick()
	{
		return mIsClick;
	}
}
