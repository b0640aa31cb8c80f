/*
 * Runs the tutorial opening and the first-character choice as one state machine: a world-map story
 * told in text pages with card art, a server request for the selectable characters, portrait
 * loading, a series of guide messages, then free browsing until the player confirms a character
 * and the choice is sent to the server. Update counts down the shared timers and calls
 * m_mode.Proc, and each step has handlers named after its MODE value. Button handlers only set
 * mIsClick or change mIndex, and the step handlers poll that flag to advance. Texture loads and
 * requests report back through mIsTextureLoadEnd and isSendEnd, which the step handlers poll each
 * frame.
 */
using UnityEngine;
using System.Collections;

public class TutorialCharSelScript : MonoBehaviour
{
	/// <summary>
	/// Carries the name from textureFileLoad to TextureLoadCoroutine, which is started by name and
	/// takes no argument.
	/// </summary>
	private string mFileName = string.Empty;
	/// <summary>
	/// Bundle loader of the most recent texture load; it is replaced on each load and released
	/// again in OnDestroy.
	/// </summary>
	private AssetBundleManager.AssetBundleLoading mAbls =
		new AssetBundleManager.AssetBundleLoading ();

	/// <summary>
	/// Index of the character now on screen; it wraps at both ends and is sent to the server as
	/// chara_index.
	/// </summary>
	public int mIndex;
	public int mMax;
	public selectCharacter [] mCharacter;
	public UILabel mLabel;
	/// <summary>
	/// Label's original text, kept as a format string with {0} as the 1-based position and {1} as
	/// the count.
	/// </summary>
	private string mLabelText;
	/// <summary>
	/// Set once the chosen character has been stored by the server; read from outside through
	/// isEnd.
	/// </summary>
	private bool mIsEnd;
	
	public Texture mTextureData;
	/// <summary>
	/// Cleared before each load starts and set when mTextureData holds the result, so the LOAD and
	/// LOADING steps never take an earlier texture.
	/// </summary>
	private bool mIsTextureLoadEnd;
	public _Card.CardData [] mCardData;
	private int mLoadIndex;
	
	public GameObject mWindowPrefab;	
	public GameObject mHolderObj;
	private GameObject mWindowObj;
	
	public GameObject mBlackBG;		
	/// <summary>
	/// Set by button handlers and cleared by each step's Init; a step advances on the first frame
	/// it sees it true.
	/// </summary>
	private bool mIsClick;
	
	/// <summary>
	/// Once true, navigation and OK are ignored so the choice cannot change while it is being sent.
	/// </summary>
	private bool mDecide;	
	
	public GameObject mBtnHolder;
	
	public WorldViewMap mWorldViewMap;
	
	/// <summary>
	/// Counts down in Update; most click handlers accept a click only after it drops below zero, so
	/// a page set to 1.5 ignores clicks for its first 1.5 seconds.
	/// </summary>
	private float mCount;
	private float mWaitCount;
	
	public UILabel mLabelCaution;
	public TweenAlpha mTweenFadeOut;
	
	private Util.Mode<TutorialCharSelScript, MODE> m_mode;
	private Util.Request mSelectableCharacterRequest;
	private Util.Request mSetCharacterRequest;
	/// <summary>
	/// Shared by both server requests: cleared before a request and set by its receive callback.
	/// </summary>
	private bool isSendEnd = false;

	/// <summary>
	/// Declaration order follows the flow: opening pages and art loads, fade-out, character list
	/// request, portrait loads, guide messages, then WAIT, with OK and NETWORKACCESS reached from
	/// WAIT.
	/// </summary>
	private enum MODE
	{
		MODE_OPENING_00,
		MODE_OPENING_01,
		MODE_LOAD_02,
		MODE_OPENING_02,
		MODE_LOAD_03,
		MODE_OPENING_03,
		MODE_LOAD_04,
		MODE_OPENING_04,
		MODE_LOAD_05,
		MODE_OPENING_05,
		MODE_OPENING_06,
		MODE_FADEOUT,
		MODE_INIT_NETWORKACCESS,
		MODE_LOADING_00,
		MODE_LOADING_01,
		MODE_LOADING_02,
		MODE_WAIT,
		MODE_OK,
		MODE_NETWORKACCESS,
		MODE_NETWORKACCESS_ERR,
		MODE_SUZU_00,
		MODE_SUZU_01,
		MODE_SUZU_02,
		MODE_SUZU_03,
		MODE_SUZU_04,
	}

