/*
 * Builds the shop's item list once asset bundles are ready and loads each row's thumbnail. Start
 * waits for AssetBundleManager, then ShowList creates one prefab row per entry from the fixed list
 * in GetPanelList. Each row's button is pointed at this object, where the handlers named in the
 * data live. Loaders are kept by image name in mAssetLoadList, and OnDestroy stops the waiting
 * coroutines and releases each loader held.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Shop
{
/// <summary>
/// ショップ制御用クラス
/// </summary>
public class ShopPanelController : MonoBehaviour {

	/// <summary>
	/// Each row is instantiated from this prefab, which must carry a ShopListPanelComponent.
	/// </summary>
	public GameObject	mShopListPanelPrefab;

	//AssetBundle管理
	private Dictionary<string, AssetBundleManager.AssetBundleLoading> mAssetLoadList = new Dictionary<string, AssetBundleManager.AssetBundleLoading>();

	// Use this for initialization
	void Start () {
		StartCoroutine(WaitReadyAndShowList());
	}

	/// <summary>
	/// 初期化待ち後にアイテムリスト表示
	/// </summary>
	private IEnumerator WaitReadyAndShowList()
	{
		// The manager may not exist yet when Start runs, so both checks are needed before the list
		// is built.
		while(!AssetBundleManager.IsInstance() || !AssetBundleManager.Ready())
			yield return null;
		ShowList();
	}
	
	public void OnDestroy()
	{
		StopAllCoroutines();
		// Releasing here ties the loaded bundles' lifetime to this panel.
		foreach(string key in mAssetLoadList.Keys)
		{
			AssetBundleManager.Release(mAssetLoadList[key]);
		}
		mAssetLoadList.Clear();
	}

	///////////////////////////
	//		内部関数
	///////////////////////////
	/// <summary>
	/// 表示するアイテムリストのデータ取得
	/// </summary>
	private List<ShopListPanelData> GetPanelList()
	{
		List<ShopListPanelData> list = new List<ShopListPanelData>();
		list.Add(new ShopListPanelData("仲間所持枠拡張", 1, "_005011", "拡張", "OnClickExtendGangMaxCoin"));
		list.Add(new ShopListPanelData("スタミナ回復", 1, "_005003", "回復", "OnClickStaminaCureCoin"));
		list.Add(new ShopListPanelData("バトルチケット×３", 1, "_005007", "購入", "OnClickBattleTicket"));
		return list;
	}

	/// <summary>
	/// アイテムリスト表示
	/// </summary>
	private void ShowList()
	{
		List<ShopListPanelData> list = GetPanelList();
		//リスト分インスタンス化
		int listNum = list.Count;
		for(int i=0; i < listNum; ++i)
		{
			GameObject listPanel = Instantiate(mShopListPanelPrefab) as GameObject;
			ShopListPanelComponent shopListPanelComp = listPanel.GetComponent<ShopListPanelComponent>();
			shopListPanelComp.SetData(list[i]); //データを渡す
			shopListPanelComp.mButton.target = this.gameObject; //目標登録
			//画像取得。
			StartCoroutine(ShowThumbnail(shopListPanelComp.mTexItem, list[i].imageName));
			//ゲームオブジェクトを子供として登録
			listPanel.transform.parent = this.transform;
			// Rows are 120 units apart, starting 10 below the top: rows 0, 1, 2 sit at y = -10,
			// -130, -250, and the background height 120 × 3 + 10 = 370 covers them.
			listPanel.transform.localPosition = new Vector3(0, -120 * i - 10, 0); //パネルとテキストの間に開きをいれる。
		}
		//リストに表示されているものの縦幅に応じて背景の縦幅を変えて表示する
		GameContext.instance.getMainScreenScript().mPanelHolderScript.resizePanel(120* listNum + 10);
	}

	/// <summary>
	/// アイテムサムネイル表示
	/// </summary>
	private IEnumerator ShowThumbnail(UITexture uitex, string itemImage)
	{
		//初期化待ち
		while(!AssetBundleManager.Ready())
			yield return new WaitForEndOfFrame();

		//未ロードならロード開始
		if (!mAssetLoadList.ContainsKey(itemImage))
		{
			// Only the first request for an image creates and starts a loader; later calls for the
			// same name wait on that loader.
			mAssetLoadList.Add(itemImage, Item.ItemAssetMstData.GetItemThumbnailLoader(itemImage));
			AssetBundleManager.LoadStart<GameObject>(mAssetLoadList[itemImage]);
		}
		//ロード待ち
		while(!AssetBundleManager.IsLoaded(mAssetLoadList[itemImage]))
			yield return new WaitForEndOfFrame();

		//取得
		Texture2D tex = AssetBundleManager.GetObject<Texture2D>(mAssetLoadList[itemImage]);
		uitex.mainTexture = tex;
	}

	///////////////////////////
	//		リスト内関数
	///////////////////////////
	/// <summary>
	/// 仲間所持枠拡張
	/// </summary>
	private void OnClickExtendGangMaxCoin()
	{
		Item.ItemUseDialog.StartExtendGangMaxByCoin(); //ダイアログを表示する
	}

	/// <summary>
	/// スタミナ回復
	/// </summary>
	private void OnClickStaminaCureCoin()
	{
		Item.ItemUseDialog.StartStaminaCureByCoin(); //ダイアログを表示する
	}

	/// <summary>
	/// バトルチケット
	/// </summary>
	private void OnClickBattleTicket()
	{
		Item.ItemUseDialog.StartExchangeBattleTicket(); //ダイアログを表示する
	}
}
} //Shop
