// Stand-in for UnityEngine: AnimationCurve and Keyframe
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// No tangent weights are kept, so every segment is evaluated unweighted; Unity's Keyframe also
	/// carries weights and a weighted mode.
	/// </summary>
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0f;
			outTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	// Evaluates like Unity's: a cubic Hermite segment between neighbouring keys (straight lines when the tangents are the slopes)
	[Serializable]
	public class AnimationCurve
	{
		private List<Keyframe> mKeys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public AnimationCurve()
		{
		}

		public WrapMode preWrapMode { get; set; }
		public WrapMode postWrapMode { get; set; }

		public Keyframe[] keys
		{
			get { return mKeys.ToArray(); }
			set
			{
				mKeys = new List<Keyframe>(value ?? new Keyframe[0]);
				mKeys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length { get { return mKeys.Count; } }

		public Keyframe this[int index] { get { return mKeys[index]; } }

		public int AddKey(float time, float value)
		{
			return AddKey(new Keyframe(time, value));
		}

		public int AddKey(Keyframe key)
		{
			for (int i = 0; i < mKeys.Count; i++)
			{
				if (mKeys[i].time == key.time)
				{
					return -1;
				}
				if (mKeys[i].time > key.time)
				{
					mKeys.Insert(i, key);
					return i;
				}
			}
			mKeys.Add(key);
			return mKeys.Count - 1;
		}

		public int MoveKey(int index, Keyframe key)
		{
			RemoveKey(index);
			return AddKey(key);
		}

		public void RemoveKey(int index)
		{
			mKeys.RemoveAt(index);
		}

		public float Evaluate(float time)
		{
			int n = mKeys.Count;
			if (n == 0)
			{
				return 0f;
			}
			if (n == 1)
			{
				return mKeys[0].value;
			}
			float start = mKeys[0].time;
			float end = mKeys[n - 1].time;
			float span = end - start;
			if (time < start)
			{
				time = Wrap(time, start, span, preWrapMode);
			}
			else if (time > end)
			{
				time = Wrap(time, start, span, postWrapMode);
			}
			if (time <= start)
			{
				return mKeys[0].value;
			}
			if (time >= end)
			{
				return mKeys[n - 1].value;
			}
			int i = 1;
			while (mKeys[i].time < time)
			{
				i++;
			}
			Keyframe k0 = mKeys[i - 1];
			Keyframe k1 = mKeys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
			{
				return k1.value;
			}
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return k0.value;
			}
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		private static float Wrap(float time, float start, float span, WrapMode mode)
		{
			if (span <= 0f)
			{
				return start;
			}
			switch (mode)
			{
				case WrapMode.Loop:
					return start + Mathf.Repeat(time - start, span);
				case WrapMode.PingPong:
					return start + Mathf.PingPong(time - start, span);
				default:
					return time;
			}
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
	}
}
