/*
 * Drives a paged list of presents with two views, the present box and the received history. Both
 * lists are fetched from the server and cached in mPresentBoxData and mReceivedBoxData. Start
 * builds ten reusable rows. A Mode state machine, advanced from Update, moves through loading,
 * building a page, waiting for thumbnails, scrolling in and waiting for input. Page buttons scroll
 * the list out and rebuild it at the new index. Receiving posts the selected IDs, replaces the box
 * data from the reply and clears the history cache. Thumbnail loaders are cached by key and
 * released only in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using _Card;
using Item;
using Pager;

namespace Presentbox
{

	public class PresentboxController : MonoBehaviour
	{
		/// <summary>
		/// This is both the number of reusable rows made in Init and the page size given to the
		/// pager. Rows sit 140 units apart, so the layout offsets below are multiples of 140.
		/// </summary>
		const int ITEMS_PER_PAGE = 10;

		public GameObject mPresentItemPrefab;
		public GameObject mEmptyObj;
		public ListItemHolderComponent	mListItemHolder;
		public UISprite mListItemHolderPanel;

		public ButtonToggleComponent mBtnShowPresentbox;
		public ButtonToggleComponent mBtnShowReceived;
		public ButtonToggleComponent mBtnReceiveTop;
		public ButtonToggleComponent mBtnReceiveBottom;
		public ButtonToggleComponent mBtnPagePrev;
		public ButtonToggleComponent mBtnPageNext;

		public UILabel mLabelHave;
		public UILabel mLabelNotice;
		public UILabel mLabelPager;

		public GameObject mBottomArea;

		Util.Request mReceiveRequest;
		/// <summary>
		/// Filled from the reply's max_num and shown in the notice and the stored-count label; it
		/// stays 0 until a reply carries it.
		/// </summary>
		int mMaxNum; //保管最大数
		/// <summary>
		/// Null means not fetched yet: the two Load methods go to the server only while their array
		/// is null, so setting one back to null forces a reload.
		/// </summary>
		PresentItemData[]	mPresentBoxData;
		PresentItemData[]   mReceivedBoxData;
		PresentItemComponent[]	mPresentItemComponents;

		float	mDefaultHeight_bottomArea;
		float	mDefaultHeight_listItemHolderPanel;

		public enum DispMode {
			PRESENTBOX,
			RECEIVEDBOX,
			PRESENT = PRESENTBOX,
		}
		[HideInInspector]public DispMode dispMode;

		enum Mode
		{
			NULL,
			LOADING_HTTP,
			SCROLL_IN_START,
			SCROLL_IN,
			SCROLL_OUT,
			WAITING,
			RECEIVING,
		}
		
		/// <summary>
		/// Holds the current state; the methods named after Mode values, such as
		/// SCROLL_IN_START_Init and SCROLL_OUT_Proc, hold each state's work, and Update advances it
		/// every frame.
		/// </summary>
		Util.Mode<PresentboxController, Mode> mMode;

		/// <summary>
		/// Each key is added once and then reused across pages and views, so each image loads only
		/// once.
		/// </summary>
		private Dictionary<string, AssetBundleManager.AssetBundleLoading> mAssetLoadList = new Dictionary<string, AssetBundleManager.AssetBundleLoading>();

		/// <summary>
		/// Zero-based page to show next; the page buttons change it before the rebuild, and
		/// CreatePanel stores back the index the pager accepted.
		/// </summary>
		int mNextShowPageIndex = 0;

		/// <summary>
		/// Sets the side the next page enters from: true after Next or ShowPresentbox, false after
		/// Prev.
		/// </summary>
		private bool    mIsScrollInFromRight = true;

		private class ImageKey{
			public enum Type{
				CARD,
				ASSET,
			}
			public string key;
			public Type type;
		}

		void Start()
		{
			// Without a ready asset bundle manager, mMode stays null, so Update does nothing and
			// the screen is never built.
			if (!MonoBehaviourSingleton<AssetBundleManager>.IsInstance())
			{
				return;
			}
			if (!AssetBundleManager.Ready())
			{
				return;
			}

			mMode = new Util.Mode<PresentboxController, Mode>(this);
			mMode.Set(Mode.NULL);
			
			// Init must run first, because ClearPanel walks the row array and uses the default
			// heights that Init records.
			Init();
			ShowPresentbox();
		}

		void Update()
		{
			if (mMode != null)
			{
				mMode.Proc();
			}
		}

		public void OnDestroy()
		{
			StopAllCoroutines();

			if( mPresentItemComponents != null )
			{
				foreach(var item in mPresentItemComponents)
				{
					Object.Destroy(item.gameObject);
				}
			}
			mPresentItemComponents = null;

			if( mAssetLoadList != null )
			{
				foreach(var key in mAssetLoadList.Keys)
				{
					AssetBundleManager.Release(mAssetLoadList[key]);
				}
				mAssetLoadList.Clear();
			}
			mPresentBoxData = null;
		}

		void Init()
		{
			mPresentItemComponents = new PresentItemComponent[ITEMS_PER_PAGE];

			for (int i = 0; i < ITEMS_PER_PAGE; i++)
			{
				var go = Instantiate(mPresentItemPrefab) as GameObject;
				go.SetActive(false);

				mPresentItemComponents[i] = go.GetComponent<PresentItemComponent>();
				mPresentItemComponents[i].parent = this;
				go.transform.parent = mListItemHolder.transform;
				go.transform.localPosition = new Vector3(0, -140 * i, -10);
			}
			// Captured once, so the layout code always shifts from the original positions rather
			// than the current ones.
			mDefaultHeight_bottomArea = mBottomArea.transform.localPosition.y;
			mDefaultHeight_listItemHolderPanel = mListItemHolderPanel.height;
		}

		void LOADING_HTTP_Init()
		{
		}

		void LOADING_HTTP_Term()
		{
		}

		void SCROLL_IN_START_Init()
		{
			mListItemHolder.gameObject.SetActive(false);
			// CreatePanel fills the rows while the holder is hidden and starts the thumbnail
			// coroutines that add loaders to mAssetLoadList.
			CreatePanel();
		}

		void SCROLL_IN_START_Proc()
		{
			if( !AssetBundleManager.Ready() ) return;

			// Stays in this state until every cached loader reports loaded, so a page scrolls in
			// only once its thumbnails are ready. Because of the break, only the first unfinished
			// loader is error-checked each frame.
			bool isFinishedAssetLoadList = true;
			foreach(var key in mAssetLoadList.Keys)
			{
				if( !AssetBundleManager.IsLoaded(mAssetLoadList[key]))
				{
					GameContext.instance.AssetErrCheck<Texture2D>(mAssetLoadList[key]);
					isFinishedAssetLoadList = false;
					break;
				}
			}

			if( isFinishedAssetLoadList )
			{
				if( mIsScrollInFromRight )
				{
					mListItemHolder.ScrollInFromRight();
				}
				else
				{
					mListItemHolder.ScrollInFromLeft();
				}
				mListItemHolder.gameObject.SetActive(true);
				mMode.Set(Mode.SCROLL_IN);
			}
		}

		void SCROLL_IN_Proc()
		{
			if (!mListItemHolder.isAnimation)
			{
				mListItemHolder.gameObject.SetActive(false);
				mListItemHolder.gameObject.SetActive(true);
				mMode.Set(Mode.WAITING);
			}
		}

		void SCROLL_OUT_Proc()
		{
			if (!mListItemHolder.isAnimation)
			{
				// Once the old page has left, SCROLL_IN_START rebuilds the list at the updated
				// mNextShowPageIndex.
				mMode.Set(Mode.SCROLL_IN_START);
			}
		}

		void ShowPresentbox()
		{
			dispMode = DispMode.PRESENTBOX;
			// ClearPanel returns to the first page and disables the page and receive buttons until
			// the new page is built.
			ClearPanel();
			mIsScrollInFromRight = true;

			mBtnShowPresentbox.SetEnable(false);
			mBtnShowReceived.SetEnable(true);
			
			LoadPresentboxData();
		}

		void ShowReceived()
		{
			dispMode = DispMode.RECEIVEDBOX;
			ClearPanel();

			mBtnShowPresentbox.SetEnable(true);
			mBtnShowReceived.SetEnable(false);
			
			LoadReceivedboxData();
		}

		void ClearPanel()
		{
			mBtnReceiveTop.SetEnable(false);
			mBtnReceiveBottom.SetEnable(false);
			mBtnPagePrev.SetEnable(false);
			mBtnPageNext.SetEnable(false);

			mLabelHave.gameObject.SetActive(false);
			mLabelNotice.gameObject.SetActive(false);
			mLabelPager.gameObject.SetActive(false);
			mEmptyObj.SetActive(false);

			ClearListItem();

			mNextShowPageIndex = 0;
		}

		void ClearListItem()
		{
			if( mPresentItemComponents != null )
			{
				for (int i = 0; i < mPresentItemComponents.Length; i++)
				{
					mPresentItemComponents[i].gameObject.SetActive(false);
				}
			}
			
			// Resets the enclosing scroll view and lays out the list as for a single row: 1260 is
			// (10 - 1) * 140, the same shift CreatePanel computes when one item is shown.
			UIScrollView SV = NGUITools.FindInParents<UIScrollView>(transform.parent.gameObject);
			SV.ResetPosition();
			Vector3 ies = mBottomArea.transform.localPosition;
			ies.y = mDefaultHeight_bottomArea - 1260f;
			mBottomArea.transform.localPosition = ies;
			mListItemHolderPanel.height = (int)(mDefaultHeight_listItemHolderPanel - 1260);
		}

		void LoadPresentboxData()
		{
			if (mPresentBoxData != null)
			{
				mMode.Set(Mode.SCROLL_IN_START);
				return;
			}
			
			LoadList("presentboxList");
		}

		void LoadReceivedboxData()
		{
			if (mReceivedBoxData != null)
			{
				mMode.Set(Mode.SCROLL_IN_START);
				return;
			}
			
			LoadList("presentReceivedList");
		}
		
		void LoadList( string urlPath )
		{
			if( GameContext.instance == null || GameContext.instance.mSession == null )
            {
                Debug.Log("error!");
                return;
            }
			Hashtable hash = new Hashtable();

			// The request path is the session fields plus the master version, encoded by
			// NetworkSecurity and appended to the list URL.
			JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref hash);
            hash = SessionData.SetMasterVersion(hash);
            string enc = NetworkSecurity.JsonEncode(hash, Ralnezo.Security.Mode.X_OR);

			ServerModule sm = new ServerModule( urlPath + "/" + enc );
			sm.SetCallBackOnLoadEnd(LoadEndCallback);
			ServerManager.GetInstance().Request(sm);

			mMode.Set(Mode.LOADING_HTTP);
		}

		bool LoadEndCallback(IServerModule module)
		{
			ServerModule sm = module as ServerModule;
			if (sm != null)
			{
				// Unity's overloaded equality makes a destroyed controller compare equal to null,
				// so a reply that arrives after destruction is ignored.
				if( this == null ){
					return true;
				}
				if (sm.Request.exception != null || !ServerModule.isSuccess(sm))
				{
					ShowNetworkErrorDialog();
					return true;
				}
				
				string responseString = sm.Request.response.Text;
				responseString = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, responseString, null);
				AppDebug.Log(responseString);
				Hashtable reply = Dorbetor.NewJSON.JsonDecode(responseString) as Hashtable;
				// A body that is missing or can't be decoded, or one that has an err key, shows
				// the network error dialog instead of a page.
				if (reply == null || reply.ContainsKey("err"))
				{
					ShowNetworkErrorDialog();
					return true;
				}

				// Each list is parsed whenever the reply carries it, whichever URL was requested,
				// and it replaces any cached array.
				if (reply.ContainsKey("list"))
				{
					ArrayList list = reply["list"] as ArrayList;
					if (list != null)
					{
						int cnt = list.Count;
						mPresentBoxData = new PresentItemData[cnt];
						for (int i = 0; i < cnt; i++)
						{
							mPresentBoxData[i] = new PresentItemData();
							PresentItemData.SetData( list[i] as Hashtable, ref mPresentBoxData[i] );
						}
					}
				}
				if (reply.ContainsKey("received_list"))
				{
					ArrayList list = reply["received_list"] as ArrayList;
					if (list != null)
					{
						int cnt = list.Count;
						mReceivedBoxData = new PresentItemData[cnt];
						for (int i = 0; i < cnt; i++)
						{
							mReceivedBoxData[i] = new PresentItemData();
							PresentItemData.SetData(list[i] as Hashtable, ref mReceivedBoxData[i]);
						}
					}
				}
				if (reply.ContainsKey("max_num"))
				{
					mMaxNum = int.Parse(reply["max_num"].ToString());
				}

				mMode.Set(Mode.SCROLL_IN_START);
			}
			return true;
		}

		void CreatePanel()
		{
			// Rows are reused across pages, so coroutines from the last build are stopped before
			// they can put an old thumbnail on a row that now shows another item.
			StopAllCoroutines();
			ClearListItem();

			PresentItemData[] data = null;
			string mes = string.Empty;
			switch (dispMode)
			{
			case DispMode.PRESENTBOX:
				data = mPresentBoxData;
				mes = "獲得できるプレゼントはありません。";
				break;
			case DispMode.RECEIVEDBOX:
				data = mReceivedBoxData;
				mes = "プレゼント獲得履歴はありません。";
				break;
			default:
				break;
			}
			if( data == null ) return;
			// An empty list shows the view's empty message, hides the bottom area and keeps the
			// single-row height.
			if( data.Length == 0 )
			{
				mEmptyObj.GetComponent<UILabel>().text = mes;
				mEmptyObj.SetActive(true);
				mBottomArea.SetActive(false);
				mListItemHolderPanel.height = (int)(mDefaultHeight_listItemHolderPanel - 1260f);
				AdjustScrollArea();
				return;
			}

			Pager.Pager p = new Pager.Pager(data.Length, ITEMS_PER_PAGE );
			// The index is read back from the pager, so mNextShowPageIndex keeps whatever value
			// the pager accepted.
			p.SetCurrentIndex(mNextShowPageIndex);
			mNextShowPageIndex = p.GetCurrentIndex();
			// End position is inclusive: a page holding items 20 to 22 gives num 3.
			int num = p.GetCurrentEndPos() - p.GetCurrentStartPos() + 1;
			for( int i = 0; i < ITEMS_PER_PAGE; ++i )
			{
				mPresentItemComponents[i].gameObject.SetActive(false);
				if( i >= num ) continue;
				int index = p.GetCurrentStartPos() + i;
				if( dispMode == DispMode.PRESENTBOX )
				{
					mPresentItemComponents[i].SetData_presentbox(data[index]);
				}
				else
				{
					mPresentItemComponents[i].SetData_receivedbox(data[index]);
				}
				StartCoroutine(ShowThumbnail(mPresentItemComponents[i], data[index].mAssetTypeID, data[index].mImage ));
				mPresentItemComponents[i].gameObject.SetActive(true);
			}

			//bottomAreaのオフセット位置を調整（現在のページに表示する個数が ITEMS_PER_PAGE 未満の場合）
			float diff = (ITEMS_PER_PAGE - num) * 140f;
			// Example: num 3 gives diff (10 - 3) * 140 = 980, so the bottom area moves up by 980
			// and the panel shrinks by 980 to fit three rows.
			Vector3 pos = mBottomArea.transform.localPosition;
			pos.y = mDefaultHeight_bottomArea + diff;
			mBottomArea.transform.localPosition = pos;
			mListItemHolderPanel.height = (int)(mDefaultHeight_listItemHolderPanel - diff);
			mBottomArea.SetActive(true);
			AdjustScrollArea();
			
			mBtnPagePrev.SetEnable( p.ExistPrevPage() );
			mBtnPageNext.SetEnable( p.ExistNextPage() );
			mLabelPager.text = (mNextShowPageIndex+1) + " / " + p.GetMaxPageNum() + " ページ";
			mLabelPager.gameObject.SetActive(true);

			// The notice, the stored count and the receive buttons belong only to the present box
			// view; the history view leaves them hidden as ClearPanel set them.
			if( dispMode == DispMode.PRESENTBOX )
			{
				mLabelNotice.text = string.Format("※プレゼントは{0}件を超えると、古いものから順番に削除されます。", mMaxNum);
				mLabelNotice.gameObject.SetActive(true);
				mBtnReceiveTop.SetEnable(true);
				mBtnReceiveBottom.SetEnable(true);
				mLabelHave.text = "現在の保管数：  " + data.Length + " / " + mMaxNum;
				mLabelHave.gameObject.SetActive(true);
			}
		}

		//プレゼントボックスの下部ボタンエリアのオフセット調整
		void AdjustScrollArea()
		{
			// Moves the grid's PanelSpacePrefab child to y = -(panel height + 160), so the space
			// below the list follows the list's height; a panel of 500 puts it at -660.
			Transform tr = GameContext.instance.getMainScreenScript().mUIGrid_bis.transform.Find("PanelSpacePrefab");
			if( tr != null )
			{
				Vector3 pos = tr.localPosition;
				tr.localPosition = new Vector3(
					pos.x,
					-(mListItemHolderPanel.height + 160),
					pos.z
					);
			}
		}
		
		IEnumerator ShowThumbnail(PresentItemComponent pic, AssetTypeID assetTypeID, string itemImage)
		{
			// StartCoroutine runs this body at once up to its first yield. When the manager is
			// ready, the loader is therefore registered before CreatePanel returns, and
			// SCROLL_IN_START_Proc waits for it.
			while (!AssetBundleManager.Ready())
			{
				yield return new WaitForEndOfFrame();
			}

			ImageKey	imageKey = getImagekey(assetTypeID, itemImage);
			// The first request for a key creates and starts its loader; later rows and pages with
			// the same key reuse it.
			if( !mAssetLoadList.ContainsKey(imageKey.key))
			{
				switch( imageKey.type )
				{
				case ImageKey.Type.CARD:
					mAssetLoadList.Add(imageKey.key, CardData.GetSmallCardAssetLoader(itemImage) );
					break;
				case ImageKey.Type.ASSET:
					mAssetLoadList.Add(imageKey.key, ItemAssetMstData.GetItemThumbnailLoader(itemImage));
					break;
				}

				AssetBundleManager.LoadStart<GameObject>(mAssetLoadList[imageKey.key]);
			}

			if( mAssetLoadList.ContainsKey(imageKey.key))
			{
				while( !AssetBundleManager.IsLoaded(mAssetLoadList[imageKey.key] ))
				{
					yield return new WaitForEndOfFrame();
				}

				Texture2D tex = AssetBundleManager.GetObject<Texture2D>(mAssetLoadList[imageKey.key]);
				pic.mImage.gameObject.SetActive(false);
				pic.mImage.mainTexture = tex;
				pic.mImage.gameObject.SetActive(true);
			}
		}

		ImageKey getImagekey(AssetTypeID assetTypeId, string itemImage)
		{
			// The prefixes keep a card image and an item image with the same name under separate
			// loaders: "x" becomes "c:x" or "a:x".
			ImageKey	key = new ImageKey();

			switch(assetTypeId)
			{
			case AssetTypeID.CARD_MASTER:
			case AssetTypeID.CARD_DATA:
				key.type = ImageKey.Type.CARD;
				key.key = "c:" + itemImage;
				break;
			default:
				key.type = ImageKey.Type.ASSET;
				key.key = "a:" + itemImage;
				break;
			}

			return key;
		}

		//プレゼントを受け取ります
		void StartReceiving()
		{
			// パネルが出ているときだけ
			if( mMode.Get() != Mode.WAITING )
			{
				return;
			}
			//受取対象のIDを集める
			string ids = GetSelectedIds();
			Debug.Log(ids);
			// When nothing is selected, no request is sent and the mode stays WAITING.
			if( ids == string.Empty )
			{
				return;
			}

			if( mReceiveRequest == null )
			{
				mReceiveRequest = new Util.Request();
			}
            Hashtable send = new Hashtable();
            send.Add("ids", ids);
            send = SessionData.SetMasterVersion(send);
            mReceiveRequest.Start("presentReceive/", send, ErrorProc, RecvResult);

			// While in RECEIVING, the page and receive handlers ignore clicks until a reply
			// changes the mode.
			mMode.Set(Mode.RECEIVING);
		}
		
		public void RecvResult (Hashtable rjsonHash)
		{
			if (this == null)
			{
				return;
			}
			Hashtable summary = rjsonHash["summary"] as Hashtable;
			int receivedPresentNum = int.Parse(summary["received_present_num"].ToString());
			bool exist_failed = bool.Parse(summary["exist_failed"].ToString());

			ArrayList list = rjsonHash["list"] as ArrayList;
			if (list != null)
			{
				// The box array is replaced only when the reply carries a list; an empty list
				// gives an empty array, so the empty message shows rather than a blank panel.
				mPresentBoxData = null;
				int cnt = list.Count;
				if( cnt == 0 )
				{
					mPresentBoxData = new PresentItemData[0];
				}
				else
				{
					mPresentBoxData = new PresentItemData[cnt];
					for (int i = 0; i < list.Count; i++)
					{
						mPresentBoxData[i] = new PresentItemData();
						PresentItemData.SetData(list[i] as Hashtable, ref mPresentBoxData[i]);
					}
				}
			}

			GameContext.instance.UpdateAssetDataFromJson(rjsonHash);
			GameContext.instance.ExecuteCardCommandFromJson(rjsonHash);

            JsonConverter.FromJson<UserAccountData>(rjsonHash["user"] as Hashtable, ref GameContext.instance.mPlayerData);
			
			//お知らせ機能
			BackGroundReport.Ticker(ref GameContext.instance.ticker_string, rjsonHash);
			BackGroundReport.isMenuBadgeNum(ref GameContext.instance.mMenuBadgeNum, rjsonHash);
			
			// Dropping the history cache makes the next history view fetch again, so it includes
			// what was just received.
			mReceivedBoxData = null;
			
			ClearPanel();
			ShowReceivedDialog(receivedPresentNum, exist_failed);
			
			mMode.Set(Mode.SCROLL_IN_START);
		}

		public bool ErrorProc (Hashtable rjsonHash)
		{
			string _err = rjsonHash["err"] as string;
			// Only error 23 is handled here: the page is rebuilt from the cached data without a
			// refetch, dialog 129 is shown, and the method returns true. Any other code returns
			// false.
			if(_err == "23") //受取済みのアイテムが在りました。
			{
				mMode.Set(Mode.SCROLL_IN_START);
				CommonDialog.GetInstance().SetClosedCallBack(
					delegate {}
				);
				CommonDialog.GetInstance().Show(129);

				return true;
			}
			return false;
		}

		string GetSelectedIds(){
			string ids = string.Empty;
			for (int i = 0; i < mPresentItemComponents.Length; i++)
			{
				// Only rows active on the current page count; IDs 12 and 40 give "12,40".
				if (mPresentItemComponents[i].gameObject.activeSelf && mPresentItemComponents[i].mSelected)
				{
					ids += (ids == string.Empty ? string.Empty : ",") + mPresentItemComponents[i].mPresentboxID;
				}
			}
			return ids;
		}

		public void SetEnableReceiveButton()
		{
			string ids = GetSelectedIds();
			// Both receive buttons follow the selection: they are enabled when at least one
			// visible row is selected.
			bool	isActive = ( ids != string.Empty );
			mBtnReceiveTop.SetEnable(isActive);
			mBtnReceiveBottom.SetEnable(isActive);
		}

		//プレゼントボックスボタン
		public void OnClickShowPresentbox()
		{
			bool enable = mBtnShowPresentbox.enable;
			if ( !enable )
			{
				return;
			}
			
			ShowPresentbox();
		}

		//受取履歴ボタン
		public	void OnClickShowReceived()
		{
			bool enable = mBtnShowReceived.enable;
			if ( !enable )
			{
				return;
			}
			
			ShowReceived();
		}

		//ページャー左
		public void OnClickPagerPrev(){

			// パネルが出ているときだけ
			if( mMode.Get() != Mode.WAITING )
			{
				return;
			}
			if (!mBtnPagePrev.enable)
			{
				return;
			}

			// The old page leaves to the right, so the new one enters from the left.
			mIsScrollInFromRight = false;
			mListItemHolder.ScrollOutToRight();
			--mNextShowPageIndex;
			
			mMode.Set(Mode.SCROLL_OUT);
		}

		//ページャー右
		public void OnClickPagerNext()
		{
			// パネルが出ているときだけ
			if( mMode.Get() != Mode.WAITING )
			{
				return;
			}
			if (!mBtnPageNext.enable)
			{
				return;
			}
			mIsScrollInFromRight = true;
			mListItemHolder.ScrollOutToLeft();
			++mNextShowPageIndex;
			
			mMode.Set(Mode.SCROLL_OUT);

		}

		//受取りボタン
		public void OnClickReceive()
		{
			if ( dispMode != DispMode.PRESENTBOX )
			{
				return;
			}
			
			StartReceiving();
		}

		//プレゼント受取完了のダイアログ表示
		void ShowReceivedDialog(int receivedPresentNum, bool existFailed)
		{
			if(!existFailed){ //全てのアイテムを受け取れた
				CommonDialog.GetInstance().SetOpeningCallBack(
					(ref string title, ref string contents,ref string button0,ref string button1,ref string button2)=>{
						// The dialog text is a format string whose {0} receives the count.
						contents = string.Format(contents, receivedPresentNum);
					}
				);
				CommonDialog.ShowDialog(CommonDialog.eMode.PRESENT_RECEIVED_ALL);
			}else{
				if(receivedPresentNum > 0){ //一部のアイテムのみ受け取れた。
					CommonDialog.GetInstance().SetOpeningCallBack(
						(ref string title, ref string contents,ref string button0,ref string button1,ref string button2)=>{
							contents = string.Format(contents, receivedPresentNum);
						}
					);
					CommonDialog.ShowDialog(CommonDialog.eMode.PRESENT_RECEIVED_PART);
				}else{
					CommonDialog.ShowDialog(CommonDialog.eMode.PRESENT_RECEIVE_NONE);
				}
			}
		}
		
		void ShowNetworkErrorDialog()
		{
			// After the error dialog's first button, both caches are dropped and the present box
			// is fetched again from the server.
			CommonDialog.GetInstance().SetButton0_CallBack(()=>{
				CommonDialog.GetInstance().SetNextCallBack(()=>{
					mPresentBoxData = null;
					mReceivedBoxData = null;
					ShowPresentbox();
				});
				return -1;
			});
			CommonDialog.ShowDialog(CommonDialog.eMode.NETWORK_ERROR);
			mMode.Set(Mode.WAITING);
		}
	}
}
