/*
 * Fills the quest qualify panel with drop item icons. Init reads the quest drop data and treats
 * every entry except the last as an ordinary drop, packed into the images from the front. The last
 * entry is the boss drop, shown in the last image, and either group with nothing valid shows its
 * none label. initItem either starts an image load or sets a rarity placeholder texture. Update
 * swaps each finished load into its image, and OnDestroy releases the loaders.
 */
using UnityEngine;

public class QuestQualifyDialogControl : MonoBehaviour {
	public UILabel boss_nonLabel;
	public UILabel zako_nonLabel;
	public UITexture[] images;
	public QuestDropItemData[] datas;
	public Texture2D mNTex;
	public Texture2D mRTex;
	public Texture2D mSRTex;
	private AssetBundleManager.AssetBundleLoading[] loaders;
	public int mBoxID = 0;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if( loaders != null ){
			int index = 0;
			foreach( AssetBundleManager.AssetBundleLoading loader in loaders ){
				if( loader != null ){
					// This runs on every frame: a loaded texture replaces the placeholder sprite
					// in the matching image.
					if( AssetBundleManager.IsLoaded( loader ) ){
						UISprite sp = images[index].GetComponent<UISprite>();
						sp.enabled = false;
						images[index].mainTexture = AssetBundleManager.GetObject<Texture2D>( loader );
						images[index].enabled = true;
					}else{
						GameContext.instance.AssetErrCheck<UnityEngine.Object>( loader );
					}
				}
				index++;
			}
		}
	}
	
	void OnDestroy()
	{
		if( loaders != null ){
			foreach( AssetBundleManager.AssetBundleLoading loader in loaders ){
				if( loader != null ){
					AssetBundleManager.Release(loader);
				}
			}
		}
	}

	public void Init()
	{
		datas = GameContext.instance.mQuestDropData;
		if( (datas == null) || (datas.Length == 0) )
		{
			foreach( UITexture item in images ){
				item.gameObject.SetActive(false);
			}
			boss_nonLabel.gameObject.SetActive(true);
			zako_nonLabel.gameObject.SetActive(true);
		}else{
			int imageMaxNum = images.Length;
			int dataMaxNum = datas.Length;
			// loaders is indexed like images, so Update can match each finished load to its image.
			loaders = new AssetBundleManager.AssetBundleLoading[imageMaxNum];
			for( int i=0;i<imageMaxNum;i++ )
			{
				images[i].gameObject.SetActive(false);
			}
			bool flag = true;
			int dataCnt = 0;
			mBoxID = 0;
			// Invalid entries are skipped without using a box. With four entries where entries 0
			// and 2 are valid, images 0 and 1 are filled, mBoxID ends at 2 and the ordinary none
			// label is hidden, while entry 3 decides the boss image.
			for( dataCnt=0; dataCnt<dataMaxNum-1; dataCnt++ )
			{
				loaders[mBoxID] = null;
				if( ((dataMaxNum -1) > dataCnt) )
				{
					if( datas[dataCnt].isValid ){
						images[mBoxID].gameObject.SetActive(true);
						loaders[mBoxID] = initItem( datas[dataCnt], ref images[mBoxID] );
						mBoxID ++;
					}
				}
			}
			if(mBoxID>0)
			{
				flag = false;
			}
			zako_nonLabel.gameObject.SetActive(flag);
			
			//ボス分
			int dataCount = dataMaxNum-1;
			if(datas[dataCount].isValid)
			{
				loaders[imageMaxNum-1] = initItem( datas[dataCount], ref images[imageMaxNum-1] );
				boss_nonLabel.gameObject.SetActive(false);
				images[imageMaxNum-1].gameObject.SetActive(true);
			}else{
				boss_nonLabel.gameObject.SetActive(true);
			}
		}
	}
	public AssetBundleManager.AssetBundleLoading initItem( QuestDropItemData data, ref UITexture images )
	{
		if( !data.isValid )
		{
			images.gameObject.SetActive(false);
			return null;
		}
		
		Item.AssetTypeID type = (Item.AssetTypeID)data.AssetTypeID;
		// Owned cards have their real small card image loaded. Unowned cards get a placeholder
		// texture for N, R, or SR and above straight away, and no loader.
		if( type == Item.AssetTypeID.CARD_MASTER )
		{
			if( data.IsHave )
			{
				AssetBundleManager.AssetBundleLoading loader = _Card.CardData.GetSmallCardAssetLoader(data.Image);
				AssetBundleManager.LoadStart<Texture2D>( loader );
				return loader;
			}else{//まだ未所持
				if( data.Rarity >= _Card.CardParam.RARITY.RARITY_SR )
				{
					UISprite sp = images.GetComponent<UISprite>();
					sp.spriteName = "common_icon_question";
				}
				if( data.Rarity == _Card.CardParam.RARITY.RARITY_N )
				{
					UISprite sp = images.GetComponent<UISprite>();
					sp.enabled = false;
					images.mainTexture = mNTex;
					images.enabled = true;
				}
				if( data.Rarity == _Card.CardParam.RARITY.RARITY_R )
				{
					UISprite sp = images.GetComponent<UISprite>();
					sp.enabled = false;
					images.mainTexture = mRTex;
					images.enabled = true;
				}
				if( data.Rarity >= _Card.CardParam.RARITY.RARITY_SR  )
				{
					UISprite sp = images.GetComponent<UISprite>();
					sp.enabled = false;
					images.mainTexture = mSRTex;
					images.enabled = true;
				}
			}
		}else{
			// Non-card drops look up the asset master by count group and load a thumbnail only
			// when the item is owned; otherwise null is returned and the image keeps its default
			// look.
			Item.ItemAssetMstData asset_mst = GameContext.instance.GetAssetMstByCountGroup( (Item.CountGroup)data.AssetID );
			if( asset_mst != null && data.IsHave ){
				AssetBundleManager.AssetBundleLoading loader = Item.ItemAssetMstData.GetItemThumbnailLoader( asset_mst.mImage );
				AssetBundleManager.LoadStart<Texture2D>( loader );
				return loader;
			}
		}
		return null;
	}
}
