/*
 * Shows the battle ranking screen: the player's name, rank, deck leader thumbnail and ranking
 * status at the top, and a pageable list of up to ten ranked users below. Start builds ten hidden
 * row objects once and sets mode LOADING_HTTP, whose LOADING_HTTP_Init sends a battle/rankingTop
 * request with display mode, page size and page. The response callback fills mUserListData, the
 * page, the total and the header labels, then switches to CREATE_LIST. That step lays out the
 * rows, resizes the background, bottom area, scroll panel and collider, and settles in WAITING.
 * Thumbnails load in coroutines whose asset loaders are cached by image name and released in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleRankingTopControl : MonoBehaviour
{
    const int PANEL_NUM = 10;	//1ページの表示数

	/// <summary>
	/// Values are sent as the md request field, so TOP goes out as 1 and ARROUND_ME as 2.
	/// </summary>
	public enum DispMode {
		TOP			= 1,
		ARROUND_ME	= 2
	}
	
	/// <summary>モード</summary>
	enum Mode
	{
		LOADING_HTTP,
		CREATE_LIST,
		WAITING
	}
	
    public UILabel mLabelUserName;	
	public UILabel mLabelUserLv;
	public UILabel mLabelCalcSpan;
	public UILabel mLabelOrder;
	public UILabel	mLabelBP;
	public UITexture mTexUserCard;
	public ButtonToggleComponent mBtnShowTop;
	public ButtonToggleComponent mBtnShowAroundMe;
	public ButtonToggleComponent mBtnPagePrev;
	public ButtonToggleComponent mBtnPageNext;
	public UISprite mSprListBG;
	public UILabel mLabelNotice;
	public GameObject mListHolder;
	public GameObject mBottomArea;
	public GameObject mRankingUserListPrefab;
	public GameObject mObjEmpty;
	
	/// <summary>
	/// Loaders keyed by image name, so an image shared by several rows is loaded once; entries stay
	/// until OnDestroy releases them all.
	/// </summary>
	Dictionary<string, AssetBundleManager.AssetBundleLoading> mAssetLoadList = new Dictionary<string, AssetBundleManager.AssetBundleLoading>();
		
	BattleRankingUserListComponent[] mUserListComponents;
	BattleRankingUserListData[] mUserListData;
	/// <summary>
	/// Zero-based page index that each successful response overwrites with crr_page, so after an
	/// ARROUND_ME request it holds the page the server picked.
	/// </summary>
	int	mCurrentPage;
	int mTotaleNum;
	[HideInInspector] public DispMode mDispMode;
	Util.Mode<BattleRankingTopControl, Mode> mMode;

    /// <summary>
    /// シーンループ (Unity MonoBehaviour)
    /// </summary>
    void Start()
    {
		// Without a ready AssetBundleManager, Start returns before mMode exists, so Update never
		// advances and the screen stays empty; OnDestroy copes because it checks
		// mUserListComponents for null.
		if( false == MonoBehaviourSingleton<AssetBundleManager>.IsInstance() ||
			false == AssetBundleManager.Ready() )
		{
			return;
		}

		InitDisp();
		
		mDispMode = DispMode.TOP;
		mCurrentPage = 0;
		
		// Nothing in this class calls LOADING_HTTP_Init directly, so the first request goes out
		// through mMode once this mode is set.
		mMode = new Util.Mode<BattleRankingTopControl, Mode>(this);
		mMode.Set(Mode.LOADING_HTTP);
	}
	
	void Update()
	{
		if( mMode != null )
		{
			mMode.Proc();
		}
	}
	
	public void OnDestroy() 
	{ 
		// Pending thumbnail coroutines are stopped before the loaders they wait on are released
		// below.
		StopAllCoroutines();
		
		if( null != mUserListComponents )
		{
			foreach( BattleRankingUserListComponent item in mUserListComponents )
			{
				Destroy(item.gameObject);
			}
		}
		mUserListComponents = null;
		
		if( null != mAssetLoadList )
		{
			foreach( string key in mAssetLoadList.Keys )
			{
				AssetBundleManager.Release(mAssetLoadList[key]);
			}
			mAssetLoadList.Clear();
		}
	}

	private void LOADING_HTTP_Init()
	{
		SendRequest();
	}

	/// <summary>
	/// Draws the rows, then parks in WAITING, the only mode in which the pager buttons respond.
	/// </summary>
	private void CREATE_LIST_Init()
	{
		ShowList();
		mMode.Set(Mode.WAITING);
	}

	private void InitDisp()
	{
		mUserListComponents = new BattleRankingUserListComponent[PANEL_NUM];
		
		for( int i=0; i<PANEL_NUM; ++i )
		{
			// Rows are stacked 195 units apart from the holder's origin, so row 9 sits at y =
			// -1755.
			GameObject obj = Instantiate(mRankingUserListPrefab) as GameObject;
			obj.SetActive(false);
			mUserListComponents[i] = obj.GetComponent<BattleRankingUserListComponent>();
			obj.transform.parent = mListHolder.transform;
			obj.transform.localPosition = new Vector3(0, (-195)*i, -10);
		}
		
		mLabelUserName.text = GameContext.instance.mPlayerData.Name;
		mLabelUserLv.text = string.Format("俺ランク：{0}", GameContext.instance.mPlayerData.LvDispString);		
		mLabelCalcSpan.gameObject.SetActive(false);
		mLabelOrder.gameObject.SetActive(false);
		mLabelBP.gameObject.SetActive(false);
		mTexUserCard.mainTexture = null;

		// 所持デッキメインカードの画像読み込み
		_Card.CardData[] clist;
		clist = GameContext.instance.GetDeckMainCardData(GameContext.instance.mPlayerData.CurrentDeck);
		// Only the first main card of the current deck supplies the player's thumbnail; an empty
		// array or empty image name leaves the texture null.
		if( 0 < clist.Length && false == string.IsNullOrEmpty(clist[0].mImage))
		{
			StartCoroutine(ShowThumbnail(mTexUserCard, clist[0].mImage));
		}
		
		mLabelNotice.text = string.Empty;
		mBottomArea.gameObject.SetActive(false);
		mBtnShowTop.gameObject.SetActive(false);
		mBtnShowAroundMe.gameObject.SetActive(false);
		mObjEmpty.SetActive(false);
	}
	
	System.Collections.IEnumerator ShowThumbnail( UITexture uitex, string cardImage )
	{
		// Waits frame by frame for the manager to be ready, then again until the shared loader
		// finishes.
		while(false == AssetBundleManager.Ready()){
			yield return new WaitForEndOfFrame();
		}
		
		// The first coroutine for an image creates and starts its loader; later coroutines for the
		// same image reuse it and only wait.
		if( false == mAssetLoadList.ContainsKey(cardImage) )
		{
			mAssetLoadList.Add(cardImage, _Card.CardData.GetSmallCardAssetLoader(cardImage));
			AssetBundleManager.LoadStart<UnityEngine.GameObject>(mAssetLoadList[cardImage]);
		}

		while(false == AssetBundleManager.IsLoaded(mAssetLoadList[cardImage]))
		{
			yield return new WaitForEndOfFrame();
		}
		
		Texture2D tex = AssetBundleManager.GetObject<Texture2D>(mAssetLoadList[cardImage]);
		uitex.mainTexture = tex;
	}
	
	private void SendRequest()
	{
		if(null == GameContext.instance ||
			null == GameContext.instance.mSession )
		{
			return;
		}

		// Session fields form the payload base, the master version is added, then md, sz and p;
		// the whole table is XOR-encoded into the request path.
		Hashtable hashTable = new Hashtable();
		JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref hashTable);
		hashTable = SessionData.SetMasterVersion(hashTable);
		
		hashTable.Add("md", (int)mDispMode);
		hashTable.Add("sz", PANEL_NUM);
		hashTable.Add("p", mCurrentPage);

		string packetStr = NetworkSecurity.JsonEncode(hashTable, Ralnezo.Security.Mode.X_OR);

		ServerModule sendModule = new ServerModule("battle/rankingTop/" + packetStr);
		sendModule.SetCallBackOnLoadEnd((IServerModule m) => {
			ServerModule sm = m as ServerModule;
			if (sm != null)
			{
				// Unity's overloaded == reports a destroyed component as null, so a reply arriving
				// after the screen closed is dropped before any label is touched.
				if( null == this )
				{
					return true;
				}				
				// On failure, and on an err key below, the mode stays LOADING_HTTP and the dialog
				// offers a resend.
				if ((sm.Request.exception != null) || (!ServerModule.isSuccess(sm)))
				{
					ShowNetworkErrorDialog();
					return true;
				}
				
				string response = sm.Request.response.Text;
				response = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, response, null);
				AppDebug.Log(response);

		        // Dictionaryにデコードする
		        Hashtable table = Dorbetor.NewJSON.JsonDecode( response ) as Hashtable;
		        if(table == null || table.ContainsKey("err"))
				{
					ShowNetworkErrorDialog();
					return true;
				}
				
				// ランキングリストの取得(BP,Rankは再計算前のもの）
				ArrayList lst = table["list"] as ArrayList;
				// If list is absent, mUserListData keeps the rows it already held.
				if(null != lst)
				{
					int num = lst.Count;
					mUserListData = new BattleRankingUserListData[num];
					// Each list entry is a positional array whose first six values are mapped in
					// this order to named keys for BattleRankingUserListData.SetData, so each
					// entry must hold at least six values.
					string[] convKeyList = {"user_name", "image", "guild", "pt", "order", "me"};
					int convKeyListNum = convKeyList.Length;
					
					for( int i=0; i<num; ++i )
					{
						mUserListData[i] = new BattleRankingUserListData();
						Hashtable sendData = new Hashtable();
						ArrayList	valueData = lst[i] as ArrayList;
						
						for( int j=0; j<convKeyListNum; ++j )
						{
							string sendKey = convKeyList[j];
							sendData[sendKey] = valueData[j];
						}
						
						BattleRankingUserListData.SetData(sendData, ref mUserListData[i]);
					}
				}
				
				// 総件数、ページ番号
				mTotaleNum = int.Parse(table["total_num"].ToString());
				mCurrentPage = int.Parse(table["crr_page"].ToString());
				
				// 再計算されたランキングの情報を取得
				Hashtable info =  table["info"] as Hashtable;
				mLabelCalcSpan.text = info["calc_span"].ToString();
				
				// ランキング参加済み
				bool curRankingJoined = bool.Parse(info["is_joined"].ToString());
				
				//ランキング参加前の場合は順位もバトルポイントも出さない
				if(false == curRankingJoined || 0 > mCurrentPage )
				{
					// Players who have not joined, or a negative page from the server, get
					// placeholders instead of order and points.
					mLabelOrder.text = "無し";
					mLabelBP.text = "-- pt";
				}
				//ランキング参加後
				else
				{
					// An order of 0 is shown as a placeholder; any other value is grouped, so
					// 12345 becomes 12,345 位.
					if( 0 == int.Parse(info["order"].ToString()))
					{
						mLabelOrder.text = "-- 位";
					}
					else
					{
						mLabelOrder.text = string.Format("{0:#,0} 位", int.Parse(info["order"].ToString()));
					}
					mLabelBP.text = string.Format("{0:#,0} pt", int.Parse(info["pt"].ToString()));					
				}

				mLabelCalcSpan.gameObject.SetActive(true);
				mLabelOrder.gameObject.SetActive(true);
				mLabelBP.gameObject.SetActive(true);
				
				mLabelNotice.text = table["notice"].ToString();
				
				// 取得したランキング情報をキャッシュに保管
				GameContext.instance.UpdateBattleRankingCurrentTopFromJson(table);
			}
			
			// Also reached when the module is not a ServerModule, in which case the list is
			// redrawn from the data already held.
			mMode.Set(Mode.CREATE_LIST);			
     		return true;
		});

		// サーバーへリクエスト送信
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request(sendModule);
	}

	/// <summary>
	/// ソートされたランキングリスト情報を画面上に表示する
	/// </summary>
	private void ShowList()
	{
		// Scrolling is reset before the content height changes below.
		UIScrollView panelScript = NGUITools.FindInParents<UIScrollView>(transform.parent.gameObject);
		panelScript.ResetPosition();

		int curRankingListNum = mUserListData.Length;
		
		// 表示の初期化
		for( int i=0; i<PANEL_NUM; ++i ) 
		{
			// All ten rows are hidden first, and only the first curRankingListNum are filled,
			// given a thumbnail coroutine and shown, so surplus rows from a longer earlier page
			// stay hidden.
			mUserListComponents[i].gameObject.SetActive(false);
			
			//リストのデータ表示
			if( i < curRankingListNum )
			{
				mUserListComponents[i].SetData(mUserListData[i]);

				// サムネイル設定
				StartCoroutine(ShowThumbnail(mUserListComponents[i].mTexLeaderCard, mUserListData[i].mUserImage));
				mUserListComponents[i].gameObject.SetActive(true);
			}
		}
		
		// Pager buttons follow mTotaleNum and the current page; with no rows both are disabled and
		// the empty notice is shown.
		if(0 < curRankingListNum)
		{
			Pager.Pager pager = new Pager.Pager(mTotaleNum, PANEL_NUM);
			pager.SetCurrentIndex(mCurrentPage);
			mBtnPagePrev.SetEnable(pager.ExistPrevPage());
			mBtnPageNext.SetEnable(pager.ExistNextPage());			
			mObjEmpty.SetActive(false);
			mBtnShowTop.gameObject.SetActive(true);
			mBtnShowAroundMe.gameObject.SetActive(true);
		}
		else
		{
			mBottomArea.gameObject.SetActive(true);
			mBtnPagePrev.SetEnable(false);
			mBtnPageNext.SetEnable(false);
			mObjEmpty.SetActive(true);
		}

		// Layout grows 195 per row: with 10 rows langDisp is 1950, the bottom area moves to y =
		// -2600, and the background becomes 2166 high, centred at -434 - 1083 = -1517. Panel and
		// collider are sized 2730, with the collider centred at -1365. With no rows the same sums
		// give -650, 216 and 780.
		int langDisp = 195 * curRankingListNum;
		Vector3 pos = mBottomArea.transform.localPosition;
		pos.y = -(langDisp + 650);
		mBottomArea.transform.localPosition = pos;
		mBottomArea.gameObject.SetActive(true);
		mSprListBG.height = langDisp + 216;
		
		pos = mSprListBG.transform.localPosition;
		pos.y = -434 - mSprListBG.height / 2;
		mSprListBG.transform.localPosition = pos;
			
		GameContext.instance.getMainScreenScript().mPanelHolderScript.resizePanel(langDisp + 650 + 130);
		BoxCollider collider = GetComponent<BoxCollider>();
		Vector3 size = collider.size;
		collider.size = new Vector3(size.x, langDisp + 650 + 130, size.z);
		Vector3 center = collider.center;
		collider.center = new Vector3(center.x, -(langDisp + 650 + 130)/2, center.z);
	}
	
	// ボタン処理
	private void OnClickRankingHistory()
	{
		GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel(PanelState._Stat._BattleRankingHistory);
	}

	private void OnClickRankingReward()
	{
		GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel(PanelState._Stat._BattleRankingReward);
	}
	
	private void OnClickShowTop()
	{
		// The top view always restarts at page 0.
		mDispMode = DispMode.TOP;
		mCurrentPage = 0;
		mMode.Set(Mode.LOADING_HTTP);
	}
	
	private void OnClickShowArroundMe()
	{
		// mCurrentPage is sent unchanged, and the crr_page in the reply decides the page shown.
		mDispMode = DispMode.ARROUND_ME;
		mMode.Set(Mode.LOADING_HTTP);
	}

	public void OnClickPagerPrev()
	{
		// Clicks are ignored while a request is in flight or the button is disabled; paging
		// returns to TOP mode and steps one page from the last reply's page.
		if( (int)Mode.WAITING != mMode.Get() ) return;
		if(false == mBtnPagePrev.enable) return;
		mDispMode = DispMode.TOP;
		mCurrentPage--;
		mMode.Set(Mode.LOADING_HTTP);
	}
	
	public void OnClickPagerNext()
	{
		if( (int)Mode.WAITING != mMode.Get() ) return;
		if(false == mBtnPageNext.enable) return;
		mDispMode = DispMode.TOP;
		mCurrentPage++;
		mMode.Set(Mode.LOADING_HTTP);
	}
	
	private void ShowNetworkErrorDialog()
	{
		// Button 0 registers SendRequest as the next callback, resending with the same mode and
		// page.
		CommonDialog.GetInstance().SetButton0_CallBack( () => { CommonDialog.GetInstance().SetNextCallBack( () => SendRequest() ); return -1; } ); 
		CommonDialog.ShowDialog(157);
	}
}