	void Awake()
	{
		mIndex = 0;
	}
	// Use this for initialization
	void Start ()
	{
		mIndex = 0;
		
		// max取得
		mMax = mCharacter.Length;
		
		// 初期化
		for (int i = 0; i < mMax; ++i)
		{
			mCharacter[i].init (i);
		}
		
		// ラベル
		mLabelText = mLabel.text;
		// With mIndex 0 and three characters the label is formatted with "1" and "3".
		int tIndex = mIndex + 1;
		mLabel.text = string.Format (mLabelText, tIndex.ToString(), mMax.ToString());
		
		// Starts at the first opening page; the selection UI stays hidden until the guide
		// messages.
		m_mode = new Util.Mode<TutorialCharSelScript, MODE> (this);
		m_mode.Set (MODE.MODE_OPENING_00);
		
		mBlackBG.SetActive(false);
		mHolderObj.SetActive(false);
		mBtnHolder.SetActive(true);
		
		// マップ
		mWorldViewMap.mMapObj.SetActive(false);
		mWorldViewMap.mBloodObj.SetActive(false);
		
		GameContext.instance.playBGM (4);
		
		// キャプションテキストのセット
		if (mLabelCaution)
		{
			string tcaption = mLabelCaution.text;
			// The label's editor text is used as a key into the TUTORIAL text table and replaced
			// only when an entry exists.
			TextDBData tTextTable = MonoBehaviourSingleton<TextManager>.GetInstance().DB.GetTextData("TUTORIAL", tcaption);
			if(tTextTable != null)
			{
				mLabelCaution.text = tTextTable.Texts;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Timers drop before the step runs, so a step sees this frame's time; characters update
		// after the step.
		mCount -= Time.deltaTime;
		mWaitCount -= Time.deltaTime;
		
		m_mode.Proc ();
		
		for (int i = 0; i < mMax; ++i)
		{
			mCharacter[i].update();
		}
	}
	void OnDestroy()
	{
		// Closes the characters, stops any running texture coroutine so it cannot write to this
		// destroyed object, frees the last bundle loader and silences all sound.
		for (int i = 0; i < mMax; ++i)
		{
			mCharacter[i].close();	
		}
		
		// コルーチンを強制終了
		StopAllCoroutines();

		// ロード解放
		if(mAbls != null)
		{
			AssetBundleManager.Release(mAbls);
			mAbls = null;
		}
		mTextureData = null;

		GameContext.instance.stopAllSound();
	}
	
	public void MODE_WAIT_Init()
	{
		mBlackBG.SetActive(false);
	}
	public void MODE_WAIT_Proc()
	{
	}
	public void MODE_WAIT_Term()
	{
	}
	
	public void MODE_LOADING_00_Init()
	{
		textureLoad(0);
	}
	public void MODE_LOADING_00_Proc()
	{
		// Each portrait step loads the mImage of its slot, which RecvSelectableCharacter filled in
		// before this step.
		if(mIsTextureLoadEnd)
		{
			mCharacter[0].setTexture(mTextureData);
		
			m_mode.Set(MODE.MODE_LOADING_01);
		}
	}
	
	public void MODE_LOADING_01_Init()
	{
		textureLoad(1);
	}
	public void MODE_LOADING_01_Proc()
	{
		if(mIsTextureLoadEnd)
		{
			mCharacter[1].setTexture(mTextureData);
			
			m_mode.Set(MODE.MODE_LOADING_02);
		}
	}
	
	public void MODE_LOADING_02_Init()
	{
		textureLoad(2);
	}
	public void MODE_LOADING_02_Proc()
	{
		if(mIsTextureLoadEnd)
		{
			mCharacter[2].setTexture(mTextureData);
			
			// After the third portrait the guide messages begin; only slots 0 to 2 are loaded
			// here.
			m_mode.Set(MODE.MODE_SUZU_00);
		}
	}
	
	
	
	
	// メッセージ表示
	void setSuzu(string mss, bool isSmile = false)
	{
		// Message text comes from getMss with an NGUI color tag put in front.
		string tmss = "[000000]" + getMss(mss);
		
		// The window is made only if none exists, so a second call before closeMessage reuses it
		// and only changes the text.
		if(!mWindowObj)
		{
			mWindowObj = Instantiate (mWindowPrefab) as GameObject;
			mWindowObj.transform.parent = GameContext.instance.getDefaultScreen().transform;
		}
		HowToWinDispScript tTutorialScript = mWindowObj.GetComponent<HowToWinDispScript> ();
		if (tTutorialScript)
		{
			tTutorialScript.setMessage(tmss, isSmile);
		}
	}
	
	public void MODE_SUZU_00_Init()
	{
		setSuzu ("T00_02_01");
		
		mHolderObj.SetActive(true);
		mBlackBG.SetActive(true);
		// Clicks on the message are ignored for one second after it appears.
		mCount = 1.0f;
		mIsClick = false;
		
		GameContext.instance.playBGM (0);
	}
	public void MODE_SUZU_00_Proc()
	{
		if(mIsClick)
		{
			m_mode.Set(MODE.MODE_SUZU_01);
		}
	}
	
	public void MODE_SUZU_00_Term()
	{
		// Each guide step closes its window on leaving, so the next step's setSuzu makes a new
		// one.
		GameContext.instance.playSE(AudioDB.Category.Common, 3);
		closeMessage ();
	}
	
	
	public void MODE_SUZU_01_Init()
	{
		setSuzu ("T00_02_02", true);
		mCount = 1.0f;
		mIsClick = false;
	}
	
	public void MODE_SUZU_01_Proc()
	{
		if(mIsClick)
		{
			m_mode.Set(MODE.MODE_SUZU_02);
		}
	}
	
	public void MODE_SUZU_01_Term()
	{
		GameContext.instance.playSE(AudioDB.Category.Common, 3);
		closeMessage ();
	}
	
	
	
	public void MODE_SUZU_02_Init()
	{
		setSuzu ("T00_02_03");
		mCount = 1.0f;
		mIsClick = false;
	}
	
	public void MODE_SUZU_02_Proc()
	{
		if(mIsClick)
		{
			m_mode.Set(MODE.MODE_SUZU_03);
		}
	}
	
	public void MODE_SUZU_02_Term()
	{
		GameContext.instance.playSE(AudioDB.Category.Common, 3);
		closeMessage ();
	}
	
	public void MODE_SUZU_03_Init()
	{
		setSuzu ("T00_02_04");
		mCount = 1.0f;
		mIsClick = false;
	}
	
	public void MODE_SUZU_03_Proc()
	{
		if(mIsClick)
		{
			m_mode.Set(MODE.MODE_SUZU_04);
		}
	}
	
	public void MODE_SUZU_03_Term()
	{
		GameContext.instance.playSE(AudioDB.Category.Common, 3);
		closeMessage ();
	}

	public void MODE_SUZU_04_Init()
	{
		setSuzu ("T00_02_05");
		mCount = 1.0f;
		mIsClick = false;
	}
	
	public void MODE_SUZU_04_Proc()
	{
		if(mIsClick)
		{
			// The last message hands control to WAIT, where the player can browse and confirm.
			m_mode.Set(MODE.MODE_WAIT);
		}
	}
	
	public void MODE_SUZU_04_Term()
	{
		// Brings back the selection controls that the guide messages covered.
		mBtnHolder.SetActive(true);
		mBlackBG.SetActive(false);
		
		GameContext.instance.playSE(AudioDB.Category.Common, 3);
		closeMessage ();
	}

	public void closeMessage()
	{		
		// カードウインドウ削除
		if(mWindowObj)
		{
			Destroy (mWindowObj);
			mWindowObj = null;
		}
	}
	
	public void textureLoad(int id)
	{
		mLoadIndex = id;
		textureFileLoad(mCharacter [mLoadIndex].mImage);
	}
	
	public void textureFileLoad(string fileName)
	{
		// Resets the result before the coroutine starts, so a poll in the same frame cannot read
		// the previous texture.
		mTextureData = null;
		mIsTextureLoadEnd = false;
		
		mFileName = fileName;
		StartCoroutine ("TextureLoadCoroutine");
	}
	
	private IEnumerator TextureLoadCoroutine()
	{
		// An empty name falls back to a fixed card image so the loader always gets a name.
		if (mFileName == string.Empty)
		{
			mFileName = "_000000";
		}
		
		mAbls = _Card.CardData.GetLargeCardAssetLoader (mFileName);
		AssetBundleManager.LoadStart<Texture2D>(mAbls);
		
		bool loading = true;
		while(loading)
		{
			// Polls once per frame, calling the error check on each frame it is still loading.
			if(AssetBundleManager.IsLoaded(mAbls))
			{
				mTextureData = AssetBundleManager.GetObject<Texture2D>(mAbls);
				// The texture is taken before the bundle is released.
				AssetBundleManager.Release(mAbls);
				loading = false;
			}
			else
			{
				GameContext.instance.AssetErrCheck<Texture2D>(mAbls);
				yield return 0;
			}
		}

		mIsTextureLoadEnd = true;
		yield return 1;
	}
	
	public void MODE_OK_Init()
	{
		// Confirmation dialog: button 0 goes back to browsing, button 1 sends the choice once the
		// dialog has closed.
		CommonDialog.GetInstance().Open(206);

		CommonDialog.GetInstance().SetClosedCallBack(() =>{
			//なにもしない
			return;
		});

		CommonDialog.GetInstance().SetButton0_CallBack(() =>{
			m_mode.Set(MODE.MODE_WAIT);
			return -1;//-1は閉じる選択
		});

		//決定作成：通信
		CommonDialog.GetInstance().SetButton1_CallBack(() =>{
			// The switch to NETWORKACCESS waits for the dialog's next callback instead of
			// happening inside the button press.
			CommonDialog.GetInstance().SetNextCallBack(() =>{
				m_mode.Set(MODE.MODE_NETWORKACCESS);
				return;
			});
			return -1;
        });
	}
	
	public void RecvSelectableCharacter ( Hashtable rjsonHash )
	{
		isSendEnd = true;

		// Fills character slots in list order, so the cids list must not be longer than mCharacter
		// or indexing fails.
		if (rjsonHash.ContainsKey ("cids")) {
			ArrayList cids = rjsonHash ["cids"] as ArrayList;
			for (int i = 0, cnt = cids.Count; i < cnt; i++) {
				string cid = cids [i] as string;
				Hashtable cardMst = GameContext.instance.GetCardMst(cid);
				mCharacter[i].mName = cardMst["name"].ToString();
				mCharacter[i].mImage = cardMst["image"].ToString();
				mCharacter[i].mAttr = cardMst["attribute"].ToString();
			}
		}

		if ( rjsonHash.ContainsKey ( "titles" ) )
		{
			ArrayList titles = rjsonHash["titles"] as ArrayList;
			// Titles map to slots by position; the same length limit holds.
			for ( uint i = 0, titleCnt = (uint)titles.Count; i < titleCnt; i ++ )
			{
				mCharacter[i].mTitle = titles[(int)i] as string;
			}
		}
		
		// Every slot is rebuilt, including any the reply did not cover.
		for (int i = 0; i < mMax; ++i)
		{
			mCharacter[i].setCardData();
		}
	}

	/// <summary>
	/// キャラクタ選択可能リスト情報取得要求（INIT）
	/// </summary>
	public void MODE_INIT_NETWORKACCESS_Init ()
	{
		// The request object is made on first use and reused.
		if (mSelectableCharacterRequest == null) {
			mSelectableCharacterRequest = new Util.Request ();
		}
		Hashtable data = new Hashtable ();
		
		// Desc 通信開始
		mSelectableCharacterRequest.Start ( "card/getSelectableCharacter/", data, null, RecvSelectableCharacter );
		isSendEnd = false;
	}
	
	/// <summary>
	/// キャラクタ選択可能リスト情報取得要求（PROC）
	/// </summary>
	public void MODE_INIT_NETWORKACCESS_Proc ()
	{
		// Desc 通信完了を待つ
		if ( isSendEnd == true )
		{
			// Waits for RecvSelectableCharacter, which sets isSendEnd before the portraits are
			// loaded from its data.
			m_mode.Set(MODE.MODE_LOADING_00);
		}
	}
	
	/// <summary>
	/// キャラクタ選択可能リスト情報取得要求（TERM）
	/// </summary>
	public void MODE_INIT_NETWORKACCESS_Term ()
	{
	}
	

	
	/// <summary>
	/// Applies the server's reply to player, card and deck data in this order, then sets isSendEnd
	/// last so the waiting step moves on only after all updates.
	/// </summary>
	public void RecvSetCharacter( Hashtable rjsonHash )
	{
		// UserAccountData
		JsonConverter.FromJson<UserAccountData> (rjsonHash, ref GameContext.instance.mPlayerData);

		// card_history/command
		GameContext.instance.ExecuteCardCommandFromJson (rjsonHash);

		GameContext.instance.UpdateDeckDataFromJson (rjsonHash);
		
		GameContext.instance.UpdatePlayerDataFromJson (rjsonHash);

		GameContext.instance.SetUserDeck(false);
	
		isSendEnd = true;
	}

	public void MODE_NETWORKACCESS_Init ()
	{
		// ブラックアウト
		mBlackBG.SetActive(true);
		// Blacks out the screen and locks input before the request is sent.
		mDecide = true;
		isSendEnd = false;
		
		if (mSetCharacterRequest == null) {
			mSetCharacterRequest = new Util.Request ();
		}
		Hashtable data = new Hashtable ();
		
		// キャラ指定
		int chara_index = mIndex;
		// The server gets the index of the character on screen, not a card id.
		data.Add ("chara_index", chara_index);
		
		data.Add ( "tutorial_index", GameContext.instance.mPlayerData.TutorialIndex );
		
		mSetCharacterRequest.Start ( "card/setInitialCharacter/", data, null, RecvSetCharacter );
	}

	public void MODE_NETWORKACCESS_Proc ()
	{
		// On success the scene reports isEnd and stays in WAIT, where mDecide keeps input locked.
		if ( isSendEnd == true )
		{
			mIsEnd = true;
			m_mode.Set (MODE.MODE_WAIT);
		}
	}
	
	public void MODE_NETWORKACCESS_Term ()
	{
	}

	public void MODE_NETWORKACCESS_ERR_Init()
	{
	}
	public void MODE_NETWORKACCESS_ERR_Proc()
	{
	}
	public void MODE_NETWORKACCESS_ERR_Term()
	{
	}

	
	// ボタン
	public void OnClickButtonR()
	{
		// windowがある場合は受け付けない
		if(mWindowObj)
		{
			// While a message is open this button only registers a click, with no mCount check;
			// otherwise it moves to the next character.
			mIsClick = true;
			return;
		}
		if(mDecide)
		{
			return;
		}
		
		mCharacter [mIndex].scrollOut (-1);
		
		++mIndex;
		// With three characters, index 2 wraps to 0.
		if (mIndex >= mMax)
		{
			mIndex = 0;
		}
		
		mCharacter [mIndex].scrollIn (1);
		
		// ラベル
		int tIndex = mIndex + 1;
		mLabel.text = string.Format (mLabelText, tIndex.ToString(), mMax.ToString());
		
		GameContext.instance.playSE (AudioDB.Category.Common, 4);
	}
	
	public void OnClickButtonL()
	{
		if(mWindowObj)
		{
			// While a message is open, a click counts only after mCount is below zero.
			if(0.0f > mCount)
			{
				mIsClick = true;
			}
			return;
		}
		
		if(mDecide)
		{
			return;
		}
		
		
		mCharacter [mIndex].scrollOut (1);
		
		--mIndex;
		// With three characters, index 0 wraps to 2.
		if (0 > mIndex)
		{
			mIndex = mMax - 1;
		}
		
		mCharacter [mIndex].scrollIn (-1);
		
		// ラベル
		int tIndex = mIndex + 1;
		mLabel.text = string.Format (mLabelText, tIndex.ToString(), mMax.ToString());
		
		GameContext.instance.playSE (AudioDB.Category.Common, 4);
	}
	
	public void OnClickButtonOK()
	{
		if(mWindowObj)
		{
			if(0.0f > mCount)
			{
				mIsClick = true;
			}
			return;
		}
		
		if(mDecide)
		{
			return;
		}
		
		// The dialog opens only while browsing, so a press during another step is ignored.
		if (MODE.MODE_WAIT == m_mode.Get())
		{
			m_mode.Set(MODE.MODE_OK);

			GameContext.instance.playSE (AudioDB.Category.Common, 3);
		}
	}
	
	public void OnClickButtonBG()
	{
		if(mWindowObj)
		{
			if(0.0f > mCount)
			{
				mIsClick = true;
			}
			return;
		}
	}
	
	public bool isEnd()
	{
		return mIsEnd;
	}
	
	/// <summary>
	/// A missing text entry shows the key itself, so an absent message still advances and does not
	/// leave the page blank.
	/// </summary>
	private string getMss(string mss)
	{
		string st = string.Empty;
		TextDBData tTextTable = MonoBehaviourSingleton<TextManager>.GetInstance().DB.GetTextData("TUTORIAL", mss);
		if(tTextTable == null)
		{
			st += mss;
		}
		else
		{
			st += tTextTable.Texts;
		}
		return st;
	}
	
	//
	// Desc オープニング部分 ここから↓↓↓↓↓↓↓↓↓↓↓↓
	//
	
	public void OnClickButtonMap()
	{
		// Map clicks advance the opening pages only after the page's mCount has passed.
		if(0.0f > mCount)
		{
			mIsClick = true;
		}
	}
	public void MODE_OPENING_00_Init()
	{
		mWorldViewMap.setText(getMss("W01_01_01"));
		mIsClick = false;
		mCount = 1.0f;
		
		mWorldViewMap.mMapObj.SetActive(true);
		mWorldViewMap.isDisp(true);
		mWorldViewMap.texDisp(false);
	}
	public void MODE_OPENING_00_Proc()
	{
		if(mIsClick)
		{
			m_mode.Set(MODE.MODE_OPENING_01);
		}
	}
	public void MODE_OPENING_01_Init()
	{
		mWorldViewMap.setText(getMss("W01_01_02"));
		mWorldViewMap.mBloodObj.SetActive(true);
		// Later pages wait 1.5 seconds before accepting a click.
		mCount = 1.5f;
		mIsClick = false;
	}
	public void MODE_OPENING_01_Proc()
	{
		if(mIsClick)
		{
			m_mode.Set(MODE.MODE_LOAD_02);
		}
	}
	public void MODE_LOAD_02_Init()
	{
		// 一旦非表示
		mWorldViewMap.isDisp(false);
		
		// The map view is hidden while the art loads; LOAD_02_Proc shows it once mIsTextureLoadEnd
		// is set.
		textureFileLoad("_002600");
		mWorldViewMap.mBloodObj.SetActive(false);
	}
	public void MODE_LOAD_02_Proc()
	{
		if(mIsTextureLoadEnd)
		{
			mWorldViewMap.setTexture(mTextureData);
			m_mode.Set(MODE.MODE_OPENING_02);
		}
	}
	public void MODE_OPENING_02_Init()
	{
		mWorldViewMap.isDisp(true);
		mWorldViewMap.texDisp(true);
		
		
		mWorldViewMap.setText(getMss("W01_01_03"));
		mCount = 1.5f;
		mIsClick = false;
	}
	public void MODE_OPENING_02_Proc()
	{
		if(mIsClick)
		{
			m_mode.Set(MODE.MODE_LOAD_03);
		}
	}
	public void MODE_LOAD_03_Init()
	{
		mWorldViewMap.isDisp(false);
		
		textureFileLoad("_006600");
	}
	public void MODE_LOAD_03_Proc()
	{
		if(mIsTextureLoadEnd)
		{
			mWorldViewMap.setTexture(mTextureData);
			m_mode.Set(MODE.MODE_OPENING_03);
		}
	}
	public void MODE_OPENING_03_Init()
	{
		mWorldViewMap.isDisp(true);
		mWorldViewMap.setText(getMss("W01_01_04"));
		mCount = 1.5f;
		mIsClick = false;
	}
	public void MODE_OPENING_03_Proc()
	{
		if(mIsClick)
		{
			m_mode.Set(MODE.MODE_LOAD_04);
		}
	}
	public void MODE_LOAD_04_Init()
	{
		mWorldViewMap.isDisp(false);
		
		textureFileLoad("_020000");
	}
	public void MODE_LOAD_04_Proc()
	{
		if(mIsTextureLoadEnd)
		{
			mWorldViewMap.setTexture(mTextureData);
			m_mode.Set(MODE.MODE_OPENING_04);
		}
	}
	public void MODE_OPENING_04_Init()
	{
		mWorldViewMap.isDisp(true);
		mWorldViewMap.setText(getMss("W01_01_05"));
		mCount = 1.5f;
		mIsClick = false;
	}
	public void MODE_OPENING_04_Proc()
	{
		if(mIsClick)
		{
			m_mode.Set(MODE.MODE_LOAD_05);
		}
	}
	public void MODE_LOAD_05_Init()
	{
		mWorldViewMap.isDisp(false);
		
		textureFileLoad("_000600");
	}
	public void MODE_LOAD_05_Proc()
	{
		if(mIsTextureLoadEnd)
		{
			mWorldViewMap.setTexture(mTextureData);
			m_mode.Set(MODE.MODE_OPENING_05);
		}
	}
	public void MODE_OPENING_05_Init()
	{
		mWorldViewMap.isDisp(true);
		mWorldViewMap.setText(getMss("W01_01_06"));
		mCount = 1.5f;
		mIsClick = false;
	}
	public void MODE_OPENING_05_Proc()
	{
		if(mIsClick)
		{
			m_mode.Set(MODE.MODE_OPENING_06);
		}
	}
	public void MODE_OPENING_06_Init()
	{
		mWorldViewMap.texDisp(false);
		mWorldViewMap.setText(getMss("W01_01_07"));
		mCount = 1.5f;
		mIsClick = false;
	}
	public void MODE_OPENING_06_Proc()
	{
		if(mIsClick)
		{
			m_mode.Set(MODE.MODE_FADEOUT);
		}
	}
	public void MODE_OPENING_06_Term()
	{
	}
	public void MODE_FADEOUT_Init()
	{
		mCount = 1.0f;
		// Starts the fade tween and gives it one second before the next step.
		mTweenFadeOut.enabled = true;
	}
	
	public void MODE_FADEOUT_Proc()
	{
		if(0.0f > mCount)
		{
			// After the fade the character list is requested.
			m_mode.Set(MODE.MODE_INIT_NETWORKACCESS);
		}
	}
	
	public void MODE_FADEOUT_Term()
	{
		// The map is hidden on leaving, when the fade has finished.
		mWorldViewMap.mMapObj.SetActive(false);
	}
}
