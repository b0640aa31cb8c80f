/*
 * Builds a scrolling list of entries received from the quest helper request. On start, SendPacket
 * asks the server for the list. When the response has filled mQuestHelperList, one panel per entry
 * is created and stacked downward, the data is sorted with the saved sort settings and given to
 * the panels in reverse order, and the scroll view is reset. Refresh repeats the request, replaces
 * the panels and then loads each panel's character one at a time. Sort opens a sort dialog whose
 * choices are saved in PlayerPrefs and applied again. The isAccessEnd and isSortEnd flags are set
 * by callbacks and polled by the mode handlers run from Update.
 */
using UnityEngine;
using System.Collections;
using Fusion;
using System;
using System.Collections.Generic;
public class PanelFriendSelectScript : MonoBehaviour {

	private enum MODE
	{
		MODE_WAIT,
		MODE_NETWORK_ACCESS,
		MODE_ReNETWORK_ACCESS,
		MODE_LOADCHECK,
		MODE_LOAD,
		MODE_SORT
	}

    /// <summary>
    /// Loaded once in init through AssetBundleManager.DirectResourcesLoad and cloned for every list
    /// entry.
    /// </summary>
    private string mPrefabName = "Panel/SelectFriendPanelPrefab";
	private GameObject mPanelPrefab;
    /// <summary>
    /// After sorting, panel i shows data entry Count-1-i; see setCharaParam and SelectPlayerData.
    /// </summary>
    public List<PanelButtonFriendSelectScript > mScrpt = new List<PanelButtonFriendSelectScript >();
	/// <summary>
	/// Set once the refresh-time load loop has visited every panel.
	/// </summary>
	private bool mLoadEnd = false;
	/// <summary>
	/// Index of the panel being loaded in the MODE_LOADCHECK/MODE_LOAD loop.
	/// </summary>
	private int mID = 0;

	public PanelTabFriendSelectScript mPanelTabFriendSelectScript = null;
    private Util.Mode<PanelFriendSelectScript, MODE> m_mode;
    private bool isAccessEnd = false;
	private bool isSortEnd = true;

	/// <summary>
	/// sortString and matchingList are both indexed by the saved sort index. Entries at the same
	/// position belong together, and both arrays must cover every index the dialog can save.
	/// </summary>
	public string[] sortString;
	public CharaPanelController.InfoType[] matchingList;

    private QuestHelperPlayerDataList mQuestHelperList = new QuestHelperPlayerDataList();
    // Use this for initialization
    void Start () {
        init();
	}

    /// <summary>
    /// Starts in MODE_NETWORK_ACCESS, whose Init sends the first request.
    /// </summary>
    void init()
    {
        mPanelPrefab = AssetBundleManager.DirectResourcesLoad(mPrefabName) as GameObject;
        m_mode = new Util.Mode<PanelFriendSelectScript, MODE>(this);
        m_mode.Set(MODE.MODE_NETWORK_ACCESS);
    }
	// Update is called once per frame
	void Update () {
        m_mode.Proc();
	}

    public void MODE_WAIT_Init()
    {
    }
    public void MODE_WAIT_Proc()
    {
    }
    public void MODE_WAIT_Term()
    {
    }
    public void MODE_NETWORK_ACCESS_Init()
    {
        isAccessEnd = false;
        SendPacket();
    }
    public void MODE_NETWORK_ACCESS_Proc()
    {
        // Waits for the response callback in SendPacket. The first load builds panels without the
        // one-by-one loading loop used on refresh.
        if (isAccessEnd)
        {
            makePanel();
            sortParam();
            resetScroll();
            m_mode.Set(MODE.MODE_WAIT);
        }
    }
    public void MODE_NETWORK_ACCESS_Term()
    {
    }
    public void MODE_ReNETWORK_ACCESS_Init()
    {
        isAccessEnd = false;
        SendPacket();
    }
    public void MODE_ReNETWORK_ACCESS_Proc()
    {
        if (isAccessEnd)
        {
            // Old panel objects are destroyed before makePanel because makePanel only clears the
            // list. mID and mLoadEnd are then reset for the load loop.
            deletePanel();
            makePanel();
            sortParam();
            resetScroll();
            mID = 0;
            mLoadEnd = false;
            m_mode.Set(MODE.MODE_LOADCHECK);
        }
    }
    public void MODE_ReNETWORK_ACCESS_Term()
    {
    }
    
