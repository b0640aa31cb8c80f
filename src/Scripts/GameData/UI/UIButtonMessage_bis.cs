using UnityEngine;

// The game's button message: a tap sends functionName to the target (this object when none is set) and is remembered until init()
public class UIButtonMessage_bis : MonoBehaviour
{
	public string functionName;

	GameObject mTarget;
	bool mPressed;

	public GameObject target
	{
		get { return mTarget; }
		set { mTarget = value; }
	}

	public void init()
	{
		mPressed = false;
	}

	public bool isPress()
	{
		return mPressed;
	}

	public void OnClick()
	{
		mPressed = true;
		if (string.IsNullOrEmpty(functionName))
		{
			return;
		}
		GameObject receiver = mTarget != null ? mTarget : gameObject;
		receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
