/*
 * Runs the quest target screen: it writes the clear conditions, stars and stage title from the
 * current quest area data, loads the boss card image, and waits for a press before fading out and
 * sending "ok" to the game controller. A Util.Mode state machine created in Awake drives the
 * screen from Update. WAIT hands over to TARGET at once; TARGET chooses MAP when the tutorial is
 * finished and FADE otherwise; MAP moves on to FADE at its first run. mCount is the shared timer,
 * which Update lowers each frame and FADE waits on.
 */
using UnityEngine;
using System.Collections;

/*-----------------------------------------------------------
 * @brief  : クエストターゲット画面
-----------------------------------------------------------*/
public class QuestTargetScript : MonoBehaviour
{
	public UITexture mTexture;
	public GameObject mEnemyObj;
	private bool mIsTextureLoadEnd;
	
	// ラベル
	public UILabel[] mLabel;
	private bool isPush;
	public UILabel mStageNumLabel;
	public UILabel mStageTitle;
	public TweenPosition mTweenPosition;
	
	public UISprite[] mStars;
	public TweenColor[] mStarsColor;
	
	// メモリリーク対策
	private AssetBundleManager.AssetBundleLoading mAbls = new AssetBundleManager.AssetBundleLoading();
	
	// MAPオブジェクト
	public GameObject mCityMapPrefab;
	private GameObject mCityMapObj;
	private CityMapScript mCityMapScript;
	
	private float mCount;
	public GameObject mWakuHolderObj;
	
	enum MODE {
		MODE_WAIT,
		MODE_TARGET,
		MODE_MAP,
		MODE_FADE,
	};
	
	//! モード初期化
	private Util.Mode<QuestTargetScript,MODE> m_mode;

/*-----------------------------------------------------------
 * @brief  : 初期化
-----------------------------------------------------------*/
	void Awake()
	{
		// ステートの初期化
		m_mode = new Util.Mode<QuestTargetScript,MODE>(this);
		m_mode.Set(MODE.MODE_WAIT);
	}
	
	/*-----------------------------------------------------------
 * @brief  : 初期化
-----------------------------------------------------------*/
	void Start()
	{
		// 初チュートリアルが終わってない時は、wakuは消す
		bool tutorialEnd = GameContext.instance.mPlayerData.TutorialEnd;
		if( !tutorialEnd ){
			// mWakuHolderObj stays hidden while the tutorial is unfinished.
			mWakuHolderObj.SetActive( false );
		}
	}
	
/*-----------------------------------------------------------
 * @brief  : 毎フレーム呼ばれる
-----------------------------------------------------------*/	
	void Update()
	{
		mCount -= Time.deltaTime;
		m_mode.Proc();
	}
	
/*-----------------------------------------------------------
 * @brief  : 破棄されるときに呼ばれる
-----------------------------------------------------------*/	
	void OnDestroy()
	{
		mTexture = null;
		
		StopAllCoroutines();
		if( mAbls != null )		// メモリリーク対策
		{
			AssetBundleManager.Release( mAbls );
			mAbls = null;
		}
		// MAPアセットバンドル
		if( mCityMapObj )
		{
			// Destroys the city map object if one exists.
			Destroy( mCityMapObj );
			mCityMapObj = null;
		}
	}

/*-----------------------------------------------------------
 * @brief  : 待機モード
-----------------------------------------------------------*/
	public void MODE_WAIT_Init(){
		// WAIT does no work of its own; its init moves straight on to TARGET.
		m_mode.Set(MODE.MODE_TARGET);
	}
	public void MODE_WAIT_Proc(){
	
	}
	public void MODE_WAIT_Term(){
	}

/*-----------------------------------------------------------
 * @brief  : ターゲットモード
-----------------------------------------------------------*/	
	public void MODE_TARGET_Init()
	{
		textDisp();	// テキスト表示
		loadTextureImage();
	}
	public void MODE_TARGET_Proc()
	{
		// isPush is set only by OnClickButton, and only after the image has loaded.
		if( isPush ){
			bool tutorialEnd = GameContext.instance.mPlayerData.TutorialEnd;
			if( tutorialEnd ){
				m_mode.Set(MODE.MODE_MAP);
			}else{
				m_mode.Set(MODE.MODE_FADE);
			}
		}
	}
	public void MODE_TARGET_Term(){
	}
	
/*-----------------------------------------------------------
 * @brief  : マップモード.
-----------------------------------------------------------*/	
	public void MODE_MAP_Init()
	{
		// Sets isPush so that MAP_Proc moves on to FADE at its first run.
		isPush = true;
	}
	
