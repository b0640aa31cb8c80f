/*
 * Lists one page of up to ten threads, either the latest threads or a history list, chosen by the
 * numeric show mode sent as "md". A mode machine drives it: HTTP_LOADING sends the request and, on
 * leaving, fills a fixed set of panels, and the server callback returns to WAITING, the only mode
 * that accepts clicks. The show mode, page index and fetched thread rows are shared by the click
 * handlers, the callback and ShowList, and thread panels look their row up here by ID when
 * clicked.
 */
using UnityEngine;
using System.Collections;
using Dorbetor;
using Ionic.Zlib;
using Pager;
using Ralnezo;

namespace UserBoard
{
	public class ThreadListController : MonoBehaviour
	{
		/*****************************/
		public UserBoardController parent;
		/// <summary>
		/// Instantiated ten times in PlaceThreadPanel; each copy must carry a ThreadPanelComponent.
		/// </summary>
		public GameObject mThreadPanelPrefab;
		public GameObject mListArea;
		/// <summary>
		/// Moved by AdjustBottom to sit just below the last visible thread panel.
		/// </summary>
		public GameObject mBottomArea;
		public ButtonToggleComponent mBtnLatest;
		public ButtonToggleComponent mBtnHistory;
		public ButtonToggleComponent mBtnPagePrev;
		public ButtonToggleComponent mBtnPageNext;
		public UILabel mLabelPager;
		public GameObject mObjEmpty;
		/*****************************/
		private const int PANEL_NUM = 10;
		/*****************************/

		private ShowMode mShowMode = ShowMode.LATEST;

		private ThreadPanelComponent[] mThreadPanelComponents;
		/// <summary>
		/// Rows of the current page; null means not loaded, which makes StartInit fetch again.
		/// </summary>
		private ThreadPanelData[] mThreadPanelData;

		private int mCurrentPage;
		private int mTotaleThreadNum;
		
		private bool mForceScrollTop = false;
		
		private enum Mode {
			INITIALIZE,
			HTTP_LOADING,
			WAITING
		};
		
		/// <summary>
		/// These numeric values are what the server receives as "md".
		/// </summary>
		private enum ShowMode {
			LATEST = 1,
			HISTORY = 2,
		};
		
		private Util.Mode<ThreadListController, ThreadListController.Mode> mMode;
		
		/*****************************/
		private void Awake() {
			Debug.Log("ThreadListController::Awake");
			PlaceThreadPanel();
			mMode = new Util.Mode<ThreadListController, ThreadListController.Mode>(this);
			mMode.Set(Mode.INITIALIZE);
			mShowMode = ShowMode.LATEST;
			mCurrentPage = 0;
		}
		
		/// <summary>
		/// With no cached rows it returns to the latest list at page 0 and loads; otherwise it
		/// keeps mode, page and rows and only waits.
		/// </summary>
		public void StartInit() {
			Debug.Log("ThreadListController::StartInit");
			if(mThreadPanelData == null) {
				mShowMode = ShowMode.LATEST;
				mCurrentPage = 0;
				mTotaleThreadNum = 0;
				Initialize();
				mMode.Set(Mode.HTTP_LOADING);
			} else {
				mMode.Set(Mode.WAITING);
			}
		}
		
		/*****************************/
		private void Update() {
			if(mMode != null) {
				mMode.Proc();
			}
		}
		
		/*****************************/
		private void HTTP_LOADING_Init() {
			SendRequest();
		}
	
		private void HTTP_LOADING_Term() {
			ShowList();
		}
		
		private void PlaceThreadPanel() {
			if(mThreadPanelComponents != null) {
				return;
			}
			mThreadPanelComponents = new ThreadPanelComponent[PANEL_NUM];
			for(int i=0; i<PANEL_NUM; i++) {
				GameObject obj = Instantiate(mThreadPanelPrefab) as GameObject;
				obj.SetActive(false);
				mThreadPanelComponents[i] = obj.GetComponent<ThreadPanelComponent>();
				mThreadPanelComponents[i].parent = parent;
				obj.transform.parent = mListArea.transform;
				// Panels are a fixed 115 apart, starting 50 below the list top: panel 9 sits at
				// -1085.
				obj.transform.localPosition = new Vector3(0, -115*i - 50, -10);
			}
		}
		
		private void AdjustBottom(int n) {
			Vector3 pos = mBottomArea.transform.localPosition;
			// The bottom area sits 130 below the list top plus 115 per panel: n 10 gives -1280 and
			// n 1 gives -245, below panel 0 at -50.
			pos.y = -115*n - 130;
			mBottomArea.transform.localPosition = pos;
		}

		private void Initialize() {
			// Before data arrives the bottom is placed as for a full page, and the button of the
			// active show mode is disabled so it cannot be chosen again.
			AdjustBottom(PANEL_NUM);
			mBtnLatest.SetEnable(mShowMode != ShowMode.LATEST);
			mBtnHistory.SetEnable(mShowMode != ShowMode.HISTORY);
			mBtnPagePrev.SetEnable(false);
			mBtnPageNext.SetEnable(false);
			mObjEmpty.gameObject.SetActive(false);
		}
		
		private void SendRequest() {
			// Without a session no request goes out and the mode stays HTTP_LOADING, so clicks
			// keep being ignored.
			if(GameContext.instance == null || GameContext.instance.mSession == null) {
				Debug.Log("error!");
				return;
			}
			Hashtable loginHash = new Hashtable();	
			JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref loginHash);
			
			loginHash.Add ("md", (int)mShowMode);
			loginHash.Add ("sz", PANEL_NUM);
			loginHash.Add ("p", mCurrentPage);
						
