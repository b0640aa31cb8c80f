/*
 * Rebuilds its tab and sort buttons on each Open from the names and selected indexes set
 * beforehand, so SetTabString, SetSortButtonString and SetCloseFunction go before Open. Each
 * button reports to the dialog that is its parent, and the dialog moves the index, calls that
 * group's callback and rebuilds while still open. Close removes the buttons, drops all three
 * callbacks and then calls the close callback, but keeps the names and indexes for the next Open.
 */
using System.Collections.Generic;
using UnityEngine;

// The sort dialog of the card lists: tabs (order) and sort buttons (key); Tab<i>, Sort<i> and CloseButton are its buttons
public class CommonSortDialog : MonoBehaviourSingleton<CommonSortDialog>
{
	public delegate bool SelectFunction(CommonSortDialog dialog, int index, int prevIndex);
	public delegate void CloseFunction(CommonSortDialog dialog);

	public class Button : MonoBehaviour
	{
		public bool mIsTab;
		public int mIndex;

		public void OnClick()
		{
			// A button finds its dialog only through its direct parent; PostAwake and addButtons
			// parent every button to the dialog itself.
			CommonSortDialog dialog = transform.parent != null ? transform.parent.GetComponent<CommonSortDialog>() : null;
			if (dialog != null)
			{
				dialog.press(this);
			}
		}
	}

	UILabel mTitle;
	GameObject mCloseButton;
	List<GameObject> mButtons = new List<GameObject>();
	string[] mTabNames = new string[0];
	string[] mSortNames = new string[0];
	int mTabIndex;
	int mSortIndex;
	SelectFunction mTabFunc;
	SelectFunction mSortFunc;
	CloseFunction mCloseFunc;
	bool mIsOpen;

	public bool IsOpen
	{
		get { return mIsOpen; }
	}

	public static bool IsShowDialog()
	{
		return IsInstance() && GetInstance().mIsOpen;
	}

	public static bool IsExecDialog()
	{
		return IsShowDialog();
	}

	protected override void PostAwake()
	{
		GameObject title = new GameObject("Title");
		title.transform.parent = transform;
		mTitle = title.AddComponent<UILabel>();
		title.SetActive(false);
		mCloseButton = new GameObject("CloseButton");
		mCloseButton.transform.parent = transform;
		// Index -1 marks the close button: press closes on any negative index before it reads
		// mIsTab.
		mCloseButton.AddComponent<Button>().mIndex = -1;
		mCloseButton.SetActive(false);
	}

	public void SetTitle(string title)
	{
		mTitle.text = title;
	}

	public void SetTabString(int index, string[] names, SelectFunction func)
	{
		mTabIndex = index;
		// Null names become an empty array, so Open makes no buttons for that group.
		mTabNames = names != null ? names : new string[0];
		mTabFunc = func;
	}

	public void SetSortButtonString(int index, string[] names, SelectFunction func)
	{
		mSortIndex = index;
		mSortNames = names != null ? names : new string[0];
		mSortFunc = func;
	}

	public void SetCloseFunction(CloseFunction func)
	{
		mCloseFunc = func;
	}

	public void Open()
	{
		clearButtons();
		addButtons(mTabNames, true, mTabIndex);
		addButtons(mSortNames, false, mSortIndex);
		mTitle.gameObject.SetActive(true);
		mCloseButton.SetActive(true);
		mIsOpen = true;
	}

	void addButtons(string[] names, bool tab, int selected)
	{
		for (int i = 0; i < names.Length; i++)
		{
			GameObject go = new GameObject((tab ? "Tab" : "Sort") + i);
			go.transform.parent = transform;
			Button button = go.AddComponent<Button>();
			button.mIsTab = tab;
			button.mIndex = i;
			UILabel label = go.AddComponent<UILabel>();
			// The selected button's label is bracketed: names {"A","B"} with selected 1 give "A"
			// and "[B]"; a selected index outside the array brackets none.
			label.text = i == selected ? "[" + names[i] + "]" : names[i];
			mButtons.Add(go);
		}
	}

	void press(Button button)
	{
		if (mIsOpen == false)
		{
			return;
		}
		if (button.mIndex < 0)
		{
			Close();
			return;
		}
		if (button.mIsTab)
		{
			// The callback gets the new and the old index: going from tab 0 to tab 2 calls it with
			// (2, 0).
			int prev = mTabIndex;
			mTabIndex = button.mIndex;
			if (mTabFunc != null)
			{
				mTabFunc(this, mTabIndex, prev);
			}
		}
		else
		{
			int prev = mSortIndex;
			mSortIndex = button.mIndex;
			if (mSortFunc != null)
			{
				mSortFunc(this, mSortIndex, prev);
			}
		}
		// A callback may have called Close; rebuilding only while open moves the brackets to the
		// new choice.
		if (mIsOpen)
		{
			Open();
		}
	}

	public void Close()
	{
		if (mIsOpen == false)
		{
			return;
		}
		mIsOpen = false;
		clearButtons();
		mTitle.gameObject.SetActive(false);
		mCloseButton.SetActive(false);
		// The callback is taken and cleared first, so it runs once, and one set from inside it is
		// kept.
		CloseFunction func = mCloseFunc;
		mCloseFunc = null;
		mTabFunc = null;
		mSortFunc = null;
		if (func != null)
		{
			func(this);
		}
	}

	void clearButtons()
	{
		foreach (GameObject go in mButtons)
		{
			Destroy(go);
		}
		mButtons.Clear();
	}
}
