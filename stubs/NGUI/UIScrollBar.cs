// Stand-in for NGUI: UIScrollBar (its value and the size of its bar)
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	float mValue = 0f;
	float mSize = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}

	// The older name of value
	public float scrollValue
	{
		get { return value; }
		set { this.value = value; }
	}

	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}
}
