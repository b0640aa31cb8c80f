// Stand-in for UnityEngine: ParticleSystem (no particles drawn; its clock, emission and particle count are kept)
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps a clock for each system that advances from Time.time only when a property or method
	/// reads it. It records emission as open or closed time spans plus Emit bursts, and works out
	/// the particle count from them rather than from simulated particles. Speed, size, rotation,
	/// colour, gravity, seed and simulation space are only stored here, unlike Unity, where they
	/// shape each particle.
	/// </summary>
	public enum ParticleSystemSimulationSpace
	{
		Local = 0,
		World = 1
	}

	public class ParticleSystem : Component
	{
		private bool mStarted;
		private bool mPlaying;
		private bool mPaused;
		private bool mEmission = true;
		private float mTime;
		private float mLastClock;
		private bool mAwakePending = true;
		private float mCreatedClock;
		// Spans of system time [from, to) during which particles were emitted
		private List<float[]> mSpans = new List<float[]>();
		private List<float[]> mBursts = new List<float[]>();

		public ParticleSystem()
		{
			mCreatedClock = Time.time;
			mLastClock = mCreatedClock;
		}

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public float startDelay { get; set; }
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float startRotation { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float emissionRate { get; set; } = 10f;
		public float playbackSpeed { get; set; } = 1f;
		public float gravityModifier { get; set; }
		public int maxParticles { get; set; } = 1000;
		public uint randomSeed { get; set; }
		public ParticleSystemSimulationSpace simulationSpace { get; set; }

		private bool mPlayOnAwake = true;

		public bool playOnAwake
		{
			get { return mPlayOnAwake; }
			set
			{
				mPlayOnAwake = value;
				if (!value)
				{
					mAwakePending = false;
				}
			}
		}

		public bool enableEmission
		{
			get { return mEmission; }
			set
			{
				Advance();
				if (value == mEmission)
				{
					return;
				}
				mEmission = value;
				if (value)
				{
					OpenSpan();
				}
				else
				{
					CloseSpan(mTime);
				}
			}
		}

		public bool isPlaying { get { Advance(); return mPlaying && !mPaused; } }
		public bool isPaused { get { Advance(); return mPaused; } }
		public bool isStopped { get { Advance(); return !mPlaying && !mPaused; } }

		public float time
		{
			get
			{
				Advance();
				return loop && duration > 0f ? mTime % duration : System.Math.Min(mTime, duration);
			}
			set
			{
				Advance();
				mTime = value;
			}
		}

		/// <summary>
		/// Unlike Unity, which counts live particles with varied lifetimes, this counts emitted
		/// amounts still within one fixed startLifetime. For example, a rate of 10, a lifetime of
		/// 5, a span open since 2 and mTime 4 give an overlap of 2 seconds, so the count is 20,
		/// capped at maxParticles.
		/// </summary>
		public int particleCount
		{
			get
			{
				Advance();
				float from = mTime - startLifetime;
				double n = 0;
				foreach (float[] s in mSpans)
				{
					float end = s[1] < 0f ? mTime : s[1];
					float overlap = System.Math.Min(end, mTime) - System.Math.Max(s[0], from);
					if (overlap > 0f)
					{
						n += overlap * emissionRate;
					}
				}
				foreach (float[] b in mBursts)
				{
					if (b[0] > from && b[0] <= mTime)
					{
						n += b[1];
					}
				}
				return (int)System.Math.Min(maxParticles, System.Math.Ceiling(n - 1e-4));
			}
		}

		public bool IsAlive()
		{
			return IsAlive(true);
		}

		public bool IsAlive(bool withChildren)
		{
			if (isPlaying || particleCount > 0)
			{
				return true;
			}
			if (withChildren)
			{
				foreach (ParticleSystem child in Children())
				{
					if (child.IsAlive(false))
					{
						return true;
					}
				}
			}
			return false;
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			Advance();
			mAwakePending = false;
			if (mPaused)
			{
				mPaused = false;
			}
			else if (!mPlaying)
			{
				Start();
			}
			if (withChildren)
			{
				foreach (ParticleSystem child in Children())
				{
					child.Play(false);
				}
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			Advance();
			mAwakePending = false;
			if (mPlaying || mPaused)
			{
				CloseSpan(mTime);
			}
			mPlaying = false;
			mPaused = false;
			if (withChildren)
			{
				foreach (ParticleSystem child in Children())
				{
					child.Stop(false);
				}
			}
		}

		public void Pause()
		{
			Pause(true);
		}

		public void Pause(bool withChildren)
		{
			Advance();
			mAwakePending = false;
			mPaused = true;
			if (withChildren)
			{
				foreach (ParticleSystem child in Children())
				{
					child.Pause(false);
				}
			}
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool withChildren)
		{
			Advance();
			mSpans.Clear();
			mBursts.Clear();
			if (mPlaying && mEmission)
			{
				OpenSpan();
			}
			if (withChildren)
			{
				foreach (ParticleSystem child in Children())
				{
					child.Clear(false);
				}
			}
		}

		public void Emit(int count)
		{
			Advance();
			mBursts.Add(new float[] { mTime, count });
		}

		// Runs the system for t seconds at once and leaves it paused, as Unity does
		public void Simulate(float t)
		{
			Simulate(t, true, true);
		}

		public void Simulate(float t, bool withChildren)
		{
			Simulate(t, withChildren, true);
		}

		public void Simulate(float t, bool withChildren, bool restart)
		{
			Advance();
			mAwakePending = false;
			if (restart || !mStarted)
			{
				Start();
			}
			Step(t);
			if (mPlaying)
			{
				mPaused = true;
			}
			if (withChildren)
			{
				foreach (ParticleSystem child in Children())
				{
					child.Simulate(t, false, restart);
				}
			}
		}

		private void Start()
		{
			mStarted = true;
			mPlaying = true;
			mPaused = false;
			mTime = 0f;
			mSpans.Clear();
			mBursts.Clear();
			if (mEmission)
			{
				OpenSpan();
			}
		}

		private void OpenSpan()
		{
			if (mPlaying && (mSpans.Count == 0 || mSpans[mSpans.Count - 1][1] >= 0f))
			{
				mSpans.Add(new float[] { System.Math.Max(mTime, startDelay), -1f });
			}
		}

		private void CloseSpan(float at)
		{
			if (mSpans.Count > 0 && mSpans[mSpans.Count - 1][1] < 0f)
			{
				float[] s = mSpans[mSpans.Count - 1];
				s[1] = System.Math.Max(s[0], at);
			}
		}

		private void Advance()
		{
			float now = Time.time;
			if (mAwakePending)
			{
				mAwakePending = false;
				if (mPlayOnAwake)
				{
					mLastClock = mCreatedClock;
					Start();
				}
			}
			float dt = now - mLastClock;
			mLastClock = now;
			if (mStarted && !mPaused && dt > 0f)
			{
				Step(dt * playbackSpeed);
			}
		}

		private void Step(float dt)
		{
			mTime += dt;
			if (mPlaying && !loop && mTime >= startDelay + duration)
			{
				CloseSpan(startDelay + duration);
				mPlaying = false;
				mPaused = false;
			}
		}

		private IEnumerable<ParticleSystem> Children()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
			{
				if (ps != this)
				{
					yield return ps;
				}
			}
		}
	}
}
