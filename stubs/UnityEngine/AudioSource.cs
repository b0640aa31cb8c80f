// Stand-in for UnityEngine: AudioSource (nothing is heard; playing lasts the clip's length)
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		private bool mPlaying;
		private bool mPaused;
		private float mTime;
		private float mOneShotLeft;
		private float mLastClock;
		private bool mAwakePending = true;
		private float mCreatedClock;

		public AudioSource()
		{
			mCreatedClock = Time.time;
			mLastClock = mCreatedClock;
		}

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public float pan { get; set; }
		public float panStereo { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public bool ignoreListenerPause { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;

		public bool isPlaying
		{
			get
			{
				Advance();
				return (mPlaying && !mPaused) || mOneShotLeft > 0f;
			}
		}

		public float time
		{
			get
			{
				Advance();
				return mTime;
			}
			set
			{
				Advance();
				mTime = System.Math.Max(0f, value);
			}
		}

		public void Play()
		{
			Advance();
			mAwakePending = false;
			if (clip == null)
			{
				return;
			}
			if (!mPaused)
			{
				mTime = 0f;
			}
			mPlaying = true;
			mPaused = false;
		}

		/// <summary>
		/// The delay in samples is ignored and play starts at once, where Unity waits that many
		/// samples.
		/// </summary>
		public void Play(ulong delay)
		{
			Play();
		}

		public void PlayDelayed(float delay)
		{
			Play();
			mTime = -delay;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		/// <summary>
		/// volumeScale is ignored; only how long the shot lasts is kept, and overlapping shots
		/// share one countdown.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			Advance();
			if (clip == null)
			{
				return;
			}
			float len = clip.length / System.Math.Max(0.01f, System.Math.Abs(pitch));
			mOneShotLeft = System.Math.Max(mOneShotLeft, len);
		}

		public void Stop()
		{
			Advance();
			mAwakePending = false;
			mPlaying = false;
			mPaused = false;
			mTime = 0f;
			mOneShotLeft = 0f;
		}

		public void Pause()
		{
			Advance();
			if (mPlaying)
			{
				mPaused = true;
			}
		}

		public void UnPause()
		{
			Advance();
			mPaused = false;
		}

		private void Advance()
		{
			float now = Time.time;
			if (mAwakePending)
			{
				mAwakePending = false;
				if (playOnAwake && clip != null && enabled)
				{
					mPlaying = true;
					mTime = 0f;
					mLastClock = mCreatedClock;
				}
			}
			float dt = now - mLastClock;
			mLastClock = now;
			if (dt <= 0f)
			{
				return;
			}
			mOneShotLeft = System.Math.Max(0f, mOneShotLeft - dt);
			if (!mPlaying || mPaused)
			{
				return;
			}
			mTime += dt * pitch;
			float len = clip != null ? clip.length : 0f;
			if (mTime >= len)
			{
				if (loop && len > 0f)
				{
					mTime %= len;
				}
				else
				{
					mPlaying = false;
					mTime = 0f;
				}
			}
		}
	}
}
