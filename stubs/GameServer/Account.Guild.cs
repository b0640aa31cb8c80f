// Stand-in for the game server: what one player keeps of guilds and boards (the guild itself lives in the server's world).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Account
	{
		// the guild the player belongs to (0: none)
		public int TeamId;
		// the guilds the player respects, in the order respected
		public List<int> RespectedGuilds = new List<int>();
		// the user board's rules were accepted
		public bool BoardAgreed;
	}
}
