// Stand-in for UnityEngine: MonoBehaviour
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool mAwoken;
		internal bool mEnableState;
		internal bool mStarted;

		public bool useGUILayout { get; set; } = true;

		internal void EngineActivate()
		{
			if (mDestroyed || mGameObject.mIsAsset || PlayerLoop.Deferring)
			{
				return;
			}
			if (!mAwoken)
			{
				mAwoken = true;
				Messages.CallLifecycle(this, "Awake");
				if (mDestroyed || !mGameObject.activeInHierarchy)
				{
					return;
				}
			}
			if (enabled && !mEnableState)
			{
				mEnableState = true;
				Messages.CallLifecycle(this, "OnEnable");
			}
		}

		internal void EngineDeactivate(bool objectDeactivated)
		{
			if (mEnableState)
			{
				mEnableState = false;
				Messages.CallLifecycle(this, "OnDisable");
			}
			if (objectDeactivated)
			{
				StopAllCoroutines();
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutine(routine, null);
		}

		public Coroutine StartCoroutine_Auto(IEnumerator routine)
		{
			return StartCoroutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null, false);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			return StartCoroutine(methodName, value, true);
		}

		Coroutine StartCoroutine(string methodName, object value, bool hasArg)
		{
			MethodInfo m = Messages.FindMethod(GetType(), methodName, value, hasArg);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			IEnumerator routine = m.Invoke(this, args) as IEnumerator;
			if (routine == null)
			{
				return null;
			}
			return StartCoroutine(routine, methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine(this, routine, methodName);
			// A null routine gives back an already finished Coroutine here; Unity throws a
			// NullReferenceException instead.
			if (routine == null)
			{
				c.mDone = true;
				return c;
			}
			if (mDestroyed || (object)mGameObject == null || !mGameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				c.mDone = true;
				return c;
			}
			PlayerLoop.AddCoroutine(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			PlayerLoop.StopCoroutines(this, c => ReferenceEquals(c.mRoutine, routine));
		}

		public void StopCoroutine(Coroutine routine)
		{
			PlayerLoop.StopCoroutines(this, c => ReferenceEquals(c, routine));
		}

		public void StopCoroutine(string methodName)
		{
			PlayerLoop.StopCoroutines(this, c => c.mMethodName == methodName);
		}

		public void StopAllCoroutines()
		{
			PlayerLoop.StopCoroutines(this, c => true);
		}

		public void Invoke(string methodName, float time)
		{
			PlayerLoop.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			PlayerLoop.CancelInvokes(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			PlayerLoop.CancelInvokes(this, methodName);
		}

		public bool IsInvoking()
		{
			return PlayerLoop.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return PlayerLoop.IsInvoking(this, methodName);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
