// Stand-in for PlayMaker: FsmEvent (events by name, the same object for the same name)
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
	public class FsmEvent
	{
		static readonly Dictionary<string, FsmEvent> sEvents = new Dictionary<string, FsmEvent>();

		readonly string mName;

		FsmEvent(string name)
		{
			mName = name;
		}

		public string Name
		{
			get { return mName; }
		}

		public static FsmEvent Finished
		{
			get { return GetFsmEvent("FINISHED"); }
		}

		public static FsmEvent GetFsmEvent(string name)
		{
			FsmEvent e;
			if (!sEvents.TryGetValue(name, out e))
			{
				e = new FsmEvent(name);
				sEvents[name] = e;
			}
			return e;
		}

		public override string ToString()
		{
			return mName;
		}
	}
}
