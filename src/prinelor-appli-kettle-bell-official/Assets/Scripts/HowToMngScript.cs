/*
 * Drives the main-screen tutorial overlay. It exposes Name_Enter, Name_Update and Name_Exit
 * methods, and each one moves a highlight mask onto a fixed rectangle, polls the main screen until
 * the player reaches the expected panel or object, then clears the mask and calls send("ok"). All
 * steps share the mask rectangle, the arrow flag and a click countdown, and Update refreshes these
 * every frame. SendData_Enter posts the player data to the server and copies the response back
 * into GameContext. The PlayMaker actions forward arrows, messages and click waits to
 * TutorialGameScript or to this class, depending on which screen is active, and LineMask drains a
 * fill sprite after a delay.
 */
using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using System;
using TooltipAttribute = UnityEngine.TooltipAttribute;	// [Tooltip] is in both UnityEngine and PlayMaker

/// <summary>
/// チュートリアル遊び方選択画面スクリプト
/// </summary>
public class HowToMngScript : PlayMakerCustom.ActionBase
{
	/// <summary>
	/// メインスクリーンスクリプト
	/// </summary>
	private MainScreenScript mMainScreenScript;
	/// <summary>
	/// 画面状態
	/// </summary>
	public PanelState._Stat mStat;
	/// <summary>
	/// クリックしたかどうか
	/// </summary>
	private bool mIsClick;
	
	/// <summary>
	/// HolderObj
	/// </summary>
	public GameObject mHolderObj;
	
	/// <summary>
	/// メニューHolder
	/// </summary>
	public Transform mMenuButtonHolder;
	
	/// <summary>
	/// ウィンドウプレハブ
	/// </summary>
	public GameObject mWindowPrefab;
	/// <summary>
	/// ウィンドウオブジェクト
	/// </summary>
	private GameObject mWindowObj;
	
	/// <summary>
	/// 丸プレハブ
	/// </summary>
	public GameObject mCirclePrefab;
	/// <summary>
	/// 丸オブジェクト
	/// </summary>
	private GameObject mCircleObj;
	
	/// <summary>
	/// 黒背景Holder
	/// </summary>
	public GameObject mBlackBGHolder;
	
	/// <summary>
	/// メンバーセットオブジェクト
	/// </summary>
	public GameObject mMemberSetObj;
	
	/// <summary>
	/// 送信終了フラグ
	/// </summary>
	private bool isSendEnd;
	
	/// <summary>
	/// クリック許可
	/// </summary>
	private bool isClick;
	/// <summary>
	/// カウント
	/// </summary>
	private float mCount;
	
	/// <summary>
	/// マスク用サイズ
	/// </summary>
	public Rect mMask;
	/// <summary>
	/// マスク用TL座標
	/// </summary>
	public Transform mTL;
	/// <summary>
	/// マスク用BR座標
	/// </summary>
	public Transform mBR;
	/// <summary>
	/// マスクオブジェクト
	/// </summary>
	public GameObject mMaskObj;
	/// <summary>
	/// マスク用矢印オブジェクト
	/// </summary>
	public GameObject mMaskArrowObj;
	/// <summary>
	/// 矢印の状態
	/// </summary>
	public bool mMaskArrow;
	
	/// <summary>
	/// サマリオブジェクト
	/// </summary>
	private GameObject mSummaryObj;
	/// <summary>
	/// サマリスクリプト
	/// </summary>
	private TutorialSummaryScript mTutorialSummaryScript;
	/// <summary>
	/// 高解像度かどうか
	/// </summary>
	private bool isHighReso = true;
	
