using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

namespace PlayMakerCustom
{
	// Base of the game's PlayMaker-driven screens: the owner's <State>_Enter, <State>_Update and <State>_Exit methods run for the FSM's active state
	public class ActionBase : MonoBehaviour
	{
		// the action put into each state of the FSM; it calls the owner's methods for that state
		class OwnerAction : FsmStateAction
		{
			public ActionBase mOwner;
			public string mStateName;

			public override void OnEnter()
			{
				mOwner.enterState(mStateName);
			}

			public override void OnUpdate()
			{
				mOwner.callState(mStateName, "_Update");
			}

			public override void OnExit()
			{
				mOwner.mEnteredState = null;
				mOwner.callState(mStateName, "_Exit");
			}
		}


		PlayMakerFSM mPlayMakerFSM;
		string mEnteredState;
		HashSet<FsmState> mAttached = new HashSet<FsmState>();

		public Fsm Fsm
		{
			get
			{
				attach();
				return mPlayMakerFSM != null ? mPlayMakerFSM.Fsm : null;
			}
		}

		public void send(string evt)
		{
			Fsm fsm = Fsm;
			if (fsm == null)
			{
				Debug.LogError(GetType().Name + ": no PlayMakerFSM for event " + evt);
				return;
			}
			fsm.Event(evt);
		}

		public void OnEnable()
		{
			attach();
		}

		public void LateUpdate()
		{
			attach();
			// a state entered before the actions were in place still gets its Enter
			if (mPlayMakerFSM != null && mPlayMakerFSM.Fsm != null)
			{
				FsmState active = mPlayMakerFSM.Fsm.ActiveState;
				if (active != null && active.Name != mEnteredState)
				{
					enterState(active.Name);
				}
			}
		}

		void attach()
		{
			if (mPlayMakerFSM == null)
			{
				mPlayMakerFSM = GetComponent<PlayMakerFSM>();
				if (mPlayMakerFSM == null)
				{
					return;
				}
			}
			Fsm fsm = mPlayMakerFSM.Fsm;
			if (fsm == null || fsm.States == null)
			{
				return;
			}
			foreach (FsmState state in fsm.States)
			{
				if (mAttached.Contains(state))
				{
					continue;
				}
				mAttached.Add(state);
				OwnerAction action = new OwnerAction();
				action.mOwner = this;
				action.mStateName = state.Name;
				List<FsmStateAction> actions = new List<FsmStateAction>();
				if (state.Actions != null)
				{
					actions.AddRange(state.Actions);
				}
				actions.Add(action);
				state.Actions = actions.ToArray();
			}
		}

		void enterState(string stateName)
		{
			mEnteredState = stateName;
			callState(stateName, "_Enter");
		}

		void callState(string stateName, string suffix)
		{
			try
			{
				Util.StateMethod.Call(this, stateName + suffix);
			}
			catch (Exception e)
			{
				Debug.LogError(GetType().Name + "." + stateName + suffix + ": " + e);
				throw;
			}
		}
	}
}
