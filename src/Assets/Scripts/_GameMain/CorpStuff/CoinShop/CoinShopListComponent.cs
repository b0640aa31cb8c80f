/*
 * Shows one product row in the coin shop. SetData fills in the name, price, total item count and
 * optional special message, then enters the INIT state, which loads the product's thumbnail
 * through the asset bundle manager. The row switches to WAIT once the thumbnail is shown or its
 * load fails. OnClickBuy checks the purchase period and the buy limit before showing a
 * confirmation dialog that starts the purchase.
 */
using UnityEngine;
using Item;

namespace CoinShop
{
	public class CoinShopListComponent : MonoBehaviour {
		enum STATE {
			INVALID,
			INIT,
			WAIT
		};

		public UILabel mNameLabel;
		public UILabel mCountLabel;
		public UITexture mImage;
		public UILabel mNormalIconMessage;
		public GameObject special_sale_info;
		public GameObject normal_total_num_info;
		public UILabel mSpecailIconMessage; // 不使用
		public UILabel mSpecailInfoMessage;


		private PurchaseItemTypeData mCoinShopData = null;
		private string mName;
		private Util.Mode<CoinShopListComponent, STATE> mMode;
		/// <summary>
		/// Pending thumbnail loader; it is non-null only while a load is in flight and is released
		/// on success, on error or on destroy.
		/// </summary>
		private AssetBundleManager.AssetBundleLoading mLoading = null;

		/// <summary>
		/// Hides the optional parts so that only what SetData turns on becomes visible.
		/// </summary>
		void Awake() {

			// special Label...
			special_sale_info.SetActive(false);

			// All Label...
			normal_total_num_info.SetActive(false);

			// Message...
			mSpecailInfoMessage.gameObject.SetActive(false);
		}

		// Use this for initialization
		void Start() {
			// The controller calls SetData right after Instantiate, before Start runs, so mMode
			// usually exists here. Start hides the image; if the thumbnail was already applied
			// (WAIT), it is shown again, and if it is still loading, INIT_Proc shows it later.
			mImage.gameObject.SetActive(false);
			if (mMode == null) {
				mMode = new Util.Mode<CoinShopListComponent, STATE>(this);
				// INVALID applies only to a row that never received data.
				mMode.Set(STATE.INVALID);
			} else if (mMode.EnumMode == STATE.WAIT) {
				mImage.gameObject.SetActive(true);
			}
		}

		// Update is called once per frame
		void Update() {
			if (mMode != null) {
				mMode.Proc();
			}

		}

		void OnDestroy() {
			mCoinShopData = null;
			mName = null;

			if (mLoading != null) {
				AssetBundleManager.Release(mLoading);
				mLoading = null;
			}
		}



		private void INIT_Init() {
			if (mCoinShopData != null) {
				// If the asset master entry or the loader is missing, the row stays in INIT with
				// no loader, so INIT_Proc does nothing and the image stays hidden.
				ItemAssetMstData assetMst = GameContext.instance.GetAssetMstByAssetTypeId((AssetTypeID)mCoinShopData.asset_type_id);
				if (assetMst != null) {

					mLoading = ItemAssetMstData.GetItemThumbnailLoader(assetMst.mImage);
					if (mLoading != null) {
						// LoadStart can return the texture at once, finishing the row here;
						// otherwise INIT_Proc polls the loader each frame.
						Texture2D thumbnail = AssetBundleManager.LoadStart<Texture2D>(mLoading);
						if (thumbnail != null) {
							mImage.mainTexture = thumbnail;
							mImage.gameObject.SetActive(true);

							AssetBundleManager.Release(mLoading);
							mLoading = null;

							mMode.Set(STATE.WAIT);
						}
					}
				}
			}
		}

		private void INIT_Proc() {
			if (mLoading != null) {
				if (AssetBundleManager.IsLoaded(mLoading)) {
					Texture2D thumbnail = AssetBundleManager.GetObject<Texture2D>(mLoading);
					if (thumbnail != null) {
						mImage.mainTexture = thumbnail;
						mImage.gameObject.SetActive(true);

						AssetBundleManager.Release(mLoading);
						mLoading = null;

						mMode.Set(STATE.WAIT);
					}
				} else if (mLoading.isError) {
					// A failed load still moves to WAIT and leaves the image hidden.
					AssetBundleManager.Release(mLoading);
					mLoading = null;

					mMode.Set(STATE.WAIT);
				}
			}
		}



