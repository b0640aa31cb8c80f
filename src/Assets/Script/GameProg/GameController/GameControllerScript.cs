/*
 * Drives one play session of the game as a large set of state hooks. Methods named like
 * State_Enter, State_Update and State_Exit belong to the states of the attached state machine
 * (Fsm); each reports its outcome by sending an event string such as "ok", "Yes", "TRUE" or
 * "FAILED" through send. The class mostly forwards work to the player, enemy, target, effect,
 * skill and background scripts and keeps the shared session values in GameContext.instance. Timed
 * states share the countdown mCount, which Update lowers every frame, and step-based states share
 * mStat and isLoadEnd. Progress is saved at numbered resume points, so a later session can jump
 * back into the sequence.
 */
using UnityEngine;
using System.Collections;
using _Card;
using PlayMakerCustom;
using Network;
using EventParam;
using Bakusou;

public class GameControllerScript : ActionBase {

	public GameObject[] mTargetTbl;
	public GameObject[] mTargetTblObj;
	public GameObject mTargetGroup;
	public GameObject mDamageMarkObject;
	public GameObject mEnemyControllerObject;
	/// <summary>
	/// Cached in Awake; getEnemyControllerScript fetches it again if the cache is still null.
	/// </summary>
	private EnemyControllerScript mEnemyControllerScript;

	private GameObject mBackgroundObject;
	public BackgroundAnimationScript mBackgroundAnimationScript;
	public PlayerScript mPlayerScript;

	public ScoreDispScript mScoreDispScript;
	public TurnDispScript mTurnDispScript;
	public TargetControllerScript mTargetControllerScript;
	public GameObject mEffectHolder;

	public bool mIsAllDestroy;
	
	/// <summary>
	/// While true, the setter sets the skill countdown rate to 0, so skill timers stop; false
	/// restores it to 1. VsEnemy_Exit clears it, and MakeExtraTarget_Enter sets it.
	/// </summary>
	public bool mSequencePause
	{
		get { return _SequencePause;}
		set
		{
			_SequencePause = value;
			GameContext.instance.mMemberData._SkillCountDownRate = (_SequencePause)? 0.0f:1.0f;
		}		
	}

	/// <summary>
	/// Shared countdown in seconds. Update subtracts Time.deltaTime every frame in every state, and
	/// each timed state sets it on entry and polls for it to drop below zero.
	/// </summary>
	private float mCount;
	/// <summary>
	/// Raised when a hit kills a target (addDamage) or from the stage clear button;
	/// BossLastAttack_Update treats it as the boss being beaten.
	/// </summary>
	private bool mIsDefeat;
	//-------------------------------------------------------------------//
	public GameObject mTutorialObj;

	private bool mIsShootOk;
	/// <summary>
	/// Gates shooting, and VS play time is only counted while it is true. The setter also shows the
	/// player's guide line only when shooting is allowed and GameContext has the guide line turned
	/// on.
	/// </summary>
	public bool isShootOk
	{
		get { return mIsShootOk;}
		set {
			mIsShootOk = value;
			bool isGuide = mIsShootOk;
			if ( !GameContext.instance.isUseGuideLine() ) isGuide = false;
			mPlayerScript.setGuideLine( isGuide );
		}
	}
	private bool _SequencePause;

	float mTitleSlide;

	/// <summary>
	/// Step counter used by FullComboAction (counts down hits) and FadeOut (two-phase wait).
	/// </summary>
	int mStat;

	/// <summary>
	/// Set only in Walk_Enter once the current step reaches the last area, and cleared in
	/// InitStat_Enter.
	/// </summary>
	public bool mIsBoss;
	public GameObject mExplosionObj;
	public GameObject mFireObj;
	private GameObject mBossFireObj;
	public Transform mGameScreenBack;
	public Transform mGameScreenFront;

	public PauseScript mPauseScript;	
	public EffectManagerScript mEffectManagerScript;
	public BottomPartsCtrlScript mBottomPartsCtrlScript;

	/// <summary>
	/// Created lazily by getBallManager under the player object; DestroyBall drops it so the next
	/// call builds a fresh one.
	/// </summary>
	private GameObject mBallManagerObject = null;
	public GameObject mBallManagerPrefab;

	public SkillManagerScript mSkillManagerScript;
	public ContinuePanelScript mContinuePanelScript;

	public Camera mCamera;
	public Camera mMainCamera;

	//位置アンカー
	public UIAnchor mAnchor;

	/// <summary>
	/// Load flag shared by Walk, BossTargetLoad and MakeExtraTarget; each Enter resets it before
	/// its Update polls the loader.
	/// </summary>
	private bool isLoadEnd;
	/// <summary>
	/// Makes BossLastAttack_Update write the _POINT05 save only once per entry into that state.
	/// </summary>
	private bool isSaveTest;

	// Use this for initialization
	void Awake ()
	{
		mEnemyControllerScript = mEnemyControllerObject.GetComponent<EnemyControllerScript>();
	}

	public void init()
	{
		// Resets the player for a new run: stats, launcher, paused input, then the shared stat
		// record and skills.
		mPlayerScript.InitPlayerStat();
		//最初はハンデプラス無し
		mPlayerScript.initLauncher (0);
		mPlayerScript.setPause(true);
		GameContext.instance.initPlayerStat();
		GameContext.instance.mStatRecord.init();
		GameContext.instance.skillDebug();
		mSkillManagerScript.init();
	}

	public void close()
	{
		// Time scale is put back first so that later teardown, and coroutines that use
		// WaitForSeconds, are not left slowed or frozen.
		Time.timeScale = 1.0f;
		this.AllDestroyTarget();
		mEffectManagerScript.allClose();
		mSkillManagerScript.close();
		mEnemyControllerScript.destroyEnemy();
		mBottomPartsCtrlScript.setUpMode();
		// The background object is destroyed only if setBackground created it; its script
		// reference is cleared with it, so setBackground will build it again.
		if ( mBackgroundObject )
		{
			mBackgroundAnimationScript.closeData();
			Destroy( mBackgroundObject );
			mBackgroundObject = null;
			mBackgroundAnimationScript = null;
		}
		mPlayerScript.close();
		GameContext.instance.GameClear(true);
		GameContext.instance.stopAllSound();
		GameContext.instance.mMemberData.init();		
		GameContext.instance.isLastBattle = false;
		if ( GameContext.instance.mBattleEndData != null )
		{
			GameContext.instance.mBattleEndData.EventClear();
		}
		
		if ( GameContext.instance.mQuestEndData != null )
		{
			GameContext.instance.mQuestEndData.EventClear();
		}
		if ( mTutorialObj )
		{
			Destroy( mTutorialObj );
			mTutorialObj = null;
		}
		// Resume data is cancelled last, after the shared state has been reset.
		GameContext.instance.ResumeCancel();
	}

	void OnDestroy()
	{
		if ( mBossFireObj ) {
			Destroy( mBossFireObj );
			mBossFireObj = null;
		}		
	}

	/// <summary>
	/// Leaves the battle at once: clears targets and balls, closes enemies, drops the encounter
	/// flag and restores normal time before sending "RETIRE".
	/// </summary>
	public void retireGame()
	{
		GameContext.instance.stopAllSound();
		AllDestroyTarget();
		mEnemyControllerScript.closeEnemy();
		GameContext.instance.mPlayerStat.EncountBattle = false;
		Time.timeScale = 1.0f;
		this.send ("RETIRE");
	}	

	/// <summary>
	/// Removing the balls and blocking shots together means no ball left on the field can hit a
	/// target that is gone.
	/// </summary>
	public void	 AllDestroyTarget()
	{
		mTargetControllerScript.AllDestroyTarget();
		DestroyBall();
		isShootOk = false;
	}
	//ターゲットをすべて作り直し
	public void makeTarget()
	{
		mTargetControllerScript.makeTargets();
		mIsDefeat = false;
		mPlayerScript.InitArea();
	}

	//ターゲットを復活
	public void remakeTarget(bool isLast = false)
	{
		mTargetControllerScript.RestorePunchTarget(isLast);
		mIsDefeat = false;
		mPlayerScript.InitArea();
	}
	
	/// <summary>
	/// Lets shooting start 0.25 s after the call. WaitForSeconds uses scaled time, so a time scale
	/// of 0 would hold this back. It is started by name from CriticalInfo_Update and
	/// BossLastAttack_Enter.
	/// </summary>
	IEnumerator shootWait()
	{
		yield return new WaitForSeconds(0.25f);
		isShootOk = true;
	}

	private void makeBossLastTarget()
	{
		mTargetControllerScript.makeBossLastTargetBalls();
	}

	//音無し	
	public void RemakeTargetBalls()
	{
		isShootOk = false;
		mTargetControllerScript.RestorePunchTarget(false);
		mIsDefeat = false;
		isShootOk = true;
	}

	// Update is called once per frame
	void Update ()
	{
		mCount -= Time.deltaTime;
		calcPlayTime();
	}

	public void EnemyCharacterMake()
	{
		mEnemyControllerScript.setEnemyTbl();
	}

	/// <summary>
	/// Main hit path. The enemy controller applies the damage and says whether the hit killed,
	/// which feeds the combo count and mIsDefeat. A damage mark is spawned at the hit point with z
	/// forced to 50 under the effect holder. During the last battle a fixed boss punch effect is
	/// used; otherwise the punch effect gets the damage cut to an int, so 12.7 shows as 12.
	/// </summary>
	public void addDamage(int id, float dam, float sc, Vector3 pos, TargetControllerScript._PIN pinAttr, ShotParamScript.ShotStat stat)
	{
		bool isDead = addDirectDamage(id, dam, pos, stat);
		mEnemyControllerScript.addCombo( isDead );	
		
		GameObject work = Instantiate( mDamageMarkObject ) as GameObject;
		work.transform.position = new Vector3(pos.x, pos.y, 50.0f);
		work.transform.parent = mEffectHolder.transform;
		if ( isDead )
		{
			mIsDefeat = true;
		}

		if ( GameContext.instance.isLastBattle )
		{		
			this.mEffectManagerScript.makemBossLastShotPunch();
		}
		else
		{		
			mEffectManagerScript.setPunch( this.mEnemyControllerScript, id, sc, (int) dam, pos, pinAttr );
		}	
	}

	public int getCombo()
	{
		return mEnemyControllerScript.getCombo();
	}

	/// <summary>
	/// Applies damage without effects or combo; used by addDamage and by the full-combo finishing
	/// blow.
	/// </summary>
	public bool addDirectDamage(int id, float dam, Vector3 pos, ShotParamScript.ShotStat stat)
	{
		bool ret = mEnemyControllerScript.addDamage(id, dam, pos, stat);
		return ret;
	}

	public bool isAllDead()
	{
		bool ret = mEnemyControllerScript.isAllDead();
		return ret;
	}
	
	/// <summary>
	/// Counts as a defeat only while shooting is allowed, so pressing it between turns does
	/// nothing.
	/// </summary>
	public void OnClickStageClearButton()
	{
		if(this.isShootOk){
			mIsDefeat = true;
		}
	}
	
	//ターゲットを狙った敵の数を返す
	public int getTotalEnemy()
	{
		return this.mEnemyControllerScript.getTotalEnemy ();
	}
	
	//ターゲットが狙う前列の敵の数を返す
	public int getTotalFrontEnemy()
	{
		return this.mEnemyControllerScript.getTotalFrontEnemy ();
	}

	public void getCatcherCup(GameObject playerShotObj)
	{
		playerShotObj.GetComponent<PlayerShotScript>().isDead();
	}

