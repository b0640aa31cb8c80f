/*
 * Plays a two-scene gacha commercial from JSON character data. SetJsonData decodes the characters,
 * and a coroutine starts one asset bundle load per distinct image before setting LOADING. LOADING
 * waits for every load plus the StartAnimation flag, or gives up after 200 frames. SCENE01 then
 * runs on a 6.45 second timer. SCENE02 shows one character at a time and re-arms its animations on
 * each OnClickNext. The per-frame handlers and the click handler share mCharaDataIndex and
 * mStartTime, and a tap after the last character calls OnEnd on the InterruptedSceneControl on the
 * same object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GachaCmController : MonoBehaviour
{
    // シーン２で次へが有効になるまでの秒数
	private const float SCENE02_ENABLE_NEXT_SECOND = 2.1f;

	// シーンオブジェクト
    public GameObject mScene01;
	public GameObject mScene02;

	// テクスチャ
	public Texture mTexRaritySR;
	public Texture mTexRarityUR;
	public Texture mTexRarityLG;

	// UISprite
	public UISprite mSprFrameBlue;
	public UISprite mSprFrameGreen;
	public UISprite mSprFrameRed;


	/// <summary>
	/// Start time of the current timed scene. SCENE01_Init sets it, and RestartScene02 resets it
	/// for each SCENE02 character.
	/// </summary>
	private DateTime mStartTime;
	/// <summary>
	/// Fetched from the same GameObject in Awake. OnClickNext calls its OnEnd once every character
	/// has been shown.
	/// </summary>
	private InterruptedSceneControl mItrSceneCtrl;
	private bool mIsHighResolution = false;

    /// <summary>
    /// Counts LOADING_Proc frames. Past 200, the load wait gives up and SCENE01 starts anyway.
    /// </summary>
    private int mLoadWaitCount = 0;

	// モード
	private Util.Mode<GachaCmController, Mode> mMode;
    /// <summary>
    /// The handlers named after these values (LOADING_Proc, SCENE01_Init, SCENE02_Proc and so on)
    /// are not called directly anywhere in this class. Update drives mMode each frame.
    /// </summary>
    private enum Mode
    {
        INITIALIZING,
        LOADING,

		SCENE01,
		SCENE02,
		ERROR,
    }

	// データ
	[Serializable]
	public class GachaCmCharacterData
	{
		[JsonField("charaName", typeof(string))]
		public string charaName;

		[JsonField("charaImage", typeof(string))]
		public string charaImage;

		[JsonField("message", typeof(string))]
		public string message;

		[JsonField("rarity", typeof(int))]
		public int rarity;

		[JsonField("attribute", typeof(int))]
		public int attribute;

		public static void SetData(Hashtable jsonHash, ref GachaCmCharacterData data)
		{
			JsonConverter.FromJson<GachaCmCharacterData>(jsonHash, ref data);
		}
	}

	/// <summary>
	/// One entry per element of the JSON "data" array, in order. mCharaDataIndex selects the entry
	/// SCENE02 shows.
	/// </summary>
	private GachaCmCharacterData[] mCharacterData;
	private int mCharaDataIndex = 0;

	// Assetbundle
	private Dictionary<string, AssetBundleManager.AssetBundleLoading> mAssetLoadList = 
		new Dictionary<string, AssetBundleManager.AssetBundleLoading>();

	/// <summary>
	/// Set by StartAnimation. LOADING moves to SCENE01 on its own only when this is true and every
	/// bundle is loaded.
	/// </summary>
	private bool mEnableStartFromPlayMaker = false;
	/// <summary>
	/// Becomes true once the current character has been up for 2.1 s. OnClickNext ignores SCENE02
	/// taps until then.
	/// </summary>
	private bool mEnableNextScene02 = false;
	/// <summary>
	/// Becomes true once the current character's intro has passed 2.95 s and its animated parts
	/// have been stopped. It keeps that shutdown to once per character.
	/// </summary>
	private bool mScene02Waiting = false;

	// 初期化
    void Awake()
    {
        // Both scenes stay hidden until SCENE01_Init and SCENE01_Term switch them on.
        mScene01.SetActive(false);
		mScene02.SetActive(false);

		// 親子の付け替えでストレートにスライドインさせる。
		mScene02.transform.Find("additional/charaName").parent     
			= mScene02.transform.Find("original/gacha_cm_scene02_charactor_ogj/dummy_common_nameframe_blue_model");
		
		mScene02.transform.Find("additional/textMessage").parent   
			= mScene02.transform.Find("original/gacha_cm_scene02_charactor_ogj/gacha_cm_info_frame_model");

		mScene02.transform.Find("additional/charaImage").parent 
			= mScene02.transform.Find("original/gacha_cm_scene02_charactor_ogj/dummy_gang_l1_nomal_model");

		mItrSceneCtrl = this.GetComponent<InterruptedSceneControl>();
		// The resolution is sampled once here. SetScreenSize uses the cached result when SCENE01
		// starts.
		mIsHighResolution = IsHighResolution();

        mMode = new Util.Mode<GachaCmController, Mode>(this);
        mMode.Set(Mode.INITIALIZING);
    }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        if (mMode != null)
        {
            mMode.Proc();
        }
	}

    public void OnDestroy()
    {
        // Stops StartLoadingAssetBundle if it is still running, then releases every loader it
        // registered, one per distinct image key.
        StopAllCoroutines();

		foreach ( string key in mAssetLoadList.Keys ) {
			AssetBundleManager.Release(mAssetLoadList[key]);
		}
		mAssetLoadList.Clear();
    }

	// モード時間処理
	private void LOADING_Proc() {

		Debug.Log("LOADING_Proc");
		// The loop stops at the first bundle that is still loading and checks only that one for an
		// error. The remaining bundles are looked at on later frames.
		bool isAllLoaded = true;
		foreach( KeyValuePair<string,AssetBundleManager.AssetBundleLoading> pair in mAssetLoadList){
			if ( ! AssetBundleManager.IsLoaded(mAssetLoadList[pair.Key]) ) {
				GameContext.instance.AssetErrCheck<Texture2D>(mAssetLoadList[pair.Key]);
				isAllLoaded = false;
				break;
			}
		}

		// Both conditions are needed: all bundles done and StartAnimation called. Either one alone
		// keeps the controller in LOADING.
		if ( isAllLoaded && mEnableStartFromPlayMaker ) {
			mMode.Set(Mode.SCENE01);
		}

        // ロードが終わらなかったら、どうせ動かんからスルー
        mLoadWaitCount++;
        // At 60 fps, 200 frames is about 3.3 s. After that, SCENE01 starts whether or not the
        // loads or StartAnimation have finished.
        if (mLoadWaitCount > 200)
        {
            Debug.Log("AssetBudleのロード失敗。処理続行。");
            mMode.Set(Mode.SCENE01);
        }
    }

	// 画面サイズの調整
	bool IsHighResolution() {

		// Builds a throwaway GameObject only to ask DefaultScreenFitScript for the aspect class,
		// then destroys it.
		DefaultScreenFitScript script = new GameObject().AddComponent<DefaultScreenFitScript>();
		bool isHighResolution = script.getAspect() == DefaultScreenFitScript.ResoType.HIGH_RESO;
		UnityEngine.Object.Destroy(script.gameObject);
		return isHighResolution;

	}

	void SetScreenSize() {
		// High resolution gets manualHeight 960 and anything else gets 810. orthographicSize is
		// 568 either way, applied to all three cameras.
		int   manualHeight = 960;
		float orthographicSize = 568f;	
		
		if ( ! mIsHighResolution ) {
			
			manualHeight = 810;
		} 
		
		transform.Find("UI Root (2D)")          .GetComponent<UIRoot>()  .manualHeight    = manualHeight;
		transform.Find("UI Root (2D)/Camera")   .GetComponent<Camera>()  .orthographicSize = orthographicSize;
		transform.Find("UI Root (2D)/FloatCamera").GetComponent<Camera>().orthographicSize = orthographicSize;
		transform.Find("UI Root (2D)/GUICamera").GetComponent<Camera>().orthographicSize = orthographicSize;
	}

	///////////////////////////////
	//  SCENE01  シーン１
	///////////////////////////////

	// SCENE01  初期化  
	void SCENE01_Init() {
		SetScreenSize();
		// Starts the 6.45 s timer that IsEndScene01 checks.
		mStartTime = DateTime.Now;
		mScene01.SetActive(true);		
	}

	// SCENE01  時間処理
	void SCENE01_Proc() {
			
		// 次モードへ
		if ( IsEndScene01() ) {

			mMode.Set(Mode.SCENE02);
		}
	}

	// SCENE01  終了化
	void SCENE01_Term() {
		// Swaps which scene object is visible as SCENE01 ends.
		mScene02.gameObject.SetActive(true);
		mScene01.gameObject.SetActive(false);
	}

	///////////////////////////////
	//  SCENE02  シーン２
	///////////////////////////////

	// SCENE02  初期化  
	void SCENE02_Init() {
		RestartScene02();
	}

	// SCENE02  時間処理
	void SCENE02_Proc() {

		// Runs once per character, because the flag blocks repeats until RestartScene02 clears it.
		if ( ! mEnableNextScene02 && IsEnableNextScene02() ) {
			
			mEnableNextScene02 = true;

			// Every character except the last shows the next icon, and the last shows the
			// to-my-page icon. With 3 characters, indexes 0 and 1 get next and index 2 gets
			// my-page.
			if (mCharaDataIndex < mCharacterData.Length - 1) {

				mScene02.transform.Find("original/gacha_cm_scene02_transition_icon/gacha_cm_next_icon_model")          .gameObject.SetActive(true);
			}
			else {

				mScene02.transform.Find("original/gacha_cm_scene02_transition_icon/gacha_cm_to_mypage_icon_model")     .gameObject.SetActive(true);
			}
			
		}

		// After 2.95 s this hides the logo and the white flash and disables the Animation
		// components so the pose holds. OnClickNext re-enables them for the next character.
		if ( ! mScene02Waiting && IsEndScene02() ) {
			mScene02Waiting = true;

			mScene02.transform.Find("original/gacha_cm_scene02_toujou_logo")                                           .gameObject.SetActive(false);
			mScene02.transform.Find("original/gacha_cm_scene02_background/gacha_cm_scene_02_white_in_out_model_prefab").gameObject.SetActive(false);

			mScene02.transform.Find("original/gacha_cm_scene02_rank_logp/gacha_cm_paint_pad_model")                    .GetComponent<Animation>().enabled = false;
			mScene02.transform.Find("original/gacha_cm_scene02_rank_logp/gacha_cm_rank_logo_model")                    .GetComponent<Animation>().enabled = false;
			mScene02.transform.Find("original/gacha_cm_scene02_charactor_ogj/gacha_cm_info_frame_model")               .GetComponent<Animation>().enabled = false;
			mScene02.transform.Find("original/gacha_cm_scene02_charactor_ogj/dummy_common_nameframe_blue_model")       .GetComponent<Animation>().enabled = false;
			mScene02.transform.Find("original/gacha_cm_scene02_charactor_ogj/dummy_gang_l1_nomal_model")               .GetComponent<Animation>().enabled = false;
		}
	}

	public void StartAnimation()
	{
		Debug.Log("called StartAnimation !!!!!!!");		
		// This only sets a flag that LOADING_Proc reads on its next frame, so calling it before or
		// after loading finishes both work.
		mEnableStartFromPlayMaker = true;
	}

    public void SetJsonData(string jsonStr)
    {
        Debug.Log("SetJsonData");
        Debug.Log(jsonStr);

        // Expects an object whose "data" key holds an array of character objects, the shape
        // GachaCmParamMaker builds.
        var data = Dorbetor.NewJSON.JsonDecode(jsonStr) as Hashtable;
        if (data == null)
        {
            Debug.LogError("Failed Parse arg_json");
            return;
        }

        var resultList = data["data"] as ArrayList;
        int count = resultList.Count;
        // Replaces any earlier character list. Each element is decoded into a fresh object through
        // its JsonField keys.
        mCharacterData = new GachaCmCharacterData[count];
        for (int i = 0; i < count; ++i)
        {
            mCharacterData[i] = new GachaCmCharacterData();
            GachaCmCharacterData.SetData(resultList[i] as Hashtable, ref mCharacterData[i]);
        }

        // Loading only begins here, so LOADING is never entered before character data exists.
        StartCoroutine(StartLoadingAssetBundle());
    }

    IEnumerator StartLoadingAssetBundle()
    {
        // When the manager is not ready, this yields a single end-of-frame and then continues
        // either way.
        if (!AssetBundleManager.Ready())
        {
            Debug.Log("waiting AssetBundleManager ready");
            yield return new WaitForEndOfFrame();
        }

        for (int i = 0; i < mCharacterData.Length; i++)
        {
            string cardImage = mCharacterData[i].charaImage;
            // Characters that share an image reuse one loader, so the dictionary has one entry per
            // distinct image.
            if (!mAssetLoadList.ContainsKey(cardImage))
            {
                mAssetLoadList.Add(cardImage, _Card.CardData.GetLargeCardAssetLoader(cardImage));
                AssetBundleManager.LoadStart<GameObject>(mAssetLoadList[cardImage]);
            }
        }

        Debug.Log("mAssetBundleLoadStarted");
        // Set after every load has been started, so LOADING_Proc sees the full list.
        mMode.Set(Mode.LOADING);
    }

    private bool IsEndScene01()
    {
		DateTime nowTime = DateTime.Now;
        if ((nowTime - mStartTime).TotalSeconds > 6.45f){
            return true;
        }
        return false;
    }

	private bool IsEndScene02()
	{
		DateTime nowTime = DateTime.Now;
		// Measured from RestartScene02, so each character gets its own 2.95 s.
		if ((nowTime - mStartTime).TotalSeconds > 2.95f){
			return true;
		}
		return false;
	}

	private bool IsEnableNextScene02()
	{
		DateTime nowTime = DateTime.Now;
		if ((nowTime - mStartTime).TotalSeconds >= SCENE02_ENABLE_NEXT_SECOND){
			return true;
		}
		return false;
	}

	// シーン２のもう一回初期化（ボタンタップ時の戻る処理に使用）
	private void RestartScene02() {

		// Both icons stay hidden until SCENE02_Proc shows one of them after 2.1 s.
		mScene02.transform.Find("original/gacha_cm_scene02_transition_icon/gacha_cm_next_icon_model")          .gameObject.SetActive(false);
		mScene02.transform.Find("original/gacha_cm_scene02_transition_icon/gacha_cm_to_mypage_icon_model")     .gameObject.SetActive(false);

		SetScene02CharacterData();

		mEnableNextScene02      = false;
		mScene02Waiting         = false;
		mStartTime              = DateTime.Now;
	}

	// 次へだっしゅ
	public void OnClickNext() {
		
		Debug.Log("OnClickNext");

		// A tap in SCENE01 skips straight to SCENE02 without waiting for the 6.45 s timer.
		if (mMode.Get() == (int)Mode.SCENE01) {

			mMode.Set(Mode.SCENE02);

		}
		else if (mMode.Get() == (int)Mode.SCENE02) {

			// 次への遷移が可能じゃないと進まない
			if (! mEnableNextScene02) {
				return;
			}

			// When the index reaches the array length, every character has been shown. With 2
			// characters, the second accepted tap makes it 2 and ends the scene.
			++mCharaDataIndex;
			if (mCharacterData.Length <= mCharaDataIndex) {
				
				Debug.Log("Finish!!!!!!!!!!!");
				mItrSceneCtrl.OnEnd();
				
			}
			else {

				// 一回消して、あらためて有効化することで、Animationクリップを最初から再生させる。
				mScene02.transform.Find("original/gacha_cm_scene02_toujou_logo").gameObject.SetActive(false);
				mScene02.transform.Find("original/gacha_cm_scene02_toujou_logo").gameObject.SetActive(true);

				// 一回消して、あらためて有効化することで、Animationクリップを最初から再生させる。
				mScene02.transform.Find("original/gacha_cm_scene02_background/gacha_cm_scene_02_white_in_out_model_prefab").gameObject.SetActive(false);
				mScene02.transform.Find("original/gacha_cm_scene02_background/gacha_cm_scene_02_white_in_out_model_prefab").gameObject.SetActive(true);
	
				// 透明状態になるAnimation Foldout設定を明示的に解除する。
				mScene02.transform.Find("original/gacha_cm_scene02_rank_logp/gacha_cm_paint_pad_model")                    .GetComponent<Animation>().enabled = true;
				mScene02.transform.Find("original/gacha_cm_scene02_rank_logp/gacha_cm_rank_logo_model")                    .GetComponent<Animation>().enabled = true;
				mScene02.transform.Find("original/gacha_cm_scene02_charactor_ogj/gacha_cm_info_frame_model")               .GetComponent<Animation>().enabled = true;
				mScene02.transform.Find("original/gacha_cm_scene02_charactor_ogj/dummy_common_nameframe_blue_model")       .GetComponent<Animation>().enabled = true;
				mScene02.transform.Find("original/gacha_cm_scene02_charactor_ogj/dummy_gang_l1_nomal_model")               .GetComponent<Animation>().enabled = true;

				// 一回消して、あらためて有効化することで、Animationクリップを最初から再生させる。
				mScene02.transform.Find("original/gacha_cm_scene02_rank_logp")                                             .gameObject.SetActive(false);
				mScene02.transform.Find("original/gacha_cm_scene02_rank_logp")                                             .gameObject.SetActive(true);
				mScene02.transform.Find("original/gacha_cm_scene02_charactor_ogj")                                         .gameObject.SetActive(false);
				mScene02.transform.Find("original/gacha_cm_scene02_charactor_ogj")                                         .gameObject.SetActive(true);

				// Called last, so the new character's data and a fresh timer apply after all the
				// animations restart.
				RestartScene02();
			}
		}
	}

	private void SetScene02CharacterData() {

		mScene02.transform.Find("original/gacha_cm_scene02_charactor_ogj/dummy_common_nameframe_blue_model/charaName/charaNameText")
			.GetComponent<UILabel>().text = mCharacterData[mCharaDataIndex].charaName;

		// LEFT shows the red frame, RIGHT the blue one and MIDDLE the green one. Any other value
		// only logs and leaves the frames as they were.
		switch(mCharacterData[mCharaDataIndex].attribute) {

		    // シアン：パッション＝熱情
		    case (int)MstCardData.CardType.LEFT:
				mSprFrameBlue .gameObject.SetActive(false);
				mSprFrameGreen.gameObject.SetActive(false);
				mSprFrameRed  .gameObject.SetActive( true);
		        break;

		    // ロイヤル：聡明
		    case (int)MstCardData.CardType.RIGHT:
				mSprFrameBlue .gameObject.SetActive( true);
				mSprFrameGreen.gameObject.SetActive(false);
				mSprFrameRed  .gameObject.SetActive(false);
		        break;

		    // スイート：優美
		    case (int)MstCardData.CardType.MIDDLE:
				mSprFrameBlue .gameObject.SetActive(false);
				mSprFrameGreen.gameObject.SetActive( true);
				mSprFrameRed  .gameObject.SetActive(false);
		        break;

		    // 例外
		    default:
		        Debug.Log("attributeの値が不正です");
		        break;
		}

		// Stays null for any rarity outside the six listed, so the rank logo material then gets no
		// texture.
		Texture texRare = null;
		switch(mCharacterData[mCharaDataIndex].rarity) {

		    // SR
		    case (int)Def.RARITY_NUMBER.SR:
		    case (int)Def.RARITY_NUMBER.SRPLUS:
				texRare = mTexRaritySR;
		        break;

		    // UR
		    case (int)Def.RARITY_NUMBER.UR:
		    case (int)Def.RARITY_NUMBER.URPLUS:
				texRare = mTexRarityUR;
		        break;

		    // LG
		    case (int)Def.RARITY_NUMBER.LG:
		    case (int)Def.RARITY_NUMBER.LGPLUS:
				texRare = mTexRarityLG;
		        break;
		    // 例外
		    default:
		        Debug.Log("rarityの値が不正です");
		        break;
		}
		mScene02.transform.Find("original/gacha_cm_scene02_rank_logp/gacha_cm_rank_logo_model").renderer.material.mainTexture = texRare;

		// Looked up by the character's image key, which StartLoadingAssetBundle registered for
		// every character.
		Texture2D texture = AssetBundleManager.GetObject<Texture2D>(mAssetLoadList[mCharacterData[mCharaDataIndex].charaImage]);
		
		UITexture uiTex = mScene02.transform.Find("original/gacha_cm_scene02_charactor_ogj/dummy_gang_l1_nomal_model/charaImage")
				.GetComponent<UITexture>();
		
		uiTex.mainTexture = texture;
		// When no texture comes back, the UITexture keeps its previous size.
		if ( texture != null ) {

			// Scales by 1.2, and the width uses half the texture width after integer division. A
			// 512 x 1024 texture gives width 307 (256 x 1.2 = 307.2) and height 1228.
			uiTex.height = (int) ( texture.height * 1.2f );
			uiTex.width  = (int) ( texture.width  / 2 * 1.2f );
		}


		mScene02.transform.Find("original/gacha_cm_scene02_charactor_ogj/gacha_cm_info_frame_model/textMessage")
			.GetComponent<UILabel>().text = mCharacterData[mCharaDataIndex].message;

	}
}
