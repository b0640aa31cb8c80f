// Stand-in for PlayMaker: FsmTransition (on an event, go to a state)
namespace HutongGames.PlayMaker
{
	public class FsmTransition
	{
		public FsmEvent FsmEvent;
		public string ToState;

		public string EventName
		{
			get { return FsmEvent == null ? string.Empty : FsmEvent.Name; }
		}
	}
}
