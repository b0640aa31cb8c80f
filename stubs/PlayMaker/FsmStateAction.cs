// Stand-in for PlayMaker: FsmStateAction (an action run while its state is active)
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public abstract class FsmStateAction
	{
		FsmState mState;
		bool mFinished;

		public bool Enabled = true;

		public Fsm Fsm
		{
			get { return mState == null ? null : mState.Fsm; }
		}

		public FsmState State
		{
			get { return mState; }
		}

		public GameObject Owner
		{
			get { return Fsm == null ? null : Fsm.GameObject; }
		}

		public bool Finished
		{
			get { return mFinished; }
		}

		internal void Init(FsmState state)
		{
			mState = state;
		}

		internal FsmStateAction Copy()
		{
			return (FsmStateAction)MemberwiseClone();
		}

		internal void Entering()
		{
			mFinished = false;
		}

		public virtual void Reset()
		{
		}

		public virtual void OnEnter()
		{
		}

		public virtual void OnUpdate()
		{
		}

		public virtual void OnExit()
		{
		}

		// the action is done: the FSM gets the FINISHED event
		public void Finish()
		{
			mFinished = true;
			if (Fsm != null && Fsm.ActiveState == mState)
			{
				Fsm.Event(FsmEvent.Finished);
			}
		}
	}
}
