/*
 * Shows one deck's main member cards for battle deck selection, along with the deck name label and
 * the total power. Init and UpdateCardData copy card data into DeckSelectCardData slots and start
 * loading each card's small image. loaderList tracks those loads: Update releases each one once it
 * has loaded, and OnDestroy releases any that are still pending.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using _Card;

public class BattleDeckControl : MonoBehaviour {

	public Material originalMaterial;

	public DeckMemberComponent[] gangObject;

	public UILabel mLabelDeckName;
	public TotalPowerComponent mTotalPower;

	public ButtonToggleComponent mButttonL;
	public ButtonToggleComponent mButttonR;

	private int		disp_index			= 0;
	private int		deckIndex			= 0;
	DeckSelectCardData[] decks;

	List<AssetBundleManager.AssetBundleLoading> loaderList = new List<AssetBundleManager.AssetBundleLoading>();
	private List<AssetBundleManager.AssetBundleLoading> removeloaderList= new List<AssetBundleManager.AssetBundleLoading>();

	void Update()
	{
		if ( loaderList.Count > 0 )
		{
			// 必要なので残してください
			removeloaderList.Clear();

			foreach ( var ld1 in loaderList )
			{
				if ( AssetBundleManager.IsLoaded( ld1 ) )
				{
					AssetBundleManager.Release( ld1 );
					removeloaderList.Add( ld1 );
				}
				else
				{
					// Loads that have not finished yet are passed to AssetErrCheck on every frame.
					GameContext.instance.AssetErrCheck<UnityEngine.Object>( ld1 );
				}
			}
			// Removal happens after the loop because changing loaderList while a foreach runs over
			// it would throw.
			foreach ( var ld2 in removeloaderList )
			{
				loaderList.Remove( ld2 );
			}
		}
	}

	void OnDestroy()
	{
		if ( loaderList.Count > 0 )
		{
			foreach ( var ld1 in loaderList )
			{
				AssetBundleManager.Release( ld1 );
			}
		}
	}

	public void Init( int _deckIndex, _Card.CardData[] _decks, int sub_num, int disp_index )
	{
		// There are always Deck._MainMemberMine fresh slots, and gangObject must not have more
		// entries than that.
		this.decks = new DeckSelectCardData[Deck._MainMemberMine];
		for ( int cnt = 0; cnt < decks.Length; cnt++ )
		{
			this.decks[cnt] = new DeckSelectCardData();
			this.decks[cnt].card = new _Card.CardData();
		}

		int		num = gangObject.Length;
		this.disp_index	= disp_index;
		this.deckIndex	= _deckIndex;
		int		maindatanum = _decks.Length;
		for (int i = 0; i < num; i++)
		{
			if ( decks[i] != null && decks[i].abls != null )
			{
				AssetBundleManager.Release( decks[i].abls );
			}
			// Slots beyond the given cards keep empty card data and start no load.
			if( i<maindatanum )
			{
				decks[i].card.Copy(_decks[i]);
				decks[i].abls = _Card.CardData.GetSmallCardAssetLoader( _decks[i].mImage );
				AssetBundleManager.LoadStart<Texture2D>( decks[i].abls );
				// The Contains check keeps one entry per loader, so each loader is released only
				// once.
				if ( loaderList.Contains( decks[i].abls ) == false )
				{
					loaderList.Add( decks[i].abls );
				}
			}

			DeckMemberComponent comp = gangObject[i];
			if ( comp!=null )
				comp.Initialize( this, ref decks[i] );
		}

		mButttonL.SetEnable(false);
		mButttonR.SetEnable(false);
		mButttonL.gameObject.SetActive(false);
		mButttonR.gameObject.SetActive(false);

		// The deck number is shown one-based; for example, index 0 with DeckMaxNum 3 shows
		// "スカッド1/3".
		mLabelDeckName.text = String.Format("スカッド{0}/{1}", _deckIndex+1, GameContext.instance.mPlayerData.DeckMaxNum);
		mTotalPower.SetNum(DeckStatus.Get(_deckIndex).totalPower);
	}

	public void UpdateCardData( _Card.CardData[] _decks )
	{
		int	num = gangObject.Length;
		for( int i=0;i<num; i++ )
		{
			if( decks[i].abls != null )
			{
				// Remove returns true only for loads that Update has not yet released, which keeps
				// each loader from being released twice.
				if ( loaderList.Remove( decks[i].abls ) )
					AssetBundleManager.Release( decks[i].abls );
				decks[i].abls = null;
				decks[i].imageTex = null;
			}
		}
		int maindatanum = _decks.Length;
		for (int i = 0; i < num; i++)
		{
			if( i<maindatanum )
			{
				decks[i].card.Copy(_decks[i]);
				decks[i].abls = _Card.CardData.GetSmallCardAssetLoader( _decks[i].mImage );
				AssetBundleManager.LoadStart<Texture2D>( decks[i].abls );
				if ( loaderList.Contains( decks[i].abls ) == false )
				{
					loaderList.Add( decks[i].abls );
				}
			}
			else
			{
				// Slots beyond the new card count are cleared to empty card data.
				decks[i].card.Copy( new CardData() );
			}
		}
	}

	public int DeckIndex { get { return deckIndex; } }
	public int DispIndex { get { return disp_index; } }
}
