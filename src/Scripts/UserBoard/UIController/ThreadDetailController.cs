/*
 * Shows one page of up to ten messages for the thread whose ID is held on the parent board
 * controller, fetches each page from the server and lays the message panels out by their text
 * height. A small mode machine drives it: StartInit or a click moves to HTTP_LOADING, whose init
 * sends the request and whose term fills the panels, and the server callback moves back to
 * WAITING, the only mode in which clicks are accepted. Deleting uses the DELETING mode to block
 * input until the reply arrives. The page index, the fetched data array and the scroll-to-top flag
 * are shared by the click handlers, the callback and ShowList.
 */
using UnityEngine;
using System.Collections;
using Pager;
using Dorbetor;
using Ionic.Zlib;
using Ralnezo;
using System.Collections.Generic;
using UserBoard;

namespace UserBoard
{
	public class ThreadDetailController : MonoBehaviour
	{
		/*****************************/
		public UserBoardController parent;
		/// <summary>
		/// Instantiated ten times in PlaceMessagePanel; each copy must carry a
		/// MessagePanelComponent.
		/// </summary>
		public GameObject mMessagePanelPrefab;
		public UILabel mLabelTitle;
		public UILabel mLabelDescription;
		public UILabel mLabelOwnerName;
		public UILabel mLabelGuildName;
		public UILabel mLabelLastDate;
		public UITexture mTexOwnerCard;
		/// <summary>
		/// Its height is set by AdjustBottom so the background reaches below the last visible
		/// message.
		/// </summary>
		public UISprite mPanelBg;
		public GameObject mListArea;
		public ButtonToggleComponent mBtnPagePrev;
		public ButtonToggleComponent mBtnPageNext;
		public UILabel mLabelPager;
		public GameObject mObjEmpty;
		/*****************************/
		private const int PANEL_NUM = 10;
		/*****************************/

		private MessagePanelComponent[] mMessagePanelComponents;
		/// <summary>
		/// Rows of the current page, replaced by each fetch that returns a list; null means nothing
		/// is loaded, which makes StartInit fetch again and ShowList show the empty marker.
		/// </summary>
		private MessagePanelData[] mMessagePanelData;
		
		/// <summary>
		/// Compared with the player's public ID to decide whether the owner profile can be opened.
		/// </summary>
		private string mThreadOwnerID;

		/// <summary>
		/// Zero-based page index sent as "p"; the pager label shows it plus one.
		/// </summary>
		private int mCurrentPage;
		/// <summary>
		/// Total message count read from "total_num", which the pager uses to decide whether
		/// previous and next pages exist.
		/// </summary>
		private int mTotaleMessageNum;
		
		private enum Mode {
			INITIALIZE,
			HTTP_LOADING,
			WAITING,
			DELETING,
		};
		
		private Util.Mode<ThreadDetailController, ThreadDetailController.Mode> mMode;
		/// <summary>
		/// Set by reload and paging clicks; ShowList then resets the surrounding scroll view to its
		/// top and clears the flag.
		/// </summary>
		private bool mForceScrollTop = false;
		
		/*****************************/
		private void Awake() {
			// Panels are built before the mode machine starts, so ShowList, run when loading ends,
			// finds all ten.
			PlaceMessagePanel();
			mMode = new Util.Mode<ThreadDetailController, ThreadDetailController.Mode>(this);
			mMode.Set(Mode.INITIALIZE);
		}
		
		/// <summary>
		/// With no cached data it resets to page 0, disables the pager controls and loads;
		/// otherwise it keeps the current page and data and only waits for input.
		/// </summary>
		public void StartInit() {
			if(mMessagePanelData == null) {
				mCurrentPage = 0;
				mTotaleMessageNum = 0;
				Initialize();
				mMode.Set(Mode.HTTP_LOADING);
			} else {
				mMode.Set(Mode.WAITING);
			}
			// A coroutine cannot be started on an inactive object, so the layer change ten frames
			// later is scheduled only while active.
			if(gameObject.activeSelf){
				StartCoroutine(ChangeLayerDelay(transform, 0, PANEL_NUM));
			}
		}
		
		/*****************************/
		private void Update() {
			if(mMode != null) {
				mMode.Proc();
			}
			// While waiting, the background height is recomputed every frame from the list area's
			// current y, so it follows list movement.
			if(mMode.Get() == Mode.WAITING) {
				int n = mMessagePanelData != null ? mMessagePanelData.Length : 0;
				AdjustBottom(n);
			}
		}
		
