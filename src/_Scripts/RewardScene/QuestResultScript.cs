/*
 * Runs the result screen shown after a quest or a VS battle. It does this through methods named
 * after PlayMaker states: each Enter/Update reports an outcome string with send() to choose the
 * next state. A second, inner Util.Mode machine runs the timed animations, stepped once per frame
 * from Update through its MODE_*_Init/Proc methods. On the quest path, stars are judged against
 * area limits, then zeni counts up, then the reward items are looped over. On the VS path, labels
 * are filled from the battle end data, effect objects are revealed one by one, battle points count
 * up, and a grade-up popup may follow. The phases share mCount as a countdown in seconds and
 * mItemID as a cursor reused by several loops.
 */
using System.Collections;
using UnityEngine;
using PlayMaker;

using DATA_TABLE_CACHE;

using DataTable;
using SERVER_PARAMETER_CACHE;
using Ionic.Zlib;

using Quest2DResult;
using GoGacha;

public class QuestResultScript :PlayMakerCustom.ActionBase
{
	//Quest
	public starDisp[] mStarts = new starDisp[3];
	public GameObject mButtonObj;
	public GameObject mCardItemObj;
	public GameObject mItemObj;
	public GameObject mResultQuestObj;
	public GameObject mResultVSBattleObj;
	/// <summary>
	/// Stars earned in the quest result: 1 to 3 when area data is found, 0 otherwise. Reaching 3
	/// leads to the complete effect.
	/// </summary>
	int mTotalStars = 0;

	//VSBttle
	public UILabel[] mLabelVS;
	/// <summary>
	/// Format templates read from mLabelVS before the labels are overwritten. Label 6 is
	/// re-formatted every frame of the point count-up and needs its original template, not the text
	/// already formatted.
	/// </summary>
	string[] mLabelTextVS;
	public UILabel mLavelVSrevenge;
	public UILabel mLavelVSresque;
	
	//Zeni
	public UILabel mLabelZeni;
	public GameObject mLabelZeniObj;
	public Util.CountUp mZeniCountUp;

	//Item
	public Transform mHolder;	
	public NewComerScript mNewComerScript;

	QuestEndData.ItemData mItemData = new QuestEndData.ItemData();
	/// <summary>
	/// Copy of the reward items, filled in GameMode_Update only when the count is above zero;
	/// otherwise it stays null.
	/// </summary>
	QuestEndData.ItemData[] mItemList;
	int mItemListNum;
	/// <summary>
	/// Shared cursor: an index into the effect lists during the VS animation, then into mItemList
	/// and mItemObjList during the item loops.
	/// </summary>
	int mItemID;
	_Card.CardData mCardData = new _Card.CardData();
	Item.ItemAssetMstData mItemAsset = new Item.ItemAssetMstData();
	/// <summary>
	/// Loader for card thumbnails in TextureLoadCoroutine. OnDestroy releases it if it is still
	/// set; the item and new-card coroutines use their own local loaders with the same name.
	/// </summary>
	AssetBundleManager.AssetBundleLoading mAbls = new AssetBundleManager.AssetBundleLoading();
	
	public UILabel mLabelUseBall;
	public UILabel mLabelGetScore;
	public GameObject[] mItemObjList;
	
	//Effective
	public GameObject[] mEffectiveObjectList00;
	public GameObject[] mEffectivePointObjectList;
	public GameObject[] mEffectiveObjectList01;
	public GameObject mCompleteObject;
	
	public TweenRotation mTweenRotateNavio;
	public Util.CountUp mPointCountUp;
	
	bool isRevenge;
	bool isResque;
	public GameObject[] mBattleType;

	enum MODE
	{
		MODE_WAIT = 0,
		MODE_DISP_WAIT,
		MODE_DISP_STAR00Calc,
		MODE_DISP_STAR00,
		MODE_DISP_STAR01Calc,
		MODE_DISP_STAR01,
		MODE_DISP_STAR02Calc,
		MODE_DISP_STAR02,
		MODE_DISP_COMPLETE,
		MODE_DISP_ZENI,
		MODE_DISP_ZENICalc,
		MODE_DISP_EFFECTIVE_00,
		MODE_DISP_POINT_MOVE,
		MODE_DISP_POINT,
		MODE_DISP_EFFECTIVE_01,
	} ;	
	/// <summary>
	/// Inner animation machine. It starts in MODE_WAIT, whose callbacks do nothing, until a Disp_*
	/// state sets an animation mode.
	/// </summary>
	Util.Mode<QuestResultScript, MODE> m_mode;
	void Awake() 
	{
		m_mode = new Util.Mode<QuestResultScript, MODE>(this);
		m_mode.Set(MODE.MODE_WAIT);
	}
	
