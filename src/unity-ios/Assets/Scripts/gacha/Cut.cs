using UnityEngine;

namespace Gacha
{
	/// <summary>
	/// One cut of the gacha animation: the holder object under "Anim/" and the animations below it.
	/// The cut plays while any of them plays.
	/// </summary>
	public class Cut
	{
		Transform mHolder;
		bool mPlaying;

		public void SetHolder(Transform holder)
		{
			mHolder = holder;
		}

		public void Reset()
		{
			mPlaying = false;
			if (mHolder == null) return;
			foreach (Animation anim in mHolder.GetComponentsInChildren<Animation>(true))
			{
				anim.Stop();
			}
			mHolder.gameObject.SetActive(false);
		}

		public void StartAnim()
		{
			mPlaying = true;
			if (mHolder == null) return;
			mHolder.gameObject.SetActive(true);
			foreach (Animation anim in mHolder.GetComponentsInChildren<Animation>(true))
			{
				anim.Play();
			}
		}

		public void StopAnim()
		{
			Reset();
		}

		public void Update()
		{
			if (!mPlaying) return;
			if (mHolder == null)
			{
				mPlaying = false;
				return;
			}
			foreach (Animation anim in mHolder.GetComponentsInChildren<Animation>(true))
			{
				if (anim.isPlaying) return;
			}
			mPlaying = false;
		}

		public bool IsPlaying()
		{
			return mPlaying;
		}
	}
}
