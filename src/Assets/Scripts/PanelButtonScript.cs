/*
 * A base panel button. A click handler records which choice was pressed and sets mIsClick, and the
 * next Update acts on it through exUpdate, which subclasses may override. The default exUpdate
 * jumps to mJumpStat or builds a panel from mChildTrans, then init clears the click. If the guide
 * has started and a system data update is reserved, it only sets mSystemDataUpdate and leaves the
 * click pending.
 */
using System;
using UnityEngine;

[Serializable]
public class PanelButtonState
{
	public PanelState._Stat	mStat;
	public bool		mIsOpen = true;
	public bool		mIsNew = true;
	public int		mIndex = -1;
	public string[]	mValue;
	
	public int questMstID
	{
		// Parses mValue[1], which throws if the entry is missing or not numeric.
		get { return int.Parse( mValue[ 1 ] ); }
	}
}

public class PanelButtonScript : MonoBehaviour{
	public PanelButtonState	mPanelButtonState;
	public PanelState._Stat	mJumpStat;

	public bool				mIsClick;
	public Transform		mChildTrans;
	public Vector2			mBias;

	public badgeStat		mBadgeStat;
	public int mDecideID = -1;

	void Awake(){
	}

	// Use this for initialization
	void Start(){
		init();
	}

	public void init(){
		mIsClick = false;
		mBadgeStat.init( mPanelButtonState.mStat );
		exInit();
	}
	public virtual void	exInit(){}

	// Update is called once per frame
	void Update(){
		mBadgeStat.update();
		exUpdate();
	}
	public virtual void	exUpdate(){

		if( mIsClick ){
			
			bool guidStart = true;
			// The guide counts as started only when the GuideStart key exists and holds a non-zero
			// value.
			if( PlayerPrefs.HasKey( "GuideStart" ) == false ){
				guidStart = false;
			}else if( PlayerPrefs.GetInt( "GuideStart" ) == 0 ){
				guidStart = false;
			}
			
			if( GameContext.instance.mSystemDataUpdateReserve && guidStart == true ){
				// オープニング後取得に変更.
				GameContext.instance.mSystemDataUpdate = true;
			}else{
				if( mJumpStat != PanelState._Stat.NONE ){
					GameContext.instance.getMainScreenScript().jumpPanel( mJumpStat );
				}else{
					GameContext.instance.getMainScreenScript().makePanel( mChildTrans , null );
				}
				init();
			}
		}
	}
	
	public void OnClickSelect00()
	{
		mDecideID = 0;
		mIsClick = true;
	}

	public void OnClickSelect01()
	{
		mDecideID = 1;
		mIsClick = true;
	}

	public void OnClickSelect02()
	{
		mDecideID = 2;
		mIsClick = true;
	}

	public void OnClickSelect03()
	{
		mDecideID = 3;
		mIsClick = true;
	}

	public void OnClickSelect04()
	{
		mDecideID = 4;
		mIsClick = true;
	}

	public void setChildTrans( Transform trans )
	{
		mChildTrans = trans;
	}
	
	public Vector2 getBias()
	{
		Vector2 result = mBias;
		// Even indices flip the bias, so index 0 or 2 gives -mBias while odd ones give mBias. The
		// default -1 counts as odd.
		if( ( mPanelButtonState.mIndex & 1 ) == 0 )
		{
			result *= -1;
		}
		
		return result;
	}
}