	void Start()
	{
		// Both result panels start hidden; Disp_Quest_Enter or Disp_VSBattle_Enter later shows
		// only the one for the current mode.
		if(mResultQuestObj){
			mResultQuestObj.SetActive(false);
		}
		if(mResultVSBattleObj){
			mResultVSBattleObj.SetActive(false);
		}
		mLabelZeniObj.SetActive(false);
	}
	/// <summary>
	/// Countdown in seconds. Each phase sets it, and its Proc waits until it drops below zero. It
	/// is never clamped, so it keeps falling while idle.
	/// </summary>
	float mCount = 0;
	void Update()
	{
		// The timer is reduced before Proc runs, so a Proc sees the time left after this frame.
		mCount -=Time.deltaTime;
		m_mode.Proc();
		dialogDisp();
	}
	
	void dialogDisp()
	{
	}
	
	//終了时的完成
	void  OnDestroy () 
	{
		StopAllCoroutines();
		if (null != mAbls) {
			AssetBundleManager.Release(mAbls);
			mAbls = null;
		}
	}

	#region init

	public void Init_Enter()
	{
	}

	public void Init_Update()
	{
		// Nothing to prepare, so the state completes on its first update.
		send("ok");
	}

	public void Init_Exit()
	{
	}

	/// <summary>
	/// Copies the reward list for the current mode, then sends the mode string so the FSM branches
	/// to the quest or VS display. For any other mode the list stays untouched and mItemListNum
	/// keeps its earlier value, 0 by default.
	/// </summary>
	public void GameMode_Update()
	{
		switch( GameContext.instance.getGameMode() )
		{
		case StageID.MODE.MODE_QUEST:
				mItemListNum = GameContext.instance.mQuestEndData.ItemListNum;
				if(0 < mItemListNum)
				{
					mItemList = new QuestEndData.ItemData [mItemListNum];
					GameContext.instance.mQuestEndData.ItemList.CopyTo(mItemList,0);
				}
			break;
		case StageID.MODE.MODE_VS_BATTLE:
				mItemListNum = GameContext.instance.mBattleEndData.ItemListNum;
				if(0 < mItemListNum)
				{
					mItemList = new QuestEndData.ItemData [mItemListNum];
					GameContext.instance.mBattleEndData.ItemList.CopyTo(mItemList,0);
				}
				break;
		}

		string mode = GameContext.instance.getGameModeString();
		send( mode );
	}

	void setDelaySE(AudioDB.Game _se)
	{
		// Each call adds a new AudioDelayPlay component, which plays the sound 0.125 s later.
		AudioDelayPlay audio = gameObject.AddComponent("AudioDelayPlay") as AudioDelayPlay;
		audio.mCount = 0.125f;
		audio.mSE = _se;
	}

	/// <summary>
	/// Star 0 is always lit. Star 1 is lit when balls used stay at or under the area's ball limit,
	/// star 2 when the score reaches the score limit. Example: limit 10 with 10 balls used gives
	/// the star, 11 does not. Score limit 1000 with score 1200 gives it, so the total is 3.
	/// </summary>
	public void Disp_Quest_Enter()
	{
		mTotalStars = 0;

		int questMstID = GameContext.instance.QuestMstID;
		QuestAreaData areaData = GameContext.instance.GetQuestAreaData(GameContext.instance.mQuestCategory,questMstID);
		if(areaData != null){
			bool isEffectiv = true;
			mStarts[0].init(isEffectiv,0);
			mTotalStars++;
			
			bool isBall = false;
			int ballQualify = areaData.mBallQualify;
			int ball = GameContext.instance.mPlayerStat._ball;
			if(ballQualify >= ball){
				isBall = true;
				mTotalStars++;
			}
			mStarts[1].init(isBall,ball);
			
			// The label's own text serves as the format template, with {0} taking the limit. This
			// overwrites the template, so a second call would find no placeholder.
			mLabelUseBall.text = string.Format(mLabelUseBall.text,ballQualify.ToString());

			bool isScore = false;
			int scoreQualify = areaData.mScoreQualify;
			int score = GameContext.instance.mPlayerStat._score;
			if(score >= scoreQualify){
				isScore = true;
				mTotalStars++;
			}

			mStarts[2].init(isScore,score);
			mLabelGetScore.text = string.Format(mLabelGetScore.text,scoreQualify.ToString());
		}

		if(mResultQuestObj){
			mResultQuestObj.SetActive(true);
		}
		GameContext.instance.playSE(AudioDB.Category.Game,22);

		m_mode.Set(MODE.MODE_DISP_WAIT);		
	}

	/// <summary>
	/// Converts 60 fps frame counts to seconds: 60 frames is 1 s, 30 is 0.5 s, 15 is 0.25 s.
	/// </summary>
	float _IntToFrame = 1/60f;

