/*
 * Runs the player's launcher and its fever (rapid-fire) mode through a state machine held in
 * m_mode, which Update advances every frame after rescaling the mouse position to a 640x1136
 * reference screen. Normal taps go through OnClickButton to shotPlayerBall, which fires only while
 * the game controller's isShootOk flag is set. Fever charge lives in the shared GameContext player
 * stat: setFever caps it at 1.0 and spawns a ready effect. A fever-button press then arms a drag
 * check in MODE_WAIT, and a drag of mFeverStartDist sets _IsFever. startFeverEffect and
 * startFeverSlot move through MODE_FEVER_START and MODE_FEVER_SLOT into MODE_FEVER, where the
 * timer drains the charge and auto-fires until initFever returns everything to MODE_WAIT.
 */
using UnityEngine;

public class PlayerScript : MonoBehaviour
{
    public GaugeObject mGaugeObject;
    public LauncherScript mLauncherScript;
    public GameControllerScript mGameControllerScript;
    public PlayerLifeBarScript mPlayerLifeBarScript;

    public CutInSmallScript mCutInSmallScript;      //  フィーバー

    public FeverAnimScript mFeverScript;
    public TargetControllerScript mTargetControllerScript;

    /// <summary>
    /// Countdown in seconds, set to 0.4 in MODE_FEVER_START_Init and zeroed by endFever.
    /// </summary>
    float mFeverStartCount;     //  フィーバー開始までのカウント
    /// <summary>
    /// Measured in the 640x1136 reference units that Update converts mousePos into.
    /// </summary>
    float mFeverStartDist = 50.0f;  //  フィーバー開始に必要な距離

    /// <summary>
    /// mFeverTime divided by mFeverBase is written back as the fever charge while MODE_FEVER runs.
    /// </summary>
    float mFeverTime;           //  制限時間
    float mFeverBase;           //  基本タイマー
    float mFeverWait;           //  打ち始めまでの時間
    /// <summary>
    /// Accumulates deltaTime and fires one shot each time it reaches 0.1 seconds.
    /// </summary>
    float mFeverShotCount;      //  連射までの時間

    /// <summary>
    /// Set once feverInputCheck has recorded the drag start position in mTouchPos.
    /// </summary>
    bool mIsFeverMouse;         //  フィーバーできる状態 = true

    bool mIsTutorialShotOff;    //  キャラ説明中の射撃中止フラグ

    public bool mIsFeverStart;  //  フィーバー開始
    public GameObject mFeverStartPrefab;    //  フィーバー開始エフェクト prefab

    Vector3 mTouchPos;          //  タッチ開始位置

    public GameObject mFeverReadyEffectPrefab;     //  フィーバーレディ エフェクト
    GameObject mFeverReadyEffectObj;               //  フィーバーレディ エフェクト

    public ShotButtonAnimation mShotButtonAnimation;
    public facePlate[] mFacePlate;  //  味方達の顔

    public TweenPosition mTweenPosition;
    public GameObject mBallStockHolder;

	// Use this for initialization
	void Awake ()
    {
        // The mode object is built in Awake so that it exists before Start's InitPlayerStat calls
        // m_mode.Set.
        m_mode = new Util.Mode<PlayerScript, MODE>(this);
        m_mode.Set(MODE.MODE_INIT);
	}

    void Start ()
    {
        mLauncherScript.init();
        InitPlayerStat();
	}

    public void setFaceTexture(int id, Texture2D tex)
    {
        mFacePlate[id].setTexture(tex);
    }
    public void setFlash(int id)
    {
        mFacePlate[id].setFlash();
    }

    public void InitPlayerStat()
    {
        mPlayerLifeBarScript.init();
        // Sets the bar straight to the controller's current Life, with no transition from an
        // earlier value.
        mPlayerLifeBarScript.setLifeDirect(mGameControllerScript.Life);
        mGaugeObject.init();
        InitArea();

        GameContext.instance.mPlayerStat._IsFever = false;
        mIsFeverMouse = false;
        mIsFeverStart = false;
        mIsTutorialShotOff = false;
        // initFever also calls resetFever, which clears the fever flags again and already sets
        // MODE_WAIT.
        initFever();
       
        mLauncherScript.setEnd(false);

        for (int i = 0; i < mFacePlate.Length; ++i)
        {
            mFacePlate[i].init();
        }

        m_mode.Set(MODE.MODE_WAIT);
    }

