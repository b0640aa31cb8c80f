/*
 * Button in the helper selection list that shows one QuestHelperPlayerData. setCharaParam fills
 * the labels and the guild icon, and loadCaracter loads the leader card's small image from an
 * asset bundle in a coroutine. Taps and holds switch a Mode state machine that Update drives
 * through m_mode.Proc, with the per-state work in the MODE_*_Init and _Proc methods. Deciding
 * reports mIndex to the parent's PanelFriendSelectScript and forwards the click to the parent's
 * PanelButtonScript; the detail mode opens a profile showing the leader card.
 */
using Util;
using UnityEngine;
using System.Collections;

public class PanelButtonFriendSelectScript : MonoBehaviour 
{
	private enum MODE
	{
		MODE_WAIT,
		MODE_DECIDE,
		MODE_DETAIL,
		MODE_LOADTEX,
	}

	public int mIndex = -1;
	public GameObject mTarget;
	public UILabel	mLabelName;
	public UILabel	mLabelGuirdName;
	public UILabel	mLabelCoin;
	public UILabel  mLabelSortParam;
	public UITexture mTexture;
	public GameObject	mRespectObj;
	public UISprite		mRespectSprite;


	private string mCoinText;
	private Texture mDefaultTexture;

	/// <summary>
	/// クエスト内助っ人情報.
	/// モードで使いまわししていたが、前後間違えると悲惨な事態に成るため、宣言
	/// </summary>
	public	QuestHelperPlayerData mQuestHelperPlayerData;

	private AssetBundleManager.AssetBundleLoading mAbls;
	private Mode<PanelButtonFriendSelectScript,MODE> m_mode;

	private bool mIsLoadEnd = false;

	public bool isLoadEnd {
		get {
			return(mIsLoadEnd);
		}
	}

	// Use this for initialization
	void Awake () {
		// Captured before any change: setDefaultTexture restores this texture, and setCharaParam
		// uses the coin text as a format string.
		mDefaultTexture = mTexture.mainTexture;
		mCoinText = mLabelCoin.text;
	}

	void Start () 
	{
		m_mode = new Mode<PanelButtonFriendSelectScript, MODE>(this);
		// Starts in MODE_LOADTEX, whose Proc moves straight on to MODE_WAIT; the image itself is
		// loaded only through loadCaracter.
		m_mode.Set(MODE.MODE_LOADTEX );
	}

	void OnDestroy()
	{
		mTexture = null;
		releaseTexture();
	}
	
	// Update is called once per frame
	void Update () 
	{
		m_mode.Proc();
	}


	public void MODE_WAIT_Init()
	{
	}
	public void MODE_WAIT_Proc()
	{
	}
	public void MODE_WAIT_Term()
    {
	}

	public void MODE_LOADTEX_Init()
	{
	}
	public void MODE_LOADTEX_Proc()
	{
		m_mode.Set(MODE.MODE_WAIT );
	}
	public void MODE_LOADTEX_Term()
    {
	}

	public void MODE_DECIDE_Init()
	{
		// Expects to sit directly under an object that carries both PanelFriendSelectScript and
		// PanelButtonScript.
		GameObject parent =  this.transform.parent.gameObject;
		PanelFriendSelectScript selectScript = parent.GetComponent<PanelFriendSelectScript>() ;
		selectScript.SelectPlayerData( mIndex );
		PanelButtonScript btnScript = parent.GetComponent<PanelButtonScript>();
		btnScript.OnClickSelect00();
	}
	public void MODE_DECIDE_Proc()
	{
	}
	public void MODE_DECIDE_Term()
	{
	}
	public void MODE_DETAIL_Init()
	{
		// 詳細表示
		GameObject profilePanel = ProfileController.CreatePrefs();
		ProfileController profilePanelScript = profilePanel.GetComponentInChildren<ProfileController>() ;
		if( profilePanelScript != null )
		{
			profilePanelScript.SetCardData( this.mQuestHelperPlayerData.LeaderCardData );
		    profilePanelScript.mHelperSelectMasks.resultMask(true);
		}
	}
	public void MODE_DETAIL_Proc()
	{
		// Detail returns to MODE_WAIT on its Proc after the profile has been opened.
		m_mode.Set(MODE.MODE_WAIT );
	}
	public void MODE_DETAIL_Term()
	{
	}

