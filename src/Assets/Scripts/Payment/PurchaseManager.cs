/*
 * Runs in-app purchases by forwarding static calls to Purchase and PaymentVerify and by acting as
 * the delegate that receives their results. Start puts this component, its GameObject and the
 * delegate references into static fields, so Init must run after Start or both plugins get nulls.
 * A purchase goes BuyProduct, then OnPaymentTransaction, then VerifyReceipt, then OnPaymentVerify,
 * and ends in FinishPurchase, which clears bConnectingPurchase and sets bFinishedPurchaseSequence
 * for callers polling IsFinishedPurchaseSequence. Results reach the screen delegate when one is
 * set, and dialogs appear only when isShowDialog allows.
 */
using UnityEngine;

public class PurchaseManager : MonoBehaviourSingleton<PurchaseManager>, PaymentVerifyInterface, PurchaseInterface
{
	/// <summary> 委譲先(画面側) </summary>
	private static PurchaseManagerDelegate managerDelegator = null;
	/// <summary> 委譲先(前回購入検知側) </summary>
	private static PurchaseInterface purchaseDelegator = null;
	/// <summary> 委譲先(検証側) </summary>
	private static PaymentVerifyInterface paymentVerifyDelegator = null;

	/// <summary> 初期化中 </summary>
	private static bool bInitialize = false;
	/// <summary> 接続中 </summary>
	private static bool bConnectingPurchase = false;
	/// <summary> 処理おわり </summary>
	private static bool bFinishedPurchaseSequence = false;
	/// <summary> ブート時チェックなし </summary>
	private static bool bootCheck = false;
	/// <summary>
	/// True while no screen delegate is registered; Start and setManagerDelegator keep it in step
	/// with managerDelegator.
	/// </summary>
	private static bool bBackGround = false;

	private static GameObject mGameObj = null;
	void Start ()
	{
		mGameObj = gameObject;
		// Because this instance is stored as both delegates, Init hands this component to Purchase
		// and PaymentVerify, and their callbacks arrive at the interface methods below.
		purchaseDelegator = this;
		paymentVerifyDelegator = this;
		bBackGround = true;
	}
	/// <summary>
	/// Resetting bInitialize lets Init run again, but only after another instance's Start has
	/// refilled the static delegates and GameObject.
	/// </summary>
	void OnDestroy()
	{
		Purchase.destroy();
		PaymentVerify.destroy();
		Destroy(mGameObj);
		purchaseDelegator = null;
		paymentVerifyDelegator = null;
		bInitialize = false;
	}

	/// <summary>
	/// With bootCheck off and no screen delegate, isShowDialog returns false, so failures finish
	/// without a dialog.
	/// </summary>
	public static void bootCheckEnd()
	{
		bootCheck = false;
	}
	public static void useDialog()
	{
		bootCheck = true;
	}
	public static void Init()
	{
		if(bInitialize)
			return;

		Purchase.init(mGameObj, purchaseDelegator);
		PaymentVerify.init(mGameObj, paymentVerifyDelegator);
		bInitialize = true;

		// Init turns bootCheck on, so dialogs show even without a screen delegate until
		// bootCheckEnd is called.
		bootCheck = true;
	}
	/// <summary>
	/// Passing null detaches the screen, so callbacks are dropped and the indicator is neither
	/// shown nor hidden; the receipt-sending flag is also reset.
	/// </summary>
	public static void setManagerDelegator(PurchaseManagerDelegate delegator)
	{
		managerDelegator = delegator;
		if(managerDelegator == null)
			bBackGround = true;
		else
			bBackGround = false;

		//レシート送信中フラグ初期化
		Purchase.sending = false;
	}
	public static void findAgeLimitUserData()
	{
		Purchase.findAgeLimitUserData(GameContext.instance.mSession.sId);
	}
	public static void inputAgeLimit()
	{
		Purchase.showInputAgeLimit(GameContext.instance.mSession.sId);
	}
	public static void getProductsList()
	{
		Purchase.getProductsList(GameContext.instance.mSession.sId);
	}
	/// <summary>
	/// True while Purchase still holds a transaction, such as one left over from an earlier
	/// session.
	/// </summary>
	public static bool IsLastTransaction()
	{
		if(Purchase.getTransaction() != null)
			return true;
		return false;
	}
	/// <summary>
	/// While bConnectingPurchase is set, further calls return at once; only FinishPurchase clears
	/// it.
	/// </summary>
	public static void BuyProduct(string product_id)
	{
		if(bConnectingPurchase)
			return;

		bConnectingPurchase = true;
		bFinishedPurchaseSequence = false;
		Purchase.buyProduct(GameContext.instance.mSession.sId, product_id);
	}
	/// <summary>
	/// Sends the receipt and signature currently held by Purchase; the answer comes back through
	/// OnPaymentVerify, and the verify-retry button calls this again with the same data.
	/// </summary>
	public static void VerifyReceipt()
	{
		if(managerDelegator != null)
		{
			ConnectingScreen.ShowIndicator();
		}
		bFinishedPurchaseSequence = false;
		
		PaymentVerify.verifyData(GameContext.instance.mSession.sId, Purchase.getReceiptData(), Purchase.getSignature());
	}
	public static bool IsFinishedPurchaseSequence()
	{
		return bFinishedPurchaseSequence;
	}
	public static void showSCTLDialog()
	{
		Purchase.showSCTLDialog(GameContext.instance.mSession.sId);
	}


