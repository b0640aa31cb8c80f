using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using CuttleMigrate;
using _Card;
using _NetTask;
using _Member;
using Ralnezo;
using static Ralnezo.CmnAccount;
using Item;

public class GameContext : MonoBehaviour {

    public const int FRI = 1;

    public PlayerStat mPlayerStat = new PlayerStat();
    public StatRecord mStatRecord = new StatRecord();
	public Config mConfig = new Config();
	public GameScreenPauseData mPauseData = new GameScreenPauseData();

	//コンテキストチェック
    public SessionData mSession;
    public UserAccountData mPlayerData;
    public UserAccountData mPlayerDataOld;
    public TutorialSceneList mTutorialSceneList;
    public SystemInitData mSystemData;
    public bool mSystemDataUpdate;
    public bool mSystemDataUpdateReserve;
    public CardData[] mCardData;
    public DeckData[] mDeckData;
    public ItemAssetData[] mItemAssetData;
    public ItemAssetMstData[] mItemAssetMstData;
    public LevelMst[] mLevelMst;
    public LocalRegionMst[] mLocalRegionMst;
    public BattleGradeMaster mBattleGradeMaster;
    public GameObject mDefaultScreen;
    public GameObject mTabHolder;
	public QuestDataList mQuestDataList = new QuestDataList();
	public GuildBounusParam mGuildBounusParam = new GuildBounusParam();
	public BackGroundReport.MenuBadgeNum mMenuBadgeNum = new BackGroundReport.MenuBadgeNum();

	/// <summary>
	/// キャラクター上限定数
	/// </summary>
	public int mMaxCardHold = 50;

    //シングルトン
    public AudioListener mAudioListnerComp { get; set; }
    private static GameContext awake_instance;
    private static GameContext s_Instance = null;
    private MainScreenScript mMainScreenScript;
    private GameControllerScript mGameControllerScript;
    private SceneControllerScript mSceneControllerScript;

    public mainPanel mMainPanel;

    /// <summary>
    /// 暗転用フェードキャンバス
    /// </summary>
    public FadeScreenScript mFadeScreenScript;
    public Transform mScreenHolder;
    public Transform mMainScreen;
    public Transform mGameScreen;
    
    //メインとゲームの画面状態
    public bool mIsGameStart;
    public bool mIsGameClear;
    private bool mIsPause;

    /** Updateの時間 */
    public float deltaTime;
    /** プレイ時間 */
    public float playTime;

    //ゲームの状態
    public int mCombo;


    //このシーンが受け持つクエスト
    public float timeScale = 1.0f;
    public float frameTime = 1.0f;

    //クエスト情報
    public QuestEnemyParam mQuestEnemyParam;
    public QuestFinishData mQuestFinishData;
    public QuestEndData mQuestEndData;
	public QuestDropItemData[] mQuestDropData;

	public string ticker_string = string.Empty;

    public EventParam.BakusouEventTresureBoxParam mBakusouEventTresureBoxParam;

	//バトル情報
	public int mBattleSelectDeckIndex = -1;
	public BattleSystemData mBattleSystemData;
	public BattleStageData mBattleStageData;
	public BattleOpponentData mBattleOpponentData;
	public BattleEndData mBattleEndData;
	public BattleRankingUserListData[] mBattleRankingCurrentTopData;

    //ギルド情報
    public GuildMemberInvitationDataList mGuildInvitationDatas;
    public GuildMemberUserData[] mGuildInvitationSelectDatas;

    public bool _IsResume;
    public bool _UseResume;
    public PlayerPrefsKey.SceneID _ResumeSceneID;

	public BackKeyStat mBackKeyStat = new BackKeyStat();

	/// <summary>
	/// REPORT専用データ
	/// </summary>
	[HideInInspector]
	public string ReportOnceData;

	/// <summary>
	/// 便利リンク関連データ
	/// </summary>
	[HideInInspector]
	public string mypageData;
    
    //resolution調整まわりパラメータ
    public resolutionParam mResolutionParam;

    //プレイした回数(ローディング強制表示回数
    public int mPlayLoop;

    //ガイドコンポーネント用
    public PanelState._Stat guide_back_status;

    //ハードウェアボタンの戻るボタン
    private bool mBackKeyClick;
    private bool mEnableBackKey = true;
    private bool _BackKeyClick;

    //Cardマスターキャッシュ
    private Hashtable mCardMstList;
    private Hashtable mSkillMstList;
    private Hashtable mSkillParamList;
    
    //BattleWeb上のシードを格納
    public int mSeed;

    [SerializeField]
    private GameObject mAtlasPrefab;
	public AudioDB mAudioDB;

	/// <summary>
	/// スキルデバッグ用
	/// </summary>
	public DebugSkill mDebugSkill = new DebugSkill();
	/// <summary>
	/// チュートリアルガチャってやつですねん！
	/// </summary>
	public bool mIsTutorialGacha{get{return !(mPlayerData.TutorialGachaEnd);}}
    
	private UserData mUserData_;
	public UserData mUserData{ get{ return mUserData_; } set{ mUserData_ = value; } }
	public UserDeck mUserDeck_;
	public UserDeck mUserDeck{ get{ return mUserDeck_; } set{ mUserDeck_ = value; } }

	public MemberData mMemberData;
    public BattleCalc mBattleCalc;

    private bool isLoadEnd;

    private bool mIsReboot;

    public bool set_localnotification;

    public int debug_error;

    public AdxManager mAdxManager;

	///ローディング時に毎回ローディングを表示させるカウント
	public int mResumeCount;

    private bool isDialogDisp;

    public static GameContext instance
    {
        get
        {
            if (s_Instance == null)
            {
                ES2GlobalSettings.defaultEncrypt = false;
                ES2GlobalSettings.defaultPcDataPath = Application.persistentDataPath;
                s_Instance = FindObjectOfType(typeof(GameContext)) as GameContext;
                if (s_Instance == null)
                {
                    GameObject obj = new GameObject();
                    obj.name = "GameContext";
                    s_Instance = obj.AddComponent(typeof(GameContext)) as GameContext;
                    s_Instance.mAudioListnerComp = obj.AddComponent<AudioListener>();
                    s_Instance.mMainPanel = new mainPanel();
                }
            }
            return s_Instance;
        }
    }

    public static bool Exists()
    {
        return s_Instance != null;
    }
    
    private void Awake()
    {
        if (awake_instance == null)
        {
            awake_instance = this;
            //CheckErrからError出たらすぐ反応できるようにこちらにもコールバックを登録
            ServerModule.SetInterruptCallBack(SystemCheckCallBack);
        }
        else if (awake_instance != this)
        {
            Destroy(gameObject);
        }
    }

    //残り必要なリソースの読み込み
    public void loadResources () {
        //PanelHolderの生成  
		GameObject panelHolder = AssetBundleManager.DirectResourcesLoad("Panel/PanelHolderPrefab") as GameObject;
        if (panelHolder){
            GameObject clone = Instantiate(panelHolder) as GameObject;
            clone.transform.parent = mMainScreen.transform;
            getMainScreenScript();
            mMainScreenScript.mPanelHolderScript = clone.GetComponent<PanelHolderScript>();
            clone.SetActive(true);

        }
        
        if(mBattleCalc == null){
			GameObject battleCalc = AssetBundleManager.DirectResourcesLoad("BattleCalc") as GameObject;
			
            if (battleCalc != null)
            {
                GameObject clone = Instantiate(battleCalc) as GameObject;
                clone.transform.parent = transform;
                mBattleCalc = clone.GetComponent<BattleCalc>();
                mGuildBounusParam.UpdateBounus(ref mMemberData);
                mMemberData.setBattleScript(mBattleCalc);
                mMemberData.calc();
                isLoadEnd = true;
            }
        }

    }

    /// <summary>
    /// サウンドに関するのみを先行ロード
    /// </summary>
    public void loadAudioResources()
    {
        if (null == mAudioDB)
        {
			GameObject obj = AssetBundleManager.DirectResourcesLoad("AudioDBPrefab") as GameObject;
            if (null != obj)
            {
                GameObject clone = (GameObject)Instantiate(obj);
                clone.transform.parent = transform;
                mAudioDB = clone.GetComponent<AudioDB>();
                mAudioDB.create(AudioDB.Category.Game);
                mAudioDB.create(AudioDB.Category.Common);
            }
        }

        if (!mAudioListnerComp)
        {
            mAudioListnerComp = GetComponent<AudioListener>();
        }
        mAudioListnerComp.enabled = true;

        enableSE(mConfig._se);
    }

    /// <summary>
    /// リソースロード完了したかどうか
    /// </summary>
    /// <returns></returns>
    public bool IsLoadEnd()
    {
        return isLoadEnd;
    }

	void Start()
	{
		GameObject.DontDestroyOnLoad(this);

		int frame = 60;

		if (frame != 30 && frame != 60){
			frame = 30;
		}
		
		Application.targetFrameRate = frame;

		mConfig.init();

		WebGUI._app_init_calcack = WebSeInit;

	}

    public void RebootClose()
    {
        mIsReboot = true;
        Application.LoadLevel("Boot");
    }

    public bool RebootInit()
    {
        bool rc = mIsReboot;

        if (mIsReboot)
        {
            mIsReboot = false;
        }

        return rc;
    }

	public void init()
	{
		//ユーザーデッキ情報
		if (mUserDeck == null) mUserDeck = new UserDeck();
		mUserDeck.init();

		setMember(0);
	}

    void OnDestroy()
    {
        if (this == s_Instance)
        {
            WebGUI._app_init_calcack = null;
            s_Instance = null;
        }
    }

    void Update()
    {
		if (mIsPause == false)
		{
	        deltaTime = Time.deltaTime;
	        playTime += deltaTime;
		}
    }
    void LateUpdate()
    {
        if (timeScale > 0.0f)
        {
            frameTime = Time.deltaTime / timeScale;
        }
        else
        {
            frameTime = 0.0f;
        }
        timeScale = Time.timeScale;

        mSeed = UnityEngine.Random.seed;
    }

    void FixedUpdate()
    {
        if (mEnableBackKey == true)
        {
            _BackKeyClick = false;
            // バックキー押下
#if !UNITY_EDITOR
		    if (Input.GetKeyDown(KeyCode.Escape))
#else
            if (Input.GetKeyDown(KeyCode.F1))
#endif
            {
				// 通信中ウインドウ管理
				if (ConnectingScreen.IsShowDialog() == true) {
					return;
				}

                mBackKeyClick = true;

                // 共通ウインドウ管理
                if (CommonDialog.IsShowDialog())
                {
                    mBackKeyClick = false;
                    CommonDialog.GetInstance().BackKeyForceClose();
                }
                else if (CommonDialog.IsExecDialog())
                {
                    return;
                }

                // 共通webウインドウ管理
                if (CommonWebDialog.Exist())
                {
                    if (CommonWebDialog.GetInstance().IsShow() == true)
                    {
                        mBackKeyClick = false;
                        CommonWebDialog.GetInstance().ForceClose();
                    }
                    else if (CommonWebDialog.GetInstance().IsExec() == true)
                    {
                        return;
                    }
                }

                // ギルドプロフィールウインドウ管理
                if (GuildProfile.IsShowDialog() == true)
                {
                    mBackKeyClick = false;
                    GuildProfile.BackKeyForceClose();
                }
                else if (GuildProfile.IsExecDialog() == true)
                {
                    return;
                }

                // 誰かのプロフィールウインドウ管理
                if (AnyoneProfileFloatPanel.IsShowDialog() == true)
                {
                    mBackKeyClick = false;
                    AnyoneProfileFloatPanel.GetInstance().Close();
                }
                else if (AnyoneProfileFloatPanel.IsExecDialog() == true)
                {
                    return;
                }

                // amikasuウインドウ管理
                if (CommonSortDialog.IsShowDialog() == true)
                {
                    mBackKeyClick = false;
                    CommonSortDialog.GetInstance().Close();
                }
                else if (CommonSortDialog.IsExecDialog() == true)
                {
                    return;
                }

                // ユーザープロフィールウインドウ管理
                if (ProfileController.IsOpen == true)
                {
                    mBackKeyClick = false;
                    ProfileController.BackKeyEndProfile();
                    return;
                }
                
            }

			if (mBackKeyClick == true) {
                mBackKeyClick = false;
                _BackKeyClick = true;
            }
        }
    }

    void OnApplicationPause(bool pause)
    {
        if(pause){

            SetStaminaLocalNotification();

        }else{
            set_localnotification = false;
            Ralnezo.RalnezoLocalNotification.ClearSetting();
        }
    }

