/*
 * Sends a purchase receipt and its signature to the server for verification, then reports the
 * result through one static PaymentVerifyInterface listener. init, or the component's Start, sets
 * the shared GameObject and listener. verifyData builds and posts the request. The HTTP success or
 * error delegate turns the reply into a STATUS_CODE and passes it to callbackStatus. All state is
 * static, so only one listener receives results at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dorbetor;
using Ralnezo;
using System.Text;

/// <summary>
/// Result record for a verified purchase: Rpc fills it from the server response, and callbackStatus
/// hands it to the listener only with SUCCESS.
/// </summary>
public class PaymentVerifyTypeData
{
    public int purchase_item_data_id;       // 購入パック定義ID
    public string name;                     // アイテム名
    public float price;                       // 課金額
    public int asset_type_id;                 // 購入のアセットタイプ
    public int asset_id;                      // 購入のアセットID
    public int asset_count;                 // 購入数量
    public long purchase_date_ms;           // 購入日時
    public string product_id;               // プロダクトID
    public long transaction_id;             // トランザクションID
}

public class PaymentVerify : MonoBehaviour {

    /// <summary>
    /// Shared by every caller. It is either the object passed to init or one created there, and
    /// destroy removes it.
    /// </summary>
    static GameObject mGameObject;
    public enum STATUS_CODE {
        //! 処理なし
        NONE = 0,
        //! 成功
        SUCCESS,
        //! 失敗
        FAILED,
        //! 通信エラー
        SVERROR,
        //! 不正パケット
        INVALID,
    }
    /// <summary>
    /// Single listener slot. Each init or setCallback call replaces it, and destroy clears it.
    /// </summary>
    static PaymentVerifyInterface callback;
	
	public void Start () 
	{
        // Passes null as the listener, so any callback registered before Start runs is replaced.
        // Register the real listener with setCallback after Start.
        init(this.gameObject, null);
	}
    
    //! クラス破棄
    public static void destroy()
    {
        // The Unity object bool operator is false for both null and already-destroyed objects, so
        // calling destroy twice does not destroy twice.
        if (mGameObject)
        {
            Destroy(mGameObject);
        }

        callback = null;
    }
    //! コールバック登録
    public static void init(GameObject gameObj, PaymentVerifyInterface _callback) 
    {
        // With a null argument, a new GameObject with this component is created. Its Start later
        // calls init again with that same object.
        if (gameObj != null)
        {
            mGameObject = gameObj;
        }
        else
        {
            mGameObject = new GameObject("PaymentVerifyPref");
            mGameObject.AddComponent<PaymentVerify>();
        }

        setCallback(_callback);
    }
    //! コールバック設定
    public static void setCallback(PaymentVerifyInterface _callback) 
    {
        callback = _callback;
    }
    //! 課金検証
    public static void verifyData(string sid, string receipt, string signature)
    {
        // Any missing argument is reported immediately as INVALID, synchronously, and nothing is
        // sent.
        if (sid == null || receipt == null || signature == null)
        {
            callbackStatus(STATUS_CODE.INVALID, null);
            return;
        }

        string url = null;
        Hashtable headerInfo = new Hashtable();
       
        Hashtable info = new Hashtable();

        info.Add("sid", sid);
        
        string info_sid = NewJSON.JsonEncode(info);

        string uuencode_infoSid = Ralnezo.Security.encrypt(Ralnezo.Security.Mode.RSA, info_sid);

        headerInfo.Add("signedData", receipt);
        headerInfo.Add("signature", signature);
        
        url = "purchase/receive_android/";

        //RSA化したパラメータ作成
        string headerInfo_json = NewJSON.JsonEncode(headerInfo);
        // Receipt and signature travel together as one encrypted JSON string in the single POST
        // field "receiptData".
        string rsa_headerInfo_json = Ralnezo.Security.encrypt(Ralnezo.Security.Mode.RSA, headerInfo_json);

        Debug.Log("[Server]PaymentVerify - verifyData(Json)");
        Debug.Log("[Server]PaymentVerify - verifyData(URL): " + url + uuencode_infoSid);

        Dictionary<string, string> dic = new Dictionary<string, string>();
        //!<POSTデータの呼び出し
        dic.Add("receiptData", rsa_headerInfo_json);

        HttpHandler hdl = new HttpHandler(url + uuencode_infoSid, HttpHandler.Method.POST, dic, -1, null, null, null);

        Log.d(hdl.url);

        hdl.loaded = delegate (byte[] data)
        {
            string response = System.Text.Encoding.UTF8.GetString(data);
            Debug.Log("[s_d]PaymentVerify - verifyData(Response): " + response);

            // The UTF-8 response text is parsed by Rpc in X_OR mode, which yields an error number
            // and an optional payload.
            Rpc<PaymentVerifyTypeData, int> rpc = new Rpc<PaymentVerifyTypeData, int>(Ralnezo.Security.Mode.X_OR, response, null);

            // Error mapping: err 1 gives FAILED and any other positive value gives INVALID. For
            // example, err 3 gives INVALID, and err 0 falls through to the payload check.
            if (rpc.err > 0)
            {
                if (rpc.err == 1)
                {
                    callbackStatus(STATUS_CODE.FAILED, null);
                    return;
                }
                else
                {
                    callbackStatus(STATUS_CODE.INVALID, null);
                    return;
                }
            }

            // Even with no error, a reply without a payload is treated as INVALID, so the listener
            // never receives SUCCESS with null data.
            if (rpc.data != null)
            {
                callbackStatus(STATUS_CODE.SUCCESS, rpc.data);
                return;
            }
            else
            {
                callbackStatus(STATUS_CODE.INVALID, null);
                return;
            }
        };

        // Every transport-level failure, whatever its error code, is reported as SVERROR.
        hdl.error = delegate (int error_code, HttpHandler handle)
        {
            Dorbetor.Log.e("CmnAccount.login connection error : code " + error_code);
            callbackStatus(STATUS_CODE.SVERROR, null);
            return;
        };

        httpConnect(hdl);
    }
    //! コールバック呼び出し
    public static void callbackStatus(STATUS_CODE status, PaymentVerifyTypeData data)
    {
        // With no listener registered, the result is dropped and only finishPaymentVerify runs.
        if (callback != null)
        {
            callback.OnPaymentVerify(status, data);
        }
        else
        {
            finishPaymentVerify();
        }
    }
    //! 終了
    public static void finishPaymentVerify() 
    {
    }
    //! HTTP接続
    static void httpConnect(HttpHandler hdl)
    {
        Http.connect(hdl);
    }
}
