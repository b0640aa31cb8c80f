// Stand-in for the game server: one player's bookmarks, received greetings, coin split, used serial codes and invites.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Account
	{
		public class Greeting
		{
			public string FromPublicId;
			public string Message;
			public DateTime Date;
		}

		// the public ids of the bookmarked players, oldest first
		public List<string> Bookmarks = new List<string>();
		// greetings received, newest first
		public List<Greeting> Greetings = new List<Greeting>();
		// the profile's comment, shown to other players
		public string Comment = string.Empty;
		public DateTime LastLogin = DateTime.UtcNow;
		// the gold skulls bought with money; the rest of the count was given free
		public int CoinsBought;
		public HashSet<string> UsedCodes = new HashSet<string>();
		// the public id of the player whose invite code this player entered, and how many entered this player's code
		public string InvitedBy;
		public int InvitedNum;
	}
}
