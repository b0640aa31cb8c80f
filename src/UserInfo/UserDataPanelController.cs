/*
 * Handles two actions on the user data panel. The coin check sends the session to the server,
 * stores the returned asset data in GameContext, and shows a dialog with the purchased and free
 * coin counts. The exchange action registers this object as the PurchaseManager delegate and
 * starts the age limit lookup; the age limit callbacks then come back through the
 * PurchaseManagerDelegate methods below. The delegate is cleared in OnDestroy.
 */
using UnityEngine;
using FusionData = CsvLoader<Fusion.FUSION_CARP_CSV>;
using Fusion;
using _Card;
using Greeting;
using System.Collections;

namespace UserInfo {
	public class UserDataPanelController : MonoBehaviour, PurchaseManagerDelegate {

		void Start() {
			GameContext.instance.getMainScreenScript().mMainBackGroundCtrlScript.defaultPanel(true);
		}
		
		void OnDestroy() {
			PurchaseManager.setManagerDelegator(null);
		}

		private void OnClickPurchaseCoin() {
			Hashtable sendJsonHash = new Hashtable();
			JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref sendJsonHash);
			sendJsonHash = SessionData.SetMasterVersion(sendJsonHash);
			AppDebug.Log(sendJsonHash);
			// The session fields and master version are XOR-encoded into the request path.
			string enc_json = NetworkSecurity.JsonEncode(sendJsonHash, Ralnezo.Security.Mode.X_OR);
			
			var module = new ServerModule("asset/getUserAllAssetData/" + enc_json);
			module.SetCallBackOnLoadEnd((IServerModule im) => {
				var m = im as ServerModule;
				if (m == null) {
					return true;
				}
				// On a failed request the user gets a retry-or-reboot dialog. Retry re-sends the
				// same module object with the same encoded path.
				if (m.Request.exception != null || !ServerModule.isSuccess(m))
				{
					CommonDialog.GetInstance().SetButton0_CallBack(delegate {
						CommonDialog.GetInstance().SetNextCallBack(delegate {
							ServerManager.GetInstance().Request(module);
						});
						return -1;
					});
					CommonDialog.GetInstance().SetButton1_CallBack(delegate {
						CommonDialog.GetInstance().SetNextCallBack(delegate {
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					});
					CommonDialog.GetInstance().Show((int)CommonDialog.DIALOG_TYPE.COMP_1_BTN_RETRY_REBOOT);
					return true;
				}
				// Unity reports a destroyed component as null, so a response arriving after this
				// panel is gone is dropped.
				if (this == null) {
					return true;
				}
				
				string response = m.Request.response.Text;
				// The response body is XOR-decrypted before JSON decoding.
				response = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, response, null);
				
				AppDebug.Log(response);
				Hashtable resultd = Dorbetor.NewJSON.JsonDecode(response) as Hashtable;
				
				// Asset data is stored before the dialog is built from the same table.
				GameContext.instance.UpdateAssetDataFromJson(resultd);
				//ダイアログ
				showDialog(resultd);
				return true;
			});
			ServerManager.GetInstance().Request(module);
		}
		
		//コイン確認ダイアログ
		void showDialog(Hashtable rjsonHash) {
			Hashtable purchaseData;
			Hashtable purchaseDataInfo;
			
			// -1 marks a count that was not found. Below, any missing entry ends up as 0.
			int buy_coin = -1;
			int free_coin = -1;
			
			purchaseData = rjsonHash["purchase_data"] as Hashtable;
			if ( purchaseData != null ) {
				// Entry "1001" fills the free count and "1002" the bought count. For example,
				// purchase_data holding only "1002" with asset_count 5 shows 5 bought and 0 free.
				// An asset_count that is not numeric makes int.Parse throw.
				if(purchaseData.ContainsKey("1001"))
				{
					purchaseDataInfo = purchaseData[ "1001" ] as Hashtable;
					if ( purchaseDataInfo != null )
						free_coin = int.Parse(purchaseDataInfo[ "asset_count" ].ToString());
				}
				if(purchaseData.ContainsKey("1002"))
				{
					purchaseDataInfo = purchaseData[ "1002" ] as Hashtable;
					if ( purchaseDataInfo != null )
						buy_coin = int.Parse(purchaseDataInfo[ "asset_count" ].ToString());
				}
			}
			
			if(buy_coin < 0) buy_coin = 0;
			if(free_coin < 0) free_coin = 0;
			
			CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string contents, ref string button0, ref string button1, ref string button2) =>
           {
				title = "ゴールドスカル確認";
				contents = "あなたが所持しているゴールドスカルの\n購入分と無料配布分の個数が確認できます。\n\n購入分："+buy_coin+"個\n無料配布分："+free_coin+"個\n\n無料配布分から先に消費されます。";
			});
			CommonDialog.GetInstance().SetButton0_CallBack(()=>{
				// The only button just closes the dialog.
				return -1;
			});
			CommonDialog.ShowDialog((int)CommonDialog.DIALOG_TYPE.COMP_0_BTN);
		}

		private void OnClickExchangePiece() {
			PurchaseManager.setManagerDelegator(this);
			PurchaseManager.findAgeLimitUserData();
		}
		
		public void OnFindAgeLimitRequest(Purchase.AGE_LIMIT_REQUEST status, int year, int month, int error_code) {
			// Only ALREADY continues, to the age input screen. Every other status ends the flow
			// with nothing shown.
			switch ( status ) {
			case Purchase.AGE_LIMIT_REQUEST.ALREADY:
				PurchaseManager.inputAgeLimit();
				break;
			case Purchase.AGE_LIMIT_REQUEST.COMPLETED:
			case Purchase.AGE_LIMIT_REQUEST.FAILED:
			case Purchase.AGE_LIMIT_REQUEST.CANCEL:
			case Purchase.AGE_LIMIT_REQUEST.INVALID:
			default:
				break;
			}
		}
		
		public void OnUpdateAgeLimitRequest(Purchase.AGE_LIMIT_UPDATE status, string year, string month, int neterr_code) {
			// The dialog's own comment text is used as the format string, with year and month as
			// its arguments. The status and error code are not read, so this dialog is shown for
			// every update result.
			CommonDialog.GetInstance().SetOpeningCallBack(
				(ref string title, ref string comment, ref string button0, ref string button1, ref string button2) => 
				{ comment = string.Format(comment, year, month); }
			);
			CommonDialog.ShowDialog((int)CommonDialog.DIALOG_TYPE.COMP_1_BTN_OK_YOUR_BIRTH_UPDATE_IS_COMPLATED);
		}
			
		public void OnProductsListRequest(Purchase.PURCHASE_LIST_REQUEST status, PurchaseItemTypeData[] data) {
		}
		
		public void OnPaymentCompleted() {
		}
	}

}
