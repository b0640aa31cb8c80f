/*
 * Shows a coin-shop offer banner only when the Noah offer flag is set. Start hides the button and
 * image, then sends the session as an encoded banner request. It decodes the "coin_shop" entry of
 * the reply into banner data and, if visible, fetches the image from the contents URL. Only a
 * loaded texture turns the button and image back on. requestKey tracks whichever request is in
 * flight so OnDestroy can abort it, and a click opens the offer.
 */
using UnityEngine;
using System.Collections;

namespace CoinShop
{
	public class NoahOfferComponent : MonoBehaviour {

		public UIButtonMessage_bis mButton;
		public UITexture mImage;
		private MypageControl.MypageBannerData bannerData = null;
		private string requestKey = null;
		private string ON_CLICK_FUNC = "OnClickOffer";

		void Start() {
			// Everything stays hidden until a texture arrives, so a failed, timed-out or invisible
			// banner leaves nothing clickable.
			mButton.enabled = false;
			mButton.GetComponent<UIButtonOffset>().enabled = false;
			mImage.enabled = false;

			if (NoahUnity.Noah.Instance.GetOfferFlag()) {
				Hashtable reqParam = new Hashtable();
				JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref reqParam);
				reqParam = SessionData.SetMasterVersion(reqParam);

				string buf = NetworkSecurity.JsonEncode(reqParam, Ralnezo.Security.Mode.X_OR);
				ServerModule module = new ServerModule("game/coinshop/banner/" + buf, false);

				module.SetCallBackOnLoadEnd(
					(IServerModule im) => {
						// Cleared first because this request has ended; BannerLoad may then store
						// the key of the image request.
						requestKey = null;
						ServerModule sm = im as ServerModule;
						if (sm != null) {
							if (sm.Request.exception != null) {
							}
							// タイムアウトの場合
							else if (ServerModule.timeOut(sm)) {
							}
							else if (ServerModule.isSuccess(sm)) {
								bannerData = new MypageControl.MypageBannerData();

								string str = sm.Request.response.Text;
								str = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, str, null);
								AppDebug.Log(str);
								Hashtable json_hash = Dorbetor.NewJSON.JsonDecode(str) as Hashtable;
								if (json_hash != null && json_hash.ContainsKey("coin_shop")) {
									Hashtable bannerTable = json_hash["coin_shop"] as Hashtable;
									if (bannerTable != null) {
										JsonConverter.FromJson<MypageControl.MypageBannerData>(bannerTable, ref bannerData);
										// When IsVisible is false, no image is fetched and the
										// banner stays hidden.
										if (bannerData.IsVisible) {
											BannerLoad();
										}
									}
								}
							}
						}

						return true;
					});
				requestKey = MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
			}

		}

		void OnDestroy() {
			// A null key means no request is pending, since both callbacks clear it on completion.
			if (requestKey != null && MonoBehaviourSingleton<ServerManager>.IsInstance()) {
				MonoBehaviourSingleton<ServerManager>.GetInstance().Abort(requestKey);
			}
		}


		private void BannerLoad() {
			// bannerData.Url is appended directly to ContentsUrl, so it must be a path relative to
			// that base.
			ContentsModule module = new ContentsModule(GameContext.instance.mSystemData.ContentsUrl + bannerData.Url);
			module.SetCallBackOnLoadEnd(
				(IServerModule mm) => {
					ContentsModule cm = mm as ContentsModule;
					if (cm != null && cm.Request.texture != null) {
						mButton.enabled = true;
						mButton.GetComponent<UIButtonOffset>().enabled = true;
						mImage.enabled = true;
						mImage.mainTexture = cm.Request.texture;
					}
					requestKey = null;
					return true;
				});
			requestKey = MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
		}

		public void SetNextBtn() {
			// Points the button's functionName at ON_CLICK_FUNC, which holds the name of
			// OnClickOffer.
			GetComponent<UIButtonMessage_bis>().functionName = ON_CLICK_FUNC;
		}

		public void OnClickOffer() {
			// The flag is checked again at click time, not only in Start.
			if (NoahUnity.Noah.Instance.GetOfferFlag()) {
				NoahUnity.Noah.Instance.Offer(GameContext.instance.mPlayerData.PublicId, NoahUnity.Noah.Orientation.PORTRAIT_ONLY);
			}
		}
	}

}