    Vector3 mousePos;

	// Update is called once per frame
	void Update ()
    {
        mousePos = Input.mousePosition;
        // Example: on a 1280x2272 screen rx and ry are both 0.5, so a mouse x of 1280 becomes 640.
        float rx = 640.0f / Screen.width;
        float ry = 1136.0f / Screen.height;
        mousePos.x *= rx;
        mousePos.y *= ry;
        
        m_mode.Proc();
        mGaugeObject.update();      //  必殺技ゲージの更新
        // mFeverSE stays null until the first MODE_FEVER_START_Init creates it.
        if(mFeverSE != null) mFeverSE.update();     //  FEVERSEの更新
	}

    public void close()
    {
        for (int i = 0; i < mFacePlate.Length; ++i)
        {
            mFacePlate[i].close();
        }
        initFever();
    }

    public void facePlateActive(bool _isActive)
    {
        for (int i = 0; i < mFacePlate.Length; ++i)
        {
            mFacePlate[i].facePlateActive(_isActive);
        }
        if (mFeverReadyEffectObj)
        {
            mFeverReadyEffectObj.SetActive(_isActive);
        }
    }

    public void InitArea()
    {
        mLauncherScript.init();
    }
    public void OnClickButton()
    {
        //  フィーバー中は射撃不可
        if (GameContext.instance.mPlayerStat._IsFever) return;
        // mIsFeverStart stays true from a successful fever drag until endFever clears it.
        if (mIsFeverStart) return;
        //  キャラ解説中も射撃不可
        if (mIsTutorialShotOff) return;

        shotPlayerBall();
        // The tap sound plays only when shotPlayerBall's own isShootOk check allowed a shot.
        if (mGameControllerScript.isShootOk)
        {
            GameContext.instance.playSE(AudioDB.Category.Common, (int)AudioDB.Common.SE_btn_tap);
        }
    }
    void shotPlayerBall()
    {
        if (mGameControllerScript.isShootOk)
        {
            GameObject playerShotBall = mGameControllerScript.getBallManager();
            mLauncherScript.shotBall(playerShotBall, GameContext.instance.mPlayerStat._IsFever);
            mGameControllerScript.totalShotRefresh();
        }
    }
    /// <summary>
    /// A fever press only arms the drag check when the charge is full, the front enemy is alive and
    /// shooting is allowed. Otherwise it falls back to a normal shot. onClickFever is then consumed
    /// by MODE_WAIT_Proc while the button is held.
    /// </summary>
    void OnClickFeverButton()
    {
        bool isFever = false;
        if (GameContext.instance.mPlayerStat._feverCount >= 1.0f)
        {
            if (mGameControllerScript.getEnemyControllerScript().isFrontDead() == false)
            {
                if (mGameControllerScript.isShootOk == true)
                {
                    onClickFever = true;
                    isFever = true;
                }
            }
        }
        if (isFever == false)
        {
            OnClickButton();
        }
    }

    public void tutorialShotOff(bool isTutorial)
    {
        mIsTutorialShotOff = isTutorial;
    }
    public int getAliveBall()
    {
        return mGameControllerScript.getAliveBall();
    }

    public void AddPlayerDamage(float pow)
    {
        mGameControllerScript.AddPlayerDamage(pow);
    }

    public void setLifeBar(float life)
    {
        bool isMinus = mPlayerLifeBarScript.setLife(life);      //  前回のパーセント表示より減ってたらtrue

        if (isMinus == false)
        {
            mGaugeObject.setDamage();       //  被ダメージ:ゲージチャージ
        }
    }

    public void InitLifeBar()
    {
        mPlayerLifeBarScript.init();
    }

