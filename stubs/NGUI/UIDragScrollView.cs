// Stand-in for NGUI: UIDragScrollView (ties a draggable object to its scroll view)
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	UIScrollView mScroll;

	public UIScrollView scrollView
	{
		get { return mScroll; }
		set { mScroll = value; }
	}

	void OnEnable()
	{
		if (mScroll == null) mScroll = NGUITools.FindInParents<UIScrollView>(gameObject);
	}
}
