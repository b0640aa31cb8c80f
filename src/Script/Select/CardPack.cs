/*
 * Holds one card's data and its image. SetCardData starts a small or large image load through
 * AssetBundleManager, and Update must then be polled until the loader reports loaded, which stores
 * the Texture2D and releases the loader.
 */
using UnityEngine;

namespace Fusion
{
public class CardPack {

    public _Card.CardData							mCardData;
	public AssetBundleManager.AssetBundleLoading	mLoader;

	public Texture2D								mTexture;
	
	public CardPack()
	{
		mCardData		= null;
		mLoader			= null;
		mTexture		= null;
	}
	
	void OnDestroy()
	{
		mTexture		= null;
		
		if ( mLoader != null )
		{
			AssetBundleManager.Release( mLoader );
			mLoader		= null;
		}
	}
	
	public void	Update()
	{
		if ( mLoader != null )
		{
			if ( AssetBundleManager.IsLoaded( mLoader ) )
			{
				mTexture	= AssetBundleManager.GetObject< Texture2D >( mLoader );
	            AssetBundleManager.Release( mLoader );
				mLoader		= null;
			}
            else
            {
                // While the load is pending, each poll runs AssetErrCheck on the loader.
                GameContext.instance.AssetErrCheck<Texture2D>( mLoader );
            }
		}
	}

    public void SetCardData( _Card.CardData cardData, bool isL = false )
	{
 		// A null card clears all three fields.
 		if ( cardData == null )
		{
			mCardData	= null;
			mLoader		= null;
			mTexture	= null;
			return;
		}
		
		mCardData				= cardData;
		
		// isL chooses the large card image; by default the small image is used.
		if ( !isL )
		{
            mLoader         = _Card.CardData.GetSmallCardAssetLoader( mCardData.mImage );
        }
		else
		{
            mLoader         = _Card.CardData.GetLargeCardAssetLoader( mCardData.mImage );
        }
					
		AssetBundleManager.LoadStart< GameObject >( mLoader );
	}
	
	public _Card.CardData	GetCardData()
	{
		return mCardData;
	}
	
	public Texture2D		GetTexture()
	{
		return mTexture;
	}
	
	public void Hello()
	{
		
	}
}

}
