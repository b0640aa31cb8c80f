/*
 * Tracks the player's state for one run: life and death, score, coins, balls, turns, fever values,
 * drop items, event box flags and the current StageID. initStatus resets this state from
 * GameStatic and GameContext values. saveData and loadData mirror most fields to PlayerPrefs under
 * "PL_" keys so a run can be resumed. The pin string is handled separately under "TGT_Data", and
 * loadData reads it as well.
 */
using UnityEngine;
using System;

[System.Serializable()]
public class PlayerStat
{	
	/// <summary>
	/// JsonField attributes map these fields to short JSON keys.
	/// </summary>
	[JsonField( "ft",typeof(bool) )]
	public bool    mFirtstTime = false;
	[JsonField( "nm",typeof(String) )]
	public String  mUserName = "なまえ";
	[JsonField( "dk",typeof(String) )]
	public bool    mEncountBattle = false;
	public bool    mIsDead = false;
	public bool    mIsLastBattle = false;
	public int     mScore = 0;
	public int     mCoin = 0;
	public int     mBall = 0;
	public int     mTurn  = 0;
	public int     mEnemyNum = 0;
	public int     mLastShotTurn = 0;
	public int     mEventPointBoxIndex = 0;
	public string  mEventPointGetList = string.Empty;
	public float   mLife = 0.0f;
	public float   mBaseLife = 0.0f;
	public float   mPlayTime = 0.0f;
	public float   mVsLimitTime = 0.0f;
	public float   mAttackPoint = 0.0f;
	public int     mDropItemNum = 0;
	public int[] mDropItem = null;
	
	public float   mFeverPower = 0.0f;
	public float   mFeverCount = 0.0f;
	
	[JsonField( "er",typeof(String) )]
	public String        error_mess = string.Empty;
	public string        mTargetResumeStr = string.Empty;
	public bool          mIsNoDamageMode = true;
	public StageID      mStageID = new StageID();
	
	public int           mFeverSlotDecideID = -1;
	public int           mFeverPer = 1;
	
	public Color         mFeverDecideColor = Color.white;
	
	public int     mCriticalInfoTurn = 0;
	public bool    mIsBreak = false;
	public bool    mIsFever = false;
	public bool    mIsCritical = false;
	
		
	public PlayerStat () {}

	public void initStatus()
	{
		mEncountBattle = false;
		mLife = 0.0f;
		mBaseLife = 0.0f;
		mIsDead = false;
		mIsNoDamageMode = true;
		isLastBattle = false;
		mPlayTime = 0.0f;
		// The versus time limit and the starting fever power come from GameStatic.
		mVsLimitTime = GameStatic.instance.mVSTimeLimit;
		mScore = 0;
		mCoin = 0;
		mBall = 0;
		mDropItemNum = 0;
		mFeverPower = GameStatic.instance.mFeverPower;
		mFeverCount = 0;
		mTurn = 0;
		mEnemyNum = 0;
		mLastShotTurn = 0;
		mIsFever = false;
		mEventPointBoxIndex = 0;
		int n = 0;
		// The event box list is cleared on GameContext's shared PlayerStat and sized to the number
		// of box parameters. With no parameters, it is left as it was.
		if (GameContext.instance.mBakusouEventTresureBoxParam != null)
		{
			n = GameContext.instance.mBakusouEventTresureBoxParam.mParam.Count;
			GameContext.instance.mPlayerStat.clearEventPointGetList(n);
		}
		mFeverSlotDecideID = -1;
		mAttackPoint = 0.0f;
		mStageID.init();
	}

	public void loadStatus()
	{
		loadData();
		// The clear state is reset after restoring, so a resumed run starts at _RETIRE.
		mStageID.init();
	}
			
	public float Life
	{
		get{return mLife;}
		// Caps the value at BaseLife but sets no lower bound. Values at or below zero are handled
		// in AddDamage.
		set
		{
			float newLife = value;
			if (newLife > mBaseLife)
			{
				newLife = mBaseLife;			
			}
			mLife = newLife;
		}
	}

