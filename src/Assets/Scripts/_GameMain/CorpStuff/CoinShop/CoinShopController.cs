/*
 * Builds and runs the coin shop screen as a small state machine driven from Update.
 * Purchase-enabled players get the purchase manager set up with this controller as its delegate,
 * followed by an age-limit lookup; the delegate callbacks then load the product list and stack
 * panels under this transform. The panels are an optional offer banner, one row per product and
 * the law-text panel. A completed payment switches to the update state, which posts the session to
 * the server, refreshes asset, player and deck data from the reply, and asks for the product list
 * again so the panels are rebuilt.
 */
using UnityEngine;
using System.Collections;
using Item;

namespace CoinShop
{
	public class CoinShopController : MonoBehaviour, PurchaseManagerDelegate {
		enum STATE {
			STATE_EXEC,
			STATE_WAIT,
			STATE_UPDATE,
			STATE_CLOSED
		};
		public GameObject mCoinShopListPrefab = null;
		public GameObject mNoahOfferPrefab = null;
		public GameObject mLawTextPrefab = null;
		/// <summary>
		/// mPosPrefab is repositioned directly rather than instantiated; CreatePanel moves it 50
		/// units below the last panel to mark the bottom gap.
		/// </summary>
		public GameObject mPosPrefab = null;
		/// <summary>
		/// Product list from the last completed list request; while it is null, CreatePanel builds
		/// only the offer and law-text panels.
		/// </summary>
		private PurchaseItemTypeData[] mCoinShopTypeData = null;

		// パネル類
		private GameObject mNoahOfferObj = null;
		private GameObject mLawTextObj = null;
		/// <summary>
		/// Panels made by CreatePanel, kept so DeletePanel can destroy them before a rebuild.
		/// </summary>
		private System.Collections.Generic.List<GameObject> mPanelList = new System.Collections.Generic.List<GameObject>();

		private Util.Mode<CoinShopController, STATE> mMode;
		// Use this for initialization
		void Start() {
			mMode = new Util.Mode<CoinShopController, STATE>(this);
			// Only purchase-enabled players enter EXEC; everyone else gets the closed dialog and
			// no purchase manager setup.
			if (GameContext.instance.mPlayerData.PurchaseEnable) {
				mMode.Set(STATE.STATE_EXEC);
			}
			else {
				mMode.Set(STATE.STATE_CLOSED);
			}
			if (GameContext.instance.isGameStart() == false) {
				// タブが追加されない、うまくいえないけど表示がずれるので
				PanelHolderScript panelHolder = GameContext.instance.getMainScreenScript().mPanelHolderScript;
				if (panelHolder) {
					panelHolder.coinShopRevSet();
				}
			}
		}

		// Update is called once per frame
		void Update() {
			mMode.Proc();
		}

		void OnDestroy() {
			// Unregisters the delegate so purchase callbacks that arrive after destruction are not
			// sent to this object.
			PurchaseManager.setManagerDelegator(null);
			mCoinShopTypeData = null;

			mNoahOfferObj = null;
			mLawTextObj = null;
		}


		/// <summary>
		/// イニット処理
		/// </summary>
		void STATE_EXEC_Init() {

			// The manager must be initialised and this object registered as delegate before the
			// lookup starts, so the response can reach this controller; OnFindAgeLimitRequest
			// hides the indicator shown here.
			PurchaseManager.Init();
			PurchaseManager.setManagerDelegator(this);

			ConnectingScreen.ShowIndicator();
			PurchaseManager.findAgeLimitUserData();

			// WAIT has no work of its own; progress comes only from the delegate callbacks below.
			mMode.Set(STATE.STATE_WAIT);



		}

		/// <summary>
		/// イニット処理
		/// </summary>
		void STATE_CLOSED_Init() {
			// Entered when purchasing is disabled; nothing else is loaded, so the shop shows no
			// panels.
			CommonDialog.GetInstance().Show(163);
		}

		/// <summary>
		/// 更新処理
		/// </summary>
		void STATE_UPDATE_Init() {
			// The request path is the update endpoint followed by the session fields plus master
			// version, JSON-encoded in XOR mode.
			Hashtable reqParam = new Hashtable();
			JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref reqParam);
			reqParam = SessionData.SetMasterVersion(reqParam);

			string buf = NetworkSecurity.JsonEncode(reqParam, Ralnezo.Security.Mode.X_OR);
			ServerModule module = new ServerModule("game/coinshop/update/" + buf);