	public void MODE_DISP_WAIT_Init()
	{
		// One second pause before the first star appears.
		mCount = 60*_IntToFrame;
	}
	public void MODE_DISP_WAIT_Proc()
	{
		if(0 > mCount){
			m_mode.Set(MODE.MODE_DISP_STAR00Calc);			
		}
	}

	public void MODE_DISP_STAR00Calc_Init()
	{
		mStarts[0].dispStart();

		mCount = 15*_IntToFrame;

		if(mStarts[0].mIsDisp)
		{
			setDelaySE(AudioDB.Game.SE_enemy_turn_info);
		}
	}

	public void MODE_DISP_STAR00Calc_Proc()
	{
		mStarts[0].Update();
		if(0 > mCount){
			m_mode.Set(MODE.MODE_DISP_STAR00);	
			// This 0.5 s hold is set after the mode change because MODE_DISP_STAR00 has no Init of
			// its own to set it.
			mCount = 30*_IntToFrame;
		}

	}

	public void MODE_DISP_STAR00_Proc()
	{
		if(0 > mCount){
			m_mode.Set(MODE.MODE_DISP_STAR01Calc);			
		}
	}

	public void MODE_DISP_STAR01Calc_Init()
	{
		mCount = 15*_IntToFrame;
		// The star's number count-up gets the same 0.25 s as this phase, so it finishes when the
		// phase ends.
		mStarts[1].setTime(mCount);
		mStarts[1].dispStart();

		if(mStarts[1].mIsDisp)
		{
			setDelaySE(AudioDB.Game.SE_enemy_turn_info);
		}
	}

	public void MODE_DISP_STAR01Calc_Proc()
	{
		mStarts[1].Update();
		mStarts[1].CountUp();

		if(0 > mCount){
			m_mode.Set(MODE.MODE_DISP_STAR01);	
			mCount = 30*_IntToFrame;
		}
	}
	
	public void MODE_DISP_STAR01_Proc()
	{
		if(0 > mCount){
			m_mode.Set(MODE.MODE_DISP_STAR02Calc);			
		}
	}
	
	public void MODE_DISP_STAR02Calc_Init()
	{
		mCount = 15*_IntToFrame;
		mStarts[2].setTime(mCount);
		mStarts[2].dispStart();
		if(mStarts[2].mIsDisp)
		{
			setDelaySE(AudioDB.Game.SE_enemy_turn_info);
		}
	}
	
	public void MODE_DISP_STAR02Calc_Proc()
	{
		mStarts[2].Update();
		mStarts[2].CountUp();

		if(0 > mCount){
			m_mode.Set(MODE.MODE_DISP_STAR02);	
			mCount = 30*_IntToFrame;
		}
	}
	
	public void MODE_DISP_STAR02_Proc()
	{
		if(0 > mCount){
			// All three stars lead to the complete effect. Otherwise the Navio tween starts here,
			// the inner machine idles, and the FSM moves on.
			if (3 <= mTotalStars) {
				m_mode.Set(MODE.MODE_DISP_COMPLETE);
			} else {
				mTweenRotateNavio.enabled = true;
				m_mode.Set(MODE.MODE_WAIT);
				send("ok");
			}
		}
	}

	public void MODE_DISP_COMPLETE_Init()
	{
		mCompleteObject.SetActive(true);

		// The complete banner is held for 1.25 s before the FSM continues.
		mCount = 1.25f;
		setDelaySE(AudioDB.Game.SE_success);

	}
	
	public void MODE_DISP_COMPLETE_Proc()
	{
		if(0 > mCount){
			mTweenRotateNavio.enabled = true;
			m_mode.Set(MODE.MODE_WAIT);
			send("ok");
		}
	}

