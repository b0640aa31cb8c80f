/*
 * A plain serializable helper, not a component. set shows the flash object for mWaitBase seconds
 * (about 1/30 s), and the owner must call update every frame for it to hide again.
 */
using System;
using UnityEngine;

[Serializable]
public class MuzzleFlash
{
	public GameObject mFlashObj;

	private float mWait;

	public float mWaitBase = 0.033333335f;

	public void init()
	{
		mFlashObj.SetActive(false);
	}

	public void set()
	{
		mFlashObj.SetActive(true);
		mWait = mWaitBase;
	}

	public void update()
	{
		mWait -= Time.deltaTime;
		if (0f > mWait)
		{
			mFlashObj.SetActive(false);
		}
	}
}