		/*****************************/
		private void HTTP_LOADING_Init() {
			// Entering HTTP_LOADING starts the fetch; the server callback later switches the mode
			// to WAITING.
			SendRequest();
		}
	
		private void HTTP_LOADING_Term() {
			// Leaving HTTP_LOADING fills the panels, whether or not the fetch produced new data.
			ShowList();
		}
		
		private void PlaceMessagePanel() {
			if(mMessagePanelComponents != null) {
				return;
			}
			// Panels start 280 apart (panel 3 at -840); ShowList later moves each panel after the
			// first according to the height of the one above it.
			mMessagePanelComponents = new MessagePanelComponent[PANEL_NUM];
			for(int i=0; i<PANEL_NUM; i++) {
				GameObject obj = Instantiate(mMessagePanelPrefab) as GameObject;
				obj.SetActive(false);
				mMessagePanelComponents[i] = obj.GetComponent<MessagePanelComponent>();
				mMessagePanelComponents[i].parent = parent;
				obj.transform.parent = mListArea.transform;
				obj.transform.localPosition = new Vector3(0, -280*i, -10);
			}
		}
		
		private void AdjustBottom(int n) {
			if(mMessagePanelComponents == null) {
				return;
			}
			float y = mListArea.transform.localPosition.y;
			int spHeight = (int)(-y);
			if(n > 0) {
				float messageBottom = mMessagePanelComponents[n-1].transform.localPosition.y;
				int messageHeight = mMessagePanelComponents[n-1].mAreaMessage.height;
				
				// The background ends 190 below the bottom of the last message. Example: list area
				// at y 0, last panel at -560 with height 100 gives -(0 + (-560 - 100 - 190)) =
				// 850. With n at 0 the height is just the list area's negated y.
				spHeight = (int)(-(y + (messageBottom - messageHeight - 190)));
			}
			mPanelBg.height = spHeight;
		}

		private void Initialize() {
			mBtnPagePrev.SetEnable(false);
			mBtnPageNext.SetEnable(false);
			mLabelPager.gameObject.SetActive(false);
			mObjEmpty.gameObject.SetActive(false);
		}
		
		private void SendRequest() {
			// Without a session no request goes out and the mode stays HTTP_LOADING, so the click
			// handlers keep ignoring input.
			if(GameContext.instance == null || GameContext.instance.mSession == null) {
				Debug.Log("error!");
				return;
			}
			Hashtable loginHash = new Hashtable();	
			// The request body starts from the session fields, then gets the thread ID, page size
			// and page index.
			JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref loginHash);
			
			loginHash.Add("tid", parent.mThreadID);
			loginHash.Add ("sz", PANEL_NUM);
			loginHash.Add ("p", mCurrentPage);
		
			loginHash = SessionData.SetMasterVersion(loginHash);
			string json = NetworkSecurity.JsonEncode( loginHash, Ralnezo.Security.Mode.X_OR );
			
