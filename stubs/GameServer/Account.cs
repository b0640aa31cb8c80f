// Stand-in for the game server: one player's state, kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
	public partial class Account
	{
		public class Card
		{
			public long Id;
			public string MstId;
			public int Exp;
			public int Kizuna;
			public bool Protected;
			public List<int[]> Skills = new List<int[]>();
		}

		public int UserId;
		public string Uuid;
		public string Sid;
		public string PublicId;
		public string Name = string.Empty;
		public int RegionId = -1;
		public int Exp;
		public int Stamina;
		public int StaminaMax;
		public DateTime StaminaDate = DateTime.UtcNow;
		public int CurrentDeck;
		public int DeckMaxNum;
		public int MaxDeckCost;
		public int MaxSubDeckNum;
		public int MaxGangBox;
		public int BookmarkMax;
		public int TutorialEnd;
		public int TutorialIndex;
		public int TutorialEndIndex;
		public int TutorialGachaEnd;
		public int BattlePoint;
		public int BattleGrade = 1;
		public int BattleWin;
		public int BattleEntry;
		public int UserDataVersion;
		public int DeleteSaveData;
		public bool Created;
		public string TakeOverId;
		public string TakeOverPassword;
		public DateTime TakeOverLimit;
		public string LastBonusDay;
		public int BonusDays;
		public int NewsSeen;
		public List<Card> Cards = new List<Card>();
		public List<string[]> Decks = new List<string[]>();
		public Dictionary<string, int> Assets = new Dictionary<string, int>();
		public HashSet<string> ClearedQuests = new HashSet<string>();
		public long NextCardId = 1;

		public static string AssetKey(int type, int group)
		{
			return type.ToString(CultureInfo.InvariantCulture) + ":" + group.ToString(CultureInfo.InvariantCulture);
		}

		public int AssetCount(int type, int group)
		{
			int n;
			return Assets.TryGetValue(AssetKey(type, group), out n) ? n : 0;
		}

		public void AddAsset(int type, int group, int count, Master master)
		{
			int n = AssetCount(type, group) + count;
			Hashtable mst = master.AssetMst(type, group);
			int max = mst == null ? int.MaxValue : Master.ToInt(mst["max_count"]);
			if (max > 0 && n > max)
			{
				n = max;
			}
			Assets[AssetKey(type, group)] = Math.Max(0, n);
		}

		public Card AddCard(string mstId, Master master)
		{
			Card card = new Card();
			card.Id = UserId * 100000L + NextCardId++;
			card.MstId = mstId;
			ArrayList skills = master.Table("card_skills")[mstId] as ArrayList;
			if (skills != null)
			{
				foreach (object s in skills)
				{
					card.Skills.Add(new int[] { Master.ToInt(s), 0 });
				}
			}
			Cards.Add(card);
			return card;
		}

		// The stamina now: it grows by one every recovery span since the last spend, up to the maximum.
		public int CurrentStamina(int recoverySeconds)
		{
			if (Stamina >= StaminaMax || recoverySeconds <= 0)
			{
				return Stamina;
			}
			int gained = (int)((DateTime.UtcNow - StaminaDate).TotalSeconds / recoverySeconds);
			return Math.Min(StaminaMax, Stamina + gained);
		}
	}
}
