/*
 * Shows one row of the present box in one of two modes. In present mode the row is checked by
 * default, its checkbox is shown, and its click handler is enabled. In received mode it starts
 * unchecked, its checkbox holder is hidden, and clicks are disabled. Clicks toggle selection only
 * while the parent's display mode is PRESENT. Each toggle asks the parent to update its receive
 * button. Card asset types get one background colour and all other types another.
 */
using UnityEngine;

namespace Presentbox
{
	public class PresentItemComponent : MonoBehaviour
	{
		/// <summary>
		/// Read on every click for its display mode and told to refresh its receive button, so it
		/// must be set before the row can be clicked.
		/// </summary>
		public PresentboxController parent;
		
		public UILabel mDate = null;
		public UILabel mName = null;
		public UILabel mCount = null;
		public UILabel mDescription = null; 
		public UITexture mImage = null;
		public UISprite mPanelBG = null;
		
		public UISprite mCheckBoxOn = null;
		
		public int mPresentboxID;
		public bool mSelected = true;
		
		// Use this for initialization
		void Start ()
		{
			
		}
		
		// Update is called once per frame
		void Update ()
		{
			
		}
		
		private void OnClick()
		{
			// Rows shown in any other display mode ignore clicks entirely.
			if( parent.dispMode != PresentboxController.DispMode.PRESENT )
			{
				return ;
			}
			
			this.mSelected = !this.mSelected;
			this.mCheckBoxOn.gameObject.SetActive( mSelected );
			this.parent.SetEnableReceiveButton();
			// The scale tween plays only when the box becomes checked; unchecking just hides it.
			if (mSelected) {
				TweenScale ts=mCheckBoxOn.transform.GetComponent<TweenScale>();
				ts.ResetToBeginning();
				ts.PlayForward();
			}
		}
		
		public void SetData_presentbox( PresentItemData item )
		{
			mPresentboxID = item.mPresentboxID;
			mSelected = true;
			
			mName.text = item.mName;
			// Count and unit are joined with no space, e.g. 5 and "x" give "5x".
			mCount.text = item.mCount + item.mUnit;
			mDescription.text = item.mMessage;
			
			// The month is written without a leading zero and the day always with two digits.
			mDate.text = item.mReceivedDatetime.ToString( "yyyy/M/dd HH:mm" );
			
			mPanelBG.color = DecideBgColor( item.mAssetTypeID );
			
			mCheckBoxOn.gameObject.SetActive( mSelected );
			mCheckBoxOn.transform.parent.gameObject.SetActive( true );
			
			// The message component is enabled here and disabled in received mode, matching
			// whether the row is selectable.
			GetComponent<UIButtonMessage_bis>().enabled = true;
		}
		public void SetData_receivedbox( PresentItemData item )
		{
			mPresentboxID = item.mPresentboxID;
			mSelected = false;
			
			mName.text = item.mName;
			mCount.text = item.mCount + item.mUnit;
			mDescription.text = item.mMessage;
			
			mDate.text = item.mUsedDatetime.ToString( "yyyy/M/dd HH:mm" );
			
			mPanelBG.color = DecideBgColor( item.mAssetTypeID );
			
			mCheckBoxOn.transform.parent.gameObject.SetActive( false );
			
			GetComponent<UIButtonMessage_bis>().enabled = false;
		}
		
		private Color DecideBgColor( Item.AssetTypeID assetTypeID)
		{
			// Both card master and card data types share the first colour; every other asset type
			// falls through to the second.
			if( assetTypeID == Item.AssetTypeID.CARD_MASTER || assetTypeID == Item.AssetTypeID.CARD_DATA)
			{
				return new Color( 0, 0.305f, 0.375f );
			}
			return new Color( 0.445f, 0.0f, 0.219f );
		}
	}
}
