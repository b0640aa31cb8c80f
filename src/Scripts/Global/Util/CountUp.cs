// The game's own counter that runs a number from one value to another over a time.
using UnityEngine;

namespace Util
{
	// A struct, as the scripts use public fields of it without creating one.
	public struct CountUp
	{
		private float mFrom;
		private float mTo;
		private float mTime;
		private float mElapsed;

		public void init(float from, float to, float time)
		{
			mFrom = from;
			mTo = to;
			mTime = time;
			mElapsed = 0.0f;
		}

		// The current value; each call moves it on by the frame's time.
		public float get()
		{
			if (mTime <= 0.0f)
			{
				return mTo;
			}
			mElapsed += Time.deltaTime;
			float t = mElapsed / mTime;
			if (t >= 1.0f)
			{
				return mTo;
			}
			return mFrom + (mTo - mFrom) * t;
		}
	}
}
