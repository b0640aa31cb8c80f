/*
 * Holds the client-side data for event battles: the event's battle settings, the list of opponents
 * offered for matching, the chosen opponent's account and decks, the stage, the packets built at
 * battle start and finish, and the end-of-battle result. Data arrives as decoded JSON Hashtables.
 * It is read either by JsonConverter.FromJson through the JsonField attributes or by hand in
 * static ConvertFromJson methods, and the packet fields carry JsonField keys for output. Copy
 * methods and copy constructors duplicate objects field by field. The opponent's player and deck
 * JSON are re-encoded, AES-encrypted through ServerManager and stored locally. The ResumeLoad and
 * DeckResumeLoad methods decrypt that data and feed it back through the same ConvertFromJson
 * paths.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Event-wide battle settings read from the "battle_system_data" object of a response. Each
/// JsonField attribute pairs a JSON key with a field and its type for JsonConverter.
/// </summary>
public class BattleSystemData
{
	[JsonField("event_type",typeof(int))]
	private EventParam.EventType event_type;
	[JsonField("free_battle_start_datetime",typeof(string))]
	private string free_battle_start_datetime = string.Empty;	// フリーバトル
	[JsonField("free_battle_end_datetime",typeof(string))]
	private string free_battle_end_datetime = string.Empty;	// フリーバトル
	[JsonField("battle_bounus_revenge_odds",typeof(float))]
	private float battle_bounus_revenge_odds;
	[JsonField("battle_bounus_guild_help_odds",typeof(float))]
	private float battle_bounus_guild_help_odds;
	[JsonField("meda_exchange_icon",typeof(string))]
	private string meda_exchange_icon;			// バトルメダル交換所
	/// <summary>
	/// This field has no JsonField attribute, unlike the others; ConvertFromJson builds it
	/// explicitly from "battle_top_banner".
	/// </summary>
	private MypageControl.MypageBannerData battle_top_banner = null;					// バトルイベント

	public BattleSystemData()
	{

	}



	/// <summary>
	/// The stored string is parsed by SessionData.ConvertTimeFrom on every read; nothing is cached.
	/// </summary>
	public System.DateTime FreeBattleStart
	{
		get
		{

			return SessionData.ConvertTimeFrom(free_battle_start_datetime);
		}
	}
	public System.DateTime FreeBattleEnd
	{
		get
		{
			return SessionData.ConvertTimeFrom(free_battle_end_datetime);
		}
	}
	/// <summary>
	/// True only when the local now lies in the half-open window [start, end), compared by Ticks.
	/// For example, with start 10:00 and end 12:00, a now of 10:00 gives true and a now of 12:00
	/// gives false.
	/// </summary>
	public bool FreeBattle
	{
		get
		{
			System.DateTime start =  FreeBattleStart;
			System.DateTime end = FreeBattleEnd;

			long now = DOCMTimeUtil.getLocalNow().Ticks;
			if(start.Ticks <= now && now < end.Ticks)
			{
				return true;
			}
			return false;
		}
	}
	public EventParam.EventType EventType
	{
		get
		{
			return event_type;
		}
	}
	public float RevengeOdds
	{
		get
		{
			return battle_bounus_revenge_odds;
		}
	}
	public float GuildHelpOdds
	{
		get
		{
			return battle_bounus_guild_help_odds;
		}
	}
	public string MedalExchangeIcon
	{
		get
		{
			return meda_exchange_icon;
		}
	}
	public MypageControl.MypageBannerData BattleTopBanner
	{
		get
		{
			return battle_top_banner;
		}
	}

	/// <summary>
	/// Leaves data untouched when "battle_system_data" is absent. Otherwise JsonConverter fills the
	/// attributed fields first, and then the banner is rebuilt.
	/// </summary>
	public static void ConvertFromJson(ref BattleSystemData data , Hashtable rjsonHash )
	{
		if(rjsonHash.ContainsKey("battle_system_data") == true)
		{
			Hashtable rjson = rjsonHash["battle_system_data"] as Hashtable;
			JsonConverter.FromJson<BattleSystemData>(rjson, ref data);

			// The banner is cleared before the check, so a response without a banner also removes
			// one kept from an earlier call.
			data.battle_top_banner = null;
			if ( rjson.Contains("battle_top_banner") == true )
			{
				Hashtable source = rjson["battle_top_banner"] as Hashtable;
				// The "as" cast yields null when the value is not a Hashtable, for example a JSON
				// null, and the banner then stays null.
				if( source != null )
				{
					data.battle_top_banner = new MypageControl.MypageBannerData();
					JsonConverter.FromJson<MypageControl.MypageBannerData>( source, ref data.battle_top_banner );
				}
			}
		}
	}

}


/// <summary>
/// Opponents offered for matching, plus the revenge and guild-help counts and info texts, all
/// filled by FromJson.
/// </summary>
[System.Serializable]
public class BattleMatchingData
{
	private BattleUserData[] mBattleUserDatas;
	private int revenge_num;
	private int guildhelp_num;
	private string[] info_text;

	public BattleMatchingData()
	{
	}


	/// <summary>
	/// Reflects the array built by the last FromJson call whose JSON carried "vs_players".
	/// </summary>
	public int Num
	{
		get
		{
			return mBattleUserDatas.Length;
		}
	}
	/// <summary>
	/// Returns a new copy made through the copy constructor, so edits to the result never reach the
	/// stored entry. The index must be in 0..Num-1.
	/// </summary>
	public BattleUserData GetData(int index)
	{
		BattleUserData sdata = new BattleUserData(mBattleUserDatas[index]);

		return sdata;
	}

	/// <summary>
	/// Any positive count enables revenge; zero or a negative count disables it.
	/// </summary>
	public bool EnableRevenge
	{
		get
		{
			if (revenge_num > 0) return true;
			return false;
		}
	}
	public bool EnableGuildHelp
	{
		get
		{
			if (guildhelp_num > 0) return true;
			return false;
		}
	}
	public string[] InfoTexts
    {
		get
        {
			return info_text;
        }
    }

	/// <summary>
	/// Every key is optional, and a missing key keeps the previous value, so a later call with
	/// partial JSON only overwrites what it carries. Counts go through ToString and then int.Parse,
	/// so integer values stored as numbers or as strings both parse.
	/// </summary>
	public void FromJson(Hashtable rjson)
	{
		if (rjson.ContainsKey("vs_players"))
		{
			List<BattleUserData> sUserDataList = new List<BattleUserData>();
			ArrayList sjsonlist = rjson["vs_players"] as ArrayList;
			foreach (Hashtable sjson in sjsonlist)
			{
				// Each opponent gets a fresh object bound to the current session from GameContext.
				// BattleUserData.ConvertFromJson then fills it and records its JSON in json_data.
				BattleUserData data = new BattleUserData(GameContext.instance.mSession);
				BattleUserData.ConvertFromJson(ref data, sjson);
				sUserDataList.Add(data);
			}
			// The new array replaces the whole earlier list rather than appending to it.
			mBattleUserDatas = sUserDataList.ToArray();
		}
		if (rjson.ContainsKey("revenge_num"))
		{
			revenge_num = int.Parse(rjson["revenge_num"].ToString());
		}
		if (rjson.ContainsKey("guildhelp_num"))
		{
			guildhelp_num = int.Parse(rjson["guildhelp_num"].ToString());
		}
		if (rjson.ContainsKey("info_text"))
        {
			ArrayList info_text_list = rjson["info_text"] as ArrayList;
			// The array is sized to the JSON list, and each element is stored through ToString.
			info_text = new string[info_text_list.Count];
			for (int i = 0; i < info_text_list.Count; ++i)
            {
				string info_test_word = info_text_list[i].ToString();
				info_text[i] = info_test_word;
            }
        }
	}
}

/// <summary>
/// An opponent's account data extended with battle fields. ConvertFromJson here reads each battle
/// key by hand and then passes the same JSON to the UserAccountData parser.
/// </summary>
[System.Serializable]
public class BattleUserData : UserAccountData
{
	[JsonField("revenge_id",typeof(string))]
	private string revenge_id = string.Empty;					// 復讐用ID
	[JsonField("guild_help_id", typeof(string))]
	private string guild_help_id = string.Empty;                // ギルドヘルプ用ID
	[JsonField("leader_image",typeof(string))]
	private string leader_image = string.Empty;					// ビジュアルリーダーカードID
	[JsonField("leader_card_mst_id",typeof(int))]
	private int leader_card_mst_id = 0;							// ビジュアルリーダーカードID
	[JsonField("total_power",typeof(int))]
	private int total_power = 0;								// 総力
	[JsonField("win_point",typeof(int))]
	private int win_point = 0;									// 取得ポイント(勝ち時)
	[JsonField("lose_point", typeof(int))]
	private int lose_point = 0;                                 // 減少ポイント(負け時)
	[JsonField("time_limit", typeof(string))]
	private string time_limit = string.Empty;					// 制限時間(ディフォルトなら""にする)
	[JsonField("combo_str",typeof(string))]
	private string combo_str = string.Empty;                    // コンボパスコード
	[JsonField("reward_card_mst_id", typeof(string))]
	private string reward_card_mst_id = string.Empty;           // 討伐報酬カード ("aaa,bbb")
	[JsonField("win_money", typeof(int))]
	private int win_money = 0;                                  // 取得Gox(対戦時) (グローバル報酬xオッズ)
	[JsonField("lose_money", typeof(int))]
	private int lose_money = 0;                                 // 失う(減少)Gox(対戦時)
	[JsonField("guild_help_num", typeof(int))]
	private int guild_help_num;                                 // ギルドヘルパー可能数
	[JsonField("battle_num", typeof(int))]
	private int battle_num;										// バトル回数

	/// <summary>
	/// Holds the re-encoded JSON of the last ConvertFromJson call. ResumeSave encrypts and stores
	/// it, and ResumeLoad restores it.
	/// </summary>
	public  string json_data = string.Empty;                   // json文字列	本代入時にサーバ暗号された文字列を作る

	public BattleUserData( Ralnezo.CmnAccount.SessionKey _sessionKey ) : base( _sessionKey )
	{
	}
	public BattleUserData( SessionData _sessionKey ) : base( _sessionKey )
	{
	}
	/// <summary>
	/// base(src) copies the account part, and Copy then copies the battle fields; Copy ends with
	/// base.Copy as well.
	/// </summary>
	public BattleUserData(BattleUserData src) : base( src )
	{
		Copy( src );
	}

	/// <summary>
	/// Copies the battle fields and json_data, then hands the account fields to base.Copy.
	/// </summary>
	public void Copy( BattleUserData src )
	{
		revenge_id = src.revenge_id;
		guild_help_id = src.guild_help_id;
		leader_image = src.leader_image;
		leader_card_mst_id = src.leader_card_mst_id;
		total_power = src.total_power;
		win_point = src.win_point;
		lose_point = src.lose_point;
		combo_str = src.combo_str;
		reward_card_mst_id = src.reward_card_mst_id;
		win_money = src.win_money;
		lose_money = src.lose_money;
		guild_help_num = src.guild_help_num;
		battle_num = src.battle_num;
		json_data = src.json_data;

		base.Copy(src);
	}

	/// <summary>
	/// Null or empty maps to "0", so "0" is the single 'no revenge' marker here and in
	/// EnableRevenge. For example, "" gives "0" and EnableRevenge is false, while "12" gives "12"
	/// and EnableRevenge is true.
	/// </summary>
	public string RevengeId
	{
		get
		{
			if (string.IsNullOrEmpty(revenge_id) == true)
				return "0";
			else
				return revenge_id;
		}
	}

	/// <summary>
	/// A server-sent "0" is treated the same as a missing ID.
	/// </summary>
	public bool EnableRevenge
	{
		get
		{
			if (RevengeId == "0") return false;
			return true;
		}
	}

	/// <summary>
	/// Same mapping as RevengeId: null or empty becomes "0".
	/// </summary>
	public string GuildHelpId
	{
		get
		{
			if (string.IsNullOrEmpty(guild_help_id) == true)
				return "0";
			else
				return guild_help_id;
		}
	}

	/// <summary>
	/// Disabled for "0", whether it came from the server or from an empty field.
	/// </summary>
	public bool EnableGuildHelp
	{
		get
		{
			if (GuildHelpId == "0") return false;
			return true;
		}
	}

	public int BattleNum
    {
		get
		{
			return this.battle_num;
		}
	}

	public int GuildHelpNum
	{
		get
		{
			return this.guild_help_num;
		}
	}

	public int TotalPower
	{
		get
		{
			return this.total_power;
		}
	}

	public string LeaderImage
	{
		get
		{
			return this.leader_image;
		}
	}

	public int LeaderCardMasterId
	{
		get
		{
			return this.leader_card_mst_id;
		}
	}

	/// <summary>
	/// Unlike most fields here, the win and lose points have setters, so they can be overwritten
	/// after parsing.
	/// </summary>
	public int WinPoint
	{
		get
		{
			return this.win_point;
		}
		set
		{
			win_point = value;
		}
	}

	public int LosePoint
	{
		get
		{
			return this.lose_point;
		}
		set
		{
			lose_point = value;
		}
	}

	public int WinMoney
	{
		get
		{
			return this.win_money;
		}
	}

	public int LoseMoney
	{
		get
		{
			return this.lose_money;
		}
	}

	public string ComboText
	{
		get
		{
			return this.combo_str;
		}
	}

	public string RewardCardMstId
	{
		get
		{
			return this.reward_card_mst_id;
		}
	}

	/// <summary>
	/// Encrypts json_data with ServerManager.EncryptAes and saves it under a fixed name pair.
	/// ResumeLoad uses the same pair, so the two must be changed together.
	/// </summary>
	public static void ResumeSave(BattleUserData c)
	{
		LocalStringSaveData data = new LocalStringSaveData("drbp", "BattleUserData");

		//サーバと同じ暗号化して保存する
		data.resume_data = MonoBehaviourSingleton<ServerManager>.GetInstance().EncryptAes(c.json_data);
		data.Save();
	}

	/// <summary>
	/// Reverses ResumeSave. It loads the stored text, decrypts it into json_data, decodes it, and
	/// parses it through ConvertFromJson, which re-encodes json_data. The finally block is empty
	/// and there is no catch, so any exception from loading, decrypting or parsing reaches the
	/// caller. c must already exist, because its json_data is written before parsing.
	/// </summary>
	public static void ResumeLoad(ref BattleUserData c)
	{

		LocalStringSaveData data = new LocalStringSaveData("drbp", "BattleUserData");

		try
		{
			data.Load();
			//サーバと同じ暗号化を解除
			c.json_data = MonoBehaviourSingleton<ServerManager>.GetInstance().DecryptAes(data.resume_data);
			Hashtable sjson = Dorbetor.NewJSON.JsonDecode(c.json_data) as Hashtable;
			// Text that does not decode to a JSON object leaves the battle fields unchanged,
			// although json_data already holds the decrypted text.
			if (sjson != null)
			{
				ConvertFromJson(ref c, sjson);
			}
		}
		finally
		{
		}
	}

	/// <summary>
	/// Each battle key is optional, and a present key overwrites the field. Numbers go through
	/// int.Parse of ToString, so a value that is not an integer string throws.
	/// </summary>
	public static void ConvertFromJson(ref BattleUserData battle_data, Hashtable rjson)
	{
		if(rjson.ContainsKey("revenge_id"))
		{
			battle_data.revenge_id = rjson["revenge_id"].ToString();
		}
		if (rjson.ContainsKey("guild_help_id"))
		{
			battle_data.guild_help_id = rjson["guild_help_id"].ToString();
		}
		if (rjson.ContainsKey("leader_image"))
		{
			battle_data.leader_image = rjson["leader_image"].ToString();
		}
		if (rjson.ContainsKey("leader_card_mst_id"))
		{
			battle_data.leader_card_mst_id = int.Parse(rjson["leader_card_mst_id"].ToString());
		}
		if (rjson.ContainsKey("win_point"))
		{
			battle_data.win_point = int.Parse(rjson["win_point"].ToString());
		}
		if (rjson.ContainsKey("lose_point"))
        {
			battle_data.lose_point = int.Parse(rjson["lose_point"].ToString());
        }
		if (rjson.ContainsKey("win_money"))
        {
			battle_data.win_money = int.Parse(rjson["win_money"].ToString());
        }
		if (rjson.ContainsKey("lose_money"))
		{
			battle_data.lose_money = int.Parse(rjson["lose_money"].ToString());
		}
		if (rjson.ContainsKey("reward_card_mst_id"))
		{
			battle_data.reward_card_mst_id = rjson["reward_card_mst_id"].ToString();
		}
		if (rjson.ContainsKey("guild_help_num"))
		{
			battle_data.guild_help_num = int.Parse(rjson["guild_help_num"].ToString());
		}
		if (rjson.ContainsKey("battle_num"))
		{
			battle_data.battle_num = int.Parse(rjson["battle_num"].ToString());
		}
		// A ref argument must match the parameter type exactly, so the object is passed to the
		// base parser through a UserAccountData variable.
		UserAccountData account_data = battle_data;
		UserAccountData.ConvertFromJson(ref account_data, rjson);
		// The whole incoming object is encoded, including keys this class does not read, so a
		// resumed load sees everything the server sent.
		battle_data.json_data = Dorbetor.NewJSON.JsonEncode(rjson);
	}
}

/// <summary>
/// バトルスタートパケット
/// </summary>
public class BattleStartPacket : SessionData
{
	/// <summary>
	/// Request data for starting a battle. Each field is written under its JsonField key, and the
	/// setters below fill the fields before use.
	/// </summary>
	[JsonField("vs_player_public_id",typeof(string))]
	private string vsPlayerID = "0";	// 対戦相手
	[JsonField("c_decknum",typeof(int))]
	private int currentDeckIndex;		// 現在デッキインデックス
	[JsonField("encount_battle",typeof(bool))]
	private bool encount_battle;
	[JsonField("free_battle", typeof(bool))]
	private bool free_battle = false;
	[JsonField("retry",typeof(bool))]
	private bool retry;
	/// <summary>
	/// Stays -1 until setStageId is called.
	/// </summary>
	[JsonField("stage_id", typeof(int))]
	private int stage_id = -1;			// 挑戦中のステージID
	[JsonField("revenge_id", typeof(string))]
	private string revenge_id = string.Empty;						// 復讐用ID
	[JsonField("guild_help_id", typeof(string))]
	private string guild_help_id = string.Empty;                    // ギルドヘルプ用ID
	[JsonField("win_point", typeof(int))]
	private int win_point = 0;                                      // 取得ポイント(勝ち時)
	[JsonField("lose_point", typeof(int))]
	private int lose_point = 0;                                     // 減少ポイント(負け時)
	[JsonField("win_money", typeof(int))]
	private int win_money = 0;                                      // 取得Gox(対戦時) (グローバル報酬xオッズ)
	[JsonField("lose_money", typeof(int))]
	private int lose_money = 0;                                     // 失う(減少)Gox(対戦時)
	[JsonField("guild_help_num", typeof(int))]
	private int guild_help_num = 0;                                 // ギルドヘルパー可能数
	[JsonField("vs_grade", typeof(int))]
	private int vs_grade = 0;                                       // <vs_info用>グレード
	[JsonField("battle_num", typeof(int))]
	private int battle_num = 0;                                      // バトル回数
	[JsonField("vs_total_power", typeof(int))]
	private int vs_total_power = 0;                                 // <vs_info用>vs総力
	[JsonField("total_power", typeof(int))]
	private int total_power = 0;                                    // 自総力
	[JsonField("vs_leader_card_mst_id", typeof(string))]
	private string vs_leader_card_mst_id = string.Empty;			// 敵リーダー

	public BattleStartPacket(Ralnezo.CmnAccount.SessionKey _sessionKey) : base( _sessionKey )
	{
	}
	public BattleStartPacket( SessionData _sessionKey ) : base( _sessionKey )
	{
	}
	public BattleStartPacket(BattleStartPacket src) : base( src )
	{
		Copy( src );
	}

	/// <summary>
	/// Copies only this class's fields; the copy constructor's base(src) covers the session part.
	/// </summary>
	public void Copy(BattleStartPacket src)
	{
		vsPlayerID = src.vsPlayerID;
		currentDeckIndex = src.currentDeckIndex;
		encount_battle = src.encount_battle;
		free_battle = src.free_battle;
		retry = src.retry;
		stage_id = src.stage_id;
		revenge_id = src.revenge_id;
		guild_help_id = src.guild_help_id;
		battle_num = src.battle_num;
		vs_leader_card_mst_id = src.vs_leader_card_mst_id;
		win_point = src.win_point;
		lose_point = src.lose_point;
		win_money = src.win_money;
		lose_money = src.lose_money;
		guild_help_num = src.guild_help_num;
		vs_grade = src.vs_grade;
		vs_total_power = src.vs_total_power;
		total_power = src.total_power;
    }

	/// <summary>
	/// Reads every opponent value from stat.mStageID and passes them in the parameter order of the
	/// overload below. Most of the parameters are ints, so swapping two of them would still compile
	/// but would send the wrong values.
	/// </summary>
	public void SetVsPlayerPublicId(PlayerStat stat)
	{
		SetVsPlayerPublicId(
			stat.mStageID.getBattleUserId(),
			stat.mStageID.getBattleRevengeId(),
			stat.mStageID.getBattleGuildHelperId(),
			stat.mStageID.getBattleWinPoint(),
			stat.mStageID.getBattleLosePoint(),
			stat.mStageID.getBattleWinMoney(),
			stat.mStageID.getBattleLoseMoney(),
			stat.mStageID.getBattleGuildHelpNum(),
			stat.mStageID.getBattleNum(),
			stat.mStageID.getBattleVsGrade(),
			stat.mStageID.getBattleVsTotalPower());
	}

	/// <summary>
	/// Sets only the opponent-related fields. The deck index, the encounter, free-battle and retry
	/// flags, the stage and the player's own total power come from the separate setters.
	/// </summary>
	public void SetVsPlayerPublicId(
		string _public_id,
		string _revenge_id,
		string _guild_help_id,
		int winpoint,
		int losepoint,
		int winmoney,
		int losemoney,
		int guildhelpnum,
		int battlenum,
		int vsgrade,
		int vstotalpower
		)
	{
		vsPlayerID = _public_id;
		revenge_id = _revenge_id;
		guild_help_id = _guild_help_id;

		win_point = winpoint;
		lose_point = losepoint;
		win_money = winmoney;
		lose_money = losemoney;
		guild_help_num = guildhelpnum;
		battle_num = battlenum;
		vs_grade = vsgrade;
		vs_total_power = vstotalpower;
	}

	public void CurrentDeckIndex( int index )
	{
		currentDeckIndex = index;
	}

	public void setEncountBattle(bool encount)
	{
		encount_battle = encount;
	}

	//	迅速化と遅延化の対応
	public void setEnableFreeBattle(bool _free)
	{
		free_battle = _free;
	}

	//	迅速化と遅延化の対応
	public void setStageId(int _stage_id)
	{
		stage_id = _stage_id;
	}

	//	迅速化と遅延化の対応
	public void setRetry(bool _retry)
	{
		retry = _retry;
	}
	public void setTotalPower(int _totalPower)
	{
		total_power = _totalPower;
	}
}

/// <summary>
/// バトル対戦相手データ(Wニップ済み)
/// </summary>
[System.Serializable]
public class BattleOpponentData
{
	/// <summary>
	/// The opponent picked for the battle: the player data plus main and sub decks, filled from
	/// "battle_opponent_data".
	/// </summary>
	BattleUserData mPlayerData;				// バトル対戦相手プレイヤーデータ(本体)
	_Card.CardData[] mMainDeckData;         // バトル対戦相手デッキデータ
	_Card.CardData[] mSubDeckData;          // バトル対戦相手デッキデータ
	/// <summary>
	/// Encoded JSON of the whole object last given to ConvertFromJson with deck data;
	/// DeckResumeSave stores it.
	/// </summary>
	public string deck_resume_json_data;
	public string player_resume_json_data;

	public BattleOpponentData()
	{
	}

	public BattleOpponentData(BattleOpponentData src)
	{
		Copy(src);
	}

	/// <summary>
	/// The player data is deep-copied through its copy constructor. Array.Clone makes a new array
	/// holding the same elements, so card objects are shared when CardData is a class.
	/// </summary>
	public void Copy(BattleOpponentData src)
	{
		if (src.mPlayerData == null)
			mPlayerData = null;
		else
		    mPlayerData = new BattleUserData(src.mPlayerData);

		if(src.mMainDeckData == null)
			mMainDeckData = null;
		else
			mMainDeckData = src.mMainDeckData.Clone() as _Card.CardData[];

		if (src.mSubDeckData == null)
			mSubDeckData = null;
		else
			mSubDeckData = src.mSubDeckData.Clone() as _Card.CardData[];
	}

	/// <summary>
	/// Stores a copy, so later edits to the caller's object do not reach this one.
	/// </summary>
	public void setPlayerData(BattleUserData data)
	{
		mPlayerData = new BattleUserData(data);
	}

	public BattleUserData PlayerData
	{
		get
		{
			return this.mPlayerData;
		}
	}

	public _Card.CardData[] MainDeckData
    {
		get
        {
			return mMainDeckData;
		}
	}
	public _Card.CardData[] SubDeckData
	{
		get
		{
			return mSubDeckData;
		}
	}

	//デッキ情報をレジューム
	public static void DeckResumeSave(BattleOpponentData c)
	{
		LocalStringSaveData data = new LocalStringSaveData("drbd", "BattleOpponentDataDeck");

		//サーバと同じ暗号化して保存する
		data.resume_data = MonoBehaviourSingleton<ServerManager>.GetInstance().EncryptAes(c.deck_resume_json_data);
		data.Save();
	}

	/// <summary>
	/// Loading also rewrites the saved data. ConvertFromJson re-encodes the JSON and calls
	/// DeckResumeSave, and when "vs_player" is present and player data exists, it also calls
	/// BattleUserData.ResumeSave. Exceptions reach the caller, because the finally block is empty
	/// and there is no catch.
	/// </summary>
	public static void DeckResumeLoad(ref BattleOpponentData c)
	{

		LocalStringSaveData data = new LocalStringSaveData("drbd", "BattleOpponentDataDeck");

		try
		{
			data.Load();
			//サーバと同じ暗号化を解除
			c.deck_resume_json_data = MonoBehaviourSingleton<ServerManager>.GetInstance().DecryptAes(data.resume_data);
			Hashtable sjson = Dorbetor.NewJSON.JsonDecode(c.deck_resume_json_data) as Hashtable;
			if (sjson != null)
			{
				ConvertFromJson(ref c, sjson);
			}
		}
		finally
		{
		}
	}

	/// <summary>
	/// The player part is updated in place only when mPlayerData already exists, for example after
	/// setPlayerData; otherwise "vs_player" is skipped.
	/// </summary>
	public static void ConvertFromJson(ref BattleOpponentData data, Hashtable rjson)
	{
		if (rjson.ContainsKey("battle_opponent_data"))
		{
			Hashtable battle_opponent = rjson["battle_opponent_data"] as Hashtable;
			// If "battle_opponent_data" is not a JSON object, the as cast yields null before
			// ContainsKey is reached.
			if (battle_opponent.ContainsKey("vs_player") && data.mPlayerData != null)
			{
				Hashtable player_info = battle_opponent["vs_player"] as Hashtable;
				BattleUserData.ConvertFromJson(ref data.mPlayerData, player_info);
				// BattleUserData.ConvertFromJson always re-encodes json_data, so after a parse
				// this is normally non-empty and the player is saved.
				if (string.IsNullOrEmpty(data.mPlayerData.json_data) != true)
				{
					BattleUserData.ResumeSave(data.mPlayerData);
				}
			}

			if (battle_opponent.ContainsKey("deck_data"))
			{
				Hashtable deck_data = battle_opponent["deck_data"] as Hashtable;
				List<_Card.CardData> card_dataMain = new List<_Card.CardData>();
				List<_Card.CardData> card_dataSub = new List<_Card.CardData>();
				// A key containing "main_card_id" goes to the main deck, and any other key goes to
				// the sub deck. For example, keys "main_card_id1", "main_card_id2" and
				// "sub_card_id1" give two main cards and one sub card. Hashtable enumeration order
				// is unspecified, so card order within each deck need not follow the key names.
				foreach (string deck_key in deck_data.Keys)
				{
					Hashtable card_data = deck_data[deck_key] as Hashtable;

					if (deck_key.Contains("main_card_id") == true)
					{
						_Card.CardData cardData = new _Card.CardData();
						_Card.CardData.ConvertFromJason(ref cardData, card_data);
						card_dataMain.Add(cardData);
					}
					else
					{
						_Card.CardData cardData = new _Card.CardData();
						_Card.CardData.ConvertFromJason(ref cardData, card_data);
						card_dataSub.Add(cardData);
					}
				}
				// Both deck arrays are rebuilt from scratch whenever "deck_data" is present.
				data.mMainDeckData = card_dataMain.ToArray();
				data.mSubDeckData = card_dataSub.ToArray();
				// The outer object is encoded, not just deck_data, so DeckResumeLoad can feed it
				// back through this same method.
				data.deck_resume_json_data = Dorbetor.NewJSON.JsonEncode(rjson);
				DeckResumeSave(data);
			}
		}
	}
}

/// <summary>
/// BattleStageData
/// </summary>
[System.Serializable]
public class BattleStageData
{
	/// <summary>
	/// Stage settings read from "battle_stage" by JsonConverter. The initial values below stay in
	/// place until ConvertFromJson fills the fields.
	/// </summary>
	[JsonField("battle_location_id",typeof(int))]
	protected int battle_location_id = -1;			// バトルステージの場所ID
	[JsonField("stage_name",typeof(string))]
    protected string stage_name = string.Empty;		// ステージ名称
    [JsonField("target_stage_name", typeof(string))]
    protected string target_stage_name = string.Empty; // バトルではlocalizeタグ
    [JsonField("target_area_name", typeof(string))]
    protected string target_area_name = string.Empty; // バトルではlocalizeタグ
    [JsonField("target_step_name", typeof(string))]
    protected string target_step_name = string.Empty; // バトルではlocalizeタグ

    [JsonField("background_id", typeof(string))]
	protected string background_id = "10001";		// 背景ID
	[JsonField("limit_time", typeof(int))]
	protected int limit_time = -1;					// 制限時間(ディフォルトなら-1にする)

	public BattleStageData()
	{
	}

	public int LocationId
    {
		get
        {
			return this.battle_location_id;
        }
    }

	public string StageName
    {
		get
        {
			return this.stage_name;
        }
    }

	public string StageNameId
	{
		get
		{
			return this.target_stage_name;
		}
	}

	public string AreaNameId
	{
		get
		{
			return this.target_area_name;
		}
	}

	public string StepNameId
	{
		get
		{
			return this.target_step_name;
		}
	}

	public string Background
    {
		get
        {
			return this.background_id;
        }
    }

	public int LimitTime
    {
		get
        {
			return this.limit_time;
        }
    }

	/// <summary>
	/// A response without "battle_stage" leaves data as it was.
	/// </summary>
	public static void ConvertFromJson(ref BattleStageData data, Hashtable rjson)
	{
		if (rjson.ContainsKey("battle_stage"))
		{
			Hashtable battleStage = rjson["battle_stage"] as Hashtable;
			JsonConverter.FromJson<BattleStageData>(battleStage, ref data);
		}
	}
}

/// <summary>
/// バトル終了パケット
/// </summary>
public class BattleFinishPacket : SessionData
{
	/// <summary>
	/// The only strings the Result setter writes into result.
	/// </summary>
	private const string win = "win";
	private const string lose = "lose";
	private const string retired = "retired";
	private const string timeup = "timeup";

	//////////////////////////////////////////////////////////////////////////
	[JsonField("event_type", typeof(int))]
	private int event_type;	// イベントタイプ
	[JsonField("vs_player_public_id",typeof(string))]
	private string vsPlayerID = "0";	// 対戦相手
	[JsonField("free_battle", typeof(bool))]
	private bool free_battle = false;   // フリーバトル
	[JsonField("c_decknum",typeof(int))]
	private int deck_index;				// デッキインデックス
	[JsonField("result", typeof(string))]
	private string result = string.Empty;	// 結果
	[JsonField("encount_battle",typeof(bool))]
	private bool encount_battle;
	[JsonField("entry_count",typeof(int))]
	private int entry_count;
	[JsonField("revenge_id", typeof(string))]
	private string revenge_id = string.Empty;	// 復讐用ID
	[JsonField("guild_help_id", typeof(string))]
	private string guild_help_id = string.Empty;    // ギルドヘルプ用ID
	[JsonField("battle_location_id", typeof(int))]
	private int battle_location_id = -1;			// バトルステージの場所ID

	[JsonField("zeni", typeof(int))]
	private int zeni = 0;											// zeni
	/// <summary>
	/// This field has no JsonField attribute, unlike the fields above; setOpponentPlayerData fills
	/// it with the opponent's main deck array.
	/// </summary>
	private _Card.CardData[] vs_deck_data;							// 敵デッキ情報

	public BattleFinishPacket(Ralnezo.CmnAccount.SessionKey _sessionKey) : base( _sessionKey )
	{
	}
	public BattleFinishPacket( SessionData _sessionKey ) : base( _sessionKey )
	{
	}
	public BattleFinishPacket(BattleFinishPacket src) : base( src )
	{
		Copy( src );
	}

	public void setEventType(int _event_type)
	{
		event_type = _event_type;
	}

	public void setEnableFreeBattle(bool _free)
	{
		free_battle = _free;
	}

	/// <summary>
	/// Takes the entry count from the player's account data.
	/// </summary>
	public void setSequence(UserAccountData playerData)
	{
		this.entry_count = playerData.BattleEntryCount;
	}

	/// <summary>
	/// data.PlayerData must be set. The IDs are read through RevengeId and GuildHelpId, so empty
	/// IDs go out as "0". The main deck array is stored by reference, not copied.
	/// </summary>
	public void setOpponentPlayerData(BattleOpponentData data)
	{
		this.vsPlayerID = data.PlayerData.PublicId;
		this.vs_deck_data = data.MainDeckData;
		this.revenge_id = data.PlayerData.RevengeId;
		this.guild_help_id = data.PlayerData.GuildHelpId;
	}

	public void setCurrentDeckIndex(int _deck_index)
	{
		deck_index = _deck_index;
	}

	public void setBattleStage(BattleStageData _BattleStageData)
    {
		this.battle_location_id = _BattleStageData.LocationId;
	}

	/// <summary>
	/// zeni is taken from the coin count in PlayerStat.
	/// </summary>
	public void setBattleData( PlayerStat _PlayerStat )
	{
		this.zeni = _PlayerStat._coin;
	}

	/// <summary>
	/// Write-only mapping from the clear state to the result string. For example, _BATTLE_TIME_OVER
	/// gives "timeup", and any state not listed is logged as an error and sent as "retired".
	/// </summary>
	public StageID.ClearState Result
	{
		set
		{
			switch (value)
			{
				case StageID.ClearState._BATTLE_LOSE:
					result = lose;
					break;
				case StageID.ClearState._BATTLE_RETIRE:
					result = retired;
					break;
				case StageID.ClearState._BATTLE_WIN:
					result = win;
					break;
				case StageID.ClearState._BATTLE_TIME_OVER:
					result = timeup;
					break;
				default:
					AppDebug.LogError("battle:" + value.ToString());
					result = retired;
					break;
			}
		}
	}

	/// <summary>
	/// Copies only this class's fields, with vs_deck_data shared by reference; the copy
	/// constructor's base(src) covers the session part.
	/// </summary>
	public void Copy(BattleFinishPacket src)
	{
		event_type = src.event_type;
		vsPlayerID = src.vsPlayerID;
		free_battle = src.free_battle;
		deck_index = src.deck_index;
		result = src.result;
		encount_battle = src.encount_battle;
		revenge_id = src.revenge_id;
		guild_help_id = src.guild_help_id;
		battle_location_id = src.battle_location_id;
		entry_count = src.entry_count;
		vs_deck_data = src.vs_deck_data;
		zeni = src.zeni;
	}
	/// <summary>
	/// Builds a fresh Hashtable, which JsonConverter.ToJsonFiled fills from the attributed fields.
	/// </summary>
	public  static Hashtable ConvertToJson( BattleFinishPacket data )
	{
		Hashtable hash = new Hashtable();

		JsonConverter.ToJsonFiled(data, ref hash);

		return hash;
	}
}


/// <summary>
/// クエスト終了サーバーデータ
/// </summary>
public sealed class BattleEndData
    : QuestEndData
    // ServerDataを継承していないので注意。ResData 内の battle_end_data の先頭に、
    // ResData 内の battle_base_point を含む。
{
	public class BestSqueadReward : BakusouReward
	{
		public BestSqueadReward()
		{
		}
	}
	/// <summary>
	/// The best-squads part of a battle end response, built by ConvertFromJson from
	/// "bestsquads_result".
	/// </summary>
	public class BestSquadsResult
	{
		[JsonField("distance_covered",typeof(int))]
		public int distanceCovered;
		[JsonField("total",typeof(int))]
		public int total;
		public BestSqueadReward next;
		public BestSqueadReward[] rewards;
		[JsonField("texture_url", typeof(string))]
		public string texture_url = string.Empty;
		[JsonField("texture_name", typeof(string))]
		public string texture_name = string.Empty;

		public BestSquadsResult()
		{
		}

		/// <summary>
		/// MemberwiseClone is shallow, so the clone shares next and the rewards array with the
		/// source. BattleEndData.Copy relies on this clone.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}

		/// <summary>
		/// Returns null when "bestsquads_result" is absent. next and rewards are built only when
		/// their keys are present and not null, and rewards stays null rather than becoming an
		/// empty array when the list is empty.
		/// </summary>
		public static BestSquadsResult ConvertFromJson(Hashtable rjson)
		{
			if (rjson.ContainsKey("bestsquads_result"))
			{
				Hashtable resultJson = rjson["bestsquads_result"] as Hashtable;
				BestSquadsResult result = new BestSquadsResult();
				JsonConverter.FromJson<BestSquadsResult>(resultJson, ref result);
				if (resultJson.ContainsKey("next_reward") && resultJson["next_reward"] != null)
				{
					Hashtable nextRewardJson = resultJson["next_reward"] as Hashtable;
					result.next = new BattleEndData.BestSqueadReward();
					JsonConverter.FromJson<BattleEndData.BestSqueadReward>(nextRewardJson, ref result.next);
				}
				if (resultJson.ContainsKey("rewards") && resultJson["rewards"] != null)
				{
					ArrayList rewards = resultJson["rewards"] as ArrayList;
					List<BestSqueadReward> rewardList = new List<BestSqueadReward>();
					foreach(Hashtable reward in rewards)
                    {
						BestSqueadReward data = new BestSqueadReward();
						JsonConverter.FromJson<BattleEndData.BestSqueadReward>(reward, ref data);
						rewardList.Add(data);
					}
					if(rewardList.Count > 0)
                    {
						result.rewards = rewardList.ToArray();
                    }
				}
				return result;
			}

			return null;
		}
	}

	/// <summary>
	/// Battle-specific result values filled by JsonConverter in ConvertFromJson; the quest part
	/// comes from the base class.
	/// </summary>
	[JsonField("battle_base_point", typeof(int))]
	private int battle_base_point;			// ベース獲得ポイント
	[JsonField("battle_point", typeof(int))]
	private int battle_point;				// 獲得ポイント(ポイントx格差オッズ)
	[JsonField("add_battle_point", typeof(int))]
	private int add_battle_point;			// 获取总积分(以上合计)
	[JsonField("diff_grade", typeof(int))]
	private int diff_grade;					// 格差値
	[JsonField("diff_grade_odds", typeof(float))]
	private float diff_grade_odds;			// 格差オッズ
	[JsonField("revenge_odds", typeof(float))]
	private float revenge_odds;             // 復讐ボーナス
	[JsonField("guild_help_odds", typeof(float))]
	private float guild_help_odds;	        // ギルドヘルプボーナス
	[JsonField("battle_num", typeof(int))]
	private int battle_num;					// バトル回数
	[JsonField("battle_num_odds", typeof(float))]
	private float battle_num_odds;			// バトル回数クリスタルオッズ
	[JsonField("next_battle_point", typeof(int))]
	private int next_battle_point;			// 次の勝利獲得ポイント
	[JsonField("next_battle_win_count", typeof(int))]
	private int next_battle_win_count;      // 次の勝利獲得ポイントになるまでの勝利回数
	private BestSquadsResult _bestSquadsResult;

	public BattleEndData()
	{
	}

	public BattleEndData( BattleEndData src )
	{
		Copy( src );
	}

	/// <summary>
	/// Copies the battle fields, clones the best-squads result shallowly, and lets base.Copy copy
	/// the quest part.
	/// </summary>
	public void Copy( BattleEndData src )
	{
		add_battle_point = src.add_battle_point;
		battle_point = src.battle_point;
		battle_base_point = src.battle_base_point;
		diff_grade = src.diff_grade;
		diff_grade_odds = src.diff_grade_odds;
		revenge_odds = src.revenge_odds;
		guild_help_odds = src.guild_help_odds;
		next_battle_point = src.next_battle_point;
		next_battle_win_count = src.next_battle_win_count;
		if(src._bestSquadsResult != null)
			_bestSquadsResult = src._bestSquadsResult.Clone() as BestSquadsResult;
		else
			_bestSquadsResult = null;
		battle_num_odds = src.battle_num_odds;
		battle_num = src.battle_num;
		base.Copy(src);
	}

	public int BattleBasePoint
	{
		get
		{
			return this.battle_base_point;
		}
	}

	public int BattlePoint
	{
		get
		{
			return this.battle_point;
		}
	}

	public int AddBattlePoint
	{
		get
		{
			return this.add_battle_point;
		}
	}

	public int DiffGrade
	{
		get
		{
			return this.diff_grade;
		}
	}

	public float DiffGradeOdds
	{
		get
		{
			return this.diff_grade_odds;
		}
	}

	public float RevengeOdds
	{
		get
		{
			return this.revenge_odds;
		}
	}

	public float GuildHelpOdds
	{
		get
		{
			return this.guild_help_odds;
		}
	}

	public int BattleNum
	{
		get
		{
			return this.battle_num;
		}
	}

	public float BattleNumOdds
	{
		get
		{
			return this.battle_num_odds;
		}
	}

	public int NextBattlePoint
	{
		get
		{
			return this.next_battle_point;
		}
	}
	public int NextBattleWinCount
	{
		get
		{
			return this.next_battle_win_count;
		}
	}

	public BestSquadsResult bestSquadsResult
	{
		get
		{
			return _bestSquadsResult;
		}
	}

	/// <summary>
	/// Clears only the best-squads result; all point and odds values stay.
	/// </summary>
	public void EventClear()
	{
		if (_bestSquadsResult != null)
			_bestSquadsResult = null;
	}

	/// <summary>
	/// The steps run in order. JsonConverter fills the battle fields, the best-squads result is
	/// parsed, and then the quest part is parsed into a fresh QuestEndData. A ref QuestEndData
	/// argument cannot bind to ref BattleEndData, so the base class's parser handles it.
	/// endData.Copy(data) likewise resolves to the inherited Copy for QuestEndData, not the
	/// BattleEndData overload. The return value is whatever the base parser returns.
	/// </summary>
	public static bool ConvertFromJson( ref BattleEndData endData, Hashtable rjson )
	{
		JsonConverter.FromJson<BattleEndData>(rjson, ref endData);
		endData._bestSquadsResult = BestSquadsResult.ConvertFromJson(rjson);

		QuestEndData data = new QuestEndData();
		bool w_bakusou = ConvertFromJson(ref data, rjson);	// QuestData部の変換
		endData.Copy(data);	//	データのコピー

		return w_bakusou;
	}
}
