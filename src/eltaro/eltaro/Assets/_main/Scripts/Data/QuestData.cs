/*
 * Holds data objects for quests, mapped to and from JSON hashtables through JsonFieldAttribute
 * keys and JsonConverter. QuestEnemyData is a read-only view of one enemy entry. QuestFinishData
 * is the result report sent at the end of a quest. ConvertToJson writes its attributed fields and
 * adds optional "record_data" and "deck_data" tables built by Copy(PlayerStat, StatRecord,
 * DeckStatus). QuestEndData parses the end-of-quest reply in ConvertFromJson, filling nested
 * reward, rank-up, buddy, item and experience data. That call also writes player, quest-list and
 * encounter-battle state into GameContext. Most of its getters hand out clones of the stored
 * objects or arrays.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using _Card;

/// <summary>
/// Before any JSON is applied, the field initialisers give front and score 1, and the ids, wave,
/// item, drop and asset values 0.
/// </summary>
[Serializable]
public class QuestEnemyData
{
    [JsonFieldAttribute("enemy_mst_id", typeof(int))]
    protected int enemy_mst_id = 0;

    [JsonFieldAttribute("quest_mst_id", typeof(int))]
    protected int quest_mst_id = 0;

    [JsonFieldAttribute("wave", typeof(int))]
    protected int wave = 0;

    [JsonFieldAttribute("front", typeof(int))]
    protected int front = 1;

    [JsonFieldAttribute("score", typeof(int))]
    protected int score = 1;

    [JsonFieldAttribute("texture_0", typeof(string))]
    protected string texture_0;

    [JsonFieldAttribute("texture_1", typeof(string))]
    protected string texture_1;

    /// <summary>
    /// The JSON value is declared as int but kept as the CardParam.ATTR enum.
    /// </summary>
    [JsonFieldAttribute("attr", typeof(int))]
    protected CardParam.ATTR _attr;

    [JsonFieldAttribute("pow", typeof(int))]
    protected int pow;

    [JsonFieldAttribute("def", typeof(int))]
    protected int def;

    [JsonFieldAttribute("life", typeof(int))]
    protected int life;

    [JsonFieldAttribute("item_id", typeof(int))]
    protected int item_id = 0;

    [JsonFieldAttribute("drop_rate", typeof(int))]
    protected int drop_rate = 0;

    [JsonFieldAttribute("item_num", typeof(int))]
    protected int item_num = 0;

    /// <summary>
    /// The JSON value is declared as Double but kept as a float.
    /// </summary>
    [JsonFieldAttribute("count", typeof(System.Double))]
    protected float count = 0f;

    [JsonFieldAttribute("background_id", typeof(int))]
    protected int background_id = 0;

    [JsonFieldAttribute("direction")]
    protected string direction = string.Empty;

    [JsonFieldAttribute("asset_type", typeof(int))]
    protected int asset_type_id = 0;

    [JsonFieldAttribute("prefab_last", typeof(string))]
    protected string prefab_last = string.Empty;

    [JsonFieldAttribute("prefab", typeof(string))]
    protected string prefab = string.Empty;

	public int Front { get { return front; } }
	public int Score { get { return score; } }
	public string Texture0 { get { return texture_0; } }
	public string Texture1 { get { return texture_1; } }
	public CardParam.ATTR Attr { get { return _attr; } }
	public int Pow { get { return pow; } }
	public int Def { get { return def; } }
	public int Life { get { return life; } }
	public int ItemId { get { return item_id; } }
	public int DropRate { get { return drop_rate; } }
	public int ItemNum { get { return item_num; } }
	public float Count { get { return count; } }
	public int BackgroundId { get { return background_id; } }
	public string Direction { get { return direction; } }
	public int AssetTypeId { get { return asset_type_id; } }
    public string LastShotPrefabName { get { return prefab_last; } }
	public string PrefabName { get { return prefab; } }

	/// <summary>
	/// False for both null and "", true for any other prefab name.
	/// </summary>
	public bool EnablePrefabName
	{
		get
		{
			if (string.IsNullOrEmpty(prefab))
				return false;
			return true;
		}
	}

    /// <summary>
    /// Same test as EnablePrefabName, applied to prefab_last, which LastShotPrefabName exposes.
    /// </summary>
    public bool EnableLastShotPrefabName
    {
        get
        {
            if (string.IsNullOrEmpty(prefab_last))
                return false;
            return true;
        }
    }
        
	//データのコピー
	private void Copy(QuestEnemyData src)
	{
		// Copies all 20 serialized fields, including enemy_mst_id, quest_mst_id and wave, which
		// have no public getter.
		enemy_mst_id = src.enemy_mst_id;
		quest_mst_id = src.quest_mst_id;
		wave = src.wave;
		front = src.front;
		score = src.score;
		texture_0 = src.texture_0;
		texture_1 = src.texture_1;
		_attr = src._attr;
		pow = src.pow;
		def = src.def;
		life = src.life;
		item_id = src.item_id;
		drop_rate = src.drop_rate;
		item_num = src.item_num;
		count = src.count;
		background_id = src.background_id;
		direction = src.direction;
		asset_type_id = src.asset_type_id;
        prefab_last = src.prefab_last;
		prefab = src.prefab;
	}
}

/// <summary>
/// Only fields with JsonFieldAttribute are written by JsonConverter; _RecordData and _DeckData are
/// added by hand in ConvertToJson.
/// </summary>
[System.Serializable]
public class QuestFinishData : SessionData
{
    /// <summary>
    /// The only two values the Result setter writes into result.
    /// </summary>
    private const string clear = "clear";
    private const string failed = "failed";

    [JsonFieldAttribute("quest_mst_id", typeof(int))]
    public int quest_mst_id = -1;

    [JsonFieldAttribute("result", typeof(string))]
    public string result = "faild";

    [JsonFieldAttribute("score", typeof(int))]
    public int mScore;

    [JsonFieldAttribute("ball", typeof(int))]
    public int mBall;

    [JsonFieldAttribute("zeni", typeof(int))]
    public int mZeni;

    [JsonFieldAttribute("helper_public_id", typeof(string))]
    public string helper_public_id = string.Empty;

    [JsonFieldAttribute("helper_state", typeof(int))]
    public int helper_state;

    private RecordData _RecordData;

    private DeckData _DeckData;

    public QuestFinishData(Ralnezo.CmnAccount.SessionKey _sessionKey)
        : base(_sessionKey)
    { }

    public QuestFinishData(SessionData _sessionKey)
        : base(_sessionKey)
    {
    }

    /// <summary>
    /// The base constructor copies the session part and Copy copies the report fields. _RecordData
    /// and _DeckData are left null, so the copy carries no record or deck section.
    /// </summary>
    public QuestFinishData(QuestFinishData src)
        : base(src)
    {
        Copy(src);
    }

    //データのコピー
    public void Copy(QuestFinishData src)
    {
        quest_mst_id = src.quest_mst_id;
        result = src.result;
        mScore = src.mScore;
        mBall = src.mBall;
        mZeni = src.mZeni;
        helper_public_id = src.helper_public_id;
        helper_state = src.helper_state;
    }

    /// <summary>
    /// Score, ball and coin go to mScore, mBall and mZeni. The record and deck parts are rebuilt on
    /// every call, or set to null when their argument is null so ConvertToJson leaves them out.
    /// </summary>
    public void Copy(PlayerStat src, StatRecord stat, DeckStatus deck_status)
    {
        mScore = src._score;
        mBall = src._ball;
        mZeni = src._coin;

        _RecordData = null;
        if (stat != null)
        {
            _RecordData = new RecordData();
            _RecordData.Copy(stat);
        }

        _DeckData = null;
        if (deck_status != null)
        {
            _DeckData = new DeckData();
            _DeckData.Copy(deck_status);
        }
    }

    public void setHelperPlayerData(StageID _stage)
    {
        helper_public_id = _stage.getQuestHelperPublicId();
        // The helper status from the stage is stored as its integer value.
        helper_state = (int)_stage.getQuestHelperStatus();
    }

    /// <summary>
    /// Per-enemy battle statistics, one list entry per enemy, read from comma-separated strings in
    /// a StatRecord.
    /// </summary>
    public class RecordData
    {
        private ArrayList continue_num_each_enemy;
        private ArrayList fullcombo_num_each_enemy;
        private ArrayList turn_num_each_enemy;
        private ArrayList fever_num_each_enemy;
        private ArrayList fever_value_each_enemy;
        private int final_attack_num;

        public RecordData()
        {

        }

        public void Copy(StatRecord stat)
        {
            // Each stat string is a comma list of integers, e.g. "2,0,1" becomes [2, 0, 1].
            continue_num_each_enemy = convertArray(stat.getString(StatRecord.Stat._ContinueCount));
            fullcombo_num_each_enemy = convertArray(stat.getString(StatRecord.Stat._FullComboCount));
            turn_num_each_enemy = convertArray(stat.getString(StatRecord.Stat._TurnCount));
            fever_num_each_enemy = convertArray(stat.getString(StatRecord.Stat._FeverEffCount));
            fever_value_each_enemy = convertArray(stat.getString(StatRecord.Stat._StartFeverPower));

            // Only the first last-shot entry is kept. An empty list leaves final_attack_num as it
            // was, which is 0 on a new RecordData.
            ArrayList final_attack = convertArray(stat.getString(StatRecord.Stat._LastShotTurn));
            if (final_attack.Count > 0)
                final_attack_num = (int)final_attack[0];

        }

        private ArrayList convertArray(string data)
        {
            ArrayList rData = new ArrayList();

            // RemoveEmptyEntries drops empty pieces, so "1,,3" gives [1, 3] and "" gives an empty
            // list. A piece that is not an integer makes int.Parse throw FormatException.
            string[] data1 = data.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            foreach(string d1 in data1)
            {
                int d2 = int.Parse(d1);
                rData.Add(d2);
            }

            return rData;
        }

        /// <summary>
        /// Built by hand with fixed keys because RecordData's fields carry no JsonFieldAttribute.
        /// </summary>
        public static System.Collections.Hashtable ConvertToJson(RecordData data)
        {
            System.Collections.Hashtable src = new System.Collections.Hashtable()
            {
                {"continue_num_each_enemy",data.continue_num_each_enemy},
                {"fullcombo_num_each_enemy",data.fullcombo_num_each_enemy},
                {"turn_num_each_enemy",data.turn_num_each_enemy},
                {"fever_num_each_enemy",data.fever_num_each_enemy},
                {"fever_value_each_enemy",data.fever_value_each_enemy},
                {"final_attack_num",data.final_attack_num}
            };
            return src;
        }
    }

    /// <summary>
    /// Written with JsonConverter.ToJsonFiled in ConvertToJson, under the keys given by its
    /// attributes.
    /// </summary>
    public class DeckData
    {
        [JsonFieldAttribute("totalPower", typeof(int))]
        public int totalPower;

        [JsonFieldAttribute("offence", typeof(int))]
        public int offence;

        [JsonFieldAttribute("defence", typeof(int))]
        public int defence;

        [JsonFieldAttribute("hitPoint", typeof(int))]
        public int hitPoint;

        [JsonFieldAttribute("ATTR_TIGER", typeof(int))]
        public int ATTR_TIGER;

        [JsonFieldAttribute("ATTR_FALCON", typeof(int))]
        public int ATTR_FALCON;

        [JsonFieldAttribute("ATTR_SCORPION", typeof(int))]
        public int ATTR_SCORPION;

        public DeckData()
        {

        }

        public void Copy(DeckStatus status)
        {
            totalPower = status.totalPower;
            offence = status.offence;
            defence = status.defence;
            hitPoint = status.hitPoint;
            // Each attribute field holds the deck's offence against that attribute as returned by
            // GetOffenceVsAttr.
            ATTR_FALCON = status.GetOffenceVsAttr(CardParam.ATTR.ATTR_FALCON);
            ATTR_TIGER = status.GetOffenceVsAttr(CardParam.ATTR.ATTR_TIGER);
            ATTR_SCORPION = status.GetOffenceVsAttr(CardParam.ATTR.ATTR_SCORPION);
        }
    }

    public int Id
    {
        get { return quest_mst_id; }
        set { quest_mst_id = value; }
    }

    /// <summary>
    /// Write-only. _QUEST_CLEAR gives "clear" and _RETIRE gives "failed". Any other state logs an
    /// error and also gives "failed".
    /// </summary>
    public StageID.ClearState Result
    {
        set
        {
            switch (value)
            {
                case StageID.ClearState._QUEST_CLEAR:
                    result = clear;
                    break;

                case StageID.ClearState._RETIRE:
                    result = failed;
                    break;

                default:
                    AppDebug.LogError("quest:" + value.ToString());
                    result = failed;
                    break;
            }
        }
    }

    public static Hashtable ConvertToJson(QuestFinishData data)
    {
        Hashtable src = new Hashtable();

        // Attributed fields go in first. The two nested tables are added only when Copy built
        // them.
        JsonConverter.ToJsonFiled(data, ref src);

        if (data._RecordData != null)
        {
            Hashtable record_Data = RecordData.ConvertToJson(data._RecordData);
            src.Add("record_data", record_Data);
        }

        if (data._DeckData != null)
        {
            Hashtable deck_Data = new Hashtable();
            JsonConverter.ToJsonFiled(data._DeckData, ref deck_Data);
            src.Add("deck_data", deck_Data);
        }

        return src;
    }
}

/// <summary>
/// Filled by ConvertFromJson. Nested objects and lists have no attribute and are built there from
/// their own keys.
/// </summary>
[System.Serializable]
public class QuestEndData : PacketBaseData
{
	private DachiData[] _dachiList;
	private ItemData[] _itemList;
	private RankUpData _rankUpData;
    private QuestReward[] _questReward;
    private BakusouResult _bakusouResult;

    [JsonFieldAttribute("exp", typeof(int))]
    private int exp;

    [JsonFieldAttribute("zeni", typeof(int))]
    private int zeni;

	[JsonFieldAttribute("get_zeni", typeof(int))]
	private int get_zeni;

    [JsonFieldAttribute("guild_bounus_zeni", typeof(int))]
    private int guild_bounus_zeni;

	[JsonFieldAttribute("to_next", typeof(int))]
	private int toNext;

	[JsonFieldAttribute("prev_exp", typeof(int))]
	public int prevExp = 0;

	/// <summary>
	/// No attribute; ConvertFromJson fills it from "exp_list".
	/// </summary>
	public int[] expList = null;

    [JsonFieldAttribute("encount_battle", typeof(bool))]
    private bool encount_battle = false;

    /// <summary>
    /// Built only when encount_battle is true in the reply.
    /// </summary>
    private BattleOpponentData encountBattleOpponentData = null;

	private _Card.CardData tips_card_data = null;

	public QuestEndData()
	{
	}

	public QuestEndData(QuestEndData src)
	{
		Copy(src);
	}

	/// <summary>
	/// Arrays are cloned shallowly: a new array holding the same element objects. RankUpData and
	/// BakusouResult are memberwise clones, so BakusouResult's next and rewards stay shared.
	/// Opponent data goes through its copy constructor, and tips_card_data is the same reference.
	/// </summary>
	public void Copy(QuestEndData src)
	{
		exp = src.exp;
		zeni = src.zeni;
		get_zeni = src.get_zeni;
        guild_bounus_zeni = src.guild_bounus_zeni;
		toNext = src.toNext;

		if (src._itemList == null) _itemList = null;
		else _itemList = src._itemList.Clone() as ItemData[];

		if (src._dachiList == null) _dachiList = null;
		else _dachiList = src._dachiList.Clone() as DachiData[];

		if (src._rankUpData == null) _rankUpData = null;
		else _rankUpData = src._rankUpData.Clone() as RankUpData;

        if (src._questReward == null) _questReward = null;
        else _questReward = src._questReward.Clone() as QuestReward[];

        if (src._bakusouResult == null) _bakusouResult = null;
        else _bakusouResult = src._bakusouResult.Clone() as BakusouResult;

		prevExp = src.prevExp;
        encount_battle = src.encount_battle;
        if (src.encountBattleOpponentData == null)
            encountBattleOpponentData = null;
        else
            encountBattleOpponentData = new BattleOpponentData(src.encountBattleOpponentData);

		if (src.expList == null) expList = null;
		else expList = src.expList.Clone() as int[];

		tips_card_data = src.tips_card_data;
	}

    /// <summary>
    /// RankUpData holds only ints, so edits to the returned clone do not reach the stored one. For
    /// the reward array only the array is new, and its elements are shared.
    /// </summary>
    public RankUpData rankUpData { get { return (_rankUpData != null) ? (_rankUpData.Clone() as RankUpData) : null; } }

    public QuestReward[] questReward { get { return (_questReward != null) ? (_questReward.Clone() as QuestReward[]) : null; } }

    public BakusouResult bakusouResult { get { return (_bakusouResult != null) ? (_bakusouResult.Clone() as BakusouResult) : null; } }

    /// <summary>
    /// After this, bakusouResult returns null.
    /// </summary>
    public void EventClear()
    {
        if (_bakusouResult != null)
        { _bakusouResult = null; }
    }

    public DachiData[] DachiList { get { return _dachiList.Clone() as DachiData[]; } }
	/// <summary>
	/// 0 when the reply had no items, since ConvertFromJson only stores the list when it has at
	/// least one entry.
	/// </summary>
	public int ItemListNum { get { return (_itemList == null) ? 0 : _itemList.Length; } }
	public ItemData[] ItemList { get { return _itemList.Clone() as ItemData[]; } }
	public int Exp { get { return exp; } }
	public int Zeni { get { return zeni; } }
	public int GetZeni { get { return get_zeni; } }
    public int GuildBounusZeni { get { return guild_bounus_zeni; } }
	public int ToNext { get { return toNext; } }

	public class DachiData
	{
        public _Card.CardData card_data;

		[JsonFieldAttribute("exp", typeof(int))]
		public int exp;

		[JsonFieldAttribute("current_kizuna_point", typeof(int))]
		public int current_kizuna_point;

		[JsonFieldAttribute("max_kizuna_point", typeof(int))]
		public int max_kizuna_point;

		/// <summary>
		/// A nonzero value is what IsNewMabu looks for.
		/// </summary>
		[JsonFieldAttribute("be_mabu", typeof(int))]
		public int be_mabu;

		[JsonFieldAttribute("bonus", typeof(string))]
		public string bonus;

        [JsonFieldAttribute("name", typeof(string))]
        public string name;

        [JsonFieldAttribute("bonus_count", typeof(int))]
        public int bonus_count;
	}

	public class ItemData
	{
		[JsonFieldAttribute("id")]
		public string id = "0";

		[JsonFieldAttribute("type", typeof(int))]
		public int type;

		[JsonFieldAttribute("num", typeof(int))]
		public int num;

        [JsonFieldAttribute("count_group", typeof(int))]
        public int count_group;

        [JsonFieldAttribute("is_new", typeof(int))]
        public int is_new;
	}

	public class RankUpData
	{
		[JsonFieldAttribute("oldLv", typeof(int))]
		public int oldLv;

		[JsonFieldAttribute("newLv", typeof(int))]
		public int newLv;

		[JsonFieldAttribute("oldStamina", typeof(int))]
		public int oldStamina;

		[JsonFieldAttribute("newStamina", typeof(int))]
		public int newStamina;

		[JsonFieldAttribute("oldSubdeckNum", typeof(int))]
		public int oldSubdeckNum;

		[JsonFieldAttribute("newSubdeckNum", typeof(int))]
		public int newSubdeckNum;

		[JsonFieldAttribute("oldCost", typeof(int))]
		public int oldCost;

		[JsonFieldAttribute("newCost", typeof(int))]
		public int newCost;

		[JsonFieldAttribute("oldRespect", typeof(int))]
		public int oldRespect;

		[JsonFieldAttribute("newRespect", typeof(int))]
		public int newRespect;

		[JsonFieldAttribute("oldSupport", typeof(int))]
		public int oldSupport;

		[JsonFieldAttribute("newSupport", typeof(int))]
		public int newSupport;

		/// <summary>
		/// Memberwise clone; every field is an int, so the copy is independent.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}

    public class QuestReward
    {
        [JsonFieldAttribute("message", typeof(string))]
        public string message;

        [JsonFieldAttribute("name", typeof(string))]
        public string name;

        [JsonFieldAttribute("num", typeof(int))]
        public int num;

        [JsonFieldAttribute("image", typeof(string))]
        public string image;

        [JsonFieldAttribute("asset_type", typeof(int))]
        public int assetType;

        /// <summary>
        /// Memberwise clone; the string fields are shared references, and strings cannot be changed
        /// in place.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    public class BakusouReward
    {
        [JsonFieldAttribute("name", typeof(int))]
        public string name;

        [JsonFieldAttribute("asset_num", typeof(int))]
        public int num;

        [JsonFieldAttribute("point", typeof(int))]
        public int point;

        [JsonFieldAttribute("asset_id", typeof(int))]
        public int assetID;

        [JsonFieldAttribute("asset_type_id", typeof(int))]
        public int assetTypeID;

        public object Clone()
        {
            return MemberwiseClone();
        }

    }

    /// <summary>
    /// next and rewards have no attribute; ConvertFromJson fills them from the nested "next" and
    /// "reward" keys.
    /// </summary>
    public class BakusouResult
    {
        [JsonFieldAttribute("clear_point", typeof(int))]
        public int clearPoint;

        [JsonFieldAttribute("achievement_bonus", typeof(int))]
        public int achievementBonus;

        [JsonFieldAttribute("treasure_bonus", typeof(int))]
        public int treasureBonus;

        [JsonFieldAttribute("multiple", typeof(int))]
        public int multiple;

        [JsonFieldAttribute("distance_covered", typeof(int))]
        public int distanceCovered;

        public BakusouReward next;

        [JsonFieldAttribute("total", typeof(int))]
        public int total;

        public BakusouReward[] rewards;

        [JsonFieldAttribute("texture_url", typeof(string))]
        public string texture_url = string.Empty;

        [JsonFieldAttribute("texture_name", typeof(string))]
        public string texture_name = string.Empty;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

	/// <summary>
	/// Returns false only for a null reply; otherwise it fills endData and returns true. Besides
	/// filling endData it changes shared GameContext state.
	/// </summary>
	public static bool ConvertFromJson(ref QuestEndData endData, Hashtable rjson)
	{
        if (rjson == null)
        {
            Debug.LogWarning("rjson is null");
            return false;
        }
        
        // フィールド設定
        JsonConverter.FromJson<QuestEndData>(rjson, ref endData);

        // A new RankUpData replaces any earlier one whenever the key is present.
        if (rjson.ContainsKey("rankUpData"))
		{
			Hashtable rankUpDataHashTable = rjson["rankUpData"] as Hashtable;

            endData._rankUpData = new RankUpData();
			JsonConverter.FromJson<RankUpData>(rankUpDataHashTable, ref endData._rankUpData);
		}

        // One QuestReward per list entry, so three entries give an array of length 3.
        if (rjson.ContainsKey("quest_reward"))
        {
            ArrayList questRewardArray = rjson["quest_reward"] as ArrayList;
            int rewardNum = questRewardArray.Count;

            endData._questReward = new QuestReward[rewardNum];
            for (int i = 0; i < rewardNum; ++i)
            {
                endData._questReward[i] = new QuestReward();
                Hashtable questReward = questRewardArray[i] as Hashtable;
                JsonConverter.FromJson<QuestReward>(questReward, ref endData._questReward[i]);
            }
        }       

        if (rjson.ContainsKey("bakusou_result"))
        {
            Hashtable resultHashTable = rjson["bakusou_result"] as Hashtable;
            endData._bakusouResult = new BakusouResult();

            JsonConverter.FromJson<BakusouResult>(resultHashTable, ref endData._bakusouResult);

            // The nested next and reward entries are read after the flat fields of the result
            // table.
            if (resultHashTable.ContainsKey("next"))
            {
                Hashtable next = resultHashTable["next"] as Hashtable;
                endData._bakusouResult.next = new BakusouReward();
                JsonConverter.FromJson<BakusouReward>(next, ref endData._bakusouResult.next);
            }

            if (resultHashTable.ContainsKey("reward"))
            {
                ArrayList rewardArray = resultHashTable["reward"] as ArrayList;
                int rewardNum = rewardArray.Count;
                endData._bakusouResult.rewards = new BakusouReward[rewardNum];
                for (int i = 0; i < rewardNum; ++i)
                {
                    Hashtable reward = rewardArray[i] as Hashtable;
                    endData._bakusouResult.rewards[i] = new BakusouReward();
                    JsonConverter.FromJson<BakusouReward>(reward, ref endData._bakusouResult.rewards[i]);
                }
            }
        }

		// An entry that is not a table is kept as a null slot, so list positions match the reply's
		// order; IsNewMabu skips nulls.
		var dachi_list = new List<DachiData>();
		if (rjson.ContainsKey("dachi_info"))
		{
			var wk_dachi_list = rjson["dachi_info"] as ArrayList;
			int wk_dachi_num = wk_dachi_list.Count;
			for (int wk_dachi_idx = 0; wk_dachi_idx < wk_dachi_num; wk_dachi_idx++)
			{
				var nowCardHashtable = wk_dachi_list[wk_dachi_idx] as Hashtable;
                DachiData dachiData = null;
                if (nowCardHashtable != null)
                {
                    dachiData = new DachiData();
                    JsonConverter.FromJson(nowCardHashtable, ref dachiData);
                }
                dachi_list.Add(dachiData);
			}
		}

		var item_list = new List<ItemData>();
		if (rjson.ContainsKey("items"))
		{
			var wkItemList = rjson["items"] as ArrayList;
			int wkItemNum = wkItemList.Count;
			for (int wkItemIdx = 0; wkItemIdx < wkItemNum; wkItemIdx++)
			{
				var wkItemData = wkItemList[wkItemIdx] as Hashtable;
				var itemData = new ItemData();
				JsonConverter.FromJson(wkItemData, ref itemData);
				item_list.Add(itemData);
			}
		}

		// Entries are read as strings and parsed, e.g. "120" becomes 120, so each entry must be a
		// numeric string.
		if (rjson.ContainsKey("exp_list"))
		{
			var expList = rjson["exp_list"] as ArrayList;
			int wk_exp_list_num = expList.Count;
            endData.expList = new int[wk_exp_list_num];
			for (int wk_exp_list_idx = 0; wk_exp_list_idx < wk_exp_list_num; wk_exp_list_idx++)
			{
                endData.expList[wk_exp_list_idx] = int.Parse(expList[wk_exp_list_idx] as string);
			}
		}

		// Cleared first, so a tips card from an earlier reply does not survive. A parsed card
		// whose EnableCard is false is discarded as well.
		endData.tips_card_data = null;
		if (rjson.ContainsKey("tips_card_data"))
		{
			Hashtable nowCardHashtable = rjson["tips_card_data"] as Hashtable;
            endData.tips_card_data = new _Card.CardData();
            JsonConverter.FromJson<_Card.CardData>(nowCardHashtable, ref endData.tips_card_data);
			if (!endData.tips_card_data.EnableCard)
			{
                endData.tips_card_data = null;
			}
		}

		// Called before user_data overwrites the player data.
		GameContext.instance.RecordPlayerData();
		if (rjson.ContainsKey("user_data")) GameContext.instance.UpdatePlayerDataFromJson(rjson);

		//クエストデータの更新
		if (GameContext.instance.mQuestDataList != null) GameContext.instance.mQuestDataList.UpdateQuestData(rjson);


		// Stored only when non-empty. An empty or absent list leaves the earlier array, which is
		// null on a new object.
		if (dachi_list.Count > 0) endData._dachiList = dachi_list.ToArray();
		if (item_list.Count > 0) endData._itemList = item_list.ToArray();

        // encount_battle was set by the FromJson call above. When true, opponent data is built on
        // the current session's user data, then published to GameContext with the battle user id
        // and battle system data.
        if (endData.encount_battle == true)
        {
            endData.encountBattleOpponentData = new BattleOpponentData();
            BattleUserData userData = new BattleUserData(GameContext.instance.mSession);
            endData.encountBattleOpponentData.setPlayerData(userData);
            BattleOpponentData.ConvertFromJson(ref endData.encountBattleOpponentData, rjson);

			GameContext.instance.mPlayerStat.EncountBattle = endData.encount_battle;
            GameContext.instance.setBattleUserId(endData.encountBattleOpponentData.PlayerData);
            GameContext.instance.mBattleOpponentData = endData.encountBattleOpponentData;
			GameContext.instance.updateBattleSystemData(rjson);
        }

		return true;
	}

	/// <summary>
	/// True when any non-null buddy entry has a nonzero be_mabu; false for no list or no match.
	/// </summary>
	public bool IsNewMabu()
	{
		if (_dachiList == null)
			return false;
		foreach (var dachiData in _dachiList)
		{
			if (dachiData != null && dachiData.be_mabu != 0)
				return true;
		}
		return false;
	}

	public _Card.CardData TipsCardData { get { return tips_card_data; } }

	public TipsStat TipsCardData_n
	{ get {
		// A new TipsStat is made on each read. Its fields keep their defaults when there is no
		// enabled tips card.
		var	tips = new TipsStat(); 
			
		var card_data = TipsCardData;
		if( card_data != null && card_data.EnableCard )
		{
		    tips.mFileName = card_data.mImage;
		    tips.mName = card_data.mName;
		    tips. mClass = card_data.mProfileTitle;
		}
		return( tips ); 
	} }

}