    public void MODE_LOADCHECK_Init()
    {
    }
    public void MODE_LOADCHECK_Proc()
    {
        // With 3 panels, MODE_LOAD runs for mID 0, 1 and 2; at mID 3 the check fails, mLoadEnd is
        // set and the mode returns to wait. With no panels the loop ends at once.
        if (mID < mScrpt.Count)
		{
			m_mode.Set(MODE.MODE_LOAD);
		}
		else
		{
            mLoadEnd = true;
            m_mode.Set(MODE.MODE_WAIT);
		}
    }
    public void MODE_LOADCHECK_Term()
    {
    }

    public void MODE_LOAD_Init()
	{
		mScrpt[mID].loadCaracter();
	}
	public void MODE_LOAD_Proc()
	{
		// Waits until the panel reports its character loaded, then moves on to the next index.
		if( mScrpt[mID].isLoadEnd)
		{
			mID++;
			m_mode.Set (MODE.MODE_LOADCHECK);
		}
	}
    public void MODE_LOAD_Term()
    {
    }

	public void MODE_SORT_Init()
	{
		// isSortEnd stays false until one of the dialog callbacks sets it; only then does Proc
		// sort again with the newly saved settings.
		isSortEnd = false;
		makeSortPanel ();
	}
	public void MODE_SORT_Proc()
	{
		if( isSortEnd)
		{
			sortParam();
            resetScroll();
            m_mode.Set(MODE.MODE_WAIT);
		}
	}
	public void MODE_SORT_Term()
	{
	}

	/// <summary>
	/// Turns a sort button index into the InfoType value the comparer uses.
	/// </summary>
	private int getSortMatchingID(int id)
	{
		return (int)matchingList[id];
	}

	public string getSortString(int index)
	{
		return sortString[index];
	}


	private void makeSortPanel()
	{
		// Opens the dialog only if it exists and is not already open. It preselects the saved tab
		// and sort index (each 0 when unsaved), offers two tab choices, and takes the sort buttons
		// from sortString.
		CommonSortDialog cd = CommonSortDialog.GetInstance();

		if (cd != null)
		{
			if (cd.IsOpen == false)
			{
				int tab = 0;
				const string TabSaveKey = "HelperSelectTabIndex";
				if (PlayerPrefs.HasKey(TabSaveKey))
				{
					tab = PlayerPrefs.GetInt(TabSaveKey);
				}

				int sortIndex = 0;
				const string IndexSaveKey = "HelperSelectSortIndex";
				if (PlayerPrefs.HasKey(IndexSaveKey))
				{
					sortIndex = PlayerPrefs.GetInt(IndexSaveKey);
				}

				cd.SetTitle("助っ人ソート");

				cd.SetTabString(tab, new string[]{"高い順", "低い順"}, DeckSupportAutoSortTabCallBack);
				cd.SetSortButtonString(sortIndex, sortString, DeckSupportAutoSortCallBack);
				cd.SetCloseFunction(CloseSortCallBack);

				cd.Open();
			}
		}
	}

	public bool DeckSupportAutoSortTabCallBack(CommonSortDialog dialog,int index,int prev)
	{
		// Saves the tab choice under the key sortParam reads, so the next sort uses it.
		isSortEnd = true;
		const string SaveKey = "HelperSelectTabIndex";
		PlayerPrefs.SetInt(SaveKey, index);

		return true;
	}

