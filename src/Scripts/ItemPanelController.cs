/*
 * Lists the items the player holds, one row per ItemAssetData taken from GameContext, each with
 * its name, count, thumbnail and an optional button that leads to another panel or uses the item.
 * ItemPanelController builds the rows in CreatePanel and gives each row a back-reference so that
 * item-use dialogs can call RedrawList, which rereads the data and rebuilds every row. Thumbnails
 * load in coroutines that share mAssetLoadList, so each image name gets one loader, and OnDestroy
 * releases every loader.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Item;

namespace Item
{
	public class ItemListComponent : MonoBehaviour
	{
		/// <summary>
		/// Set by CreatePanel before SetData and used to rebuild the list after an item is used.
		/// </summary>
		public ItemPanelController parent;
		public UILabel mName;
		public UILabel mCount;
		public UILabel mBtnLabel;
		public UITexture mImage;
		public GameObject mBtnNext;

		public void SetData( ItemAssetData assetData )
		{
			mName.text = assetData.mName;
			// The prefab's text is the template, with {0} the count and {1} the unit.
			mCount.text = string.Format( mCount.text, assetData.mCount, assetData.mUnit );
			SetNextBtn( assetData );
		}

		private void SetNextBtn( ItemAssetData assetData )
		{
			string label = string.Empty;
			string callback = string.Empty;

			// The asset-type switch sets a first choice and the count-group switch overrides it on
			// a match, so an ITEM in ITEM_STAMINA_CURE gets the recovery button instead of the
			// shop button.
			switch( assetData.mAssetTypeID )
			{
			case AssetTypeID.PAID:
			case AssetTypeID.ITEM:
				// ショップ
				label = "ショップ";
				callback = "OnClickShop";
				break;
			case AssetTypeID.GACHA_TICKET:
				// ガチャ
				label = "ガチャ";
				callback = "OnClickGacha";
				break;
			default:
				// 不明
				break;
			}

			switch( (CountGroup)assetData.mCountGroup )
			{
			case CountGroup.ITEM_PIECE:
				label = "還元";
				callback = "OnClickExchangePiece";
				break;
			case CountGroup.ITEM_STAMINA_CURE:
				label = "回復";
				callback = "OnClickStaminaCureItem";
				break;
			case CountGroup.ITEM_STAMINA_CURE_MINI:
				label = "回復";
				callback = "OnClickStaminaCureMiniItem";
				break;
			case CountGroup.ITEM_PROGRESS:
				label = "拡張";
				callback = "OnClickExtendGangMaxItem";
				break;
			case CountGroup.PIECE_REWARD_QUEST:
			case CountGroup.PIECE_LEGEND_QUEST:
				label = "伝説";
				callback = "OnClickQuest";
				break;
			case CountGroup.BATTLE_POINT:
				label = "バトル";
				callback = "OnClickBattle";
				break;
			case CountGroup.BATTLE_MEDAL_SILVER:
			case CountGroup.BATTLE_MEDAL_GOLD:
				label = "交換所";
				callback = "OnClickExchange";
				break;
			default:
				break;
			}

			// An empty label means neither switch matched, so the row shows no button.
			if( label == string.Empty )
			{
				mBtnNext.SetActive( false );
			}
			else
			{
				mBtnLabel.text = label;
				// The callback strings must match the handler names below, so renaming a handler
				// requires changing its string too.
				mBtnNext.GetComponent<UIButtonMessage_bis>().functionName = callback;
				mBtnNext.SetActive( true );
			}
		}

		private void OnClickShop()
		{
			GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel( PanelState._Stat._Shop );
		}
		private void OnClickGacha()
		{
			GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel( PanelState._Stat._Gacha );
		}
		private void OnClickQuest()
		{
			GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel( PanelState._Stat._Quest );
		}
		private void OnClickBattle()
		{
			GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel( PanelState._Stat._Battle );
		}
		private void OnClickExchange()
		{
			GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel( PanelState._Stat._BattleMedalExchange );
		}
		private void OnClickExchangePiece()
		{
			// Both the completion and the network-error callbacks redraw the list, so counts
			// refresh whatever the outcome; they are registered before the dialog starts.
			ItemUseDialog.SetCompleteCallback(() => {
				parent.RedrawList();
			});
			ItemUseDialog.SetNetworkErrorCallback(() => {
				parent.RedrawList();
			});
			ItemUseDialog.StartExchangePiece();
		}
		private void OnClickStaminaCureItem()
		{
			ItemUseDialog.SetCompleteCallback(() => {
				parent.RedrawList();
			});
			ItemUseDialog.SetNetworkErrorCallback(() => {
				parent.RedrawList();
			});
			ItemUseDialog.StartStaminaCureByItem();
		}
		private void OnClickStaminaCureMiniItem()
		{
			ItemUseDialog.SetCompleteCallback(() => {
				parent.RedrawList();
			});
			ItemUseDialog.SetNetworkErrorCallback(() => {
				parent.RedrawList();
			});
			ItemUseDialog.StartStamina50CureByItem();
		}
		private void OnClickExtendGangMaxItem()
		{
			ItemUseDialog.SetCompleteCallback(() => {
				parent.RedrawList();
			});
			ItemUseDialog.SetNetworkErrorCallback(() => {
				parent.RedrawList();
			});
			ItemUseDialog.StartExtendGangMaxByItem();
		}

	}

	public class ItemPanelController : MonoBehaviour
	{
		public GameObject mItemListPrefab;
		public GameObject mEmptyObj;
		private ItemAssetData[] mItemAssetData;

		private Dictionary<string, AssetBundleManager.AssetBundleLoading> mAssetLoadList = new Dictionary<string, AssetBundleManager.AssetBundleLoading>();

		void Start()
		{
			// If the asset bundle manager is missing or not ready, no rows are built.
			if( !MonoBehaviourSingleton<AssetBundleManager>.IsInstance() || !AssetBundleManager.Ready() ) return;

			mItemAssetData = GameContext.instance.mItemAssetData;
			CreatePanel();
		}

		public void OnDestroy()
		{
			// Coroutines stop first so that none keeps polling a loader that is about to be
			// released.
			StopAllCoroutines();
			foreach( var component in transform.GetComponentsInChildren<ItemListComponent>() )
			{
				Destroy( component.gameObject );
			}
			// The dictionary holds one loader per image name, so each loader is released once.
			foreach( string key in mAssetLoadList.Keys )
			{
				AssetBundleManager.Release( mAssetLoadList[key] );
			}
			mAssetLoadList.Clear();
		}


		private void CreatePanel()
		{
			int itemMax = mItemAssetData.Length;

			for( int i = 0; i < itemMax; ++i )
			{
				var item = Instantiate( mItemListPrefab ) as GameObject;
				ItemListComponent comp = item.GetComponent<ItemListComponent>();
				comp.parent = this;
				comp.SetData( mItemAssetData[i] );
				StartCoroutine( ShowThumbnail( comp, mItemAssetData[i].mImage ) );

				item.transform.parent = transform;
				// Rows sit 120 units apart starting 10 below the top: i = 0 at -10, i = 1 at -130,
				// i = 2 at -250.
				item.transform.localPosition = new Vector3( 0, -120 * i - 10, 0 );
			}

			// With no items the empty notice is shown and the panel keeps its size.
			if( itemMax == 0 )
			{
				// アイテム一つも持ってない時
				Debug.Log( "アイテム持ってません。" );
				mEmptyObj.SetActive( true );
			}
			else
			{
				// The height covers every row plus the top gap, e.g. 3 items give 120 * 3 + 10 =
				// 370.
				GameContext.instance.getMainScreenScript().mPanelHolderScript.resizePanel( 120 * itemMax + 10 );
			}
		}

		IEnumerator ShowThumbnail( ItemListComponent ilc, string itemImage )
		{
			while( !AssetBundleManager.Ready() ) yield return new WaitForEndOfFrame();

			// Only the first coroutine for an image name creates and starts its loader; rows
			// sharing that image wait on the same entry, which is safe because coroutines run on
			// the main thread.
			if( !mAssetLoadList.ContainsKey( itemImage ) )
			{
				mAssetLoadList.Add( itemImage, ItemAssetMstData.GetItemThumbnailLoader( itemImage ) );
				AssetBundleManager.LoadStart<GameObject>( mAssetLoadList[ itemImage ] );
			}
			while( !AssetBundleManager.IsLoaded( mAssetLoadList[ itemImage ] ) ) yield return new WaitForEndOfFrame();

			// The loader was started as GameObject, but the object is read back here as a
			// Texture2D.
			Texture2D tex = AssetBundleManager.GetObject<Texture2D>( mAssetLoadList[ itemImage ] );
			ilc.mImage.mainTexture = tex;
		}

		public void RedrawList()
		{
			// mAssetLoadList is kept, so rebuilt rows reuse thumbnails that are already loaded.
			mItemAssetData = GameContext.instance.mItemAssetData;

			ItemListComponent[] allChild = GetComponentsInChildren<ItemListComponent>();
			for( int i = 0; i < allChild.Length; ++i )
			{
				Destroy( allChild[i].gameObject );
			}
			CreatePanel();
		}

	}
}
