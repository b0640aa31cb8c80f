/*
 * Holds one shop row's values: ShopPanelController builds these in code and loads a thumbnail from
 * imageName, and ShopListPanelComponent copies the rest into its labels and button.
 */
using UnityEngine;

namespace Shop
{
/// <summary>
/// ショップのアイテムリスト用データクラス
/// </summary>
public class ShopListPanelData {

	public string title;
	public int num;
	public string imageName;
	public string buttonLabel;
	public string buttonFuncName;

	public ShopListPanelData(string rTitle, int rNum, string rImageName, string rButtonLabel, string rButtonFuncName)
	{
		title = rTitle;
		num = rNum;
		imageName = rImageName;
		buttonLabel = rButtonLabel;
		buttonFuncName = rButtonFuncName;
	}
}
} //Shop