    public void setLifeDirect(float life)
    {
        mPlayerLifeBarScript.setLifeDirect(life);
    }

    public int GetSwingCount()
    {
        return mLauncherScript.GetSwingCount();
    }

    public int getCanShotNum()
    {
        return mLauncherScript.getCanShotNum();
    }

    public bool isDead()
    {
        return mGameControllerScript.isDead;
    }

    public GameObject mBeatOutPrefab;   //  プレーヤー消滅エフェクト
    public void makeBeatOutEffect()
    {
        GameObject holder = mGameControllerScript.mEffectHolder;
        GameObject obj = Instantiate(mBeatOutPrefab) as GameObject;
        obj.transform.parent = holder.transform;
    }

    public void addFever(float p)
    {
        // A zero amount returns early, so the fever display is not refreshed.
        if (p == 0.0f) return;
        setFever(GameContext.instance.mPlayerStat._feverCount + p);
    }

    /// <summary>
    /// Only the upper bound is clamped: a charge of 0.8 plus 0.5 is stored as 1.0, while negative
    /// values are stored unchanged. The ready effect is created only once, and only outside fever.
    /// </summary>
    public void setFever(float p)
    {
        GameContext.instance.mPlayerStat._feverCount = p;
        if (GameContext.instance.mPlayerStat._feverCount >= 1.0f)
        {
            GameContext.instance.mPlayerStat._feverCount = 1.0f;
            if (!GameContext.instance.mPlayerStat._IsFever)
            {
                if (!mFeverReadyEffectObj)
                {
                    GameObject holder = mGameControllerScript.mEffectHolder;
                    mFeverReadyEffectObj = Instantiate(mFeverReadyEffectPrefab) as GameObject;
                    mFeverReadyEffectObj.transform.parent = holder.transform;
                }
            }
        }
        mFeverScript.setPer(GameContext.instance.mPlayerStat._feverCount);
    }

    public void setFeverScaleAction()
    {
        mFeverScript.setFeverScaleAction();
    }

    /// <summary>
    /// Acts only when _IsFever is already set. Timer and base start equal, so the charge reads 1.0.
    /// MODE_FEVER then waits 0.5 s before draining.
    /// </summary>
    public void setFeverAction(int dummyVal)
    {
        if (GameContext.instance.mPlayerStat._IsFever)
        {
            mLauncherScript.startFever(true);

            mFeverTime = GameStatic.instance.mFeverTime;
            mFeverBase = GameStatic.instance.mFeverTime;
            mFeverShotCount = 0.0f;
            mFeverWait = 0.5f;
            mGameControllerScript.isShootOk = true;
        }
    }

    public void initFever()
    {
        GameContext.instance.mPlayerStat._feverCount = 0.0f;
        mFeverScript.init(GameContext.instance.mPlayerStat._feverCount);
        resetFever();
    }

    /// <summary>
    /// Order matters: endFever clears the fever flags first, then the ready effect is destroyed,
    /// the launcher is reinitialised out of fever, and the mode goes back to MODE_WAIT.
    /// </summary>
    public void resetFever()
    {
        mFeverShotCount = 0.0f;
        mFeverTime = 0.0f;
        mFeverWait = 0.0f;
        endFever();
        if (mFeverReadyEffectObj)
        {
            Destroy(mFeverReadyEffectObj);
            mFeverReadyEffectObj = null;
        }
        mLauncherScript.init();
        mLauncherScript.startFever(false);
        m_mode.Set(MODE.MODE_WAIT);
    }
    /// <summary>
    /// Unlike resetFever, leaves the timers, charge, ready effect and launcher state as they are.
    /// </summary>
    public void cancelFever()
    {
        endFever();
        m_mode.Set(MODE.MODE_WAIT);
    }

