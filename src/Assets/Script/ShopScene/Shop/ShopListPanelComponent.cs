using UnityEngine;

namespace Shop
{
/// <summary>
/// ショップのアイテムリスト用スクリプト
/// </summary>
public class ShopListPanelComponent : MonoBehaviour {

	public UILabel		mLabelTitle;
	public UILabel		mLabelNum;
	public UILabel		mLabelButton;
	public UIButtonMessage_bis	mButton;
	public UITexture	mTexItem;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	///////////////////////////
	//		外部関数
	///////////////////////////
	
	/// <summary>
	/// データの受け渡し
	/// </summary>
	public void SetData(ShopListPanelData data)
	{
		mLabelTitle.text = data.title; //商品名
		// The label's current text is the format string, so the prefab must hold a {0}
		// placeholder. After one call the placeholder is gone, so calling SetData again leaves the
		// count unchanged.
		mLabelNum.text = string.Format(mLabelNum.text, data.num); //個数
		mLabelButton.text = data.buttonLabel; //ボタンラベル
		mButton.functionName = data.buttonFuncName; //ボタンファンクション登録
	}
}
} //Shop
