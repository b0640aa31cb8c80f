/*
 * Drives one quest stage button: it shows the stage number, an event news bar, a mark that is set
 * when every quest area beneath it is cleared, and a new badge. It then loads the boss texture and
 * the stage background one after the other. Update steps m_mode: LOAD_CHECK picks WAIT or LOAD,
 * and LOAD waits for the boss coroutine, clears mIsLoadEnd and moves to BGLOAD. BGLOAD moves to
 * WAIT once the background is set. Awake switches the main background animation to 0, and
 * OnDestroy switches it to 1 and drops loaders and textures.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PanelButtonQuestStageScript : MonoBehaviour
{
	public UILabel mStageNum;
	public UISprite mSpriteBatsu;
	public UISprite mSpriteNew;
	public UILabel mLabelNews;
	public UISprite mSpriteNewsBar;
	public UITexture mTextureStage;
	public UITexture mTextureBoss;
	public PanelButtonScript mPanelButtonScript;
	
	enum MODE{			// 処理
		MODE_WAIT,		// 待ち状態
		MODE_LOAD_CHECK,
		MODE_LOAD,
		MODE_BGLOAD,
	};
	private Util.Mode< PanelButtonQuestStageScript , MODE > m_mode;
	
	//デバグ用
	public Vector3 dispPos;
	
	/// <summary>
	/// Set by each load coroutine when it finishes and cleared between the two loads, so it only
	/// reports the load currently running.
	/// </summary>
	bool mIsLoadEnd;
	
	/// <summary>
	/// Loader for the boss texture; the background coroutine keeps its own local of the same name.
	/// </summary>
	AssetBundleManager.AssetBundleLoading mAbls = new AssetBundleManager.AssetBundleLoading ();
	
	void Awake()
	{
		GameContext.instance.getMainScreenScript().mMainBackGroundCtrlScript.changeBGAnim(0);
	}
	
	void OnDestroy(){
		if( GameContext.instance.getMainScreen() )
		{
			GameContext.instance.getMainScreenScript().mMainBackGroundCtrlScript.changeBGAnim(1);
		}
		StopAllCoroutines();
		// mAbls is nulled after a successful load, so this only releases a boss loader still
		// pending at destruction.
		if ( mAbls != null)
		{
			AssetBundleManager.Release( mAbls );
			mAbls = null;
		}
		if( mTextureBoss != null)
		{
			mTextureBoss.mainTexture = null;
			mTextureBoss = null;
		}
		if( mTextureStage != null)
		{
			mTextureStage.mainTexture = null;
			mTextureStage = null;
		}
	}
	
	// Use this for initialization
	void Start()
	{
		if( mPanelButtonScript.mPanelButtonState.mValue.Length > 0 )
		{
			mStageNum.text = mPanelButtonScript.mPanelButtonState.mValue[0];
		}
		
		labelInit();
		
		// True when every quest area child with data is cleared, which turns the mark on.
		bool dispflag = breakoutCheck();
		mSpriteBatsu.gameObject.SetActive( dispflag );

		if( mSpriteNew )
		{
			dispflag = mPanelButtonScript.mPanelButtonState.mIsNew;
			mSpriteNew.gameObject.SetActive( dispflag );
		}

		m_mode = new Util.Mode<PanelButtonQuestStageScript, MODE>( this );
		m_mode.Set( MODE.MODE_LOAD_CHECK );
	}
	
	// Update is called once per frame
	void Update()
	{
		m_mode.Proc();
	}
	
	//　お知らせバーのテキスト表示　ステージマスターデータからくる
	private void labelInit()
	{
		// mValue layout: [0] stage number, [1] background file name, [2] stage master ID, [3] boss
		// texture file name.
		int stageMstId = int.Parse( mPanelButtonScript.mPanelButtonState.mValue[2] );
		QuestStageEventData eventData = GameContext.instance.getQuestStageEventData( stageMstId );
			
		if( eventData != null )
		{
			mSpriteNewsBar.gameObject.SetActive( true );
			mLabelNews.text = eventData.PanelMessage;
			
			// The bar grows by the label's printed width. For example, a 100-wide bar with 250
			// printed pixels becomes 350.
			int width = mSpriteNewsBar.width;
			width += (int)mLabelNews.printedSize.x;
			mSpriteNewsBar.width = width;
		}
		else
		{
			mSpriteNewsBar.gameObject.SetActive( false );
		}
	}

	public void OnClickSelectStageSet()
	{
		PanelButtonScript button = gameObject.GetComponent<PanelButtonScript>();
		if( button != null )
		{
			// The child transform's name becomes the stage ID, or an empty string when there is no
			// child.
			string param = string.Empty;
			if( button.mChildTrans != null )
			{
				param = button.mChildTrans.name;
			}
			GameContext.instance.setStageID( param );
			button.OnClickSelect00();
		}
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
	
	public void MODE_LOAD_CHECK_Init()
	{
	}

	public void MODE_LOAD_CHECK_Proc()
	{
		Camera targetCamera = GameContext.instance.getMainScreenScript().mMainCamera;
		dispPos = targetCamera.WorldToScreenPoint( transform.position );
		
		// If loading has already ended, the state goes straight to WAIT; otherwise loading starts.
		if( mIsLoadEnd )
		{
			m_mode.Set( MODE.MODE_WAIT );
		}
		else
		{
			m_mode.Set( MODE.MODE_LOAD );
		}
	}
	
	public void MODE_LOAD_CHECK_Term()
	{
	}
	
	public void MODE_LOAD_Init()
	{
		StartCoroutine("TextureLoadCoroutine");
	}

	public void MODE_LOAD_Proc()
	{
		if( mIsLoadEnd )
		{
			// Cleared so the background load can reuse the flag to report its own finish.
			mIsLoadEnd = false;
			m_mode.Set( MODE.MODE_BGLOAD );
		}
	}
	
	public void MODE_BGLOAD_Init()
	{
		StartCoroutine("BGTextureLoadCoroutine");
	}
	
	public void MODE_BGLOAD_Proc()
	{
		if( mIsLoadEnd ) m_mode.Set( MODE.MODE_WAIT );
	}
	
	public bool isLoadEnd
	{
		get { return mIsLoadEnd; }
	}

	IEnumerator TextureLoadCoroutine() {
		// An empty name falls back to a fixed default. The loader is then polled once per frame,
		// running the asset error check while it waits.
		string fileName = mPanelButtonScript.mPanelButtonState.mValue[3];
		if( fileName == string.Empty )
		{
			fileName = "_000000";
		}

		mAbls 				= _Card.CardData.GetQuestBossCardAssetLoader( fileName );
		AssetBundleManager.LoadStart<Texture2D>( mAbls );
		bool loading = true;
		while ( loading )
		{
			if( AssetBundleManager.IsLoaded( mAbls ) )
			{
				mTextureBoss.mainTexture = AssetBundleManager.GetObject<Texture2D>( mAbls ) as Texture2D;
				// Released and nulled right after the texture is taken, so OnDestroy does not
				// release it a second time.
				AssetBundleManager.Release( mAbls );
				mAbls = null;
				loading = false;
			}
			else
			{
				GameContext.instance.AssetErrCheck<Texture2D>( mAbls );
				yield return 0;
			}
		}
		mIsLoadEnd = true;
		yield return 1;
	}
	
	IEnumerator BGTextureLoadCoroutine() {
		// This local shadows the mAbls field, so this loader is handled entirely inside the
		// coroutine.
		AssetBundleManager.AssetBundleLoading mAbls = new AssetBundleManager.AssetBundleLoading ();
		
		string fileName = mPanelButtonScript.mPanelButtonState.mValue[1];
		if( fileName == string.Empty )
		{
			fileName = "_000000";
		}

		mAbls 				= QuestStageData.GetPanelBackGroundLoader( fileName );
		AssetBundleManager.LoadStart<Texture2D>( mAbls );
		bool loading = true;
		while ( loading )
		{
			if( AssetBundleManager.IsLoaded( mAbls ) )
			{
				mTextureStage.mainTexture = AssetBundleManager.GetObject<Texture2D>( mAbls ) as Texture2D;
				AssetBundleManager.Release( mAbls );
				mAbls = null;
				loading = false;
			}
			else
			{
				GameContext.instance.AssetErrCheck<Texture2D>( mAbls );
				yield return 0;
			}
		}
		mIsLoadEnd = true;
		yield return 1;
	}
	
	private bool breakoutCheck()
	{
		// Starts true, so a stage with no quest area children, or none with data, also counts as
		// all cleared. The first uncleared area returns false.
		bool flag = true;
		foreach( Transform t in mPanelButtonScript.mChildTrans )
		{
			PanelMakerScript script = t.GetComponent<PanelMakerScript>();
			if( script != null )
			{
				if( script.getPanelMakeList().mStat == PanelState._Stat._QuestAreaSelect )
				{
					int id = script.getPanelMakeList().questMstID;
					QuestAreaData data = GameContext.instance.GetQuestAreaData( GameContext.instance.mQuestCategory , id );
					if( data != null )
					{
						if( data.mIsClear == false )
						{
							flag = false;
							break;
						}
					}
				}
			}
		}
		return flag;
	}
}
