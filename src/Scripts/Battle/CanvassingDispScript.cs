/*
 * Shows the opponent's name, comment and a template line containing the name, loads the image of
 * the opponent's first main deck card, and waits for the player to accept or walk away. A
 * Util.Mode state machine run from Update handles the flow. In CANVASSING it waits for a press: OK
 * goes straight to EXIT, while Cancel first switches to the leave display and waits for a second
 * press. The button handlers record a press only after the card texture has loaded. EXIT sends
 * "ok" to the game controller.
 */
using UnityEngine;
using System.Collections;

/*-----------------------------------------------------------
 * @brief  : 戦士の寝床のイベント画面
-----------------------------------------------------------*/
public class CanvassingDispScript : MonoBehaviour
{
	public UITexture mTexture;
	public GameObject mEnemyObj;
	private bool mIsTextureLoadEnd;
 
	// ラベル
	public UILabel[] mLabel;
	
	// 勧誘表示オブジェクト
	public GameObject mCanvassingObj;
	
	// 立ち去り表示オブジェクト
	public GameObject mLeaveObj;
	
	/// <summary>
	/// Defaults to true; only OnClickCancelButton sets it to false.
	/// </summary>
	private bool isOk = true;
	private bool isPush;
	
	// メモリリーク対策
	private AssetBundleManager.AssetBundleLoading mAbls = new AssetBundleManager.AssetBundleLoading();
	
	enum MODE {
		MODE_CANVASSING,
		MODE_LEAVE,
		MODE_EXIT,
	};
	
	//! モード初期化
	private Util.Mode<CanvassingDispScript,MODE> m_mode;

/*-----------------------------------------------------------
 * @brief  : 初期化
-----------------------------------------------------------*/
	void Start()
	{
		mLabel[0].text = GameContext.instance.mBattleOpponentData.PlayerData.Name;
		mLabel[1].text = GameContext.instance.mBattleOpponentData.PlayerData.Comment;
		
		// mLabel[2]'s design-time text is a format template whose {0} slot receives the opponent's
		// name.
		mLabel[2].text = string.Format( mLabel[2].text, GameContext.instance.mBattleOpponentData.PlayerData.Name );
		
		// ステートの初期化
		m_mode = new Util.Mode<CanvassingDispScript,MODE>(this);
		m_mode.Set(MODE.MODE_CANVASSING);
		
		loadTextureImage();
	}

/*-----------------------------------------------------------
 * @brief  : 破棄されるときに呼ばれる
-----------------------------------------------------------*/	
	void OnDestroy()
	{
		mTexture = null;
		
		StopAllCoroutines();
		// The coroutine sets mAbls to null after a finished load, so this only releases a loader
		// from a load that did not complete.
		if( mAbls != null )		// メモリリーク対策
		{
			AssetBundleManager.Release( mAbls );
			mAbls = null;
		}
	}
	
/*-----------------------------------------------------------
 * @brief  : 毎フレーム呼ばれる
-----------------------------------------------------------*/	
	void Update()
	{
		m_mode.Proc();
	}
	
/*-----------------------------------------------------------
 * @brief  : クリック待ち
-----------------------------------------------------------*/	
	public void MODE_CANVASSING_Init(){
		isPush = false;
	}
	public void MODE_CANVASSING_Proc(){
		if( isPush ){
			if( isOk ){
				m_mode.Set(MODE.MODE_EXIT);	// バトル処理の終了入る
			}else{
				m_mode.Set(MODE.MODE_LEAVE);
			}
		}
	}

/*-----------------------------------------------------------
 * @brief  : 立ち去る.
-----------------------------------------------------------*/	
	public void MODE_LEAVE_Init(){
		mCanvassingObj.SetActive( false );
		// Swaps the accept display for the leave display and clears isPush, so a fresh press is
		// needed to exit.
		mLeaveObj.SetActive( true );
		
		isPush = false;
	}
	public void MODE_LEAVE_Proc(){
		if( isPush ){
			m_mode.Set(MODE.MODE_EXIT);	// バトル処理の終了入る
		}
	}

/*-----------------------------------------------------------
 * @brief  : 終了
-----------------------------------------------------------*/	
	public void MODE_EXIT_Proc(){
		// Sends "ok" on every frame while in this state.
		GameContext.instance.getGameControllerScript().sendOkMessage("ok");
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
		string fileName = GameContext.instance.mBattleOpponentData.MainDeckData[0].mImage;
		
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
				// The texture is drawn at half its pixel width with a fixed height of 512; for
				// example, a 1024-wide image gets width 512.
				mTexture.width = w;
				mTexture.height = 512;
	
				//--- モジュールの後始末 ---
				// ここで行うべきではないが、とりあえずここで後始末.
				AssetBundleManager.Release( mAbls );
				// Cleared after release so OnDestroy does not release it a second time.
				mAbls = null;
				
				loading = false;
				
			}
			else
			{
				// タイムアウト判定.
				GameContext.instance.AssetErrCheck<Texture2D>( mAbls );
				// Runs the asset error check on each frame the bundle is not yet loaded, then
				// waits one frame.
				yield return 0;
			}
		}
		
		// From here on, the button handlers accept presses.
		mIsTextureLoadEnd = true;	// ロード終了
		
		mEnemyObj.SetActive( true );
		
		GameContext.instance.playSE( AudioDB.Category.Game, 28 );	// 戦士の寝床.

		yield return 1;
	}
	
/*-----------------------------------------------------------
 * @brief  : 表示中のクリックイベント
-----------------------------------------------------------*/
	public void OnClickOkButton() {
		// Ignores presses before the image loads, and any press after the first one in the current
		// state.
		if( mIsTextureLoadEnd && !isPush ){
			isPush = true;
			isOk = true;
		}
	}
	
	public void OnClickCancelButton() {
		if( mIsTextureLoadEnd && !isPush ){
			// Walking away also clears the player's EncountBattle flag.
			GameContext.instance.mPlayerStat.EncountBattle = false;	// たちさり
			
			isPush = true;
			isOk = false;
		}
	}
}