		/// <summary>
		/// 購入アイテムの情報を設定する
		/// </summary>
		/// <param name="coinShopData"></param>
		public void SetData(PurchaseItemTypeData coinShopData) {
			mCoinShopData = coinShopData;

			// 名前
			mNameLabel.text = coinShopData.name;

			// 買ったときのダイアログ用
			mName = coinShopData.name;

			// アイコンの数を設定
			int iconNum = coinShopData.asset_count;
			// おまけ
			if (coinShopData.discount_assets != null && coinShopData.discount_assets.Length > 0) {
				// The count shown is the base count plus every bonus entry plus the special bonus;
				// for example 100 base, bonuses 10 and 5, and special 20 show 135個.
				foreach (PurchaseDiscountTypeData dData in coinShopData.discount_assets) {
					iconNum += dData.asset_count;
				}
			}

			// special おまけ
			if (coinShopData.special_discount_assets != null && coinShopData.special_discount_assets.asset_count > 0) {
				iconNum += coinShopData.special_discount_assets.asset_count;

                // The special sale marker appears only when a special bonus exists and the product
                // has a nonzero buy limit.
                if (coinShopData.buy_limit != 0)
                {                   
                    special_sale_info.SetActive(true);
                }
			}

			// ラベルの設定
			mCountLabel.text = string.Format("[FFFF00]￥{0}[FFFFFF]", coinShopData.price);
			// The price label above uses NGUI colour codes, yellow for the price and then white;
			// this label shows the summed count.
			mNormalIconMessage.text = string.Format("{0}個", iconNum);

			// 特殊な表現の為に追加メッセージが要る時は表示
			if (!string.IsNullOrEmpty(coinShopData.special_message)) {
				mSpecailInfoMessage.text = coinShopData.special_message;
				mSpecailInfoMessage.gameObject.SetActive(true);
			}

			normal_total_num_info.SetActive(true);

			// 画像
			if (mMode == null) {
				mMode = new Util.Mode<CoinShopListComponent, STATE>(this);
			}
			// Setting INIT here starts the thumbnail load even before Start has run.
			mMode.Set(STATE.INIT);
		}

		public void OnClickBuy() {
			Debug.Log("OnClickBuy");

			// 購入期限チェック
			if (mCoinShopData.EnableByProduct() == false) {
				// ダイアログを表示して完了させる
				CommonDialog.GetInstance().SetOpeningCallBack(
					(ref string title, ref string contents, ref string button0, ref string button1, ref string button2) => {
					// An expired product shows its effective period, and the click ends here.
					title = "購入期限切れ";
					contents = mName + "\nを購入できません。\n\n" + "購入期限 " + mCoinShopData.effective_from + "\n～" + mCoinShopData.effective_to;
				});
				CommonDialog.ShowDialog(3);
				return;
			}

			// 限定回数コインを超えている場合
			if (mCoinShopData.buy_limit != 0 &&
				mCoinShopData.buy_limit <= mCoinShopData.buy_num) {
				// ダイアログを表示して完了させる
				CommonDialog.GetInstance().SetOpeningCallBack(
					(ref string title, ref string contents, ref string button0, ref string button1, ref string button2) => {
					// A buy_limit of 0 means no limit; with a limit of 1 and buy_num 1, the
					// purchase is refused.
					title = "限定回数アイテム";
					contents = mName + "\nを購入できません。\n\n" + "既に " + mCoinShopData.buy_limit.ToString() + "回購入済みです。";
				});
				CommonDialog.ShowDialog(3);
				return;
			}

			// 購入ダイアログを表示して完了させる
			CommonDialog.GetInstance().SetOpeningCallBack(
				(ref string title, ref string contents, ref string button0, ref string button1, ref string button2) => {
				title = "購入確認";
				contents = mName + "\nを購入します。\nよろしいですか。";
				button0 = "キャンセル";
				button1 = "購入";
			});
			// Cancel only closes the dialog.
			CommonDialog.GetInstance().SetButton0_CallBack(
				() => {
				return -1;
			});
			CommonDialog.GetInstance().SetButton1_CallBack(
				() => {
				Debug.Log("Purchase Start");
				// The purchase manager carries on with the item identifier asynchronously while
				// the indicator covers the screen.
				PurchaseManager.BuyProduct(mCoinShopData.item_identifier);
				ConnectingScreen.ShowIndicator();
				return -1;
			});
			CommonDialog.ShowDialog(1);
		}

	}
}