	/// <summary>
	/// Adds the fever amount set in GameStatic before the shot object is ended.
	/// </summary>
	public void getChacker(GameObject playerShotObj)
	{
		addFever( GameStatic.instance.mAddChackerFever );
		playerShotObj.GetComponent<PlayerShotScript>().isDead();
	}


	public void initStatusDisp()
	{
		mScoreDispScript.init();
		mPauseScript.init();	
		mPlayerScript.particleActive(false);
	}

	/// <summary>
	/// During fever the score is multiplied by 5 before it is stored, so 120 points become 600, and
	/// the display shows the new total from player stats.
	/// </summary>
	public void addScore(int score)
	{
		int work = score;
		if ( GameContext.instance.mPlayerStat._IsFever ) work *= 5;
		GameContext.instance.mPlayerStat.addScore( work );
		mScoreDispScript.setScore( GameContext.instance.mPlayerStat._score );
	}

	public void addCoin(int coin)
	{
		GameContext.instance.mPlayerStat.addCoin( coin );
		mScoreDispScript.setCoin( GameContext.instance.mPlayerStat._coin );	
	}

	public void setExplosion(Transform trans)
	{
		GameObject work = Instantiate( mExplosionObj ) as GameObject;
		work.transform.parent = trans.parent;
		work.transform.localPosition = trans.localPosition;

		GameContext.instance.playSE( AudioDB.Category.Game, (int) AudioDB.Game.SE_beat_enemy );
	}

	/// <summary>
	/// The argument is not read; the flag is what VsEnemy_Update and FullComboReady_Update react
	/// to.
	/// </summary>
	public void allDestroyedTarget( int p )
	{
		mIsAllDestroy = true;
	}

	public void allDestroyedTargetEnd()
	{
		mIsAllDestroy = false;
	}

	//--------------------------------
	public EnemyControllerScript getEnemyControllerScript()
	{
		if ( mEnemyControllerScript == null)
		{
			mEnemyControllerScript = mEnemyControllerObject.GetComponent<EnemyControllerScript>();
		}		
		return mEnemyControllerScript;
	}

	public void addFever( float p )
	{
		mPlayerScript.addFever( p );
	}
	
	public void setFever( float p )
	{
		mPlayerScript.setFever( p );
	}	

	//プレイヤーにダメージを与えた時の処理
	public void AddPlayerDamage( float pow )
	{
		if ( GameContext.instance.mPlayerStat.NoDamageMode ) return;
		if ( getEnemyControllerScript().isFrontDead() ) return;
		GameContext.instance.mMemberData.mAtkEnm = pow;
		this.turnChange();
	}	
    public float Life
    {
        get { return GameContext.instance.mPlayerStat.Life; }
    }
    public float BaseLife
    {
        get { return GameContext.instance.mPlayerStat.BaseLife; }
    }

	/// <summary>
	/// The argument is stored as it stands; true turns damage off (BeatOut_Enter passes true).
	/// </summary>
	public void setNoDamageMode( bool isDamageMode )
	{	
        GameContext.instance.mPlayerStat.NoDamageMode = isDamageMode;
	}

	public bool isNoDamageMode
	{
		get{ return GameContext.instance.mPlayerStat.NoDamageMode;}
	}

	public bool isDead
	{
		get{ return GameContext.instance.mPlayerStat.isDead;}
	}

