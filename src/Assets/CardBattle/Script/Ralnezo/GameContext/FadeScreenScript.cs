using UnityEngine;

// The black screen that fades in and out between the main screen and the game screen
public class FadeScreenScript : MonoBehaviour
{
	public UISprite mSprite;
	public float mFadeTime = 0.3f;
	public bool mIsEnd = true;

	float mAlpha;
	float mTarget;

	public void BlackOut()
	{
		fadeTo(1f);
	}

	public void BlackClear()
	{
		fadeTo(0f);
	}

	void fadeTo(float target)
	{
		mTarget = target;
		// If alpha already equals the target, the fade ends at once and Update does nothing.
		mIsEnd = mAlpha == mTarget;
	}

	void Update()
	{
		if (mIsEnd)
		{
			return;
		}
		// Step is a fraction of the full fade per frame. At 0.3 s and 60 fps that is about 0.056,
		// roughly 18 frames. A time of zero or less jumps in one frame.
		float step = mFadeTime > 0f ? Time.deltaTime / mFadeTime : 1f;
		mAlpha = Mathf.MoveTowards(mAlpha, mTarget, step);
		if (mSprite != null)
		{
			mSprite.alpha = mAlpha;
		}
		mIsEnd = mAlpha == mTarget;
	}
}