    /// <summary>
    /// A negative t hides the ball stock. With 0 the launcher gets 4 shots and remains of -1, and
    /// with 1 it gets 1 shot and 1 remaining. Other non-negative values show the stock but keep
    /// whatever launcher.init set.
    /// </summary>
    public void initLauncher(int t)
    {
        bool isShow = true;
        if (0 > t)
        {
            isShow = false;
        }
        mBallStockHolder.SetActive(isShow);
        mLauncherScript.init();
        switch (t)
        {
            case 0:
                mLauncherScript.setCanShotNum(4);
                mLauncherScript.setShotRemains(-1);
                break;

            case 1:
                mLauncherScript.setCanShotNum(1);
                mLauncherScript.setShotRemains(1);
                break;
        }
        mGameControllerScript.totalShotRefresh();
    }

    public bool canShot()
    {
        bool isCan = true;
        if (!mLauncherScript.canShot())
        {
            isCan = false;
        }
        return isCan;
    }




    #region STATE

	enum MODE
	{
		MODE_INIT = 0,
		MODE_WAIT,
		MODE_FEVER_START,
		MODE_FEVER_SLOT,
		MODE_FEVER,
	};

    Util.Mode<PlayerScript, MODE> m_mode;

    #endregion

    #region MODE_INIT

	public void MODE_INIT_Init()
	{

	}
    #endregion


    #region MODE_WAIT

	/// <summary>
	/// Clears the armed flag so that a fever press cannot carry over from an earlier mode.
	/// </summary>
	public void MODE_WAIT_Init()
	{
        onClickFever = false;
	}

    bool onClickFever = false;      //  フィーバー射撃開始されていればtrue
	/// <summary>
	/// Only the held mouse button keeps the drag check going. Releasing it disarms the fever press,
	/// and feverInputCheck(false) also drops any recorded start position.
	/// </summary>
	public void MODE_WAIT_Proc()
	{
        if (Input.GetMouseButton(0))
        {
            feverInputCheck(onClickFever);
        }
        else
        {
            onClickFever = false;
        }
	}

    /// <summary>
    /// The first armed call records the start point and later calls measure from it. Example: start
    /// (100,200) and current (130,240) give a distance of 50, which meets mFeverStartDist and
    /// switches fever on.
    /// </summary>
    public void feverInputCheck(bool _fever)
    {
        if (_fever)    //  フィーバー開始していれば
        {
            Vector3 touchPos = mousePos;
            if (!mIsFeverMouse)   //  フィーバー開始していなければ
            {
                mTouchPos = touchPos;
                mIsFeverMouse = true;
            }
            else
            {
                Vector3 startLine = touchPos - mTouchPos;
                float d = startLine.magnitude;
                if (d >= mFeverStartDist)
                {
                    mIsFeverMouse = false;
                    mIsFeverStart = true;
                    GameContext.instance.mPlayerStat._IsFever = true;
                }
            }
        }
        else
        {
            mIsFeverMouse = false;
        }
        

    }
    #endregion

    #region FEVER_START

    /// <summary>
    /// フィーバー スタート演出
    /// </summary>
    public void startFeverEffect()
    {
        m_mode.Set(MODE.MODE_FEVER_START);
    }

    public void MODE_FEVER_START_Init()
    {
        //  エフェクトを出す
        GameObject holder = mGameControllerScript.mEffectHolder;
        GameObject obj = Instantiate(mFeverStartPrefab) as GameObject;
        obj.transform.parent = holder.transform;
        // 0.4 seconds of start effect before MODE_FEVER_START_Proc sends the "ok" message.
        mFeverStartCount = 0.4f;

        // A new FeverSE is made on every fever start, and Update drives it from then on.
        mFeverSE = new FeverSE();
    }

    public void MODE_FEVER_START_Proc()
    {
        // The message is sent once, on the frame the count drops below zero; after that the count
        // is negative and this block is skipped.
        if (mFeverStartCount > 0.0f)
        {
            mFeverStartCount -= Time.deltaTime;
            if (0.0f > mFeverStartCount)
            {
                //  発射開始
                GameContext.instance.getGameControllerScript().sendOkMessage("ok");
            }
        }
    }