	public float BaseLife
	{
		get{return mBaseLife;}
		set{mBaseLife = value;}
	}	
	
	public bool isDead
	{
		get{return mIsDead;}
		set{mIsDead = value;}
	}
	
	public bool NoDamageMode
	{
		get{return mIsNoDamageMode;}
		set{mIsNoDamageMode = value;}
	}
	
	public bool EncountBattle
	{
		get{return mEncountBattle;}
		set{mEncountBattle = value;}
	}
	
	public bool isLastBattle
	{
		get{return mIsLastBattle;}
		set{mIsLastBattle = value;}
	}
	
	public void setLife()
	{
		// BaseLife is set before Life because the Life setter caps at BaseLife. In the reverse
		// order, the old cap would apply.
		float calcLife = GameContext.instance.mMemberData._lifeAll;
		BaseLife = calcLife;
		Life = calcLife;
	}
	
	
	public void AddDamage(float pow)
	{
		// In no-damage mode, which initStatus turns on, damage is ignored entirely.
		if (!mIsNoDamageMode)
		{
			Life -= pow;
			bool tut = GameContext.instance.mPlayerData.TutorialEnd;
			// Before the tutorial ends, lethal damage leaves 1 life: 10 life taking 15 gives -5,
			// which becomes 1. After the tutorial, the same hit sets life to 0 and marks the
			// player dead.
			if ( (!tut) && (Life <= 0.0f) )
			{
				Life = 1.0f;
			}
			
			if (Life <= 0.0f)
			{
				Life = 0.0f;
				mIsDead = true;
			}
		}
	}
	
	public void addLife( float pow )
	{
		// Healing goes through the Life setter, so the result never exceeds BaseLife.
		Life += pow;
	}
	
	// add Score
	public void addScore(int _score)
	{
		mScore += _score;
	}
	
	public int _score
	{
		get{return mScore;}
	}
	
	// add coin
	public void addCoin(int _coin)
	{
		mCoin += _coin;
	}
	
	public int _coin
	{
		get{return mCoin;}
	}	
	
	//アタックポイント.
	public void addAttackPoint( float _point )
	{
		mAttackPoint += _point;
	}
	
	public void clearAttackPoint()
	{
		mAttackPoint = 0.0f;
	}
	
	// add Ball
	public void addBall(int _ball)
	{
		mBall += _ball;
	}
	
	public int _ball
	{
		get{return mBall;}
	}	
	
		
	public void addDropItemNum(int _item)
	{
		mDropItemNum += _item;
	}
	
	public int _dropItemNum
	{
		get{return mDropItemNum;}
	}
	
	public void setDropItem( int[] item )
	{
		if (mDropItem != null)
		{
			mDropItem = null;
		}
		
		mDropItem = new int[item.Length];
		
		// Keeps a reference to the caller's array. The PlayerPrefs copy joins the IDs with no
		// separator, so {3, 12} is saved as "312".
		mDropItem = item;
		
		string con = string.Empty;
		
		for (int i = 0, num = mDropItem.Length;num > i;i++)
		{
			string conStr = mDropItem[i].ToString();
			con += conStr;
		}
		
		PlayerPrefs.SetString ("PL_DropItem",con);
	}
		
	public int getDropItem(int id)
	{
		int itemid = 0;
		// An ID at or beyond the array length returns 0.
		if (mDropItem.Length > id)
		{
			itemid = mDropItem[id];
		}
		return itemid;
	}
	
	
	public float _feverPower
	{
		get{return mFeverPower;}
		set{mFeverPower = value;}
	}
	
	public float _feverCount
	{
		get{return mFeverCount;}
		set{mFeverCount = value;}
	}
	
	public int _turn
	{
		get{return mTurn;}
		set{mTurn = value;}
	}
	
	public int _enemyNum
	{
		get{return mEnemyNum;}
		set{mEnemyNum = value;}
	}
	
