/*
 * Holds the account fields, each tagged with its JSON key. ConvertFromJson fills them from the
 * top-level hash, then from the nested guild_data and battle_data blocks. Copy copies every field
 * plus the SessionData err and sid. The properties expose the fields and turn the int flags into
 * bools, where non-zero is true. The stamina methods work out recovery from the stored stamina,
 * the time of its last update and the local clock.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The player's account as the server's "user_data" holds it.
/// </summary>
[Serializable]
public class UserAccountData : SessionData
{
	[JsonField("public_id", typeof(string))]
	protected string public_id = string.Empty;
	[JsonField("name", typeof(string))]
	protected string name = string.Empty;
	[JsonField("comment", typeof(string))]
	protected string comment = string.Empty;
	/// <summary>
	/// Defaults hold until a JSON key sets them: level 1, deck_max_num 1 and purchase_enable 1, so
	/// purchases read as enabled when the key is absent.
	/// </summary>
	[JsonField("lv", typeof(int))]
	protected int lv = 1;
	[JsonField("exp", typeof(int))]
	protected int exp = 0;
	[JsonField("gp", typeof(int))]
	protected int gp = 0;
	[JsonField("local_region_id", typeof(int))]
	protected int local_region_id = 0;
	[JsonField("local_region_name", typeof(string))]
	protected string local_region_name = string.Empty;

	[JsonField("stamina", typeof(int))]
	protected int stamina = 0;
	[JsonField("stamina_max", typeof(int))]
	protected int stamina_max = 0;
	[JsonField("stamina_last_date", typeof(string))]
	protected string stamina_last_date = string.Empty;

	[JsonField("current_deck", typeof(int))]
	protected int current_deck = 0;
	[JsonField("deck_max_num", typeof(int))]
	protected int deck_max_num = 1;
	[JsonField("max_deck_cost", typeof(int))]
	protected int max_deck_cost = 0;
	[JsonField("max_sub_deck_num", typeof(int))]
	protected int max_sub_deck_num = 0;
	[JsonField("max_gang_box", typeof(int))]
	protected int max_gang_box = 0;

	/// <summary>
	/// TutorialEndRequest.Copy sends these four back through the TutorialEnd, TutorialIndex,
	/// TutorialEndIndex and TutorialGachaEnd properties.
	/// </summary>
	[JsonField("tutorial_end", typeof(int))]
	protected int tutorial_end = 0;
	[JsonField("tutorial_index", typeof(int))]
	protected int tutorial_index = 0;
	[JsonField("tutorial_end_index", typeof(int))]
	protected int tutorial_end_index = 0;
	[JsonField("tutorial_gacha_end", typeof(int))]
	protected int tutorial_gacha_end = 0;

	[JsonField("battle_point", typeof(int))]
	protected int battle_point = 0;
	[JsonField("battle_grade", typeof(int))]
	protected int battle_grade = 0;
	[JsonField("battle_grade_name", typeof(string))]
	protected string battle_grade_name = string.Empty;
	[JsonField("battle_win_num", typeof(int))]
	protected int battle_win_num = 0;
	[JsonField("battle_entry_count", typeof(int))]
	protected int battle_entry_count = 0;
	[JsonField("battle_resume", typeof(int))]
	protected int battle_resume = 0;
	[JsonField("quest_resume", typeof(int))]
	protected int quest_resume = 0;

	/// <summary>
	/// Kept as a string; empty or "0" both mean no guild for BelongGuld, and ConvertFromJson leaves
	/// this key unprefixed when it comes from the guild block.
	/// </summary>
	[JsonField("team_id", typeof(string))]
	protected string team_id = string.Empty;
	[JsonField("guild_name", typeof(string))]
	protected string guild_name = string.Empty;
	[JsonField("guild_comment", typeof(string))]
	protected string guild_comment = string.Empty;
	[JsonField("guild_emblem_id", typeof(string))]
	protected string guild_emblem_id = string.Empty;
	[JsonField("guild_active_state", typeof(int))]
	protected int guild_active_state = 0;
	[JsonField("guild_member_num", typeof(int))]
	protected int guild_member_num = 0;
	[JsonField("guild_member_max", typeof(int))]
	protected int guild_member_max = 0;
	[JsonField("guild_post", typeof(string))]
	protected string guild_post = string.Empty;
	[JsonField("guild_rank", typeof(int))]
	protected int guild_rank = 0;
	[JsonField("guild_rank_name", typeof(string))]
	protected string guild_rank_name = string.Empty;
	[JsonField("guild_follower_num", typeof(int))]
	protected int guild_follower_num = 0;
	[JsonField("guild_respect_num", typeof(int))]
	protected int guild_respect_num = 0;
	[JsonField("max_respect_num", typeof(int))]
	protected int max_respect_num = 0;

	[JsonField("bookmark_num", typeof(int))]
	protected int bookmark_num = 0;
	[JsonField("bookmark_num_max", typeof(int))]
	protected int bookmark_num_max = 0;

	[JsonField("take_over_id", typeof(string))]
	protected string take_over_id = string.Empty;
	[JsonField("take_over_limit_date", typeof(string))]
	protected string take_over_limit_date = string.Empty;

	[JsonField("purchase_enable", typeof(int))]
	protected int purchase_enable = 1;
	[JsonField("ban", typeof(int))]
	protected int ban = 0;
	[JsonField("ban_message", typeof(string))]
	protected string ban_message = string.Empty;
	[JsonField("user_data_version", typeof(int))]
	protected int user_data_version = 0;
	[JsonField("user_data_version_up", typeof(int))]
	protected int user_data_version_up = 0;
	[JsonField("delete_save_data", typeof(int))]
	protected int delete_save_data = 0;

	public UserAccountData(Ralnezo.CmnAccount.SessionKey _sessionKey) : base(_sessionKey) { }
	public UserAccountData(SessionData _sessionKey) : base(_sessionKey) { }
	/// <summary>
	/// The base constructor gets src and Copy then takes every field, including err and sid.
	/// </summary>
	public UserAccountData(UserAccountData src) : base(src) { Copy(src); }

	public void Copy(UserAccountData src)
	{
		// A null source leaves this object unchanged.
		if (src == null) return;
		err = src.err;
		sid = src.sid;
		public_id = src.public_id;
		name = src.name;
		comment = src.comment;
		lv = src.lv;
		exp = src.exp;
		gp = src.gp;
		local_region_id = src.local_region_id;
		local_region_name = src.local_region_name;
		stamina = src.stamina;
		stamina_max = src.stamina_max;
		stamina_last_date = src.stamina_last_date;
		current_deck = src.current_deck;
		deck_max_num = src.deck_max_num;
		max_deck_cost = src.max_deck_cost;
		max_sub_deck_num = src.max_sub_deck_num;
		max_gang_box = src.max_gang_box;
		tutorial_end = src.tutorial_end;
		tutorial_index = src.tutorial_index;
		tutorial_end_index = src.tutorial_end_index;
		tutorial_gacha_end = src.tutorial_gacha_end;
		battle_point = src.battle_point;
		battle_grade = src.battle_grade;
		battle_grade_name = src.battle_grade_name;
		battle_win_num = src.battle_win_num;
		battle_entry_count = src.battle_entry_count;
		battle_resume = src.battle_resume;
		quest_resume = src.quest_resume;
		team_id = src.team_id;
		guild_name = src.guild_name;
		guild_comment = src.guild_comment;
		guild_emblem_id = src.guild_emblem_id;
		guild_active_state = src.guild_active_state;
		guild_member_num = src.guild_member_num;
		guild_member_max = src.guild_member_max;
		guild_post = src.guild_post;
		guild_rank = src.guild_rank;
		guild_rank_name = src.guild_rank_name;
		guild_follower_num = src.guild_follower_num;
		guild_respect_num = src.guild_respect_num;
		max_respect_num = src.max_respect_num;
		bookmark_num = src.bookmark_num;
		bookmark_num_max = src.bookmark_num_max;
		take_over_id = src.take_over_id;
		take_over_limit_date = src.take_over_limit_date;
		purchase_enable = src.purchase_enable;
		ban = src.ban;
		ban_message = src.ban_message;
		user_data_version = src.user_data_version;
		user_data_version_up = src.user_data_version_up;
		delete_save_data = src.delete_save_data;
	}

	/// <summary>
	/// data is passed by ref so that a null reference can be replaced by a new object with a fresh
	/// session key; a null rjson returns before that, so data may stay null.
	/// </summary>
	public static void ConvertFromJson(ref UserAccountData data, Hashtable rjson)
	{
		if (rjson == null) return;
		if (data == null) data = new UserAccountData(new Ralnezo.CmnAccount.SessionKey());
		// The top-level keys are applied first, and the nested blocks after them, so a key present
		// in both takes the nested value.
		JsonConverter.FromJson<UserAccountData>(rjson, ref data);
		// the guild's block may come nested, its keys without the "guild_" prefix (name is the guild's name)
		Hashtable guild = rjson["guild_data"] as Hashtable;
		if (guild != null)
		{
			Hashtable named = new Hashtable();
			foreach (DictionaryEntry e in guild)
			{
				string key = e.Key.ToString();
				// Worked keys: "current_member_num" becomes "member_num" and then
				// "guild_member_num"; "rank_name" becomes "guild_rank_name"; "guild_emblem_id" and
				// "team_id" pass unchanged.
				key = key == "current_member_num" ? "member_num" : key == "member_max_num" ? "member_max" : key;
				named[key.StartsWith("guild_") || key == "team_id" ? key : "guild_" + key] = e.Value;
			}
			JsonConverter.FromJson<UserAccountData>(named, ref data);
		}
		// and the battle block (grade and its name)
		Hashtable battle = rjson["battle_data"] as Hashtable;
		if (battle != null)
		{
			// The battle block's keys are matched as they stand, with no renaming, so they must
			// equal the field keys such as "battle_grade".
			JsonConverter.FromJson<UserAccountData>(battle, ref data);
		}
	}

	public string PublicId { get { return public_id; } }
	public string Name { get { return name; } set { name = value; } }
	public string Comment { get { return comment; } }
	public int Lv { get { return lv; } }
	public string LvDispString { get { return lv.ToString(); } }
	public int Exp { get { return exp; } }
	public int Gp { get { return gp; } }
	public int LocalRegionId { get { return local_region_id; } set { local_region_id = value; } }
	public string LocalRegionNameUpData { get { return local_region_name; } set { local_region_name = value; } }

	public int CurrentDeck { get { return current_deck; } }
	public void SetCurrentDeckIndex(int index)
	{
		// Clamped into 0 to deck_max_num-1: with 3 decks, 5 gives 2 and -1 gives 0. When
		// deck_max_num is 0 or less, only the lower bound applies.
		if (index < 0) index = 0;
		if (deck_max_num > 0 && index >= deck_max_num) index = deck_max_num - 1;
		current_deck = index;
	}
	public int DeckMaxNum { get { return deck_max_num; } }
	public int MaxDeckCost { get { return max_deck_cost; } }
	public int MaxSubDeckNum { get { return max_sub_deck_num; } }
	public int MaxGangBox { get { return max_gang_box; } }

	public bool TutorialEnd { get { return tutorial_end != 0; } }
	public int TutorialIndex { get { return tutorial_index; } }
	public int TutorialEndIndex { get { return tutorial_end_index; } }
	public bool TutorialGachaEnd { get { return tutorial_gacha_end != 0; } }

	public int BattlePoint { get { return battle_point; } }
	public int BattleGrade { get { return battle_grade; } }
	public string BattleGradeName
	{
		get
		{
			// A name from the server wins; otherwise the grade master is asked by battle_grade.
			// The result is empty when there is no master or no matching grade.
			if (!string.IsNullOrEmpty(battle_grade_name)) return battle_grade_name;
			if (GameContext.instance != null && GameContext.instance.mBattleGradeMaster != null)
			{
				BattleGradeMaster.BattleGrade grade = GameContext.instance.mBattleGradeMaster.GetData(battle_grade);
				if (grade != null) return grade.GradeName;
			}
			return string.Empty;
		}
	}
	public int BattleWinNum { get { return battle_win_num; } }
	public int BattleEntryCount { get { return battle_entry_count; } }
	public bool BattleResumeEnable { get { return battle_resume != 0; } }
	public bool QuestResumeEnable { get { return quest_resume != 0; } }

	public string TeamId { get { return team_id; } }
	public bool BelongGuld { get { return !string.IsNullOrEmpty(team_id) && team_id != "0"; } }
	public string GuildName { get { return guild_name; } }
	public string GuildComment { get { return guild_comment; } }
	public string GuildEmblemId { get { return guild_emblem_id; } }
	public int GuildActiveState { get { return guild_active_state; } }
	public string GuildActiveStateStr
	{
		get
		{
			string[] list = GuildActiveStateStatic.ActiveStatusString;
			// An out-of-range state falls back to the first string, for example state 7 with three
			// strings.
			if (guild_active_state < 0 || guild_active_state >= list.Length) return list[0];
			return list[guild_active_state];
		}
	}
	public int GuildMemberNum { get { return guild_member_num; } }
	public int GuildMemberMax { get { return guild_member_max; } }
	public string GuildPost { get { return guild_post; } }
	public int GuildRank { get { return guild_rank; } }
	public string GuildRankName { get { return guild_rank_name; } }
	public int GuildFollwerNum { get { return guild_follower_num; } }
	public int GuildRespectNum { get { return guild_respect_num; } }
	public int MaxRespectNum { get { return max_respect_num; } }
	/// <summary>
	/// False once the respects given reach the maximum, and also when both are 0.
	/// </summary>
	public bool EnableGuildRespect { get { return guild_respect_num < max_respect_num; } }

	public int BookMarkNumTempraly { get { return bookmark_num; } set { bookmark_num = value; } }
	public int BookMarkNumMaxTempraly { get { return bookmark_num_max; } set { bookmark_num_max = value; } }

	public string TakeOverId { get { return take_over_id; } }
	public string TakeOverLimitDateTimeStr { get { return take_over_limit_date; } }

	public bool PurchaseEnable { get { return purchase_enable != 0; } }
	public bool IsBan { get { return ban != 0; } }
	public string BanMessage { get { return ban_message; } }
	public int UserDataVersion { get { return user_data_version; } }
	public bool IsUserDataVersionUp { get { return user_data_version_up != 0; } }
	public bool DeleteSaveData { get { return delete_save_data != 0; } set { delete_save_data = value ? 1 : 0; } }

	// stamina: one point comes back every recoveryTime seconds from the last update, up to the maximum
	public int Stamina { get { return stamina; } }
	public int MaxStamina { get { return stamina_max; } }
	/// <summary>
	/// Parsed on each read from the stored string by ConvertTimeFrom.
	/// </summary>
	public DateTime StaminaLastDateTime { get { return ConvertTimeFrom(stamina_last_date); } }

	public int GetCurrentStamina(int recoveryTime)
	{
		// A full bar or a non-positive recovery time returns the stored value unchanged.
		if (stamina >= stamina_max || recoveryTime <= 0) return stamina;
		double elapsed = (DOCMTimeUtil.getLocalNow() - StaminaLastDateTime).TotalSeconds;
		// A clock that is behind the last update gives no recovery.
		if (elapsed <= 0) return stamina;
		// Partial intervals are dropped: with stamina 10, max 50, a recovery time of 300 and 1000
		// seconds elapsed, 3 points come back, giving 13.
		long recovered = (long)(elapsed / recoveryTime);
		long now = stamina + recovered;
		// The sum is kept in a long and capped at the maximum before the cast, so a long absence
		// cannot overflow the int.
		return now >= stamina_max ? stamina_max : (int)now;
	}

	public DateTime GetMaxStaminaTime(int recoveryTime)
	{
		if (stamina >= stamina_max || recoveryTime <= 0) return DOCMTimeUtil.getLocalNow();
		// The time from the last update to full, in double: 40 missing points times 300 gives
		// 12000 seconds, which is 3h20m.
		double seconds = (double)(stamina_max - stamina) * recoveryTime;
		DateTime last = StaminaLastDateTime;
		// DateTime.AddSeconds throws past DateTime.MaxValue, so a result that would overflow is
		// returned as MaxValue.
		if (seconds > (DateTime.MaxValue - last).TotalSeconds) return DateTime.MaxValue;
		return last.AddSeconds(seconds);
	}

	TimeSpan RemainToMax(int recoveryTime)
	{
		// Zero when the recovered stamina already reaches the maximum; a full time already past is
		// also clamped to zero.
		if (GetCurrentStamina(recoveryTime) >= stamina_max) return TimeSpan.Zero;
		TimeSpan remain = GetMaxStaminaTime(recoveryTime) - DOCMTimeUtil.getLocalNow();
		return remain < TimeSpan.Zero ? TimeSpan.Zero : remain;
	}

	public string GetRemainMaxStaminaString(int recoveryTime)
	{
		TimeSpan remain = RemainToMax(recoveryTime);
		// The hours come from TotalHours, so they do not wrap at a day: 26h5m3s shows as
		// "26:05:03".
		return string.Format("{0}:{1:D2}:{2:D2}", (int)remain.TotalHours, remain.Minutes, remain.Seconds);
	}

	public string GetFullStaminaTimeString(int recoveryTime)
	{
		DateTime full = GetMaxStaminaTime(recoveryTime);
		// Shows only the clock time with no date; on a full bar it shows the current time.
		return full.ToString("HH:mm");
	}

	public string GetNextStaminaTimeString(int recoveryTime)
	{
		// "0:00" when the bar is full or the recovery time is not positive.
		if (recoveryTime <= 0 || GetCurrentStamina(recoveryTime) >= stamina_max) return "0:00";
		double elapsed = (DOCMTimeUtil.getLocalNow() - StaminaLastDateTime).TotalSeconds;
		if (elapsed < 0) elapsed = 0;
		// Seconds to the next point: with a recovery time of 300 and 1000 seconds elapsed, 1000 %
		// 300 = 100 leaves 200, shown as "3:20". At an exact multiple the full 300 is shown.
		long left = recoveryTime - (long)(elapsed % recoveryTime);
		return string.Format("{0}:{1:D2}", left / 60, left % 60);
	}

	/// <summary>
	/// The guild's own display helpers.
	/// </summary>
	public class UserGuildData
	{
		/// <summary>
		/// One colour per guild rank, indexed from 0 to 4.
		/// </summary>
		static readonly Color[] sRankColors =
		{
			new Color(0.6f, 0.6f, 0.6f, 1f),
			new Color(0.72f, 0.45f, 0.2f, 1f),
			new Color(0.75f, 0.75f, 0.8f, 1f),
			new Color(1f, 0.84f, 0f, 1f),
			new Color(0.6f, 0.9f, 1f, 1f),
		};

		public static Color GetGuildRankColor(int rank)
		{
			if (rank < 0) rank = 0;
			// Ranks below 0 take the first colour, and ranks of 5 or more take the last.
			if (rank >= sRankColors.Length) rank = sRankColors.Length - 1;
			return sRankColors[rank];
		}
	}
}