	public void setDefaultTexture()
	{
		mTexture.mainTexture = mDefaultTexture;
	}

	public void loadCaracter()
	{
		// Stops any earlier load and releases its loader before starting, so one texture load runs
		// at a time. isLoadEnd stays false until the new texture is set.
		mIsLoadEnd = false;

		// 既存のロードの掃除
		releaseTexture();

		// 新規発行
		StartCoroutine("TextureLoadCoroutine");
	}

	private void releaseTexture()
	{
		StopAllCoroutines();
		if( mAbls != null )
		{
			AssetBundleManager.Release(mAbls);
			mAbls = null;
		}
	}

	/// <summary>
	/// 画像のロード
	/// </summary>
	private IEnumerator TextureLoadCoroutine()
	{
		string fileName = mQuestHelperPlayerData.LeaderCardData.mImage;
		if( fileName == string.Empty )
		{
			// An empty image name falls back to the fixed name _000000.
			fileName = "_000000";
		}

		if( mAbls == null )
		{
			mAbls = new AssetBundleManager.AssetBundleLoading();
		}

		mAbls = _Card.CardData.GetSmallCardAssetLoader(fileName );
		AssetBundleManager.LoadStart<Texture2D>( mAbls );

		bool loading = true;
		while (loading)
		{
			// Polls once per frame; while the bundle is not loaded, AssetErrCheck is called on the
			// loader.
			if (AssetBundleManager.IsLoaded(this.mAbls) == true)
			{
				// The loader is released right after the texture is taken, and mAbls is cleared so
				// releaseTexture does not release it a second time.
				mTexture.mainTexture = AssetBundleManager.GetObject<Texture2D>(this.mAbls) as Texture;

				AssetBundleManager.Release(this.mAbls);
				mAbls = null;
				loading = false;
			} else {
				GameContext.instance.AssetErrCheck<Texture2D>(this.mAbls);
				yield return 0;
			}
		}

		mIsLoadEnd = true;

		yield return 1;
	}

	public void setCharaParam( Fusion.CharaPanelController.InfoType infoType )
	{
		this.mLabelName.text		= mQuestHelperPlayerData.Name;
		this.mLabelGuirdName.text	= mQuestHelperPlayerData.GuildName;
		//　受け取りコインは文章セット
		this.mLabelCoin.text		= string.Format ( mCoinText , mQuestHelperPlayerData.PresentZeni );

        // Shows the leader card value selected by infoType, as formatted by CharaPanelController.
        this.mLabelSortParam.text = Fusion.CharaPanelController.getInfoTypeText(mQuestHelperPlayerData.LeaderCardData, infoType);

		// GUILD_MEMBER and RESPECT_GUILD show the icon with different sprites, and any other
		// status hides it.
		switch (mQuestHelperPlayerData.HelperStatus) {
		case QuestHelperPlayerData.HelperState.GUILD_MEMBER:
			// 組長
			mRespectObj.SetActive (true);
			mRespectSprite.spriteName = "quest_suketto_icon_02";
			break;
		case QuestHelperPlayerData.HelperState.RESPECT_GUILD:
			// 尊敬
			mRespectObj.SetActive (true);
			mRespectSprite.spriteName = "quest_suketto_icon_01";
			break;
		case QuestHelperPlayerData.HelperState.UNKNOWN:
		default:
			// 非表示
			mRespectObj.SetActive (false);
			break;
		}
	}

	// 長押し
	public void OnHoldPanel()
	{
		// A long press opens the detail profile.
		m_mode.Set(MODE.MODE_DETAIL );
	}

	// 選択
	public void OnClickDecide()
	{
		// A tap confirms this helper.
		m_mode.Set(MODE.MODE_DECIDE );
	}
}
