/*
 * Drives the user board screen, which is a set of six sibling panels (thread list, thread create
 * and its confirm, thread detail, comment post and its confirm), of which only one is shown at a
 * time inside a sliding holder. Each Show* call records the target in mPanel and starts a
 * SCROLL_OUT phase. Update runs mMode every frame, and the phases advance only once
 * mIsTweenAnimation is cleared: slide out to the left, swap panels in SwitchPanel, slide in from
 * the right, then wait. SwitchPanel also sets mBackPanelTo, which the back button in the tab panel
 * uses to step back one panel. The agreement web view is opened and closed here, and card
 * thumbnails loaded for the panels are cached and released on destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Greeting;
using _Card;
using UserInfo;
using Network;
using Network.Exception;
using MobileSecurityData;

namespace UserBoard {
	public class UserBoardController : MonoBehaviour {

		/// <summary>
		/// Returns the panel that is requested or on screen; during a scroll-out it already names
		/// the incoming panel.
		/// </summary>
		public PANEL GetCurrentPanel() {
			return mPanel;
		}

		public ThreadListController mPanelThreadList;
		public ThreadCreateController mPanelThreadCreate;
		public ThreadCreateConfirmControl mPanelThreadCreateConfirm;
		public ThreadDetailController mPanelThreadDetail;
		public CommentPostController mPanelCommentPost;
		public CommentPostConfirmController mPanelCommentPostConfirm;

		public void ShowThreadList() {
			mPanel = PANEL.THREAD_LIST;
			mMode.Set( Mode.SCROLL_OUT );
		}

		public void ShowThreadCreate() {
			mPanel = PANEL.THREAD_CREATE;
			mMode.Set( Mode.SCROLL_OUT );
			// Clears the create form each time it is entered, including when stepping back to it
			// from its confirm panel.
			mPanelThreadCreate.ResetInput();
		}

		public void ShowThreadCreateConfirm() {
			mPanel = PANEL.THREAD_CREATE_CONFIRM;
			mMode.Set( Mode.SCROLL_OUT );
		}

		public void ShowThreadDetail() {
			mPanel = PANEL.THREAD_DETAIL;
			mMode.Set( Mode.SCROLL_OUT );
		}

		public void ShowCommentPost() {
			mPanel = PANEL.COMMENT_POST;
			mMode.Set( Mode.SCROLL_OUT );
		}

		public void ShowCommentPostConfirm() {
			mPanel = PANEL.COMMENT_POST_CONFIRM;
			mMode.Set( Mode.SCROLL_OUT );
		}

		private PANEL mPanel;
		/// <summary>
		/// Where the back button leads from the current panel; PANEL.NULL means leave the board for
		/// the menu. SwitchPanel reassigns it on every switch.
		/// </summary>
		private PANEL mBackPanelTo;

		private UserBoardTabPanelScript mObjTabPanel;

		/// <summary>
		/// Loaders keyed by card image name, shared by every ShowThumbnail call so each image is
		/// loaded once; OnDestroy releases all of them.
		/// </summary>
		private Dictionary< string, AssetBundleManager.AssetBundleLoading > mAssetLoadList = new Dictionary< string, AssetBundleManager.AssetBundleLoading >();

		public void OnClickRev() {
			Debug.Log( "OnClickRev" );
			// While the web view is open this object is inactive, so the back press only closes
			// the view and reactivates the board, with no panel change.
			if ( mInitWeb ) {
				// ww.init 完了後の終了通知よりも帰ってきたアニメーションが先に終わり
				// unity 上で click したのが send されてしまうのを回避する
				this.gameObject.SetActive( true );
				EndWeb();
				return;
			}

			if ( mBackPanelTo != PANEL.NULL ) {
				mPanel = mBackPanelTo;
				mMode.Set( Mode.SCROLL_OUT );
			} else {
				// 掲示板一覧の手前まで戻る
				GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel( PanelState._Stat._Menu );
			}
		}

		private void OnClickHelp() {
			Debug.Log( "OnClickHelp" );
		}

		/// <summary>
		/// Created in Start only after the tab panel is found; until then it is null, and Update
		/// skips it.
		/// </summary>
		private Util.Mode< UserBoardController , Mode > mMode;
		private bool mIsTweenAnimation;
		[HideInInspector]
		public int mThreadID;


		void Start() {

			// Removes a spacer object from the main grid, if present, before the board lays itself
			// out.
			UIGrid_bis grid = GameContext.instance.getMainScreenScript().mUIGrid_bis;
			var space = grid.transform.FindChild( "PanelSpacePrefab" );
			if ( space != null ) {
				Destroy( space.gameObject );
			}

			mObjTabPanel = GameContext.instance.getMainScreenScript().mFrontTopPanel.FindChild( "TabHolder" ).GetComponentInChildren< UserBoardTabPanelScript >();
			if ( mObjTabPanel == null ) {
				Debug.Log( "not found UserBoardTabPanelScript" );
				// Leaving here skips creating mMode, so the board never animates or switches
				// panels.
				return;
			}
			mObjTabPanel.SetRevButtonCallback( this.OnClickRev );

			mPanel = PANEL.THREAD_LIST;
			mBackPanelTo = PANEL.NULL;
			mMode = new Util.Mode< UserBoardController , Mode >( this );
			mMode.Set( Mode.INIT );

			// 最初のパネルを指定する
			SwitchPanel();
		}

		void Update() {
			if ( mMode != null ) {
				mMode.Proc();
			}
		}

		void OnDestroy() {
			StopAllCoroutines();
			foreach ( var list in mAssetLoadList ) {
				AssetBundleManager.Release( list.Value );
			}
			mAssetLoadList.Clear();
			// Closes any open web view so it does not outlive the board.
			EndWeb();
		}

		private void SCROLL_IN_Init() {
			ScrollInFromRight();
		}

		private void SCROLL_IN_Proc() {
			// The slide-in is finished once OnFinishAnimation clears the flag; the board then
			// idles in WAITING.
			if ( !mIsTweenAnimation ) {
				mMode.Set( Mode.WAITING );
			}
		}

		private void SCROLL_OUT_Init() {
			ScrollOutToLeft();
		}

		private void SCROLL_OUT_Proc() {
			// Panels are swapped only after the old one has fully slid out, so the change is never
			// visible. The slide-in then starts from the right.
			if ( !mIsTweenAnimation ) {
				SwitchPanel();
				mMode.Set( Mode.SCROLL_IN );
			}
		}

		// パネルを切り替える
		// アニメーションはしない
		private void SwitchPanel() {
			string tab_name = string.Empty;
			// Each case turns on exactly one panel and sets the back target. Back chain: create
			// confirm to create, then to list; comment confirm to comment post, then to detail,
			// then to list; list to menu. Only the list and detail panels are told to StartInit,
			// which reloads their content on every visit.
			switch ( mPanel ) {
			case PANEL.THREAD_LIST:
				mPanelThreadList.gameObject.SetActive( true );
				mPanelThreadCreate.gameObject.SetActive( false );
				mPanelThreadCreateConfirm.gameObject.SetActive( false );
				mPanelThreadDetail.gameObject.SetActive( false );
				mPanelCommentPost.gameObject.SetActive( false );
				mPanelCommentPostConfirm.gameObject.SetActive( false );
				tab_name = "漢達の掲示板";
				mBackPanelTo = PANEL.NULL;
				mPanelThreadList.StartInit();
				break;
			case PANEL.THREAD_CREATE:
				mPanelThreadList.gameObject.SetActive( false );
				mPanelThreadCreate.gameObject.SetActive( true );
				mPanelThreadCreateConfirm.gameObject.SetActive( false );
				mPanelThreadDetail.gameObject.SetActive( false );
				mPanelCommentPost.gameObject.SetActive( false );
				mPanelCommentPostConfirm.gameObject.SetActive( false );
				tab_name = "新規トピック作成";
				mBackPanelTo = PANEL.THREAD_LIST;
				break;
			case PANEL.THREAD_CREATE_CONFIRM:
				mPanelThreadList.gameObject.SetActive( false );
				mPanelThreadCreate.gameObject.SetActive( false );
				mPanelThreadCreateConfirm.gameObject.SetActive( true );
				mPanelThreadDetail.gameObject.SetActive( false );
				mPanelCommentPost.gameObject.SetActive( false );
				mPanelCommentPostConfirm.gameObject.SetActive( false );
				tab_name = "投稿確認";
				mBackPanelTo = PANEL.THREAD_CREATE;
				break;
			case PANEL.THREAD_DETAIL:
				mPanelThreadList.gameObject.SetActive( false );
				mPanelThreadCreate.gameObject.SetActive( false );
				mPanelThreadCreateConfirm.gameObject.SetActive( false );
				mPanelThreadDetail.gameObject.SetActive( true );
				mPanelCommentPost.gameObject.SetActive( false );
				mPanelCommentPostConfirm.gameObject.SetActive( false );
				tab_name = "トピック表示";
				mBackPanelTo = PANEL.THREAD_LIST;
				mPanelThreadDetail.StartInit();
				break;
			case PANEL.COMMENT_POST:
				mPanelThreadList.gameObject.SetActive( false );
				mPanelThreadCreate.gameObject.SetActive( false );
				mPanelThreadCreateConfirm.gameObject.SetActive( false );
				mPanelThreadDetail.gameObject.SetActive( false );
				mPanelCommentPost.gameObject.SetActive( true );
				mPanelCommentPostConfirm.gameObject.SetActive( false );
				tab_name = "掲示板への書き込み";
				mBackPanelTo = PANEL.THREAD_DETAIL;
				break;
			case PANEL.COMMENT_POST_CONFIRM:
				mPanelThreadList.gameObject.SetActive( false );
				mPanelThreadCreate.gameObject.SetActive( false );
				mPanelThreadCreateConfirm.gameObject.SetActive( false );
				mPanelThreadDetail.gameObject.SetActive( false );
				mPanelCommentPost.gameObject.SetActive( false );
				mPanelCommentPostConfirm.gameObject.SetActive( true );
				tab_name = "投稿確認";
				mBackPanelTo = PANEL.COMMENT_POST;
				break;
			}

			//	更新された dialog の情報を確定させるために再初期化する.
			var collider = this.GetComponent<BoxCollider>();
			// Turning the collider off and on makes its changed dialog settings take effect.
			collider.enabled = false;
			collider.enabled = true;

			// Any panel switch closes the web view if it is open.
			EndWeb();
			
			// 切り替わったので、scrollviewのポジションをリセットする
			mObjTabPanel.SetTabName( tab_name );
			UIScrollView scroll = NGUITools.FindInParents<UIScrollView>( this.transform.parent.gameObject );
			// Scrolls back to the top so the new panel does not inherit the old panel's scroll
			// offset.
			scroll.ResetPosition();
		}

		public GameObject mSlideHolder;

		// from, to は dialog の開閉と同じように適当に決めている
		// UITweener のアニメーションを変更したほうが良さそう
		public void ScrollInFromRight() {
			// The flag stays set until OnFinishAnimation runs, and the SCROLL_IN and SCROLL_OUT
			// phases wait on it. If the tween never reports completion, the board stays in that
			// phase.
			mIsTweenAnimation = true;
			TweenPosition tween = mSlideHolder.GetComponent<TweenPosition> ();
			tween.ResetToBeginning();
			tween.from = new Vector3( 640f, 0f, 0f );
			tween.to = new Vector3( 0, 0f, 0f );
			tween.PlayForward();
		}

		public void ScrollOutToLeft() {
			// Mirrors ScrollInFromRight: the holder moves from 0 to -640 on x, so the outgoing
			// panel leaves to the left while the incoming one later enters from +640.
			mIsTweenAnimation = true;
			TweenPosition tween = mSlideHolder.GetComponent<TweenPosition> ();
			tween.ResetToBeginning();
			tween.from = new Vector3( 0f, 0f, 0f );
			tween.to = new Vector3( -640f, 0f, 0f );
			tween.PlayForward();
		}

		private void OnFinishAnimation() {
			mIsTweenAnimation = false;
		}

		#region Web
		public void ShowPolicyDialog() {
			// TOS規約のダイアログを表示する
			InitWeb();
		}

		public IEnumerator ShowThumbnail( UITexture targetTex, string cardImage ) {
			// Waits frame by frame until the asset bundle system is ready before any load is
			// started.
			while ( !AssetBundleManager.Ready() ) {
				yield return new WaitForEndOfFrame();
			}
			
			// A second request for the same image reuses the existing loader and only waits on it,
			// so two coroutines for one image never start two loads.
			if ( !mAssetLoadList.ContainsKey( cardImage ) ) {
				mAssetLoadList.Add( cardImage, CardData.GetSmallCardAssetLoader( cardImage ) );
				AssetBundleManager.LoadStart< GameObject >( mAssetLoadList[ cardImage ] );
			}
			while ( !AssetBundleManager.IsLoaded( mAssetLoadList[ cardImage ] ) ) {
				yield return new WaitForEndOfFrame();
			}
			Texture2D tex = AssetBundleManager.GetObject< Texture2D >( mAssetLoadList[ cardImage ] );
			targetTex.mainTexture = tex;
		}

		#region WEB YUME

		private bool mInitWeb = false;
		private void InitWeb() {
			// Only one web view may be open; repeat calls are ignored until EndWeb clears the
			// flag.
			if ( mInitWeb ) {
				// 複数起動しない
				return;
			}
			var requestParam	= new Hashtable();
			JsonConverter.ToJsonFiled( GameContext.instance.mSession, ref requestParam );
			requestParam = SessionData.SetMasterVersion( requestParam );
			// The session fields and master version are XOR-encoded and appended to the agreement
			// URL as a path segment.
			string encodeParam = NetworkSecurity.JsonEncode( requestParam, Ralnezo.Security.Mode.X_OR );
			// ww.init で dialog を表示するために dialog の y 座標を取得
			float center = GameContext.instance.mMainPanel.screenSize;
			// 開く URL の指定
			string url = MonoBehaviourSingleton<ServerManager>.GetInstance().BaseUrl + "userBoard/agreement/"+ encodeParam;
			AppDebug.Log( url );
			// WW.init の開始座標と幅と高さ
			Rect dialogArea = new Rect( 0, 210, 640, -130 );
			// The height is the screen size plus -130, starting from y 210. For example, a
			// screenSize of 1136 gives a 640 by 1006 rect before convertRect scales it to the
			// device.
			Rect rect = new Rect( dialogArea.x, dialogArea.y, dialogArea.width, center + dialogArea.height );
			// 幅と高さを端末に揃えて変換
			rect = GameContext.instance.convertRect( rect );
			// 初期化 ( この段階で view が開いた状態になる )
			WebGUI.Init( url, rect );
			// 終了時用のコールバック登録
			WebGUI.addFunction( "windowClose", windowClose );
			// 複数起動しないためのフラグ
			mInitWeb = true;
			// Deactivating the board also stops its Update, so panel switching is paused while the
			// web view covers it.
			this.gameObject.SetActive( false );
		}

		private void EndWeb() {
			// Safe to call repeatedly: it does nothing when no view is open. That is why
			// SwitchPanel and OnDestroy can call it unconditionally.
			if ( mInitWeb ) {
				WebGUI.Destroy();
				mInitWeb = false;
			}
		}

		Hashtable windowClose( ArrayList args ) {
			// Called by the web view through the registered "windowClose" function. It reactivates
			// the board before tearing the view down.
			this.gameObject.SetActive( true );

			EndWeb();
			return null;
		}

		#endregion // WEB YUME

		#endregion // Web

		public void ShowNetworkErrorDialog( VoidDelegate callback ) {
			// The caller's callback is not run from the button handler itself. It is passed to
			// SetNextCallBack, so it runs at the dialog's next-callback stage.
			CommonDialog.GetInstance().SetButton0_CallBack( () => {
				CommonDialog.GetInstance().SetNextCallBack( () => {
					callback();
				});
				return -1;
			});
			CommonDialog.ShowDialog( (int)CommonDialog.DIALOG_TYPE.COMP_1_BTN_OK );
		}

		private enum Mode {
			INIT,
			SCROLL_IN,
			SCROLL_OUT,
			WAITING,
		}

		public enum PANEL {
			/// <summary>
			/// NULL is only used as a back target, meaning there is no previous board panel.
			/// </summary>
			NULL,
			THREAD_LIST,
			THREAD_CREATE,
			THREAD_CREATE_CONFIRM,
			THREAD_DETAIL,
			COMMENT_POST,
			COMMENT_POST_CONFIRM,
		}
	}

}