	public void MODE_MAP_Proc()
	{
		if( isPush ){
			m_mode.Set(MODE.MODE_FADE);
		}
	}
	public void MODE_MAP_Term(){
	
	}

/*-----------------------------------------------------------
 * @brief  : 黒くする
-----------------------------------------------------------*/
	public void MODE_FADE_Init(){
		// Allows half a second of fade before "ok" is sent; the city map fade starts only if a map
		// script is present.
		mCount = 0.5f;
		if( mCityMapScript ){	// 黒くして終了する
			mCityMapScript.setFade();
		}
	}
	public void MODE_FADE_Proc(){
		if( 0 > mCount ){
			// Sends "ok" every frame once the half second has passed.
			GameContext.instance.getGameControllerScript().sendOkMessage("ok");
		}
	}
	
/*-----------------------------------------------------------
 * @brief  : 初期テキスト
-----------------------------------------------------------*/
	private void textDisp() {
		
		int mQuestMstID = GameContext.instance.QuestMstID;
		QuestAreaData mAreaData = GameContext.instance.GetQuestAreaData( GameContext.instance.mQuestCategory, mQuestMstID );
		if( mAreaData != null ){
			// 各条件
			mLabel[0].text = mAreaData.mBallQualify.ToString()+"以下でクリア";
			mLabel[1].text = mAreaData.mScoreQualify.ToString()+"以上でクリア";
			var starSpr = "result_star_01";
			// Stars 0, 1 and 2 stand for the area clear, the ball condition and the score
			// condition. Each met condition switches its star to the filled sprite and turns on
			// its color tween; unmet stars keep their design-time sprite.
			if( mAreaData.mIsClear ){
				mStars[0].spriteName = starSpr;
				mStarsColor[0].enabled = true;
			}
			if( mAreaData.isBallClear ){
				mStars[1].spriteName = starSpr;
				mStarsColor[1].enabled = true;
			}
			if( mAreaData.isScoreClear ){
				mStars[2].spriteName = starSpr;
				mStarsColor[2].enabled = true;
			}
		}
		// タイトル表記
		QuestAreaData areaData = GameContext.instance.GetQuestAreaData( GameContext.instance.mQuestCategory, mQuestMstID );	// WAVEだけのクエストだと、エリアストアデータがない
		// The stage number and title are set only when area data exists; otherwise the labels keep
		// their design-time text.
		if( areaData != null ){
			mStageNumLabel.text = areaData.mAreaName;
			mStageTitle.text = areaData.mPanelName;
		}
	}
	
/*-----------------------------------------------------------
 * @brief  : イメージテクスチャ読み込み
-----------------------------------------------------------*/
	private void loadTextureImage()	
	{
		mIsTextureLoadEnd = false;	// ロード終了してない
		
		StartCoroutine( "TextureLoadCoroutine" );
	}
	
	private IEnumerator TextureLoadCoroutine()
	{
		// Default file name used when there is no game controller or enemy controller.
		string fileName = "_000000";
		
		GameControllerScript gScrpt = GameContext.instance.getGameControllerScript();
		if( gScrpt ){
			EnemyControllerScript scrpt = gScrpt.getEnemyControllerScript();
			if( scrpt ){
			
				// Takes the texture of the first enemy parameter in the last entry of the enemy
				// data table.
				int count = scrpt.mEnemyDataTbl.Count;
				var _enemy = scrpt.mEnemyDataTbl[count-1].mEnemyParam;
				fileName = _enemy[0].mTexture;	// ボスのだけ.
			}
		}
		
		// 敵のメインカードのファイル名から比較する
		mAbls = _Card.CardData.GetLargeCardAssetLoader(fileName);		// メモリリーク対策
		AssetBundleManager.LoadStart<Texture2D>(mAbls);
		
		bool loading = true;

		while( loading )
		{
			// ダウンロードが終わるまで待つ.
			if( true == AssetBundleManager.IsLoaded(mAbls) )
			{
				// テクスチャ貼替え
				mTexture.mainTexture = AssetBundleManager.GetObject<Texture2D>(mAbls);
				
				// テクスチャスケール変更.
				int w = mTexture.mainTexture.width >> 1;
				// The width is halved and then doubled, which drops one pixel from an odd width:
				// 1023 becomes 511 and then 1022. The height is fixed at 1024.
				mTexture.width = w * 2;
				mTexture.height = 1024;

				
				//--- モジュールの後始末 ---
				// ここで行うべきではないが、とりあえずここで後始末.
				AssetBundleManager.Release( mAbls );
				// Cleared after release so OnDestroy does not release it again.
				mAbls = null;
				
				loading = false;
				
			}
			else
			{
				// タイムアウト判定.
				GameContext.instance.AssetErrCheck<Texture2D>( mAbls );
				yield return 0;
			}
		}
		
		mIsTextureLoadEnd = true;	// ロード終了
		
		mEnemyObj.SetActive( true );
		// The position tween restarts from its beginning each time the image finishes loading.
		mTweenPosition.enabled = true;
		mTweenPosition.ResetToBeginning();
		mTweenPosition.PlayForward();
		mTexture.enabled = true;
		
		GameContext.instance.playSE( AudioDB.Category.Game, 28 );	// キャンバッシング.

		yield return 1;
	}
	
/*-----------------------------------------------------------
 * @brief  : 表示中のクリックイベント
-----------------------------------------------------------*/
	public void OnClickButton() {
		// Only the first press after the image has loaded counts.
		if( mIsTextureLoadEnd && !isPush ){
			isPush = true;
		}
	}
}