    void SetStaminaLocalNotification()
    {
        if (!mConfig._pushFullHp)
        {
            set_localnotification = false;
            Debug.Log("notification config off");
            return;
        }

        if (!TextManager.IsInstance())
        {
            set_localnotification = false;
            Debug.Log("notification not find text manager");
            return;
        }

        if(sceneControllerScript == null)
        {
            set_localnotification = false;
            Debug.Log("notification not find text manager");
            return;
        }

        if (set_localnotification)
        {
            Debug.Log("set_localnotification");
            return;
        }

        if(mPlayerData.GetCurrentStamina(instance.mSystemData.StaminaRecoveryTime) == mPlayerData.MaxStamina){
            Debug.Log("notification not set max stamina");
            return;
        }

        TextDBData titleData = TextManager.GetInstance().DB.GetTextData("COMMON", "COMMON_0100");
        TextDBData messageData = TextManager.GetInstance().DB.GetTextData("COMMON", "COMMON_0101");
        string title = titleData.Texts;
        if (Ralnezo.RalnezoLocalNotification.HasMessage(title))
        {
            Debug.Log("notification already set");
            return;
        }

        Debug.Log("notification set");
        string message = messageData.Texts;
        System.DateTime recovery_time = mPlayerData.GetMaxStaminaTime(mSystemData.StaminaRecoveryTime);
        Ralnezo.RalnezoLocalNotification.SetMessage(1, recovery_time, title,message);
        set_localnotification = true;
    }

	//---------------------------------------

     //各インスタンス呼び出し
    public MainScreenScript getMainScreenScript()
    {
        if (mMainScreenScript == null)
        {
            mMainScreenScript = getMainScreen().GetComponent<MainScreenScript>();
        }

        return mMainScreenScript;
    }
    public GameControllerScript getGameControllerScript()
    {
        if (mGameControllerScript == null)
        {
            mGameControllerScript = getGameScreen().GetComponent<GameControllerScript>();
        }

        return mGameControllerScript;
    }

    public SceneControllerScript sceneControllerScript
    {
        get { return mSceneControllerScript; }
        set { mSceneControllerScript = value; }
    }

    public GameObject getDefaultScreen()
    {
        if (mDefaultScreen == null)
        {
            mDefaultScreen = GameObject.Find("/UIRoot/CameraScreen/ScreenAnchor/DefaultScreen");
        }
        return mDefaultScreen;
    }

    public Transform findDefaultScreenChild(string str)
    {
        var trans = getDefaultScreen().transform.Find(str);
        return trans;
    }

    public Transform findGameScreenChild(string str)
    {
        var trans = mGameScreen.Find(str);
        return trans;
    }

    public GameObject getTabHolder()
    {
        if (mTabHolder == null)
        {
            mTabHolder = new GameObject();
            mTabHolder.name = "TabHolder";
            var holderTop = GameObject.Find("holderTop");
            mTabHolder.transform.parent = holderTop.transform;
            mTabHolder.transform.localPosition = Vector3.zero;
            mTabHolder.transform.localScale = Vector3.one;
        }
        return mTabHolder;
    }

    public GameObject getFixedPoint()
    {
        var obj = GameObject.Find("fixedPoint");
        return obj;
    }

    public void cleanTabHolder()
    {
        if (mTabHolder)
        {
            GameObject.Destroy(mTabHolder);
            mTabHolder = null;
        }
    }

    /// <summary>
    /// システムSE再生
    /// </summary>
    /// <param name="category"></param>
    /// <param name="id"></param>
    public void playSE(AudioDB.Category category,int id)
    {
        if(mAudioDB != null)mAudioDB.playOneShot(category, id);
    }

    public void playBGM(int id)
    {
        if (mAudioDB != null) mAudioDB.playBGM(id);
    }

	/// <summary>
	/// コンフィグ用SE設定
	/// </summary>
	/// <param name="en"></param>
	public void enableSE(bool en)
	{
		mConfig._se = en;
		mAudioDB.enableSE(en);
	}

	/// <summary>
	/// コンフィグ用BGM
	/// </summary>
	/// <param name="en"></param>
	public void enableBGM(bool en)
	{
		mConfig._bgm = en;
		mAudioDB.enableBGM(en);
	}

    /// <summary>
    /// コンフィグ用PNS(プッシュ通知設定)
    /// </summary>
    /// <param name="pns"></param>
    public void enablePNS(int pns)
    {
        mConfig._pushNews = (pns & 1) == 0 ? false : true;
        mConfig._pushEvent = (pns & 2) == 0 ? false : true;
        mConfig._pushFullHp = (pns & 4) == 0 ? false : true;
    }

    public void soundPause(bool pause)
    {
        mAudioDB.soundPause(pause);
    }

    public void stopAllSound()
    {
        if (mAudioDB != null)
        {
            mAudioDB.allStop(true);
        }
    }

    public void setScreenHolder(Transform transM, Transform transG,Transform transD)
    {
        mMainScreen = transM;
        mGameScreen = transG;
		mScreenHolder = transD;
    }

    public GameObject getMainScreen()
    {
        GameObject rc = null;
        if(mMainScreen)
        {
            rc = mMainScreen.gameObject;
        }
        return rc;
    }

    public GameObject getGameScreen()
    {
        GameObject rc = null;
        if (mGameScreen)
        {
            rc = mGameScreen.gameObject;
        }
        return rc;
    }

    public Transform getScreenHolder()
    {
        return mScreenHolder;
    }

    public bool BlackOut()
    {
        blackScreenCheck();

        mFadeScreenScript.transform.gameObject.SetActive(true);

        mFadeScreenScript.BlackOut();

        bool rc = mFadeScreenScript.mIsEnd;

        return rc;
    }

    public void BlackClear()
    {
        blackScreenCheck();

        mFadeScreenScript.transform.gameObject.SetActive(true);

        mFadeScreenScript.BlackClear();
    }

    public bool isBlackClearEnd()
    {
        bool rc = mFadeScreenScript.mIsEnd;
        return rc;
    }

    private void blackScreenCheck()
    {
		if (mFadeScreenScript == null)
		{
			GameObject obj = AssetBundleManager.DirectResourcesLoad("BlackScreenPrefab") as GameObject;
			if (obj != null)
			{
				GameObject clone = Instantiate(obj) as GameObject;
				if (clone != null)
				{
					clone.transform.parent = mScreenHolder.transform;
					mFadeScreenScript = clone.GetComponent<FadeScreenScript>();
				}
			}
		}
	}

	//---------------------------------------

	/// <summary>
	/// クエストのIDのセッター
	/// </summary>
	/// <param name="id"></param>
	public void setQuestMastId(int id)
	{
		mPlayerStat.mStageID.setQuestMastID(id);
	}

	/// <summary>
	/// クエストのIDのゲッター
	/// </summary>
	/// <returns></returns>
	public int QuestMstID
    {
        get
        {
            return mPlayerStat.mStageID.QuestMstID;
        }
    }

	/// <summary>
	/// クエストのIDのセッター
	/// </summary>
	/// <param name="id"></param>
	public void setQuestNextId(int id)
	{
		mPlayerStat.mStageID.setQuestNextID(id);
	}

	/// <summary>
	/// クエストのIDのゲッター
	/// </summary>
	/// <returns></returns>
	public int QuestNxtID
    {
        get
        {
            return mPlayerStat.mStageID.QuestNxtID;
        }
    }

	/// <summary>
	/// クエストのカテゴリーのセッター
	/// </summary>
	public QuestDataList.Category mQuestCategory
	{
		get
		{
			return mPlayerStat.mStageID.mQuestCategory;
		}
		set
		{
			mPlayerStat.mStageID.mQuestCategory = value;
		}
	}

	/// <summary>
	/// クエストのカテゴリーのゲッター
	/// </summary>
	public PanelState._Stat mQuestCategoryPanelState
	{
		get
		{
			var state = PanelState._Stat._Quest;

			switch (mQuestCategory)
			{
			case QuestDataList.Category.Normal_Stage:
				state = PanelState._Stat._Quest;
				break;
			case QuestDataList.Category.Special_Stage:
				state = PanelState._Stat._QuestEvent;
				break;
			case QuestDataList.Category.Side_Stroy:
				state = PanelState._Stat._QuestSideStory;
				break;
			}

			return state;
		}
	}
	
	/// <summary>
	/// クエストステージのデータのURL用IDを登録する
	/// </summary>
	/// <param name="id"></param>
	public void setStageID(string id)
	{
		mPlayerStat.mStageID.setStageID(id);
	}

	/// <summary>
	/// クエストのバトルデータのIDのセッター
	/// </summary>
	/// <param name="user_data"></param>
	public void setBattleUserId(BattleUserData user_data)
    {
		mBattleOpponentData = new BattleOpponentData();
		mBattleOpponentData.setPlayerData(user_data);

		mPlayerStat.mStageID.setBattleUserId(
			user_data.PublicId
			, user_data.RevengeId
			, user_data.GuildHelpId
			, user_data.LeaderCardMasterId
			, user_data.WinPoint
			, user_data.LosePoint
			, user_data.WinMoney
			, user_data.LoseMoney
			, user_data.GuildHelpNum
			, user_data.BattleNum
			, user_data.BattleGrade	
			, user_data.TotalPower
			);

		BattleUserData.ResumeSave(user_data);

	}
	
	/// <summary>
	/// クエストのヘルパープレイヤーIDのセッター
	/// </summary>
	/// <param name="user_data"></param>
	public void setQuestHelperPlayerId(QuestHelperPlayerData user_data)
    {
		mPlayerStat.mStageID.setQuestHelperPublicId(user_data);
	}

	/// <summary>
	/// クエストステージのデータを念のため保存しておく
	/// </summary>
	/// <returns></returns>
	public string getStageID()
    {
        return mPlayerStat.mStageID.getStageID();
    }

	/// <summary>
	/// クエストステージのデータを念のため保存しておく
	/// </summary>
	/// <returns></returns>
	public int mStageNum
	{
		get
		{
			return mPlayerStat.mStageID.mStageNum;
		}
	}
	
	/// <summary>
	/// クエストステージのデータを念のため保存しておく
	/// </summary>
	/// <param name="id"></param>
	public void setAreaID(string id)
    {
        mPlayerStat.mStageID.setAreaID(id);
    }

	/// <summary>
	/// クエストステージのエリア文字列を取得する
	/// </summary>
	/// <returns></returns>
	public string getAreaID()
    {
        return mPlayerStat.mStageID.getAreaID();
    }

	/// <summary>
	/// クエストステージのエリア数値を取得する
	/// </summary>
	/// <returns></returns>
	public int getAreaIDNum()
	{
		return mPlayerStat.mStageID.getAreaIDNum();
	}

	/// <summary>
	/// クエストステージのデータを念のため保存しておく
	/// </summary>
	/// <param name="id"></param>
	public void setStepID(string id)
    {
		mPlayerStat.mStageID.setStepID(id);
    }

	/// <summary>
	/// クエストステージのデータを念のため保存しておく
	/// </summary>
	/// <param name="id"></param>
	public void setStepID(int id)
	{
		mPlayerStat.mStageID.setStepID(id);
	}

	/// <summary>
	/// クエストステージのステップ文字列を取得する
	/// </summary>
	/// <returns></returns>
	public string getStepID()
    {
        return mPlayerStat.mStageID.getStepID();
    }

	/// <summary>
	/// クエストステージのステップ数値を取得する
	/// </summary>
	/// <returns></returns>
	public int getStepIDNum()
	{
		return mPlayerStat.mStageID.getStepIDNum();
	}

	/// <summary>
	/// クエストステージのラストIDを取得する
	/// </summary>
	/// <returns></returns>
	public string getLastShotID()
    {
        return mPlayerStat.mStageID.getLastShotID();
    }

    /// <summary>
    /// ステージナンバーとエリア
    /// </summary>
    /// <returns></returns>
    public string getStageArea()
    {
        return getStageID() + getAreaID();
    }
	
	/// <summary>
	/// クエストステージのヘルパープレイヤーのIDを念のため保存しておく
	/// </summary>
	/// <returns></returns>
	public string getQuestHelperPlayerId()
    {
		return mPlayerStat.mStageID.getQuestHelperPublicId();
	}

	/// <summary>
	/// クエストステージのヘルパープレイヤーの情報を取得する
	/// </summary>
	/// <returns></returns>
	public CardData getQuestHelperPlayerCardData()
    {
		return mPlayerStat.mStageID.getQuestHelperCardData();
	}

	/// <summary>
	/// ゲームのモードを取得する
	/// </summary>
	/// <returns></returns>
	public StageID.MODE getGameMode()
    {
        return mPlayerStat.mStageID.mode;
    }
	
	/// <summary>
	/// ゲームのモードをセットする
	/// </summary>
	/// <param name="mode"></param>
	public void setGameMode(StageID.MODE mode)
    {
        mPlayerStat.mStageID.mode = mode;
    }

	/// <summary>
	/// ゲームのモードを文字列で取得する
	/// </summary>
	/// <returns></returns>
	public string getGameModeString()
    {
        return mPlayerStat.mStageID.mModeString;
    }

