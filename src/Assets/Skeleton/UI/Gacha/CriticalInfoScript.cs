/*
 * Shows how many turns remain until a critical hit, from the player stats; isDispEnd turns true
 * once Update has used up mCount's 2 seconds, counted from the first frame rather than from init.
 */
using UnityEngine;

public class CriticalInfoScript : MonoBehaviour {
	
	public UILabel mInfoText;

	void Start ()
	{
	}

	void Update ()
	{
		mCount -= Time.deltaTime;
		if( mCount<0 )
		{
			mIsDispEnd = true;
		}
	}

	//表示
	public void init()
	{
		mInfoText.text = "あと"+GameContext.instance.mPlayerStat.mCriticalInfoTurn.ToString()+"ターンでクリティカル";
	}

	//表示が終わったか
	public bool isDispEnd()
	{
		return mIsDispEnd;
	}

	private bool mIsDispEnd = false;
	private float mCount=2;
}
