/*
 * At Start, loads the prefab named by makeObjName from "Panel/" and adds it to the buy panel grid.
 * The first click makes Update send "ok" to the game controller once; later clicks are ignored.
 */
using UnityEngine;

public class ContinueBuyCoinScript : MonoBehaviour
{
	private bool mIsDecide = false;
	private bool mIsClick = false;

	void Start ()
	{
		string objPath = "Panel/" + makeObjName;
		makeObj = AssetBundleManager.DirectResourcesLoad( objPath ) as GameObject;

		_UIGrid_BuyPanel.AddObject( makeObj );
	}

	#region デリゲートメソッド

	//! ボタンが押された
	public void OnClickButton()
	{	
		this.mIsClick = true;
	}
	#endregion

	void Update ()
	{
		if (this.mIsDecide == false && this.mIsClick == true)
		{
			GameContext.instance.getGameControllerScript().sendOkMessage("ok");
			mIsDecide = true;
		}
	}

	//! 作るオブジェクト
	public string makeObjName;

    private GameObject makeObj;

	public UIGrid_BuyPanel _UIGrid_BuyPanel;
}