	/// <summary>
	/// 通常ゲームモードかどうか
	/// </summary>
	/// <returns></returns>
	public bool isNormalGameMode()
    {
        bool rc = true;

        if (getGameMode() == StageID.MODE.MODE_VS_BATTLE)
        {
            rc = false;
        }

        return rc;
    }

	/// <summary>
	/// ガイドラインを使用するかどうか
	/// </summary>
	/// <returns></returns>
	public bool isUseGuideLine()
    {
        return mPlayerStat.mStageID.isUseGuideLine();
    }


	/// <summary>
	/// 現在編成キャラクター数・キャラクター上限以下かどうか
	/// </summary>
	/// <returns></returns>
	public bool isMemberOver()
	{
		var bRet = false;
		var gangBox = mPlayerData.MaxGangBox;
		var max = mCardData.Length;
		var diff = max - gangBox;

		if (diff > 0)
		{
			bRet = true;
		}

		return bRet;
	}

	/// <summary>
	/// オープニングのプレハブの名前を取得する
	/// </summary>
	/// <returns></returns>
	public string mOpeningPrefab
	{
		get
		{
			return mPlayerStat.mStageID.mOpeningPrefab;
		}
		set
		{
			mPlayerStat.mStageID.mOpeningPrefab = value;
		}
	}
	
	/// <summary>
	/// ラストバトルかどうかを保存する
	/// </summary>
	public bool isLastBattle
	{
		get
		{
			return mPlayerStat.isLastBattle;
		}
		set
		{
			mPlayerStat.isLastBattle = value;
		}
	}

	/// <summary>
	/// クリア情報
	/// </summary>
	public StageID.ClearState mClearState
	{
		get
		{
			return mPlayerStat.mStageID.mClearState;
		}
        set
        {
            mPlayerStat.mStageID.mClearState = value;
        }
	}

    //ゲームシーン応答
    public bool isGameStart()
    {
        return mIsGameStart;
    }
    public void GameStart(bool isStart)
    {
        mIsGameStart = isStart;
    }
    public bool isGameClear()
    {
        return mIsGameClear;
    }
    public void GameClear(bool isClear)
    {
        mIsGameClear = isClear;
    }
	public bool isPause()
	{
		return mIsPause;
	}
	public void setPause(bool isPause)
	{
		mIsPause = isPause;
	}

    //コンボ
    public void setCombo(int combo)
    {
        mCombo = combo;
    }
    public int getCombo()
    {
        return mCombo;
    }

    public bool IsMaintenance
    {
        get
        {
            if (mSystemData == null) return false;
            return mSystemData.IsMaintenance;
        }
    }

    public bool IsUpdateGameVersion
    {
        get
        {
            if (mSystemData == null) return false;
            return mSystemData.UpdateGameVersion;
        }

    }

    public string GetMaintenanceURL(string data)
    {
        return MonoBehaviourSingleton<ServerManager>.GetInstance().BaseUrl + "maintenance/disp/"+ data;
    }

    public string GetGameVersionURL(string data)
    {
        return MonoBehaviourSingleton<ServerManager>.GetInstance().BaseUrl + "gameversion/Update/" + data;
    }


    public bool IsNameInput
    {
        get
        {
            if (mPlayerData == null || String.IsNullOrEmpty(mPlayerData.Name)) return false;
            return mPlayerData.Name.Length > 0;
        }
    }

    public bool IsStartStat
    {
        get
        {
            if (mPlayerData == null || mPlayerData.sId == null) return false;
            return mPlayerData.sId.Length > 0;
        }
    }

    /// <summary>
    /// 通信に必要なインスタンスを作れる所は作る
    /// </summary>
    /// <param name="_session"></param>
    public void NetworkInit(SessionKey _session)
    {
        instance.mSession = new SessionData(_session); ;
        instance.mPlayerData = new UserAccountData(_session);
        instance.mSystemData = new SystemInitData(_session);
        instance.mTutorialSceneList = new TutorialSceneList();
    }

    /// <summary>
    /// プレイヤーデータからプレイヤーの情報を保存する
    /// </summary>
    public void initPlayerStat()
    {
        //リザルト
        mPlayerStat.initStatus();
        //編成オブジェクトのステータス更新
        mMemberData.init();
        mGuildBounusParam.UpdateBounus(ref mMemberData);
        mMemberData.calc();

        instance.playTime = 0;
    }


    /// <summary>
    /// メンバーチェンジ
    /// </summary>
    /// <param name="deckID"></param>
    public void setMember(int deckID)
    {
		if (mMemberData == null)
		{
			mMemberData = new _Member.MemberData();
		}

        Deck dk = mUserDeck[deckID];
        for (int i = 0, m = dk.total; i < m; i++)
        {
            mMemberData.mMainMember[i].mCardData = dk._cardData[i];
        }
        for (int i = 0, m = dk.subTotal; i < m; i++)
        {
            mMemberData.mSubMember[i].mCardData = dk._cardDataSub[i];
        }

        mMemberData.init();
        mGuildBounusParam.UpdateBounus(ref mMemberData);
        mMemberData.calc();
    }

    /// <summary>
    /// ユーザーデータを使用してデッキ情報を更新する
    /// </summary>
    public void SetUserDeck(bool battle)
    {
        #region UserDeck 宣言およびインスタンスの作成
        if (mUserDeck == null) mUserDeck = new UserDeck(); 
        #endregion

        // データを設定
        if (mPlayerData != null)
        {
            // データを初期化
            mUserDeck.init(mPlayerData.DeckMaxNum);

            for (int i = 0; i < mPlayerData.DeckMaxNum; i++)
            {
                if (battle)
                {
                    mUserDeck.updateDatas(i, GetDeckMainCardData(i), GetDeckSubCardData(i), null);
                }
                else
                {
                    mUserDeck.updateDatas(i, GetDeckMainCardData(i), GetDeckSubCardData(i), getQuestHelperPlayerCardData());
                }
            }

            // 現在のデッキ設定
			setMember(mPlayerData.CurrentDeck);
        }
    }

    /// <summary>
    /// デッキデータを更新
    /// </summary>
    /// <param name="deck_index"></param>
    /// <param name="main_cards"></param>
    /// <param name="sub_cards"></param>
    public void updateDeckData(int deck_index, CardData[] main_cards, CardData[] sub_cards)
    {
        mUserDeck_.updateDatas(deck_index, main_cards, sub_cards, null);
        setMember(deck_index);
    }

    /// <summary>
    /// カード情報の取得
    /// </summary>
    /// <param name="card_id"></param>
    /// <returns></returns>
    public CardData GetCardData(string card_id)
    {
        foreach (CardData data in mCardData)
        {
            if (data.mUniqueID.Equals(card_id))
            {
                return data;
            }
        }
        AppDebug.LogError("Card:not find card data[" + card_id + "]");
        return null;
    }

	/// <summary>
	/// デッキに登録されているメインカードの情報を取得
	/// </summary>
	/// <param name="deck_index"></param>
	/// <returns></returns>
	public CardData[] GetDeckMainCardData(int deck_index)
    {
        return mDeckData[deck_index].GetDeckMain(mCardData);
    }
	/// <summary>
	/// デッキに登録されているサブカードの情報を取得
	/// </summary>
	/// <param name="deck_index"></param>
	/// <returns></returns>
	public CardData[] GetDeckSubCardData(int deck_index)
    {
        return mDeckData[deck_index].GetDeckSuppport(mCardData);
    }

	/// <summary>
	/// デッキに登録されているメイン数
	/// </summary>
	/// <param name="deck_index"></param>
	/// <returns></returns>
	public int GetDeckMainCardNum(int deck_index)
    {
        return mDeckData[deck_index].DeckMainNum; 
    }
	/// <summary>
	/// デッキに登録されているサブカード数
	/// </summary>
	/// <param name="deck_index"></param>
	/// <returns></returns>
	public int GetDeckSubCardNum(int deck_index)
    {
        return mDeckData[deck_index].DeckSuppportNum; 
    }
	/// <summary>
	/// デッキに登録されているサポートカードで装備可能な数
	/// </summary>
	/// <param name="deck_index"></param>
	/// <returns></returns>
	public int GetDeckSubCardEnableNum(int deck_index)
    {
        return mDeckData[deck_index].DeckSuppportEnableNum; 
    }


    public float convertX(float _x)
    {
        return mResolutionParam.convertX(_x);
    }
    public float convertY(float _y)
    {
        return mResolutionParam.convertY(_y);
    }
	public Vector2 convertPos(Vector2 _p)
    {
        return mResolutionParam.convertPos(_p);
    }

    /// <summary>
    /// Screenと下地画像で定義されたRECTをUnity画面のRECTに変換する
    /// </summary>
    /// <param name="r"></param>
    /// <returns></returns>
    public Rect convertRect(Rect r)
    {
        r.x = r.x - 320f;
        r.y = r.y - mResolutionParam.resolution;

        Vector2 convertLeftTop = new Vector2(r.center.x - (r.width * 0.5f), r.center.y - (r.height * 0.5f));
        Vector2 convertRightBottom = new Vector2(r.center.x + (r.width * 0.5f), r.center.y + (r.height * 0.5f));
        AppDebug.Log(convertLeftTop.ToString());
        AppDebug.Log(convertRightBottom.ToString());

        convertLeftTop = convertPos(convertLeftTop);
        convertRightBottom = convertPos(convertRightBottom);

        AppDebug.Log(convertLeftTop.ToString());
        AppDebug.Log(convertRightBottom.ToString());

        return new Rect(convertLeftTop.x, convertLeftTop.y, convertRightBottom.x - convertLeftTop.x, convertRightBottom.y - convertLeftTop.y);
    }

	/// <summary>
	/// スクリーンのRECTを取得する
	/// </summary>
	/// <returns></returns>
	public Rect getScreenRect()
    {
        return mResolutionParam.getScreenRect();
    }

	/// <summary>
	/// カメラのオーソグラフィックサイズ
	/// </summary>
	/// <returns></returns>
	public float getOrthographicSize()
    {
        return mResolutionParam.orthographicSize;
    }

    /// <summary>
    /// ユーザーデータの更新
    /// </summary>
    public void UpdatePlayerDataFromJson(Hashtable rjsonHash)
    {
        if (rjsonHash.ContainsKey("user_data"))
        {
            Hashtable ht = rjsonHash["user_data"] as Hashtable;
            if (ht != null)
            {
                UserAccountData.ConvertFromJson(ref mPlayerData, ht);
                mTutorialSceneList.FromJson(ht);
            }
        }

        UpdateGuildBounusFromJson(rjsonHash);
    }

    public void ExecuteCardCommandFromJson(Hashtable rjsonHash)
    {
        Hashtable card_command = rjsonHash["card_command"] as Hashtable;
        if (card_command == null)
        {
            return;
        }

        // カード消去
        if (card_command["delList"] != null)
        {
            Hashtable delList = card_command["delList"] as Hashtable;
            DelCardData(delList);
        }

        // カード追加
        if (card_command["addList"] != null)
        {
            ArrayList addList = card_command["addList"] as ArrayList;
            AddCardData(addList);
        }
    }

    /// <summary>
    /// カードを追加
    /// </summary>
    /// <param name="cardArray"></param>
    public void AddCardData(ArrayList cardArray)
    {
        if (cardArray == null)
        {
            return;
        }

        int orgLen = mCardData.Length;
        int addLen = cardArray.Count;

        if (addLen == 0)
        {
            return;
        }

        CardData[] cardData = new CardData[orgLen + addLen];

        // メモリ展開
        for (int i = 0;i < orgLen;i++)
        {
            cardData[i] = mCardData[i];
        }

        // メモリ追加
        for (int i = orgLen;i < orgLen + addLen;i++)
        {
            int idx = i - orgLen;
            CardData tmpCardData = new CardData();
            CardData.ConvertFromJason(ref tmpCardData, RebuildCardDataHash(cardArray[idx] as ArrayList));
            cardData[i] = tmpCardData;
        }
        
        mCardData = cardData;
    }

	/// <summary>
	/// カードを削除
	/// </summary>
	/// <param name="cardDataIds"></param>
	public void DelCardData(Hashtable cardDataIds)
    {
        if (cardDataIds == null)
        {
            return;
        }

        int orgLen = mCardData.Length;
        int delLen = cardDataIds.Count;

        if (delLen == 0)
        {
            return;
        }

        CardData[] cardData = new CardData[orgLen - delLen];

        // カード情報のセットアップ
        int addCnt = 0;
        for (int i = 0; i < orgLen; i++)
        {
            string cardDataId = mCardData[i].mUniqueID;

            // 削除対象かチェック
            if(cardDataIds[cardDataId] != null)
            {
                continue;
            }
            cardData[addCnt++] = mCardData[i];
        }

        mCardData = cardData;
    }

