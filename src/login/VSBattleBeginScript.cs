/*
 * Builds the pre-battle versus screen. It sets the title and stage name and fills in names and
 * attribute belts, then loads player, opponent and large opponent textures in turn before the
 * thunder flickers. VsCharaDisp holds the widgets for one side. MODE runs INIT, PLAYER, ENEMY,
 * ENEMY_L, WAIT. Each loading state starts a coroutine and polls mIsTextureLoadEnd.
 * mTextureFileName and mTextureData are shared, so only one load can run at a time.
 */
using _Card;
using UnityEngine;
using System.Collections;
using Util;

[System.Serializable]
public class VsCharaDisp
{
	public UITexture	mTexture;
	public UITexture	mLargeTexture;
	public UILabel		mName;
	public string		mTexName;
	public UISprite		mBeltSprite;

	public void setName(string name, string texName)
	{
		mName.text = name;
		mTexName = texName;
	}

	public void setTexture( Texture tex )
	{
		mTexture.mainTexture = tex;
	}

	public void setTextureL( Texture tex )
	{
		// Unity's bool conversion skips this when no large widget is assigned.
		if(mLargeTexture)
		{
			mLargeTexture.mainTexture = tex;
			// For example, a 3072-pixel-wide texture is shown 1536 wide.
			mLargeTexture.width  = tex.width>>1;//画像は３Ｋだけど、表示サイズは半分
			mLargeTexture.height = 512;         //画像は１Ｋだけど、表示サイズは半分
		}
	}

	public void setAttr( _Card.CardParam.ATTR attr)
	{
		// Any attribute other than these three leaves the belt sprite unchanged.
		switch (attr)
		{
		case _Card.CardParam.ATTR.ATTR_TIGER:
			mBeltSprite.spriteName = "battle_playername_belt_01";
			break;
		case _Card.CardParam.ATTR.ATTR_FALCON:
			mBeltSprite.spriteName = "battle_playername_belt_02";
			break;
		case _Card.CardParam.ATTR.ATTR_SCORPION:
			mBeltSprite.spriteName = "battle_playername_belt_03";
			break;

		default:
			break;
		}

	}

	void OnDestroy()
	{
		mTexture = null;
		mLargeTexture = null;
	}
}

public class VSBattleBeginScript : MonoBehaviour
{	
	enum MODE
	{
		MODE_INIT = 0,

		MODE_PLAYER,
		MODE_ENEMY,
		MODE_ENEMY_L,

		MODE_WAIT,
	}

	public	VsCharaDisp		mPlayer;
	public	VsCharaDisp		mEnemy;

	private	string 			mTextureFileName = null;                 // テクスチャのファイル名
	private	bool 			mIsTextureLoadEnd = false;

	/// <summary>
	/// Released in OnDestroy if a load is still holding it. The coroutines set it to null once they
	/// are done with it.
	/// </summary>
	private	AssetBundleManager.AssetBundleLoading mAbls = new AssetBundleManager.AssetBundleLoading();

	public	Texture			mTextureData = null;					// ロード結果のテクスチャ

	public UISprite			mTitleSpr;
	public UILabel			mLabelStageName;
	BattleUserData			user_data;


	public Transform		mThunderTrans;
	public GameObject[]		mBattleType;
	public GameObject		mBigCharacter;

	Util.Mode<VSBattleBeginScript, MODE> m_mode;

	// Use this for initialization
	void Start ()
	{
		m_mode = new Util.Mode<VSBattleBeginScript,MODE>(this);
		m_mode.Set(MODE.MODE_INIT);

		mThunderTrans.gameObject.SetActive( false );

		titleSelect();
		mBigCharacter.SetActive( false );
	}

