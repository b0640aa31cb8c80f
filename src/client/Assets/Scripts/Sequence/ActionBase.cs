using System;
using System.Collections.Generic;
using System.Reflection;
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

		static Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();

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
			MethodInfo method = findMethod(GetType(), stateName + suffix);
			if (method == null)
			{
				return;
			}
			try
			{
				method.Invoke(this, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(GetType().Name + "." + stateName + suffix + ": " + e.InnerException);
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		static MethodInfo findMethod(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo method;
			lock (sMethods)
			{
				if (sMethods.TryGetValue(key, out method))
				{
					return method;
				}
			}
			for (Type t = type; t != null && method == null; t = t.BaseType)
			{
				method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			}
			lock (sMethods)
			{
				sMethods[key] = method;
			}
			return method;
		}
	}
}
