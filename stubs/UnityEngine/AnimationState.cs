// Stand-in for UnityEngine: AnimationState
namespace UnityEngine
{
	public enum AnimationBlendMode
	{
		Blend = 0,
		Additive = 1
	}

	public sealed class AnimationState
	{
		private WrapMode mWrapMode;

		internal AnimationState(string name, AnimationClip clip, WrapMode wrapMode)
		{
			this.name = name;
			this.clip = clip;
			mWrapMode = wrapMode;
		}

		public string name { get; set; }
		public AnimationClip clip { get; private set; }
		public bool enabled { get; set; }
		public float weight { get; set; } = 1f;
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public int layer { get; set; }
		public AnimationBlendMode blendMode { get; set; }

		public float length { get { return clip != null ? clip.length : 0f; } }

		public WrapMode wrapMode
		{
			get { return mWrapMode; }
			set { mWrapMode = value; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		public float normalizedSpeed
		{
			get { return length > 0f ? speed / length : 0f; }
			set { speed = value * length; }
		}

		// Moves the state on by dt seconds; false once a play-once state has reached its end
		internal bool Step(float dt)
		{
			time += dt * speed;
			WrapMode mode = mWrapMode == WrapMode.Default ? (clip != null ? clip.wrapMode : WrapMode.Once) : mWrapMode;
			if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever)
			{
				return true;
			}
			if ((speed >= 0f && time >= length) || (speed < 0f && time <= 0f))
			{
				time = 0f;
				return false;
			}
			return true;
		}
	}
}
