/*
 * Moves the bottom UI parts between an up and a down position by playing one of two position
 * tweens, and runs the particle effect only while down. isUpMode makes a call for the current mode
 * do nothing, so a running tween is not restarted.
 */
using UnityEngine;

public class BottomPartsCtrlScript : MonoBehaviour
{
	public TweenPosition mUpMode;

	public TweenPosition mDownMode;

	public GameObject mParticle;

	private bool isUpMode = true;

	private void Awake()
	{
		setHellFire(false);
		isUpMode = true;
	}

	public void setUpMode()
	{
		if (!isUpMode)
		{
			isUpMode = true;
			mUpMode.ResetToBeginning();
			mUpMode.PlayForward();
			setHellFire(false);
		}
	}

	public void setDownMode()
	{
		if (isUpMode)
		{
			isUpMode = false;
			mDownMode.ResetToBeginning();
			mDownMode.PlayForward();
			setHellFire(true);
		}
	}

	public void setHellFire(bool _mode)
	{
		if ((bool)mParticle)
		{
			if (_mode)
			{
				mParticle.particleSystem.Play();
			}
			else
			{
				mParticle.particleSystem.Stop();
			}
		}
	}
}