			loginHash = SessionData.SetMasterVersion(loginHash);
			string json = NetworkSecurity.JsonEncode( loginHash, Ralnezo.Security.Mode.X_OR );
			
			ServerModule module = new ServerModule("userBoard/threadList/" + json);
			
			module.SetCallBackOnLoadEnd((IServerModule im)=>{

				mMode.Set(Mode.WAITING); //NOTE 通信が終わったら「WAITING」にしとく
				ServerModule serverModule = im as ServerModule; 
				if (serverModule != null) {
					// A destroyed component compares equal to null in Unity, so a late reply is
					// dropped.
					if(this == null) {
						return true;
					}
					if(serverModule.Request.exception != null || ServerModule.isSuccess(serverModule) == false) {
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
					
					// When "list" is missing, the previous rows stay; "total_num" is still read
					// below.
					ArrayList jsonData = hash["list"] as ArrayList;
					if(jsonData != null)
					{
						int num = jsonData.Count;
						mThreadPanelData = new ThreadPanelData[num];
						// Each row is a positional array mapped column by column onto these keys,
						// so the server's order must match and each row needs at least nine
						// entries.
						string[] colStr = new string[] { "thread_id",
							"title",
							"description",
							"mes_num",
							"last_date",
							"owner_id",
							"owner_name",
							"owner_image",
							"owner_guild"};
						int colNum = colStr.Length;
						for(int i=0; i<num; i++) {
							mThreadPanelData[i] = new ThreadPanelData();
							ArrayList jsonP = jsonData[i] as ArrayList;
							Hashtable data = new Hashtable();
							for(int j=0; j<colNum; j++) {
								string key = colStr[j];
								data[key] = jsonP[j];
							}
							ThreadPanelData.SetData(data, ref mThreadPanelData[i]);
						}
					}
					
					mTotaleThreadNum = int.Parse(hash["total_num"].ToString());
				}
				return true;
			});
			ServerManager.GetInstance().Request(module);
		}
		
		/// <summary>
		/// Every panel is hidden first and only the first n are filled and shown again.
		/// </summary>
		private void ShowList() {
			int n = 0;
			if(mThreadPanelData != null) {
				n = mThreadPanelData.Length;
			}
			for(int i=0; i<PANEL_NUM; i++) {
				mThreadPanelComponents[i].gameObject.SetActive(false);
				if(i >= n) {
					continue;
				}
				mThreadPanelComponents[i].SetData(mThreadPanelData[i]);
				mThreadPanelComponents[i].gameObject.SetActive(true);
			}
			
			mBtnLatest.SetEnable(mShowMode != ShowMode.LATEST);
			mBtnHistory.SetEnable(mShowMode != ShowMode.HISTORY);
			if(n == 0) {
				mObjEmpty.gameObject.SetActive(true);
				AdjustBottom(1);
				mBtnPagePrev.gameObject.SetActive(false);
				mBtnPageNext.gameObject.SetActive(false);
			} else {
				mObjEmpty.gameObject.SetActive(false);
				AdjustBottom(mThreadPanelData.Length);
				// The pager decides from the total count and page size whether the previous and
				// next buttons are enabled.
				Pager.Pager pager = new Pager.Pager(mTotaleThreadNum, PANEL_NUM);
				pager.SetCurrentIndex(mCurrentPage);
				mBtnPagePrev.SetEnable(pager.ExistPrevPage());
				mBtnPageNext.SetEnable(pager.ExistNextPage());
				mBtnPagePrev.gameObject.SetActive(true);
				mBtnPageNext.gameObject.SetActive(true);
			}
			if(mForceScrollTop) {
				UIScrollView scrollView = NGUITools.FindInParents <UIScrollView> (transform.parent.gameObject);
				scrollView.ResetPosition();
				mForceScrollTop = false;
			}
			parent.GetComponent<BoxCollider>().enabled = false;
			parent.GetComponent<BoxCollider>().enabled = true;
		}
		
		/// <summary>
		/// Also called from the detail view after a delete, so the next StartInit fetches again.
		/// </summary>
		public void ClearListData() {
			Debug.Log("ThreadListController::ClearListData");
			mThreadPanelData = null;
			ShowList();
		}
		
		/// <summary>
		/// Linear search over the current page; returns null when no row has that ID and expects
		/// rows to be loaded.
		/// </summary>
		public ThreadPanelData GetThreadDataByThreadID(int threadID) {
			for(int i=0;i<mThreadPanelData.Length;i++){
				if(mThreadPanelData[i].mThreadID == threadID) {
					return mThreadPanelData[i];
				}
			}
			return null;
		}
		
		/*****************************/
		private void OnClickPagerPrev() {
			if(mMode.Get() != Mode.WAITING) return;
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
		
		private void OnClickShowLatest() {
			if(mMode.Get() != Mode.WAITING) return;
			if(!mBtnLatest.enable) {
				return;
			}
			
			// ClearListData runs ShowList, which applies and clears the scroll flag set just
			// above; Initialize then disables paging before the request starts.
			mShowMode = ShowMode.LATEST;
			mCurrentPage = 0;
			mForceScrollTop = true;
			ClearListData();
			Initialize();
			mMode.Set(Mode.HTTP_LOADING);
		}
		
		private void OnClickShowHistory() {
			if(mMode.Get() != Mode.WAITING) return;
			if(!mBtnHistory.enable) {
				return;
			}
			mShowMode = ShowMode.HISTORY;
			mCurrentPage = 0;
			mForceScrollTop = true;
			ClearListData();
			Initialize();
			mMode.Set(Mode.HTTP_LOADING);
		}
	}
	
}
