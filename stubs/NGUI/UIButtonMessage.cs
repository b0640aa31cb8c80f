// Stand-in for NGUI: UIButtonMessage (sends a function name to a target when the button is clicked, pressed, ...)
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;

	GameObject mTarget;

	// Receives the message; the button itself when none is set
	public GameObject target
	{
		get { return mTarget; }
		set { mTarget = value; }
	}

	void OnHover(bool isOver)
	{
		if (enabled)
		{
			if ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)) Send();
		}
	}

	void OnPress(bool isPressed)
	{
		if (enabled)
		{
			if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)) Send();
		}
	}

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Send();
	}

	void OnDoubleClick()
	{
		if (enabled && trigger == Trigger.OnDoubleClick) Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		if (mTarget == null) mTarget = gameObject;

		if (includeChildren)
		{
			Transform[] transforms = mTarget.GetComponentsInChildren<Transform>();
			for (int i = 0, imax = transforms.Length; i < imax; ++i)
			{
				transforms[i].gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			mTarget.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