    /// <summary>
    /// ユーザーのカードデータを更新
    /// </summary>
    public void UpdateCardDataFromJsonOld(Hashtable rjsonHash)
    {
        ArrayList cdList = rjsonHash["card_data"] as ArrayList;
        if (cdList != null)
        {
            int cdLength = cdList.Count;
            mCardData = new CardData[cdLength];
            for (int i = 0; i < cdLength; i++)
            {
                CardData cd = new CardData();
                Hashtable ht = cdList[i] as Hashtable;
                CardData.ConvertFromJason(ref cd, ht);
                mCardData[i] = cd;
            }
        }
    }

    private Hashtable RebuildCardDataHash(ArrayList cardDataArray)
    {
        string[] cardKeyArray = new string[]{
            "card_data_id",
            "card_mst_id",
            "kizuna_point",
            "exp",
            "protected",
            "skill"
        };

        string[] skillKeyArray = new string[]{
            "skill_mst_id",
            "exp"
        };
        Hashtable cardMstList = mCardMstList;
        Hashtable skillMstList = mSkillMstList;
        Hashtable skillParamList = mSkillParamList;
        ArrayList dataArray = cardDataArray;
        int keyMax = dataArray.Count;
        Hashtable cardData = new Hashtable();
        // mapを展開
        for (int i = 0; i < keyMax; i++)
        {
            string keyName = cardKeyArray[i];
            if (keyName != "skill")
            {
                cardData[keyName] = Convert.ToInt32(dataArray[i]).ToString();
            }
            else
            {
                cardData[keyName] = dataArray[i];
            }
        }

        // カードマスターをセットアップ
        string mstId = cardData["card_mst_id"] as string;
        Hashtable cardMst = cardMstList[mstId] as Hashtable;
        if (cardMst == null)
        {
            AppDebug.LogError("card master not found (card_mst_id):" + mstId.ToString());
        }
        // 不足しているmaster情報を展開
        foreach (string key in cardMst.Keys)
        {
            cardData[key] = cardMst[key];
        }

        // 経験値からレベル計算
        int exp = int.Parse(cardData["exp"] as string);
        int lv = GetCardLevel(exp);
        cardData["lv"] = lv.ToString();

        // HPパラ
        int life = int.Parse(cardData["life"] as string);
        cardData["life"] = CalcUpedValue(life, lv).ToString();

        // ATKパラ
        int offence = int.Parse(cardData["offence"] as string);
        cardData["offence"] = CalcUpedValue(offence, lv).ToString();

        // DEFパラ
        int defence = int.Parse(cardData["defence"] as string);
        cardData["defence"] = CalcUpedValue(defence, lv).ToString();

        // 次のレベルに必要な経験値
        int maxLv = int.Parse(cardData["max_lv"] as string);
        if (lv >= maxLv)
        {
            cardData["to_next_exp"] = "-1";
        }
        else
        {
            cardData["to_next_exp"] = GetCardNextLevelExp(lv).ToString();
        }


        // 前のレベルに必要な経験値
        cardData["prev_level_exp"] = GetCardNextLevelExp(lv - 1).ToString();

        // 売却額を計算
        int cost = int.Parse(cardData["cost"] as string);
        int rarity = GetRarity(int.Parse(cardData["rarity"] as string));
        int sell_price = GetSellPrice(rarity, cost);
        cardData["sell_price"] = sell_price.ToString();

        // 合成で得られる経験値を計算
        cardData["fusion_exp"] = GetFusionExp(rarity, lv, cost);

        // 強化時の基礎費用
        cardData["fusion_base_price"] = GetFusionBasePrice(lv);

        // スキル情報を更新
        ArrayList skill = cardData["skill"] as ArrayList;
        int skillLength = skill.Count;
        for (int i = 0;i < skillLength; i++)
        {
            ArrayList skillArray = skill[i] as ArrayList;
            
            if(skillArray == null){
                continue;
            }

            int skillAry = skillArray.Count;
            Hashtable skillTable = new Hashtable();
            // 配列版のスキルデータからマップに置き直す
            for (int j = 0;j < skillAry;j++)
            {
                string keyName = skillKeyArray[j];
                skillTable[keyName] = Convert.ToInt32(skillArray[j]).ToString();
            }

            string skillMstId = skillTable["skill_mst_id"] as string;

            Hashtable skillMst = skillMstList[skillMstId] as Hashtable;
            foreach (string key in skillMst.Keys)
            {
                skillTable[key] = skillMst[key];
            }

            int skillExp = int.Parse(skillTable["exp"] as string);
            int skillLv = GetSkillLevel(skillExp, rarity);
            string skillLvStr = skillLv.ToString();
            string paramSkillKey = skillMstId + "_" + skillLvStr;

            Hashtable skillParam = skillParamList[paramSkillKey] as Hashtable;

            foreach (string key in skillParam.Keys)
            {
                skillTable[key] = skillParam[key];
            }

            skillTable["lv"] = skillLv.ToString();
            skillTable["to_next_exp"] = GetNextSkillLevelExp(skillLv, rarity).ToString();
            skillTable["prev_level_exp"] = GetNextSkillLevelExp(skillLv - 1, rarity).ToString();

            skill[i] = skillTable;
        }

        return cardData;
    }

    public void UpdateCardDataFromJson(Hashtable rjsonHash)
    {
        Hashtable card_data_s = rjsonHash["card_data_s"] as Hashtable;
        if (card_data_s != null)
        {
            ArrayList card_data_array = card_data_s["card_data_list"] as ArrayList;
            int cardLength = card_data_array.Count;
            mCardData = new CardData[cardLength];
            for (int i = 0; i < cardLength; i++)
            {
                CardData data = new CardData();
                CardData.ConvertFromJason(ref data, RebuildCardDataHash(card_data_array[i] as ArrayList));
                mCardData[i] = data;
            }
        }
    }

    public void UpdateDeckDataFromJson(Hashtable rjsonHash)
    {
        ArrayList deck_data = rjsonHash["deck_data"] as ArrayList;
        if (deck_data != null)
        {
            int deckLength = deck_data.Count;
            mDeckData = new DeckData[deckLength];
            for (int i = 0; i < deckLength; i++)
            {
                DeckData data = new DeckData();
                ArrayList deck_array = deck_data[i] as ArrayList;
                Hashtable table = new Hashtable();
                for (int j = 0; j < 50; j++)
                {
                    string key;
                    if (j < 5)
                    {
                        key = "main_card_id_" + j.ToString();
                    }
                    else
                    {
                        key = "sub_card_id_" + (j-5).ToString();

                    }
                    table[key] = deck_array[j];
                }
                table["deck_index"] = i.ToString();
                DeckData.ConvertFromJson(ref data, table);
                mDeckData[i] = data;
            }
        }
    }

    public void UpdateAssetDataFromJson(Hashtable rjsonHash)
    {
        ArrayList array = rjsonHash["asset_data"] as ArrayList;
        if (array != null)
        {
            int arLength = array.Count;
            mItemAssetData = new ItemAssetData[arLength];

            for (int i = 0; i < arLength; i++)
            {
                mItemAssetData[i] = new ItemAssetData();
                Hashtable ht = array[i] as Hashtable;
                ItemAssetData.SetData(ht, ref mItemAssetData[i]);

                // マージ(新しい時間間隔回復数を取得する為)
                ItemAssetMstData mst = GetAssetMst(mItemAssetData[i].mAssetTypeID, mItemAssetData[i].mCountGroup);

                mItemAssetData[i].marge(mst);
            }
        }
    }
    public bool UpdateAssetMstFromJson(Hashtable rjsonHash)
    {
        ArrayList array = rjsonHash["asset_mst_data"] as ArrayList;
        if (array != null)
        {
            int arLength = array.Count;
            mItemAssetMstData = new ItemAssetMstData[arLength];

            for (int i = 0; i < arLength; i++)
            {
                mItemAssetMstData[i] = new ItemAssetMstData();
                Hashtable ht = array[i] as Hashtable;
                ItemAssetMstData.SetData(ht, ref mItemAssetMstData[i]);
            }
            return true;
        }
        return false;
    }

    public bool UpdateLvMasterFromJson(Hashtable rjsonHash)
    {
        ArrayList array = rjsonHash["user_lv_mst"] as ArrayList;
        if (array != null)
        {
            int arLength = array.Count;
            mLevelMst = new LevelMst[arLength];

            for (int i = 0; i < arLength; i++)
            {
                mLevelMst[i] = new LevelMst();
                Hashtable ht = array[i] as Hashtable;
                mLevelMst[i].mLv = ht.ContainsKey("lv") ? int.Parse(ht["lv"] as string) : 1;
                mLevelMst[i].mExp = ht.ContainsKey("exp") ? int.Parse(ht["exp"] as string) : 0;
                
            }
            return true;
        }
        return false;
    }

    public bool UpdateLocalRegionMasterFromJson(Hashtable rjsonHash)
    {
        ArrayList array = rjsonHash["local_region_mst"] as ArrayList;
        if (array != null)
        {
            int arLength = array.Count;
            mLocalRegionMst = new LocalRegionMst[arLength];

            for (int i = 0; i < arLength; i++)
            {
                mLocalRegionMst[i] = new LocalRegionMst();
                Hashtable ht = array[i] as Hashtable;
                mLocalRegionMst[i].mId = int.Parse(ht["local_region_id"] as string);
                mLocalRegionMst[i].mName = ht["name"] as string;
            }
            return true;
        }
        return false;
    }

	public bool UpdateBattleGradeMasterFromJson(Hashtable rjsonHash)
	{
		mBattleGradeMaster = new BattleGradeMaster();
		return BattleGradeMaster.ConvertFromJson(ref mBattleGradeMaster, rjsonHash);
	}

    public void UpdateCardMstFromJson(Hashtable rjsonHash)
    {
        //json分解
        ArrayList keyList = rjsonHash["key_list"] as ArrayList;
        Hashtable cardList = rjsonHash["card_mst_list"] as Hashtable;
        Hashtable crdMstList = new Hashtable();

        int keyMax = keyList.Count;

        // mapを展開
        foreach (var crdKey in cardList.Keys)
        {
            Hashtable crdm = new Hashtable();
            ArrayList crdData = cardList[crdKey] as ArrayList;

            for (var i = 0; i < keyMax; i++)
            {
                string keyName = keyList[i] as string;
                crdm[keyName] = crdData[i];
            }

            crdMstList[crdKey] = crdm;
        }

        // カードマスター を更新
        mCardMstList = crdMstList;




        //スキルマスターの変更
        //json分解
        ArrayList skillKeyList = rjsonHash["skill_key_list"] as ArrayList;
        Hashtable skillList = rjsonHash["skill_mst_list"] as Hashtable;
        Hashtable sklMstList = new Hashtable();
        keyMax = skillKeyList.Count;

        // mapを展開
        foreach (var sklKey in skillList.Keys)
        {
            Hashtable sklm = new Hashtable();
            ArrayList sklData = skillList[sklKey] as ArrayList;
            for (int i = 0; i < keyMax; i++)
            {
                string keyName = skillKeyList[i] as string;
                
                sklm[keyName] = sklData[i];
            }
            sklMstList[sklKey] = sklm;
        }

        // スキルマスター を更新
        mSkillMstList = sklMstList;

        //スキルパラメータマスターの変更
        //json分解
        ArrayList skillParamKeyList = rjsonHash["skill_param_key_list"] as ArrayList;
        Hashtable skillParamList = rjsonHash["skill_param_list"] as Hashtable;
        Hashtable sklParamMstList = new Hashtable();
        keyMax = skillParamKeyList.Count;

        // mapを展開
        foreach (var sklParamKey in skillParamList.Keys)
        {
            Hashtable sklm = new Hashtable();
            ArrayList sklParamData = skillParamList[sklParamKey] as ArrayList;
            for (int i = 0; i < keyMax; i++)
            {
                string keyName = skillParamKeyList[i] as string;
                sklm[keyName] = sklParamData[i];
            }
            sklParamMstList[sklParamKey] = sklm;
        }

        // スキルパラメーターマスターを更新
        mSkillParamList = sklParamMstList;
    }
	/// <summary>
	/// ゲームシーン用パラメーター計算
	/// </summary>
	/// <param name="baseValue"></param>
	/// <param name="level"></param>
	/// <returns></returns>
	private int CalcUpedValue(int baseValue, int level)
    {
        if (level == 1)
        {
            level = 0;
        }

        double calcValue = baseValue * (1 + (level * 0.012));
        int rc = (int)System.Math.Ceiling((System.Math.Floor(calcValue * 10)) / 10);

        return rc;
    }

