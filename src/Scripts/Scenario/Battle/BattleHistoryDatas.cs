/*
 * Rebuilds the battle history list from a compact server format in which each entry is an array of
 * values by position rather than a keyed object. The outer ConvertFromJson maps those positions
 * onto key names, nesting the user data, guild name and battle grade. It then hands each rebuilt
 * Hashtable to BattleHistoryData.ConvertFromJson, which fills the JsonField fields and builds the
 * opponent's BattleUserData. After loading, the list is sorted newest first, and Num and GetData
 * read it by index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*===================================================================================*\
 * BattleHistoryData
\*===================================================================================*/
public class BattleHistoryDatas
{
	public class BattleHistoryData
	{
		//-------------- 変更注意ここから ---------------
		[JsonField("battle_history_id", typeof(string))]
			private string battle_history_id = string.Empty;	// 対戦履歴ID
		[JsonField("battle_end_time", typeof(string))]
			private string battle_end_time = string.Empty;	// 対戦終了日
		[JsonField("result", typeof(int))]
			private int result = 0;
		[JsonField("get_point", typeof(int))]
			private int get_point = 0;	// 勝利獲得ポイント
		[JsonField("revenge_time", typeof(string))]
			private string revenge_time = string.Empty;	// 復讐日
		[JsonField("revenge_result", typeof(int))]
			private int revenge_result = 0;	// 復讐結果（1：勝利、-1：引き分け、0：敗北）
		[JsonField("revenge_get_point", typeof(int))]
			private int revenge_get_point = 0;	// 復讐獲得ポイント
		[JsonField("revenge_battle", typeof(bool))]
			private bool revenge_battle = false;	// 復讐する対戦かどうかのフラグ（1：復讐する対戦、0：復讐しない対戦）
		[JsonField("text", typeof(string))]
			private string text = string.Empty;	// 勝利時セリフ
		//-------------- 変更注意ここまで ---------------

		private BattleUserData userData;	// 対戦相手のデータ

