using UnityEngine;

// A button telling a tap from a long press: a tap sends functionNameClick to targetClick, a press held for mHoldTime sends functionNamePressHold to targetPressHold
public class UIButtonMessage_PressHoldOrClick : MonoBehaviour
{
	public string functionNameClick;
	public string functionNamePressHold;
	public bool isClickEnable = true;
	public float mHoldTime = 0.5f;

	GameObject mTargetClick;
	GameObject mTargetPressHold;
	bool mPressing;
	bool mHeld;
	float mPressTime;

	public GameObject targetClick
	{
		get { return mTargetClick; }
		set { mTargetClick = value; }
	}

	public GameObject targetPressHold
	{
		get { return mTargetPressHold; }
		set { mTargetPressHold = value; }
	}

	public void OnPress(bool pressed)
	{
		mPressing = pressed;
		if (pressed)
		{
			mHeld = false;
			mPressTime = 0f;
		}
	}

	void Update()
	{
		if (mPressing == false || mHeld)
		{
			return;
		}
		mPressTime += Time.deltaTime;
		if (mPressTime >= mHoldTime)
		{
			mHeld = true;
			send(mTargetPressHold, functionNamePressHold);
		}
	}

	public void OnClick()
	{
		if (mHeld)
		{
			mHeld = false;
			return;
		}
		if (isClickEnable)
		{
			send(mTargetClick, functionNameClick);
		}
	}

	void send(GameObject target, string function)
	{
		if (string.IsNullOrEmpty(function))
		{
			return;
		}
		GameObject receiver = target != null ? target : gameObject;
		receiver.SendMessage(function, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