	/// <summary>
	/// Fills the VS labels from their saved templates by fixed index: 0 opponent name, 1 base
	/// point, 2 signed grade change, 3 grade odds, 4 or 5 rescue or revenge odds, 6 added points, 7
	/// current points, 8 next points, 9 next win count, 10 own deck power, 11 opponent deck power.
	/// mLabelVS needs at least 12 entries.
	/// </summary>
	public void Disp_VSBattle_Enter()
	{
		mLabelTextVS = new string[mLabelVS.Length];
		for(int i = 0; mLabelVS.Length > i; i++)
		{
			if(mLabelVS[i]){
				mLabelTextVS[i] = mLabelVS[i].text;
			}
		}
		
		BattleEndData battleData = GameContext.instance.mBattleEndData;

		string enemyName = GameContext.instance.mBattleOpponentData.PlayerData.Name;
		if(mLabelVS[0]){
			mLabelVS[0].text = string.Format( mLabelTextVS[0] , enemyName );	
		}
		if(mLabelVS[1]){
			mLabelVS[1].text = string.Format( mLabelTextVS[1] , battleData.BattleBasePoint.ToString() );	
		}
		if(mLabelVS[2]){

			// Sign prefix for the grade change: 0 shows "±0", 3 shows "＋3".
			string num = "±";
			int grade = battleData.DiffGrade;
			if(0 < grade){
				num = "＋";
			}
			if(0 > grade){
				num = "−";
			}
			num += grade.ToString();
			mLabelVS[2].text = string.Format( mLabelTextVS[2] , num );	
		}
		if(mLabelVS[3]){
			// "F" is fixed-point with the culture's default decimals, so 1.5 shows as "1.50" where
			// two decimals are the default.
			mLabelVS[3].text = string.Format( mLabelTextVS[3] , battleData.DiffGradeOdds.ToString("F") );	
		}
		if(mLabelVS[4]){
			// A revenge battle is marked by RevengeOdds above zero and fills label 5. Otherwise
			// label 4 gets the odds, and the battle counts as a rescue only when GuildHelpOdds is
			// above zero.
			if(0 < battleData.RevengeOdds ) 
			{
				if(mLavelVSrevenge){
					string text_revenge = mLavelVSrevenge.text;
					mLavelVSrevenge.text = string.Format( text_revenge , battleData.BattleNum.ToString() );

					mLabelVS[5].text = string.Format( mLabelTextVS[5] , battleData.BattleNumOdds.ToString("F") );	
				}
				isRevenge = true;
			}
			else
			{
				if(mLavelVSresque){
					string text_resque = mLavelVSresque.text;
					mLavelVSresque.text = string.Format( text_resque , battleData.BattleNum.ToString() );

					mLabelVS[4].text = string.Format( mLabelTextVS[4] , battleData.BattleNumOdds.ToString("F") );	
				}
				if(0 < battleData.GuildHelpOdds){
					isResque = true;
				}
			}

			if(mLavelVSrevenge){
				mLavelVSrevenge.gameObject.SetActive(isRevenge);
			}
			if(mLavelVSresque){
				mLavelVSresque.gameObject.SetActive(isResque);
			}
		}

		// Exactly one battle-type marker is shown: index 2 for revenge, 1 for rescue, 0 otherwise,
		// so mBattleType needs three entries.
		if(isRevenge){
			mBattleType[2].SetActive(true);
		} else if(isResque){
			mBattleType[1].SetActive(true);
		} else {
			mBattleType[0].SetActive(true);
		}

		if(mLabelVS[6]){
			// Starts at zero because MODE_DISP_POINT animates it up to the gained points.
			mLabelVS[6].text = string.Format( mLabelTextVS[6] , "0" );	
		}
		if(mLabelVS[7]){
			mLabelVS[7].text = string.Format( mLabelTextVS[7] , battleData.BattlePoint.ToString() );	
		}
		if(mLabelVS[8]){
			mLabelVS[8].text = string.Format( mLabelTextVS[8] , battleData.NextBattlePoint.ToString() );	
		}
		if(mLabelVS[9]){
			mLabelVS[9].text = string.Format( mLabelTextVS[9] , battleData.NextBattleWinCount.ToString() );	
		}
		if(mLabelVS[10]){
			_Card.DeckStatus ds = _Card.DeckStatus.GetByMemberData( GameContext.instance.mPlayerData.CurrentDeck );
			mLabelVS[10].text = string.Format( mLabelTextVS[10] , ds.totalPower.ToString() );	
		}
		if(mLabelVS[11]){
			_Card.DeckStatus ds = _Card.DeckStatus.Get(
				GameContext.instance.mBattleOpponentData.MainDeckData,
				GameContext.instance.mBattleOpponentData.SubDeckData
				);
			mLabelVS[11].text = string.Format( mLabelTextVS[11] , ds.totalPower.ToString() );	
		}
		if(mResultVSBattleObj){
			mResultVSBattleObj.SetActive(true);
		}

		// Every effect object starts hidden so the reveals below begin from an empty screen.
		for(int i = 0; mEffectiveObjectList00.Length > i; i++){
			mEffectiveObjectList00[i].SetActive(false);
		}
		for(int i = 0; mEffectivePointObjectList.Length > i; i++){
			mEffectivePointObjectList[i].SetActive(false);
		}
		for(int i = 0; mEffectiveObjectList01.Length > i; i++){
			mEffectiveObjectList01[i].SetActive(false);
		}
		GameContext.instance.playSE(AudioDB.Category.Game,22);
		m_mode.Set(MODE.MODE_DISP_EFFECTIVE_00);	
	}

