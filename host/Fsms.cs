// The start: the PlayMaker FSM tables that the scene files would hold, taken from the state methods and the events they send
using HutongGames.PlayMaker;

namespace GameHost
{
	public static partial class Fsms
	{
		public static void SceneController(Fsm fsm)
		{
		}
	}
}
