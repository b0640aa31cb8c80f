/*
 * Holds the identity and context of the current stage: stage, area and step numbers, play mode,
 * quest IDs, versus-battle opponent values and the quest helper player. String IDs are parsed from
 * their trailing digits and rebuilt with a fixed prefix and zero padding. The mode setter keeps
 * the mode string in step with the mode. saveData and loadData mirror the core fields to
 * PlayerPrefs under "S_" keys so a session can be resumed.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;



[System.Serializable()]
public class StageID
{
	public int  mStageNum;
	public int	mAreaNum;
	public int  mStepNum;

	public enum MODE
	{
		MODE_QUEST = 0,
		MODE_VS_BATTLE,
		/// <summary>
		/// The aliases share values, so only 0 and 1 exist, and the mode setter uses them to index
		/// the two-entry string table.
		/// </summary>
		MODE_STORY = MODE_QUEST, MODE_SOLO = MODE_QUEST, QUEST = MODE_QUEST, BATTLE = MODE_VS_BATTLE,
	}
	public MODE mMode;

	/// <summary>
	/// Indexed by (int)MODE, so any mode value other than 0 or 1 would be out of range and throw in
	/// the mode setter.
	/// </summary>
	private string[] modeStringTbl = new string[]{
		"MODE_QUEST",
		"MODE_VSBATTLE",
	};

	public string _ModeString = string.Empty;
	public string _OpeningPrefab = string.Empty;	//オープニング.

	//クエストグループテーブルID.
	private int mQuestMstId = -1;
	private int mQuestNxtId = -1;
	
	private string mStageName = string.Empty;
	private string mAreaName = string.Empty;
	//対戦相手データ.
	private string mBattleUserPublicId = "0";
	private string mBattleUserRevengeId = "0";
	private string mBattleUserGuildHelpId = "0";
	private int		mBattleUserLeaderCardMasterID = -1;	//リーダーカードのマスターID
	private int		mBattleUserBasePointWin = 0;		//勝利時のポイント
	private int		mBattleUserBasePointLose = 0;		//敗北時のポイント
	private int		mBattleUserBaseMoneyWin = 0;		//勝利時の金額
	private int		mBattleUserBaseMoneyLose = 0;		//敗北時の金額
	private int		mBattleUserBaseGuildHelpNum = 0;	//ガーディアンしている回数

	private int		mBattleUserBaseBattleNum = 0;	//バトルした回数
	private int		mBattleUserBaseVsGrade = 0;	//戦績ランク
	private int		mBattleUserBaseVsTotalPower = 0;	//総合戦闘力

	private QuestDataList.Category _QuestCategory;	//クエストカテゴリ(カリュウ、双剣).
	
	private QuestHelperPlayerData mQuestHelperData;	//加勢プレイヤーデータ.
	
	public enum ClearState
	{
		_QUEST_CLEAR = 0,
		_BATTLE_WIN,
		_BATTLE_LOSE,
		_BATTLE_TIME_OVER,
		_RETIRE,
		_QUEST_RETIRE	= _RETIRE,
		_BATTLE_RETIRE,
	}
	private ClearState _ClearState = ClearState._RETIRE;
		
	/// <summary>
	/// Resets only the clear state to _RETIRE. Stage numbers, opponent values and helper data keep
	/// their values.
	/// </summary>
	public void init()
	{
		mClearState = ClearState._RETIRE;
	}
	
	/// <summary>
	/// Returns the last iLength characters, or the whole string when it is shorter. With 4, "Q0012"
	/// gives "0012" and "12" gives "12".
	/// </summary>
	public string Right( string stTarget,int iLength ){
	    if( iLength <= stTarget.Length ){
	        return stTarget.Substring( stTarget.Length - iLength );
	    }
	    return stTarget;
	}

	public void setQuestMastID(int id)
	{
		mQuestMstId = id;
	}

	public int QuestMstID
	{
		get{return mQuestMstId;}
	}

	public void setQuestNextID(int id)
	{
		mQuestNxtId = id;
	}

	public int QuestNxtID
	{
		get { return mQuestNxtId; }
	}
		
		
	public void setStageID(string id)
	{
		// Only the trailing four characters are parsed, so "Q0012" sets 12. "Q12" is returned
		// whole by Right, and int.Parse then throws.
		mStageNum = int.Parse (Right(id, 4));
	}		

	public string getStageID()
	{
		// Reverses setStageID: 12 becomes "Q0012". Numbers above 9999 keep all of their digits.
		string strBuf = "Q" + mStageNum.ToString ("0000");
		return strBuf;
	}


	public void setAreaID(string id)
	{
		mAreaNum = int.Parse(Right(id,4));
	}

	
	public string getAreaID()
	{
		string strBuf = "A" + mAreaNum.ToString ("0000");
		return strBuf;
	}
	
	public int getAreaIDNum()
	{
		return mAreaNum;
	}	

	public void setStepID(string id)
	{
		// Reads two trailing digits, so "S03" gives 3, and getStepID turns that back into "_03".
		mStepNum = int.Parse(Right(id,2));
	}		

	public void setStepID(int id)
	{
		mStepNum = id;
	}		
	
	public string getStepID()
	{
		string strBuf = "_" + mStepNum.ToString ("00");
		return strBuf;
	}	
	
	public string getLastShotID()
	{
		string strBuf = "_last";
		return strBuf;
	}

	public int getStepIDNum()
	{
		return mStepNum;
	}

	public int getFrontEnemyID()
	{
		int id = 0;
		// Asks the running game controller for its enemy controller. If either one is missing, the
		// result stays 0.
		GameControllerScript gameCon = GameContext.instance.getGameControllerScript();
		if (gameCon != null) {
			EnemyControllerScript eCon = gameCon.getEnemyControllerScript ();
			if (eCon != null) {
				id = eCon.mFrontEnemyID;
			}
		}
		// Negative IDs are clamped, so callers always get 0 or more.
		if (0 > id) {
			id = 0;
		}
		return id;
	}

	public bool isUseGuideLine()
	{
		bool lret = false;
		// Reads the mode of the shared player stat's StageID in GameContext, not this instance's
		// mode. The quest ID also comes from GameContext.
		if (GameContext.instance.mPlayerStat.mStageID.mode == StageID.MODE.MODE_VS_BATTLE) {
			lret = false;
		} else {
			int lMstID = GameContext.instance.QuestMstID;
			// Versus battles never use the guide line. Quests use the flag of the matching area
			// data, or false when none is found.
			QuestAreaData lQuestData = GameContext.instance.GetQuestAreaData (GameContext.instance.mQuestCategory, lMstID);
			if (lQuestData != null) {
				lret = lQuestData.GuideLine;
			}
		}
		return lret;
	}

	/// <summary>
	/// Copies each argument into its field, and saveData later persists all of them.
	/// </summary>
	public void setBattleUserId(string _BattleUserPublicId,string _revenge_id,string _guild_help_id,int _leader_card_mst_id,int _point_win,int _point_lose
		,int _money_win,int _money_lose, int guildhelpnum, int _battle_num, int _vs_grade, int _vs_total_power)
	{
		mBattleUserPublicId = _BattleUserPublicId;
		mBattleUserRevengeId = _revenge_id;
		mBattleUserGuildHelpId = _guild_help_id;
		mBattleUserLeaderCardMasterID = _leader_card_mst_id;
		mBattleUserBasePointWin = _point_win;
		mBattleUserBasePointLose = _point_lose;
		mBattleUserBaseMoneyWin = _money_win;
		mBattleUserBaseMoneyLose = _money_lose;
		mBattleUserBaseGuildHelpNum = guildhelpnum;
		mBattleUserBaseVsGrade = _vs_grade;
		mBattleUserBaseVsTotalPower = _vs_total_power;
		mBattleUserBaseBattleNum = _battle_num;
	}

	public string getBattleUserId()
	{
		return mBattleUserPublicId;
	}
	public string getBattleRevengeId()
	{
		return mBattleUserRevengeId;
	}
	public string getBattleGuildHelperId()
	{
		return mBattleUserGuildHelpId;
	}
	public int getBattleWinPoint()
	{
		return mBattleUserBasePointWin;
	}
	public int getBattleLosePoint()
	{
		return mBattleUserBasePointLose;
	}
	public int getBattleWinMoney()
	{
		return mBattleUserBaseMoneyWin;
	}
	public int getBattleLoseMoney()
	{
		return mBattleUserBaseMoneyLose;
	}
	public int getBattleGuildHelpNum()
	{
		return mBattleUserBaseGuildHelpNum;
	}
	public int getBattleNum()
	{
		return mBattleUserBaseBattleNum;
	}
	public int getBattleVsGrade()
	{
		return mBattleUserBaseVsGrade;
	}
	public int getBattleVsTotalPower()
	{
		return mBattleUserBaseVsTotalPower;
	}

	public void setQuestHelperPublicId(QuestHelperPlayerData _data)
	{
		mQuestHelperData = _data;
		// Only a non-null helper is passed to ResumeSave. Passing null clears the helper without
		// saving.
		if (mQuestHelperData != null) {
			QuestHelperPlayerData.ResumeSave (mQuestHelperData);
		}
	}

	public string getQuestHelperPublicId()
	{
		// With no helper, these getters return fallbacks: "0" for the ID, a new empty CardData,
		// and UNKNOWN for the status.
		if (mQuestHelperData == null) {
			return "0";
		}
		return mQuestHelperData.PublicId;
	}
	public _Card.CardData getQuestHelperCardData()
	{
		if (mQuestHelperData == null) {
			return new _Card.CardData ();
		}
		return mQuestHelperData.LeaderCardData;
	}
	public QuestHelperPlayerData.HelperState getQuestHelperStatus()
	{
		if (mQuestHelperData == null) {
			return QuestHelperPlayerData.HelperState.UNKNOWN;
		}
		return mQuestHelperData.HelperStatus;
	}
	public QuestHelperPlayerData getQuestHelperData()
	{
		return mQuestHelperData;
	}
			
	public MODE mode
	{
		get{return mMode;}
		// Setting the mode through this setter keeps _ModeString matching. Writing mMode directly
		// leaves the string unchanged.
		set
		{
			mMode = value;
			_ModeString = modeStringTbl[(int)mMode];
		}
	}

	public string mModeString
	{
		get{ return _ModeString;}
	}
	
	public string mOpeningPrefab
	{
		get{return _OpeningPrefab;}
		set{_OpeningPrefab = value;}
	}
	
	public string _StageName
	{
		get{ return mStageName; }
		set{ mStageName = value; }
	}

	public string _AreaName
	{
		get{ return mAreaName; }
		set{ mAreaName = value; }
	}
		
	public ClearState mClearState
	{
		get{return _ClearState;}
		set{_ClearState = value;}
	}
	
	public QuestDataList.Category mQuestCategory
	{
		get{return _QuestCategory;}
		set{_QuestCategory = value;}
	}
	
	/// <summary>
	/// Writes the stage position, mode, quest IDs, opponent IDs, category and opponent values.
	/// Helper data, names, the opening prefab and the clear state are not stored.
	/// </summary>
	public void saveData()
	{
		PlayerPrefs.SetInt("S_StageNum",  mStageNum );
		PlayerPrefs.SetInt("S_AreaNum",  mAreaNum );
		PlayerPrefs.SetInt("S_StepNum",  mStepNum );
		PlayerPrefs.SetInt("S_Mode",  (int)mode );
		PlayerPrefs.SetInt("S_QuestMstId",  mQuestMstId );
		PlayerPrefs.SetInt("S_QuestNxtId", mQuestNxtId );
		PlayerPrefs.SetString("S_PublicId",  mBattleUserPublicId );
		PlayerPrefs.SetString("S_RevengeId", mBattleUserRevengeId );
		PlayerPrefs.SetString("S_GuildHelpId", mBattleUserGuildHelpId );
		PlayerPrefs.SetInt("S_QuestCategory",  (int)mQuestCategory );
		PlayerPrefs.SetInt("S_WinPoint",  mBattleUserBasePointWin );
		PlayerPrefs.SetInt("S_LosePoint",  mBattleUserBasePointLose );
		PlayerPrefs.SetInt("S_WinMoney",  mBattleUserBaseMoneyWin );
		PlayerPrefs.SetInt("S_LoseMoney",  mBattleUserBaseMoneyLose );
		PlayerPrefs.SetInt("S_GuildHelpNum",  mBattleUserBaseGuildHelpNum );
		
		PlayerPrefs.SetInt("S_BattleNum",  mBattleUserBaseBattleNum );
		PlayerPrefs.SetInt("S_VsGrade",  mBattleUserBaseVsGrade );
		PlayerPrefs.SetInt("S_VsTotalPower",  mBattleUserBaseVsTotalPower );
	}
	
	
	public void loadData()
	{
		mStageNum = PlayerPrefs.GetInt("S_StageNum");
		mAreaNum = PlayerPrefs.GetInt("S_AreaNum");
		mStepNum = PlayerPrefs.GetInt("S_StepNum");
		// Goes through the mode setter so that _ModeString is refreshed from the stored value.
		mode = (MODE)PlayerPrefs.GetInt("S_Mode");
		setQuestMastID(PlayerPrefs.GetInt("S_QuestMstId"));
		setQuestNextID(PlayerPrefs.GetInt("S_QuestNxtId"));
		// A missing string key reads as an empty string, not as the "0" default set at
		// construction.
		mBattleUserPublicId = PlayerPrefs.GetString("S_PublicId");
		mBattleUserRevengeId = PlayerPrefs.GetString("S_RevengeId");
		mBattleUserGuildHelpId = PlayerPrefs.GetString("S_GuildHelpId");
		mQuestCategory = (QuestDataList.Category)PlayerPrefs.GetInt("S_QuestCategory");

		// These keys are read only when present, so without them the fields keep their current
		// values instead of dropping to 0.
		if (PlayerPrefs.HasKey("S_WinPoint") == true) {
			mBattleUserBasePointWin = PlayerPrefs.GetInt("S_WinPoint");
		}
		if (PlayerPrefs.HasKey("S_LosePoint") == true) {
			mBattleUserBasePointLose = PlayerPrefs.GetInt("S_LosePoint");
		}
		if (PlayerPrefs.HasKey("S_WinMoney") == true) {
			mBattleUserBaseMoneyWin = PlayerPrefs.GetInt("S_WinMoney");
		}
		if (PlayerPrefs.HasKey("S_LoseMoney") == true) {
			mBattleUserBaseMoneyLose = PlayerPrefs.GetInt("S_LoseMoney");
		}
		if (PlayerPrefs.HasKey("S_GuildHelpNum") == true) {
			mBattleUserBaseGuildHelpNum = PlayerPrefs.GetInt("S_GuildHelpNum");
		}

		if (PlayerPrefs.HasKey("S_BattleNum") == true) {
			mBattleUserBaseBattleNum = PlayerPrefs.GetInt("S_BattleNum");
		}
		if (PlayerPrefs.HasKey("S_VsGrade") == true) {
			mBattleUserBaseVsGrade = PlayerPrefs.GetInt("S_VsGrade");
		}
		if (PlayerPrefs.HasKey("S_VsTotalPower") == true) {
			mBattleUserBaseVsTotalPower = PlayerPrefs.GetInt("S_VsTotalPower");
		}
	}
}
