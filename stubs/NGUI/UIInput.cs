// Stand-in for NGUI: UIInput (a text field: its value, shown on its label, and its submission)
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public int characterLimit = 0;
	public string functionName = "OnSubmit";

	string mValue = "";
	string mDefaultText = "";
	UILabel mLabel;
	GameObject mEventReceiver;

	// The label showing the text; the first one below the input when none is set
	public UILabel label
	{
		get
		{
			if (mLabel == null) mLabel = GetComponentInChildren<UILabel>();
			return mLabel;
		}
		set { mLabel = value; }
	}

	// Receives functionName on submit; without one, the message goes to the input and each object above it
	public GameObject eventReceiver
	{
		get { return mEventReceiver; }
		set { mEventReceiver = value; }
	}

	public string value
	{
		get { return mValue; }
		set
		{
			// As NGUI validates it: no longer than characterLimit
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (mValue != v)
			{
				mValue = v;
				UpdateLabel();
			}
		}
	}

	public string defaultText
	{
		get { return mDefaultText; }
		set
		{
			mDefaultText = value ?? "";
			UpdateLabel();
		}
	}

	void Start()
	{
		UpdateLabel();
	}

	public void Submit()
	{
		current = this;
		if (mEventReceiver != null)
		{
			mEventReceiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			gameObject.SendMessageUpwards(functionName, mValue, SendMessageOptions.DontRequireReceiver);
		}
		current = null;
	}

	void UpdateLabel()
	{
		UILabel lbl = label;
		if (lbl == null) return;
		lbl.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
	}
}
