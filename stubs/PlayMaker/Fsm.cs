// Stand-in for PlayMaker: Fsm (named states, transitions (state, event, next state), the active state and its actions)
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	// Start enters the first state added. Entering a state calls its actions' OnEnter, leaving it their
	// OnExit; Update runs the active state's OnUpdate. An event with no transition from the active
	// state, nor a global one, is ignored. Events sent while a state is being left or entered are handled right after.
	public class Fsm
	{
		public const string FinishedEvent = "FINISHED";

		readonly List<FsmState> mStates = new List<FsmState>();
		readonly Queue<string> mPending = new Queue<string>();
		readonly List<FsmTransition> mGlobalTransitions = new List<FsmTransition>();
		MonoBehaviour mOwner;
		FsmState mActive;
		bool mStarted;
		bool mSwitching;

		public string Name = "FSM";

		public Fsm()
		{
		}

		public Fsm(MonoBehaviour owner)
		{
			mOwner = owner;
		}

		public MonoBehaviour Owner
		{
			get { return mOwner; }
			set { mOwner = value; }
		}

		public GameObject GameObject
		{
			get { return mOwner == null ? null : mOwner.gameObject; }
		}

		public List<FsmState> States
		{
			get { return mStates; }
		}

		public FsmState ActiveState
		{
			get { return mActive; }
		}

		public string ActiveStateName
		{
			get { return mActive == null ? string.Empty : mActive.Name; }
		}

		public bool Started
		{
			get { return mStarted; }
		}

		public FsmState AddState(string name)
		{
			FsmState state = GetState(name);
			if (state == null)
			{
				state = new FsmState(this, name);
				mStates.Add(state);
			}
			return state;
		}

		public FsmState GetState(string name)
		{
			foreach (FsmState s in mStates)
			{
				if (s.Name == name)
				{
					return s;
				}
			}
			return null;
		}

		public void AddTransition(string fromState, string eventName, string toState)
		{
			FsmState from = AddState(fromState);
			AddState(toState);
			FsmTransition t = from.FindTransition(eventName);
			if (t == null)
			{
				t = new FsmTransition();
				t.FsmEvent = FsmEvent.GetFsmEvent(eventName);
				from.Transitions.Add(t);
			}
			t.ToState = toState;
		}

		// a transition taken on the event from whichever state is active, when that state has none of its own
		public void AddGlobalTransition(string eventName, string toState)
		{
			AddState(toState);
			FsmTransition t = new FsmTransition();
			t.FsmEvent = FsmEvent.GetFsmEvent(eventName);
			t.ToState = toState;
			mGlobalTransitions.Add(t);
		}

		// the same states, transitions and actions, for another owner
		internal Fsm CopyFor(MonoBehaviour owner)
		{
			Fsm copy = new Fsm(owner);
			copy.Name = Name;
			foreach (FsmState s in mStates)
			{
				copy.AddState(s.Name);
			}
			foreach (FsmState s in mStates)
			{
				foreach (FsmTransition t in s.Transitions)
				{
					copy.AddTransition(s.Name, t.EventName, t.ToState);
				}
				List<FsmStateAction> actions = new List<FsmStateAction>();
				foreach (FsmStateAction a in s.Actions)
				{
					actions.Add(a.Copy());
				}
				copy.GetState(s.Name).Actions = actions.ToArray();
			}
			foreach (FsmTransition t in mGlobalTransitions)
			{
				copy.AddGlobalTransition(t.EventName, t.ToState);
			}
			return copy;
		}

		public void Start()
		{
			if (mStarted)
			{
				return;
			}
			mStarted = true;
			if (mStates.Count > 0)
			{
				// The first state added starts here; PlayMaker starts whichever state is marked as
				// the start state.
				SwitchTo(mStates[0]);
			}
		}

		// PlayMaker's "reset on disable": the FSM starts again from its first state when next enabled
		public void Stop()
		{
			mStarted = false;
			mActive = null;
		}

		public void Update()
		{
			if (!mStarted || mActive == null || mSwitching)
			{
				return;
			}
			FsmState state = mActive;
			foreach (FsmStateAction a in state.Actions)
			{
				if (mActive != state)
				{
					break;
				}
				if (a.Enabled && !a.Finished)
				{
					a.OnUpdate();
				}
			}
		}

		public void Event(string eventName)
		{
			if (eventName == null)
			{
				return;
			}
			if (mSwitching)
			{
				mPending.Enqueue(eventName);
				return;
			}
			if (mActive == null)
			{
				return;
			}
			FsmTransition t = mActive.FindTransition(eventName) ?? mGlobalTransitions.Find(g => g.EventName == eventName);
			if (t == null)
			{
				return;
			}
			FsmState next = GetState(t.ToState);
			if (next != null)
			{
				SwitchTo(next);
			}
		}

		public void Event(FsmEvent fsmEvent)
		{
			if (fsmEvent != null)
			{
				Event(fsmEvent.Name);
			}
		}

		// goes to the named state at once, with no transition needed
		public void SetState(string stateName)
		{
			FsmState next = GetState(stateName);
			if (next == null)
			{
				Debug.LogWarning("Fsm " + Name + ": no state " + stateName);
				return;
			}
			mStarted = true;
			SwitchTo(next);
		}

		void SwitchTo(FsmState next)
		{
			mSwitching = true;
			try
			{
				if (mActive != null)
				{
					foreach (FsmStateAction a in mActive.Actions)
					{
						if (a.Enabled)
						{
							a.OnExit();
						}
					}
				}
				mActive = next;
				foreach (FsmStateAction a in next.Actions)
				{
					a.Entering();
				}
				foreach (FsmStateAction a in next.Actions)
				{
					if (a.Enabled)
					{
						a.OnEnter();
					}
				}
			}
			finally
			{
				mSwitching = false;
			}
			while (mPending.Count > 0 && !mSwitching)
			{
				Event(mPending.Dequeue());
			}
		}
	}
}