			module.SetCallBackOnLoadEnd(
				(IServerModule m) => {
					ServerModule sm = m as ServerModule;

					if (sm != null) {
						// Exceptions and timeouts show the same two-button dialog: button 0 sends
						// the same module again, button 1 reboots the game, each queued through
						// SetNextCallBack rather than run inside the button handler.
						if (sm.Request.exception != null) {
							CommonDialog.GetInstance().SetButton0_CallBack(
							() => {
								CommonDialog.GetInstance().SetNextCallBack(
								() => {
									MonoBehaviourSingleton<ServerManager>.GetInstance().Request(sm);
								});
								return -1;
							});
							CommonDialog.GetInstance().SetButton1_CallBack(
							() => {
								CommonDialog.GetInstance().SetNextCallBack(
								() => {
									GameContext.instance.sceneControllerScript.rebootGame();
								});
								return -1;
							});
							CommonDialog.GetInstance().Show(1);
						}
						else if (ServerModule.timeOut(sm)) {
							CommonDialog.GetInstance().SetButton0_CallBack(
							() => {
								CommonDialog.GetInstance().SetNextCallBack(
								() => {
									MonoBehaviourSingleton<ServerManager>.GetInstance().Request(sm);
								});
								return -1;
							});
							CommonDialog.GetInstance().SetButton1_CallBack(
							() => {
								CommonDialog.GetInstance().SetNextCallBack(
								() => {
									GameContext.instance.sceneControllerScript.rebootGame();
								});
								return -1;
							});
							CommonDialog.GetInstance().Show(1);
						}
						else if (ServerModule.isSuccess(sm)) {

							string str = sm.Request.response.Text;
							AppDebug.Log(str);
							string decryptstr = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, str, null);
							AppDebug.Log(decryptstr);
							Hashtable json_hash = Dorbetor.NewJSON.JsonDecode(decryptstr) as Hashtable;
							if (decryptstr != null) {
								//ゲームコンテキストにアセット枚数等を保持する
								GameContext.instance.UpdateAssetDataFromJson(json_hash);
								GameContext.instance.UpdatePlayerDataFromJson(json_hash);
								GameContext.instance.UpdateDeckDataFromJson(json_hash);
							}
							else {
								// If the decrypted text is null, the dialog offers a reboot as the
								// only action.
								CommonDialog.GetInstance().SetButton0_CallBack(
								() => {
									CommonDialog.GetInstance().SetNextCallBack(
									() => {
										GameContext.instance.sceneControllerScript.rebootGame();
									});
									return -1;
								});
								CommonDialog.GetInstance().Show(2);

							}
						}
						else {
							// Any other non-success status also offers only a reboot.
							CommonDialog.GetInstance().SetButton0_CallBack(
							() => {
								CommonDialog.GetInstance().SetNextCallBack(
								() => {
									GameContext.instance.sceneControllerScript.rebootGame();
								});
								return -1;
							});
							CommonDialog.GetInstance().Show(2);
						}


					}
					// This runs after every outcome, even when an error dialog is up, so the list
					// is requested again and the state returns to WAIT.
					PurchaseManager.getProductsList();
					mMode.Set(STATE.STATE_WAIT);
					return true;
				});
			// Returns at once; the callback above runs when the server manager finishes the
			// request.
			MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);

		}

		/// <summary>
		/// ロード処理
		/// </summary>
		private void LoadData() {
			// This guard leaves the screen with no panels and sends no list request.
			if (GameContext.instance == null || GameContext.instance.mSession == null) {
				Debug.Log("error!");
				return;
			}
			ConnectingScreen.ShowIndicator();


			// The response comes back in OnProductsListRequest, which hides this indicator.
			PurchaseManager.getProductsList();

		}

		/// <summary>
		/// 通信結果からパネルの表示を行う
		/// </summary>
		private void analyzeResponse(PurchaseItemTypeData[] data) {
			// The list is stored first because CreatePanel reads mCoinShopTypeData; old panels are
			// removed before new ones are stacked.
			mCoinShopTypeData = data;

			// 登録済みのパネルがあれば削除
			DeletePanel();

			CreatePanel();

			ScrollIn();
		}

		/// <summary>
		/// パネルリストの削除
		/// </summary>
		private void DeletePanel() {
			foreach (GameObject go in mPanelList) {
				// Unity destroys objects at the end of the frame, so each panel is detached first;
				// unparenting takes it out of this transform's hierarchy at once.
				go.transform.parent = null;
				GameObject.Destroy(go);
			}
			mPanelList.Clear();
		}

		/// <summary>
		/// パネルの作成
		/// </summary>
		private void CreatePanel() {
			// This only drops references and destroys nothing, which is why analyzeResponse calls
			// DeletePanel before it.
			mPanelList.Clear();

			// 話題のおすすめ
			float a = 20.0f;
			// The offer banner panel is added only while the offer flag is set.
			if (NoahUnity.Noah.Instance.GetOfferFlag()) {
				mNoahOfferObj = Instantiate(mNoahOfferPrefab) as GameObject;
				NoahOfferComponent noahOffer = mNoahOfferObj.GetComponent<NoahOfferComponent>();
				noahOffer.SetNextBtn();
				mNoahOfferObj.transform.parent = transform;
				mNoahOfferObj.transform.localPosition = new Vector3(0.0f, -a, 0.0f);
				a += mNoahOfferObj.GetComponent<BoxCollider>().size.y;
				mPanelList.Add(mNoahOfferObj.gameObject);
			}


			if (mCoinShopTypeData != null) {




				for (int i = 0; i < mCoinShopTypeData.Length; ++i) {
					GameObject coinShopList = Instantiate(mCoinShopListPrefab) as GameObject;
					CoinShopListComponent coinShop = coinShopList.GetComponent<CoinShopListComponent>();
					coinShop.SetData(mCoinShopTypeData[i]);
					coinShopList.transform.parent = transform;
					coinShopList.transform.localPosition = new Vector3(0.0f, -a, 0.0f);
					a += coinShopList.GetComponent<BoxCollider>().size.y;
					mPanelList.Add(coinShopList.gameObject);
				}
			}


			// 法律上
			mLawTextObj = Instantiate(mLawTextPrefab) as GameObject;
			// The law-text panel is always added last, even when the product list is empty or
			// null.
			LawTextComponent lawText = mLawTextObj.GetComponent<LawTextComponent>();
			lawText.SetNextBtn();
			mLawTextObj.transform.parent = transform;
			mLawTextObj.transform.localPosition = new Vector3(0.0f, -a, 0.0f);
			a += mLawTextObj.GetComponent<BoxCollider>().size.y;
			mPanelList.Add(mLawTextObj.gameObject);


			// 下の隙間
			mPosPrefab.transform.localPosition = new Vector3(0.0f, -(a + 50.0f), 0.0f);

			// The holder is resized to the running total, while the marker above sits 50 units
			// lower; in the example that is size 500 and marker -550.
			float aa = a;
			PanelHolderScript panelHolder = GameContext.instance.getMainScreenScript().mPanelHolderScript;
			panelHolder.resizePanel(aa);

		}

		/// <summary>
		/// パネルを流し込む
		/// 今は流し込まない
		/// </summary>
		private void ScrollIn() {
		}

		/// <summary>
		/// パネルのクリア
		/// </summary>
		private void ClearPanel() {
			// Product rows are found through the hierarchy here, not through mPanelList.
			CoinShopListComponent[] grs = GetComponentsInChildren<CoinShopListComponent>();
			foreach (CoinShopListComponent gr in grs) {

				GameObject.Destroy(gr.gameObject);
			}

			if (mNoahOfferObj != null) {
				GameObject.Destroy(mNoahOfferPrefab.transform.gameObject);
			}

			if (mLawTextObj != null) {
				GameObject.Destroy(mLawTextObj);
			}

			mCoinShopTypeData = null;
		}

		public void OnFindAgeLimitRequest(Purchase.AGE_LIMIT_REQUEST status, int year, int month, int neterr_code) {
			// Only a completed or already-known age limit leads on to the product list; any other
			// status builds panels from whatever data is already held.
			ConnectingScreen.HideIndicator();
			switch (status) {
				case Purchase.AGE_LIMIT_REQUEST.COMPLETED:
				case Purchase.AGE_LIMIT_REQUEST.ALREADY:
					LoadData();
					break;
				default:
					CreatePanel();
					break;
			}
		}

		/// <summary>
		/// 年齢制限情報更新レスポンス
		/// </summary>
		/// <param name="status"></param>
		/// <param name="year"></param>
		/// <param name="month"></param>
		/// <param name="neterr_code"></param>
		public void OnUpdateAgeLimitRequest(Purchase.AGE_LIMIT_UPDATE status, string year, string month, int neterr_code) {
			ConnectingScreen.HideIndicator();
			switch (status) {
				case Purchase.AGE_LIMIT_UPDATE.COMPLETED:
					// ダイアログを表示して完了させる
					CommonDialog.GetInstance().SetButton0_CallBack(
						() => {
							// After the confirmation is dismissed, the product list is loaded.
							CommonDialog.GetInstance().SetNextCallBack(
								() => {
							LoadData();
						});
							return -1;
						});
						// The dialog's comment text is used as a format string, with year and
						// month as arguments 0 and 1.
						CommonDialog.GetInstance().SetOpeningCallBack(
							(ref string title, ref string comment, ref string button0, ref string button1, ref string button2) => {
							comment = string.Format(comment, year, month);
						});
					CommonDialog.ShowDialog(189);
					break;
				default:
					CreatePanel();
					break;
			}
		}

		/// <summary>
		/// 商品リスト要求レスポンス
		/// </summary>
		/// <param name="status"></param>
		/// <param name="data"></param>
		public void OnProductsListRequest(Purchase.PURCHASE_LIST_REQUEST status, PurchaseItemTypeData[] data) {
			ConnectingScreen.HideIndicator();
			switch (status) {
				// A failed list request still builds the offer and law-text panels, plus rows for
				// any list stored earlier.
				case Purchase.PURCHASE_LIST_REQUEST.COMPLETED:
					analyzeResponse(data);
					break;
				default:
					CreatePanel();
					break;
			}
		}

		public void OnPaymentCompleted() {
			// Payment completion starts the server update state, which refreshes player data and
			// then reloads the list.
			mMode.Set(STATE.STATE_UPDATE);
		}

		/// <summary>
		/// Only logs; no dialog is opened here.
		/// </summary>
		public void ShowLawTextDialog() {
			Debug.Log("CoinShopController - ShowLawTextDialog");
		}

		public void ShowNoahOfferWindow() {
			Debug.Log("CoinShopController - ShowNoahOfferWindow");
		}





	}
}