	/// <summary>
	/// Creates the ball holder on first use under the player. The local position set afterwards
	/// puts it at the player's origin, replacing the world position set just before.
	/// </summary>
	public GameObject getBallManager()
	{
		if ( mBallManagerObject == null)
		{
			mBallManagerObject = Instantiate( mBallManagerPrefab ) as GameObject;
			mBallManagerObject.transform.parent = mPlayerScript.gameObject.transform;
			mBallManagerObject.transform.position = new Vector3( 0.0f, 0.0f, -100.0f);
			mBallManagerObject.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f);
		}
		return mBallManagerObject;
	}

	public void totalShotRefresh()
	{
		mTurnDispScript.setTotalShot();
	}	

	/// <summary>
	/// Reads mBallManagerObject directly, so getBallManager must have created it first.
	/// </summary>
	public int getAliveBall()
	{
		PlayerShotScript[] playerShots = mBallManagerObject.GetComponentsInChildren<PlayerShotScript>();
		return playerShots.Length;
	}

	/// <summary>
	/// Unity destroys the object at the end of the frame; the reference is cleared right away so
	/// getBallManager makes a new holder.
	/// </summary>
	public void DestroyBall()
	{
		if ( mBallManagerObject != null)
		{
			Destroy( mBallManagerObject );
			mBallManagerObject = null;
		}		
	}


	/// <summary>
	/// Only the first ZoomCtrlScript found under the ball holder is reset.
	/// </summary>
	public void ballZoomReset()
	{
		if ( mBallManagerObject != null)
		{			
			ZoomCtrlScript[] scripts = mBallManagerObject.GetComponentsInChildren<ZoomCtrlScript>();
			if ( scripts.Length > 0)
			{
				scripts[0].resetZoom();
			}
		}
	}

	//-------------------------------------------------------//

	public void InitStat_Enter()
	{
		this.init();

		mIsDefeat = false;
		isShootOk = false;
		mIsBoss = false;
		GameContext.instance.isLastBattle = false;
		mIsAllDestroy = false;
		
		GameContext.instance.mPlayerStat._turn = 0;
		
		mTurnDispScript.init();
		initStatusDisp();
		AllDestroyTarget();
		mEnemyControllerScript.initEnemys( GameContext.instance.mStageNum );
		mTargetControllerScript.initTargets( GameContext.instance.mStageNum );
		this.mBackgroundAnimationScript.startGame();

		mTurnDispScript.initAreaNum( mEnemyControllerScript.getTotalArea() );		

		mPlayerScript.InitLifeBar();
		reflectionBaseLife();

		//レジューム判定
		if (GameContext.instance.mIsResume)
		{
			this.resumePlayerStatus();
		}
		else
		{
			this.savePoint( PlayerPrefsKey.SceneID._POINT00 );
		}
		send("ok");
	}
	//----------------------//
	public void isTutorial_Enter()
	{
		// "Yes" means the tutorial still has to be played; outside quest mode isTutorialEnd is
		// always true.
		bool isTutorialEnd = this.isTutorialEnd();
		if ( !isTutorialEnd ) 
		{
			send("Yes");
		}
		else
		{
			send("No");
		}
	}
	//----------------------//
	public void MakeTutorial_Enter()
	{
		// If the tutorial prefab does not load, nothing is created; MakeTutorial_Update still
		// sends "ok".
		string path = "Tutorial/TutorialGamePrefab";
		GameObject film = AssetBundleManager.DirectResourcesLoad( path ) as GameObject;
		if( film )
		{			
			mTutorialObj = UnityEngine.Object.Instantiate( film ) as GameObject;
			mTutorialObj.transform.parent = this.transform;
			// Gives the tutorial a back-reference so it can drive this controller.
			mTutorialObj.GetComponent< TutorialGameScript >().mGameControllerScript = this;
		}
	}

	public void MakeTutorial_Update()
	{
		send("ok");
	}

	//----------------------//
	public void InitScreen_Enter()
	{
		// Clears the enemy mask to alpha 0 and starts the screen fade; InitScreen_Update waits for
		// it to finish.
		Color col = new Color( 1.0f, 1.0f, 1.0f, 0.0f);;
		this.mEnemyControllerScript.setMaskColor( 0.0f, col );
		GameContext.instance.BlackClear();
	}

	//----------------------//
	public void InitScreen_Update()
	{
		if ( GameContext.instance.isBlackClearEnd() ) {
			this.send ("ok");
		}
	}

	public void StageTitle_Enter()
	{

	}

	public void TargetDisp_Enter()
	{
		GameContext.instance.playBGM( (int)AudioDB.Music.TARGET_DISP );		
	}

	//----------------------//
	//背景終了待ち
	public void LoadOpening_Enter()
	{		
		// A null opening prefab path, or a prefab that fails to load, skips the opening with "No".
		string path = GameContext.instance.mOpeningPrefab;
		if ( path == null )
		{
			send("No");
			return;
		}
		GameObject film = AssetBundleManager.DirectResourcesLoad( path ) as GameObject;
		if( film )
		{			
			GameObject work = UnityEngine.Object.Instantiate( film ) as GameObject;
			work.transform.parent = this.transform;
			
			send ("Yes");
			GameContext.instance.playSE( AudioDB.Category.Game, (int) AudioDB.Game.SE_move_pan );
		}
		else
		{
			send("No");
		}
	}

	public void Title_Enter()
	{

	}

	//----------------------//	
	//背景終了待ち
	public void isTutorial02_Enter()
	{
		// Waits 0.1 s of the shared countdown before deciding, then gives the same answer as
		// isTutorial_Enter.
		mCount = 0.1f;
	}

	//----------------------//	
	public void isTutorial02_Update()
	{
		if ( 0.0f > mCount )
		{
			bool isTutorialEnd = this.isTutorialEnd();
			if ( !isTutorialEnd ) {
				send( "Yes" );
			}
			else
			{
				send( "No" );
			}
		}
	}

	//----------------------//
	//BGM再生
	public void BGMStart_Enter()
	{
		// Picks the music from the attribute of the first enemy in the last wave, so at least one
		// wave with one enemy is needed; unknown attributes fall back to the TIGER track.
		var mWaveMax = GameContext.instance.mQuestEnemyParam.mWaveList.Length;
		var attr = GameContext.instance.mQuestEnemyParam.mWaveList[mWaveMax-1].enemydata[0].Attr;
		switch( attr )
		{
			case CardParam.ATTR.ATTR_TIGER:		GameContext.instance.playBGM( (int)AudioDB.Music.TIGER );	break;
			case CardParam.ATTR.ATTR_FALCON:	GameContext.instance.playBGM( (int)AudioDB.Music.FALCON );	break;
			case CardParam.ATTR.ATTR_SCORPION:	GameContext.instance.playBGM( (int)AudioDB.Music.SCORPION );	break;
			default:							GameContext.instance.playBGM( (int)AudioDB.Music.TIGER );	break;
		}
		send("ok");
	}

	//----------------------//
	//BGM再生
	public void BGMTutorial_Enter()
	{
		GameContext.instance.playBGM( (int)AudioDB.Music.TIGER );
		send("ok");
	}

	//----------------------//
	//各パラメータの状態初期化
	public void Start_Enter()
	{
		// Releases the player pause and restores the saved fever count. A resumed session goes to
		// "ResumeCheck"; otherwise particles are turned on and play continues.
		mSkillManagerScript.textureLoad();
		mBackgroundAnimationScript.setBackGroundColor( new Color( 1,1,1,1) );

		mPlayerScript.setPause( false );
		mPlayerScript.setFever( GameContext.instance.mPlayerStat._feverCount );
		mPlayerScript.setFeverScaleAction();

		if ( GameContext.instance.mIsResume )
		{
			send("ResumeCheck");
		}
		else
		{
			mPlayerScript.particleActive(true);
			send("ok");
		}
	}

	//----------------------//
	public void ResumePoint_Enter()
	{	
		// Refreshes score, coins, items and shot count from the restored stats before resumed
		// skills and battle points are recalculated.
		mScoreDispScript.setScore ( GameContext.instance.mPlayerStat._score );
		mScoreDispScript.setCoin ( GameContext.instance.mPlayerStat._coin );
		mScoreDispScript.setItemNum( GameContext.instance.mPlayerStat.mDropItemNum );
		totalShotRefresh();

		mSkillManagerScript.ResumeGame();
		GameContext.instance.mMemberData.battlePointCalc();

		mPlayerScript.particleActive(true);

		// "FALSE" sends the flow to the resume warning when GameContext reports the resume count
		// alert.
		if ( GameContext.instance.isResumeCountAlert() )
		{
			send("FALSE");
		}
		else
		{
			send ("ok");
		}
	}

	//リジューム時の警告	
	public void ResumePointAlert_Enter()
	{
		// The state only moves on when the dialog is closed, through its close callback.
		CommonDialog.GetInstance().Open( CommonDialog.View.ResumeWarning );
		CommonDialog.GetInstance().SetClosedCallBack( () => {
			this.send ("ok");
		});
	}

	//----------------------//
	//ステータス計算
	public void StatusRefrection_Enter()
	{
		GameContext.instance.mMemberData.calc();
		this.send("ok");
	}

	//----------------------//
	public void Walk_Enter()
	{
		// Marks the boss area when the step index reaches total - 1; with 5 areas that is step 4.
		// It then starts the walk and begins loading the next targets while walking.
		isLoadEnd = false;

		int total = mEnemyControllerScript.getTotalArea();
		if ( GameContext.instance.getStepIDNum() >= total -1)
		{
			mIsBoss = true;
		}

		GameContext.instance.mPlayerStat._turn = 0;
		mEnemyControllerScript.gaugeDisp( false );
		mBackgroundAnimationScript.setBossBG( mIsBoss );
		mBackgroundAnimationScript.startWalk();	
		setPausePermission( true );
		mBackgroundAnimationScript.setBackGroundColor( new Color( 1,1,1,1) );

		//先読み開始
		mTargetControllerScript.loadStart();

		// After 3 s without the load finishing, Walk_Update shows the connecting indicator.
		mCount = 3.0f;
	}
	
	//----------------------//
	public void Walk_Update()
	{
		//3sec呼ばれない場合
		//接続中を表示しておく
		if ( mCount < 0.0f && !CommonDialog.GetInstance().IsExec() && !ConnectingScreen.IsShowDialog() )
		{
			ConnectingScreen.ShowMiniIndicator();
		}
		// Restarts the walk animation whenever it finishes, so walking loops until the load
		// completes.
		if ( mBackgroundAnimationScript.isAnimEnd() )
		{
			mBackgroundAnimationScript.walk();
		}

		if ( !isLoadEnd )
		{
			if ( mTargetControllerScript.loadTargetData() )
			{
				isLoadEnd = true;
			}
		}

		// Success is checked before the loader's error flag, so a finished load wins even if an
		// error was also flagged.
		if ( isLoadEnd ) {
			Color col = new Color( 1.0f, 1.0f, 1.0f, 0.0f);
			mEnemyControllerScript.setMaskColor( 0.0f, col );
			send( "ok" );
		}
		else if (mTargetControllerScript.mIsLoadErr)
		{
			send( "FAILED" );
		}
	}

	/// <summary>
	/// Hides the indicator that Walk_Update may have shown, whichever event left the state.
	/// </summary>
	public void Walk_Exit()
	{
		//接続中をきっておく
		if ( ConnectingScreen.IsShowDialog() )
		{
			ConnectingScreen.HideMiniIndicator();
		}
	}

	//リトライが可能
	public void WalkErr_Enter()
	{
		// Button 0 retries by sending "ok" once the dialog goes to its next step; button 1 reboots
		// the game.
		CommonDialog.GetInstance().SetButton0_CallBack( () => {
			CommonDialog.GetInstance().SetNextCallBack( () => {
				this.send( "ok" );
			});
			return -1;
		});
		CommonDialog.GetInstance().SetButton1_CallBack( () => {
			CommonDialog.GetInstance().SetNextCallBack( () => {
				//リブート処理
				GameContext.instance.sceneControllerScript.rebootGame();
			});
			return -1;
		});
		CommonDialog.GetInstance().Show( CommonDialog.DialogType.RetryConnect ); 
	}

	//----------------------//
	public void Encount_Enter()
	{
		// Builds the enemy table and starts the same 3 s indicator timer used by Walk.
		EnemyCharacterMake();
		mCount = 3.0f;
	}

	//----------------------//
	public void Encount_Update()
	{
		//3sec呼ばれない場合
		//接続中を表示しておく
		if ( mCount < 0.0f && !CommonDialog.GetInstance().IsExec() && !ConnectingScreen.IsShowDialog() )
		{
			ConnectingScreen.ShowMiniIndicator();
		}

		// Enemies appear only once their data has loaded and the background animation has ended.
		if ( mEnemyControllerScript.isLoadEnd() &&  mBackgroundAnimationScript.isAnimEnd() )
		{
			//アニメ終わったので出現
			mEnemyControllerScript.makeEnemys();
			
			// The area counter is not advanced in VS battles.
			if ( GameContext.instance.getGameMode() != StageID.MODE.MODE_VS_BATTLE )
			{
				mTurnDispScript.setAreaNum();
			}
			if ( this.mSequencePause ) 
			{
				mEnemyControllerScript.gaugeDisp( false );		
			}
			else
			{
				mEnemyControllerScript.gaugeDisp( true );
			}

			//チュートリアル中は特別でクリティカル有効
			bool isTutorial = false;

			//戦闘ステップ場合で且つ、最低クリティカル1以上設定がある場合
			if ( isTutorial ) {
				this.setCriticalInfo();			
			}
			this.send( "ok" );
		}
	}

	public void Encount_Exit()
	{
		//接続中をきっておく
		if ( ConnectingScreen.IsShowDialog() )
		{
			ConnectingScreen.HideMiniIndicator();
		}
	}
	//----------------------//

	public void BossCheckBefore_Update()
	{		
		mBackgroundAnimationScript.setBackGroundColor( new Color( 0.75f, 0.75f, 0.75f, 1.0f) );
		bool isSend = false;
		//ざんねん
		if ( GameContext.instance.mIsResume && GameContext.instance.mResumeSceneID >= PlayerPrefsKey.SceneID._POINT03 )
		{
			isSend = true;
			this.send("ResumeCheck");
		}
		else if ( mIsBoss )
		{
			isSend = true;
			this.send("TRUE");
		}
		else
		{
			this.send("FALSE");
		}
		//マスク化を戻しておく
		if ( isSend )
		{
			Color col = new Color( 1.0f, 1.0f, 1.0f, 1.0f);
			mEnemyControllerScript.setMaskColor( 0.0f, col );
		}	
	}
	
	//----------------------//

	public void BossEncount_Enter()
	{
		mEnemyControllerScript.setBossEncount(true);
		mEffectManagerScript.makemBossEncount();
	}

	public void BossEncount_Exit()
	{
		mEffectManagerScript.closeDispObj();
	}

	//----------------------//
	public void BossGoBack_Enter()
	{
		mEnemyControllerScript.setBossEncount(false);
	}

	//----------------------//
	public void BossTargetLoad_Enter()
	{
		// Only the last attack has boss target data to load; otherwise the wait ends on the first
		// update.
		bool isLast = GameContext.instance.isLastAttack();
		if ( isLast )
		{
			isLoadEnd = false;
		}else
		{
			isLoadEnd = true;
		}
	}
	
	//リザルトから戻った場合もこの状態
	//----------------------//
	public void BossTargetLoad_Update()
	{
		if ( !isLoadEnd )
		{
			//ターゲットのロード完了まで待つ
			if ( mTargetControllerScript.loadBossLastTargetData() )
			{
				isLoadEnd = true;
			}
		}

		// All sound stops before moving on.
		if ( isLoadEnd )
		{
			GameContext.instance.stopAllSound();
			send( "ok" );
		}
	}

	//----------------------//
	public void BossBGMStart_Enter()
	{
		GameContext.instance.playBGM( (int)AudioDB.Music.BOSS_LAST );
		send("ok");
	}

	//----------------------//
	public void isBoss_Enter()
	{
		if ( mIsBoss )
		{
			send("TRUE");
		}
		else
		{
			send("FALSE");
		}
	}

	//----------------------//
	public void PositionChange_Enter()
	{
		// Zeroing mReboneNum makes the next MakeTarget_Enter build new targets instead of
		// restoring the old ones.
		mTargetControllerScript.setNextTargetID();
		mEnemyControllerScript.resetCombo();
		mEnemyControllerScript.setFrontEnemy();
		mTargetControllerScript.mReboneNum = 0;
	}

	//リザルトから戻った場合もこの状態
	//----------------------//
	public void PositionChange_Update()
	{
		//ターゲットの移動完了
		if ( !mEnemyControllerScript.isMoving() )
		{
			send( "ok" );
		}
	}

	public void PositionChange_Exit()
	{

	}

	public void VsStart_Enter()
	{
		Color col = new Color( 1.0f, 1.0f, 1.0f, 1.0f);
		mEnemyControllerScript.setMaskColor( 0.25f, col );

		send ("ok");
	}

	//----------------------//
	public void MakeTarget_Enter()
	{
		// Cancels fever and routes the last battle to "BOSS_LASTATTACK". Otherwise it builds new
		// targets when mReboneNum is 0, or restores punched ones, and turns damage back on.
		this.mIsAllDestroy = false;

		mPlayerScript.cancelFever();

		if ( GameContext.instance.isLastBattle )
		{
			this.send("BOSS_LASTATTACK");
		}
		else
		{
			if(mTargetControllerScript.mReboneNum == 0){
				this.makeTarget();
			}else{
				this.remakeTarget();
			}
			this.setNoDamageMode( false );			

			this.send( "ok" );
		}
	}

	//----------------------//
	public void StateSave_Enter()
	{
		// Writes resume point _POINT02 and, if a target holder exists, its target data for resume.
		this.savePoint(PlayerPrefsKey.SceneID._POINT02);
		if( mTargetControllerScript.mTargetHolderScript)
		{
			mTargetControllerScript.mTargetHolderScript.makeResumeTargetData();
		}
		send("ok");
	}

	//クリティカルの表示開始
	public void CriticalInfo_Enter()
	{
		// Counts down the turns before a critical. With 2 turns left it drops to 1 with no
		// critical; the next entry reaches 0, sets mIsCritical and sets the critical info up
		// again. At 0 or below nothing happens.
		if ( GameContext.instance.mPlayerStat.mCriticalInfoTurn > 0 )
		{
            mEnemyControllerScript.updateCriticalInfo();

			GameContext.instance.mPlayerStat.mCriticalInfoTurn--;
			if ( 0 >= GameContext.instance.mPlayerStat.mCriticalInfoTurn )
			{
				//クリティカル発生
				GameContext.instance.mPlayerStat.mIsCritical = true;			
				this.resetCriticalInfo();
			}
		}
	}

	public void CriticalInfo_Update()
	{
        //クリティカルの表示が完了したかどうか
        bool isReady = mEnemyControllerScript.isCriticalInfoEnd();

		//開始処理が終わり、かつ、標示設定完了した場合
		if ( isReady )
		{
			StartCoroutine( "shootWait" );
			this.send( "ok" );
		}
	}

	public void CriticalInfo_Exit()
	{		
		mEnemyControllerScript.closeCriticalInfo();
	}

	//----------------------------------------------------------------------//
	public void enemyUpdate()
	{
		// "ok" when the front enemy is dead, after which the saved pin data is cleared and saved
		// empty; otherwise an active fever sends "FEVER_START".
		mEnemyControllerScript.deadFallCheck();

		if ( mEnemyControllerScript.isFrontDead() )
		{
			this.send( "ok" );
			//終了したのでセーブデータ消
			GameContext.instance.mPlayerStat.celanPinStringData ();
			GameContext.instance.mPlayerStat.savePinData();
		}
		else if ( GameContext.instance.mPlayerStat._IsFever )
		{
			this.send( "FEVER_START" );
		}
	}

	public void VsEnemy_Update()
	{
		// Checks in priority order: time limit, then sequence pause (hides the gauge and sends
		// nothing), then all targets destroyed, then the normal enemy check. A timeout blocks
		// shots, records a time-over result and fires VSTIME_OUT into the state machine directly.
		bool isTimeOut = GameContext.instance.mPlayerStat.isVsLimit();
		if ( isTimeOut )
		{
			this.isShootOk = false;
			GameContext.instance.mClearState = StageID.ClearState._BATTLE_TIME_OVER;
			Fsm.Event( "VSTIME_OUT" );
		}
		else if ( this.mSequencePause )
		{
			mEnemyControllerScript.gaugeDisp( false );
		}
		else if ( mIsAllDestroy )
		{
			this.send( "ALLTARGET_DESTROY" );
		}
		else
		{
			this.enemyUpdate();
		}
	}

	public void VsEnemy_Exit()
	{
		// Clearing the pause also puts the skill countdown rate back to 1.
		mSequencePause = false;
	}

	public void FeverStartEffect_Enter()
	{
		//ダメージ効果発動
		this.mPlayerScript.startFeverEffect();
		GameContext.instance.mStatRecord.addCount( StatRecord.Stat._FeverEffCount, 1 );
	}

	//大当たりに移動不可能
	public void FeverStartEffect_Exit()
	{		
		// Balls are removed before the punched targets come back, so no ball is left over from
		// before the fever.
		this.DestroyBall();
		//ターゲットリストア
		mTargetControllerScript.RestorePunchTarget();
	}

	public void WaitFeverStartEffect_Enter()
	{
		// Waits 0.5 s only when fever skills were started; with none, the state passes once a
		// frame's time has been subtracted.
		this.mCount = 0.0f;
		var count = mSkillManagerScript.makeSkillCount( Skill.PROC.PROC_FEVER );		
		if ( count > 0 ) mCount = 0.5f;		
	}

	public void WaitFeverStartEffect_Update()
	{
		if ( 0.0f > mCount ) {
			this.send("ok");
		}
	}

	public void FeverSlot_Enter()
	{		
		this.mPlayerScript.startFeverSlot();
	}

	public void FeverSlot_Update()
	{
		//Fever後には当たり無し	
	}

	public void EnemyFall_Enter()
	{
	
	}

	public void EnemyFall_Update()
	{

	}

	public void EnemyFall_Exit()
	{		
	
	}

	public void FullComboReady_Enter()
	{
		// Stops shots and removes the punch effect before the enemies enter full-combo mode.
		isShootOk = false;
		mEffectManagerScript.deletePunch();
		mSkillManagerScript.setCutIn( 0 );
		mEnemyControllerScript.fullCombo( true );
	}

	public void FullComboReady_Update()
	{
		// Waits until mIsAllDestroy is false again, and the exit clears it as well.
		if ( !this.mIsAllDestroy )
		{
			this.send( "ok" );
		}
	}

	public void FullComboReady_Exit()
	{
		mEnemyControllerScript.fullCombo( false );
		mIsAllDestroy = false;		
	}

	//----------------------//
	//全体攻撃画面パッと
	public void FullComboAction_Enter()
	{
		// The first hit comes after 0.2 s, then one every 0.1 s. mStat counts 10, 9, …, 0, -1, so
		// 11 hits land before it goes negative, about 1.2 s in. From then on each tick deals the
		// full-combo damage and checks the front enemy. A kill re-enables shooting and sends "ok";
		// otherwise player damage starts, and because mStat stays negative the block repeats every
		// 0.1 s while the state is active.
		mCount = 0.2f;
		mStat = 10;
	}
	
	//----------------------//
	public void FullComboAction_Update()
	{
		if ( 0.0f > mCount )
		{
			mEffectManagerScript.setPunch( null, -1 ,-1);			
			mEnemyControllerScript.ActionDamage();			
			mCount = 0.1f;
			mStat--;
			if ( 0 > mStat )
			{
				float power = GameContext.instance.mMemberData._fullComboPoint;
				addExDamageEffect( power );
				GameContext.instance.mStatRecord.addCount(StatRecord.Stat._FullComboCount, 1);
				if ( mEnemyControllerScript.isFrontDead() )
				{
					this.isShootOk = true;
					this.send("ok");
				}
				else
				{
					this.getEnemyControllerScript().addPlayerDamage();
				}
			}
		}
	}

	public void FullComboAction_Exit()
	{
		//なにもしない
	}

	/// <summary>
	/// Hits the first front enemy; a negative index means there is none and nothing happens. The
	/// damage is cut to an int for the punch display.
	/// </summary>
	public void addExDamageEffect(float _dam)
	{
		int id = mEnemyControllerScript.getFrontUseIndex(0);
		if ( 0 <= id )
		{
			addDirectDamage( id, _dam, Vector3.zero , ShotParamScript.ShotStat._NORMAL );
			mEffectManagerScript.setPunch( null, -1, (int) _dam );
		}		
	}

	public void setMemberEffectParticle( int plId )
	{
		mEffectManagerScript.setMemberEffectParticle( plId );
	}

	public void setEffectParticle( EffectManagerScript.Particle id )
	{
		mEffectManagerScript.setEffectParticle( id );
	}

	public void setEffectPowUp( int plId )
	{
		mEffectManagerScript.setEffectPowUp( plId );
	}

	//----------------------//
	//全滅チェック
	public void EnemyAllDead_Update()
	{
		if ( mEnemyControllerScript.isAllDead() ) {
			send( "Yes" );
		}
		else
		{
			send( "No" );
		}
	}

	//----------------------//
	//全滅クリアパッと
	public void DeadWait_Enter()
	{
	}

	//----------------------//
	public void DeadWait_Update()
	{
		// Waits for the enemy death animation to finish.
		if ( mEnemyControllerScript.isDeadWait() )
		{
			send( "ok" );
		}
	}

	public void DeadWait_Exit()
	{
		//なにもしない
	}

	public void isVSWin_Update()
	{
		// The VS result depends only on whether the player's life ran out.
		if ( isDead ) {
			send("No");
		}
		else
		{
			send("Yes");
		}
	}

	public void VSResultWin_Enter()
	{
		GameContext.instance.playBGM( (int)AudioDB.Music.VSWIN	 );
	}

	public void VSResultLose_Enter()
	{
		GameContext.instance.playBGM( (int)AudioDB.Music.BEATOFF	 );	
	}

	public void Result_Enter()
	{
		GameContext.instance.playBGM( (int)AudioDB.Music.VSWIN	 );
	}

	//----------------------//
	//全滅クリアパッと
	public void BossCheck_Enter()
	{
		// Ends any running fever and clears the mask to alpha 0 over 0.25 s.
		if ( GameContext.instance.mPlayerStat._IsFever )
		{
			mPlayerScript.initFever();
		}
		Color col = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
		mEnemyControllerScript.setMaskColor( 0.25f, col );
	}

	//----------------------//
	public void BossCheck_Update()
	{
		// Same last-area test as Walk_Enter. In the last area, a pending last attack sends "TRUE";
		// otherwise the boss is defeated right away, shooting stops and "LastBattleTrough" skips
		// the last attack.
		int total = mEnemyControllerScript.getTotalArea();
		if ( GameContext.instance.getStepIDNum() >= total -1)
		{						
			bool isLast = GameContext.instance.isLastAttack();
			if (isLast)
			{
				send("TRUE");
			}
			else
			{
				mEnemyControllerScript.BossDefeat();
				mPlayerScript.setEnd( true );
				isShootOk = false;
				send("LastBattleTrough");
			}
		}
		else
		{
			send("FALSE");
		}
	}

	public void AddScore_Enter()
	{
		// Adds the wave score and records the wave clear in the stat record.
		GameStatic.instance.mScore.addScore();
		mScoreDispScript.setScore( GameContext.instance.mPlayerStat._score );
		GameContext.instance.mStatRecord.waveClear();
		GameContext.instance.mStatRecord.clearState();
		send("ok");
	}

	public void BeatOut_Enter()
	{
		//ここからはダメージを貰わない
		this.setNoDamageMode( true );		
		mBackgroundAnimationScript.setBackGroundColor( new Color( 1,1,1,1) );
	}

	//----------------------//
	public void BeatOut_Update()
	{
		// Waits until no enemy is active, with no damage taken in the meantime.
		if ( mEnemyControllerScript.isSomebodyActive() == false )
		{
			this.isShootOk = false;
			send("ok");
		}	
	}

	//----------------------//
	public void BeatOut_Exit()
	{
		AllDestroyTarget();
		mEnemyControllerScript.closeEnemy();
	}

	//アイテムドロップ条件
	public void ItemDropCheck_Update ()
	{			
		// In a boss area "FALSE" skips the normal drop; other areas use the same drop check as the
		// boss path.
		if ( mIsBoss )
		{
			send("FALSE");
		}
		else
		{
			BossItemDropCheck_Update();
		}
	}

	//ボスアイテムドロップ条件
	public void BossItemDropCheck_Update ()
	{		
		//何回を計算してアイテムドロップさせる
		int current = mEnemyControllerScript.mDeadNumber;
		
		//ドロップ率取得
		var rate = GameContext.instance.mPlayerStat.getDropItem( current );		

		if ( rate == 0 ) {
			send( "FALSE" );
		}
		else {
			send( "TRUE" );
		}
	}

	public void ItemDrop_Exit ()
	{
		//ドロップに成功したので
		GameContext.instance.mPlayerStat.addDropItemNum(1);
		mScoreDispScript.setItemNum( GameContext.instance.mPlayerStat._dropItemNum );
	}

	public void BossItemDrop_Exit ()
	{
		ItemDrop_Exit();
	}

	public void BossAttackComment_Enter()
	{		
		// Clears fever, balls and combo and revives the enemies. With no last shot yet the targets
		// are removed; otherwise they are only deactivated so BossLastAttack_Enter can restore
		// them.
		mPlayerScript.initFever();
		this.DestroyBall();
		mEnemyControllerScript.resetCombo();
		mEnemyControllerScript.ReboneEnemys(1.0f);
		this.setNoDamageMode( false );		
		//対象がなくなってる場合は消す
		if ( GameContext.instance.mPlayerStat._lastShotNum == 0 ) {
			AllDestroyTarget();
		}
		else {
			mTargetControllerScript.activeTarget(false);
		}
		mCount = 2.0f;

		mEffectManagerScript.makeBossLastAttackInfo();
		mBottomPartsCtrlScript.setDownMode();
		mIsDefeat = false;
		isShootOk = false;
		GameContext.instance.mStatRecord.addCount(StatRecord.Stat._LastShotTurn, 1);
	}

	public void BossAttackComment_Exit()
	{		
		// From here on addDamage uses the last-shot effect, MakeTarget_Enter routes to the last
		// attack, and the defence and damage skill states are skipped.
		GameContext.instance.isLastBattle = true;
	}

	//----------------------//
	public void BossLastAttack_Enter()
	{	
		bool isRemake = false;
		//初撃、もしくは対象なし
		if ( GameContext.instance.mPlayerStat._lastShotNum == 0 ) {
			isRemake = true;
		}
		if ( this.mTargetControllerScript.mTargetGroup == null ) {
			isRemake = true;
		}
		
		if ( isRemake ) {		
			this.makeBossLastTarget();
		}else {
			this.remakeTarget(true);
		}
		this.DestroyBall();
		mPlayerScript.initLauncher(1);

		//追加リジューム用
		if ( GameContext.instance.mIsResume && GameContext.instance.mResumeSceneID == PlayerPrefsKey.SceneID._POINT05 ) {
			mPlayerScript.ResumeShot();
			GameContext.instance.ResumeComplete();
		}
		
		StartCoroutine("shootWait");
		isSaveTest = false;
	}
	//----------------------//
	public void BossLastAttack_Update()
	{
		// A kill ends the boss and sends "SUCCESS". Once the player can no longer shoot, the state
		// is saved once at _POINT05, and "FAILED" is sent when no ball is left alive.
		if ( mIsDefeat )
		{	
			//敵本体機能止める
			mEnemyControllerScript.BossDefeat();
			mPlayerScript.setEnd( true );
			isShootOk = false;
			this.ballZoomReset();
			send("SUCCESS");
		}
		else if ( ! mPlayerScript.canShot() ) {
			if ( !isSaveTest )
			{
				savePoint(PlayerPrefsKey.SceneID._POINT05);
				isSaveTest = true;
			}
			if ( 0>= mPlayerScript.getAliveBall() ){	//獲得者が0なら失敗を
				send("FAILED");
			}
		}

	}

	public void BossLastAttack_Exit()
	{
		// The launcher is set up again with -1 on leaving; init uses 0 and the last attack uses 1.
		mPlayerScript.initLauncher(-1);

		this.mBottomPartsCtrlScript.setUpMode();
		mPlayerScript.initFever();
	}

	//----------------------//
	public void BossFailed_Enter()
	{
		this.isShootOk = false;
		this.mEffectManagerScript.makemBossLastShotFailed();
	}

	public void BossFailedNext_Enter()
	{
		this.getEnemyControllerScript().addPlayerDamage();
	}

	//----------------------//
	//＞＞＞＞＞＞＞＞＞＞＞＞＞＞＞＞＞＞＞＞＞＞＞＞＞＞＞＞＞＞//

	public void StageClearCheck_Update()
	{
		// A boss stage is cleared; otherwise the step ID and enemy count advance and "FALSE" goes
		// on to the next area.
		if ( mIsBoss )
		{
			send("TRUE");
		}
		else
		{
			int current = GameContext.instance.getStepIDNum();
			current++;
			GameContext.instance.setStepID( current );
			GameContext.instance.mPlayerStat._enemyNum++;
			send("FALSE");
		}
	}

	//----------------------//
	public void StageClear_Enter()
	{
		AllDestroyTarget();

		// StateMachine側でクリア状態に設定済みに付き、この値を設定する
		GameContext.instance.mClearState = ( GameContext.instance.mPlayerStat.mStageID.mode == StageID.MODE.MODE_QUEST ) ? StageID.ClearState._QUEST_CLEAR : StageID.ClearState._BATTLE_WIN;
		
		Color col = new Color( 1.0f, 1.0f, 1.0f, 0.0f);
		this.mEnemyControllerScript.setMaskColor( 0.25f, col );

		setPausePermission( false );
		this.mEnemyControllerScript.closeEnemy();
		GameContext.instance.stopAllSound();

		//誰がクリアしたか
		var mode = GameContext.instance.getGameModeString();
		send (mode);
	}

	public void VictoryDisp_Enter()
	{
		GameStatic.instance.mScore.addClearScore();
		mScoreDispScript.setScore( GameContext.instance.mPlayerStat._score );
		mEffectManagerScript.makeVictoryDisp();
		send( "ok" );
	}

	public void VSWinDisp_Enter()
	{
		//クリア
		mEffectManagerScript.makeVSWinDisp();
		send( "ok" );
	}

	public void CanvassingDisp_Enter()
	{
	}

	//----------------------//
	//リタイアのヨミ込み
	//----------------------//
	public void Retire_Update()
	{
		GameContext.instance.mClearState = ( GameContext.instance.mPlayerStat.mStageID.mode == StageID.MODE.MODE_QUEST ) ? StageID.ClearState._QUEST_RETIRE : StageID.ClearState._BATTLE_RETIRE;	
		send( "ok" );
	}

	string netWorkSendMss;
	//----------------------//
	public void ClearNetworkAccess_Enter()
	{
		// "SUCCESS" or "FAILED" is stored here by the server callback. The Update sends it only
		// after at least 3 s, so the clear effects play even if the reply comes fast. Without a
		// ServerManager instance "SUCCESS" is sent at once.
		netWorkSendMss = null;

		//演出停止を設ける
		mCount = 3.0f;

		if (ServerManager.IsInstance())
		{
			GameContext.instance.UpdateQuestFinishData();
			SendClearData();
		}
		else
		{
			this.send("SUCCESS");
		}

		ConnectingScreen.ShowMiniIndicator();
		GameContext.instance.resetResumeCount();
	}

	//----------------------//	
	public void ClearNetworkAccess_Update()
	{
		//演出停止
		if ( mCount < 0.0f && netWorkSendMss != null )
		{
			this.send( netWorkSendMss );
		}
	}

	//----------------------//	
	public void ClearNetworkAccess_Exit()
	{
		//エフェクト全部消しておく
		mEffectManagerScript.closeDispObj();

		ConnectingScreen.HideMiniIndicator();
	}

	//クリア時の通信
	private void SendClearData()
	{
		//クリアしたので敵がだすデータを削除しておく
		GameContext.instance.mQuestEnemyParam = null;
		//クリア内容通知
		switch( GameContext.instance.mPlayerStat.mStageID.mode )
		{
		case StageID.MODE.MODE_QUEST:
			QuestFinishData	questFinishData = GameContext.instance.mQuestFinishData;
							questFinishData.Id = GameContext.instance.QuestMstID;
							questFinishData.Result = GameContext.instance.mPlayerStat.mStageID.mClearState;
			
			var hashtable = QuestFinishData.ConvertToJson( questFinishData ) as System.Collections.Hashtable;
			// Adds the event treasure box fields to the same hashtable before it is encoded.
			EventParam.BakusouFinishData.ToJsonFiled( ref hashtable, GameContext.instance.mBakusouEventTresureBoxParam );
			var jsonEncodedString = NetworkSecurity.JsonEncode( hashtable, Ralnezo.Security.Mode.X_OR );
			{
				var module = new ServerModule( "quest/endQuest/" + jsonEncodedString, false );
				module.SetCallBackOnLoadEnd( m => {
					var serverModule = m as ServerModule;
					if ( serverModule == null ) return true;
					
					if( serverModule.Request.exception != null )
					{
						AppDebug.LogError( "Quest:"+serverModule.Request.exception.ToString() );
						CommonDialog.GetInstance().SetButton0_CallBack(  () => {
							CommonDialog.GetInstance().SetNextCallBack(  () => {
								ServerManager.GetInstance().Request( module );
							});
							return -1;
						});
						// In this branch the reboot runs straight from the button callback, not
						// through SetNextCallBack.
						CommonDialog.GetInstance().SetButton1_CallBack(  () => {
							//リプート処理
							GameContext.instance.sceneControllerScript.rebootGame();
							return -1;
						});
						CommonDialog.GetInstance().Show(CommonDialog.DialogType.RetryConnect); 
						return true;
					}
					
					//タイムアウト処理
					bool isErr = false;
					if ( ServerModule.timeOut( serverModule ) )
					{
						CommonDialog.GetInstance().SetButton0_CallBack(  () => {
							CommonDialog.GetInstance().SetNextCallBack(  () => {
								ServerManager.GetInstance().Request( module );
							});
							return -1;
						});
						CommonDialog.GetInstance().SetButton1_CallBack(  () => {
							CommonDialog.GetInstance().SetNextCallBack(  () => {
								GameContext.instance.sceneControllerScript.rebootGame();
							});
							return -1;
						});
						CommonDialog.GetInstance().Show(CommonDialog.DialogType.RetryConnect); 
					}
					else if (ServerModule.isSuccess( serverModule ) )
					{					
						string str = serverModule.Request.response.Text;
						AppDebug.Log( str );
						string jsonDecodeString = Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, str );
						AppDebug.Log( jsonDecodeString );
						
						var json = Dorbetor.NewJSON.JsonDecode( jsonDecodeString ) as System.Collections.Hashtable;
						// The reply counts as an error only when "err" is present, not null and
						// not empty.
						if(json.Contains("err") && json["err"] != null && !string.IsNullOrEmpty(json["err"].ToString())) {
							Debug.LogError(json ["err"].ToString());
							isErr = true;
						}
						
						if (!isErr)
						{
							var questEndData = new QuestEndData();
							if ( jsonDecodeString != null )
							{
								// Card, asset, player, deck and quest area data are applied only
								// when the reply converts; a conversion failure still stores the
								// empty result and reports "FAILED".
								if ( QuestEndData.ConvertFromJson( ref questEndData, json ) )
								{ 
									GameContext.instance.mQuestEndData = questEndData;
									netWorkSendMss = "SUCCESS"; 
									// 獲得したカードを登録する
									GameContext.instance.ExecuteCardCommandFromJson( json );
									GameContext.instance.UpdateAssetDataFromJson( json );
									GameContext.instance.UpdatePlayerDataFromJson( json );
									GameContext.instance.UpdateDeckDataFromJson( json );
									GameContext.instance.UpdateQuestArea( json );
								}
								else
								{
									GameContext.instance.mQuestEndData = questEndData;
									netWorkSendMss = "FAILED";
									AppDebug.LogWarning( "Quest:dont convert data" );
								}
							}else
							{
								GameContext.instance.mQuestEndData = questEndData;
								netWorkSendMss = "SUCCESS";
								AppDebug.LogWarning( "Quest:dont convert data null" );
							}
						}
					}
					
					if (isErr)
					{
						if ( ConnectingScreen.IsShowDialog() )
						{
							ConnectingScreen.HideMiniIndicator();
						}
						CommonDialog.GetInstance().SetButton0_CallBack(  () => {
							CommonDialog.GetInstance().SetNextCallBack(  () => {
								GameContext.instance.sceneControllerScript.rebootGame();
							});
							return -1;
						});
						CommonDialog.GetInstance().Show(CommonDialog.DialogType.ReturnTitle); 
					}					
					return true;
				});
				ServerManager.GetInstance().Request( module );
			}			
			break;
			
		case StageID.MODE.MODE_VS_BATTLE:
			// 対戦サーバにクリア状態を通知する
			var request = new BattleFinishPacket( GameContext.instance.mSession );
			request.Result = GameContext.instance.mPlayerStat.mStageID.mClearState;
			request.setEventType( (int)GameContext.instance.mBattleSystemData.EventType );
			request.setEnableFreeBattle( GameContext.instance.mBattleSystemData.FreeBattle );
			request.setCurrentDeckIndex( GameContext.instance.mPlayerData.CurrentDeck );
			request.setOpponentPlayerData( GameContext.instance.mBattleOpponentData );
			request.setBattleStage( GameContext.instance.mBattleStageData );
			request.setSequence( GameContext.instance.mPlayerData );
			request.setBattleData( GameContext.instance.mPlayerStat );
			
			var hashtable2 = BattleFinishPacket.ConvertToJson( request ) as System.Collections.Hashtable;
			// The battle request also carries the master version from the session data before it
			// is encoded.
			hashtable2 = Network.SessionData.SetMasterVersion( hashtable2 );
			var jsonEncodedString2 = NetworkSecurity.JsonEncode( hashtable2, Ralnezo.Security.Mode.X_OR );			
			{
				var module = new ServerModule( "battle/endBattle/" + jsonEncodedString2, false );
				module.SetCallBackOnLoadEnd( m => {
					var serverModule = m as ServerModule;
					if ( serverModule == null ) return true;
					
					if( serverModule.Request.exception != null )
					{
						AppDebug.LogError( "Battle:"+serverModule.Request.exception.ToString() );
						CommonDialog.GetInstance().SetButton0_CallBack(  () => {
							CommonDialog.GetInstance().SetNextCallBack(  () => {
								ServerManager.GetInstance().Request( module );
							});
							return -1;
						});
						CommonDialog.GetInstance().SetButton1_CallBack(  () => {
							CommonDialog.GetInstance().SetNextCallBack(  () => {
								GameContext.instance.sceneControllerScript.rebootGame();
							});
							return -1;
						});
						CommonDialog.GetInstance().Show(CommonDialog.DialogType.RetryConnect); 
						return true;
					}
					
					//タイムアウト処理
					bool isErr = false;
					if ( ServerModule.timeOut( serverModule ) )
					{
						CommonDialog.GetInstance().SetButton0_CallBack(  () => {
							CommonDialog.GetInstance().SetNextCallBack(  () => {
								ServerManager.GetInstance().Request( module );
							});
							return -1;
						});
						CommonDialog.GetInstance().SetButton1_CallBack(  () => {
							CommonDialog.GetInstance().SetNextCallBack(  () => {
								GameContext.instance.sceneControllerScript.rebootGame();
							});
							return -1;
						});
						CommonDialog.GetInstance().Show(CommonDialog.DialogType.RetryConnect); 
					}
					else if (ServerModule.isSuccess( serverModule ) )
					{					
						string str = serverModule.Request.response.Text;
						AppDebug.Log( str );
						string jsonDecodeString = Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, str );
						AppDebug.Log( jsonDecodeString );

						var json = Dorbetor.NewJSON.JsonDecode( jsonDecodeString ) as System.Collections.Hashtable;
						if(json.Contains("err") && json["err"] != null && !string.IsNullOrEmpty(json["err"].ToString())) {
							Debug.LogError(json ["err"].ToString());
							isErr = true;
						}
						
						if (!isErr)
						{
							var battleEndData = new BattleEndData();
							// Unlike the quest path, the card, asset, player and deck updates
							// below run whether or not the conversion succeeded.
							if ( BattleEndData.ConvertFromJson( ref battleEndData, json ) )
							{
								GameContext.instance.mBattleEndData = battleEndData;
								netWorkSendMss = "SUCCESS";
							}
							else
							{
								AppDebug.LogError( "Battle:dont convert data" );
								netWorkSendMss = "FAILED";
							}
							GameContext.instance.ExecuteCardCommandFromJson( json );
							GameContext.instance.UpdateAssetDataFromJson( json );
							GameContext.instance.UpdatePlayerDataFromJson( json );
							GameContext.instance.UpdateDeckDataFromJson( json );
						}
					}
					
					if (isErr)
					{
						// The connecting indicator is hidden before the return-to-title dialog
						// opens.
						if ( ConnectingScreen.IsShowDialog() )
						{
							ConnectingScreen.HideMiniIndicator();
						}
						CommonDialog.GetInstance().SetButton0_CallBack(  () => {
							CommonDialog.GetInstance().SetNextCallBack(  () => {
								GameContext.instance.sceneControllerScript.rebootGame();
							});
							return -1;
						});
						CommonDialog.GetInstance().Show(CommonDialog.DialogType.ReturnTitle); 
					}					
					
					return true;
				});
				ServerManager.GetInstance().Request( module );
			}
			break;
		}
	}

	//----------------------//
	public void FailedRetryDisp_Enter()
	{
		send( "Yes" );
	}

	//----------------------//
	//やめるか確認
	public void RetireConfirm_Enter() 
	{
		send( "Yes" );
	}

	//----------------------//	
	//ゲーム終了確認
	public void CloseCheck_Update()
	{
		// An unfinished tutorial leaves through "Tutorial".
		bool isTutorialEnd = this.isTutorialEnd();
		if ( !isTutorialEnd ) {
			send( "Tutorial" );
		}
		else
		{
			send( "ok" );
		}
	}

	//----------------------//	
	public void CloseCheck_Exit()
	{
		//なにもしない
	}

	//----------------------//
	public void close_Enter()
	{
		//なし
	}

	//----------------------//
	public void close_Update()
	{
		// Clears the game, closes effects and stops sound on every frame this state is active.
		GameContext.instance.GameClear(true);
		mEffectManagerScript.closeDispObj();
		GameContext.instance.stopAllSound();
	}

	//文字は停止画面の最後に入れる
	public void close_Exit()
	{
		//なし
	}

	//----------------------//
	//攻撃力表示
	public void AttackPowerDisp01_Enter()
	{
		// Stops shots, removes balls, deactivates targets and resets the combo. The attack display
		// waits 1.5 s, or 0.5 s when the attack cuts to 0 (0.8 gives 0). It also saves resume
		// point _POINT03 with the target data.
		isShootOk = false;
		DestroyBall();
		//パンチスタート
		mTargetControllerScript.activeTarget(false);
		mEnemyControllerScript.resetCombo();
		mCount = 1.50f;
		int pw = (int) GameContext.instance.mPlayerStat.mAttackPoint;
		if (pw == 0){
			mCount = 0.5f;
		}
		//ここでセーブしておく
		savePoint( PlayerPrefsKey.SceneID._POINT03 );
		if( mTargetControllerScript.mTargetHolderScript)
		{
			mTargetControllerScript.mTargetHolderScript.makeResumeTargetData();
		}
	}

	//----------------------//
	public void AttackPowerDisp01_Update()
	{
		if ( 0.0f > mCount ) {
			this.send("ok");
		}
	}

	public void isCritical_Enter()
	{
		if ( GameContext.instance.mPlayerStat.mIsCritical ) {
			this.send("TRUE");
		}
		else
		{
			this.send("FALSE");
		}
	}

	//----------------------//
	public void EnemyAttackAnimation_Enter()
	{
		mEnemyControllerScript.attackAnimation();
	}

	//プレイヤーがダメージを受ける
	//----------------------//
	public void Warning_Enter() 
	{
		//ターンのアニメ再生完了
		mEffectManagerScript.makeDamageInfo();
		// turnChangeAction(false) here pairs with turnChangeAction(true) in TurnAdd_Exit.
		mEnemyControllerScript.turnChangeAction( false );

		//マスクを通常に戻す
		Color col = new Color( 1.0f, 1.0f, 1.0f, 0.0f);
		this.mEnemyControllerScript.setMaskColor( 0.25f, col );
	}

	//プレイヤーがダメージを受ける
	//----------------------//
	public void Damage_Enter() 
	{
		// Damage comes from the member data, is applied to the player stats, shown as an effect,
		// and then shown on the life bar.
		float dam = GameContext.instance.mMemberData.calcPlayerDamage();
		GameContext.instance.mPlayerStat.AddDamage ( dam );
		mEffectManagerScript.makeDamageEffect( dam );
		reflectionLife();		
	}

	public void Damage_Exit()
	{
		if ( GameContext.instance.mMemberData != null )
		{
			 // Resets the damage parameters and clears the critical flag, so a critical affects
			 // one damage step only.
			 GameContext.instance.mMemberData.resetParamDamageEnd();
		}
		GameContext.instance.mPlayerStat.mIsCritical = false;
	}
	//----------------------//
	//ライフ無しならコンティニュー選択へ
	public void LifeCheck_Update()
	{
		//ライフ無し
		if ( isDead) {
			send("TRUE");
		}
		else
		{
			send("FALSE");
		}
	}
	//----------------------//
	//ダメージ終了したのでターンを加算する
	public void TurnAdd_Enter()
	{
		// Counts the turn both in the player stats and in the stat record.
		GameContext.instance.mPlayerStat._turn++;
		GameContext.instance.mStatRecord.addCount(StatRecord.Stat._TurnCount, 1);
		send("ok");
	}

	//ターンを回した
	public void TurnAdd_Exit()
	{
		mEnemyControllerScript.turnChangeAction( true );
	}

	//----------------------//
	//ゲームオーバー
	public void NotContinueWait_Enter()
	{
		mEffectManagerScript.makeVSLoseDisp();
		mCount = 0.5f;
	}

	//----------------------//
	public void NotContinueWait_Update()
	{
		if ( 0.0f > mCount ) {
			send( "ok" );
		}
	}

	//----------------------//
	public void FadeOut_Enter()
	{
		// Two waits of about 0.1 s each: the first ends with all sound stopped, and the second
		// sends "ok".
		mCount = 0.1f;
		mStat = 0;
		//こちらで止めない場合同時に動いて画面が変になるので
		mPlayerScript.initFever();
	}

	//----------------------//
	public void FadeOut_Update()
	{
		switch ( mStat )
		{
			case 0:				
				if ( mCount <= 0.0f )
				{
					mStat++;
					GameContext.instance.stopAllSound();
					mCount = 0.1f;
				}
				break;
			case 1:				
				if ( 0.0f > mCount ) {				
					send( "ok" );
				}
				break;
		}	
	}

	//----------------------//
	public void FadeOut_Exit()
	{
		AllDestroyTarget();
		mEnemyControllerScript.closeEnemy();
		mEffectManagerScript.closeDispObj();
	}

	//----------------------//
	public void turnChange()
	{
		Fsm.Event("TURN_CHANGE");
	}

	//----------------------//
	//中断
	//----------------------//
	//スキル==スタート画面
	public void Skill_START_Enter()
	{
		// Blocks shooting and starts the start-of-game skills while the background walks; the walk
		// restarts until every skill ends.
		isShootOk = false;
		mSkillManagerScript.StartGame();
		//最初の背景移動を行う
		mBackgroundAnimationScript.walk();
	}

	public void Skill_START_Update()
	{
		if ( mSkillManagerScript.isSkillEnd() ) {
			send("ok");
		}else if ( mBackgroundAnimationScript.isAnimEnd() ) {
			mBackgroundAnimationScript.walk();
		}
	}

	public void Skill_START_Exit()
	{
		//なにもしない
	}

	//スキル==戦闘中
	public void Skill_BATTLING( TargetControllerScript._PIN _Pin )
	{
		mSkillManagerScript.StartBattlingSkill( _Pin );
	}

	public void Skill_BATTLING_End()
	{		
		GameContext.instance.mMemberData.resetParamOneShot();
	}

	//スキル==ブレイクアウト
	public void Skill_BREAKOUT_Enter()
	{
		isShootOk = false;
		//スキル発動させて
		mSkillManagerScript.StartBreakOut();
		//登場してる場合は止める
		mBackgroundAnimationScript.walk();
	}

	public void Skill_BREAKOUT_Update()
	{
		if ( mSkillManagerScript.isSkillEnd() ) {
			send("ok");
		}else if( mBackgroundAnimationScript.isAnimEnd() )
		{
			mBackgroundAnimationScript.walk();
		}
	}

	public void BreakOutSkillEffect_Enter()
	{
		mCount = 0.0f;

		// Coins from the break-out skill are added and hold the state for 1 s; the coin particle
		// plays only in quest mode.
		int coin = mSkillManagerScript.mSkillAdditiveCoin.getCoin();
		if (coin > 0){
			mCount = 1.0f;
			var memo = GameContext.instance.getGameMode();
			if ( memo == StageID.MODE.MODE_QUEST  )
			{
				setEffectParticle( EffectManagerScript.Particle.ZENI_POINT );
			}
			this.addCoin( coin );
		}
	}

	public void BreakOutSkillEffect_Update()
	{
		if ( 0.0f > mCount )
		{
			send("ok");
		}
	}

	public void BreakOutSkillEffect_Exit()
	{
		mSkillManagerScript.ExitBreakOut();
	}

	//スキル==ボス登場
	//----------------------//
	public void Skill_BOSSENCOUNT_Enter()
	{
		// Boss encounter skills start only in a boss area in quest mode; otherwise isSkillEnd
		// decides when the state moves on.
		if ( mIsBoss )
		{
			var memo = GameContext.instance.getGameMode();
			if ( memo == StageID.MODE.MODE_QUEST  )
			{
				mSkillManagerScript.StartBossEncountSkill();
			}
		}
	}

	public void Skill_BOSSENCOUNT_Update()
	{
		if ( mSkillManagerScript.isSkillEnd() )
		{
			send("ok");
		}
	}

	public void Skill_BOSSENCOUNT_Exit()
	{
		//何もしない
	}

	//スキル==ラストアタック
	//----------------------//
	public void Skill_LASTATTACK_Enter()
	{
		isShootOk = false;
		//ラストアタック前はマスクを通常に戻す
		//ラストバトルへ画面を戻すてきな感じしておく
		mSkillManagerScript.StartLastAttackSkill();
		Color col = new Color( 1.0f, 1.0f, 1.0f, 1.0f);
		mEnemyControllerScript.setMaskColor( 0.25f, col );
	}

	public void Skill_LASTATTACK_Update()
	{
		if ( mSkillManagerScript.isSkillEnd() )
		{
			send("ok");
		}
	}

	public void Skill_LASTATTACK_Exit()
	{
		//なにもしない
	}

	public void Skill_FAILED_Enter()
	{
		isShootOk = false;

		mSkillManagerScript.StartFailedSkill();
	}
	//----------------------//
	public void Skill_FAILED_Update()
	{
		if ( mSkillManagerScript.isSkillEnd() )
		{
			// Each failed last attack raises _lastShotNum, which tells BossAttackComment_Enter and
			// BossLastAttack_Enter to keep the existing targets.
			++GameContext.instance.mPlayerStat._lastShotNum;
			send("ok");
		}
	}

	public void Skill_FAILED_Exit()
	{
		//なにもしない
	}

	//----------------------//
	//スキル==防御
	//----------------------//
	public void Skill_DEFENCE_Enter()
	{
		//特殊対応、ラスボス中はスキルを抑える
		isShootOk = false;
		// During the last battle no defence skill starts, and the Update sends "ok" at once.
		if ( !GameContext.instance.isLastBattle )
		{
			mSkillManagerScript.StartDefenceSkill();
		}
	}

	//----------------------//
	public void Skill_DEFENCE_Update()
	{
		if ( !GameContext.instance.isLastBattle )
		{
			if ( mSkillManagerScript.isSkillEnd() ) {
				send("ok");
			}
		}
		else
		{
			send("ok");
		}
	}

	public void Skill_CRITICALDEFFENCE_Enter()
	{
		//特殊対応、ラスボス中はスキルを抑える
		isShootOk = false;
		// Same last-battle rule as the defence skill: skipped, and the Update sends "ok" at once.
		if ( !GameContext.instance.isLastBattle ) {
			mSkillManagerScript.StartCriticalDefenceSkill();
		}
	}

	//----------------------//
	public void Skill_CRITICALDEFFENCE_Update()	{
		if ( !GameContext.instance.isLastBattle )
		{
			if ( mSkillManagerScript.isSkillEnd() ) {
				send("ok");
			}
		}
		else
		{
			send("ok");
		}
	}

	//----------------------//
	//スキル==ダメージ発動
	//----------------------//
	public void Skill_DAMAGE_Enter()
	{
		//特殊対応、ラスボス中はスキルを抑える
		isShootOk = false;
		// Same last-battle rule: no damage skill starts during the last battle.
		if ( !GameContext.instance.isLastBattle ) {
			mSkillManagerScript.StartDamageSkill();
		}
	}

	//----------------------//
	public void Skill_DAMAGE_Update()
	{
		if ( !GameContext.instance.isLastBattle )
		{
			if ( mSkillManagerScript.isSkillEnd() ) {
				send("ok");
			}

		}
		else
		{
			send("ok");
		}

	}

	public void Skill_DAMAGE_Exit()
	{
	}

	//----------------------//
	//----------------------//
	//スキル==フィーバー
	//----------------------//
	public void Skill_FEVER_Enter()
	{
		isShootOk = false;
		mSkillManagerScript.StartFeverSkill();
	}
	//----------------------//
	public void Skill_FEVER_Update()
	{
		//何かを待つ場合に使う
		if ( mSkillManagerScript.isSkillEnd() ){
			send("ok");
		}
	}

	public void Skill_FEVER_Exit()
	{
		// Shooting is allowed again after the fever skills, without the shootWait delay.
		isShootOk = true;
	}

	//----------------------//
	//スキル==全体攻撃
	//----------------------//
	public void Skill_FULLCOMBO_Enter()
	{			
		mSkillManagerScript.StartFullComboSkill();
	}

	//----------------------//
	public void Skill_FULLCOMBO_Update()
	{		
		if ( mSkillManagerScript.isSkillEnd() )
		{
			send( "ok" );
		}
	}

	public void SkillFULLCOMBO__Exit()
	{
	}

	//----------------------//
	//スキル==ターンジャンプ
	//----------------------//
	public void Skill_TurnReset_Update()
	{		
		mSkillManagerScript.TurnSkillReset();		
		send( "ok" );
	}

	//----------------------//
	//スキル==ターンジャンプ
	//----------------------//	
	public void Skill_TurnDec_Update()
	{
		mSkillManagerScript.TurnSkillDec();		
		send( "ok" );
	}

	//----------------------//
	//---------コンテニュー------------//
	//----------------------//
	//どの部分でコンテニューが成立してるか
	public void ContinueCheck_Enter()
	{
		mContinuePanelScript.openContinue();
	}

	//----------------------//
	public void ContinueCheck_Update()
	{
		// Nothing is sent until the panel reports a click; any type other than YES or NO is
		// ignored.
		if ( mContinuePanelScript.isClick() ) {			
			if ( mContinuePanelScript.clickType() == ContinuePanelScript.CT.YES) 
			{
				send("Yes");
			}
			if ( mContinuePanelScript.clickType() == ContinuePanelScript.CT.NO ) 
			{
				send("No");
			}			
		}
	}

	public void ContinueCheck_Exit()
	{
		mContinuePanelScript.gameObject.SetActive (false);
	}

	//----------------------//	
	public void CanContinue_Enter()
	{
		if ( GameContext.instance.canContinue() ) {
			send("Yes");
		}
		else
		{
			send("No");
		}
	}

    /// <summary>
    /// Updates only the animated bar from the current life.
    /// </summary>
    public void reflectionLife()
    {
        mPlayerScript.setLifeBar(Life);
    }

    /// <summary>
    /// Asks the player stats to set life, sets both the direct and the bar value to it, and clears
    /// the dead flag; used at session start and on continue.
    /// </summary>
    public void reflectionBaseLife()
    {
        GameContext.instance.mPlayerStat.setLife();
        mPlayerScript.setLifeDirect(Life);
        mPlayerScript.setLifeBar(Life);
        GameContext.instance.mPlayerStat.isDead = false;
    }

    public void sendOkMessage(string mss)
    {
        send(mss);
    }

	//お店状態
	//----------------------//
	public void ContinueAccess_Enter()
	{
		// サーバに送るjson
		GameContinueRequest req = new GameContinueRequest(GameContext.instance.mSession);

        // VS battles send the battle stage location ID in place of the quest ID.
        int questId = GameContext.instance.QuestMstID;
        StageID.MODE modeId = GameContext.instance.getGameMode();
        if (modeId == StageID.MODE.MODE_VS_BATTLE)
        {
            questId = GameContext.instance.mBattleStageData.LocationId;
        }
        req.setMode(modeId, questId);

		var hashtable = new System.Collections.Hashtable();
		JsonConverter.ToJsonFiled(req, ref hashtable);
		hashtable = SessionData.SetMasterVersion(hashtable);

		var   jsonEncodedString = NetworkSecurity.JsonEncode(hashtable, Ralnezo.Security.Mode.X_OR);
		ServerModule module    = new ServerModule("game/continue/" + jsonEncodedString, true);

		module.SetCallBackOnLoadEnd(m => {
			var serverModule = m as ServerModule;
			if (serverModule == null) return true;

			// Exception and timeout open the retry dialog, whose first button sends the same
			// module again and whose second reboots. A reply whose "err" is not empty sends
			// "FALSE"; one with no "err" or an empty one applies the asset data and sends "TRUE".
			// A request that is not successful sends "FALSE".
			if (serverModule.Request.exception != null)
			{
				CommonDialog.GetInstance().SetButton0_CallBack(() =>
															   {
																   CommonDialog.GetInstance().SetNextCallBack(() => {
																		ServerManager.GetInstance().Request(module);
																   });
																   return - 1;
															   });
				CommonDialog.GetInstance().SetButton1_CallBack(() => { 
					CommonDialog.GetInstance().SetNextCallBack(() => {
						GameContext.instance.sceneControllerScript.rebootGame();
					});
													   return - 1;
												   });
				CommonDialog.GetInstance().Show(CommonDialog.DialogType.RetryConnect); 
				return true;
			}
			// タイムアウト処理
			if (ServerModule.timeOut(serverModule))
			{
				CommonDialog.GetInstance().SetButton0_CallBack(() => {
															   CommonDialog.GetInstance().SetNextCallBack(() => {
																   ServerManager.GetInstance().Request(module);
															   });
															   return - 1;
														   });
				CommonDialog.GetInstance().SetButton1_CallBack(() => {
					CommonDialog.GetInstance().SetNextCallBack(() => {
						GameContext.instance.sceneControllerScript.rebootGame();
					});
					return - 1;
				});
				CommonDialog.GetInstance().Show(CommonDialog.DialogType.RetryConnect); 
			}
			else if (ServerModule.isSuccess(serverModule))
			{
				string str = serverModule.Request.response.Text;
                str = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, str);
				AppDebug.Log(str);
                var hashtable2 = Dorbetor.NewJSON.JsonDecode(str) as System.Collections.Hashtable;
                if (hashtable2 != null)
                {
                    if ( hashtable2.ContainsKey("err") && hashtable2["err"] != null)
                    {
                        if ( !string.IsNullOrEmpty(hashtable2["err"].ToString())) {
                            //エラー
                            send("FALSE");
                        }
                        else
                        {
                            GameContext.instance.UpdateAssetDataFromJson(hashtable2);
                            send("TRUE");
                        }
                    }
                    else
                    {
                        GameContext.instance.UpdateAssetDataFromJson(hashtable2);
                        send("TRUE");
                    }
                }
			}
			else
			{
				send("FALSE");
			}
			return true;
		});

		ServerManager.GetInstance().Request(module);
	}

	//コンテニューエラー
	//----------------------//	
	public void ContinueErr_Enter()
	{
		mContinuePanelScript.openErr();
	}

	//----------------------//
	public void ContinueErr_Update()
	{
		if ( mContinuePanelScript.isClick() ) {
			// Only a YES click leaves the error panel.
			if ( (int) mContinuePanelScript.clickType() == (int) ContinuePanelScript.CT.YES ) 
			{
				send("ok");
			}
		}
	}

	public void ContinueErr_Exit()
	{
		mContinuePanelScript.gameObject.SetActive (false);
	}

	//----------------------//
	public void ContinueStart_Enter()
	{
		// Restores full life and re-enables pause, then counts the continue.
		reflectionBaseLife();
		setPausePermission( true );

		GameContext.instance.mStatRecord.addCount(StatRecord.Stat._ContinueCount, 1);
	}

	//----------------------//	
	public void ContinueStart_Update()
	{
		send( "ok" );
	}

	//コンテニューの場合は左下に戻る画像を入れておく
	//----------------------//
	public void Shop_Enter()
	{
		mContinuePanelScript.openBuy();
	}

	//----------------------//
	public void Shop_Update()
	{
		if ( mContinuePanelScript.isClick() ) {			
			if ( (int) mContinuePanelScript.clickType() == (int) ContinuePanelScript.CT.YES ) 
			{
				send("Yes");
			}
			if ( mContinuePanelScript.clickType() == ContinuePanelScript.CT.NO ) 
			{
				send("No");
			}
		}
	}

	public void Shop_Exit()
	{
		mContinuePanelScript.gameObject.SetActive (false);
	}

	public void Buy_Enter()
	{
		mPlayerScript.facePlateActive( false );
	}

	//----------------------//
	public void Buy_Exit()
	{
		mPlayerScript.facePlateActive( true );
	}

	//----------------------//	
	public void ConfirmContinue_Enter()
	{
		mContinuePanelScript.openConfirm();
	}

	//----------------------//
	public void ConfirmContinue_Update()
	{
		if ( mContinuePanelScript.isClick() ) {
			if ( (int) mContinuePanelScript.clickType() == (int) ContinuePanelScript.CT.YES) 
			{
				send("Yes");
			}
			if ( mContinuePanelScript.clickType() == ContinuePanelScript.CT.NO ) 
			{
				send("No");
			}
		}
	}

	public void ConfirmContinue_Exit()
	{
		mContinuePanelScript.gameObject.SetActive (false);
	}

	//----------------------//	
	public void GameMode_Start_Enter()
	{
		var mode = GameContext.instance.getGameModeString();
		send (mode);
	}

	//----------------------//	
	public void GameMode_Start02_Enter()
	{
		var mode = GameContext.instance.getGameModeString();
		send (mode);
	}

	//----------------------//
	public void VSTitle_Enter()
	{
		GameContext.instance.playBGM( (int) AudioDB.Music.VERSUS );
	}

	//----------------------//
	//上まで呼ばれたら死亡している
	public void GameMode_Dead_Enter()
	{
		// Modes other than quest and VS battle send no event here.
		var mode = GameContext.instance.getGameMode();
		switch ( mode ) {
		case StageID.MODE.MODE_QUEST: send("MODE_QUEST"); break;
		case StageID.MODE.MODE_VS_BATTLE: send("MODE_VSBATTLE"); break;
		}
		
		setPausePermission( false );
	}

	//死亡
	public void VSLose_Enter()
	{		
		mCount = 3.0f;
		// Marks the player dead, records a battle loss, closes the field and cancels resume data
		// before "ok".
		GameContext.instance.mPlayerStat.isDead = true;

		//まけ
		setPausePermission( false );

        GameContext.instance.mClearState = StageID.ClearState._BATTLE_LOSE;
		mEffectManagerScript.makeVSLoseDisp();

		AllDestroyTarget();		
		mEnemyControllerScript.closeEnemy();
		GameContext.instance.stopAllSound ();

		//死んだのでレザリュートデータ消去
		GameContext.instance.ResumeCancel ();
		send("ok");
	}

	//----------------------//	
	public void GameMode_Clear_Enter()
	{
		//クリアしたのでレザリュートデータ消去
		GameContext.instance.ResumeCancel();

		// Compares the clear state as an int, so every state at or above _QUEST_RETIRE in the enum
		// is treated as a retire.
		if ( (int) GameContext.instance.mClearState >= (int) ( StageID.ClearState._QUEST_RETIRE ) )
		{
			//リタイア
			send("Retire");
		}
		else
		{
			//誰がクリアしたか
			var mode = GameContext.instance.getGameModeString();
			send (mode);
		}

		mPlayerScript.initFever();
	}

	//----------------------//
	public void TutorialEndWait_Update()
	{
		//なにもしない
	}

	//----------------------//
	public void TutorialClose_Update()
	{		
		close();
		
		send("ok");
	}

	//――――――――――――――――――――――――――――――――//外から呼出
	public void setBackground()
	{		
		// The background is loaded and parented on first use only; later calls reuse the existing
		// script and only run init and setFileString again.
		if ( mBackgroundAnimationScript == null)
		{
			if ( mBackgroundObject == null)
			{
				GameObject film = AssetBundleManager.DirectResourcesLoad( "BackGroundPicPrefab" ) as GameObject;
				if( film )
				{			
					mBackgroundObject = UnityEngine.Object.Instantiate( film ) as GameObject;
					mBackgroundObject.transform.parent = this.transform;
					mBackgroundObject.transform.localPosition = Vector3.zero;
				}
			}
			mBackgroundAnimationScript = mBackgroundObject.GetComponent<BackgroundAnimationScript>();
		}
		
		mBackgroundAnimationScript.init();	
		mBackgroundAnimationScript.setFileString();
	}	
	//―――――――――――――――――――――――――――――――／／／
	public bool loadBackground()
	{
		bool ret = false;
		mBackgroundAnimationScript.loadProc();
		ret = mBackgroundAnimationScript.loadData();		
		return ret;
	}

	public void setFaceTexture( int id, Texture2D tex )
	{
		mPlayerScript.setFaceTexture( id, tex );
	}

	public void setFaceFlash( int id )
	{
		mPlayerScript.setFlash( id );
	}
	
	//----------------------//
	//プレイヤープレイタイム計算
	//----------------------//
	private void calcPlayTime()
	{
		// Play time is counted only in VS battles and only while shooting is allowed.
		switch( GameContext.instance.getGameMode() )
		{
			case StageID.MODE.MODE_QUEST:
				break;
			case StageID.MODE.MODE_VS_BATTLE:
				if ( isShootOk ) GameContext.instance.mPlayerStat.mPlayTime  += Time.deltaTime;
				break;

		}
	}

	//ポーズ操作受付
	private void setPausePermission( bool flag )
	{
		// Pause is never allowed while the quest tutorial is unfinished, whatever flag is given.
		bool mPermit = flag;
		bool isTutorial = this.isTutorialEnd();
		if ( !isTutorial ) mPermit = false;
		
		mPauseScript.setPermission( mPermit );
	}

	public bool isTutorialEnd()
	{
		//チュートリアル時の処理
		bool ret = true;
		// Only quest mode checks the player's tutorial flag; every other mode counts as finished.
		if ( GameContext.instance.getGameMode() == StageID.MODE.MODE_QUEST )
		{
			ret = GameContext.instance.mPlayerData.TutorialEnd;
		}
		return ret;
	}


	//コメント確認
	public string stateName()
	{
		return this.Fsm.ActiveState.Name;
	}

	//敵を出現する前に呼ぶ(リジューム用)
	//----------------------//
	public void EnemyResumePoint_Enter()
	{
		//リジューム使う場合は出現データ読みに行く
		//BGのみなので読み込み自体は問題ない
		this.mEnemyControllerScript.loadEnemys();
	}

	//----------------------//
	public void EnemyResumePoint_Update()
	{
		// A boss area sends "IsBoss" so the resume goes down the boss path.
		if ( mIsBoss )
		{
			send( "IsBoss" );
		}
		else
		{
			send( "ok" );
		}
	}
	
	//ダメージ地点で止まる場合のみ使用
	//----------------------//
	//ダメージ地点で止まる場合のみ使用
	public void ResumePointDamageCheck_Enter()
	{
		// A resume saved at _POINT03 or _POINT05 stops at the damage point; any other case marks
		// the resume complete here.
		bool isStop = false;
		if ( GameContext.instance.mIsResume )
		{
			switch(GameContext.instance.mResumeSceneID )
			{
				case PlayerPrefsKey.SceneID._POINT03:
				case PlayerPrefsKey.SceneID._POINT05:
						isStop = true;
					break;
			}
		}
		
		if ( isStop )
		{
			send( "Yes" );
		}
		else
		{
			GameContext.instance.ResumeComplete();
			send( "No" );
		}
	}
	
	//----------------------//
	public void ResumePointDamageCheckWait_Enter()
	{
		// Resuming at _POINT05 puts back the last-attack screen (opaque mask, bottom parts
		// lowered) before the 0.5 s wait.
		if ( GameContext.instance.mResumeSceneID == PlayerPrefsKey.SceneID._POINT05 )
		{
			Color col = new Color( 1.0f, 1.0f, 1.0f, 1.0f);
			this.mEnemyControllerScript.setMaskColor( 0.25f, col );
			this.mBottomPartsCtrlScript.setDownMode();
			//出現時に破壊許可扱いにしておかないと
			//全滅チェックで殺されるので
			mIsAllDestroy = false;
		}
		
		mCount = 0.5f;
	}
	
	//----------------------//
	public void ResumePointDamageCheckWait_Update()
	{
		// After the wait, _POINT05 goes back to the last attack with "Yes"; other resume points
		// finish resuming and fire TURN_CHANGE to replay the damage turn.
		if ( 0.0f > mCount )
		{
			//ラスボス再開の場合は送るステートを変更する
			if ( GameContext.instance.mResumeSceneID == PlayerPrefsKey.SceneID._POINT05 )
			{
				send( "Yes" );
			}
			else
			{
				GameContext.instance.ResumeComplete();
				turnChange();
			}
		}
	}
	
	public void ResumePointDamageCheckWait_Exit()
	{
		//なにもしない
	}	
	
	// セーブポイント
	//-------------------------------------------------------
	private void savePoint( PlayerPrefsKey.SceneID id )
	{
		// The player data and enemies are saved before the scene ID is written to the "ResumeData"
		// key, which records the point to resume from.
		GameContext.instance.SavePlayerData ();
		this.mEnemyControllerScript.saveEnemys ();
		PlayerPrefs.SetInt( "ResumeData", (int) id );
	}
	
	//レジューム用
	private void resumePlayerStatus()
	{
		// Loads the saved player data, sets the life bar from the base and current life, and
		// counts one more resume.
		GameContext.instance.LoadPlayerData();		
		mPlayerScript.setLifeDirect( BaseLife );
		mPlayerScript.setLifeBar( Life );
		GameContext.instance.addResumeCount();
	}	

	public void MakeExtraTarget_Enter()
	{		
		// Resets the turn and attack points, hides the gauge and pauses the sequence (skill
		// countdown rate 0) while extra targets load from the target controller's current file
		// name.
		isLoadEnd = false;
		
		GameContext.instance.mPlayerStat._turn = 0;		
		GameContext.instance.mPlayerStat.clearAttackPoint();
		mEnemyControllerScript.gaugeDisp( false );
		mTargetControllerScript.loadStart();
		this.mSequencePause = true;
	}
	
	public void MakeExtraTarget_Update()
	{
		if ( ! isLoadEnd )
		{			
			string fileName = mTargetControllerScript.mFileName;
			if ( mTargetControllerScript.loadTargetData( fileName ) )
			{
				isLoadEnd = true;
				this.send( "ok" );
			}
		}
	}
	//クリティカルパンチを表示するかどうか
	void setCriticalInfo()
	{
		// Sets up critical info for the current boss and last-battle flags; the result is not
		// used.
		bool isBoss = mIsBoss;
		bool isLastBattle = GameContext.instance.mPlayerStat.isLastBattle;
		bool isSet = mEnemyControllerScript.initCriticalInfo( isBoss, isLastBattle );
	}

	//クリティカルパンチ一度目
	void resetCriticalInfo()
	{
		// Same setup as setCriticalInfo, run after a critical is triggered so the next countdown
		// starts.
		bool isBoss = mIsBoss;
		bool isLastBattle = GameContext.instance.mPlayerStat.isLastBattle;
		bool isSet = mEnemyControllerScript.initCriticalInfo( isBoss, isLastBattle );
	}
}
