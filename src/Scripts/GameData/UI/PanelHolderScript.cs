using UnityEngine;

// The panel holder of the main screen: the panel system plus the quest lists and the checks that the screens ask of it
public class PanelHolderScript : PanelHolderModule
{
	public QuestPanelMakerScript[] mQuestPanelMakerScript = new QuestPanelMakerScript[0];

	float mPanelHeight;
	PanelAddStatScript mList;

	void Awake()
	{
		if (mQuestPanelMakerScript == null || mQuestPanelMakerScript.Length == 0)
		{
			int count = (int)QuestDataList.Category.CategoryMax;
			mQuestPanelMakerScript = new QuestPanelMakerScript[count];
			for (int i = 0; i < count; i++)
			{
				GameObject go = new GameObject("QuestHolder" + i);
				go.transform.parent = transform;
				go.SetActive(false);
				mQuestPanelMakerScript[i] = go.AddComponent<QuestPanelMakerScript>();
			}
		}
		for (int i = 0; i < mQuestPanelMakerScript.Length; i++)
		{
			if (mQuestPanelMakerScript[i] != null && mQuestPanelMakerScript[i].GetComponent<PanelStateScript>() == null)
			{
				PanelState._Stat[] tabs = { PanelState._Stat._Quest, PanelState._Stat._QuestEvent, PanelState._Stat._QuestSideStory };
				mQuestPanelMakerScript[i].gameObject.AddComponent<PanelStateScript>().mStat = i < tabs.Length ? tabs[i] : PanelState._Stat.NONE;
			}
		}
	}

	// a quest category's tab shows its chapter list, built from the quest lists
	public override bool jumpPanel(PanelState._Stat stat)
	{
		for (int i = 0; i < mQuestPanelMakerScript.Length; i++)
		{
			PanelStateScript state = mQuestPanelMakerScript[i] != null ? mQuestPanelMakerScript[i].GetComponent<PanelStateScript>() : null;
			if (state != null && state.mStat == stat)
			{
				GameContext.instance.mQuestCategory = (QuestDataList.Category)i;
				updateQuestSelectPanelStatus();
				mStat = stat;
				makePanel(mQuestPanelMakerScript[i].transform, null);
				return true;
			}
		}
		return base.jumpPanel(stat);
	}

	// a node of the quest lists shown: each child it makes a panel of becomes a button of the main screen's list
	protected override void onShow(GameObject obj)
	{
		onLeave();
		if (obj == null || obj.GetComponentInChildren<PanelMakerScript>(true) == null)
		{
			return;
		}
		GameObject tab = Resources.Load("Panel/PanelTabPrefab") as GameObject;
		tab = tab != null ? Instantiate(tab) as GameObject : new GameObject("PanelTab", typeof(PanelAddStatScript));
		tab.transform.parent = transform;
		mList = tab.GetComponent<PanelAddStatScript>();
		int index = 0;
		foreach (Transform child in obj.transform)
		{
			if (index == 0)
			{
				mList.initPanels(child);
			}
			if (mList.addPanels(child, index, null))
			{
				index++;
			}
		}
	}

	protected override void onLeave()
	{
		if (mList == null)
		{
			return;
		}
		foreach (GameObject made in mList.mMakeObj)
		{
			if (made != null)
			{
				Destroy(made);
			}
		}
		Destroy(mList.gameObject);
		mList = null;
	}

	// the height of the scrolled contents of the current panel
	public void resizePanel(float height)
	{
		mPanelHeight = height;
	}

	public bool enableGuideHelp(PanelState._Stat stat)
	{
		switch (stat)
		{
			case PanelState._Stat.NONE:
			case PanelState._Stat._GuideHelp:
			case PanelState._Stat._Error:
			case PanelState._Stat._null:
				return false;
		}
		return true;
	}

	// after a draw: when the card box holds more cards than allowed, the over-box panel is shown and the gacha waits
	public bool gachaEndGangOverCheck()
	{
		GameContext context = GameContext.instance;
		if (context == null || context.mPlayerData == null || context.mCardData == null)
		{
			return false;
		}
		if (context.mCardData.Length <= context.mPlayerData.MaxGangBox)
		{
			return false;
		}
		GameObject prefab = Resources.Load("Panel/OverGangboxPanel") as GameObject;
		if (prefab != null)
		{
			GameObject obj = Instantiate(prefab) as GameObject;
			obj.name = "OverGangboxPanel";
			obj.transform.parent = transform;
			makePanel(obj.transform, null);
		}
		return true;
	}

	// the coin shop opened on its own (not from a tab) is the current screen
	public void coinShopRevSet()
	{
		mStat = PanelState._Stat._CoinShop;
		mCurrentStat = PanelState._Stat._CoinShop;
	}

	// builds the quest lists the first time, then refreshes their open and new marks
	public void updateQuestSelectPanelStatus()
	{
		for (int i = 0; i < mQuestPanelMakerScript.Length; i++)
		{
			QuestPanelMakerScript maker = mQuestPanelMakerScript[i];
			if (maker == null)
			{
				continue;
			}
			QuestDataList.Category cat = (QuestDataList.Category)i;
			if (maker.IsCreated == false)
			{
				maker.setQuestObject(cat);
				continue;
			}
			System.Collections.Generic.List<Transform> stages = new System.Collections.Generic.List<Transform>();
			System.Collections.Generic.List<Transform> areas = new System.Collections.Generic.List<Transform>();
			foreach (Transform stage in maker.transform)
			{
				stages.Add(stage);
				foreach (Transform area in stage)
				{
					areas.Add(area);
				}
			}
			maker.resetQuestObject(cat, stages.ToArray(), areas.ToArray());
		}
	}
}
