/*
 * Pops a gauge number into view by growing its scale from 0.25 to 1: mSpeed per second up to 0.75,
 * then mOverSpeed, clamped at 1. With mSpeed 1 the first stage takes 0.5 s, and setNum restarts
 * the pop.
 */
using System;
using UnityEngine;

[Serializable]
public class NumScaleList
{
	public string[] txt;
}

public class IkariGaugeNumScript : MonoBehaviour
{
	public string[] txt;

	private float mScale = 0.25f;

	public float mSpeed = 1f;

	public float mOverSpeed = 1f;

	private void Start()
	{
	}

	private void Update()
	{
		if (0.75f > mScale)
		{
			mScale += Time.deltaTime * mSpeed;
		}
		else
		{
			mScale += Time.deltaTime * mOverSpeed;
		}
		if (mScale > 1f)
		{
			mScale = 1f;
		}
		Vector3 localScale = new Vector3(mScale, mScale, 1f);
		base.transform.localScale = localScale;
	}

	public void setNum(int n)
	{
		mScale = 0.25f;
	}
}
