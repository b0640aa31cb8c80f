using System.Collections.Generic;
using UnityEngine;

// Shows one panel of the main screen at a time under this holder: the prefab "Panel/<stat>" for a screen state, or a part of the holder's own tree, with a history to go back
public class PanelHolderModule : MonoBehaviour
{
	public PanelState._Stat mStat = PanelState._Stat.NONE;
	public PanelState._Stat mCurrentStat = PanelState._Stat.NONE;
	[HideInInspector] public GameObject mCurrentTab;

	protected class Entry
	{
		public PanelState._Stat mStat;
		public GameObject mObject;
		public bool mOwned;
		public List<GameObject> mShown = new List<GameObject>();
	}

	protected Entry mCurrent;
	protected List<Entry> mHistory = new List<Entry>();

	public virtual bool jumpPanel(PanelState._Stat stat)
	{
		GameObject prefab = loadPanel(stat);
		if (prefab == null)
		{
			Debug.LogWarning("PanelHolder: no panel prefab Panel/" + stat);
			return false;
		}
		mStat = stat;
		leaveCurrent(true);
		show(makeEntry(stat, prefab));
		return true;
	}

	public void makeTab(PanelButtonState state)
	{
		cleanPanel();
		if (state == null)
		{
			return;
		}
		jumpPanel(state.mStat);
		mCurrentTab = mCurrent != null ? mCurrent.mObject : null;
	}

	public void makeDefaultTab()
	{
		PanelButtonState state = new PanelButtonState();
		state.mStat = PanelState._Stat._MyPage;
		makeTab(state);
	}

	// shows a part of the holder's tree (or of a panel), hiding the one before; leaving a part of the tree while a panel made from its prefab shows leaves that panel
	public void makePanel(Transform trans, Transform oldTrans)
	{
		if (trans == null)
		{
			return;
		}
		if (oldTrans != null && mCurrent != null && mCurrent.mOwned && mCurrent.mObject != oldTrans.gameObject && !oldTrans.IsChildOf(mCurrent.mObject.transform))
		{
			leaveCurrent(true);
			oldTrans.gameObject.SetActive(false);
		}
		else if (oldTrans != null && (mCurrent == null || mCurrent.mObject != oldTrans.gameObject))
		{
			mHistory.Add(partEntry(oldTrans));
			oldTrans.gameObject.SetActive(false);
		}
		else
		{
			leaveCurrent(true);
		}
		show(partEntry(trans));
	}

	public void jumpPanelFromTo(Transform from, Transform to)
	{
		if (to == null)
		{
			return;
		}
		makePanel(to, from);
	}

	public void returnPanel(Transform trans)
	{
		pressRevButton();
	}

	public void pressRevButton()
	{
		if (mHistory.Count == 0)
		{
			return;
		}
		Entry back = mHistory[mHistory.Count - 1];
		mHistory.RemoveAt(mHistory.Count - 1);
		leaveCurrent(false);
		if (back.mOwned)
		{
			GameObject prefab = loadPanel(back.mStat);
			if (prefab == null)
			{
				return;
			}
			back = makeEntry(back.mStat, prefab);
		}
		mStat = back.mStat;
		show(back);
	}

	public void cleanPanel()
	{
		leaveCurrent(false);
		mHistory.Clear();
		mCurrentTab = null;
		mStat = PanelState._Stat.NONE;
		mCurrentStat = PanelState._Stat.NONE;
	}

	public PanelState._Stat getCurrentState()
	{
		return mCurrentStat;
	}

	public GameObject getCurrentTab()
	{
		return mCurrentTab;
	}

	protected GameObject loadPanel(PanelState._Stat stat)
	{
		return Resources.Load("Panel/" + stat.ToString()) as GameObject;
	}

	// the panel wakes as the current tab, under the holder (its scripts look for the tab's parts in Awake)
	Entry makeEntry(PanelState._Stat stat, GameObject prefab)
	{
		bool active = prefab.activeSelf;
		prefab.SetActive(false);
		GameObject obj = Instantiate(prefab) as GameObject;
		prefab.SetActive(active);
		obj.name = stat.ToString();
		obj.transform.parent = transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		mCurrentTab = obj;
		obj.SetActive(active);
		Entry e = new Entry();
		e.mStat = stat;
		e.mObject = obj;
		e.mOwned = true;
		return e;
	}

	Entry partEntry(Transform trans)
	{
		Entry e = new Entry();
		e.mObject = trans.gameObject;
		e.mStat = mCurrentStat;
		PanelStateScript state = trans.GetComponent<PanelStateScript>();
		PanelMakerScript maker = trans.GetComponent<PanelMakerScript>();
		if (state != null)
		{
			e.mStat = state.mStat;
		}
		else if (maker != null && maker.mPanelMakeList != null)
		{
			e.mStat = maker.mPanelMakeList.mStat;
		}
		return e;
	}

	// hides (or, for a panel made from a prefab, destroys) the current panel, keeping it in the history when asked
	void leaveCurrent(bool remember)
	{
		onLeave();
		if (mCurrent == null)
		{
			return;
		}
		if (remember)
		{
			Entry kept = new Entry();
			kept.mStat = mCurrent.mStat;
			kept.mOwned = mCurrent.mOwned;
			kept.mObject = mCurrent.mOwned ? null : mCurrent.mObject;
			mHistory.Add(kept);
		}
		if (mCurrent.mObject != null)
		{
			if (mCurrent.mOwned)
			{
				Destroy(mCurrent.mObject);
			}
			else
			{
				mCurrent.mObject.SetActive(false);
			}
		}
		// the parents that showing the part switched on go off with it
		foreach (GameObject shown in mCurrent.mShown)
		{
			if (shown != null)
			{
				shown.SetActive(false);
			}
		}
		mCurrent = null;
	}

	void show(Entry e)
	{
		// a part shown over the one before without leaving it takes that one along when it leaves
		if (mCurrent != null && !mCurrent.mOwned)
		{
			e.mShown.Add(mCurrent.mObject);
			e.mShown.AddRange(mCurrent.mShown);
		}
		mCurrent = e;
		if (e.mObject != null)
		{
			for (Transform t = e.mObject.transform; t != null && t != transform; t = t.parent)
			{
				if (!t.gameObject.activeSelf)
				{
					e.mShown.Add(t.gameObject);
				}
				t.gameObject.SetActive(true);
			}
		}
		if (e.mStat != PanelState._Stat.NONE)
		{
			mStat = e.mStat;
		}
		mCurrentStat = mStat;
		onShow(e.mObject);
	}

	protected virtual void onShow(GameObject obj) {}

	protected virtual void onLeave() {}
}
