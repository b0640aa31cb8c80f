/*
 * Drives two groups of legacy Animation components, left arm and right arm. Index 0 of mCount and
 * mId belongs to the left group and index 1 to the right. A setter plays the chosen clip on every
 * item of its group and restarts that side's 15-frame countdown. Update returns state 1 to state 0
 * once the countdown passes below zero.
 */
using UnityEngine;

public class AnimationManagerScript : MonoBehaviour
{
	public AnimationListItem[] mLeftArm;
	public AnimationListItem[] mRightArm;
	public int[] mCount;
	public int[] mId;
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		mCount[0]--;
		switch (mId[0])
		{
			case 0:
				//下方六画面は何もなし
				break;
			case 1:
				// After a setter stores 15, the countdown reaches -1 on the sixteenth Update,
				// which then restores state 0.
				if (0 > mCount[0])
				{
					setLeftAnimation(0);
				}
				
				break;
		}

		mCount[1]--;
		switch (mId[1])
		{
			case 0:
				//下方六画面は何もなし
				break;
			case 1:
				if (0 > mCount[1])
				{
					setRightAnimation(0);
				}
				break;
		}
	}

	public void setLeftAnimation(int id)
	{
		int num = mLeftArm.Length;
		for (int i = 0; num > i; i++)
		{
			mLeftArm[i].obj.animation.Stop();
			mLeftArm[i].obj.animation.Play(mLeftArm[i].anim[id]);
		}

		mId[0] = id;
		mCount[0] = 15;
	}

	public void setRightAnimation(int id)
	{
		int num = mRightArm.Length;
		for (int i = 0; num > i; i++)
		{
			mRightArm[i].obj.animation.Stop();
			mRightArm[i].obj.animation.Play(mRightArm[i].anim[id]);
		}

		mId[1] = id;
		mCount[1] = 15;
	}
}
