/*
 * Handles the purchase-coin button on the shop tab. It finds the shop and coin-shop panels by path
 * under the main screen's panel holder, then asks the holder to jump from one to the other.
 */
using UnityEngine;

namespace Shop
{
/// <summary>
/// ショップのタブ内に表示されているサブパネル制御クラス
/// </summary>
public class ShopTabPanelScript : MonoBehaviour {

	public ShopTabPanelScript()
	{
	}

	///////////////////////////
	//		ボタンファンクション用
	///////////////////////////
	/// <summary>
	/// コイン購入パネルに移動
	/// </summary>
	private void OnClickPurchaseCoin()
	{
		//コインショップに移動
		Transform shopHolder = 
			GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("Tab00/Shop");
		Transform coinShop = 
			GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CoinShopHolder");
		GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanelFromTo(shopHolder, coinShop);
	}

}
} //Shop
