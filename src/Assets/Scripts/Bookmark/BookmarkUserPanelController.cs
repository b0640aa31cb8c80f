/*
 * Shows the signed-in player's bookmarked users as a paged list that slides in and out. Start
 * hides the UI, enters LOADING and requests the list from the server. The response callback stores
 * the records and switches to SCROLL_IN, whose handlers build the current page and play a tween.
 * Once OnFinishAnimation clears the tween flag the mode becomes WAITING, and only then do the
 * pager buttons take effect: they slide the page out, change the page index and enter SCROLL_OUT,
 * which rebuilds the page and slides it back in. Removing a bookmark sends a second request,
 * replaces the records and rebuilds the page.
 */
namespace BookmarkUser
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	public class BookmarkUserPanelController :BookmarkUserPanelInterface
	{
		private const int ITEMS_PER_PAGE = 10;
		public GameObject mBookmarkUserPanelPrefab;
		public GameObject mListHolder;
		public Transform mTopArea;
		public Transform mButtonArea;
		public ButtonToggleComponent mBtnPagePrev;
		public ButtonToggleComponent mBtnPageNext;
		public UILabel mLabelPager;
		public UILabel mLabelNum;
		public GameObject mEmptyObj;
		public GameObject mUserSearchRoot;
		/// <summary>
		/// One loader per distinct image name, shared by every row that shows that image; each one
		/// is released in OnDestroy.
		/// </summary>
		private Dictionary<string, AssetBundleManager.AssetBundleLoading> mAssetLoadList = new Dictionary<string, AssetBundleManager.AssetBundleLoading> ();
		/// <summary>
		/// Server-side bookmark limit from the "max" field, shown as the denominator of mLabelNum.
		/// </summary>
		private int mMaxNum;

		private Pager.Pager mPager;

		enum Mode
		{
			LOADING,
			SCROLL_IN,
			SCROLL_OUT,
			WAITING,
		}

		/// <summary>
		/// The per-mode handlers below (SCROLL_IN_Init, SCROLL_IN_Proc, SCROLL_OUT_Proc) are named
		/// after these Mode values; the remaining modes have no handler here.
		/// </summary>
		private Util.Mode<BookmarkUserPanelController, Mode> mMode;

		/// <summary>
		/// Zero-based page for the next CreatePanel; the pager clicks change it before the page is
		/// rebuilt.
		/// </summary>
		private int mNextShowPageIndex;

		/// <summary>
		/// Set by each Scroll method and cleared only by OnFinishAnimation; the SCROLL_IN and
		/// SCROLL_OUT handlers wait on it.
		/// </summary>
		private bool mIsTweenAnimation = false;
		/// <summary>
		/// Chooses the entry side for the next page: true after Next, false after Prev.
		/// </summary>
		private bool mIsScrollInFromRight = true;

		void Start ()
		{
			// If the asset bundles are not ready, mMode stays null, so Update does nothing and the
			// panel never loads.
			if (!MonoBehaviourSingleton<AssetBundleManager>.IsInstance () || !AssetBundleManager.Ready ()) {
				return;
			}
			mTopArea.gameObject.SetActive (false);
			mButtonArea.gameObject.SetActive (false);
			mBtnPagePrev.SetEnable (false);
			mBtnPageNext.SetEnable (false);
			mLabelPager.gameObject.SetActive (false);
			mEmptyObj.SetActive (false);

			mNextShowPageIndex = 0;

			mMode = new Util.Mode<BookmarkUserPanelController, Mode> (this);

			mMode.Set (Mode.LOADING);

			LoadData ();
		}

		void Update ()
		{
			if (mMode != null) {
				mMode.Proc ();
			}
		}

		public void OnDestroy ()
		{
			this.StopAllCoroutines ();
			// Releases each loader that ShowThumbnail added, so the bundles are not held after the
			// panel is gone.
			foreach (string filepath in mAssetLoadList.Keys) {
				AssetBundleManager.Release (mAssetLoadList [filepath]);
			}
			mAssetLoadList.Clear ();
			GreetingDialog.ForceDestroy ();
		}

		private void SCROLL_IN_Init ()
		{
			CreatePanel ();
			if (mIsScrollInFromRight) {
				ScrollInFromRight ();
			} else {
				ScrollInFromLeft ();
			}
		}

		private void SCROLL_IN_Proc ()
		{
			if (!mIsTweenAnimation) {
				mMode.Set (Mode.WAITING);
			}
		}

		private void SCROLL_OUT_Proc ()
		{
			if (!mIsTweenAnimation) {
				// Old rows are destroyed only after the slide-out has finished, so they stay
				// visible while they move off screen.
				ClearPanel ();
				mMode.Set (Mode.SCROLL_IN);
			}
		}

		private void LoadData ()
		{
			if (GameContext.instance == null || GameContext.instance.mSession == null) {
				return;
			}

			Hashtable hash = new Hashtable ();
			JsonConverter.ToJsonFiled (GameContext.instance.mSession, ref hash);
			// The session fields plus the master version are encoded into the URL path of the
			// request.
			hash = SessionData.SetMasterVersion (hash);
			string param = NetworkSecurity.JsonEncode (hash, Ralnezo.Security.Mode.X_OR);

			ServerModule api = new ServerModule ("userBookmarkList/" + param);

			api.SetCallBackOnLoadEnd ((IServerModule im) => {
				ServerModule sm = im as ServerModule;
				if (sm != null) {
					//何かの理由で破棄されていたら終了
					if (this == null) {
						return true;
					}

					if (sm.Request.exception != null || !ServerModule.isSuccess (sm)) {
						ShowNetworkErrorDialog ();
						return true;
					}

					string jsonString = sm.Request.response.Text;
					jsonString = Ralnezo.Security.decrypt (Ralnezo.Security.Mode.X_OR, jsonString, null);
					AppDebug.Log (jsonString);

					Hashtable ht = Dorbetor.NewJSON.JsonDecode (jsonString) as Hashtable;
					if (ht == null || (ht.ContainsKey ("err") && ht ["err"] != null)) {
						ShowNetworkErrorDialog ();
						return true;
					}
					
					ArrayList bookmarklist = ht ["list"] as ArrayList;
					
					// If the response has no "list" array, the previous records are kept.
					if (bookmarklist != null) {
						int numLeague = bookmarklist.Count;
						this.mBookmarkedUserData = new BookmarkedUserData[numLeague];
						for (int i = 0; i < bookmarklist.Count; i++) {
							this.mBookmarkedUserData [i] = new BookmarkedUserData ();
							BookmarkedUserData.SetData (bookmarklist [i] as Hashtable, ref this.mBookmarkedUserData [i]);
						}
					}
					Debug.Log (mBookmarkedUserData);
					// Copies the limit and the current count into the player data; "max" is
					// expected in every successful response.
					mMaxNum = int.Parse (ht ["max"].ToString ());
					GameContext.instance.mPlayerData.BookMarkNumMaxTempraly = mMaxNum;
					if (this.mBookmarkedUserData != null) {
						GameContext.instance.mPlayerData.BookMarkNumTempraly = this.mBookmarkedUserData.Length;
					}
					
					mMode.Set (Mode.SCROLL_IN);
				}
				
				return true;
				
			});
			
			MonoBehaviourSingleton<ServerManager>.GetInstance ().Request (api);
		}

		private void ClearPanel ()
		{
			// Collects every row under the list holder so that the next CreatePanel starts from an
			// empty list.
			BookmarkedUserPanelComponent[] panels = mListHolder.GetComponentsInChildren<BookmarkedUserPanelComponent> ();
			for (int i = 0; i < panels.Length; i++) {
				Object.Destroy (panels [i].gameObject);
				panels [i] = null;
			}
			UIScrollView sv = NGUITools.FindInParents<UIScrollView> (this.transform.parent.gameObject);
			sv.ResetPosition ();
		}

		private void CreatePanel ()
		{

			// An empty list shows only mEmptyObj and leaves the pager state untouched.
			if (mBookmarkedUserData.Length == 0) {
				Debug.Log ("リストが空です。");
				mEmptyObj.SetActive (true);
				mTopArea.gameObject.SetActive (false);
				mButtonArea.gameObject.SetActive (false);
				return;
			}

			mPager = null;
			mPager = new Pager.Pager (mBookmarkedUserData.Length, ITEMS_PER_PAGE);
			// The index is read back so that mNextShowPageIndex follows whatever page the Pager
			// accepted.
			mPager.SetCurrentIndex (mNextShowPageIndex);
			mNextShowPageIndex = mPager.GetCurrentIndex ();

			// The end position is inclusive, for example start 20 and end 22 give 3 rows.
			int CurrentPageItems = mPager.GetCurrentEndPos () - mPager.GetCurrentStartPos () + 1;

			for (int c = 0; c < CurrentPageItems; c++) {
				int PanelArrayFocus = mPager.GetCurrentStartPos () + c;
				GameObject parts = Instantiate (mBookmarkUserPanelPrefab) as GameObject;

				BookmarkedUserPanelComponent bupc = parts.GetComponent<BookmarkedUserPanelComponent> ();
				
				bupc.SetData (mBookmarkedUserData [PanelArrayFocus]);
				bupc.parentObj = this;

				StartCoroutine (ShowThumbnail (bupc, mBookmarkedUserData [PanelArrayFocus].mUserImage));

				parts.transform.parent = mListHolder.transform;
				// Rows are 257 units apart, starting at -64, so row 2 sits at y = -578.
				parts.transform.localPosition = new Vector3 (0.0f, -257 * c - 64, 0.0f);

			}
			mLabelNum.text = mBookmarkedUserData.Length + " / " + mMaxNum;
			mTopArea.gameObject.SetActive (true);
			// For 3 rows the buttons go to -257*3 - 64 - 50 = -885, just below the last row.
			mButtonArea.localPosition = new Vector3 (0.0f, -257 * (CurrentPageItems) - 64 - 50, 0.0f);
			mButtonArea.gameObject.SetActive (true);
			mBtnPagePrev.SetEnable (mPager.ExistPrevPage ());
			mBtnPageNext.SetEnable (mPager.ExistNextPage ());
			mLabelPager.text = (mNextShowPageIndex + 1) + " / " + mPager.GetMaxPageNum () + " ページ";
			mLabelPager.gameObject.SetActive (true);
			// For 3 rows the holder is resized to 257*3 + 64 + 200 = 1035.
			GameContext.instance.getMainScreenScript ().mPanelHolderScript.resizePanel (257 * (CurrentPageItems) + 64 + 200);
		}
		
		/// <summary>
		/// Waits for the bundle system, starts at most one load for each image name, then polls
		/// every frame until that load is finished before setting the row's texture.
		/// </summary>
		private IEnumerator ShowThumbnail (BookmarkedUserPanelComponent bupc, string cardImage)
		{
			while (!AssetBundleManager.Ready()) {
				yield return new WaitForEndOfFrame ();
			}
			if (!mAssetLoadList.ContainsKey (cardImage)) {
				mAssetLoadList.Add (cardImage, _Card.CardData.GetSmallCardAssetLoader (cardImage));
				AssetBundleManager.LoadStart<GameObject> (mAssetLoadList [cardImage]);
			}
			while (!AssetBundleManager.IsLoaded(mAssetLoadList [cardImage])) {
				yield return new WaitForEndOfFrame ();
			}
			Texture2D tex = AssetBundleManager.GetObject<Texture2D> (mAssetLoadList [cardImage]);
			bupc.mUserImage.mainTexture = tex;
		}

		public void ScrollInFromRight ()
		{
			mIsTweenAnimation = true;
			// Each Scroll method reuses the single TweenPosition on the list holder, so starting a
			// new slide replaces the one before it; 640 is the horizontal offset used for a fully
			// off-screen position.
			TweenPosition tp = mListHolder.GetComponent<TweenPosition> ();
			tp.ResetToBeginning ();
			tp.from = new Vector3 (640.0f, 0.0f, 0.0f);
			tp.to = new Vector3 (0.0f, 0.0f, 0.0f);
			tp.PlayForward ();
		}

		public void ScrollOutToRight ()
		{
			mIsTweenAnimation = true;
			TweenPosition tp = mListHolder.GetComponent<TweenPosition> ();
			tp.ResetToBeginning ();
			tp.from = new Vector3 (0.0f, 0.0f, 0.0f);
			tp.to = new Vector3 (640.0f, 0.0f, 0.0f);
			tp.PlayForward ();
		}

		public void ScrollInFromLeft ()
		{
			mIsTweenAnimation = true;
			TweenPosition tp = mListHolder.GetComponent<TweenPosition> ();
			tp.ResetToBeginning ();
			tp.from = new Vector3 (-640.0f, 0.0f, 0.0f);
			tp.to = new Vector3 (0.0f, 0.0f, 0.0f);
			tp.PlayForward ();
		}

		public void ScrollOutToLeft ()
		{
			mIsTweenAnimation = true;
			TweenPosition tp = mListHolder.GetComponent<TweenPosition> ();
			tp.ResetToBeginning ();
			tp.from = new Vector3 (0.0f, 0.0f, 0.0f);
			tp.to = new Vector3 (-640.0f, 0.0f, 0.0f);
			tp.PlayForward ();
		}

		public void OnFinishAnimation ()
		{
			mIsTweenAnimation = false;
		}

		private void ScrollIn ()
		{
			TweenPosition tp = mListHolder.GetComponent<TweenPosition> ();
			tp.ResetToBeginning ();
			tp.PlayForward ();
		}

		private void ScrollOut ()
		{
			TweenPosition tp = mListHolder.GetComponent<TweenPosition> ();
			tp.ResetToBeginning ();
			tp.PlayForward ();
		}

		public void OnClickPagerPrev ()
		{
			// Clicks are ignored while a page is loading or animating, and also when the pager has
			// disabled the button.
			if (mMode.Get () == Mode.WAITING && mBtnPagePrev.enable) {
				mIsScrollInFromRight = false;
				// The current page leaves to the right and the previous one enters from the left.
				ScrollOutToRight ();
				mNextShowPageIndex--;
				
				mMode.Set (Mode.SCROLL_OUT);
			}
		}

		public void OnClickPagerNext ()
		{
			if (mMode.Get () == Mode.WAITING && mBtnPageNext.enable) {
				mIsScrollInFromRight = true;
				ScrollOutToLeft ();
				mNextShowPageIndex++;
				mMode.Set (Mode.SCROLL_OUT);
			}
		}

		public override void OpenSendGreetingDialog (string publicID)
		{
			GreetingDialog.GetInstance ().ShowDialog (publicID);
		}

		public override void OpenRemoveDialog (string publicID, string userName)
		{
			// The dialog text is formatted with the user name as {0} before it opens; confirming
			// with button 1 runs DoRemove.
			CommonDialog.GetInstance ().SetOpeningCallBack (
				delegate(ref string title, ref string contents, ref string button0, ref string button1, ref string button2) {
					contents = string.Format(contents, userName);
				});
			CommonDialog.GetInstance ().SetButton1_CallBack (delegate() {
				DoRemove(publicID, userName);
				return -1;
			});
			CommonDialog.ShowDialog (115);
		}

		void DoRemove (string publicID, string userName)
		{
			if (GameContext.instance == null || GameContext.instance.mSession == null) {
				return;
			}
			
			Hashtable hash = new Hashtable ();
			JsonConverter.ToJsonFiled (GameContext.instance.mSession, ref hash);
			// The removed user's public id is added to the session fields before the master
			// version is set.
			hash.Add("pid", publicID);
			hash = SessionData.SetMasterVersion (hash);
			string param = NetworkSecurity.JsonEncode (hash, Ralnezo.Security.Mode.X_OR);
			
			ServerModule api = new ServerModule ("removeUserBookmark/" + param);
			
			api.SetCallBackOnLoadEnd ((IServerModule im) => {
				ServerModule sm = im as ServerModule;
				if (sm != null) {
					//何かの理由で破棄されていたら終了
					if (this == null) {
						return true;
					}
					
					if (sm.Request.exception != null || !ServerModule.isSuccess (sm)) {
						ShowNetworkErrorDialog ();
						return true;
					}
					
					string jsonString = sm.Request.response.Text;
					jsonString = Ralnezo.Security.decrypt (Ralnezo.Security.Mode.X_OR, jsonString, null);
					AppDebug.Log (jsonString);
					
					Hashtable ht = Dorbetor.NewJSON.JsonDecode (jsonString) as Hashtable;
					if (ht == null || ht.ContainsKey ("err")) {
						ShowNetworkErrorDialog ();
						return true;
					}
					
					// A response without an "err" key must still carry "succeed"; false logs
					// "err_msg" and shows the error dialog.
					bool result = bool.Parse (ht ["succeed"].ToString ());
					if (!result) {
						Debug.Log (ht ["err_msg"].ToString ());
						ShowNetworkErrorDialog ();
						return true;
					}
					
					ArrayList bookmarklist = ht ["list"] as ArrayList;
					
					if (bookmarklist != null) {
						int numLeague = bookmarklist.Count;
						this.mBookmarkedUserData = new BookmarkedUserData[numLeague];
						for (int i = 0; i < bookmarklist.Count; i++) {
							this.mBookmarkedUserData [i] = new BookmarkedUserData ();
							BookmarkedUserData.SetData (bookmarklist [i] as Hashtable, ref this.mBookmarkedUserData [i]);
						}
					}
					Debug.Log (mBookmarkedUserData);

					// The confirmation waits until the current dialog has finished, while the list
					// is rebuilt at once on the same page index.
					StartCoroutine (ShowDialogWithWait (delegate() {
						CommonDialog.GetInstance ().SetOpeningCallBack (
						delegate(ref string title, ref string contents, ref string button0, ref string button1, ref string button2) {
							contents = string.Format(contents, userName);
						});
						CommonDialog.ShowDialog (116);
					}));
					this.ClearPanel();
					this.CreatePanel();
				}
				
				return true;
				
			});
			
			MonoBehaviourSingleton<ServerManager>.GetInstance ().Request (api);
		}

		private IEnumerator ShowDialogWithWait (VoidDelegate callback)
		{
			// Polls until the running dialog has closed, then waits one more frame before invoking
			// the callback.
			while (CommonDialog.GetInstance ().IsExec()) {
				yield return new WaitForEndOfFrame ();
			}
			yield return new WaitForEndOfFrame ();
			callback();
		}

		private void ShowNetworkErrorDialog ()
		{
			// Button 0 registers LoadData as the next callback, so dismissing the error reloads
			// the whole list, even when a removal failed.
			CommonDialog.GetInstance ().SetButton0_CallBack (delegate() {
				CommonDialog.GetInstance ().SetNextCallBack (delegate() {
					LoadData ();
				});
				
				return -1;
			});
			CommonDialog.ShowDialog (157);
		}

		public void UserSearchClick ()
		{
			if (mUserSearchRoot != null) {
				// Both transforms are found by fixed child paths under the panel holder.
				Transform fromTabObjectTransform = GameContext.instance.getMainScreenScript ().mPanelHolderScript.gameObject.transform.FindChild("MenuHolder/Tab06");
				Transform toPanelTransform = GameContext.instance.getMainScreenScript ().mPanelHolderScript.gameObject.transform.FindChild("SubHolder/UserSearchHolder");
				GameContext.instance.getMainScreenScript ().mPanelHolderScript.jumpPanelFromTo (fromTabObjectTransform, toPanelTransform);
			}
		}
	}
}