    public void MODE_FEVER_START_Term()
    {
        if (mFeverReadyEffectObj)
        {
            Destroy(mFeverReadyEffectObj);
            mFeverReadyEffectObj = null;
        }
    }
    #endregion
    #region FEVER_SLOT
    /// <summary>
    /// スロット演出
    /// </summary>
    public void startFeverSlot()
    {
        m_mode.Set(MODE.MODE_FEVER_SLOT);
    }
    /// <summary>
    /// Pauses through the cut-in, clears balls on the field and blocks shooting. setFeverAction is
    /// what sets isShootOk again.
    /// </summary>
    public void MODE_FEVER_SLOT_Init()
    {
        mCutInSmallScript.feverPause(this);
        mGameControllerScript.DestroyBall();
        mGameControllerScript.isShootOk = false;
    }
    /// <summary>
    /// The slot mode lasts only until its first Proc frame, then switches to MODE_FEVER.
    /// </summary>
    public void MODE_FEVER_SLOT_Proc()
    {
        m_mode.Set(MODE.MODE_FEVER);
    }

    public void MODE_FEVER_SLOT_Term()
    {
    }
    #endregion

    #region MODE_FEVER

	public void MODE_FEVER_Init()
	{

	}

	/// <summary>
	/// Nothing advances while isShootOk is false. Example: with mFeverBase 5 and 2.5 s left after
	/// the wait, the charge reads 0.5. When the time reaches 0, initFever resets to MODE_WAIT and
	/// "ok" is sent.
	/// </summary>
	public void MODE_FEVER_Proc()
	{
        if (mGameControllerScript.isShootOk)
        {
            
            mFeverWait -= Time.deltaTime;
            if (0.0f > mFeverWait)
            {
                mFeverTime -= Time.deltaTime;
                GameContext.instance.mPlayerStat._feverCount = mFeverTime / mFeverBase;
                if (0.0f > GameContext.instance.mPlayerStat._feverCount)
                {
                    GameContext.instance.mPlayerStat._feverCount = 0.0f;
                }
                if (0.0f >= mFeverTime)
                {
                    initFever();
                    GameContext.instance.getGameControllerScript().sendOkMessage("ok");
                }
                else
                {
                    mFeverScript.setPer(GameContext.instance.mPlayerStat._feverCount);
                }
            }

            // This shot timer also runs during the initial wait, so firing starts before the
            // charge begins to drain.
            mFeverShotCount += Time.deltaTime;
            if (mFeverShotCount >= 0.1f)
            {
                mFeverShotCount = 0;

                shotPlayerBall();
            }
        }
	}

    public void MODE_FEVER_Term()
    {

    }

    /// <summary>
    /// Clears every fever flag but leaves timers, charge and mode to the caller.
    /// </summary>
    void endFever()
    {
        mFeverStartCount = 0.0f;
        GameContext.instance.mPlayerStat._IsFever = false;
        mIsFeverMouse = false;
        mIsFeverStart = false;

        if (GameContext.instance.mMemberData != null)
        {
            GameContext.instance.mMemberData.setEnemyAttr();
        }
    }
    #endregion


    public void particleActive(bool isActive)
    {
        mPlayerLifeBarScript.particleActive(isActive);
    }

    //------------------------------
    #region フィーバー演出_射撃

    FeverSE mFeverSE;   //  フィーバーのカットイン、効果音の管理用


    #endregion

    //---------------------------------------

    public void ResumeShot()
    {
        // Shooting is forced on just long enough for shotPlayerBall to fire one ball at the stored
        // angle, then left off whatever its earlier value was.
        float angle = PlayerPrefs.GetFloat("SR_ShotVecZ");
        mLauncherScript.setResumeAngle(angle);
        mGameControllerScript.isShootOk = true;
        shotPlayerBall();
        mGameControllerScript.isShootOk = false;
    }

    public void setGuideLine(bool isDisp)
    {
        mLauncherScript.setGuideLine(isDisp);
    }

    public void setPause(bool isPause)
    {
        mLauncherScript.setPause(isPause);
    }

    public void setEnd(bool isEnd)
    {
        mLauncherScript.setEnd(isEnd);
    }
}
