using UnityEngine;

// A button telling a tap from a long press: a tap sends functionNameClick to targetClick, a press held for mHoldTime sends functionNamePressHold to targetPressHold
public class UIButtonMessage_PressHoldOrClick : MonoBehaviour
{
	public string functionNameClick;
	public string functionNamePressHold;
	public bool isClickEnable = true;
	public float mHoldTime = 0.5f;
	// empty: this object
	[HideInInspector]
	public GameObject targetClick;
	[HideInInspector]
	public GameObject targetPressHold;

	bool mPressing;
	bool mHeld;
	float mPressTime;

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
			send(targetPressHold, functionNamePressHold);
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
			send(targetClick, functionNameClick);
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