	public void MODE_DISP_EFFECTIVE_00_Init()
	{
		mItemID = 0;
		mCount = 10*_IntToFrame;
	}
	/// <summary>
	/// Reveals one object every 10 frames, about 0.167 s. Entry 6 stays hidden in a battle that is
	/// neither revenge nor rescue. With 8 entries, the reveal takes about 8 × 0.167 ≈ 1.33 s.
	/// </summary>
	public void MODE_DISP_EFFECTIVE_00_Proc()
	{
		if(0 > mCount){
			bool isActive = true; 
			if(6 == mItemID){
				if(!isRevenge && !isResque){
					isActive = false;
				} 
			}
			mEffectiveObjectList00[mItemID].SetActive(isActive);
			mCount = 10*_IntToFrame;
			int num = mEffectiveObjectList00.Length;
			mItemID++;
			if(num <= mItemID){
				m_mode.Set(MODE.MODE_DISP_POINT_MOVE);
			}
		}
	}

	public void MODE_DISP_POINT_MOVE_Init()
	{
		mItemID = 0;
		mCount = 35*_IntToFrame;
		// Needs at least two point objects; both appear together, then 35 frames pass before
		// counting.
		mEffectivePointObjectList[0].SetActive(true);
		mEffectivePointObjectList[1].SetActive(true);
	}
	public void MODE_DISP_POINT_MOVE_Proc()
	{
		if(0 > mCount){
			m_mode.Set(MODE.MODE_DISP_POINT);
		}
	}

	public void MODE_DISP_POINT_Init()
	{
		mCount = 20*_IntToFrame;
		// Counts from 0 to AddBattlePoint over 20 frames, one third of a second.
		mPointCountUp.init(0,GameContext.instance.mBattleEndData.AddBattlePoint,mCount);
	}

	public void MODE_DISP_POINT_Proc()
	{
		int num = (int)mPointCountUp.get();
		if(0 > mCount){
			// On the last frame the label gets the exact target, because the truncated count-up
			// value may fall short mid-animation.
			num = GameContext.instance.mBattleEndData.AddBattlePoint;
			m_mode.Set(MODE.MODE_DISP_EFFECTIVE_01);
		}
		mLabelVS[6].text = string.Format( mLabelTextVS[6] , num.ToString() );	
	}

	public void MODE_DISP_EFFECTIVE_01_Init()
	{
		mItemID = 0;
		mCount = 10*_IntToFrame;
	}

	public void MODE_DISP_EFFECTIVE_01_Proc()
	{
		if(0 > mCount){
			mEffectiveObjectList01[mItemID].SetActive(true);

			// 0.166 s is about 10 frames at 60 fps.
			mCount = 0.166f;
			int num = mEffectiveObjectList01.Length;
			mItemID++;
			if(num <= mItemID){
				int playerClass = GameContext.instance.mPlayerData.BattleGrade;
				int oldClass = GameContext.instance.mPlayerDataOld.BattleGrade;
				// A higher grade than before the battle sends "yes", which leads to the grade-up
				// popup.
				if(oldClass < playerClass){
					send("yes");
				} else {
					send("no");
				}
				m_mode.Set(MODE.MODE_WAIT);
			}
		}
	}

	GameObject mRankUpObj;
	bool isPush = false;
	/// <summary>
	/// Loads the grade-up prefab from resources, places it under the game controller's effect
	/// holder and shows the new grade name. Disp_RankUp_Update then polls it for a click.
	/// </summary>
	public void Disp_RankUp_Enter()
	{
		Transform holder = GameContext.instance.getGameControllerScript().mEffectHolder.transform;

		GameObject typeObj = AssetBundleManager.DirectResourcesLoad("QuestResult/VSResultGradeUpPrefab") as GameObject;
		if(typeObj) {
			mRankUpObj = Instantiate(typeObj) as GameObject;
			mRankUpObj.transform.parent = holder;
			QuestResultLevelUpScript script = mRankUpObj.GetComponent<QuestResultLevelUpScript>();
			string gradeName = GameContext.instance.mPlayerData.BattleGradeName;
			script.setText(gradeName);
		}
	}

	public void Disp_RankUp_Update()
	{
		QuestResultLevelUpScript script = mRankUpObj.GetComponent<QuestResultLevelUpScript>();
		if(script.isClick()){
			send("ok");
		}
	}

	/// <summary>
	/// The popup exists only while this state is active.
	/// </summary>
	public void Disp_RankUp_Exit()
	{	
		if(mRankUpObj){
			Destroy(mRankUpObj);
			mRankUpObj = null;
		}
	}

	public void DispResult_Enter()
	{
		mLabelZeni.text = "0";
	}
	public void DispResult_Update()
	{
		send("ok");	
	}
	public void DispResult_Exit()
	{
	}


