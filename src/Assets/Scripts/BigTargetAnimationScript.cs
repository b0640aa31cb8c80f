/*
 * Flashes a sprite between a normal and a flash frame, picking the frame pair from txt and
 * txtFlash by the linked target's hit points. Start derives changeFrame from mChangeFrame. Update
 * turns either the global frame count (mIsSync) or the local timer into a frame index whose low
 * bit selects the frame.
 */
using System;
using UnityEngine;

public class BigTargetAnimationScript : MonoBehaviour
{
	public string[] txt;

	public string[] txtFlash;

	public float mChangeFrame = 1f;

	public int mId = -1;

	public bool mRandomStart = true;

	public bool mIsLoop = true;

	public bool mAutoStart = true;

	public bool mIsPixelPerfect = true;

	public bool mIsSync = true;

	private float mCount;

	public UISprite mSprite;

	private float changeFrame;

	public TargetObjScript mTargetObjScript;

	private void Start()
	{
		if (mRandomStart)
		{
			mCount = UnityEngine.Random.value * 1000f;
		}
		if (mIsSync)
		{
			// In sync mode the index rises once every mChangeFrame rendered frames, so 8 flips the
			// frame every 8 frames. Otherwise mChangeFrame is measured in 1/60 s steps of mCount.
			changeFrame = 1f / mChangeFrame;
		}
		else
		{
			changeFrame = 60f / mChangeFrame;
		}
	}

	public void play()
	{
		mCount = 0f;
		mAutoStart = true;
	}

	private void Update()
	{
		if (mAutoStart)
		{
			mCount += Time.deltaTime;
		}
		int num = 0;
		if (mIsSync)
		{
			num = (int)((float)Time.frameCount * changeFrame);
		}
		else
		{
			num = (int)(mCount * changeFrame);
		}
		// Without looping the index stops at 1, leaving the flash frame shown.
		if (!mIsLoop && num >= 2)
		{
			num = 1;
		}
		num &= 1;
		if (mId != num)
		{
			mSprite.gameObject.SetActive(true);
			// Hit points of 1 use element 0, and values below 1 are clamped to element 0. The
			// sprite only changes when the frame flips, so a hit-point change shows at the next
			// flip.
			int num2 = (int)mTargetObjScript.mHitPoint - 1;
			if (0 > num2)
			{
				num2 = 0;
			}
			mSprite.spriteName = ((num != 0) ? txtFlash[num2] : txt[num2]);
			if (mIsPixelPerfect)
			{
				mSprite.MakePixelPerfect();
			}
			mId = num;
		}
	}

	public void setAnimSpeed(float sp)
	{
		mChangeFrame = sp;
	}
}
