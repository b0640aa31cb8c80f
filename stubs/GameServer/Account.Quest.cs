// Stand-in for the game server: one player's quest in play, its helper and the event boxes it carries.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Account
	{
		// the quest started and not yet ended (null when none), kept for the end and for a resume
		public string QuestInPlay;
		public int QuestDeck;
		public string QuestHelper;
		public DateTime QuestStarted;
		public List<int> QuestTreasureMeters = new List<int>();
		public int QuestContinues;
		public int QuestsPlayed;
		public int EventPoint;
		public HashSet<string> HelpersUsed = new HashSet<string>();

		// Spends stamina: what was regained since the last spend is counted first, and the recovery goes on from there.
		public bool SpendStamina(int cost, int recoverySeconds)
		{
			int current = CurrentStamina(recoverySeconds);
			if (cost > current)
			{
				return false;
			}
			DateTime now = DateTime.UtcNow;
			if (current >= StaminaMax || recoverySeconds <= 0)
			{
				StaminaDate = now;
			}
			else
			{
				StaminaDate = StaminaDate.AddSeconds((current - Stamina) * (double)recoverySeconds);
			}
			Stamina = current - cost;
			return true;
		}
	}
}