	public void DispZeni_Enter()
	{
		// Colors are set only when at least three star displays are present.
		if(3 <= mStarts.Length){
			mStarts[0].setColor();
			mStarts[1].setColor();
			mStarts[2].setColor();
		}


		m_mode.Set(MODE.MODE_DISP_ZENI);

	}

	public void MODE_DISP_ZENI_Init()
	{
		mLabelZeniObj.SetActive(true);
		// About 5 frames before the zeni count starts.
		mCount = 0.083f;
	}
	
	public void MODE_DISP_ZENI_Proc()
	{
		if(0 > mCount){
			m_mode.Set(MODE.MODE_DISP_ZENICalc);
		}
	}
	
	public void MODE_DISP_ZENICalc_Init()
	{
		// Counts zeni up from 0 over 0.3 s, using the end data of the current mode.
		mCount = 0.3f;
		int zenis = 0;
		switch(GameContext.instance.getGameMode()){
		case StageID.MODE.MODE_QUEST:
			zenis = GameContext.instance.mQuestEndData.GetZeni;
		break;
		case StageID.MODE.MODE_VS_BATTLE:
			zenis = GameContext.instance.mBattleEndData.GetZeni;
		break;
		}
		mZeniCountUp.init(0,zenis,mCount);

	}
	
	public void MODE_DISP_ZENICalc_Proc()
	{
		// Shown every frame while counting. On the last frame the guild bonus is appended when
		// nonzero: 500 with bonus 50 shows "500ゼニ(+50ゼニ)".
		int zeni = (int)mZeniCountUp.get();
		string tmpStr = zeni.ToString() + "ゼニ";
		if(0 > mCount){
			int bounus = 0;
			switch( GameContext.instance.getGameMode() ){
			case StageID.MODE.MODE_QUEST:
				bounus = GameContext.instance.mQuestEndData.GuildBounusZeni;
				break;
			case StageID.MODE.MODE_VS_BATTLE:
				bounus = GameContext.instance.mBattleEndData.GuildBounusZeni;
				break;
			}
			if(bounus != 0){
				tmpStr = zeni.ToString() + "ゼニ(+"+bounus.ToString()+"ゼニ)";
			}
			
			m_mode.Set(MODE.MODE_WAIT);
			send("ok");
		}

		mLabelZeni.text = tmpStr;
	}

	public void ItemCheck_Enter()
	{
		// 数分だけアイテムのスペースを作りそれぞれに入力していく。
		int num = GameContext.instance.mQuestEndData.ItemListNum;
		// The VS count replaces the quest count in VS battles.
		if(GameContext.instance.getGameMode() == StageID.MODE.MODE_VS_BATTLE){
			num = GameContext.instance.mBattleEndData.ItemListNum;
		}
		if(0 != num ) {
			// One slot per reward for the objects created by the loaders, with the cursor reset
			// for the display loop.
			mItemObjList = new GameObject[num];
			mItemID = 0;
			send("yes");	
		} else {
			send("no");
		}
	}

	public void ItemDisp_Enter()
	{
		// Loop head. Past the last item, the cursor goes back to 0 so the new-card pass in
		// IsNewCard_Enter starts again from the first item.
		if(mItemID >= mItemListNum) {
			mItemID = 0;
			send("end");
		} else {
			mItemData = mItemList[mItemID];
			send("ok");
		}
	}

	public void AssetType_Update()
	{
		// Maps the item type to the loader branch. Unknown types send "ok", and the sound plays
		// for every type.
		switch(mItemData.type) {
		case 1:
			send("PAID");
			break;
		case 2:
			send("STATUS");
			break;
		case 3:
			send("CARD");
			break;
		case 4:
			send("CARD_DATA");
			break;
		case 5:
			send("ITEM");
			break;
		case 6:
			send("TICKET");
			break;
		case 7:
			send("EVENT_ITEM");
			break;
		default:
			send("ok");
			break;
		}

		GameContext.instance.playSE(AudioDB.Category.Game,56);
	}

	public void ItemCardDisp_Enter()
	{
		mCardData = GameContext.instance.GetCardData(mItemData.id);
		StartCoroutine("TextureLoadCoroutine");
	}

