using UnityEngine;

// The fever gauge: its fill follows the fever count (0..1); full, it pulses.
public class FeverAnimScript : MonoBehaviour
{
	public UISprite mGauge;
	public TweenScale mScaleTween;

	private float mPer;

	public void init( float per )
	{
		if ( mScaleTween != null )
		{
			mScaleTween.ResetToBeginning();
			mScaleTween.enabled = false;
		}
		setPer( per );
	}

	public void setPer( float per )
	{
		mPer = Mathf.Clamp01( per );
		if ( mGauge != null )
		{
			mGauge.fillAmount = mPer;
		}
	}

	public void setFeverScaleAction()
	{
		if ( mScaleTween != null )
		{
			mScaleTween.ResetToBeginning();
			mScaleTween.PlayForward();
		}
	}
}
