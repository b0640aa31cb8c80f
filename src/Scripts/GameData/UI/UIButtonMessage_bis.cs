using UnityEngine;

// The game's button message: a tap sends functionName to the target (this object when none is set) and is remembered until init(); switched off, it takes no tap
public class UIButtonMessage_bis : MonoBehaviour
{
	// empty: this object
	[HideInInspector]
	public GameObject target;
	public string functionName;

	bool mPressed;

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
		if (!enabled)
		{
			return;
		}
		mPressed = true;
		if (string.IsNullOrEmpty(functionName))
		{
			return;
		}
		GameObject receiver = target != null ? target : gameObject;
		receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