	public int _lastShotNum
	{
		get{return mLastShotTurn;}
		set{mLastShotTurn = value;}
	}
	
	public bool isVsLimit()
	{
		bool lret = false;
		if (GameContext.instance.mPlayerStat.mStageID.mode == StageID.MODE.MODE_VS_BATTLE) {
			// Each call subtracts one frame's time. Once the time drops below 0, it is held at 0
			// and every later call returns true.
			mVsLimitTime -= Time.deltaTime;
			if (0.0f > mVsLimitTime) {
				mVsLimitTime = 0.0f;
				lret = true;
			}
		}
		return lret;
	}
	
	public bool _IsFever
	{
		get{return mIsFever;}
		// Turning fever on or off also resets the slot decision ID to -1.
		set{mIsFever = value;_FeverSlotDecideID = -1;}
	}
	
	public int _FeverSlotDecideID
	{
		get{return mFeverSlotDecideID;}
		set{mFeverSlotDecideID = value;}
	}
	public int _EventPointBoxIndex
	{
		get{return mEventPointBoxIndex;}
		set{mEventPointBoxIndex = value;}
	}
	public string _EventPointGetList
	{
		get{return mEventPointGetList;}
		set{mEventPointGetList = value;}
	}
	
	/// <summary>
	/// Builds one "C" per box, so 3 gives "CCC". Each character is later either "O" or "C".
	/// </summary>
	public void clearEventPointGetList(int num)
	{
		string strBuf = string.Empty;
		for(int i=0; i<num; i++ )
		{
			strBuf += "C";
		}
		_EventPointGetList = strBuf;
	}
	
	public void loadEventPointGetList()
	{
		mEventPointGetList = PlayerPrefs.GetString("PL_EventPointGetList");
		// Applies each stored flag to the box parameter at the same position in GameContext.
		// mParam therefore needs at least as many entries as the string has characters.
		for (int i=0, n=mEventPointGetList.Length; n>i; i++ )
		{
			bool isOpen = getEventPointGetList(i);
			GameContext.instance.mBakusouEventTresureBoxParam.mParam[i].SetOpen(isOpen);
		}
	}
	public void setEventPointGetList(int id, bool _isOpen)
	{
		// Rebuilds the string at the same length. Setting id 1 to true on "CCC" gives "COC", and
		// an id outside the string changes nothing.
		int n = mEventPointGetList.Length;
		
		string strBuf = string.Empty;
		for(int i=0; i<n; i++ )
		{
			bool isOpen = getEventPointGetList(i);
			if (i == id)
			{
				isOpen = _isOpen;
			}
			strBuf += isOpen ? "O" : "C";
		}
		mEventPointGetList =	strBuf;
	}
	public bool getEventPointGetList(int id)
	{
		bool isOpen = false;
		// Positions beyond the string read as closed.
		if (mEventPointGetList.Length > id)
		{
			isOpen = (mEventPointGetList[id].ToString() == "O") ? true : false;
		}
		return isOpen;
	}
	
