/*
 * Destroys its GameObject once mCount seconds of scaled time have passed, or as soon as it is
 * disabled when mDisableDelete is set.
 */
using System;
using UnityEngine;

public class DeleteCountScript : MonoBehaviour
{
	public bool mDisableDelete;

	public float mCount = 1f;

	private void Start()
	{
	}

	private void OnDisable()
	{
		if (mDisableDelete)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void Update()
	{
		mCount -= Time.deltaTime;
		if (0f > mCount)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