	/// <summary>
	/// An empty image name falls back to a placeholder file. Each frame it polls the loader and
	/// calls AssetErrCheck until loaded. It then builds the card icon at the grid slot for mItemID,
	/// stores it in mItemObjList and sends "ok".
	/// </summary>
	IEnumerator  TextureLoadCoroutine()
	{
		string fileName = mCardData.mImage;
		if(fileName == string.Empty){
			fileName = "_000000";
		}
		mAbls = _Card.CardData.GetSmallCardAssetLoader( fileName );
		AssetBundleManager.LoadStart<Texture2D>( mAbls );
		bool loading = true;
		while( loading ) {
			if( AssetBundleManager.IsLoaded( mAbls ) ) {

				GameObject obj = Instantiate( mCardItemObj ) as GameObject;
				obj.transform.parent = mHolder;
				
				Vector2 p = getPos(mItemID);
				obj.transform.localPosition = new Vector3(p.x,p.y,0);

				Texture tex = AssetBundleManager.GetObject<Texture2D>( mAbls);
				// Any nonzero is_new value marks the card as new.
				bool isNew = mItemData.is_new == 0 ? false : true;
				getCharaFaceScript scrpt = obj.GetComponent<getCharaFaceScript>();
				if(scrpt) {
					scrpt.init(this,mCardData);
					scrpt.setObject(tex,isNew);
				}
				
				AssetBundleManager.Release( mAbls );

				mItemObjList[mItemID] = obj;
				loading= false;
			}
			else{
				GameContext.instance.AssetErrCheck<Texture2D>(mAbls);
				yield return 0;	
			}
		}
		
		send("ok");
		yield return 1;
	}

	public void AnotherItemDisp_Enter()
	{
		mItemAsset = GameContext.instance.GetAssetMstByCountGroup( (Item.CountGroup)mItemData.count_group);

		StartCoroutine("ItemTextureLoadCoroutine");
	}
	
	/// <summary>
	/// Same polling pattern as TextureLoadCoroutine, but for item thumbnails with a local loader.
	/// The icon width is forced to 100, and the count label is hidden when the count is zero or
	/// less.
	/// </summary>
	IEnumerator ItemTextureLoadCoroutine()
	{
		AssetBundleManager.AssetBundleLoading mAbls = new AssetBundleManager.AssetBundleLoading();
	
		string fileName = mItemAsset.mImage;
		if(fileName == string.Empty){
			fileName = "_000000";
		}
		mAbls = Item.ItemAssetMstData.GetItemThumbnailLoader( fileName );				
		AssetBundleManager.LoadStart<Texture2D>( mAbls );
		bool loading = true;
		while( loading ) {
			if( AssetBundleManager.IsLoaded( mAbls ) ) {
				
				GameObject obj = Instantiate( mItemObj ) as GameObject;
				obj.transform.parent = mHolder;
				
				Vector2 p = getPos(mItemID);
				obj.transform.localPosition = new Vector3(p.x,p.y,0);
				
				Texture tex = AssetBundleManager.GetObject<Texture2D>( mAbls);
				getItemScript scrpt = obj.GetComponent<getItemScript>();
				scrpt.mTexture.mainTexture = tex;
				scrpt.mTexture.width = 100;
				int num = mItemData.num;
				if(0 < num){
					scrpt.mLabel.text = num.ToString() + mItemAsset.mUnit;
				} else {
					scrpt.mLabel.gameObject.SetActive(false);
				}
				mItemObjList[mItemID] = obj;
				
				AssetBundleManager.Release( mAbls );
				mAbls = null;
				loading= false;
			}
			else{
				GameContext.instance.AssetErrCheck<Texture2D>(mAbls);
				yield return 0;	
			}
		}
		send("ok");
		yield return 1;
	}

	public void AnotherItemDisp_Exit()
	{
	}

	public void ButtonWait_Enter()
	{
		mButtonObj.SetActive(true);
	}
	
	public void ButtonWait_Update()
	{	
		// isPush is never cleared, so once the button is pressed, each later ButtonWait_Update
		// sends "ok" at once.
		if(isPush){
			send("ok");
		}
	}
	
	public void ButtonWait_Exit()
	{
	}
	
	public void OnClickButton()
	{
		if(!isPush){
			isPush = true;
		}
	}

	/// <summary>
	/// Second pass over the rewards. New cards (types 3 and 4) send "yes", cards already owned send
	/// "no", any other type sends "ITEM", and "ok" is sent past the end.
	/// </summary>
	public void IsNewCard_Enter()
	{
		if(mItemID >= mItemListNum) {
			send("ok");
		} else {
			mItemData = mItemList[mItemID];
			string param = "no";
			switch(mItemData.type) {
			case 3:
			case 4:
				if(mItemData.is_new != 0) {
					param = "yes";
				}
				break;
			default:
				param = "ITEM";
				break;
			}
			send(param);
		}
	}

	
	public void NewCardLoad_Enter()
	{
		mCardData = GameContext.instance.GetCardData(mItemData.id);
		
		loadNewComerTextureImage();
	}
	
	public void NewCardLoad_Update()
	{
	}

	public void NewCardLoad_Exit()
	{

	}
	void loadNewComerTextureImage()
	{
		StartCoroutine("NewComerTextureLoadCoroutine");
	}
	