	public bool DeckSupportAutoSortCallBack(CommonSortDialog dialog,int index,int prev)
	{
		const string SaveKey = "HelperSelectSortIndex";
		PlayerPrefs.SetInt(SaveKey, index);
		// Also updates the tab script's sort label before marking the sort as finished.
		mPanelTabFriendSelectScript.setSortText(index);
		isSortEnd = true;

		return true;
	}
	public void CloseSortCallBack(CommonSortDialog dialog)
	{
		// Closing without a choice still ends MODE_SORT, and sortParam then applies the saved
		// settings again.
		isSortEnd = true;
	}

	private void sortParam()
	{
		// Reads the saved tab and sort index (each 0 when unsaved) and sorts the data list with
		// HelperSelectAutoSupportCompare. It then pushes the new order into the panels.
		int tab = 0;
		const string TabSaveKey = "HelperSelectTabIndex";
		if (PlayerPrefs.HasKey(TabSaveKey))
		{
			tab = PlayerPrefs.GetInt(TabSaveKey);
		}
		int sortIndex = 0;
		const string IndexSaveKey = "HelperSelectSortIndex";
		if (PlayerPrefs.HasKey(IndexSaveKey))
		{
			sortIndex = PlayerPrefs.GetInt(IndexSaveKey);
		}
		HelperSelectAutoSupportCompare comp = new HelperSelectAutoSupportCompare();
		comp.sortIndex = getSortMatchingID(sortIndex);
		comp.tabIndex = tab;
		mQuestHelperList.mQuestHelperPlayerDatas.Sort(comp);
		setCharaParam(sortIndex);

	}

	private void setCharaParam(int sortIndex)
	{
		// Fills panels from the end of the sorted list: with 4 entries, panel 0 gets entry 3 and
		// panel 3 gets entry 0. Each panel is then told which InfoType to show and starts loading
		// its character.
		int max = mScrpt.Count;
		for (int i = 0; i < max; i++)
		{
			int lastId = (max-1) - i;
			mScrpt[i].mQuestHelperPlayerData = mQuestHelperList.mQuestHelperPlayerDatas[lastId];
			mScrpt[i].setCharaParam(matchingList[sortIndex]);
			mScrpt[i].loadCaracter();
		}
	}

    private void makePanel()
    {
		// Stacks panels from y 0 downward by each collider's height (per is 1.0). Three panels of
		// height 120 sit at 0, -120 and -240, and the holder is resized to 360. Click and
		// press-hold messages go to the panel itself. Old objects must already be destroyed, as
		// MODE_ReNETWORK_ACCESS does.
		mScrpt.Clear();
		Vector3 pos = Vector3.zero;
		int max = mQuestHelperList.mQuestHelperPlayerDatas.Count;
		const float per = 100.0f / 100.0f;
		for(int i = 0; i < max; i++)
		{
			GameObject g = GameObject.Instantiate(mPanelPrefab) as GameObject;
			g.transform.parent = this.transform;
			g.transform.localPosition = pos;
			UIButtonMessage_PressHoldOrClick ui = g.GetComponent<UIButtonMessage_PressHoldOrClick>();
			ui.targetClick = g;
			ui.targetPressHold = g;
			ui.functionNameClick = "OnClickDecide";
			ui.functionNamePressHold = "OnHoldPanel";
			PanelButtonFriendSelectScript panel = g.GetComponent<PanelButtonFriendSelectScript>();
			panel.mIndex = i;
			mScrpt.Add(panel);
			BoxCollider box = g.collider as BoxCollider;
			pos.y -= box.size.y * per;
		}
		float height = -pos.y;
		PanelHolderScript ui2 = GameContext.instance.getMainScreenScript().mPanelHolderScript;
		ui2.resizePanel(height);

    }

	private void deletePanel()
	{
		int max = mScrpt.Count;
		for(int i = 0; i < max; i++)
		{
			GameObject.Destroy(mScrpt[i].gameObject);
		}
		mScrpt.Clear();
	}

	public void OnClickSort()
	{
		m_mode.Set(MODE.MODE_SORT);
	}

