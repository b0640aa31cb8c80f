/*
 * Steps through the mObject pages on each button click and wraps to the first after the last, so
 * three pages go 0, 1, 2, 0. The position tween replays from the start on each click and once in
 * Start.
 */
using UnityEngine;

public class LicenceDispScript : MonoBehaviour
{
	public GameObject[] mObject;

	private int mId;

	public TweenPosition mTweenPosition;

	private void Start()
	{
		this.mId = 0;
		this.startAction();
	}

	private void Update()
	{
	}

	public void OnClickButton()
	{
		this.startAction();
		int num = this.mId;
		this.mId++;
		if (this.mId >= this.mObject.Length)
		{
			this.mId = 0;
		}
		this.mObject[num].SetActive(false);
		this.mObject[this.mId].SetActive(true);
	}

	private void startAction()
	{
		this.mTweenPosition.ResetToBeginning();
		this.mTweenPosition.PlayForward();
	}
}