	public void saveData()
	{
		// Bools are stored as 1 or 0, and loadData treats only 1 as true. mIsFever, mIsBreak,
		// mFeverSlotDecideID, mFeverPer and the drop item IDs are not written here.
		PlayerPrefs.SetInt("PL_IsDead",  mIsDead ? 1 : 0);
		PlayerPrefs.SetInt("PL_IsNoDamageMode",  mIsNoDamageMode ? 1 : 0);
		PlayerPrefs.SetInt("PL_IsLastBattle",  mIsLastBattle ? 1 : 0);
		PlayerPrefs.SetInt("PL_EncountBattle",  mEncountBattle ? 1 : 0);
		PlayerPrefs.SetInt("PL_Score",  mScore );
		PlayerPrefs.SetInt("PL_Coin",  mCoin );
		PlayerPrefs.SetInt("PL_Ball",  mBall );
		PlayerPrefs.SetInt("PL_Turn",  mTurn );
		PlayerPrefs.SetInt("PL_EnemyNum",  mEnemyNum );
		PlayerPrefs.SetInt("PL_LastShotTurn",  mLastShotTurn );
		PlayerPrefs.SetInt("PL_EvBoxIndex",  mEventPointBoxIndex );
		PlayerPrefs.SetString("PL_EventPointGetList",  mEventPointGetList );
		// Only the drop item count is saved here. The item IDs go to a separate key in
		// setDropItem.
		PlayerPrefs.SetInt("PL_DropItemNum",  mDropItemNum );
		
		PlayerPrefs.SetFloat("PL_Life",  mLife );
		PlayerPrefs.SetFloat("PL_BaseLife",  mBaseLife );
		PlayerPrefs.SetFloat("PL_PlayTime",  mPlayTime );
		PlayerPrefs.SetFloat("PL_VsLimitTime",  mVsLimitTime );
		
		PlayerPrefs.SetFloat("PL_AttackPoint",  mAttackPoint );
		PlayerPrefs.SetFloat("PL_FeverPower",  mFeverPower );
		PlayerPrefs.SetFloat("PL_FeverCount",  mFeverCount );
		
		PlayerPrefs.SetInt("PL_CriticalInfoTurn",  mCriticalInfoTurn );
		PlayerPrefs.SetInt("PL_IsCritical",  mIsCritical ? 1 : 0);
	}
		
	public void loadData()
	{
		mIsDead = (PlayerPrefs.GetInt("PL_IsDead") == 1) ? true : false;
		mIsNoDamageMode = (PlayerPrefs.GetInt("PL_IsNoDamageMode") == 1) ? true : false;
		mIsLastBattle = (PlayerPrefs.GetInt("PL_IsLastBattle") == 1) ? true : false;
		mEncountBattle = (PlayerPrefs.GetInt("PL_EncountBattle") == 1) ? true : false;
		mScore = PlayerPrefs.GetInt("PL_Score" );
		mCoin = PlayerPrefs.GetInt("PL_Coin" );
		mBall = PlayerPrefs.GetInt("PL_Ball" );
		mTurn = PlayerPrefs.GetInt("PL_Turn" );
		mEnemyNum = PlayerPrefs.GetInt("PL_EnemyNum" );
		mLastShotTurn = PlayerPrefs.GetInt("PL_LastShotTurn" );
		mEventPointBoxIndex = PlayerPrefs.GetInt("PL_EvBoxIndex" );
		mEventPointGetList = PlayerPrefs.GetString("PL_EventPointGetList");
		mDropItemNum = PlayerPrefs.GetInt("PL_DropItemNum" );
		mLife = PlayerPrefs.GetFloat("PL_Life" );
		mBaseLife = PlayerPrefs.GetFloat("PL_BaseLife" );
		mPlayTime = PlayerPrefs.GetFloat("PL_PlayTime" );
		mVsLimitTime = PlayerPrefs.GetFloat("PL_VsLimitTime" );
		
		mAttackPoint = PlayerPrefs.GetFloat("PL_AttackPoint" );
		mFeverPower = PlayerPrefs.GetFloat("PL_FeverPower" );
		mFeverCount = PlayerPrefs.GetFloat("PL_FeverCount" );
		
		mCriticalInfoTurn = PlayerPrefs.GetInt("PL_CriticalInfoTurn" );
		mIsCritical = (PlayerPrefs.GetInt("PL_IsCritical") == 1) ? true : false;
		
		// The pin string is read here too, although only savePinData writes it.
		loadPinData ();
	}
	
	public void savePinData()
	{
		PlayerPrefs.SetString( "TGT_Data", mTargetResumeStr );
	}
	
	public void loadPinData()
	{
		mTargetResumeStr = PlayerPrefs.GetString( "TGT_Data" );
	}
	
	public void celanPinStringData()
	{
		// Clears only the in-memory string. The saved "TGT_Data" value stays until savePinData
		// runs or Config.defaultSet deletes it.
		mTargetResumeStr = string.Empty;
	}
}
