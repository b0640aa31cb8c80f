/*
 * Drives one widget's alpha from mFactor: PlayForward sets the flag that Update checks, Update
 * raises mFactor until it reaches 1 and then stops, and both reset methods set mFactor back to 0
 * so the widget is opaque again.
 */
using UnityEngine;

// The flash over the battle menu: the widget's alpha goes from 1 to 0 over the duration after PlayForward
public class TweenTexturePartsRectangles : MonoBehaviour
{
	public float duration = 1f;

	UIWidget mWidget;
	float mFactor;
	bool mPlaying;

	public UIWidget cachedWidget
	{
		get
		{
			if (mWidget == null)
			{
				mWidget = GetComponent<UIWidget>();
				if (mWidget == null)
				{
					// With no widget on the object, a UITexture is added so that alpha always has
					// a target.
					mWidget = gameObject.AddComponent<UITexture>();
				}
			}
			return mWidget;
		}
	}

	public void Reset()
	{
		mPlaying = false;
		mFactor = 0f;
		apply();
	}

	public void ResetToBeginning()
	{
		mFactor = 0f;
		apply();
	}

	public void PlayForward()
	{
		mPlaying = true;
	}

	void Update()
	{
		if (mPlaying == false)
		{
			return;
		}
		// Example: with duration 0.5 and a 0.1 s frame, mFactor rises by 0.2; a duration of 0 or
		// less ends the fade in one frame.
		mFactor = duration > 0f ? Mathf.Clamp01(mFactor + Time.deltaTime / duration) : 1f;
		apply();
		if (mFactor >= 1f)
		{
			mPlaying = false;
		}
	}

	void apply()
	{
		cachedWidget.alpha = 1f - mFactor;
	}
}
