/*
 * Records a button click in mIsClick and invokes the optional callback; the flag stays set until
 * init clears it, so isClick can be polled.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class ClickWaitScript : MonoBehaviour {

	public delegate void ClickCallbackDelegate();

	public bool	mIsClick = false;	//クリックフラグ
	public ClickCallbackDelegate clickCallbackFunction;

	public ClickWaitScript () {
	}

	//クリック時処理
	public virtual void clickProc()
	{
		//コールバック登録チェック
		if (clickCallbackFunction != null)
		{
			clickCallbackFunction();
		}
	}

	//クリックボタン
	public void OnClickButton()
	{
		mIsClick = true;
		clickProc();
	}

	//クリック判定
	public bool isClick()
	{
		return mIsClick;
	}

	//クリックフラグ初期化
	public void init()
	{
		mIsClick = false;
	}
}