	void OnDestroy()
	{
		// Coroutines are stopped first so none of them touches mAbls after it is released.
		StopAllCoroutines();
		
		if( mAbls != null )
		{
			AssetBundleManager.Release( mAbls );
			mAbls = null;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		m_mode.Proc();
	}

	private void titleSelect()
	{
		string[] fileNames = new string[]	{
												"battle_match_title_01",	//	通常バトル
												"battle_match_title_02",	//	ギルドヘルプ
												"battle_match_title_03",	//	復讐戦
											} ;

		int	n	= 0;

		bool isReVS = GameContext.instance.mBattleOpponentData.PlayerData.EnableRevenge;
		if (isReVS)
		{
			n = 2;
		}
		// The help check runs after the revenge check, so with both flags set the title index is
		// 1.
		bool isHelp = GameContext.instance.mBattleOpponentData.PlayerData.EnableGuildHelp;
		if (isHelp)
		{
			n = 1;
		}

		mTitleSpr.spriteName = fileNames[n];

		// Here revenge is tested first, so with both flags set the third battle type object is
		// activated.
		if (isReVS)
		{
			mBattleType[2].SetActive(true);
		}
		else
		if (isHelp)
		{
			mBattleType[1].SetActive(true);
		}
		else
		{
			mBattleType[0].SetActive(true);
		}
		
		mLabelStageName.text = GameContext.instance.mBattleStageData.StageName;
	}

	public void MODE_INIT_Init()
	{
		//とりあえず名前とテクスチャファイル名はセット
		string  name_p = GameContext.instance.mPlayerData.Name;
		// Both sides use the first card of their deck. The image names are only stored here and
		// are loaded in later states.
		string  texName_p = GameContext.instance.mMemberData.mMainMember[0].mCardData.mImage;
		mPlayer.setName(name_p, texName_p);		
		CardParam.ATTR atr_p = GameContext.instance.mMemberData.mMainMember[0].mCardData.mAttr;
		mPlayer.setAttr(atr_p);

		string  name_e = GameContext.instance.mBattleOpponentData.PlayerData.Name;
		string  texName_e = GameContext.instance.mBattleOpponentData.MainDeckData[0].mImage;
		mEnemy.setName(name_e, texName_e);
		CardParam.ATTR atr_e = GameContext.instance.mBattleOpponentData.MainDeckData[0].mAttr; 
		mEnemy.setAttr(atr_e);

	}
	public void MODE_INIT_Proc()
	{
		m_mode.Set(MODE.MODE_PLAYER);
	}
	public void MODE_INIT_Term()
	{

	}	

	public void MODE_PLAYER_Init()
	{
		//リソース読み込みスタート
		mIsTextureLoadEnd = false;
		mTextureFileName = mPlayer.mTexName;
		loadTextureImage( );
	}
	public void MODE_PLAYER_Proc()
	{
		//リソース読み込み終了
		if(mIsTextureLoadEnd)
		{
			// The texture is handed over before the state changes, because the next state's load
			// replaces mTextureData.
			mPlayer.setTexture( mTextureData );
			m_mode.Set(MODE.MODE_ENEMY);
		}
	}
	
	public void MODE_ENEMY_Init()
	{
		//リソース読み込みスタート
		mIsTextureLoadEnd = false;
		mTextureFileName = mEnemy.mTexName;
		loadTextureImage( );
	}
	public void MODE_ENEMY_Proc()
	{
		//リソース読み込み終了
		if(mIsTextureLoadEnd)
		{
			mEnemy.setTexture( mTextureData );
			m_mode.Set(MODE.MODE_ENEMY_L);
		}
	}
	
	public void MODE_ENEMY_L_Init()
	{
		//リソース読み込みスタート
		mIsTextureLoadEnd = false;
		// mTextureFileName still holds the opponent's image name from MODE_ENEMY_Init, so the
		// large image is of that same card.
		loadTextureImageL( );
	}
	public void MODE_ENEMY_L_Proc()
	{
		//リソース読み込み終了
		if(mIsTextureLoadEnd)
		{
			mBigCharacter.SetActive( true );
			mEnemy.setTextureL( mTextureData );
			m_mode.Set(MODE.MODE_WAIT);
		}
	}

	//  いかずち制御
	private int	id = 0;
	public void MODE_WAIT_Init()
	{
		mThunderTrans.gameObject.SetActive( true );
	}
	public void MODE_WAIT_Proc()
	{
		//  いかずち制御
		float rnd1 = 1.0f + Random.value * 0.5f;
		float rnd2 = 0.5f + Random.value * 0.5f;
		switch( id )
		{
		case 0: mThunderTrans.localScale = new Vector3( 1 * rnd1, 1 * rnd2, 1 ); break;
		case 1: mThunderTrans.localScale = new Vector3(-1 * rnd1, 1 * rnd2, 1 ); break;
		case 2: mThunderTrans.localScale = new Vector3(-1 * rnd1, 1 * rnd2,-1 ); break;
		case 3: mThunderTrans.localScale = new Vector3( 1 * rnd1, 1 * rnd2,-1 ); break;
		}
		
		id ++;
		// Masking with 3 wraps id from 3 back to 0.
		id &= 3;
	}
	public void MODE_WAIT_Term()
	{

	}	
	
	// 画像のロードを開始
	private void loadTextureImage( )
	{
		mIsTextureLoadEnd = false;
		StartCoroutine(	"TextureLoadCoroutine"		);	
	}

	// テクスチャをAsset Bundleから読み込むコルーチン
	private IEnumerator TextureLoadCoroutine()
	{
		// An empty name is replaced by a fixed default file name.
		if( mTextureFileName == string.Empty )
		{
			mTextureFileName		=	"_000000";		//	デフォで入れておく
		}
		mAbls = CardData.GetSmallCardAssetLoader(mTextureFileName);
		AssetBundleManager.LoadStart<Texture2D>(mAbls );
		
		bool	loading = true;
		while( loading )
		{
			// Polled once per frame. While loading, AssetErrCheck runs before each yield. Once the
			// load is done, the texture is taken and the handle is released and cleared.
			if( AssetBundleManager.IsLoaded(mAbls) )
			{
				mTextureData = AssetBundleManager.GetObject<Texture2D>(mAbls);
				AssetBundleManager.Release(mAbls);
				mAbls = null;
				loading = false;
			}
			else
			{
				GameContext.instance.AssetErrCheck<Texture2D>(mAbls);
				yield return 0;
			}
		}

		// 読み込み終了
		mIsTextureLoadEnd = true;

		yield return 1;
	}
	
	// 画像のロードを開始
	private void loadTextureImageL( )
	{
		mIsTextureLoadEnd = false;
		StartCoroutine(	"TextureLoadCoroutineL"		);	
	}
	// テクスチャをAsset Bundleから読み込むコルーチン
	private IEnumerator TextureLoadCoroutineL()
	{
		if( mTextureFileName == string.Empty )
		{
			mTextureFileName		=	"_000000";		//	デフォで入れておく
		}
		// Same flow as TextureLoadCoroutine, but using the large card asset loader.
		mAbls = _Card.CardData.GetLargeCardAssetLoader(mTextureFileName);
		AssetBundleManager.LoadStart<Texture2D>(mAbls );
		
		bool	loading = true;
		while( loading )
		{
			if( AssetBundleManager.IsLoaded(mAbls) )
			{
				mTextureData = AssetBundleManager.GetObject<Texture2D>(mAbls);
				AssetBundleManager.Release(mAbls);
				mAbls = null;
				loading = false;
			}
			else
			{
				GameContext.instance.AssetErrCheck<Texture2D>(mAbls);
				yield return 0;
			}
		}

		// 読み込み終了
		mIsTextureLoadEnd = true;

		yield return 1;
	}	
}
