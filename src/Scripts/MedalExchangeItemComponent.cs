/*
 * Shows one row of the medal exchange list: name, medal cost coloured by medal kind, description,
 * and either card buttons (detail and exchange) or an item exchange button. Each click passes the
 * stored exchange ID to the parent panel, which opens the dialogs.
 */
using UnityEngine;
using Item;

namespace MedalExchange
{
	public class MedalExchangeItemComponent : MonoBehaviour
	{
		public MedalExchangePanelController parent;
		public UILabel mLabelName;
		public UILabel mLabelNeedMedal;
		public UILabel mLabelText;
		public GameObject mAreaCardBtn;
		public GameObject mAreaItemBtn;
		public ButtonToggleComponent mBtnCardDetail;
		public ButtonToggleComponent mBtnCardExchange;
		public ButtonToggleComponent mBtnItemExchange;
		public UITexture mImage;
		/// <summary>
		/// Set in SetData; it is the only value handed to the parent on click.
		/// </summary>
		private int mMedalExchangeID;

		public void SetData( MedalExchangeItemData item, bool enableExchange )
		{
			mMedalExchangeID = item.mMedalExchangeID;
			mLabelName.text = item.mName;
			mLabelNeedMedal.text = item.mNeedMedal;
			mLabelText.text = item.mDescription;
			mLabelNeedMedal.color = GetMedalColor( item.mTargetMedal );
			// Card rewards show the card area with its detail button, and any other asset type
			// shows the item area; only the exchange button follows enableExchange.
			if( item.mAssetTypeID == AssetTypeID.CARD_MASTER )
			{
				mAreaItemBtn.gameObject.SetActive( false );
				mAreaCardBtn.gameObject.SetActive( true );
				mBtnCardExchange.SetEnable( enableExchange );
			}
			else
			{
				mAreaCardBtn.gameObject.SetActive( false );
				mAreaItemBtn.gameObject.SetActive( true );
				mBtnItemExchange.SetEnable( enableExchange );
			}
		}

		private Color GetMedalColor( CountGroup countGroup )
		{
			switch( countGroup )
			{
			case CountGroup.BATTLE_MEDAL_SILVER:
				// Colour components are byte values divided by 255; silver is (0, 226, 101), gold
				// is (255, 110, 76), and any other group is white.
				return new Color( (float)0/255, (float)226/255, (float)101/255 );
			case CountGroup.BATTLE_MEDAL_GOLD:
				return new Color( (float)255/255, (float)110/255, (float)76/255 );
			default:
				return Color.white;
			}
		}

		public void OnClickExchangeItemExec()
		{
			// Clicks on an exchange button that SetData disabled open no dialog.
			if( !mBtnItemExchange.enable ) return;
			parent.ShowExchangeDialog( mMedalExchangeID );
		}

		public void OnClickExchangeCardExec()
		{
			if( !mBtnCardExchange.enable ) return;
			parent.ShowExchangeDialog( mMedalExchangeID );
		}

		public void OnClickDetailCard()
		{
			parent.ShowCardDetail( mMedalExchangeID );
		}
	}
}
