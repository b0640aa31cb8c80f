/*
 * Connects in-app purchasing and an age check to an Android Java plugin and a game server, and
 * reports results through a static PurchaseInterface callback. init must run first: it attaches
 * this component, stores the callback and creates the plugin object that the dialog and purchase
 * calls use. A purchase runs buyProduct, then couldBuyPaymentUserData (a server permission check),
 * then retryProduct and calcBuyingProduct (the plugin), and transaction states come back as status
 * strings in OnPluginPaymentTransaction. The age check runs findAgeLimitUserData, a confirm
 * dialog, a picker and then updateAgeLimitUserData, with session id, cached age and flags shared
 * in static fields. Each server request is JSON, encrypted with Security in X_OR mode and appended
 * to the URL path of a GET.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using Ralnezo;
using Security = Ralnezo.Security;
using Dorbetor;

public class Purchase : MonoBehaviour
{
    /// <summary>
    /// Compared against the plugin's status string in OnPluginConfrimAgeLimit; any other value is
    /// reported as AGE_LIMIT_REQUEST.INVALID.
    /// </summary>
    private const string CONFRIM_AGE_LIMIT_OK     = "ConfrimAgeLimitOK";
    private const string CONFRIM_AGE_LIMIT_CANCEL = "ConfrimAgeLimitCancel";
    
	/// <summary>
	/// Compared in OnPluginInputAgeLimitFailed; a status matching neither constant is ignored.
	/// </summary>
	private const string INPUT_AGE_LIMIT_CANCEL = "InputAgeLimitCancel";
	private const string INPUT_AGE_LIMIT_RETRY  = "InputAgeLimitRetry";
	

	/// <summary>
	/// Result passed to OnGetSCTL: COMPLETED when the response holds a url, SVERROR when it cannot
	/// be decoded or lacks one, NETERROR on a transport error.
	/// </summary>
	public enum SCTL_REQUEST {
		NONE = 0,
		COMPLETED,
		SVERROR,
		NETERROR,
	}

    /// <summary>
    /// Mapped to PAYMENT_TRANSACTION in OnPluginPaymentTransaction; the deferred string has no
    /// branch there, so it arrives as NONE.
    /// </summary>
    private const string PAYMENT_TRANSACTION_PURCHASING = "PaymentTransactionPurchasing";
    private const string PAYMENT_TRANSACTION_PURCHASED = "PaymentTransactionPurchased";
    private const string PAYMENT_TRANSACTION_FAILED    = "PaymentTransactionFailed";
    private const string PAYMENT_TRANSACTION_VERIFY    = "PaymentTransactionVerify";
    private const string PAYMENT_TRANSACTION_DEFERRED  = "PaymentTransactionDeferred";
    
	protected class PurchaseListData
    {
        public PurchaseItemTypeData[] purchase_list;
	}
	/// <summary>
	/// Shape decoded by Rpc for the find and update age requests; year and month stay strings and
	/// are parsed on demand by the year and month properties.
	/// </summary>
	protected class AgeLimitData
	{
		public int    error;
		public string input_year;
		public string input_month;
		public string confrim_msg;
	}
	/// <summary>
	/// Decoded from the could_buy_payment response; error above zero means the server refuses the
	/// purchase, and dialog_msg is the text shown for it.
	/// </summary>
	protected class CouldBuyPaymentData
	{
		public int    error;
		public string dialog_msg;
	}

    public enum PURCHASE_LIST_REQUEST
    {
        NONE = 0,
        COMPLETED, // 取得完了
        FAILED,    // サーバ側から取得失敗
        NETERROR,  // 通信エラー
    };
	public enum AGE_LIMIT_REQUEST
	{
		NONE = 0,
		COMPLETED, // 入力完了(通知済み)
		FAILED,    // 入力失敗(通知済み)
		SVERROR,   // サーバ通信エラー
		INVALID,   // 無効
		ALREADY,   // 入力済み
		CANCEL,    // キャンセルボタンクリック
		FIRST,     // 初回入力
		NETERROR,  // 通信エラー
	};
	public enum AGE_LIMIT_UPDATE
	{
		NONE = 0,
		COMPLETED, // 通信完了
		SVERROR,   // 通信失敗
		NETERROR,  // 通信エラー
	};
	/// <summary>
	/// NONE is also what callers get for any status string the mapping does not recognise.
	/// </summary>
	public enum PAYMENT_TRANSACTION {
        NONE = 0,
		PURCHASING,
		PURCHASED, // レシート検証はまだ行わない
	   	FAILED,
	   	VERIFY,	   // レシート検証要求(このタイミングでレシート検証を行う)
	};
    public enum COULD_BUY_PAYMENT_FAILED
    {
        NONE = 0,
        FAILED,   // 購入NG
        SVERROR,  // 通信エラー
        NETERROR, // 通信エラー
    };

	/// <summary>
	/// Created in init; every method that calls it needs init to have run first.
	/// </summary>
	private static AndroidJavaObject mPurchase = null;

	/// <summary>
	/// The first Purchase component to reach Start claims this; later components leave it
	/// unchanged.
	/// </summary>
	private static Purchase instance = null;
	private static GameObject mGameObject = null;

	private static PurchaseInterface callback = null;

	/// <summary>
	/// Non-null while a purchase is in progress; buyProduct refuses a new purchase until
	/// finishPurchase or destroy clears it.
	/// </summary>
	private static string   mProductsId           = null;
    /// <summary>
    /// Latest session id, kept because plugin callbacks such as OnPluginConfrimAgeLimit receive
    /// none and must reuse it.
    /// </summary>
    private static string   mSessionId            = null;
	private static string   mAgeLimitInputYear    = null;
	private static string   mAgeLimitInputMonth   = null;
	/// <summary>
	/// Passed to the picker; set true by init and when the server has no age on record, false once
	/// an age is stored.
	/// </summary>
	private static bool     bAgeLimitFirstAccess  = false;
	/// <summary>
	/// Once true, findAgeLimitUserData answers ALREADY from the cached year and month without
	/// contacting the server.
	/// </summary>
	private static bool     bConfrimAgeLimit      = false;
	private static string   mErrorAgeLimitMsg     = null;
	
	/// <summary>
	/// Stops showSCTLDialog from starting a second request; the failure paths reset it before
	/// showing the error dialog.
	/// </summary>
	public static bool   sending = false;
    /// <summary>
    /// When false, every dialog helper returns at once and the request handlers report errors
    /// through the callback instead of showing dialogs.
    /// </summary>
    private static bool mIsEnableSystemDialog = true;

	/// <summary>
	/// Parses the cached string; null or non-numeric text gives 0, so "2001" yields 2001 and "abc"
	/// yields 0.
	/// </summary>
	private static int year {
		get {
			int num = 0;
			if (int.TryParse(mAgeLimitInputYear, out num)) {
				return num;
			} else {
				return 0;
			}
		}
	}
	private static int month {
		get {
			int num = 0;
			if (int.TryParse(mAgeLimitInputMonth, out num)) {
				return num;
			} else {
				return 0;
			}
		}
	}
	
	public void Start()
	{
		if (instance == null) {
			instance = this;
		}
	}

	/// <summary>
	/// A null gameObj creates a new object named PurchasePref; each call adds another Purchase
	/// component and resets the first-access flag.
	/// </summary>
	public static void init(GameObject gameObj, PurchaseInterface _callback)
	{
		if (gameObj != null) {
			mGameObject = gameObj;
		} else {
			mGameObject = new GameObject("PurchasePref");
		}
		mGameObject.AddComponent<Purchase>();

		callback = _callback;
		bAgeLimitFirstAccess = true;

	    // The plugin receives the GameObject's name so that its results can reach the OnPlugin
	    // methods.
	    mPurchase = new AndroidJavaObject("com.dorbetor.purchase.PurchasePlugin");
	    mPurchase.Call("init", mGameObject.name);
	}
    public static void enableSystemDialog(bool is_enable)
    {
        mIsEnableSystemDialog = is_enable;
    }
	public static void getProductsList(string sid)
	{
		mSessionId = sid;

		String url = null;
		url = "purchase/list_android/";

		var param = new Hashtable(){
			{"sid", sid}
			};
		string json = NewJSON.JsonEncode(param);
		string str = Security.encrypt(Security.Mode.X_OR, json);
		var hdl = new HttpHandler(url + str, HttpHandler.Method.GET);
		trace(hdl.url);



		// リクエスト成功
		hdl.loaded = (byte[] data) => {
			// A null body is treated as a server failure, not as a network error.
			if (data == null) {
				// エラー
				if (callback != null) callback.OnProductsListRequest(PURCHASE_LIST_REQUEST.FAILED);
				return;
			}

			String result = Encoding.UTF8.GetString(data);
			string dec = Security.decrypt(Security.Mode.X_OR, result, null);
			
			

			// A response that cannot be decrypted falls through to FAILED below.
			if (dec != null) {
				// 成功
				var rpcData = (Hashtable)NewJSON.JsonDecode(dec);
				var resultData = (ArrayList)rpcData["purchase_list"];
				// One entry per element of purchase_list; an empty list still reports COMPLETED
				// with a zero-length array.
				PurchaseItemTypeData[] purchaseList = new PurchaseItemTypeData[resultData.Count];
				var index = 0;
				foreach (Hashtable item in resultData) {
					purchaseList[index++] = new PurchaseItemTypeData(item);
				}

				if (callback != null) callback.OnProductsListRequest(PURCHASE_LIST_REQUEST.COMPLETED, purchaseList);
				return;
            }
            
            // 失敗
            if (callback != null) callback.OnProductsListRequest(PURCHASE_LIST_REQUEST.FAILED);
            return;
		};
        // エラー出力、またはキャンセル
        hdl.error = (int error_code, HttpHandler handle) => {
            if (callback != null) {
                callback.OnProductsListRequest(PURCHASE_LIST_REQUEST.NETERROR, null, error_code);
            }
        };

		// 通信
		httpConnect(hdl);
	}

	/// <summary>
	/// A pending product id makes this report FAILED and leave the pending state untouched;
	/// otherwise the id is stored before the server check because couldBuyPaymentUserData reads it.
	/// </summary>
	public static void buyProduct(string sid, string products_id)
	{
		// 通信でエラーした場合とかこっちに来るかも
		if (mProductsId != null) {
			buyProductFailed();
			return;
		}

        mProductsId = products_id;
        mSessionId = sid;
        
        couldBuyPaymentUserData(sid);
	}
	/// <summary>
	/// Called when the server approves; it reuses the stored id, and with none stored it reports
	/// FAILED.
	/// </summary>
	public static void retryProduct()
	{
		if (mProductsId == null) {
			buyProductFailed();
			return;
		}

		calcBuyingProduct(mProductsId);
	}

	public static void BuyPc()
	{

	}
	/// <summary>
	/// Results of the plugin purchase arrive later, as status strings, in
	/// OnPluginPaymentTransaction.
	/// </summary>
	private static void calcBuyingProduct(string products_id)
	{
		mPurchase.Call("buyProduct", products_id);
	}

	/// <summary>
	/// With a callback, the callback is left to call finishPurchase; without one, the purchase is
	/// finished here so a later buyProduct is not blocked.
	/// </summary>
	private static void buyProductFailed()
	{
		// エラー終了
		if (callback != null) {
			callback.OnPaymentTransaction(PAYMENT_TRANSACTION.FAILED);
		} else {
			finishPurchase();
		}
	}

	/// <summary>
	/// Read from the plugin for its current transaction; nothing is cached on this side.
	/// </summary>
	public static string getReceiptData()
	{
		return mPurchase.Call<string>("getSignedData");
	}
	public static string getSignature()
	{
		return mPurchase.Call<string>("getSignature");
	}
	public static string getTransaction()
	{
		return mPurchase.Call<string>("getTransaction");
	}

	/// <summary>
	/// Clearing the id first lets the next buyProduct through, then the plugin closes its
	/// transaction.
	/// </summary>
	public static void finishPurchase()
	{
		mProductsId = null;
		mPurchase.Call("finishTransaction");
	}
	
	/// <summary>
	/// Releases the plugin, destroys the GameObject that was in use and drops any pending product
	/// id.
	/// </summary>
	public static void destroy()
	{
		mPurchase.Call("destroy");

		if (mGameObject != null) {
			Destroy(mGameObject);
		}
		mProductsId = null;
	}
	
	public static void findAgeLimitUserData(string sid)
	{
		// Cached result short-circuits the request; year and month come from the parsed strings.
		if (bConfrimAgeLimit) {
			if (callback != null) callback.OnFindAgeLimitRequest(AGE_LIMIT_REQUEST.ALREADY, year, month);
			return;
		}

		mSessionId = sid;

		String url = "purchase/find_age_limit/";
		var param = new Hashtable() {
			{"sid", sid}
			};
		string json = NewJSON.JsonEncode(param);
		string str = Security.encrypt(Security.Mode.X_OR, json);
		var hdl = new HttpHandler(url + str, HttpHandler.Method.GET);
		trace(hdl.url);
		
		
		
		// 成功
		hdl.loaded = (byte[] data) => {
			String result = Encoding.UTF8.GetString(data);
			
			var rpcData = new Rpc<AgeLimitData,int>(Security.Mode.X_OR, result);
			
			// 異常がRPCで返ってきたらエラー出力
			if (rpcData.err > 0) {
				if (callback != null) callback.OnFindAgeLimitRequest(AGE_LIMIT_REQUEST.FAILED);
				return;
			}

			if (rpcData.data != null) {
				// Non-zero error means no age on record: with dialogs on, the user is asked to
				// confirm, and the answer returns in OnPluginConfrimAgeLimit.
				if (rpcData.data.error != 0) {
					bAgeLimitFirstAccess = true;
                    
                    if (mIsEnableSystemDialog) {
                        showDialogConfrimAgeLimit(rpcData.data.confrim_msg);
					} else {
						if (callback != null) callback.OnFindAgeLimitRequest(AGE_LIMIT_REQUEST.SVERROR);
					}
				} else {
					// An age is on record, so it is cached and later find calls return ALREADY
					// without a request.
					bAgeLimitFirstAccess = false;
					bConfrimAgeLimit = true;
					mAgeLimitInputYear  = rpcData.data.input_year;
					mAgeLimitInputMonth = rpcData.data.input_month;

					if (callback != null) callback.OnFindAgeLimitRequest(AGE_LIMIT_REQUEST.ALREADY, year, month);
				}
				return;
			}
			
			// 失敗
			if (callback != null) callback.OnFindAgeLimitRequest(AGE_LIMIT_REQUEST.INVALID);
		};
        // エラー出力
        hdl.error = (int error_code, HttpHandler handle) => {
            if (callback != null) {
                callback.OnFindAgeLimitRequest(AGE_LIMIT_REQUEST.NETERROR, 0,0, error_code);
            }
        };

		// 通信
		httpConnect(hdl);
	}
	
	/// <summary>
	/// On success the values the server returns are cached, not the ones sent, and the age counts
	/// as confirmed from then on.
	/// </summary>
	public static void updateAgeLimitUserData(string sid, string year, string month)
	{
		String url = "purchase/update_age_limit/";
		Hashtable param = new Hashtable(){
			{"sid", sid},
			{"year", year},
			{"month", month},
		};
		string json = NewJSON.JsonEncode(param);
		string str = Security.encrypt(Security.Mode.X_OR, json);
		var hdl = new HttpHandler(url + str, HttpHandler.Method.GET);
		trace(hdl.url);
		
		
		
		// 成功
		hdl.loaded = (byte[] data) => {
			String result = Encoding.UTF8.GetString(data);
			
			var rpcData = new Rpc<AgeLimitData,int>(Security.Mode.X_OR, result);
			
			// 異常がRPCで返ってきたらエラー出力
			if (rpcData.err > 0) {
				// エラー終了
				if (mIsEnableSystemDialog) {
					showDialogSVErrorAgeLimit();
				} else {
					if (callback != null) callback.OnUpdateAgeLimitRequest(AGE_LIMIT_UPDATE.SVERROR, rpcData.data.input_year, rpcData.data.input_month, rpcData.err);
				}
				return;
			}

			// 成功
			if (rpcData.data != null) {
				bAgeLimitFirstAccess = false;
				bConfrimAgeLimit = true;
				mAgeLimitInputYear  = rpcData.data.input_year;
				mAgeLimitInputMonth = rpcData.data.input_month;

				if (callback != null) callback.OnUpdateAgeLimitRequest(AGE_LIMIT_UPDATE.COMPLETED, rpcData.data.input_year, rpcData.data.input_month, 0);
				return;
			}

			// 失敗
			if (mIsEnableSystemDialog) {
				showDialogSVErrorAgeLimit();
			} else {
				// Fixed placeholder year and month strings with code -1 when the response carried
				// no data.
				if (callback != null) callback.OnUpdateAgeLimitRequest(AGE_LIMIT_UPDATE.SVERROR, "0000", "00", -1);
			}
		};
		// エラー出力
		hdl.error = (int error_code, HttpHandler handle) => {

			if (mIsEnableSystemDialog) {
				showDialogSVErrorAgeLimit();
			} else {
				if (callback != null) callback.OnUpdateAgeLimitRequest(AGE_LIMIT_UPDATE.NETERROR, "0000", "00", error_code);
			}
		};
		
		// 通信
		httpConnect(hdl);
	}

	/// <summary>
	/// The user's choice comes back as a status string in OnPluginConfrimAgeLimit.
	/// </summary>
	private static void showDialogConfrimAgeLimit(string msg)
	{
        if (!mIsEnableSystemDialog) {
            return;
        }

        var title = "年齢認証が必要です。";
		mPurchase.Call("showAlertConfrim", title, msg);
	}

	/// <summary>
	/// The picker is prefilled with the cached year and month and told whether this is a first
	/// entry.
	/// </summary>
	public static void showInputAgeLimit(string sid)
	{
        if (!mIsEnableSystemDialog) {
            return;
        }

        mSessionId = sid;
		mPurchase.Call("showPickerInput", mAgeLimitInputYear, mAgeLimitInputMonth, bAgeLimitFirstAccess);
	}
	
	public static void showDialogThanksAgeLimit()
	{
        if (!mIsEnableSystemDialog) {
            return;
        }

        String title = "認証完了";
		String msg = "ありがとうございます。\n年齢認証が完了しました。\n引き続きゲームをお楽しみください。";
		showDialog(title, msg);
	}
	
	/// <summary>
	/// The retry or cancel answer arrives in OnPluginInputAgeLimitFailed; retry resends the cached
	/// year and month.
	/// </summary>
	public static void showDialogSVErrorAgeLimit()
	{
        if (!mIsEnableSystemDialog) {
            return;
        }
        
        String title = "認証失敗";
		String msg = "再度送信を行いますか？";
		mPurchase.Call("showAlertSVError", title, msg);
	}
	
	/// <summary>
	/// Reads mProductsId, so buyProduct must store it before calling this.
	/// </summary>
	private static void couldBuyPaymentUserData(string sid)
	{
		String url = "purchase/could_buy_payment/";
		Hashtable param = new Hashtable();
        string os = "Android";
		param.Add("sid", sid);
        param.Add("os_type", os);
		param.Add("product_id", mProductsId);

		string json = NewJSON.JsonEncode(param);
		string str = Security.encrypt(Security.Mode.X_OR, json);
		var hdl = new HttpHandler(url + str, HttpHandler.Method.GET);
		trace(hdl.url);
		
		
		
		// 成功
		hdl.loaded = (byte[] data) => {
			Debug.Log("ret");
			String result = Encoding.UTF8.GetString(data);
			var rpcData = new Rpc<CouldBuyPaymentData,int>(Security.Mode.X_OR, result);
			
			// 異常がRPCで返ってきたらエラー出力
			if (rpcData.err > 0) {
                if (mIsEnableSystemDialog) {
				    calcDialogErrorCouldBuy();
                } else {
                    if (callback != null) callback.OnCouldBuyPaymentFailed(COULD_BUY_PAYMENT_FAILED.SVERROR);
                }
				return;
			}
			
			if (rpcData.data != null) {
				// Error above zero means the purchase is refused; zero lets retryProduct hand the
				// stored id to the plugin.
				if (rpcData.data.error > 0) {
                    if (mIsEnableSystemDialog) {
					    calcDialogCouldNotBuy(rpcData.data.dialog_msg);
                    } else {
                        if (callback != null) callback.OnCouldBuyPaymentFailed(COULD_BUY_PAYMENT_FAILED.FAILED);                        
                    }
				} else {
					retryProduct();
				}
				return;
			}
			
			// エラー
			calcDialogErrorCouldBuy();
		};
		// エラー出力
		hdl.error = (int error_code, HttpHandler handle) => {
			Debug.Log("error");
            if (mIsEnableSystemDialog) {
			    calcDialogErrorCouldBuy();
            } else {
                if (callback != null) callback.OnCouldBuyPaymentFailed(COULD_BUY_PAYMENT_FAILED.NETERROR, error_code);
            }
		};
		
		// 通信
		httpConnect(hdl);
	}

	/// <summary>
	/// finishPurchase runs first so the stored product id is cleared before the callback hears
	/// FAILED.
	/// </summary>
	public static void calcDialogCouldNotBuy(string msg)
	{
        if (!mIsEnableSystemDialog) {
            return;
        }

		finishPurchase();
		
		var title = "年齢認証エラー";
		
		showDialog(title, msg);

		if (callback != null) callback.OnCouldBuyPaymentFailed(COULD_BUY_PAYMENT_FAILED.FAILED);
	}
	
	/// <summary>
	/// Same ordering as calcDialogCouldNotBuy, but with a fixed communication-error message and
	/// SVERROR.
	/// </summary>
	public static void calcDialogErrorCouldBuy()
	{
        if (!mIsEnableSystemDialog) {
            return;
        }

		finishPurchase();
		
		var title = "通信エラー";
		var msg = "通信環境をお確かめください。";

		showDialog(title, msg);

		if (callback != null) callback.OnCouldBuyPaymentFailed(COULD_BUY_PAYMENT_FAILED.SVERROR);
	}
    
    
    
    /// <summary>
    /// Called with the plugin's answer to the confirm dialog; OK opens the picker using the stored
    /// session id.
    /// </summary>
    public void OnPluginConfrimAgeLimit(string status)
    {
        if (status == CONFRIM_AGE_LIMIT_OK) {
            // 年齢認証の入力画面へ
            showInputAgeLimit(mSessionId);
        } else if(status == CONFRIM_AGE_LIMIT_CANCEL) {
            if (callback != null) callback.OnFindAgeLimitRequest(AGE_LIMIT_REQUEST.CANCEL);
        } else {
            if (callback != null) callback.OnFindAgeLimitRequest(AGE_LIMIT_REQUEST.INVALID);
        }
    }



	/// <summary>
	/// The status is JSON holding an age_limit object; year and month are cached before sending so
	/// a retry can resend them.
	/// </summary>
	public void OnPluginInputAgeLimitCompleted(string status)
	{
		Hashtable decoded = (Hashtable)NewJSON.JsonDecode(status);
		Hashtable value = (Hashtable)decoded["age_limit"];
		mAgeLimitInputYear    = value["year"].ToString();
		mAgeLimitInputMonth   = value["month"].ToString();
		updateAgeLimitUserData(mSessionId, mAgeLimitInputYear, mAgeLimitInputMonth);
	}
	public void OnPluginInputAgeLimitFailed(string status)
	{
		if (status == INPUT_AGE_LIMIT_CANCEL) {
            if (callback != null) callback.OnFindAgeLimitRequest(AGE_LIMIT_REQUEST.CANCEL);
		} else if (status == INPUT_AGE_LIMIT_RETRY) {
			updateAgeLimitUserData(mSessionId, mAgeLimitInputYear, mAgeLimitInputMonth);
		}
	}
	
	/// <summary>
	/// Without a callback, only PURCHASED and FAILED finish the purchase automatically; PURCHASING,
	/// VERIFY and NONE leave it open.
	/// </summary>
	public void OnPluginPaymentTransaction(string status)
	{
	    PAYMENT_TRANSACTION trans = PAYMENT_TRANSACTION.NONE;
	    if (status == PAYMENT_TRANSACTION_PURCHASING) {
	        trans = PAYMENT_TRANSACTION.PURCHASING;
	    } else if (status == PAYMENT_TRANSACTION_PURCHASED) {
	        trans = PAYMENT_TRANSACTION.PURCHASED;
	    } else if (status == PAYMENT_TRANSACTION_FAILED) {
	        trans = PAYMENT_TRANSACTION.FAILED;
	    } else if (status == PAYMENT_TRANSACTION_VERIFY) {
	        trans = PAYMENT_TRANSACTION.VERIFY;
        }

		if (callback != null) {
            callback.OnPaymentTransaction(trans);
		} else {
		    switch (trans) {
		      case PAYMENT_TRANSACTION.PURCHASED:
		      case PAYMENT_TRANSACTION.FAILED:
                finishPurchase();
                break;
		    }
		}
	}

	/// <summary>
	/// Opens the URL the server returns, or shows the error dialog; title and msg are captured by
	/// both handlers below.
	/// </summary>
	public static void showSCTLDialog(string sid)
	{
		if (sending) return;
		
		mSessionId = sid;

		String title = "通信エラー";
		String msg   = "通信状態をご確認下さい。";

		String url = null;
		url = "purchase/get_sctl_param/";
		var param = new Hashtable(){
			{"sid", sid}
		};
		string json = NewJSON.JsonEncode(param);
		string str = Security.encrypt(Security.Mode.X_OR, json);
		var hdl2 = new HttpHandler(url + str, HttpHandler.Method.GET);
		trace(hdl2.url);

		// リクエスト成功
		hdl2.loaded = (byte[] data) => {
			if (data != null) {
				String result = Encoding.UTF8.GetString(data);
				string dec = Security.decrypt(Security.Mode.X_OR, result, null);
				if (dec != null) {
					var rpcData = NewJSON.JsonDecode(dec) as Hashtable;
					var sctl = (rpcData != null && rpcData.ContainsKey("sctl_param"))? rpcData["sctl_param"] as Hashtable: null;
					// A non-empty url opens in the browser and returns, skipping the dialog.
					if (sctl != null && sctl.ContainsKey("url")) {
						title = sctl["url"].ToString();
						if (!string.IsNullOrEmpty(title)) {
							Application.OpenURL(title);
							return;
						}
					}
				}
			}
			sending = false;
			showDialog(title, msg);
		};
		// エラー出力、またはキャンセル
		hdl2.error = (int error_code, HttpHandler handle) => {
			sending = false;
			showDialog(title, msg);
		};
		
		// 通信
		httpConnect(hdl2);
		sending = true;
	}

	/// <summary>
	/// Same endpoint as showSCTLDialog, but the result goes to the callback and there is no sending
	/// guard.
	/// </summary>
	public static void getSCTL(string sid)
	{
		mSessionId = sid;

		String url = null;
		url = "purchase/get_sctl_param/";
		var param = new Hashtable(){
			{"sid", sid}
		};
		string json = NewJSON.JsonEncode(param);
		string str = Security.encrypt(Security.Mode.X_OR, json);
		var hdl2 = new HttpHandler(url + str, HttpHandler.Method.GET);
		trace(hdl2.url);

		// リクエスト成功
		hdl2.loaded = (byte[] data) => {
			if (data != null) {
				String result = Encoding.UTF8.GetString(data);
				string dec = Security.decrypt(Security.Mode.X_OR, result, null);
				if (dec != null) {
					var rpcData = NewJSON.JsonDecode(dec) as Hashtable;
					var sctl = (rpcData != null && rpcData.ContainsKey("sctl_param"))? rpcData["sctl_param"] as Hashtable: null;
					if (sctl != null) {
						var url_str = string.Empty;
						if (sctl.ContainsKey("url")) {
							url_str = sctl["url"].ToString();
							// The callback hears COMPLETED with the URL before it is opened.
							if (callback != null) callback.OnGetSCTL(SCTL_REQUEST.COMPLETED, url_str);
							Application.OpenURL(url_str);
							return;
						}
					}
				}
			}
			if (callback != null) callback.OnGetSCTL(SCTL_REQUEST.SVERROR, string.Empty);
		};
		// エラー出力、またはキャンセル
		hdl2.error = (int error_code, HttpHandler handle) => {
			if (callback != null) callback.OnGetSCTL(SCTL_REQUEST.NETERROR, string.Empty, error_code);
		};
		
		// 通信
		httpConnect(hdl2);
	}

	private static void httpConnect(HttpHandler hdl)
	{
		Http.connect(hdl);
	}
	
	/// <summary>
	/// A static call on the plugin's class, independent of the flow that opened the dialog.
	/// </summary>
	public static void showDialog(string title, string msg)
	{
	    mPurchase.CallStatic("showSystemDialog", title, msg);
    }

	public static void trace(string msg)
	{
		Debug.Log(msg);
	}
	/// <summary>
	/// Exceptions the plugin reports are only logged; no callback is told.
	/// </summary>
	public void OnPluginCatchException(string status)
	{
		trace("[Purchase]OnPluginCatchException: " + status);
	}
}