	/// <summary>
	/// 起動
	/// </summary>
	private void Awake()
	{
		// The mask starts hidden, so nothing is highlighted until a step turns it on; updateMask
		// moves the corners only while this object is active.
		mMaskObj.SetActive(false);
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	void Start ()
	{
		// メインスクリーンスクリプト取得
		mMainScreenScript = GameContext.instance.getMainScreenScript();
		// Read once here, so every resolution-dependent Y value below uses the setting as it was
		// at Start.
		isHighReso = GameContext.instance.mResolutionParam.isHighresolution;
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	void Update ()
	{
		// PressGachaMenu_Update compares against this per-frame copy, while the other steps call
		// getStat directly.
		mStat = mMainScreenScript.mPanelHolderScript.mCurrentStat;
		
		// The countdown stops once it goes below zero, so it can end slightly negative. For
		// example, 1.0 with 0.3 s frames goes 0.7, 0.4, 0.1, -0.2 and then stays there;
		// clickUpdate treats <= 0 as expired.
		if (mCount >= 0.0f) {
			mCount -= Time.deltaTime;
		}
		// Runs every frame, so the mTL and mBR corners also follow mMask when it is assigned
		// directly without setMask, as in PressGachaMenu_Enter.
		updateMask();
	}
	
	/// <summary>
	/// 破棄時
	/// </summary>
	private void OnDestroy()
	{
	}
	
	/// <summary>
	/// 丸作成
	/// </summary>
	/// <param name="pos"></param>
	private void makeCircle(Vector3 pos)
	{
		// The circle is reused; a new one is created only on the first call or after closeCircle
		// has cleared the field.
		if (mCircleObj == null) {
			mCircleObj = GameObject.Instantiate(mCirclePrefab) as GameObject;
		}
		
		// 親フォルダ設定
		mCircleObj.transform.parent = GameContext.instance.getDefaultScreen().transform;
		mCircleObj.transform.localPosition = Vector3.zero;
		// World position is assigned last, so pos is the final on-screen position under the
		// default screen, whatever that parent's transform is.
		mCircleObj.transform.position = pos;
	}
	
	/// <summary>
	/// 丸消去
	/// </summary>
	private void closeCircle()
	{
		// A destroyed Unity object also tests false here; clearing the field lets makeCircle
		// create a fresh circle next time.
		if (mCircleObj) {
			GameObject.Destroy(mCircleObj);
			mCircleObj = null;
		}
	}
	
	/// <summary>
	/// 初期化開始
	/// </summary>
	public void Init_Enter()
	{
	}
	
	/// <summary>
	/// 初期化実行時
	/// </summary>
	public void Init_Update()
	{
		// The path is searched from the parent transform, and the result overwrites any value set
		// in the inspector. The search repeats every frame until the holder exists.
		Transform mMain = this.transform.parent;
		mMenuButtonHolder = mMain.Find("Panel_MainScreen/Anchor_MainScreenFront/holderBottom/ButtonHolder");
		
		if (mMenuButtonHolder) {
			// Signals only once the holder is found; the log line below runs on every attempt,
			// including the successful one.
			send("ok");
		}
		AppDebug.Log("button holder serching...");
	}
	
	/// <summary>
	/// 初期化終了時
	/// </summary>
	public void Init_Exit()
	{
		
	}
	
	/// <summary>
	/// 待機
	/// </summary>
	public void Wait_Enter()
	{
		
	}
	
	/// <summary>
	/// 待機実行
	/// </summary>
	public void Wait_Update()
	{
		
	}
	
	/// <summary>
	/// 待機終了
	/// </summary>
	public void Wait_Exit()
	{
		
	}
	
	/// <summary>
	/// クリック時処理
	/// </summary>
	public void OnClickButton()
	{
		// Latches true on the first click; later clicks change nothing.
		if (!mIsClick) {
			mIsClick = true;
		}
	}
	
	/// <summary>
	/// 送信開始
	/// </summary>
	public void SendData_Enter()
	{
		// Cleared before the request, so SendData_Update waits for this request's success callback
		// and not for an earlier one.
		isSendEnd = false;
		
		//送信データ作成
		TutorialEndRequest request = new TutorialEndRequest(GameContext.instance.mSession);
		
		UserAccountData user = GameContext.instance.mPlayerData;
		//クライアント送信ユーザデータをコピーする 
		request.Copy(user);
		
		string lSendData = JsonConverter.ToJson(request, true);
		// The JSON is encrypted in X_OR mode, and the next line appends the result to the request
		// path after "updateTutorial/".
		string lSendEncoded = Ralnezo.Security.encrypt(Ralnezo.Security.Mode.X_OR, lSendData);
		
		ServerModule lModule = new ServerModule("updateTutorial/" + lSendEncoded);
		
		// The callback returns true on every path, including the early return and the error path.
		lModule.SetCallBackOnLoadEnd(delegate (IServerModule iModule) 
		                {
			ServerModule lServerModule = iModule as ServerModule;
			// If the module is not a ServerModule, isSendEnd stays false and SendData_Update keeps
			// waiting.
			if (lServerModule == null) return true;
			
			// An exception or an unsuccessful status opens a two-button dialog instead of updating
			// data, so isSendEnd stays false.
			if (iModule.Request.exception != null ||
			    !ServerModule.isSuccess(lServerModule)) { 
				
				// Button 0 queues the same lModule again, so this same callback handles the
				// retry's result.
				CommonDialog.GetInstance().SetButton0_CallBack (
					() => {
						CommonDialog.GetInstance().SetNextCallBack(
							() => {
								ServerManager.GetInstance().Request (lModule);
								return ;
							}
						);
						return -1;	//-1:閉じない  0:ボタン0を付ける 1:ボタン１を付ける
					}
				);
				
				// Button 1 reboots the game through the scene controller instead of retrying.
				CommonDialog.GetInstance().SetButton1_CallBack (
					() => {
						CommonDialog.GetInstance().SetNextCallBack(
							() => {
								GameContext.instance.sceneControllerScript.rebootGame();
								return ;
							}
						);
						return -1;	//-1:閉じない  0:ボタン0を付ける 1:ボタン１を付ける
					}
				);
				
				CommonDialog.GetInstance().Show(CommonDialog.PATTERNS.Both_Yellow);
				
			} else {
				// On success the response text is decrypted with the same X_OR mode, decoded into
				// a Hashtable and written by ref into GameContext.mPlayerData. Both the raw and
				// the decrypted text are logged.
				string lResponse = lServerModule.Request.response.Text;
				AppDebug.Log(lResponse);
				string lResponseJson = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR,
				                                             lResponse, null);
				AppDebug.Log(lResponseJson);
				Hashtable lUserJson = Dorbetor.NewJSON.JsonDecode(lResponseJson as string) as Hashtable;
				JsonConverter.FromJson(
					lUserJson, 
					ref GameContext.instance.mPlayerData);
				// Set only after the player data is replaced, so the step that follows SendData
				// sees the server's values, such as TutorialIndex.
				isSendEnd = true;
			}
			
			return true;
		});
		
		// リクエスト送信
		ServerManager.GetInstance().Request(lModule);
	}
	
	/// <summary>
	/// 送信中
	/// </summary>
	public void SendData_Update()
	{
		// Polls the flag set by the server callback.
		if (isSendEnd) {
			send("ok");
		}
	}
	
	/// <summary>
	/// 終了開始
	/// </summary>
	public void Close_Enter()
	{
	}
	
	/// <summary>
	/// 終了中
	/// </summary>
	public void Close_Update()
	{
		// Destroying this object also destroys children parented to it, such as the message window
		// and the summary. Circles are parented elsewhere and are not affected.
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// 終了終了
	/// </summary>
	public void Close_Exit()
	{
		
	}
	
	//======================================================================
	//	本編処理
	//======================================================================
	
	/// <summary>
	/// 背景クリック
	/// </summary>
	public void OnClickBGButton()
	{
		// Recorded here and consumed by clickUpdate, which may discard it while the wait is
		// running.
		isClick = true;
	}
	
	/// <summary>
	/// クリック初期化
	/// </summary>
	/// <param name="count"></param>
	public void clickInit(float count)
	{
		// Arms a click wait of count seconds, clears any pending click and hides the mask.
		mCount = count;
		isClick = false;
		mMaskObj.SetActive(false);
	}
	
	/// <summary>
	/// クリック処理
	/// </summary>
	public void clickUpdate()
	{
		// Until the countdown expires, every click is thrown away (see the else branch), so taps
		// made during the wait never carry over.
		if (mCount <= 0) {
			
			// If canSkip is false, isClick stays true and the click is accepted on a later frame
			// once the banner finishes.
			if (canSkip() && isClick) {
				isClick = false;
				// Plays a common sound effect, then signals and clears the click so one tap
				// advances exactly once.
				GameContext.instance.playSE(AudioDB.Category.Common, 3);
				send("ok");
			}
		} else {
			isClick = false;
		}
	}
	
	/// <summary>
	/// スキップ可能かどうか
	/// </summary>
	/// <returns></returns>
	private bool canSkip()
	{
		// Defaults to skippable when there is no window or the window has no HowToWinDispScript;
		// otherwise it waits for the banner load.
		bool flag = true;
		//バナーが終わっているかどうか
		if (mWindowObj) {
			HowToWinDispScript bScript = mWindowObj.GetComponent<HowToWinDispScript>();
			if (bScript) {
				flag = bScript.isBannerLoadEnd();
			}
		}
		
		return flag;
	}
	
	/// <summary>
	/// メッセージ設定
	/// </summary>
	/// <param name="mss"></param>
	/// <param name="texURL"></param>
	/// <param name="isSmile"></param>
	public void setMessage(string mss, string texURL, bool isSmile)
	{
		// The window is created on first use, parented to this object and reused for later
		// messages until closeMessage destroys it.
		if (!mWindowObj) {
			mWindowObj = GameObject.Instantiate(mWindowPrefab) as GameObject;
			mWindowObj.transform.parent = this.transform;
		}
		// If the prefab has no HowToWinDispScript, the window exists but its text and texture are
		// not set.
		HowToWinDispScript scri = mWindowObj.GetComponent<HowToWinDispScript>();
		if (scri) {
			scri.setMessage(mss, isSmile);
			scri.setTextureURL(texURL);
		}
	}
	
	/// <summary>
	/// メッセージ削除
	/// </summary>
	public void closeMessage()
	{
		if (mWindowObj) {
			GameObject.Destroy(mWindowObj);
			mWindowObj = null;
		}
	}
	
	/// <summary>
	/// 高解像度設定によるY軸の移動量取得
	/// </summary>
	/// <returns></returns>
	private Vector3 getResolutionBias()
	{
		// Y offset of -510 for high resolution and -420 otherwise.
		Vector3 ret = new Vector3(0.0f, isHighReso ? -510.0f : -420.0f, 0.0f);
		return ret;
	}
	
	/// <summary>
	/// マスク設定
	/// </summary>
	/// <param name="mask"></param>
	/// <param name="rect"></param>
	private void setMask(bool mask, Rect rect)
	{
		// The mask and mHolderObj are shown in opposite states, and the arrow follows the mask.
		// Calling updateMask at once places the corners this frame instead of the next.
		mHolderObj.SetActive(!mask);
		mMaskObj.SetActive(mask);
		arrowDisp(mask);
		mMask = rect;
		updateMask();
	}
	
	/// <summary>
	/// マスク設定
	/// </summary>
	/// <param name="mask"></param>
	private void setMask(bool mask)
	{
		// A zero rect is used when only the on/off state matters; with the arrow off, updateMask
		// places both corners at the origin anyway.
		Rect rect = new Rect(0,0,0,0);
		setMask(mask, rect);
	}
	
	/// <summary>
	/// 画面の状態調査
	/// </summary>
	public void SceneCheck_Enter()
	{
		// Indexes 3 and 4 pick one of four scene events, and 6 picks the summary. Any other index
		// sends nothing, so this step stays put and SceneCheck_Update only logs the index each
		// frame.
		int index = GameContext.instance.mPlayerData.TutorialIndex;
		switch (index) {
			case 3:
			case 4:
				//初回連ガチャ招致編
				_Card.CardData lCardData = GameContext.instance.mMemberData.mMainMember[1].mCardData;
				// A negative card ID in the second main-member slot sends the player toward
				// recruiting. mIsTutorialGacha chooses between the gacha path and the member path.
				if (lCardData.mCardID < 0) {
					//招致へ
					if (GameContext.instance.mIsTutorialGacha) {
						send("sceneGacha");
					} else {
						send("sceneMember");
					}
				} else {
					//強化確認
					int num = GameContext.instance.mCardData.Length;
					// With at least 3 owned cards the tutorial goes to power-up; for example, 2
					// cards leads to sceneQuest.
					if (num >= 3) {
						//強化へ
						send("scenePowerUp");
					} else {
						//クエストへ
						send("sceneQuest");
					}
				}
				break;
			case 6:
				//じゃんぬチュートリアル編
				send("summary");
				break;
			default:
				break;
		}
		AppDebug.Log("enter tutorial index :" + index);
	}
	
	/// <summary>
	/// 画面の状態調査
	/// </summary>
	public void SceneCheck_Update()
	{
		int index = GameContext.instance.mPlayerData.TutorialIndex;
		AppDebug.Log("tutorial index :" + index);
	}
	
	/// <summary>
	/// カードボタンを押す
	/// </summary>
	public void PressMember_Enter()
	{
		// The rect is the top-left corner plus a size extending right and down. In high resolution
		// this gives TL (2,-468) and BR (98,-564) in updateMask.
		Rect mr = new Rect(2, isHighReso ? -468 : -380, 96, 96);
		setMask(true, mr);
	}
	
	/// <summary>
	/// カードボタンを押す＞アニメーション待ち
	/// </summary>
	public void PressMember_Update()
	{
		// The mask stays until the main screen reaches the _Card panel, then it clears and the
		// step signals.
		if (GameContext.instance.getMainScreenScript().getStat() == PanelState._Stat._Card) {
			setMask(false);
			send("ok");
		}
	}
	
	/// <summary>
	/// セレクタター
	/// </summary>
	public void PressSelecter_Enter()
	{
		Rect mr = new Rect(-210, isHighReso ? 346 : 256, 450, 96);
		setMask(true, mr);
	}
	
	/// <summary>
	/// セレクタター
	/// </summary>
	public void PressSelecter_Update()
	{
		// Disables the list's scroll view every frame, so the list cannot be scrolled while the
		// mask points at a fixed rectangle.
		scrollViewEnabled("/UIRoot/CameraScreen/ScreenAnchor/Panel_MainScreen/Anchor_MainScreenBack/MainScreen/ScrollHolderPrefab/Panel", false);
		if (GameContext.instance.getMainScreenScript().getStat() == PanelState._Stat._MemberSelect) {
			setMask(false);
			send("ok");
		}
	}
	
	/// <summary>
	/// セレクタター：メイン1
	/// </summary>
	public void PressSelecterM1_Enter()
	{
		Rect mr = new Rect(-170, isHighReso ? 206 : 120, 120, 120);
		setMask(true, mr);
	}
	
	/// <summary>
	/// セレクタター：メイン1
	/// </summary>
	public void PressSelecterM1_Update()
	{
		// Targets the scroll holder inside the deck-top entry instead of the outer panel.
		scrollViewEnabled("/UIRoot/CameraScreen/ScreenAnchor/Panel_MainScreen/Anchor_MainScreenBack/MainScreen/ScrollHolderPrefab/Panel/Grid/DeckTopPrefab(Clone)/ScrollHolder", false);
		if (GameContext.instance.getMainScreenScript().getStat() == PanelState._Stat._MemberSelectMain) {
			setMask(false);
			send("ok");
		}
	}
	
	/// <summary>
	/// セレクタター
	/// </summary>
	public void waitM1_Enter()
	{
		Rect mr = new Rect(-266, isHighReso ? 286 : 200, 100, 110);
		setMask(true, mr);
	}
	
	/// <summary>
	/// セレクタター
	/// </summary>
	public void waitM1_Update()
	{
		if (GameContext.instance.getMainScreenScript().getStat() == PanelState._Stat._MemberSelect) {
			setMask(false);
			send("ok");
		}
	}
	
	/// <summary>
	/// クエストボタンを押す
	/// </summary>
	public void PressQuest_Enter()
	{
		Rect mr = new Rect(-210, isHighReso ? -470 : -380, 96, 96);
		setMask(true, mr);
	}
	
	/// <summary>
	/// クエストボタンを押す＞アニメーション待ち
	/// </summary>
	public void PressQuest_Update()
	{
		if (GameContext.instance.getMainScreenScript().getStat() == PanelState._Stat._Quest) {
			setMask(false);
			send("ok");
		}
	}
	
	/// <summary>
	/// クエストセレクタ
	/// </summary>
	public void PressQuestSelecter_Enter()
	{
		Rect mr = new Rect(-210, isHighReso ? 17 : -70, 450, 100);
		setMask(true, mr);
	}
	
	/// <summary>
	/// クエストセレクタ
	/// </summary>
	public void PressQuestSelecter_Update()
	{
		scrollViewEnabled();
		if (GameContext.instance.getMainScreenScript().getStat() == PanelState._Stat._QuestStageSelect) {
			// Once stage select is reached, the area button's attribute label is rewritten from
			// the first main member's card attribute. The step signals only when both the prefab
			// and its script are found; otherwise it retries next frame.
			Transform findTra = mMainScreenScript.findChild("SelectQuestAreaPrefab(Clone)");
			if (findTra) {
				PanelButtonQuestAreaScript bScript = findTra.GetComponent<PanelButtonQuestAreaScript>();
				if (bScript) {
					//ラベルを変更
					_Card.CardData lCardData = GameContext.instance.mMemberData.mMainMember[0].mCardData;
					_Card.CardParam.ATTR attr = lCardData.mAttr;
					bScript.mLabelAttr.text = _Card.CardParam.getAttrChara(attr);
					bScript.mLabelAttr.color = _Card.CardParam.getAttrColor(attr);
					
					setMask(false);
					send("ok");
				}
			}
		}
	}
	
	/// <summary>
	/// 属性丸描画開始
	/// </summary>
	public void AttrCircle_Enter()
	{
		// Looks through every PanelButtonScript under the main screen for the button with the
		// fixed quest master ID. If none matches, the holder stays hidden and no circle is made.
		mHolderObj.SetActive(false);
		int id = 9002;
		PanelButtonScript[] scris = mMainScreenScript.GetComponentsInChildren<PanelButtonScript>();
		foreach(PanelButtonScript scri in scris) {
			if (scri.mPanelButtonState.questMstID == id) {
				GameObject obj = scri.gameObject;
				if (mCircleObj == null) {
					mCircleObj = GameObject.Instantiate(mCirclePrefab) as GameObject;
				}
				mCircleObj.transform.parent = obj.transform;
				mCircleObj.transform.position = obj.transform.position;
				// The local position is set last, so the circle ends up 70 right and 70 down from
				// the matched button, whatever the world position set above.
				mCircleObj.transform.localPosition = new Vector3(70, -70, 0);
				mBlackBGHolder.SetActive(false);
				mHolderObj.SetActive(true);
				break;
			}
		}
	}
	
	/// <summary>
	/// 属性丸終了
	/// </summary>
	public void AttrCircle_Exit()
	{
		// Restores the dark background hidden in AttrCircle_Enter and removes the circle.
		mBlackBGHolder.SetActive(true);
		closeCircle();
	}
	
	/// <summary>
	/// ステージセレクタ
	/// </summary>
	public void PressStageSelecter_Enter()
	{
		Rect mr = new Rect(-210, isHighReso ? 110 : 0, 380, 140);
		setMask(true, mr);
	}
	
	/// <summary>
	/// ステージセレクタ
	/// </summary>
	public void PressStageSelecter_Update()
	{
		scrollViewEnabled();
		if (GameContext.instance.getMainScreenScript().getStat() == PanelState._Stat._QuestAreaSelect) {
			// setMask(false) turns the mask and arrow off, then the mask object is shown again
			// without the arrow, so updateMask keeps both corners at zero until
			// PressStageSelecterWait_Exit hides it.
			setMask(false);
			mMaskObj.SetActive(true);
			send("ok");
		}
	}
	
	/// <summary>
	/// 手伝い選択へ
	/// </summary>
	public void PressStageSelecterWait_Exit()
	{
		setMask(false);
	}
	
	/// <summary>
	/// 手伝いセレクタ
	/// </summary>
	public void PressHelperSelecter_Enter()
	{
		Rect mr = new Rect(-142, isHighReso ? 210 : 120, 340, 125);
		setMask(true, mr);
	}
	
	/// <summary>
	/// 手伝いセレクタ
	/// </summary>
	public void PressHelperSelecter_Update()
	{
		scrollViewEnabled();
		if (GameContext.instance.getMainScreenScript().getStat() == PanelState._Stat._QuestFriendSelect) {
			setMask(false);
			// Same pattern as the stage selector: the mask stays visible with no highlighted rect
			// until PressHelperSelecter_Exit.
			mMaskObj.SetActive(true);
			send("ok");
		}
	}
	
	/// <summary>
	/// 手伝いセレクタ終了
	/// </summary>
	public void PressHelperSelecter_Exit()
	{
		setMask(false);
	}
	
	/// <summary>
	/// 連行く選択
	/// </summary>
	public void PressDecide_Enter()
	{
		Rect mr = new Rect(-142, isHighReso ? -150 : -224, 340, 125);
		setMask(true, mr);
	}
	
	/// <summary>
	/// 連行く選択
	/// </summary>
	public void PressDecide_Update()
	{
		scrollViewEnabled();
		// This step waits for the main screen object itself to become inactive, not for a panel
		// state, and it leaves the mask as it was.
		if (!mMainScreenScript.gameObject.activeSelf) {
			send("ok");
		}
	}
	
	//======================================================================
	//	便利処理
	//======================================================================
	/// <summary>
	/// 矢印の表示設定
	/// </summary>
	/// <param name="isDisp"></param>
	private void arrowDisp(bool isDisp)
	{
		// mMaskArrow mirrors the arrow's active state, and updateMask uses it to choose between
		// the rect and the origin.
		mMaskArrowObj.SetActive(isDisp);
		mMaskArrow = isDisp;
	}
	
	private void updateMask()
	{
		// With the arrow on, TL is (x, y) and BR is (x+width, y-height). For example, PressQuest
		// in high resolution (-210,-470,96,96) gives TL (-210,-470) and BR (-114,-566). While the
		// mask is hidden, the corners are left where they were.
		if (mMaskObj.activeSelf) {
			if (mMaskArrow) {
				mTL.localPosition = new Vector3(mMask.x, mMask.y, 0);
				mBR.localPosition = new Vector3(mMask.x + mMask.width, mMask.y - mMask.height, 0);
			} else {
				mTL.localPosition = Vector3.zero;
				mBR.localPosition = Vector3.zero;
			}
		}
	}
	
	private void scrollViewEnabled()
	{
		// Default target is the main list panel, used by the selector steps that do not name a
		// deeper path.
		scrollViewEnabled("/UIRoot/CameraScreen/ScreenAnchor/Panel_MainScreen/Anchor_MainScreenBack/MainScreen/ScrollHolderPrefab/Panel", false);
	}
	
	private void scrollViewEnabled(string name, bool flag)
	{
		// The path is resolved from this transform. A missing object or a missing UIScrollView is
		// silently skipped, and a found scroll view is disabled.
		Transform findTra = this.transform.Find(name);
		if (findTra) {
			UIScrollView uiSv = findTra.GetComponent<UIScrollView>();
			if (uiSv) {
				uiSv.enabled = false;
			}
		}
	}
	
	//======================================================================
	//	本番処理
	//======================================================================
	/// <summary>
	/// 連ボタンのサイドメニューを押す
	/// </summary>
	public void PressGachaMenu_Enter()
	{
		// Sets the mask fields directly instead of through setMask, so the corners move on the
		// next Update.
		mHolderObj.SetActive(false);
		mMaskObj.SetActive(true);
		arrowDisp(true);
		Transform wTra = mMainScreenScript.findChild("buttonGacha");
		float px = wTra.position.x - 50;
		// The rect is a 100x100 square shifted 50 left and 50 down, then raised 152. For example,
		// a button at (0,0) gives the rect (-50,102,100,100).
		float py = wTra.position.y - 50 + 152;
		mMask = new Rect(px, py, 100, 100);
	}
	
	/// <summary>
	/// 連ボタンのサイドメニューを押す
	/// </summary>
	public void PressGachaMenu_Update()
	{
		// Uses the mStat copy refreshed in Update.
		if (mStat == PanelState._Stat._Gacha) {
			send("ok");
		}
	}
	
	/// <summary>
	/// 連ボタンのサイドメニューを押す
	/// </summary>
	public void PressGachaMenu_Exit()
	{
		// setMask(true) shows the mask with a zero rect, but it also hides mHolderObj and turns
		// the arrow on. The next two lines turn the arrow off and show the holder again.
		setMask(true);
		arrowDisp(false);
		mHolderObj.SetActive(true);
	}
	
	/// <summary>
	/// ガチャをひく(押下)
	/// </summary>
	public void WaitPressGacha_Update()
	{
		// Signals only when the gacha result object both exists and is active.
		Transform tratra = mMainScreenScript.findChild("GachaResult2");
		if (tratra) {
			if (tratra.gameObject.activeSelf) {
				send("ok");
			}
		}
	}
	
	/// <summary>
	/// 概要解説表示
	/// </summary>
	public void summaryDisp_Enter()
	{
		// The summary prefab is loaded by resource path. If the load returns nothing, neither the
		// object nor its script is assigned.
		GameObject bObj = AssetBundleManager.DirectResourcesLoad("Tutorial/TutorialSummaryPrefab") as GameObject;
		if (bObj) {
			mSummaryObj = GameObject.Instantiate(bObj) as GameObject;
			mSummaryObj.transform.localPosition = Vector3.zero;
			mSummaryObj.transform.parent = this.transform;
			mTutorialSummaryScript = mSummaryObj.GetComponent<TutorialSummaryScript>();
		}
	}
	
	/// <summary>
	/// 概要解説表示
	/// </summary>
	public void summaryDisp_Update()
	{
		// Polls the summary script every frame until it reports the end.
		if (mTutorialSummaryScript.isEnd()) {
			send("ok");
		}
	}
	
	/// <summary>
	/// 概要解説表示
	/// </summary>
	public void summaryDisp_Exit()
	{
		// The summary is destroyed on leaving the step, whichever transition caused the exit.
		if (mSummaryObj != null) {
			GameObject.Destroy(mSummaryObj);
			mSummaryObj = null;
		}
	}
	
	/// <summary>
	/// 全てを破棄して最初からやるか
	/// </summary>
	public void allClose_Enter()
	{
		// Closes the tutorial resource manager and signals immediately, on entry, with no wait.
		TutorialResourceMngScript.instance.close();
		send("ok");
	}
	
	/// <summary>
	/// 補助ボタンを押す
	/// </summary>
	public void PressPowerUp_Enter()
	{
		Rect mr = new Rect(-6, isHighReso ? -470 : -380, 96, 96);
		setMask(true, mr);
	}
	
	/// <summary>
	/// 補助ボタンを押す＞アニメーション待ち
	/// </summary>
	public void PressPowerUp_Update()
	{
		// Waits for the same _Card panel state as PressMember_Update.
		if (GameContext.instance.getMainScreenScript().getStat() == PanelState._Stat._Card) {
			setMask(false);
			send("ok");
		}
	}
	
	/// <summary>
	/// 補助セレクタ
	/// </summary>
	public void PressSelecterPowerUp_Enter()
	{
		Rect mr = new Rect(-180, isHighReso ? 200 : 113, 420, 100);
		setMask(true, mr);
	}
	
	/// <summary>
	/// 補助セレクタ
	/// </summary>
	public void PressSelecterPowerUp_Update()
	{
		scrollViewEnabled();
		if (GameContext.instance.getMainScreenScript().getStat() == PanelState._Stat._PowerUp) {
			setMask(false);
			send("ok");
		}
	}
	
	/// <summary>
	/// 補助セレクタ He Target
	/// </summary>
	public void PressSelecterPowerUpTgt_Enter()
	{
		Rect mr = new Rect(-50, isHighReso ? 280 : 190, 100, 120);
		setMask(true, mr);
	}
	
	/// <summary>
	/// 補助セレクタ He Target
	/// </summary>
	public void PressSelecterPowerUpTgt_Update()
	{
		// Advances as soon as the fusion top prefab exists under the main screen.
		Transform findTra = mMainScreenScript.findChild("FusionTopPrefab(Clone)");
		if (findTra) {
			setMask(false);
			send("ok");
		}
	}
	
	/// <summary>
	/// 補助セレクタ Select Box
	/// </summary>
	public void PressSelecterPowerUpBox_Enter()
	{
		Rect mr = new Rect(-266, isHighReso ? 106 : 30, 100, 130);
		setMask(true, mr);
	}
	
	/// <summary>
	/// 補助セレクタ Select Box
	/// </summary>
	public void PressSelecterPowerUpBox_Update()
	{
		// Advances when the material selection prefab has been created.
		Transform findTra = mMainScreenScript.findChild("FusionMaterialSelectPrefab(Clone)");
		if (findTra) {
			setMask(false);
			send("ok");
		}
	}
	
	/// <summary>
	/// 補助セレクタ Chara
	/// </summary>
	public void PressSelecterPowerUpChara_Enter()
	{
		Rect mr = new Rect(-160, isHighReso ? 280 : 190, 100, 120);
		setMask(true, mr);
	}
	
	/// <summary>
	/// 補助セレクタ Chara
	/// </summary>
	public void PressSelecterPowerUpChara_Update()
	{
		Transform findTra = mMainScreenScript.findChild("FusionMaterialSelectPrefab(Clone)");
		// Scans the character panels under the material selection screen and signals when a
		// selected one is found.
		Fusion.CharaPanelController[] scris = findTra.GetComponentsInChildren<Fusion.CharaPanelController>();
		foreach(Fusion.CharaPanelController scri in scris) {
			if (scri.IsSelected()) {
				setMask(false);
				send("ok");
			}
		}
	}
	
	/// <summary>
	/// 補助セレクタ Decide
	/// </summary>
	public void PressSelecterPowerUpDecide_Enter()
	{
		Rect mr = new Rect(-130, isHighReso ? -220 : -280, 300, 80);
		setMask(true, mr);
	}
	
	/// <summary>
	/// 補助セレクタ Decide
	/// </summary>
	public void PressSelecterPowerUpDecide_Update()
	{
		Transform findTra = mMainScreenScript.findChild("FusionTopPrefab(Clone)");
		if (findTra) {
			setMask(false);
			send("ok");
		}
	}
	
	/// <summary>
	/// 補助セレクタ Start
	/// </summary>
	public void PressSelecterPowerUpStart_Enter()
	{
		Rect mr = new Rect(-130, isHighReso ? -196 : -277, 300, 80);
		setMask(true, mr);
	}
	
	/// <summary>
	/// 補助セレクタ Start
	/// </summary>
	public void PressSelecterPowerUpStart_Update()
	{
		// When the fusion result appears, the mask clears and the dark background hides;
		// PowerUpEndWait_Exit shows it again.
		Transform findTra = mMainScreenScript.findChild("FusionResultPrefab(Clone)");
		if (findTra) {
			setMask(false);
			mBlackBGHolder.SetActive(false);
			send("ok");
		}
	}
	
	/// <summary>
	/// 補助セレクタ End wait
	/// </summary>
	public void PressSelecterPowerUpEndWait_Enter()
	{

	}
	
	/// <summary>
	/// 補助セレクタ End wait
	/// </summary>
	public void PressSelecterPowerUpEndWait_Update()
	{
		// The result root must exist and be active before the step signals.
		Transform findTra = mMainScreenScript.findChild("FusionResultTopRoot");
		if (findTra) {
			GameObject tObj = findTra.gameObject;
			if (tObj && tObj.activeSelf) {
				send("ok");
			}
		}
	}
	
	/// <summary>
	/// バックグラウンドを明るく
	/// </summary>
	public void PowerUpEndWait_Exit()
	{
		mBlackBGHolder.SetActive(true);
	}
	
	/// <summary>
	/// メンバ丸
	/// </summary>
	public void CircleQuest_Enter()
	{
		mBlackBGHolder.SetActive(false);
		// makeCircle uses this as a world position. Y is -512 in high resolution and -430
		// otherwise, and the dark background stays hidden until CircleQuest_Exit.
		Vector3 gHole = new Vector3(-166, isHighReso ? -512 : -430, 0);
		makeCircle(gHole);
	}
	
	/// <summary>
	/// 丸消去
	/// </summary>
	public void CircleQuest_Exit()
	{
		mBlackBGHolder.SetActive(true);
		closeCircle();
	}
}

namespace HutongGames.PlayMaker.Actions
{
/// <summary>
/// 矢印表示用
/// </summary>
public class HowToPlayArrowScript : FsmStateAction
{
	/// <summary>
	/// 矢印の方向
	/// </summary>
	public enum DIR
	{
		_LT,
		_RT,
		_LB,
		_RB,
	}
	
	/// <summary>
	/// Passed to setArrow as an int in declaration order: _LT=0, _RT=1, _LB=2, _RB=3, so the
	/// default sends 1.
	/// </summary>
	public DIR mDir = DIR._RT;
	public Vector3 mPos;
	public string mParentPass;

	public override void OnEnter()
	{
		// Each action looks up TutorialGameScript on the game controller's tutorial object at the
		// moment it runs. If that object has no such script, nothing is shown.
		global::TutorialGameScript scri = global::GameContext.instance.getGameControllerScript().mTutorialObj.GetComponent<global::TutorialGameScript>();
		if (scri) {
			scri.setArrow((int)mDir, mParentPass, mPos);
		}
	}

	public override void OnExit()
	{
		// The exit repeats the lookup instead of keeping the script from OnEnter.
		global::TutorialGameScript scri = global::GameContext.instance.getGameControllerScript().mTutorialObj.GetComponent<global::TutorialGameScript>();
		if (scri) {
			scri.closeArrow();
		}
	}
}

/// <summary>
/// 背景黒
/// </summary>
public class HowToPlayBlackBgScript : FsmStateAction
{
	/// <summary>
	/// Applied only on entry, and there is no OnExit, so the background keeps this setting after
	/// the state ends.
	/// </summary>
	public bool isBlackOn = true;
	
	public override void OnEnter()
	{
		global::TutorialGameScript scri = global::GameContext.instance.getGameControllerScript().mTutorialObj.GetComponent<global::TutorialGameScript>();
		if (scri) {
			scri.setBlackBG(isBlackOn);
		}
	}
}

/// <summary>
/// 破線用
/// </summary>
public class HowToPlayBrokenLineScript : FsmStateAction
{
	public Vector2 mPos;			//!< 座標
	public float mWidth = 1;		//!< 幅
	public float mHeight = 1;		//!< 高さ
	
	public override void OnEnter()
	{
		global::TutorialGameScript scri = global::GameContext.instance.getGameControllerScript().mTutorialObj.GetComponent<global::TutorialGameScript>();
		if (scri) {
			// The rectangle's position and size are passed as given; the defaults draw a 1x1 line.
			scri.setBrokenLine(mPos, mWidth, mHeight);
		}
	}
	
	public override void OnExit()
	{
		global::TutorialGameScript scri = global::GameContext.instance.getGameControllerScript().mTutorialObj.GetComponent<global::TutorialGameScript>();
		if (scri) {
			scri.closeBrokenLine();
		}
	}
}

/// <summary>
/// フキダシ表示
/// </summary>
public class HowToPlayFukidashiScript : FsmStateAction
{
	/// <summary>
	/// フキダシテキスト
	/// </summary>
	[Tooltip("comment")]
	[RequiredField]
	public FsmString mMessage = string.Empty;
	private global::TextDBData mTextData;//!< テキストデータ
	public Vector3 mPos;			//!< 座標
	public float mAngle;			//!< 角度
	
	public override void OnEnter()
	{
		global::TutorialGameScript scri = global::GameContext.instance.getGameControllerScript().mTutorialObj.GetComponent<global::TutorialGameScript>();
		if (scri) {
			// 値取得
			mTextData = global::MonoBehaviourSingleton<global::TextManager>.GetInstance().DB.GetTextData("TUTORIAL", mMessage.ToString());
			scri.setFukidashi(mTextData.Texts, mPos, mAngle);
		}
	}
	
	public override void OnExit()
	{
		global::TutorialGameScript scri = global::GameContext.instance.getGameControllerScript().mTutorialObj.GetComponent<global::TutorialGameScript>();
		if (scri) {
			scri.closeFukidashi();
		}
	}
}

/// <summary>
/// クリックを待つスクリプト
/// </summary>
public class HowToPlayInputWait : FsmStateAction
{
	/// <summary>
	/// 画面がクリックできるまでにかかる時間
	/// </summary>
	private float mClickWait = 1.0f;
	
	public override void OnEnter()
	{
		// The game controller takes priority when it is active in the hierarchy; otherwise the
		// main screen's HowToMngScript is used, and if neither is active nothing happens. The
		// fixed 1 second wait means clicks in the first second are ignored.
		if (global::GameContext.instance.getGameControllerScript().gameObject.activeInHierarchy) {
			global::TutorialGameScript scri = global::GameContext.instance.getGameControllerScript().mTutorialObj.GetComponent<global::TutorialGameScript>();
			if (scri) {
				scri.clickInit(mClickWait);
			}
		} else if (global::GameContext.instance.getMainScreenScript().gameObject.activeInHierarchy) {
			global::HowToMngScript scri = global::GameContext.instance.getMainScreenScript().mHowToMngScript;
			if (scri) {
				scri.clickInit(mClickWait);
			}
		}
	}
	
	public override void OnUpdate()
	{
		// The target is chosen again each frame, so if the active screen changes, updates go to
		// the other script.
		if (global::GameContext.instance.getGameControllerScript().gameObject.activeInHierarchy) {
			global::TutorialGameScript scri = global::GameContext.instance.getGameControllerScript().mTutorialObj.GetComponent<global::TutorialGameScript>();
			if (scri) {
				scri.clickUpdate();
			}
		} else if (global::GameContext.instance.getMainScreenScript().gameObject.activeInHierarchy) {
			global::HowToMngScript scri = global::GameContext.instance.getMainScreenScript().mHowToMngScript;
			if (scri) {
				scri.clickUpdate();
			}
		}
	}
}

/// <summary>
/// スワイプ用
/// </summary>
public class HowToPlaySwipeScript : FsmStateAction
{
	public string mParentPass;

	public override void OnEnter()
	{
		global::TutorialGameScript scri = global::GameContext.instance.getGameControllerScript().mTutorialObj.GetComponent<global::TutorialGameScript>();
		if (scri) {
			// Passes the parent path so the swipe guide is placed under that object.
			scri.setSwipe(mParentPass);
		}
	}

	public override void OnExit()
	{
		global::TutorialGameScript scri = global::GameContext.instance.getGameControllerScript().mTutorialObj.GetComponent<global::TutorialGameScript>();
		if (scri) {
			scri.closeSwipe();
		}
	}
}

/// <summary>
/// ウィンドウ表示用
/// </summary>
public class HowToPlayWindowScript : FsmStateAction
{
	/// <summary>
	/// 説明テキスト
	/// </summary>
	[Tooltip("text")]
	[RequiredField]
	public FsmString mMessage = string.Empty;
	
	/// <summary>
	/// テキストデータ
	/// </summary>
	private global::TextDBData mTextData;
	
	/// <summary>
	/// サムネイルURL
	/// </summary>
	[Tooltip("texture url")]
	public string mTexURL = string.Empty;
	
	/// <summary>
	/// 表示位置
	/// </summary>
	[Tooltip("target position")]
	public Vector2 mTargetPos;
	
	/// <summary>
	/// YellowBarかどうか
	/// </summary>
	[Tooltip("YellowBar")]
	[RequiredField]
	public bool mIsYellowBar;
	
	[Tooltip("is smile ?")]
	[UIHint(UIHint.Variable)]
	public bool mSuzuSmile;
	
	[Tooltip("is Target change ?")]
	[UIHint(UIHint.Variable)]
	public bool mTargetChange;
	
	/// <summary>
	/// データ取得
	/// </summary>
	public override void OnEnter()
	{
		string tex = mTexURL;
		// Every message starts with this prefix. When the text DB has no entry, the raw key is
		// appended; for example, a missing key "ABC" becomes "[000000]ABC".
		string mss = "[000000]";
		// 値取得
		mTextData = global::MonoBehaviourSingleton<global::TextManager>.GetInstance().DB.GetTextData("TUTORIAL", mMessage.ToString());
		
		// メッセージ作成
		if (mTextData == null) {
			// 生データ
			mss += mMessage.ToString();
		} else {
			// テキスト
			mss += mTextData.Texts;
		}
		
		// メッセージ追加
		if (global::GameContext.instance.getGameControllerScript().gameObject.activeInHierarchy) {
			global::TutorialGameScript scri = global::GameContext.instance.getGameControllerScript().mTutorialObj.GetComponent<global::TutorialGameScript>();
			if (scri) {
				// The yellow-bar path uses only the text and target position; the texture, smile
				// and target-change flags are not used there.
				if (mIsYellowBar) {
					scri.setBarMessage(mss, mTargetPos);
				} else {
					scri.setMessage(mss, tex, mTargetPos, mSuzuSmile, mTargetChange);
				}
			}
		} else if (global::GameContext.instance.getMainScreenScript().gameObject.activeInHierarchy) {
			global::HowToMngScript scri = global::GameContext.instance.getMainScreenScript().mHowToMngScript;
			if (scri) {
				// The main-screen path passes text, texture and smile but not the target position.
				scri.setMessage(mss, tex, mSuzuSmile);
			}
		}
	}
	
	public override void OnExit()
	{
		// The close target is chosen at exit time, which can differ from the one chosen on entry
		// if the active screen changed.
		if (global::GameContext.instance.getGameControllerScript().gameObject.activeInHierarchy) {
			global::TutorialGameScript scri = global::GameContext.instance.getGameControllerScript().mTutorialObj.GetComponent<global::TutorialGameScript>();
			if (scri) {
				scri.closeMessage();
			}
		} else if (global::GameContext.instance.getMainScreenScript().gameObject.activeInHierarchy) {
			global::HowToMngScript scri = global::GameContext.instance.getMainScreenScript().mHowToMngScript;
			if (scri) {
				scri.closeMessage();
			}
		}
	}
}
}

/// <summary>
/// 丸型用
/// </summary>
[System.Serializable]
public class LineMask
{
	/// <summary>
	/// The sprite whose fillAmount is drained; setUp hides it and init shows it.
	/// </summary>
	public UISprite mMaskSprite;
	private float mCount;
	private bool mIsDisp;
	
	// 値を作成
	private float mFill = 0.25f;

	/// <summary>
	/// mFill begins at 0.25, and update multiplies it by 4 so fillAmount runs from 1 down to 0.
	/// </summary>
	public void setUp()
	{
		mMaskSprite.gameObject.SetActive(false);
		mIsDisp = false;
	}

	public void init(float waitCount)
	{
		// Starts the delay and shows the sprite; mFill is not reset here.
		mCount = waitCount;
		mIsDisp = true;
		mMaskSprite.gameObject.SetActive(true);
	}

	public void update()
	{
		if (mIsDisp) {
			// Uses the fixed time step, so each call subtracts the same amount wherever update is
			// called from.
			mCount -= Time.fixedDeltaTime;
			// Draining starts only after the delay ends and stops at zero. With a 0.02 step,
			// fillAmount goes 0.92, 0.84, ... and reaches 0 after about 13 calls.
			if (mCount < 0 && mFill > 0) {
				mFill -= Time.fixedDeltaTime;
				if (mFill < 0) {
					mFill = 0;
				}
				mMaskSprite.fillAmount = (mFill * 4);
			}
		}
	}
}