    public void UpdateBattleRankingCurrentTopFromJson(Hashtable rjsonHash)
    {
        if (rjsonHash.ContainsKey("battle_ranking_current_top"))
        {
            ArrayList main_cards = rjsonHash["battle_ranking_current_top"] as ArrayList;
            if (main_cards != null)
            {
                int cnt = main_cards.Count;
				mBattleRankingCurrentTopData = new BattleRankingUserListData[cnt];
                string[] keys = {
                    "user_name",
                    "image",
                    "guild",
					"pt",
                    "order",
                    "me"
                };
                int length = keys.Length;
                for (int i = 0; i < cnt; i++)
                {
					mBattleRankingCurrentTopData[i] = new BattleRankingUserListData();
                    Hashtable ht = new Hashtable();
                    ArrayList data = main_cards[i] as ArrayList;
                    for (int j = 0; j < length; j++)
                    {
                        string key = keys[j];
                        ht[key] = data[j];
                    }
					BattleRankingUserListData.SetData(ht, ref mBattleRankingCurrentTopData[i]);
                }
            }
        }
    }

    /// <summary>
    /// ギルドボーナスの更新
    /// </summary>
    /// <param name="rjsonHash"></param>
    public void UpdateGuildBounusFromJson(Hashtable rjsonHash)
    {
        GuildBounusParam.ConvertFromJson(ref mGuildBounusParam, ref mMemberData, rjsonHash);
    }

    /// <summary>
    /// ドロップアイテムデータの更新
    /// </summary>
    /// <param name="rjsonHash"></param>
    public void UpdateQuestDropItemData(Hashtable rjsonHash)
    {
        mQuestDropData = QuestDropItemData.ConvertFromJson(rjsonHash);
    }

    // ASSET の個数を取得
    public int GetAssetCount(CountGroup countGroup)
    {
        ItemAssetData assetData = GetAssetDataByCountGroup(countGroup);

        if (assetData != null)
        {
            return assetData.mCount;
        }

        return 0;
    }
	/// <summary>
	/// リトライが可能かどうか
	/// </summary>
	/// <returns></returns>
	public bool canContinue()
    {
        bool rc = false;
        int count = GetAssetCount(CountGroup.GOLD_SKULL);
        if (count > 0)
        {
            rc = true;
        }

        return rc;
    }

    // ASSET アイテムデータ取得
    public ItemAssetData GetAssetDataByCountGroup(CountGroup countGroup)
    {
        int max = mItemAssetData.Length;
        for (int i = 0; i < max; i++)
        {
            if (mItemAssetData[i].mCountGroup == (int)countGroup)
            {
                return mItemAssetData[i];
            }
        }

        return null;
    }

    // countGroupからAssetMstを取得
    public ItemAssetMstData GetAssetMstByCountGroup(CountGroup countGroup)
    {
        int max = mItemAssetMstData.Length;
        for (int i = 0; i < max; i++)
        {
            if (mItemAssetMstData[i].mCountGroup == (int)countGroup)
            {
                return mItemAssetMstData[i];
            }
        }

        AppDebug.LogError("not found:" + countGroup.ToString());

        return null;
    }

    // AssetTypeIDからAssetMstを取得
    public ItemAssetMstData GetAssetMstByAssetTypeId(AssetTypeID asset_type_id)
    {
        int max = mItemAssetMstData.Length;
        for (int i = 0; i < max; i++)
        {
            if (mItemAssetMstData[i].mAssetTypeID == asset_type_id)
            {
                return mItemAssetMstData[i];
            }
        }

        AppDebug.LogError("not found:" + asset_type_id.ToString());

        return null;
    }
	
	public LocalRegionMst GetLocalReagionData(int reagion_id)
	{
        foreach (LocalRegionMst data in mLocalRegionMst)
        {
			if (data.mId == reagion_id)
            {
                return data;
            }
		}

		AppDebug.LogError("not found:" + reagion_id.ToString());

		return mLocalRegionMst[0];
	}

    /// <summary>
    /// 現在のプレイヤーデータを記録しておく
    /// </summary>
    public void RecordPlayerData()
    {
        mPlayerDataOld = new UserAccountData(mPlayerData);
    }

    /// <summary>
    /// 行動前にスタミナ値を確認して行動できるかどうか
    /// </summary>
    /// <returns></returns>
    public bool canStartCurrentQuestByStamina()
    {
        if (!ServerManager.IsInstance())
        {
            // ServerManagerが無いなら常にtrue
            return true;
        }

        if (mQuestDataList == null)
        {
            return true;
        }
        var data = GetQuestAreaData(mQuestCategory,QuestMstID);
        if (data != null)
        {
            if (mPlayerData.GetCurrentStamina(mSystemData.StaminaRecoveryTime) >= data.mStamina)
            {
                return true;
            }
            return false;
        }

        AppDebug.LogError("Qest:not find select data[" + getStageArea() + "]");
        return false;
    }

    // ステージデータ取得
    public QuestStageData GetQuestStageData(QuestDataList.Category category, int id){
        if (mQuestDataList == null){
            // データ無いです
            return null;
        }

        foreach (var stage in mQuestDataList.mQuestCategoryDataList[(int)category].mQuestStageData)
        {
            if (stage.mID == id)
            {
                return stage;
            }
        }

        AppDebug.LogError("[Quest]:stage not found : [" + category.ToString() + "][" + id.ToString() + "]");
        return null;
    }

    // エリアデータ取得
    public QuestAreaData GetQuestAreaData(QuestDataList.Category category, int questName){
        if (mQuestDataList == null){
            // データ無いです
            return null;
        }

        if(mQuestDataList.mQuestCategoryDataList == null)
        {
            return null;
        }

        foreach (var area in mQuestDataList.mQuestCategoryDataList[(int)category].mQuestAreaData)
        {
            if (area.mQuestName == questName)
            {
                QuestStageEventData dat = mQuestDataList.mQuestStageEventDataList.GetData(area.mChapter);
                if (dat != null)
                {
                    if (dat.EventType == 4)
                    {
                        float hard_rate = dat.Param0 / 100.0f;
                        int total_stamina = area.mStamina;
                        QuestAreaData tmp_clone_area = new QuestAreaData();
                        tmp_clone_area.CopyTo(area);
                        tmp_clone_area.SetEventStamina(Mathf.CeilToInt(total_stamina * hard_rate));
                        return tmp_clone_area;
                    }
                }
                return area;
            }
        }

        AppDebug.LogError("[Quest]:area not found : [" + category.ToString() + "][" + questName.ToString() + "]");
        return null;
    }
    
    /// <summary>
    /// クエスト公開フラグの更新
    /// </summary>
    /// <param name="rjsonHash"></param>
    public void UpdateQuestArea(Hashtable rjsonHash)
    {
		if (rjsonHash.ContainsKey ("quest_info")) {

            Dictionary<int, int> isOpenList = new Dictionary<int, int>();
            Dictionary<int, int> isNewList = new Dictionary<int, int>();
			ArrayList questInfoArray = rjsonHash ["quest_info"] as ArrayList;

            foreach (var area in mQuestDataList.mQuestCategoryDataList[(int)mQuestCategory].mQuestAreaData)
            {
                for (int i = 0; i < questInfoArray.Count; i++)
                {
				    Hashtable questInfo = questInfoArray[i] as Hashtable;

				    var tempQuestAreaData = new QuestAreaData();
				    QuestAreaData.ConvertFromJson (questInfo, ref tempQuestAreaData);

                    if (area.mQuestName == tempQuestAreaData.mQuestName)
                    {
                        // エリアのユーザーデータをコピー
                        area.copyUserData(tempQuestAreaData);

                        // ステージの開始情報を更新
                        if (tempQuestAreaData.mIsOpen != 0 && isOpenList.ContainsKey(area.mChapter) == false)
                        {
                            isOpenList.Add(area.mChapter, 1);
                        }

						// ステージのNEW情報を更新
						if (tempQuestAreaData.mIsNew != 0 && isNewList.ContainsKey(area.mChapter) == false)
                        {
                            isNewList.Add(area.mChapter, 1);
						}
                    }
                }
            }

            foreach (var stage in mQuestDataList.mQuestCategoryDataList[(int)mQuestCategory].mQuestStageData)
            {
                if (isOpenList.ContainsKey(stage.mID))
                {
                    stage.mIsOpen = 1;
                }
                if (isNewList.ContainsKey(stage.mID))
                {
                    stage.mIsNew = 1;
                }
                else
                {
                    stage.mIsNew = 0;
                }
            }
        }
    }
 
    /// <summary>
    /// 探索終了情報を仮保存する
    /// </summary>
    public void UpdateQuestFinishData()
    {
        StageID.MODE gamemode = getGameMode();

		switch(gamemode)
		{
		case StageID.MODE.MODE_SOLO:
			if (mQuestFinishData == null)
			{
				AppDebug.LogError("[Quest]:not create QuestFinishData!!");
				break;
			}

			DeckStatus ds = DeckStatus.GetByMemberData(mPlayerData.CurrentDeck);

			mQuestFinishData.Copy(mPlayerStat, mStatRecord, ds);
		    break;
		}

    }
	
	
	/// <summary>
	/// バトル行動前にチケットを確認して行動できるかどうか
	/// </summary>
	/// <returns></returns>
	public bool canStartBattleByTicket()
	{
        // ServerManagerが無いなら常にtrue
        if (!ServerManager.IsInstance())
        {
            return true;
        }
		

		//無料フラグが立っていたら何回でもtrueを返す
		if (mBattleSystemData.FreeBattle)
		{
			return true;
		}

		int ticket_num = GetAssetCount(CountGroup.BATTLE_TICKET);

		if (ticket_num > 0)
		{
			return true;
		}

		return false;
	}



	/// <summary>
	/// バトルシステム関係の情報の取得
	/// </summary>
	/// <param name="rjsonHash"></param>
	public void updateBattleSystemData(Hashtable rjsonHash)
	{
		mBattleSystemData = new BattleSystemData();
		BattleSystemData.ConvertFromJson(ref mBattleSystemData, rjsonHash);
	}
	/// <summary>
	/// バトルのデータの取得
	/// </summary>
	/// <param name="rjsonHash"></param>
	public void setBattleData(Hashtable rjsonHash)
	{
		mBattleStageData = new BattleStageData();
		BattleStageData.ConvertFromJson(ref mBattleStageData, rjsonHash);

		setBattleStage(mBattleStageData);
		PlayerPrefs.SetInt("BT_StageId",mBattleStageData.LocationId);

		BattleOpponentData.ConvertFromJson(ref mBattleOpponentData, rjsonHash);

	}
	/// <summary>
	/// バトルのレジュームデータの取得
	/// </summary>
	/// <param name="rjsonHash"></param>
	public void setBattleResumeData(Hashtable rjsonHash)
	{
		mBattleStageData = new BattleStageData();
		BattleStageData.ConvertFromJson(ref mBattleStageData, rjsonHash);

		setBattleStage(mBattleStageData);


		mBattleOpponentData = new BattleOpponentData();
		BattleOpponentData.DeckResumeLoad(ref mBattleOpponentData);
		if (mBattleOpponentData.PlayerData == null)
		{
			//プレイヤーデータのほうで不具合が起こっていたらもう一回読みにいく
			BattleUserData temp_data = new BattleUserData(mSession);
			BattleUserData.ResumeLoad(ref temp_data);
			mBattleOpponentData.setPlayerData(temp_data);
		}
	}
	/// <summary>
	/// バトル用ステージデータをセット
	/// </summary>
	public void setBattleStage(BattleStageData data)
	{
		setStageID(data.StageNameId);
		setAreaID(data.AreaNameId);
		setStepID(data.StepNameId);

		AppDebug.Log(data.StageNameId);
		AppDebug.Log(data.AreaNameId);
		AppDebug.Log(data.StepNameId);
	}

