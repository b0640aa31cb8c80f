/*
 * Slides a holder's local x linearly from Screen.width to 0 over mScrollTime seconds. startScroll
 * sets the start, and Update advances it each frame; mTime of -1 marks it idle.
 */
using UnityEngine;

// Slides a panel in from the right edge of the screen
public class TabScrollScript : MonoBehaviour
{
	public float mScrollTime = 0.2f;

	GameObject mPanelHolder;
	float mTime = -1f;
	float mStartX;

	public void setPanelHolder(GameObject holder)
	{
		mPanelHolder = holder;
	}

	public void startScroll()
	{
		if (mPanelHolder == null)
		{
			return;
		}
		mStartX = Screen.width;
		mTime = 0f;
		move(0f);
	}

	void Update()
	{
		if (mTime < 0f || mPanelHolder == null)
		{
			return;
		}
		mTime += Time.deltaTime;
		// Example: with 0.2 s and 0.1 s gone, per is 0.5 and x is half the screen width. A zero or
		// negative time jumps straight to 0.
		float per = mScrollTime > 0f ? Mathf.Clamp01(mTime / mScrollTime) : 1f;
		move(per);
		if (per >= 1f)
		{
			mTime = -1f;
		}
	}

	void move(float per)
	{
		Vector3 pos = mPanelHolder.transform.localPosition;
		pos.x = Mathf.Lerp(mStartX, 0f, per);
		mPanelHolder.transform.localPosition = pos;
	}
}
