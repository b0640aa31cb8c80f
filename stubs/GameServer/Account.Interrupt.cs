// Stand-in for the game server: the interrupted scenes (gacha commercials) a player has watched to the end.
using System.Collections.Generic;

namespace GameServer
{
	public partial class Account
	{
		// the ids of the master's interrupt_scenes whose end the player's client reported
		public HashSet<string> ScenesSeen = new HashSet<string>();
	}
}
