/*
 * Shows the tips screen's character card and text. Start launches a coroutine that fills the name
 * and class labels from the quest-end tips data. It then loads the large card texture from an
 * asset bundle, polling each frame until the load completes. The button handler only records a
 * click, which isClick reports to whoever polls it.
 */
using UnityEngine;
using System.Collections;

public class TipsBGScript : MonoBehaviour {

	void Awake() {
		mTexture.gameObject.SetActive(false);				
		mIsClick = false;
	}

	// Use this for initialization
	void Start () {
		loadTextureImage();
	}

	void OnDestroy() {
		mTexture = null;

		StopAllCoroutines();
		// A destroy during loading releases the loader still held; after a finished load it is
		// already null.
		if (null != mAbls) {
			AssetBundleManager.Release(mAbls);	
			mAbls = null;
		}
	}

	// Update is called once per frame
	void Update () {
	}
	
	public UITexture mTexture;				//テクスチャ
	public UILabel mTextClass;				//クラス情報
	public UILabel mTextName;				//キャラ名
	
	public UILabel mTipsTitle;				//豆知識タイトル
	public UILabel mTipsMss;				//豆知識メッセージ

	private bool mIsTextureLoadEnd = false;		//テクスチャ読み込み終わったか
	private bool mIsClick = false;				//ボタンが押されたか

	//画像読込
	void loadTextureImage() {
		mIsTextureLoadEnd = false;
		StartCoroutine( "TextureLoadCoroutine" );
	}
	
	System.Collections.IEnumerator TextureLoadCoroutine() {
		TipsStat tipsStat = GameContext.instance.mQuestEndData.TipsCardData_n;
		string fileName = tipsStat.mFileName;

		mTextName.text = tipsStat.mName;
		mTextClass.text = tipsStat.mClass;

		// With no file name, the texture stays hidden and mIsTextureLoadEnd stays false.
		if(fileName == null){
			yield break;
		}

		//read
		mAbls = _Card.CardData.GetLargeCardAssetLoader(fileName);
		AssetBundleManager.LoadStart<Texture2D>( mAbls );

		bool timeOut = false;
		bool loading = true;
		while(loading) {

			if ( AssetBundleManager.IsLoaded( mAbls ) )
			{
				mTexture.gameObject.SetActive(true);				
				mTexture.mainTexture = AssetBundleManager.GetObject<Texture2D>( mAbls );
				// The texture is shown at half its pixel width and a fixed height of 512, e.g. a
				// 1024-wide image is shown at 512 by 512.
				int w = mTexture.mainTexture.width >> 1;
				mTexture.width = w;
				mTexture.height = 512;

				AssetBundleManager.Release( mAbls );					
				mAbls = null;

				loading = false;	// ロード終わり
			}
			else
			{
				GameContext.instance.AssetErrCheck<Texture2D>( mAbls );
				yield return 0;
			}
					
		}
		
		mIsTextureLoadEnd = true;	//読込終わった

		yield return 1;
	}

	public void OnClickButton()
	{
		mIsClick = true;
	}

	public bool isClick()
	{
		return mIsClick;
	}

	AssetBundleManager.AssetBundleLoading mAbls = new AssetBundleManager.AssetBundleLoading();
}