	//===== デリゲート: PurchaseInterface ============================
	public void OnFindAgeLimitRequest(Purchase.AGE_LIMIT_REQUEST status, int year, int month, int neterr_code)
	{
		if(managerDelegator != null)
			managerDelegator.OnFindAgeLimitRequest(status, year, month, neterr_code);
	}
	public void OnUpdateAgeLimitRequest(Purchase.AGE_LIMIT_UPDATE status, string year, string month, int neterr_code)
	{
		if(managerDelegator != null)
			managerDelegator.OnUpdateAgeLimitRequest(status, year, month, neterr_code);
	}
	public void OnProductsListRequest(Purchase.PURCHASE_LIST_REQUEST status, PurchaseItemTypeData[] data, int neterr_code)
	{
		if(managerDelegator != null)
			managerDelegator.OnProductsListRequest(status, data);
	}
	/// <summary>
	/// Only FAILED and SVERROR end the purchase here; every other status is ignored.
	/// </summary>
	public void OnCouldBuyPaymentFailed(Purchase.COULD_BUY_PAYMENT_FAILED status, int neterr_code)
	{
		switch(status)
		{
			case Purchase.COULD_BUY_PAYMENT_FAILED.FAILED:
			case Purchase.COULD_BUY_PAYMENT_FAILED.SVERROR:
				if(managerDelegator != null)
				{
					ConnectingScreen.HideIndicator();
				}
				FinishPurchase();
				break;
		}
	}
	/// <summary>
	/// PURCHASED and VERIFY both lead to receipt verification; FAILED offers a retry dialog or just
	/// closes the store transaction; any other status only hides the indicator and marks the
	/// sequence finished.
	/// </summary>
	public void OnPaymentTransaction(Purchase.PAYMENT_TRANSACTION status)
	{
		switch(status)
		{
			case Purchase.PAYMENT_TRANSACTION.FAILED:
				if(managerDelegator != null)
				{
					ConnectingScreen.HideIndicator();
				}

				//エラーメッセージを出力。
				if(isShowDialog())
				{
					ShowIAPErrorDialog();
				}
				else
				{
					Purchase.finishPurchase();
				}

				break;

			case Purchase.PAYMENT_TRANSACTION.PURCHASED:
			case Purchase.PAYMENT_TRANSACTION.VERIFY:
				// 購入処理が正常に完了
				// または、検証が必要 
				VerifyReceipt();
				break;

			default:
				if(managerDelegator != null)
				{
					ConnectingScreen.HideIndicator();
				}
				bFinishedPurchaseSequence = true;
				break;
		}

	}

	public void OnGetSCTL(Purchase.SCTL_REQUEST status, string url, int neterr_code)
	{

	}

	//===== デリゲート: PaymentVerifyInterface ============================
	public void OnPaymentVerify(PaymentVerify.STATUS_CODE status, PaymentVerifyTypeData data)
	{
		AppDebug.Log("Server: PurchaseManager - OnPaymentVerify: " + status);
		// Failure statuses offer Cancel or Retry when dialogs are allowed, otherwise they only
		// close the verification step.
		switch(status)
		{
			case PaymentVerify.STATUS_CODE.FAILED:
			case PaymentVerify.STATUS_CODE.SVERROR:
			case PaymentVerify.STATUS_CODE.INVALID:
				if(isShowDialog())
				{
					ShowVerifyErrorDialog();
				}
				else
				{
					PaymentVerify.finishPaymentVerify();
				}	

				break;

			case PaymentVerify.STATUS_CODE.SUCCESS:
				// Reports the sale as one unit priced in JPY at data.price before the purchase is
				// finished.
				Partytrack.sendPayment(data.product_id, 1, "JPY", (double)data.price);
				FinishPurchase();

				if(isShowDialog())
				{
					ShowSuccessDialog(data.name);
				}

				break;
			default:
				bFinishedPurchaseSequence = true;
				break;
		}

		// Runs after every status, so on success the indicator is hidden while the success dialog
		// is still open.
		if(managerDelegator != null)
		{
			ConnectingScreen.HideIndicator();
		}

	}

