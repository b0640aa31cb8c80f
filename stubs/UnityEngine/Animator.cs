// Stand-in for UnityEngine: Animator (parameters and the current state kept; a state without motion lasts one second, as in Unity)
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string mName;
		internal float mNormalizedTime;
		internal float mLength;
		internal bool mLoop;

		public bool IsName(string name)
		{
			return mName == name || (mName != null && mName.EndsWith("." + name));
		}

		public int nameHash { get { return Animator.StringToHash(mName ?? ""); } }
		public int fullPathHash { get { return nameHash; } }
		public int shortNameHash { get { return Animator.StringToHash(ShortName()); } }
		public float normalizedTime { get { return mNormalizedTime; } }
		public float length { get { return mLength; } }
		public bool loop { get { return mLoop; } }

		private string ShortName()
		{
			if (mName == null)
			{
				return "";
			}
			int dot = mName.LastIndexOf('.');
			return dot >= 0 ? mName.Substring(dot + 1) : mName;
		}
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();
		private readonly Dictionary<string, int> mInts = new Dictionary<string, int>();
		private readonly Dictionary<string, bool> mBools = new Dictionary<string, bool>();
		private readonly HashSet<string> mTriggers = new HashSet<string>();
		private readonly Dictionary<int, string> mHashNames = new Dictionary<int, string>();
		private string mState;
		private float mStateTime;
		private float mLastClock;

		public Animator()
		{
			mLastClock = Time.time;
		}

		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }

		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name)
				{
					h = (h ^ c) * 16777619;
				}
				return h;
			}
		}

		public void Play(string stateName)
		{
			Play(stateName, -1, 0f);
		}

		public void Play(string stateName, int layer)
		{
			Play(stateName, layer, 0f);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			Advance();
			mHashNames[StringToHash(stateName)] = stateName;
			mState = stateName;
			mStateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}

		public void Play(int stateNameHash)
		{
			string name;
			Play(mHashNames.TryGetValue(stateNameHash, out name) ? name : stateNameHash.ToString(), -1, 0f);
		}

		/// <summary>
		/// The transition duration is ignored: the state switches at once, with no blend as in
		/// Unity.
		/// </summary>
		public void CrossFade(string stateName, float transitionDuration)
		{
			Play(stateName);
		}

		/// <summary>
		/// The layer index is ignored and loop is never set; the length stays fixed at one second.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Advance();
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.mName = mState;
			info.mLength = 1f;
			info.mNormalizedTime = mState == null ? 0f : mStateTime;
			return info;
		}

		/// <summary>
		/// Parameters are only stored: no transition reads them, and a trigger stays set until
		/// reset, unlike Unity, which consumes it.
		/// </summary>
		public void SetTrigger(string name) { mTriggers.Add(name); }
		public void ResetTrigger(string name) { mTriggers.Remove(name); }
		public void SetBool(string name, bool value) { mBools[name] = value; }
		public void SetInteger(string name, int value) { mInts[name] = value; }
		public void SetFloat(string name, float value) { mFloats[name] = value; }

		public bool GetBool(string name)
		{
			bool v;
			return mBools.TryGetValue(name, out v) && v;
		}

		public int GetInteger(string name)
		{
			int v;
			return mInts.TryGetValue(name, out v) ? v : 0;
		}

		public float GetFloat(string name)
		{
			float v;
			return mFloats.TryGetValue(name, out v) ? v : 0f;
		}

		private void Advance()
		{
			float now = Time.time;
			float dt = now - mLastClock;
			mLastClock = now;
			if (enabled && mState != null && dt > 0f)
			{
				mStateTime += dt * speed;
			}
		}
	}
}
