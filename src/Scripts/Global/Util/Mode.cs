// The game's own screen state machine: calls the owner's <STATE>_Init, <STATE>_Proc and <STATE>_Term methods by name.
using System;

namespace Util
{
	public class Mode<TOwner, TState> where TState : struct, Enum
	{
		// What Get() hands back: it compares both with the state enum and with its int value.
		public struct Value
		{
			private TState mState;

			public Value(TState state)
			{
				mState = state;
			}

			public static implicit operator TState(Value v)
			{
				return v.mState;
			}

			public static implicit operator int(Value v)
			{
				return Convert.ToInt32(v.mState);
			}

			public override string ToString()
			{
				return mState.ToString();
			}
		}


		private TOwner mOwner;
		private TState mState;
		private TState mPrevState;
		private bool mHasState = false;
		private TState mNext;
		private bool mHasNext = false;

		public Mode(TOwner owner)
		{
			mOwner = owner;
		}

		public TState EnumMode { get { return mState; } }

		public TState PrevEnumMode { get { return mPrevState; } }

		public Value Get()
		{
			return new Value(mState);
		}

		// the change takes place at the next Proc: the old state's Term, then the new state's Init
		public void Set(TState next)
		{
			mNext = next;
			mHasNext = true;
		}

		public void Set(Enum next)
		{
			Set((TState)next);
		}

		public void Proc()
		{
			// an Init that sets yet another state is followed at once, a few times at the most
			for (int i = 0; mHasNext && i < 8; i++)
			{
				TState target = mNext;
				mHasNext = false;
				if (mHasState)
				{
					Call(mState, "_Term");
					mPrevState = mState;
				}
				else
				{
					mPrevState = target;
				}
				mState = target;
				mHasState = true;
				Call(mState, "_Init");
			}
			if (mHasState && !mHasNext)
			{
				Call(mState, "_Proc");
			}
		}

		public void Term()
		{
			if (mHasState)
			{
				Call(mState, "_Term");
				mHasState = false;
			}
		}

		private void Call(TState state, string suffix)
		{
			if (mOwner == null)
			{
				return;
			}
			StateMethod.Call(mOwner, state.ToString() + suffix);
		}
	}
}