			ServerModule module = new ServerModule("userBoard/threadDetail/" + json);
			// The mode is set to WAITING before anything else, so every return path below leaves
			// the loading mode.
			module.SetCallBackOnLoadEnd((IServerModule im)=>{
				mMode.Set(Mode.WAITING); //NOTE 通信が終わったら「WAITING」にしとく
				ServerModule serverModule = im as ServerModule; 
				if (serverModule != null) {
					// Unity's overloaded equality makes a destroyed component compare equal to
					// null, so a reply that arrives after destruction is dropped.
					if(this == null) {
						return true;
					}
					if(parent.GetCurrentPanel () != UserBoardController.PANEL.THREAD_DETAIL) { //NOTE すでに違うパネルを見ているので何もしない 
						mMode.Proc();
						return true;
					}
					if(serverModule.Request.exception != null || ServerModule.isSuccess(serverModule) == false) {
						// Retrying re-enters HTTP_LOADING, which sends the same page request
						// again.
						parent.ShowNetworkErrorDialog(delegate {
							mMode.Set(Mode.HTTP_LOADING);
						});
						return true;
					}
					string json2 = serverModule.Request.response.Text;
					json2 = Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, json2 );
					
					AppDebug.Log(json2);
					Hashtable hash = NewJSON.JsonDecode( json2 ) as Hashtable;
					if(hash == null || hash.ContainsKey ("err")) {
						parent.ShowNetworkErrorDialog(delegate {
							mMode.Set(Mode.HTTP_LOADING);
						});
						return true;
					}

					// When "list" is missing, the previous page's data stays in place; "total_num"
					// is still read below.
					ArrayList jsonData = hash["list"] as ArrayList;
					if(jsonData != null)
					{
						int num = jsonData.Count;
						mMessagePanelData = new MessagePanelData[num];
						// Each row arrives as a positional array; column j is stored under
						// colStr[j], so the server's column order must match this list and every
						// row needs at least nine entries.
						string[] colStr = new string[] { "seq",
							"message_id",
							"message",
							"post_date",
							"public_id",
							"user_name",
							"user_image",
							"guild_name",
							"deletable"};
						int colNum = colStr.Length;
						for(int i=0; i<num; i++) {
							mMessagePanelData[i] = new MessagePanelData();
							ArrayList jsonP = jsonData[i] as ArrayList;
							Hashtable data = new Hashtable();
							for(int j=0; j<colNum; j++) {
								string key = colStr[j];
								data[key] = jsonP[j];
							}
							MessagePanelData.SetData(data, ref mMessagePanelData[i]);
						}
					}
					
					// "total_num" must be present and numeric; it is parsed from its string form.
					mTotaleMessageNum = int.Parse(hash["total_num"].ToString());
				}
				return true;
			});
			ServerManager.GetInstance().Request(module);
		}
		
		/// <summary>
		/// Every panel is hidden first, then the first n get data, a thumbnail, a height and a
		/// position before being shown again; the rest stay hidden.
		/// </summary>
		private void ShowList() {
			if(mMessagePanelComponents == null) {
				return;
			}
			int n = 0;
			if(mMessagePanelData != null) {
				n = mMessagePanelData.Length;
			}
			for(int i=0; i<PANEL_NUM; i++) {
				mMessagePanelComponents[i].gameObject.SetActive(false);
				if(i >= n) {
					continue;
				}
				mMessagePanelComponents[i].SetData(mMessagePanelData[i]);
				// The coroutine runs on the parent, so deactivating this panel does not stop the
				// thumbnail load.
				parent.StartCoroutine( parent.ShowThumbnail(mMessagePanelComponents[i].mTexCard, mMessagePanelData[i].mUserImage) );
				
				// The message area is the printed text height plus 38, at least 100: printed 40
				// gives 78, raised to 100; printed 120 gives 158.
				int h = (int)(mMessagePanelComponents[i].mLabelMessage.printedSize.y + 38);
				if(h < 100) {
					h = 100;
				}
				mMessagePanelComponents[i].mAreaMessage.height = h;
	
				if(i > 0) {
					// Each panel sits 145 below the bottom of the one above: previous at 0 with
					// height 100 puts this one at -245. The first panel keeps its position from
					// PlaceMessagePanel.
					float y = mMessagePanelComponents[i-1].transform.localPosition.y - mMessagePanelComponents[i-1].mAreaMessage.height - 145;
					Vector3 pos = mMessagePanelComponents[i].transform.localPosition;
					mMessagePanelComponents[i].transform.localPosition = new Vector3(pos.x, y, pos.z);
				}
				mMessagePanelComponents[i].gameObject.SetActive(true);
			}
			// With no messages the empty marker is shown and the background is sized as if the
			// first panel were the last one.
			if(n == 0) {
				mObjEmpty.gameObject.SetActive(true);
				AdjustBottom(1);
				mBtnPagePrev.gameObject.SetActive(false);
				mBtnPageNext.gameObject.SetActive(false);
				mLabelPager.gameObject.SetActive(false);
			} else {
				mObjEmpty.gameObject.SetActive(false);
				AdjustBottom(mMessagePanelData.Length);
				// The pager gets the total count and page size; with index 1 and five pages the
				// label reads "2 / 5".
				Pager.Pager pager = new Pager.Pager(mTotaleMessageNum, PANEL_NUM);
				pager.SetCurrentIndex(mCurrentPage);
				mBtnPagePrev.SetEnable(pager.ExistPrevPage());
				mBtnPageNext.SetEnable(pager.ExistNextPage());
				mBtnPagePrev.gameObject.SetActive(true);
				mBtnPageNext.gameObject.SetActive(true);
				mLabelPager.text = (mCurrentPage + 1).ToString() + " / " + pager.GetMaxPageNum();
				mLabelPager.gameObject.SetActive(true);
			}
			if(mForceScrollTop) {
				// The scroll view is looked up from the parent transform when needed, so this
				// object must sit under a UIScrollView.
				UIScrollView scrollView = NGUITools.FindInParents <UIScrollView> (transform.parent.gameObject);
				scrollView.ResetPosition();
				mForceScrollTop = false;
			}
			if(gameObject.activeSelf){
				StartCoroutine(ChangeLayerDelay(transform, 0, PANEL_NUM));
			}
		}
		
		/// <summary>
		/// Drops cached messages and redraws at once, hiding every panel; the next StartInit then
		/// fetches page 0.
		/// </summary>
		public void ClearListData() {
			mMessagePanelData = null;
			ShowList();
		}
		
		/// <summary>
		/// The owner texture is cleared before the new thumbnail loads, so the previous owner's
		/// image does not stay visible.
		/// </summary>
		public void SetThreadInfo(ThreadPanelData item) {
			mLabelTitle.text = item.mTitle;
			mLabelOwnerName.text = item.mOwnerName;
			mLabelGuildName.text = item.mOwnerGuild;
			mLabelLastDate.text = item.mLastDate;
			mLabelDescription.text = item.mDescription;
			mTexOwnerCard.mainTexture = null;
			parent.StartCoroutine( parent.ShowThumbnail(mTexOwnerCard, item.mOwnerImage) );

			mThreadOwnerID = item.mOwnerPublicID;
			// The owner name acts as a link only for other players' threads; the player's own name
			// is shown in red with the link off.
			if(item.mOwnerPublicID != GameContext.instance.mPlayerData.PublicId) {
				mLabelOwnerName.GetComponent<TextLinkAnchor>().SetEnable(true);
			} else {
				mLabelOwnerName.GetComponent<TextLinkAnchor>().SetEnable(false);
				mLabelOwnerName.color = Color.red;
			}
		}
		
		/// <summary>
		/// Passes the displayed title to the post panel and clears its input before switching to
		/// it.
		/// </summary>
		private void OnClickPost() {
			parent.mPanelCommentPost.SetThreadInfo(mLabelTitle.text);
			parent.mPanelCommentPost.ResetInput();
			parent.ShowCommentPost();
		}
		
		/// <summary>
		/// Reload keeps the current page but discards the data and scrolls to the top once the new
		/// page is shown.
		/// </summary>
		private void OnClickReload() {
			if(mMode.Get() != Mode.WAITING) return;
			
			mMessagePanelData = null;
			mForceScrollTop = true;
			mMode.Set(Mode.HTTP_LOADING);
		}
		
		private void OnClickPagerPrev() {
			if(mMode.Get() != Mode.WAITING) return;
			// The button's enable flag, set from the pager in ShowList, keeps the page index
			// within existing pages.
			if(!mBtnPagePrev.enable) {
				return;
			}
			mCurrentPage--;
			mForceScrollTop = true;
			mMode.Set(Mode.HTTP_LOADING);
		}
		
		private void OnClickPagerNext() {
			if(mMode.Get() != Mode.WAITING) return;
			if(!mBtnPageNext.enable) {
				return;
			}
			mCurrentPage++;
			mForceScrollTop = true;
			mMode.Set(Mode.HTTP_LOADING);
		}
		
		/// <summary>
		/// Button1 of the confirmation dialog starts the delete for this message ID.
		/// </summary>
		public void ShowDeleteMessageDialog( string messageID ) {
			CommonDialog.GetInstance().SetButton1_CallBack(delegate {
				SendDeleteRequest(messageID);
				return -1;
			});
			CommonDialog.ShowDialog(38);
		}
		
		/// <summary>
		/// Sends the thread and message IDs; a true "succeed" leads to a dialog whose button0
		/// clears both lists and reloads this page, a false one shows the dialog with replaced
		/// text.
		/// </summary>
		private void SendDeleteRequest(string messageID) {
			if(GameContext.instance == null || GameContext.instance.mSession == null) {
				return;
			}
			Hashtable loginHash = new Hashtable();	
			JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref loginHash);
			
			loginHash.Add("tid", parent.mThreadID);
			loginHash.Add("mid", messageID);
			
			loginHash = SessionData.SetMasterVersion(loginHash);
			string json = NetworkSecurity.JsonEncode( loginHash, Ralnezo.Security.Mode.X_OR );
			
			ServerModule module = new ServerModule("userBoard/messageDelete/" + json);
			module.SetCallBackOnLoadEnd((IServerModule im)=>{
				mMode.Set(Mode.WAITING); //NOTE 通信が終わったら「WAITING」にしとく
				ServerModule serverModule = im as ServerModule; 
				if (serverModule != null) {
					if(this == null) {
						return true;
					}
					if(parent.GetCurrentPanel () != UserBoardController.PANEL.THREAD_DETAIL) { //NOTE すでに違うパネルを見ているので何もしない 
						mMode.Proc();
						return true;
					}
					if(serverModule.Request.exception != null || ServerModule.isSuccess(serverModule) == false) {
						// Network and decode errors offer a retry that fetches the page again
						// through SendRequest rather than resending the delete.
						parent.ShowNetworkErrorDialog(delegate {
							SendRequest();
						});
						return true;
					}
					string json2 = serverModule.Request.response.Text;
					json2 = Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, json2 );
					AppDebug.Log(json2);

					Hashtable hash = NewJSON.JsonDecode( json2 ) as Hashtable;
					if(hash == null || hash.ContainsKey ("err")) {
						parent.ShowNetworkErrorDialog(delegate {
							SendRequest();
						});
						return true;
					}
					// "succeed" must be present and parse as a boolean.
					bool isSuccess = bool.Parse( hash["succeed"].ToString() );
					if(isSuccess == false) {
						if(hash.ContainsKey("err_msg")) {
							string errmsg = hash["err_msg"].ToString();
							Debug.Log(errmsg);
						}
						CommonDialog.GetInstance().SetOpeningCallBack( delegate ( ref string title, ref string contents, ref string button0, ref string button1, ref string button2  ) {
							contents = "削除できませんでした";
						});
						CommonDialog.ShowDialog(39);
						return true;
					}
					// Clearing the thread list data makes it fetch again on its next StartInit;
					// clearing this page's data and entering HTTP_LOADING reloads the current
					// page.
					CommonDialog.GetInstance().SetButton0_CallBack(delegate {
						parent.mPanelThreadList.ClearListData();
						mMessagePanelData = null;
						mMode.Set(Mode.HTTP_LOADING);
						return -1;
					});
					CommonDialog.ShowDialog(39);
				}
				return true;
			});
			mMode.Set(Mode.DELETING); //NOTE 「WAITING」以外で一旦止めておきたいのでここで「DELETING」にしとく
			ServerManager.GetInstance().Request(module);
		}
		
		/*************************************/
		public void OnClickShowOwnerProfile () 
		{
			// Same rule as the owner-name link in SetThreadInfo: the player's own profile is never
			// opened.
			if(mThreadOwnerID != GameContext.instance.mPlayerData.PublicId) {
				AnyoneProfileFloatPanel.GetInstance().SetPublicId(mThreadOwnerID);
				AnyoneProfileFloatPanel.GetInstance().Show();
			} else {
				Debug.Log("自分自身のプロフィールは見れないッス。");
			}
			
		}
		
		/// <summary>
		/// Waits for the given number of end-of-frame points, ten from both callers here, then
		/// moves the whole subtree to the new layer.
		/// </summary>
		public IEnumerator ChangeLayerDelay(Transform obj, int newLayer, int delayFrame)
		{
			int i=0;
			while(i < delayFrame){
				yield return new WaitForEndOfFrame();
				i++; 
			}
			ChangeLayerRecursive(obj, newLayer);
		}
		/// <summary>
		/// Depth-first over every descendant; a layer is written only where it differs.
		/// </summary>
		public void ChangeLayerRecursive(Transform obj, int newLayer)
		{	
			if(obj.gameObject.layer != newLayer){
				obj.gameObject.layer = newLayer;
			}

			int childNum = obj.childCount;
			if(childNum > 0)
			{
				for(int i = 0; i < childNum; i++)
				{
					ChangeLayerRecursive(obj.GetChild(i), newLayer);
				}
			}
		}
	}
	
}
