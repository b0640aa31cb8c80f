/*
 * Three plain data holders for the battle ranking, each filled by JsonConverter from a parsed JSON
 * Hashtable using the JsonField key on each public field. They hold a point and order entry with
 * its calculation span, a ranked user row with a flag for the player's own row, and the
 * announcement data.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 対戦ランキング参加者リスト
/// </summary>
public class BattleRankingHistoryListData
{
	[JsonField("pt", typeof(int))]
	public int mPoint = 0;
	[JsonField("order", typeof(int))]
	public int mOrder = 0;
	/// <summary>
	/// The span bounds are kept as the raw strings from the JSON and are not converted to times.
	/// </summary>
	[JsonField("calc_span_from", typeof(string))]
	public string mCalcSpanFrom;
	[JsonField("calc_span_to", typeof(string))]
	public string mCalcSpanTo;

	public static void SetData(Hashtable jsonHash, ref BattleRankingHistoryListData data)
	{
		JsonConverter.FromJson<BattleRankingHistoryListData>(jsonHash, ref data);
	}
}

/// <summary>
/// 対戦ランキング上位ユーザーリスト
/// </summary>
public class BattleRankingUserListData
{
	[JsonField("user_name", typeof(string))]
	public string mUserName;
	[JsonField("image", typeof(string))]
	public string mUserImage;
	[JsonField("guild", typeof(string))]
	public string mGuildName;
	[JsonField("pt", typeof(int))]
	public int mPoint = 0;
	[JsonField("order", typeof(int))]
	public int mOrder = 0;
	[JsonField("me", typeof(bool))]
	public bool mIsMe;

	public static void SetData(Hashtable jsonHash, ref BattleRankingUserListData data)
	{
		JsonConverter.FromJson<BattleRankingUserListData>(jsonHash, ref data);
	}
}

public class BattleRankingAnnounceData
{
	[JsonField("is_show", typeof(bool))]
	public bool mIsShow;

	[JsonField("pt", typeof(int))]
	public int mPoint = 0;
	[JsonField("order", typeof(int))]
	public int mOrder = 0;

	[JsonField("calc_span", typeof(string))]
	public string mCalcSpan;

	public static void FromJson(Hashtable rjson, ref BattleRankingAnnounceData data)
	{
		// 対戦ランキング
		if (rjson.ContainsKey("ranking_announce_data"))
		{
			// Nothing changes when ranking_announce_data is absent, so data keeps its previous
			// values; a value that is not a Hashtable is passed on as null.
			JsonConverter.FromJson<BattleRankingAnnounceData>(rjson["ranking_announce_data"] as Hashtable, ref data);
		}
    }
}
