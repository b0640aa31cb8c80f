// Stand-in for the game server: one player's VS battle state (fights, revenges, weekly ranking points, grade changes, medal exchanges).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Account
	{
		// One fight in the player's history, seen from this player's side.
		public class BattleRecord
		{
			public int Id;
			public DateTime EndTime;
			// 1 attacked and won, 2 attacked and lost, -1 defended and won, 0 defended and lost (the client's IsWin / IsAttack)
			public int Result;
			public int GetPoint;
			public string Text = string.Empty;
			public string OpponentId;
			public bool Finished;
			public DateTime RevengeTime;
			public int RevengeResult;
			public int RevengeGetPoint;
			public bool Revenged { get { return RevengeTime != default(DateTime); } }
		}

		// The fight started and not yet ended.
		public class BattleFight
		{
			public string OpponentId;
			public int RevengeId;
			public string GuildHelpId = string.Empty;
			public int WinPoint;
			public int LosePoint;
			public int WinMoney;
			public int LoseMoney;
			public BattleRecord Record;
			public BattleRecord DefenderRecord;
			// the stage and the opponent's squad as the start answered them, for a resume
			public System.Collections.Hashtable Stage;
			public System.Collections.ArrayList Enemies;
		}

		public List<BattleRecord> BattleHistory = new List<BattleRecord>();
		public BattleFight CurrentFight;
		// the weekly ranking: the week the current points belong to, and the points of the weeks closed
		public int BattleWeek = -1;
		public int BattleWeekPt;
		public Dictionary<int, int> BattleWeekPoints = new Dictionary<int, int>();
		public List<KeyValuePair<DateTime, int>> GradeHistory = new List<KeyValuePair<DateTime, int>>();
		public HashSet<int> AnnouncedWeeks = new HashSet<int>();
		public Dictionary<int, int> MedalExchanged = new Dictionary<int, int>();
	}
}