	//===== 処理終了　============================
	private static void FinishPurchase()
	{
		Purchase.finishPurchase();
		PaymentVerify.finishPaymentVerify();

		bConnectingPurchase = false;
		bFinishedPurchaseSequence = true;
	}
	//==== ダイアログ：成功 ===
	private static void ShowSuccessDialog(string name)
	{
		// managerDelegator is read when OK is pressed, not when the dialog opens, so a screen
		// detached in between gets no OnPaymentCompleted call.
		CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string contents, ref string button0, ref string button1, ref string button2) =>
		{
			title = "購入完了";
			contents = name + "の\n購入完了しました。";
			button0 = "OK";
		});
		CommonDialog.GetInstance().SetButton0_CallBack(() => {
			CommonDialog.GetInstance().SetNextCallBack(() => {
				Debug.Log("PaymentReceipt VerifyReceipt Finish!");
				if(managerDelegator != null)
				{
					managerDelegator.OnPaymentCompleted();
				}
			});
			return -1;
		});
		CommonDialog.ShowDialog(5);
	}

	//==== ダイアログ：購入失敗 ===
	static CommonDialog.OpningFunction iapErrorOpening;
	private static void ShowIAPErrorDialog()
	{
		CommonDialog cd = CommonDialog.GetInstance();
		// The opening delegate is built once and reused for every later failure dialog.
		if(iapErrorOpening == null)
			iapErrorOpening = new CommonDialog.OpningFunction(SetIAPErrorTexts);
		cd.SetOpeningCallBack(iapErrorOpening);
		CommonDialog.GetInstance().SetButton0_CallBack(() => {
			CommonDialog.GetInstance().SetNextCallBack(() => {
				FinishPurchase();
			});
			return -1;
		});
		// Retry shows the indicator again and calls Purchase.retryProduct; bConnectingPurchase
		// stays set, so BuyProduct remains blocked during the retry.
		CommonDialog.GetInstance().SetButton1_CallBack(() => {
			Debug.Log("Purchase In-App Purchase Retry!");
			CommonDialog.GetInstance().SetNextCallBack(() => {
				Debug.Log("Purchase In-App Purchase Retry!");
				if(managerDelegator != null)
				{
					ConnectingScreen.ShowIndicator();
				}
				Purchase.retryProduct();
			});
			return -1;
		});
		CommonDialog.ShowDialog(1);
	}
	private static void SetIAPErrorTexts(ref string title, ref string contents, ref string button0, ref string button1, ref string button2)
	{
		title = "購入失敗";
		contents = "購入失敗しました。";
		button0 = "キャンセル";
		button1 = "リトライ";
	}

	//==== ダイアログ：認証失敗 ===
	static CommonDialog.OpningFunction verifyErrorOpening;
	private static void ShowVerifyErrorDialog()
	{
		CommonDialog cd = CommonDialog.GetInstance();
		if(verifyErrorOpening == null)
			verifyErrorOpening = new CommonDialog.OpningFunction(SetVerifyErrorTexts);
		cd.SetOpeningCallBack(verifyErrorOpening);
		CommonDialog.GetInstance().SetButton0_CallBack(() => {
			CommonDialog.GetInstance().SetNextCallBack(() => {
				FinishPurchase();
			});
			return -1;
		});
		// Retry calls VerifyReceipt again with the receipt and signature still held by Purchase.
		CommonDialog.GetInstance().SetButton1_CallBack(() => {
			Debug.Log("PaymentReceipt VerifyReceipt Retry!");
			CommonDialog.GetInstance().SetNextCallBack(() => {
				Debug.Log("PaymentReceipt VerifyReceipt Retry!");
				if(managerDelegator != null)
				{
					ConnectingScreen.ShowIndicator();
				}
				VerifyReceipt();
			});
			return -1;
		});
		CommonDialog.ShowDialog(1);
	}
	private static void SetVerifyErrorTexts(ref string title, ref string contents, ref string button0, ref string button1, ref string button2)
	{
		title = "購入失敗";
		contents = "認証失敗しました。";
		button0 = "キャンセル";
		button1 = "リトライ";
	}

	/// <summary>
	/// Example: after bootCheckEnd and setManagerDelegator(null), this returns false and errors
	/// close their step without any dialog.
	/// </summary>
	private static bool isShowDialog()
	{
		if(bootCheck)
		{
			return true;
		}
		else if(managerDelegator != null)
		{
			return true;
		}
		return false;
	}
}