	/// <summary>
	/// チュートリアルの終了通信
	/// </summary>
	public void SampleEndTurorial(ServerModule again_request)
	{
        TutorialEndRequest _requestData = new TutorialEndRequest(mSession);
        _requestData.Copy(mPlayerData);
        Hashtable retReqHash = new Hashtable();
        JsonConverter.ToJsonFiled(_requestData, ref retReqHash);
        retReqHash = SessionData.SetMasterVersion(retReqHash);
        string _send_msg = NetworkSecurity.JsonEncode(retReqHash, Ralnezo.Security.Mode.X_OR);
		ServerModule module = again_request;
        if (module == null)
        {
            module = new ServerModule("updateTutorial/" + _send_msg);
        }
        module.SetCallBackOnLoadEnd((m) =>
        {
            var s_module = m as ServerModule;
            if (s_module != null)
            {
                if (s_module.Request.exception != null || ServerModule.isSuccess(s_module) == false)
                {
                    {
                        // OKが押された
                        CommonDialog.GetInstance().SetButton0_CallBack(() =>
                        {
                            CommonDialog.GetInstance().SetNextCallBack(() =>
                            {
                                //もう一回同じリクエストを投げる
                                instance.SampleEndTurorial(module);
                            });

                            return -1;
                        });
                        CommonDialog.GetInstance().SetButton1_CallBack(() =>
                        {
                            CommonDialog.GetInstance().SetNextCallBack(() =>
                            {
                                //リスタートしてもう一回リクエストを投げる
                                instance.sceneControllerScript.rebootGame();
                            });

                            return -1;
                        });
                        CommonDialog.GetInstance().Show(1);
                    }
                }
                else
                {
                    string serverRet = s_module.Request.response.Text;

                    AppDebug.Log(serverRet);

                    string jsonString = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, serverRet);


                    AppDebug.Log(jsonString);

                    Hashtable resJson = Dorbetor.NewJSON.JsonDecode(jsonString) as Hashtable;
                    JsonConverter.FromJson<UserAccountData>(resJson, ref instance.mPlayerData);
                }
            }

            return true;
        });
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
	}
    
    /// <summary>
    /// 画面自体の調整関わり関数
    /// </summary>
    /// <param name="_uiroot"></param>
    /// <param name="_camera"></param>
    /// <param name="_resolutionRoot"></param>
    /// <returns></returns>
    public resolutionParam FitScreen(UIRoot _uiroot,Camera _camera, Transform _resolutionRoot)
    {
        mResolutionParam.FitScreen(_uiroot,_camera, _resolutionRoot);
        return mResolutionParam;
    }

    /// <summary>
    /// 指定のレベルに必要な経験値を取得します
    /// </summary>
    /// <param name="lv"></param>
    /// <returns></returns>
    public int GetNextLvExp(int lv)
    {
        if (mLevelMst == null)
        {
            AppDebug.LogError("not dl LevelMaster");
            return 0;
        }

        foreach (var tLv in mLevelMst)
        {
            if (tLv.mLv == lv)
            {
                return tLv.mExp;
            }
        }

        AppDebug.LogError("not find levl");
        return 0;
    }
	/// <summary>
	/// 戻るボタンが押された統合
	/// </summary>
	/// <returns></returns>
	public bool isBackKey()
	{
		if( instance.mPlayerData != null ){
			// チュートリアル中はボタン押下を拾わない
			bool tshow = instance.mPlayerData.TutorialEnd;
			if( tshow == false ){
				return false;
			}
		}
        return _BackKeyClick;
    }

    public bool EnableBackKey
    {
        get { return mEnableBackKey; }
        set { mEnableBackKey = value; }
    }

	/// <summary>
	/// ValiCheckのコールバックに登録する奴
	/// </summary>
	/// <param name="mm"></param>
	/// <returns></returns>
    private static bool SystemCheckCallBack(ServerModule mm)
    {
        AppDebug.Log("SystemCheckCallBack AppDebugStart");
        if (GameContext.Exists())
        {
            AppDebug.Log("SystemCheckCallBack getErrorcode");
            int error_code = ServerModule.getErrorcode(mm);

            AppDebug.Log("SystemCheckCallBack getErrorcode:" + error_code.ToString());
            if (error_code == ServerModule.INTERRUPTERR_503)
            {
                GameContext.instance.mSystemData.IsMaintenance = true;
                if (GameContext.instance.sceneControllerScript != null)
                {
                    WebGUI.Destroy();
                    ConnectingScreen.HideIndicator();
                    GameContext.instance.sceneControllerScript.rebootGame();
                }
                else
                {
                    var bootScene = FindObjectOfType<bootScript>();
                    if(bootScene != null)
                    {
                        if (bootScene.isTakeOver())
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            else if (ServerModule.isSuccess(mm) && !String.IsNullOrEmpty(mm.Request.response.Text))
            {
                string json_string = mm.Request.response.Text;
                try
                {
                    AppDebug.Log("SystemCheckCallBack success");
                    json_string = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, json_string);
                    AppDebug.Log(json_string);
                    Hashtable resJson = Dorbetor.NewJSON.JsonDecode(json_string) as Hashtable;
                    SystemInitData.ConvertFromJson(ref GameContext.instance.mSystemData, resJson);

                    AppDebug.Log("SystemCheckCallBack conver system end");
                    if(GameContext.instance.sceneControllerScript != null)
                    {
                        AppDebug.Log("SystemCheckCallBack scene cont");
                        // mente?
                        if (GameContext.instance.IsMaintenance)
                        {
                            AppDebug.Log("SystemCheckCallBack mente");
                            WebGUI.Destroy();
                            ConnectingScreen.HideIndicator();
                            GameContext.instance.sceneControllerScript.rebootGame();
                            return true;
                        }
                        else if (GameContext.instance.IsUpdateGameVersion)
                        {
                            AppDebug.Log("SystemCheckCallBack game update");
                            WebGUI.Destroy();
                            ConnectingScreen.HideIndicator();

                            CommonDialog.GetInstance().SetButton0_CallBack(() => {
                                CommonDialog.GetInstance().SetNextCallBack(() => {
                                    GameContext.instance.sceneControllerScript.rebootGame();
                                });
                                return -1;
                            });

                            CommonDialog.GetInstance().Show(160);
                            return true;
                        }
                        else
                        {
                            // エラーコードにゲームバージョン違いがあるか？
                            if (resJson.Contains("err") &&
                                resJson["err"] != null &&
                                !String.IsNullOrEmpty(resJson["err"].ToString()))
                            {
                                AppDebug.Log("SystemCheckCallBack err check");
                                int err_code = 0;
                                if (int.TryParse(resJson["err"].ToString(), out err_code))
                                {
                                    AppDebug.Log("SystemCheckCallBack err:" + err_code.ToString());
                                    if (err_code == ServerModule.RESFAIL_1000_UPDATE)
                                    {
                                        CommonDialog.GetInstance().SetButton0_CallBack(() => {
                                            CommonDialog.GetInstance().SetNextCallBack(() => {
                                                GameContext.instance.sceneControllerScript.rebootGame();
                                            });
                                            return -1;
                                        });

                                        WebGUI.Destroy();
                                        ConnectingScreen.HideIndicator();
                                        CommonDialog.GetInstance().Show(175);
                                        return true;
                                    }
                                    if (err_code > 10000)
                                    {
                                        CommonDialog.GetInstance().SetButton0_CallBack(() => {
                                            CommonDialog.GetInstance().SetNextCallBack(() => {
                                                GameContext.instance.sceneControllerScript.rebootGame();
                                            });
                                            return -1;
                                        });

                                        WebGUI.Destroy();
                                        ConnectingScreen.HideIndicator();
                                        CommonDialog.GetInstance().Show(2);
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    AppDebug.LogError(e.ToString());
                }
            }
        }
        return false;
    }

    /// <summary>
    /// アドxの作成
    /// </summary>
    public void makeADX()
    {
		if( mAdxManager == null ){
			mAdxManager = gameObject.AddComponent<AdxManager>();
		}
		
    }

    /// <summary>
    /// ADX再生準備チェック
    /// </summary>
    /// <returns></returns>
    public bool isADXReady()
    {
        bool rc = false;

        if( mAdxManager ){
            rc = mAdxManager.isLoadEnd();
        }

        return rc;
    }

    /// <summary>
    /// ADXの再生
    /// </summary>
    public void playADX(AudioDB.BGM id)
    {
        if (isADXReady()){
			mAdxManager.play(id);
        }
	}
    /// <summary>
    /// ADX停止
    /// </summary>
    public void stopADX()
    {
        if (isADXReady()){            
			mAdxManager.stop();            
        }
    }
    /// <summary>
    /// ADXのミュート
    /// </summary>
    /// <param name="isMute"></param>
    public void muteADX(bool isMute)
    {
        if (isADXReady())
        {
            mAdxManager.mute(isMute);
        }
    }

    public void pauseADX(bool isPause){
        if (isADXReady()){
            mAdxManager.pause(isPause);
        }
    }

	/// <summary>
	/// イベントクエストの情報を取得
	/// </summary>
	/// <returns></returns>
	public QuestStageEventData getQuestStageEventData(int chapterID)
	{
        QuestStageEventData rc = null;

        if (mQuestDataList != null)
        {
            QuestStageEventDataList evData = instance.mQuestDataList.mQuestStageEventDataList;
            if (evData != null)
            {
                rc = evData.GetData(chapterID);
            }

        }

        return rc;
    }

    /// <summary>
    /// プロフ設定用。現在滞在可能な最新ステージの名前
    /// </summary>
    public string getClearStageProfile()
    {
        string rc = String.Empty;
        string areaName = String.Empty;

        int chapter = 0;
        if (mQuestDataList != null && mQuestDataList.mQuestCategoryDataList != null)
        {
            foreach (var area in mQuestDataList.mQuestCategoryDataList[0].mQuestAreaData)
            {
                if (area.mChapter >= 9000)
                {
                    continue;
                }

                if (area.mIsClear)
                {
                    areaName = area.mAreaName;
                    chapter = area.mChapter;
                }
            }

            chapter = chapter - 1;
            rc = String.Format("第{0}章", chapter.ToString()) + areaName;
        }

        return rc;
    }

	/// <summary>
	/// デフォルトのコンフィグ設定を登録し読み込む
	/// </summary>
	public void defaultSaveData()
	{
		mConfig.defaultSet();
		initSaveData();
	}
	/// <summary>
	/// リジュームで帰ってきているかどうかの判定
	/// </summary>
	public bool mIsResume{
		get{
			return _IsResume;
		}
		set{
			_IsResume = value;
		}
	}
	/// <summary>
	/// レジュームのラストシーンを登録
	/// </summary>
	public PlayerPrefsKey.SceneID mResumeSceneID{
		get{
			return _ResumeSceneID;
		}
		set{
			_ResumeSceneID = value;
		}
	}

	public void addResumeCount()
	{
		int tStep = UnityEngine.PlayerPrefs.GetInt("SYS_ResumeCount");
		tStep++;
		mResumeCount = tStep;
		UnityEngine.PlayerPrefs.SetInt("SYS_ResumeCount", tStep);
	}

	public void resetResumeCount()
	{
        int stepId = 0;
		mResumeCount = stepId;
		UnityEngine.PlayerPrefs.SetInt("SYS_ResumeCount", stepId);
	}

    public bool isResumeCountAlert()
    {
        int cnt = UnityEngine.PlayerPrefs.GetInt("SYS_ResumeCount");
        bool rc = false;
        int statickResumeCount = GameStatic.instance.mResumeCount;
        if (cnt >= statickResumeCount)
        {
            int step = cnt - statickResumeCount;

            float rnd = UnityEngine.Random.value;

            switch (step)
            {
                case 0:
                    if (0.7f >= rnd) rc = true;
                    break;
                case 1:
                    if (0.8f >= rnd) rc = true;
                    break;
                case 2:
                    if (0.9f >= rnd) rc = true;
                    break;
                default:
                    rc = true;
                    break;
            }
        }

        return rc;
    }

	/// <summary>
	/// リジュームのコンプリート
	/// </summary>
	public void ResumeComplete()
	{
		if (mIsResume)
		{
			_IsResume = false;
		}
	}
	/// <summary>
	/// リジュームを他のコンテンツへ繋げずにキャンセルした
	/// </summary>
	public void ResumeCancel()
	{
		mResumeSceneID = PlayerPrefsKey.SceneID._NO_DATA;
		mIsResume = false;
		initSaveData();
		PlayerPrefs.SetInt("ResumeData", (int)mResumeSceneID);
	}

	/// <summary>
	/// プレイヤーステージﾃﾞｰﾀをとってくる
	/// </summary>
	public void LoadStageData()
	{
		mPlayerStat.mStageID.loadData();
	}
	
	/// <summary>
	/// プレイヤーの情報をプレイヤープレフェアから取ってくる
	/// </summary>
	public void LoadPlayerData()
	{
		mPlayerStat.loadStatus();
		mMemberData.loadSkillData();
	}
	
	/// <summary>
	/// プレイヤーの情報をプレイヤープレフェアに保存する
	/// </summary>
	public void SavePlayerData()
	{
		mPlayerStat.mStageID.saveData();
		mPlayerStat.saveData();

		mMemberData.saveSkillData();
	}

	/// <summary>
	/// セーブデータの初期化（消去）
	/// </summary>
	public void initSaveData()
	{
		PlayerPrefs.SetInt("ResumeData", 0);

		// タグを消す
		PlayerPrefs_DeleteKey("S_StageNum"	);
		PlayerPrefs_DeleteKey("S_AreaNum"	);
		PlayerPrefs_DeleteKey("S_StepNum"	);
		PlayerPrefs_DeleteKey("S_Mode"		);
		PlayerPrefs_DeleteKey("S_QuestMstId");
		PlayerPrefs_DeleteKey("S_QuestNxtId");
		PlayerPrefs_DeleteKey("S_ClearState");

        // ランダムマッチング対戦相手データ
        PlayerPrefs_DeleteKey("S_PublicId");
        PlayerPrefs_DeleteKey("S_RevengeId");
        PlayerPrefs_DeleteKey("S_GuildHelpId");
        PlayerPrefs_DeleteKey ("S_QuestCategory");

		PlayerPrefs_DeleteKey("S_WinPoint");
		PlayerPrefs_DeleteKey("S_LosePoint");
		PlayerPrefs_DeleteKey("S_WinMoney");
		PlayerPrefs_DeleteKey("S_LoseMoney");
		PlayerPrefs_DeleteKey("S_GuildHelpNum");
		PlayerPrefs_DeleteKey("S_BattleNum");
		PlayerPrefs_DeleteKey("S_VsGrade");
		PlayerPrefs_DeleteKey("S_VsTotalPower");

		// ﾌﾟﾚｲﾔｰﾃﾞｰﾀ
		PlayerPrefs_DeleteKey("PL_IsDead"		);
		PlayerPrefs_DeleteKey("PL_IsNoDamageMode");
		PlayerPrefs_DeleteKey("PL_IsLastBattle");
		PlayerPrefs_DeleteKey("PL_EncountBattle");
		PlayerPrefs_DeleteKey("PL_Score"		);
		PlayerPrefs_DeleteKey("PL_Coin"			);
		PlayerPrefs_DeleteKey("PL_Ball"			);
		PlayerPrefs_DeleteKey("PL_Turn"			);
		PlayerPrefs_DeleteKey("PL_EnemyNum"		);
		PlayerPrefs_DeleteKey("PL_LastShotTurn"	);
		PlayerPrefs_DeleteKey("PL_EvBoxIndex"	);
		PlayerPrefs_DeleteKey("PL_EventPointGetList");
		PlayerPrefs_DeleteKey("PL_DropItemNum"	);
		PlayerPrefs_DeleteKey("PL_DropItem"		);
		PlayerPrefs_DeleteKey("PL_Life"			);
		PlayerPrefs_DeleteKey("PL_BaseLife"		);
		PlayerPrefs_DeleteKey("PL_PlayTime"		);
		PlayerPrefs_DeleteKey("PL_VsLimitTime"	);
		PlayerPrefs_DeleteKey("PL_AttackPoint"	);
		PlayerPrefs_DeleteKey("PL_FeverPower"	);
		PlayerPrefs_DeleteKey("PL_FeverCount"	);
		PlayerPrefs_DeleteKey("PL_CriticalInfoTurn");
		PlayerPrefs_DeleteKey("PL_IsCritical"	);

		// メンバー攻撃力
		PlayerPrefs_DeleteKey("MP_atkMain"		);
		PlayerPrefs_DeleteKey("MP_defMain"		);
		PlayerPrefs_DeleteKey("MP_hitMain"		);
		PlayerPrefs_DeleteKey("MP_atkSub"		);
		PlayerPrefs_DeleteKey("MP_defSub"		);
		PlayerPrefs_DeleteKey("MP_hitSub"		);

		// 候補シーン開始時の敵情報
		PlayerPrefs_DeleteKey("EN_LastBattle");
		PlayerPrefs_DeleteKey("EN_Life00"		);
		PlayerPrefs_DeleteKey("EN_Dead00"		);
		PlayerPrefs_DeleteKey("EN_Life01"		);
		PlayerPrefs_DeleteKey("EN_Dead01"		);
		PlayerPrefs_DeleteKey("EN_Life02"		);
		PlayerPrefs_DeleteKey("EN_Dead02"		);
		PlayerPrefs_DeleteKey("BT_StageId");
		PlayerPrefs_DeleteKey("SK_skAtk_00"	);
		PlayerPrefs_DeleteKey("SK_skAtk_01"	);
		PlayerPrefs_DeleteKey("SK_skAtk_02"	);
		PlayerPrefs_DeleteKey("SK_skAtk_03"	);
		PlayerPrefs_DeleteKey("SK_skAtk_04"	);
		PlayerPrefs_DeleteKey("SK_skAtk_05"	);
		PlayerPrefs_DeleteKey("SK_skDef_00"	);
		PlayerPrefs_DeleteKey("SK_skDef_01"	);
		PlayerPrefs_DeleteKey("SK_skDef_02"	);
		PlayerPrefs_DeleteKey("SK_skDef_03"	);
		PlayerPrefs_DeleteKey("SK_skDef_04"	);
		PlayerPrefs_DeleteKey("SK_skDef_05"	);
		PlayerPrefs_DeleteKey("SK_skPlLife_00");
		PlayerPrefs_DeleteKey("SK_skPlLife_01");
		PlayerPrefs_DeleteKey("SK_skPlLife_02");
		PlayerPrefs_DeleteKey("SK_skPlLife_03");
		PlayerPrefs_DeleteKey("SK_skPlLife_04");
		PlayerPrefs_DeleteKey("SK_skPlLife_05");
		PlayerPrefs_DeleteKey("SK_skDefB");
		PlayerPrefs_DeleteKey("SK_sSkAtk");
		PlayerPrefs_DeleteKey("SK_sSkDef");
		PlayerPrefs_DeleteKey("SK_sSkPlLife");
		PlayerPrefs_DeleteKey("SK_skValTurn");
		PlayerPrefs_DeleteKey("SK_skValOneShot");
		PlayerPrefs_DeleteKey("SK_skValFever");

//以下PlayerSkill用	
		PlayerPrefs.DeleteKey("SK_DefB"		);
//以上PlayerSkill用	
		PlayerPrefs_DeleteKey("GuideStart"	);

		// 記録情報削除
		PlayerPrefs_DeleteKey("SR_ContinueCount");
		PlayerPrefs_DeleteKey("SR_FullComboCount");
		PlayerPrefs_DeleteKey("SR_TurnCount");
		PlayerPrefs_DeleteKey("SR_FeverEffCount");
		PlayerPrefs_DeleteKey("SR_StartFeverPower");
		PlayerPrefs_DeleteKey("SR_LastShotTurn");
		PlayerPrefs_DeleteKey("SR_ShotVecZ");

		PlayerPrefs_DeleteKey("SYS_ResumeCount");

		PlayerPrefs_DeleteKey("TGT_Data");

		
		PlayerPrefs.Save();
	}

	//チュートリアル用にソート条件をリセットする
	public void TutorialMemberSelectReset()
	{
		PlayerPrefs.SetInt("SelectSortIndex", 7);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// PlayerPrefs.DeleteKey(key) について
	/// HasKeyにkeyがない状態でDeleteKeyすると重い処理が走るようなのでチェック付きで消す
	/// </summary>
	/// <param name="key"></param>
	private void PlayerPrefs_DeleteKey(string key)
	{
		if (!string.IsNullOrEmpty(key)){
			if (PlayerPrefs.HasKey(key)){
				PlayerPrefs.DeleteKey(key);
			}
		}
	}

    //WebSE登録
    private void WebSeInit()
    {
        ConnectingScreen.ShowIndicator();

        WebGUI.addFunction("LoadEnd", LoadEnd);
        WebGUI.addFunction("se_decide", se_decide);
        WebGUI.addFunction("se_decide", se_decide);
        WebGUI.addFunction("se_select", se_select);
        WebGUI.addFunction("se_cancel", se_cancel);
        WebGUI.addFunction("se_play", se_play);

        if (mSceneControllerScript != null)
        {
            WebGUI.addOnEnd(WebGUIErrorCallBack);
        }
    }

    //何かのWEBエラー時の処理
    private void WebGUIErrorCallBack(int code)
    {
        Debug.Log("WebGUIErrorCallBack" + code);

        if (code == ServerModule.INTERRUPTERR_503)
        {
            GameContext.instance.mSystemData.IsMaintenance = true;
            if (GameContext.instance.sceneControllerScript != null)
            {
                WebGUI.clearCallBack();
                WebGUI.Destroy();
                GameContext.instance.sceneControllerScript.rebootGame();
            }
            else
            {
                var bootScene = FindObjectOfType<bootScript>();
                if (bootScene != null)
                {
                    bootScene.ModeMaintenance();
                }
            }
        }
        else if (code < 0 && code != -999)
        {
            WebGUI.visible(false);
            ConnectingScreen.HideIndicator();

            CommonDialog.GetInstance().SetButton0_CallBack(() =>
            {
                CommonDialog.GetInstance().SetNextCallBack(WebGUIReload);
                return -1;
            });

            CommonDialog.GetInstance().SetButton1_CallBack(() => {
                CommonDialog.GetInstance().SetNextCallBack(() => {
                    RebootClose();
                });
                return -1;
            });

            CommonDialog.GetInstance().Show(1);
        }
    }

    //WebのReloadを強制的に行う
    private void WebGUIReload()
    {
        Debug.Log("WebGUIReload");
        WebGUI.visible(true);
        ConnectingScreen.ShowIndicator();
        WebGUI.Reload();
        Debug.Log("WebGUIReload Reload");
    }

    // ロード終了
    private Hashtable LoadEnd(ArrayList args)
    {
        Debug.Log("WebLoadEnd");

        if(args.Count > 0)
        {
            string tStatus = args[0].ToString();
            int iStatus = 0;

            if (int.TryParse(tStatus, out iStatus))
            {
                Debug.Log("WebLoadEnd status" + iStatus);
                WebGUI.visible(false);
				if (iStatus == ServerModule.INTERRUPTERR_503)
				{
                    GameContext.instance.mSystemData.IsMaintenance = true;
                    if (GameContext.instance.sceneControllerScript != null)
                    {
                        GameContext.instance.sceneControllerScript.rebootGame();
                    }
                    else
                    {
                        var bootScene = FindObjectOfType<bootScript>();
                        if (bootScene != null)
                        {
                            bootScene.ModeMaintenance();
                        }
                    }

				}
                else if (iStatus == 408)
				{
                    if (GameContext.instance.sceneControllerScript != null)
                    {
                        CommonDialog.GetInstance().SetButton0_CallBack(() =>
                        {
                            CommonDialog.GetInstance().SetNextCallBack(() =>
                            {
                                WebGUI.visible(true);
                                WebGUI.Reload();
                            });
                            return -1;
                        });

                        CommonDialog.GetInstance().SetButton1_CallBack(() =>
                        {
                            CommonDialog.GetInstance().SetNextCallBack(() =>
                            {
                                GameContext.instance.sceneControllerScript.rebootGame();
                            });
                            return -1;
                        });

                        CommonDialog.GetInstance().Show(1);
                    }
					else
					{
						var bootScene = FindObjectOfType<bootScript>();
						if (bootScene != null)
						{
							bootScene.ModeError();
						}
					}
				}
                else if (iStatus >= 400)
                {
                    WebGUI.visible(false);

                    if (GameContext.instance.sceneControllerScript != null)
                    {
                        CommonDialog.GetInstance().SetButton0_CallBack(() =>
                        {
                            CommonDialog.GetInstance().SetNextCallBack(() =>
                            {
                                GameContext.instance.sceneControllerScript.rebootGame();
                            });
                            return -1;
                        });

                        CommonDialog.GetInstance().Show(2);
                    }
                    else
					{
						var bootScene = FindObjectOfType<bootScript>();
						if (bootScene != null)
						{
							bootScene.ModeError();
						}
					}
				}
            }
        }

        Debug.Log("LoadEnd");

        ConnectingScreen.HideIndicator();

		return null;
	}

	/// <summary>
	/// 決定
	/// </summary>
	/// <param name="args"></param>
	/// <returns></returns>
	private Hashtable se_decide(ArrayList args)
	{
		playSE(AudioDB.Category.Common, 3);

		return null;
	}

	/// <summary>
	/// カーソル
	/// </summary>
	/// <param name="args"></param>
	/// <returns></returns>
	private Hashtable se_select(ArrayList args)
	{
		playSE(AudioDB.Category.Common, 4);

		return null;
	}
	
	/// <summary>
	/// キャンセル
	/// </summary>
	/// <param name="args"></param>
	/// <returns></returns>
	private Hashtable se_cancel(ArrayList args)
	{
		playSE(AudioDB.Category.Common, 1);

		return null;
	}

	/// <summary>
	/// SE再生
	/// </summary>
	/// <param name="args"></param>
	/// <returns></returns>
	private Hashtable se_play(ArrayList args)
	{
		string strCategory = args[0].ToString();
		string strId = args[1].ToString();

		int category = int.Parse(strCategory);
		int id = int.Parse(strId);

		playSE((AudioDB.Category)category, id);

		return null;
	}

    //アイテムマスターのデータ取得
    private ItemAssetMstData GetAssetMst(AssetTypeID assetTypeID, int countGroup)
    {
        if(mItemAssetMstData == null)
        {
            return null;
        }
        int length = mItemAssetMstData.Length;

        for(int i = 0; i < length; i++)
        {
            ItemAssetMstData itemMstData = mItemAssetMstData[i];
            if (itemMstData.mAssetTypeID == assetTypeID && itemMstData.mCountGroup == countGroup)
            {
                return itemMstData;
            }
        }

        return null;
    }

    /// <summary>
    /// カードマスターを他から取得する
    /// </summary>
    /// <param name="card_mst_id"></param>
    /// <returns></returns>
    public Hashtable GetCardMst(string card_mst_id)
    {
        Hashtable retData = mCardMstList[card_mst_id] as Hashtable;
        if (retData == null)
        {
            Debug.LogError("not found:" + card_mst_id);
        }
        return retData.Clone() as Hashtable; ;
    }

    /// <summary>
    /// スキルマスターを他から取得する
    /// </summary>
    /// <param name="skill_mst_id"></param>
    /// <returns></returns>
    public Hashtable GetSkillMst(string skill_mst_id)
    {
        Hashtable retData = mSkillMstList[skill_mst_id] as Hashtable;
        if (retData == null)
        {
            Debug.LogError("not found:" + skill_mst_id);
        }
        return retData.Clone() as Hashtable;
    }

    /// <summary>
    /// スキルパラメーターを他から取得する
    /// </summary>
    /// <param name="skill_param_id"></param>
    /// <returns></returns>
    public Hashtable GetSkillParam(string skill_param_id)
    {
        Hashtable retData = mSkillParamList[skill_param_id] as Hashtable;
        if (retData == null)
        {
            Debug.LogError("not found:" + skill_param_id);
        }
        return retData.Clone() as Hashtable;
    }

    /// <summary>
    /// カードの次レベルの必要経験値を取得
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    private int GetCardNextLevelExp(int level)
    {
        if (level <= 0)
        {
            level = 0;
        }

        int e0 = 20;
        float c1 = 0.08f;
        float c2 = 0.21f;

        float g = 1 + (1 / (1 + ((level + (1.0f / c1)) * c2)));

        int p = level;

        return (int)(e0 * Mathf.Pow(g, p) * level + 0.5f);
    }

    /// <summary>
    /// カードの経験値からレベルを算出
    /// </summary>
    /// <param name="exp"></param>
    /// <returns></returns>
    private int GetCardLevel(int exp)
    {

        for (int i = 1; i < 200; i++)
        {
            if (exp < GetCardNextLevelExp(i))
            {
                return i;
            }
        }
        return 1;
    }

    public int GetSellPrice(int rarity, int cost)
    {
        float[] costRareMul = new float[]
        {
            1,
            1,
            1,
            1,
            1,
            1.08f,
            1.11f,
            1.15f,
            1.18f,
            1.2f,

            1,
            1,
            1,
            1,
            1,
            1.02f,
            1.04f,
            1.06f,
            1.08f,
            1.1f,
            1.12f,
            1.14f,
            1.16f,
            1.18f,
            1.2f,
            1.22f,
            1.24f,
            1.26f,
            1.28f,
            1.3f,
            1.32f,
            1.34f,
            1.36f,
            1.38f,
            1.4f,

            1,
            1,
            1.02f,
            1.04f,
            1.06f,
            1.08f,
            1.1f,
            1.12f,
            1.14f,
            1.16f,
            1.18f,
            1.2f,
            1.22f,
            1.24f,
            1.26f,

            1,
            1,
            1,
            1,
            1,
            1.01f,
            1.02f,
            1.03f,
            1.04f,
            1.05f,
            1.06f,
            1.07f,
            1.08f,
            1.09f,
            1.1f,
            1.11f,
            1.12f,
            1.13f,
            1.14f,
            1.15f,

            1,
            1,
            1.01f,
            1.02f,
            1.03f,
            1.04f,
            1.05f,
            1.06f,
            1.07f,
            1.08f,

            1,
            1,
            1,
            1,
            1,
            1,
            1,
            1,
            1,
            1,
            1,
            1,
            1,
            1,
            1,
            1,
            1,
            1,
            1,
            1,
        };

        int[] RARITY_PRICE = new int[]
        {
            100,
            200,
            500,
            1000,
            3000,
            6000,
            15000,
            30000,
            
            40000,
            80000
        };

        cost = cost - 1;
        if (cost < 0)
        {
            cost = 0;
        }

        int rarityPrice = RARITY_PRICE[rarity];
        float costMul = costRareMul[cost];

        return (int)(rarityPrice * costMul);

    }

    public int GetRarity(int raw)
    {
        int rarity = raw / 10 - 1;
        if (rarity < 0)
        {
            rarity = 0;
        }
        if (rarity > 9)
        {
            rarity = 0;
        }

        return rarity;
    }

    public int GetFusionExp(int rarity, int level, int cost)
    {
        int[] rare_exp = new int[]{
            50,
            100,
            200,
            400,
            1800,
            3600,
            5000,
            10000,
            15000,
            30000
        };

        int[] level_exp = new int[]{
            10,
            11,
            11,
            12,
            13,
            13,
            14,
            15,
            16,
            17,
            18,
            19,
            20,
            21,
            23,
            24,
            25,
            27,
            29,
            30,
            32,
            34,
            36,
            38,
            40,
            43,
            45,
            48,
            51,
            54,
            57,
            61,
            65,
            68,
            73,
            77,
            81,
            86,
            92,
            97,
            103,
            109,
            116,
            123,
            130,
            138,
            146,
            155,
            164,
            174,
            184,
            195,
            207,
            219,
            233,
            247,
            261,
            277,
            294,
            311,
            330,
            350,
            371,
            393,
            416,
            441,
            468,
            496,
            526,
            557,
            591,
            626,
            664,
            704,
            746,
            791,
            838,
            888,
            942,
            998,
            1058,
            1121,
            1189,
            1260,
            1336,
            1416,
            1501,
            1591,
            1686,
            1787,
            1895,
            2008,
            2129,
            2257,
            2392,
            2535,
            2688,
            2849,
            3020,
            3201,
            3393,
            3597,
            3812,
            4041,
            4284,
            4541,
            4813,
            5102,
            5408,
            5732,
            6076,
            6441,
            6827,
            7237,
            7671,
            8132,
            8619,
            9137,
            9685,
            10266,
            10882,
            11535,
            12227,
            12960,
            13738,
            14562,
            15436,
            16362,
            17344,
            18385,
            19488,
            20657,
            21896,
            23210,
            24603,
            26079,
            27644,
            29302,
            31061,
            32924,
            34900,
            36994,
            39213,
            41566,
            44060,
            46704,
            49506,
            52476,
            55625,
            58962
        };

        int[] cost_exp = new int[]{
            60,
            60,
            60,
            60,
            60,
            70,
            80,
            90,
            100,
            550,
            560,
            570,
            580,
            590,
            600,
            610,
            620,
            630,
            640,
            650,
            660,
            670,
            680,
            690,
            700,
            710,
            720,
            730,
            740,
            750,
            760,
            770,
            780,
            790,
            2190,
            590,
            690,
            790,
            890,
            990,
            1090,
            1190,
            1290,
            1390,
            1490,
            1590,
            1690,
            1790,
            1890,
            2990,
            330,
            430,
            530,
            630,
            730,
            830,
            930,
            1030,
            1130,
            1230,
            1330,
            1430,
            1530,
            1630,
            1730,
            1830,
            1930,
            2030,
            2130,
            3090,
            400,
            500,
            600,
            700,
            800,
            900,
            1000,
            1100,
            1200,
            1660,
            300,
            400,
            500,
            600,
            700,
            800,
            900,
            1000,
            1100,
            1200,
            1300,
            1400,
            1500,
            1600,
            1700,
            1800,
            1900,
            2000,
            2100,
            2200,
        };

        level = level - 1;
        cost = cost - 1;
        return rare_exp[rarity] + level_exp[level] + cost_exp[cost];
    }

    private int GetFusionBasePrice(int level)
    {
        int[] BASE_PRICE = new int[]{
            1500,
            1530,
            1560,
            1590,
            1620,
            1650,
            1680,
            1710,
            1740,
            1770,
            1800,
            1830,
            1860,
            1890,
            1920,
            1950,
            1980,
            2010,
            2040,
            2070,
            2100,
            2130,
            2160,
            2190,
            2220,
            2250,
            2280,
            2310,
            2340,
            2370,
            2400,
            2430,
            2460,
            2490,
            2520,
            2550,
            2580,
            2610,
            2640,
            2670,
            2700,
            2730,
            2760,
            2790,
            2820,
            2850,
            2880,
            2910,
            2940,
            2970,
            3000,
            3030,
            3060,
            3090,
            3120,
            3150,
            3180,
            3210,
            3240,
            3270,
            3300,
            3330,
            3360,
            3390,
            3420,
            3450,
            3480,
            3510,
            3540,
            3570,
            3600,
            3630,
            3660,
            3690,
            3720,
            3750,
            3780,
            3810,
            3840,
            3870,
            3900,
            3930,
            3960,
            3990,
            4020,
            4050,
            4080,
            4110,
            4140,
            4170,
            4200,
            4230,
            4260,
            4290,
            4320,
            4350,
            4380,
            4410,
            4440,
            4470,
            4500,
            4530,
            4560,
            4590,
            4620,
            4650,
            4680,
            4710,
            4740,
            4770,
            4800,
            4830,
            4860,
            4890,
            4920,
            4950,
            4980,
            5010,
            5040,
            5070,
            5100,
            5130,
            5160,
            5190,
            5220,
            5250,
            5280,
            5310,
            5340,
            5370,
            5400,
            5430,
            5460,
            5490,
            5520,
            5550,
            5580,
            5610,
            5640,
            5670,
            5700,
            5730,
            5760,
            5790,
            5820,
            5850,
            5880,
            5910,
            5940,
            5970
        };

        return BASE_PRICE[level-1];
    }

    private int GetNextSkillLevelExp(int level, int rarity)
    {
        /*
         * 特技は [レア/2][レベル] の 2次元
         */
        
        rarity = rarity / 2;

        int[,] NEXT_EXP = new int[,]{
                                    {0,  800, 2400, 4000, 6000, 25000, 35000, 45000, 55000, 65000, -1},
                                    {0,  100,  700, 1500, 3000, 25000, 35000, 45000, 55000, 65000, -1},
                                    {0,  100,  600, 1300, 2500, 11000, 19000, 25000, 31000, 37000, -1},
                                    {0,  100,  500, 1000, 2000, 11000, 19000, 25000, 31000, 37000, -1},
                                    {0,  100,  900, 2300, 4500, 11000, 19000, 25000, 31000, 37000, -1}
                                    };
        if (level < 0) level = 0;
        return NEXT_EXP[rarity, level];
    }

    private int GetSkillLevel(int exp, int rarity)
    {
        for (int i = 1; i <= 10; i++)
        {
            int exp_base = GetNextSkillLevelExp(i, rarity);
            if (exp_base == -1)
            {
                return 10;
            }
            if (exp < exp_base)
            {
                return i;
            }
        }

        return 1;
    }

    /// <summary>
    /// アセットのエラー応答
    /// </summary>
    public void AssetErrCheck<T>(AssetBundleManager.AssetBundleLoading _abls)where T:UnityEngine.Object
    {
        if (_abls.isError && !CommonDialog.GetInstance().IsExec())
        {
            Debug.LogError("asset load err :" + _abls.assetName);
            AssetBundleManager.Release(_abls);

            {
                // OKが押された
                CommonDialog.GetInstance().SetButton0_CallBack(() =>
                {
                    CommonDialog.GetInstance().SetNextCallBack(() =>
                    {
                        AssetBundleManager.LoadStart<T>(_abls);
                    });

                    return -1;
                });
                CommonDialog.GetInstance().SetButton1_CallBack(() =>
                {
                    CommonDialog.GetInstance().SetNextCallBack(() =>
                    {
                        instance.sceneControllerScript.rebootGame();
                    });

                    return -1;
                });
                CommonDialog.GetInstance().Show(1);
            }
        }
    }

	/// <summary>
	/// 強制スキルを設定する
	/// </summary>
	public void skillDebug()
	{
		if (mDebugSkill.mUse)
		{
			instance.mMemberData.mMainMember[0].mCardData.mSkillData.mSkill = mDebugSkill._Skill;
		}
	}

	/// <summary>
	/// 牛魔王(最終攻撃)の選択肢の制御
	/// </summary>
	public bool isLastAttack()
	{
		var bRet = true;

		bool tutorialEnd = instance.mPlayerData.TutorialEnd;
		if (tutorialEnd == false && isNormalGameMode())
		{	// メインフローのみ
			int tEnd = instance.mPlayerData.TutorialIndex;
			switch (tEnd)
			{
			case 1:
			case 2:
			case 4:
				bRet = false;
				break;
			default:
				break;
			}
		}

		return bRet;
	}
}
