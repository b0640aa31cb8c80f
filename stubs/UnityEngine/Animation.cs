// Stand-in for UnityEngine: Animation (legacy; states keep their clock, nothing moves)
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> mStates = new List<AnimationState>();
		private float mLastClock;
		private int mLastFrame;
		private bool mAwakePending = true;
		private float mCreatedClock;

		public Animation()
		{
			mCreatedClock = Time.time;
			mLastClock = mCreatedClock;
			mLastFrame = Time.frameCount;
		}

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				Advance();
				return Find(name);
			}
		}

		public bool isPlaying
		{
			get
			{
				Advance();
				foreach (AnimationState s in mStates)
				{
					if (s.enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			Advance();
			AnimationState s = Find(name);
			return s != null && s.enabled;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null)
			{
				return;
			}
			AnimationState old = FindState(newName);
			if (old != null)
			{
				mStates.Remove(old);
			}
			mStates.Add(new AnimationState(newName, clip, wrapMode));
			if (this.clip == null)
			{
				this.clip = clip;
			}
		}

		public void RemoveClip(string clipName)
		{
			AnimationState s = FindState(clipName);
			if (s != null)
			{
				mStates.Remove(s);
			}
		}

		public void RemoveClip(AnimationClip clip)
		{
			mStates.RemoveAll(s => s.clip == clip);
		}

		public int GetClipCount()
		{
			return mStates.Count;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = FindState(name);
			return s != null ? s.clip : null;
		}

		public bool Play()
		{
			return Play(PlayMode.StopSameLayer);
		}

		public bool Play(PlayMode mode)
		{
			if (clip == null)
			{
				return false;
			}
			return Play(clip.name, mode);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		// An unknown name plays nothing and answers false, as Unity does
		public bool Play(string animation, PlayMode mode)
		{
			Advance();
			mAwakePending = false;
			AnimationState target = Find(animation);
			if (target == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in mStates)
			{
				if (s != target && (mode == PlayMode.StopAll || s.layer == target.layer))
				{
					s.enabled = false;
					s.time = 0f;
				}
			}
			if (!target.enabled)
			{
				target.time = target.speed < 0f ? target.length : 0f;
			}
			target.enabled = true;
			mLastFrame = Time.frameCount;
			return true;
		}

		public void CrossFade(string animation)
		{
			Play(animation, PlayMode.StopSameLayer);
		}

		/// <summary>
		/// The fade length is ignored and the clip starts at full weight at once, where Unity
		/// blends the weights over the given time.
		/// </summary>
		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation, PlayMode.StopSameLayer);
		}

		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			Play(animation, mode);
		}

		public AnimationState PlayQueued(string animation)
		{
			return PlayQueued(animation, QueueMode.CompleteOthers);
		}

		/// <summary>
		/// While anything plays, a CompleteOthers request is dropped rather than queued, and
		/// nothing starts it later; Unity instead returns a new queued state that plays when the
		/// others finish.
		/// </summary>
		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			if (queue == QueueMode.PlayNow || !isPlaying)
			{
				Play(animation);
			}
			return Find(animation);
		}

		public void Blend(string animation)
		{
			Blend(animation, 1f, 0.3f);
		}

		/// <summary>
		/// The weight and the enabled flag change at once and fadeLength is ignored, unlike Unity's
		/// gradual fade.
		/// </summary>
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			Advance();
			AnimationState s = Find(animation);
			if (s != null)
			{
				s.weight = targetWeight;
				s.enabled = targetWeight > 0f;
			}
		}

		public void Stop()
		{
			Advance();
			mAwakePending = false;
			foreach (AnimationState s in mStates)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Stop(string name)
		{
			Advance();
			AnimationState s = Find(name);
			if (s != null)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Rewind()
		{
			foreach (AnimationState s in mStates)
			{
				s.time = 0f;
			}
		}

		public void Rewind(string name)
		{
			AnimationState s = Find(name);
			if (s != null)
			{
				s.time = 0f;
			}
		}

		// Applies the current pose: the clips here carry no curves, so nothing moves
		public void Sample()
		{
			Advance();
		}

		public IEnumerator GetEnumerator()
		{
			Advance();
			return new List<AnimationState>(mStates).GetEnumerator();
		}

		private AnimationState FindState(string name)
		{
			foreach (AnimationState s in mStates)
			{
				if (s.name == name)
				{
					return s;
				}
			}
			return null;
		}

		// The default clip has a state of its own, under its name
		private AnimationState Find(string name)
		{
			AnimationState s = FindState(name);
			if (s == null && clip != null && clip.name == name)
			{
				s = new AnimationState(name, clip, wrapMode);
				mStates.Add(s);
			}
			return s;
		}

		/// <summary>
		/// Time moves only when a member is read or called, not every frame as in Unity.
		/// </summary>
		private void Advance()
		{
			float now = Time.time;
			int frame = Time.frameCount;
			if (mAwakePending)
			{
				mAwakePending = false;
				if (playAutomatically && clip != null)
				{
					AnimationState s = Find(clip.name);
					s.enabled = true;
					s.time = 0f;
					mLastClock = mCreatedClock;
				}
			}
			float dt = now - mLastClock;
			mLastClock = now;
			if (!enabled || frame == mLastFrame)
			{
				return;
			}
			mLastFrame = frame;
			foreach (AnimationState s in mStates)
			{
				if (s.enabled && !s.Step(dt))
				{
					s.enabled = false;
				}
			}
		}
	}
}
