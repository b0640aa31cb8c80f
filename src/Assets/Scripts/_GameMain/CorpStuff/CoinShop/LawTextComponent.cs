/*
 * Law-text panel whose click asks the purchase manager to show the SCTL dialog.
 */
using UnityEngine;

namespace CoinShop
{
	public class LawTextComponent : MonoBehaviour {

		public UILabel mTextLabel;
		private string ON_CLICK_FUNC = "OnClickText";

		void OnDestroy() {
		}

		public void SetNextBtn() {

		}

		public void OnClickText() {
			PurchaseManager.showSCTLDialog();
		}
	}

}
