// Stand-in for UnityEngine: Coroutine
using System;
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoutine;
		internal string mMethodName;
		internal bool mDone;
		internal object mWait;
		internal float mResumeTime;
		internal int mLastStepFrame = -1;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			mOwner = owner;
			mRoutine = routine;
			mMethodName = methodName;
		}

		internal bool WaitsForEndOfFrame
		{
			get { return mWait is WaitForEndOfFrame; }
		}

		// whether the coroutine may go on in the update phase of this frame
		internal bool ReadyInUpdate()
		{
			if (mWait is WaitForEndOfFrame)
			{
				return false;
			}
			if (mLastStepFrame == Time.frameCount)
			{
				return false;
			}
			if (mWait is WaitForSeconds)
			{
				return Time.time >= mResumeTime;
			}
			if (mWait is Coroutine)
			{
				return ((Coroutine)mWait).mDone;
			}
			if (mWait is WWW)
			{
				return ((WWW)mWait).isDone;
			}
			if (mWait is AsyncOperation)
			{
				return ((AsyncOperation)mWait).isDone;
			}
			// Any other yielded value resumes in the next frame's update, so a WaitForFixedUpdate
			// here does not wait for the physics step as it does in Unity.
			return true;
		}

		internal void Step()
		{
			mLastStepFrame = Time.frameCount;
			object current;
			try
			{
				if (!mRoutine.MoveNext())
				{
					Finish();
					return;
				}
				current = mRoutine.Current;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Finish();
				return;
			}
			mWait = current;
			if (current is WaitForSeconds)
			{
				mResumeTime = Time.time + ((WaitForSeconds)current).mSeconds;
			}
			else if (current is IEnumerator)
			{
				mWait = mOwner.StartCoroutine((IEnumerator)current);
			}
		}

		internal void Finish()
		{
			mDone = true;
			PlayerLoop.RemoveCoroutine(this);
		}
	}
}
