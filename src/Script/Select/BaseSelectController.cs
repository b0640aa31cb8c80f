/*
 * Runs a base-card picker for fusion. Awake creates a CharaSelector, parents it here, and names
 * this object's SetBase and the selector's ShowProfile as the panel handlers. ResetPage clears the
 * fusion materials, rebuilds the selector's exclusion list and resets its page. Picking a panel
 * hands its card to the FusionController under "CardHolder/Tab01" and jumps back to that tab.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Fusion
{
public class BaseSelectController : MonoBehaviour
{
	private FusionController	mFusionController	= null;
	
	private CharaSelector		mCharaSelector		= null;
	
    // Use this for initialization

    void Awake()
    {
		mCharaSelector			= CharaSelector.CreateSelector();
		mCharaSelector.gameObject.transform.parent	= transform;
	
		mCharaSelector.SetCharaPanelFunction( gameObject, "SetBase", mCharaSelector.gameObject, "ShowProfile" );
	}
	
	void Start () 
	{
		mCharaSelector.mIsInDeckInActive				= false;
		ResetPage();
        mCharaSelector.transform.localPosition	= new Vector3( 0, 0, 0 );
	}
	
	// ドナーリストリセット
	public void ResetCard()
	{
		// The selector is cleared first so that the sub-deck marks and the exclusion list below
		// start from an empty state.
		mCharaSelector.ResetCard();

		List<_Card.CardData> list = new List<_Card.CardData>();

		int index = GameContext.instance.mPlayerData.CurrentDeck;

		_Card.CardData[] s_cards = GameContext.instance.GetDeckSubCardData( index );

		foreach( _Card.CardData data in s_cards )
		{
			// Sub-deck cards are marked by unique ID, not excluded.
			mCharaSelector.SetInSubDeck( data.mUniqueID );
		}

		// 素材の分追加
		_Card.CardData[] datas	= GetFusionController().GetMaterials();
		// GetMaterials may return null, and then no material cards are excluded.
		if ( datas != null )
		{
			foreach( _Card.CardData data in datas )
			{
				list.Add( data );
			}
		}

		_Card.CardData[] totalDatas		= GameContext.instance.mCardData;
		foreach( _Card.CardData data in totalDatas )
		{
			// A card that fails both checks is added once for each check.
			if ( !data.EnableInDeck )
			{
				list.Add( data );
			}
			
			if ( GetFusionController().IsMax( data ) )
			{
				list.Add( data );
			}
		}

		mCharaSelector.SetExclusiveList( list.ToArray() );

	}
	
	// 素材リストリセット
	public void ResetPage()
	{
		// Materials are cleared before ResetCard so the rebuilt exclusion list no longer contains
		// them.
		GetFusionController().ClearMaterials();
		ResetCard();
		mCharaSelector.ResetPage();
	}
		
	void OnDestroy()
	{
		Destroy( mCharaSelector.gameObject );
	}

	// Update is called once per frame
	void Update () 
	{
		
	}
	
	public void Next()
	{
		mCharaSelector.Next();
	}
	
	public void Prev()
	{
		mCharaSelector.Prev();
	}
	
	FusionController GetFusionController()
	{
		// The lookup runs once and is cached, so later calls reuse the same FusionController.
		if ( mFusionController == null )
		{
			mFusionController	= GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild( "CardHolder/Tab01" ).gameObject.GetComponent< FusionController >();
		}
		
		return mFusionController;
	}
	
	public void SetBase( GameObject button )
	{
		// This needs the clicked button to be a direct child of the panel's object.
		CharaPanelController panelCtrl	= button.transform.parent.GetComponent< CharaPanelController >();
		_Card.CardData data	= panelCtrl.GetCardData();
		
		GetFusionController().SetBase( data );
		
		GoToTop();
	}
	
	void GoToTop()
	{
		Transform mFusionAnchor = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild( "CardHolder/Tab01" );
		Transform mTargetAnchor = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild( "CardHolder/Tab01/InnerHolder00/Tab" );
		// Moves from the fusion tab anchor to its inner "InnerHolder00/Tab" anchor.
		GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanelFromTo( mFusionAnchor, mTargetAnchor );
	}
}

}
