/*
 * Shows a titled list of choices built on demand and reports which one is tapped. The caller sets
 * two callbacks: an opening one that fills the title, the entries and the starting index, and a
 * select one. Show calls the opening callback and makes one child per entry. A tap on an item
 * calls Select, which records its index and runs the select callback. Close removes the items and
 * drops both callbacks, so they must be set again before the next Show.
 */
using System.Collections.Generic;
using UnityEngine;

// A list of choices (Item0, Item1, ...) to pick one from
public class PullDownDialog : MonoBehaviour
{
	public delegate void OpeningFunction(ref string title, ref string[] panelList, ref int selectedIndex);
	public delegate int SelectItemFunction(PullDownPanelController controller);

	public static PullDownDialog _instance;

	UILabel mTitle;
	List<GameObject> mItems = new List<GameObject>();
	OpeningFunction mOpening;
	SelectItemFunction mSelect;
	int mSelectedIndex;

	public static PullDownDialog GetInstance()
	{
		// AddComponent runs Awake at once, and Awake sets _instance, so the value returned here is
		// not null.
		if (_instance == null)
		{
			GameObject go = new GameObject("PullDownDialog");
			DontDestroyOnLoad(go);
			go.AddComponent<PullDownDialog>();
		}
		return _instance;
	}

	void Awake()
	{
		_instance = this;
		GameObject title = new GameObject("Title");
		title.transform.parent = transform;
		mTitle = title.AddComponent<UILabel>();
		title.SetActive(false);
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void SetOpeningCallBack(OpeningFunction func)
	{
		mOpening = func;
	}

	public void SetSelectItemFunction(SelectItemFunction func)
	{
		mSelect = func;
	}

	public void Show()
	{
		string title = string.Empty;
		string[] list = new string[0];
		int selected = 0;
		if (mOpening != null)
		{
			// Without an opening callback, the list shows an empty title and no items.
			mOpening(ref title, ref list, ref selected);
		}
		clearItems();
		mTitle.text = title;
		mTitle.gameObject.SetActive(true);
		mSelectedIndex = selected;
		for (int i = 0; list != null && i < list.Length; i++)
		{
			GameObject item = new GameObject("Item" + i);
			item.transform.parent = transform;
			item.AddComponent<PullDownPanelController>().Set(i, list[i]);
			mItems.Add(item);
		}
	}

	public void Select(PullDownPanelController controller)
	{
		mSelectedIndex = controller.GetIndex();
		if (mSelect != null)
		{
			// The int returned by the select callback is not used here.
			mSelect(controller);
		}
	}

	public void Close()
	{
		clearItems();
		mTitle.gameObject.SetActive(false);
		mOpening = null;
		mSelect = null;
	}

	void clearItems()
	{
		foreach (GameObject item in mItems)
		{
			// Destroy takes effect at the end of the frame, so the old items still exist until
			// then.
			Destroy(item);
		}
		mItems.Clear();
	}
}