	public void OnClickRefresh()
	{
		m_mode.Set(MODE.MODE_ReNETWORK_ACCESS);
	}
    void SendPacket()
    {
		 // Serializes the request with the session and player state, adds the master version,
		 // encodes it and appends it to the request path. On failure, a dialog offers a retry that
		 // resends the same module, or a game reboot. On success, the decrypted JSON fills
		 // mQuestHelperList, updates the drop item data, and sets isAccessEnd for the waiting
		 // mode.
		 QuestHelperRequest questHelpres = new QuestHelperRequest( GameContext.instance.mSession );
		 questHelpres.SetQuestData( GameContext.instance.mPlayerStat );
		 Hashtable hash = new Hashtable();
		 JsonConverter.ToJsonFiled(questHelpres, ref hash);
		 
		 hash = SessionData.SetMasterVersion(hash);
		 string playerInfo = NetworkSecurity.JsonEncode(hash, Ralnezo.Security.Mode.X_OR);

	      ServerModule m = new ServerModule( "quest/questHelper/" + playerInfo);
	      m.SetCallBackOnLoadEnd(delegate (IServerModule module)
	                	{
	                	     ServerModule request = module as ServerModule;

	                	     if (request != null)
	                	     {
	                	          if (request.Request.exception != null || !ServerModule.isSuccess(request))
	                	          {
	                	               CommonDialog.GetInstance().SetButton0_CallBack(() =>
	                	                    {
	                	                         CommonDialog.GetInstance().SetNextCallBack(() =>
	                	                              {
	                	                                   MonoBehaviourSingleton<ServerManager>.GetInstance().Request(m);
	                	                              });
	                	                         return -1;
	                	                    });
	                	               CommonDialog.GetInstance().SetButton1_CallBack(() =>
	                	                    {
	                	                         CommonDialog.GetInstance().SetNextCallBack(() =>
	                	                              {
	                	                                   GameContext.instance.sceneControllerScript.rebootGame();
	                	                              });
	                	                         return -1;
	                	                    });
	                	               CommonDialog.GetInstance().Show(1);
	                	               if (request.Request.exception != null)
	                	               {
	                	                    AppDebug.LogError("Quest:" + request.Request.exception);
	                	               }
				 
	                	          }
	                	          else
	                	          {
	                	               string bodyString = request.Request.response.Text;
	                	               AppDebug.Log(bodyString);
	                               
				                	  string jsonStr = Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, bodyString, null );
	                	               AppDebug.Log(jsonStr);

				                	  var list = Dorbetor.NewJSON.JsonDecode(jsonStr) as System.Collections.Hashtable;
				                	  QuestHelperPlayerDataList.ConvertFromJson(ref mQuestHelperList, list);
									  GameContext.instance.UpdateQuestDropItemData(list);
	                	               isAccessEnd = true;

	                	          }
	                	     }

	                	     return true;
	                	});

	      MonoBehaviourSingleton<ServerManager>.GetInstance().Request(m);
    }

	public void SelectPlayerData(int index)
	{
		// Maps a panel index back to its data entry with the same reversal as setCharaParam: with
		// 4 entries, index 0 selects entry 3. Does nothing when the list is null or empty.
		if (mQuestHelperList != null && mQuestHelperList.mQuestHelperPlayerDatas != null && mQuestHelperList.mQuestHelperPlayerDatas.Count > 0)
		{
			int helperID = mQuestHelperList.mQuestHelperPlayerDatas.Count - (index + 1);
			GameContext.instance.setQuestHelperPlayerId(mQuestHelperList.mQuestHelperPlayerDatas[helperID]);
		}
	}

	private void resetScroll()
	{
		// Resets the position of the main screen's UIScrollView after every rebuild or new sort.
		UIScrollView ui = GameContext.instance.getMainScreenScript().mUIScrollView.GetComponent<UIScrollView>();
        ui.ResetPosition();
    }

}