		/* Public Method =============================================================== */
		public BattleHistoryData(){}
		public string BattleHistoryId { get { return this.battle_history_id; } }
		public System.DateTime BattleEndTime { get { return SessionData.ConvertTimeFrom(this.battle_end_time); } }
		public string BattleEndTimeFormat { get { return this.BattleEndTime.ToString("MM月dd日 HH時mm分"); } }
		/// <summary>
		/// Results 1 and -1 both count as a win, but only a positive result counts as an attack: 1
		/// gives win and attack, -1 gives a win without attack, and 0 gives neither.
		/// </summary>
		public bool IsWin { get { if (this.result == 1 || this.result ==-1) return true; else return false; } }
		public bool IsAttack { get { if (this.result > 0) return true; else return false; } }
		public bool IsRevengedWin { get { if (this.revenge_result == 1) return true; else return false; } }
		public bool IsRevengedResult { get { if (revenge_result != 0) return true; else return false; } }
		/// <summary>
		/// False for an empty revenge_time and for one that converts to zero ticks, so both forms
		/// mean no revenge has happened.
		/// </summary>
		public bool IsRevenged { get { if (string.IsNullOrEmpty(this.revenge_time)) return false;
										if (SessionData.ConvertTimeFrom(revenge_time).Ticks == 0L) return false; return true; } }
		public System.DateTime RevengedTime { get { return SessionData.ConvertTimeFrom(this.revenge_time); } }
		public string RevengedTimeFormat { get { return this.RevengedTime.ToString("MM月dd日 HH時mm分"); } }
		public bool IsRevengeBattle { get { return this.revenge_battle; } }
		/// <summary>
		/// userData stays null unless the hash had a user_data key, so this property needs that key
		/// to have been present.
		/// </summary>
		public bool EnableRevenge { get { return this.userData.EnableRevenge; } }
		public int GetPointByBattle { get { return this.get_point; } }
		public int GetPointByRevenge { get { return this.revenge_get_point; } }
		public string Texts { get { return this.text; } }
		public BattleUserData UserData { get { return this.userData; } }
		/* SessionData =============================================================== */
		public static void ConvertFromJson(ref BattleHistoryData data, Hashtable hash)
		{
			JsonConverter.FromJson<BattleHistoryData>(hash, ref data);
			// 対戦相手のデータ
			if (hash.ContainsKey("user_data"))
			{
				Hashtable user_data = hash["user_data"] as Hashtable;
				// A fresh BattleUserData is created and passed by ref, so its own converter can
				// fill or replace it. A user_data value that is not a Hashtable arrives there as
				// null.
				data.userData = new BattleUserData(new Ralnezo.CmnAccount.SessionKey());
				BattleUserData.ConvertFromJson(ref data.userData, user_data);
			}
		}
	}
	/* Private Member ============================================================== */
	private List<BattleHistoryData> historyList = new List<BattleHistoryData>();
	/* Public Method =============================================================== */
	public int Num { get { return this.historyList.Count; } }
	public BattleHistoryData GetData(int index)
	{
		return this.historyList[index];
	}
	/* SessionData =============================================================== */
	public static void ConvertFromJson(ref BattleHistoryDatas historyData, Hashtable rjson)
	{
		// 対戦履歴
		if (rjson.ContainsKey("user_battle_historys"))
		{
			ArrayList list = rjson["user_battle_historys"] as ArrayList;
			if (list != null)
			{
				// Keys in the order their values appear in each entry array; reordering or
				// inserting a key here shifts every value onto the wrong key. No revenge_* keys
				// are listed, so the Hashtable built on this path carries none of them.
				string[] parentInfo = {
                    //-------------- 変更注意ここから ---------------
					"battle_history_id"		// 対戦履歴
					,"battle_end_time"
					,"result"
					,"get_point"
					,"text"
					,"user_data"
                    //-------------- 変更注意ここまで ---------------
				};
				int parentSize = parentInfo.Length;
				// Positions inside the nested user_data array, read the same way, with
				// battleDataInfo below giving the positions inside its battle_data array.
				string[] pairInfo = {
                    //-------------- 変更注意ここから ---------------
					"name"					// キャラ情報
					,"lv"
					,"local_region_id"
					,"public_id"
					,"guild_name"
					,"leader_image"
					,"battle_data"
					,"revenge_id"
					,"guild_help_id"
                    //-------------- 変更注意ここまで ---------------
				};
				int pairSize = pairInfo.Length;
				string[] battleDataInfo = {
                    //-------------- 変更注意ここから ---------------
					"battle_grade"
					,"battle_grade_name"
                    //-------------- 変更注意ここまで ---------------
				};
				int battleDataSize = battleDataInfo.Length;
				// Each element must be an ArrayList with at least parentSize values, and the
				// nested arrays must hold at least pairSize and battleDataSize values, or the
				// indexing throws.
				foreach (ArrayList ps in list)
				{
					Hashtable parent = new Hashtable();
					for (int num0 = 0; num0 < parentSize; ++num0)
					{
						string key0 = parentInfo[num0];
						if (key0 == "user_data")
						{
							ArrayList pair = ps[num0] as ArrayList;
							Hashtable ch = new Hashtable();
							for (int num1 = 0; num1 < pairSize; ++num1)
							{
								string key1 = pairInfo[num1];
								// guild_name is not stored under its own key but wrapped as
								// guild_data = { name = value }.
								if (key1 == "guild_name")
								{
									Hashtable chg = new Hashtable();
									chg["name"] = pair[num1];
									ch["guild_data"] = chg;
								}
								else if (key1 == "battle_data")
								{
									// battle_data becomes a Hashtable of battle_grade and
									// battle_grade_name, taken from positions 0 and 1 of its
									// array.
									ArrayList cha = pair[num1] as ArrayList;
									Hashtable bh = new Hashtable();
									for (int i = 0; i < battleDataSize; ++i)
									{
										string key = battleDataInfo[i];
										bh[key] = cha[i];
									}
									ch[key1] = bh;
								}
								else
								{
									ch[key1] = pair[num1];
								}
							}
							parent[key0] = ch;
						}
						else
						{
							parent[key0] = ps[num0];
						}
					}
					BattleHistoryData data = new BattleHistoryData();
					BattleHistoryData.ConvertFromJson(ref data, parent);
					historyData.historyList.Add(data);
				}
			}
			// Sorts in descending order by each entry's effective time: the revenge time when
			// IsRevenged is true, and the battle end time otherwise. For example, an entry
			// revenged at T2 sorts before one that ended at T1 < T2, because the mixed branch
			// compares T1 against T2 and gets a negative result. The sort runs whenever the key
			// exists, even if its value was not an ArrayList, and it also reorders entries kept
			// from earlier calls.
			historyData.historyList.Sort(
				(BattleHistoryData r1, BattleHistoryData r2) =>
				{
					if (r1.IsRevenged && r2.IsRevenged)
					{
						return r2.RevengedTime.CompareTo(r1.RevengedTime);
					}
					else if (r1.IsRevenged && !r2.IsRevenged)
					{
						return r2.BattleEndTime.CompareTo(r1.RevengedTime);
					}
					else if (!r1.IsRevenged && r2.IsRevenged)
					{
						return r2.RevengedTime.CompareTo(r1.BattleEndTime);
					}
					else
					{
						return r2.BattleEndTime.CompareTo(r1.BattleEndTime);
					}
				}
			);
		}
	}
}
