// Stand-in for PlayMaker: FsmState (a named state with its actions and transitions)
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
	public class FsmState
	{
		readonly string mName;
		readonly Fsm mFsm;
		FsmStateAction[] mActions = new FsmStateAction[0];
		readonly List<FsmTransition> mTransitions = new List<FsmTransition>();

		internal FsmState(Fsm fsm, string name)
		{
			mFsm = fsm;
			mName = name;
		}

		public string Name
		{
			get { return mName; }
		}

		public Fsm Fsm
		{
			get { return mFsm; }
		}

		public FsmStateAction[] Actions
		{
			get { return mActions; }
			set
			{
				mActions = value ?? new FsmStateAction[0];
				foreach (FsmStateAction a in mActions)
				{
					a.Init(this);
				}
			}
		}

		public List<FsmTransition> Transitions
		{
			get { return mTransitions; }
		}

		public void AddAction(FsmStateAction action)
		{
			List<FsmStateAction> actions = new List<FsmStateAction>(mActions);
			actions.Add(action);
			Actions = actions.ToArray();
		}

		internal FsmTransition FindTransition(string eventName)
		{
			foreach (FsmTransition t in mTransitions)
			{
				if (t.EventName == eventName)
				{
					return t;
				}
			}
			return null;
		}

		public override string ToString()
		{
			return mName;
		}
	}
}