	/// <summary>
	/// Builds the new-card display from its prefab when none exists, then gives it the card data
	/// and the large texture. NewCardDisp_Exit destroys it, so each new card builds a fresh one.
	/// </summary>
	IEnumerator NewComerTextureLoadCoroutine()
	{
	
		AssetBundleManager.AssetBundleLoading mAbls = new AssetBundleManager.AssetBundleLoading();
		
		string fileName = mCardData.mImage;
		if(fileName == string.Empty){
			fileName = "_000000";
		}
		mAbls = _Card.CardData.GetLargeCardAssetLoader( fileName );		
		AssetBundleManager.LoadStart<Texture2D>( mAbls );
		bool loading = true;
		while( loading ) {
			if( AssetBundleManager.IsLoaded( mAbls ) ) {
				if(mNewComerScript == null){
					GameObject prefab =   AssetBundleManager.DirectResourcesLoad("QuestResult/NewComerDispPrefab") as GameObject;
					GameObject obj = Instantiate( prefab ) as GameObject;
					
					mNewComerScript = obj.GetComponent<NewComerScript>(); 
					obj.transform.parent = this.transform;
					obj.transform.localPosition = Vector3.zero;
				}
				
				mNewComerScript.setCardData(mCardData);
				Texture2D tex = AssetBundleManager.GetObject<Texture2D>( mAbls);
				mNewComerScript.setTexture(tex);
				
				AssetBundleManager.Release( mAbls );
				mAbls = null;
				loading= false;
			}
			else{
				GameContext.instance.AssetErrCheck<Texture2D>(mAbls);
				yield return 0;	
			}
		}
		
		send("ok");
		yield return 1;
		
	}


	
	public void NewCardDisp_Enter()
	{
		mNewComerScript.gameObject.SetActive(true);
		mNewComerScript.init();
		
		GameContext.instance.playSE(AudioDB.Category.Game,7);
	}
	
	public void NewCardDisp_Update()
	{
		if(mNewComerScript.mIsNext) {
			send("ok");	
		}
	}
	
	public void NewCardDisp_Exit()
	{
		Destroy(mNewComerScript.gameObject);
		mNewComerScript = null;
	}

	/// <summary>
	/// Moves to the next item and waits about 5 frames; NextNewCard_Enter moves on without waiting.
	/// </summary>
	public void Next_Enter()
	{
		mCount = 0.083f;
		mItemID ++;
	}
	public void Next_Update()
	{
		if(0 > mCount){
			send("ok");
		}
	}
	
	public void NextNewCard_Enter()
	{
		mItemID ++;
		send("ok");
	}

	public void ItemOpen_Enter()
	{
		// Plays the reveal effect only when the current item object has a getItemScript.
		getItemScript scrpt = mItemObjList[mItemID].GetComponent<getItemScript>();
		if(scrpt) {
			scrpt.effectStart();
		} 
		mCount = 0.083f;
		GameContext.instance.playSE(AudioDB.Category.Game,7);
	}

	public void ItemOpen_Update()
	{
		if(0 > mCount){
			send("ok");
		}
	}

	/// <summary>
	/// After the tutorial is done, a quest or battle result that carries event data sends "event"
	/// to the game controller instead of "ok".
	/// </summary>
	public void exit_Update()
	{
		bool isEvent = false;
		bool isVSEvent = false;
		bool isOpenTutorial = GameContext.instance.mPlayerData.TutorialEnd;
		if(isOpenTutorial){
			if(null != GameContext.instance.mQuestEndData)
			{
				if(null != GameContext.instance.mQuestEndData.bakusouResult){
					isEvent = true;
				}
			}
			if(null != GameContext.instance.mBattleEndData)
			{
				if(null != GameContext.instance.mBattleEndData.bestSquadsResult){
					isVSEvent = true;
				}
			}
		}
		if(isEvent || isVSEvent) {
			GameContext.instance.getGameControllerScript().sendOkMessage("event");
		} else {
			GameContext.instance.getGameControllerScript().sendOkMessage("ok");
		}
	}

	/// <summary>
	/// Grid of 5 columns with 108 units between cells, rows going down. id 7 gives x = 2 × 108 =
	/// 216, y = 1 × -108 = -108.
	/// </summary>
	Vector2 getPos(int id)
	{
		Vector2 p  = Vector2.zero;
		
		p.x = id % 5 * 108;
		p.y = id / 5 * (-108);
		
		return 	p;
	}

	public void playStarSE()
	{

	}
	
	public void MODE_WAIT_Init()
	{
	}
	public void MODE_WAIT_Proc()
	{
	}
	public void MODE_WAIT_Term()
	{
	}

	#endregion
	
	/// <summary>
	/// Name of the FSM state currently active.
	/// </summary>
	public string stateName()
	{
		return Fsm.ActiveState.Name;
	}
}
