/*
 * Runs a scripted tutorial on top of the battle scene. The methods named Name_Enter, Name_Update
 * and Name_Exit are per-state handlers: they switch the game controller's shooting flag, its
 * sequence pause or Time.timeScale, and the Update handlers poll the controller Fsm's active state
 * name, player stats or target counts until they call send with an event name. Helper pairs create
 * and destroy overlay objects under the default screen: highlight circles, arrows, a message
 * window, a dashed frame and a speech bubble. Handlers share state: mTimeScaleOld is saved when
 * one state freezes time and restored by a later state, mCount is a countdown lowered every frame
 * by Update, and isSendEnd tells the SendData states when the server reply has been applied.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using HutongGames.PlayMaker;

/// <summary>
/// Every public handler assumes Start has already cached mFsm, because most Update handlers read
/// mFsm.ActiveState.Name.
/// </summary>
public class TutorialGameScript : PlayMakerCustom.ActionBase {
	public GameControllerScript mGameControllerScript;
	/// <summary>
	/// One-shot guard for OnClickButton, so TERMINATE is sent at most once until Init_Update clears
	/// it again.
	/// </summary>
	private bool mIsClick;
	public GameObject mWindowPrefab;
	public GameObject mBarPrefab;
	/// <summary>
	/// Holds either a window-prefab or a bar-prefab instance, whichever of setMessage or
	/// setBarMessage created it first; closeMessage is the only call that clears it.
	/// </summary>
	private GameObject mWindowObj;
	/// <summary>
	/// Active exactly while shooting is not allowed (see canShot), and moved off to y -800 by
	/// ResultDispWait_Update until the result buttons appear.
	/// </summary>
	public GameObject mBGCollisionObj;
	/// <summary>
	/// Reparented in Awake, so it no longer dies with this object; OnDestroy destroys it
	/// explicitly.
	/// </summary>
	public GameObject mBGBlackObj;
	public GameObject mBrokeLinePrefab;
	private GameObject mBrokenLine;
	public GameObject mFukidashiPrefab;
	private GameObject mFukidashiObj;
	public GameObject mCirclePrefab;
	/// <summary>
	/// Every circle made by makeCircle is added here, so one closeCircle removes all of them,
	/// including the two made by CircleChacker_Enter.
	/// </summary>
	public List<GameObject> mCircleObj = new List<GameObject>();
	private Fsm mFsm;

	private bool isSendEnd;

	/// <summary>
	/// Blue-target count taken when a scatter state starts; it is the denominator for
	/// HowToScatter01_Update.
	/// </summary>
	private int mTotalTargetNum;
	/// <summary>
	/// Life passed to makeTarget by the A0001 and A0002 loaders; loaders that omit it get the
	/// enemy's mDefaultLife.
	/// </summary>
	private float enemyLife = 1000f;

	void Awake()
	{
		// Moving the black background under the screen holder takes it out of this object's
		// hierarchy, which is why OnDestroy must destroy it separately.
		mBGBlackObj.transform.parent = GameContext.instance.sceneControllerScript.mScreenHolder;
		mBGBlackObj.SetActive( false );
	}

	void Start () {
		mFsm = mGameControllerScript.Fsm;
		// The tutorial starts with the battle sequence paused; later handlers release or reapply
		// the pause as they go.
		mGameControllerScript.mSequencePause = true;
	}

	void OnDestroy()
	{
		if( mBGBlackObj != null )
		{
			Destroy( mBGBlackObj );
		}
		// Overlay objects are parented to the default screen, not to this object, so they are
		// removed explicitly here.
		closeMessage();
		closeArrow();
		closeCircle();
	}

	void Update () {
		// fixedDeltaTime is the fixed-step setting and is not scaled by timeScale, so this
		// countdown loses a fixed amount per rendered frame and keeps running while time is
		// frozen; at a 0.02 step, mCount = 2.0 lasts 100 frames. It stops just below zero, and the
		// checks test for < 0 or <= 0.
		if( mCount >= 0.0f ) {
			mCount -= Time.fixedDeltaTime;
		}
	}

	// チュートリアルイントロ
	public void Init_Enter() {
		// The enemy's attribute is set from the card of the first main party member.
		_Card.CardData card = GameContext.instance.mMemberData.mMainMember[0].mCardData;
		_Card.CardParam.ATTR attr = card.mAttr;
		mGameControllerScript.getEnemyControllerScript().tutorialAttrSet( attr );
	}
	public void Init_Update() {
		// Re-arms the OnClickButton guard and advances right away.
		mIsClick = false;
		send("ok");
	}
	public void Init_Exit() {}
	//試合開始後レッツゴーまで
	public void StartWait_Enter() {
	}
	public void StartWait_Update() {
		// Waits until the game controller's FSM reaches VsEnemy.
		if( mFsm.ActiveState.Name == "VsEnemy" ) {
			send("ok");
		}
	}
	public void StartWait_Exit() {}

	/// <summary>
	/// Unlike most handlers, this sends to the game controller, not through send, and only on the
	/// first click after Init_Update.
	/// </summary>
	public void OnClickButton() {
		if( mIsClick == false ) {
			mIsClick = true;
			mGameControllerScript.sendOkMessage("TERMINATE");
		}
	}

	public void EndWait_Enter() {
		// Both overlays are turned off here, while shooting also stays off; canShot(false) would
		// instead turn them on.
		mBGCollisionObj.SetActive(false);
		mGameControllerScript.isShootOk = false;
		mBGBlackObj.SetActive(false);
	}
	public void EndWait_Update() {
		if( mFsm.ActiveState.Name == "TutorialEndWait" ) {
			send("ok");
		}
	}

	/// <summary>
	/// Cleared first so that SendData_Update waits again on every entry, including the numbered
	/// SendData01 to 04 wrappers.
	/// </summary>
	public void SendData_Enter() {
		isSendEnd = false;
		TutorialEndRequest param = new TutorialEndRequest( GameContext.instance.mSession );
		param.Copy( GameContext.instance.mPlayerData );

		string json = JsonConverter.ToJson( param, true );
		AppDebug.Log( json );
		// The JSON request is XOR-encrypted and then appended to the updateTutorial/ path.
		string request = Ralnezo.Security.encrypt(Ralnezo.Security.Mode.X_OR, json);

		ServerModule module = new ServerModule("updateTutorial/" + request);
		module.SetCallBackOnLoadEnd((ServerModuleBase.OnLoadEndDelegate)( m =>
		{
			ServerModule request_module = m as ServerModule;
			if (request_module != null)
			{
				// On a transport exception or a failed result, a dialog is shown and isSendEnd
				// stays false, so the state keeps waiting. Button 0 resends the same module;
				// button 1 reboots the game.
				if (request_module.Request.exception != null ||
					ServerModule.isSuccess(request_module) == false)
				{
					CommonDialog.GetInstance().SetButton0_CallBack( () =>
					{
						CommonDialog.GetInstance().SetNextCallBack(() => {
							MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
						});
						return -1;
					});
					CommonDialog.GetInstance().SetButton1_CallBack( () =>
					{
						CommonDialog.GetInstance().SetNextCallBack(() => {
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					});
					CommonDialog.GetInstance().Show( 1 );
					return true;
				}

				string responseBody = request_module.Request.response.Text;
				AppDebug.Log( responseBody );
				// On success the body is decrypted, decoded to a Hashtable and written into the
				// shared player data before isSendEnd is set.
				string return_value = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, responseBody);
				AppDebug.Log( return_value );
				
				System.Collections.Hashtable hashtable = Dorbetor.NewJSON.JsonDecode(return_value) as System.Collections.Hashtable;
				JsonConverter.FromJson<UserAccountData>(hashtable, ref GameContext.instance.mPlayerData);
				isSendEnd = true;
			}
			return true;
		} ));
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
	}

	/// <summary>
	/// Polls the flag that the callback in SendData_Enter sets.
	/// </summary>
	public void SendData_Update() {
		if( isSendEnd ) {
			send("ok");
		}
	}

	public void Close_Enter() {
		// Sends ok to the game controller itself, not to this object's own state machine.
		mGameControllerScript.sendOkMessage("ok");
	}

	// チュートリアル中のstate
	public void StateCheck_Enter()
	{
	}
	/// <summary>
	/// Maps TutorialIndex to the event to send: 1 gives Scene00, 2 gives Scene01, 4 gives Scene02
	/// and 5 gives Scene03. Index 3 and any other index leave tutorialName at string.Empty.
	/// </summary>
	public void StateCheck_Update()
	{
		bool isSkipYes = false;
		string tutorialName = string.Empty;
		int tutorialIndex = GameContext.instance.mPlayerData.TutorialIndex;
		switch (tutorialIndex)
		{
		case 1: tutorialName = "Scene00"; break;
		case 2: tutorialName = "Scene01"; break;
		case 4: 
			tutorialName = "Scene02";
			// Only index 4 may also fire from the isTutorial02 state; every index fires once the
			// FSM is in VsEnemy.
			if(mFsm.ActiveState.Name == "isTutorial02")
			{
				isSkipYes = true;
			}
			break;
		case 5: tutorialName = "Scene03"; break;
		}

		if( mFsm.ActiveState.Name == "VsEnemy" ) {
			isSkipYes = true;
		}

		if( isSkipYes )
		{
			// Blocking collision and the black background are turned on before the scene event is
			// sent.
			mBGCollisionObj.SetActive(true);
			mBGBlackObj.SetActive(true);
			send(tutorialName);
		}
	}
	public void StateCheck_Exit()
	{
	}

	// フィーバーで気力上昇
	public void addFever_Enter()
	{
		mGameControllerScript.isShootOk = false;
	}
	public void addFever_Update()
	{
		// Adds two times deltaTime each frame, which at 60 fps is about 0.033 per frame. Once the
		// stat passes 0.4, setFever pins it back to 0.4.
		mGameControllerScript.addFever( Time.deltaTime * 2 );
		if( GameContext.instance.mPlayerStat._feverCount > 0.4f ) {
			mGameControllerScript.setFever( 0.4f );
		}
	}

	// 発射可能フラグの切り替え(コリジョンとBG)
	void canShot( bool _isOK ) {
		// Collision and the black background are the inverse of the shooting flag: they block
		// input exactly when shooting is off.
		mBGCollisionObj.SetActive( !_isOK );
		mBGBlackObj.SetActive( !_isOK );
		mGameControllerScript.isShootOk = _isOK;
	}

	private void makeCircle( Vector3 pos ) {
		//ウインドウ
		GameObject windowObj = (GameObject)GameObject.Instantiate( mCirclePrefab );
		windowObj.transform.parent = GameContext.instance.getDefaultScreen().transform;
		// Local position is reset before the world position is set, and z is forced to 0 so the
		// circle lies in the screen plane.
		windowObj.transform.localPosition = Vector3.zero;
		pos.z = 0;
		windowObj.transform.position = pos;
		mCircleObj.Add( windowObj );
	}

	private void closeCircle() {
		// i holds the starting count and j walks up to it. Entries that were already destroyed
		// test false and are skipped before the list is cleared.
		for( int i=mCircleObj.Count,j=0; i>j; ++j ) {
			if( mCircleObj[j] ) {
				Destroy( mCircleObj[j] );
				mCircleObj[j] = null;
			}
		}
		mCircleObj.Clear();
	}

	public GameObject mArrowPrefab;
	public GameObject mSwipePrefab;
	GameObject mSwipeObj;
	List<GameObject> mArrows = new List<GameObject>();

	public void setArrow( int id, string parentPass, Vector3 pos ) {
		//矢印
		GameObject arrowObj = (GameObject)GameObject.Instantiate( mArrowPrefab );
		// An arrow is parented to the default screen and tracked in mArrows only when it has a
		// HowToArrowDispScript; closeArrow destroys only tracked arrows.
		if( arrowObj ) {
			HowToArrowDispScript tutHowToArrowScript = arrowObj.GetComponent<HowToArrowDispScript>();
			if( tutHowToArrowScript ) {
				tutHowToArrowScript.setArrow( id, parentPass, pos );
				//最前面を処理で紐付ける
				arrowObj.transform.parent = GameContext.instance.getDefaultScreen().transform;
				mArrows.Add( arrowObj );
			}
		}
	}

	public void closeArrow() {
		for( int i=0; mArrows.Count>i; ++i ) {
			Destroy( mArrows[i] );
		}
		mArrows.Clear();
	}

	public void setSwipe( string parentPass ) {
		// A single swipe object is reused and reparented on each call to the child of this object
		// found at parentPass.
		if( mSwipeObj == null ) {
			mSwipeObj = (GameObject)GameObject.Instantiate( mSwipePrefab );
		}
		mSwipeObj.transform.parent = base.transform.Find( parentPass );
		mSwipeObj.transform.localPosition = new Vector3(-70,0,0);
		// Turns shooting on and lets the sequence run while the swipe hint is showing.
		canShot( true );
		mGameControllerScript.mSequencePause = false;
		mBGBlackObj.SetActive( false );
	}

	public void closeSwipe() {
		if( mSwipeObj != null ) {
			GameObject.Destroy(mSwipeObj);
			mSwipeObj = null;
		}
	}

	bool isClick;
	float mCount;
	/// <summary>
	/// Sets the background-tap flag that clickUpdate consumes.
	/// </summary>
	public void OnClickBGButton() {
		isClick = true;
	}
	/// <summary>
	/// Starts the lock-out countdown and drops any earlier tap.
	/// </summary>
	public void clickInit( float count ) {
		mCount = count;
		isClick = false;
	}
	public void clickUpdate() {
		// A tap only counts after the countdown has run out, and only when canSkip allows it. Taps
		// during the countdown are thrown away, so with clickInit(1.0) and a 0.02 step the first
		// 50 frames ignore taps.
		if( mCount <= 0.0f ) {
			if( canSkip() && isClick ) {
				isClick = false;
				GameContext.instance.playSE( AudioDB.Category.Common, 3 );
				send("ok");
			}
		}else{
			isClick = false;
		}
	}

	/// <summary>
	/// Returns true when there is no window or no HowToWinDispScript; otherwise it waits for the
	/// window's banner to finish loading.
	/// </summary>
	private bool canSkip() {
		bool isBannerOK = true;
		if( mWindowObj ) {
			HowToWinDispScript tutHowToWinScript = mWindowObj.GetComponent<HowToWinDispScript>();
			if( tutHowToWinScript ) {
				isBannerOK = tutHowToWinScript.isBannerLoadEnd();
			}
		}
		return isBannerOK;
	}
	 
	public void setBrokenLine( Vector2 pos, float w, float h ) {
		// A single dashed-frame instance is created on first use and then only moved and resized.
		if( mBrokenLine == null ) {
			mBrokenLine = (GameObject)GameObject.Instantiate( mBrokeLinePrefab );
			mBrokenLine.transform.parent = GameContext.instance.getDefaultScreen().transform;
		}

		mBrokenLine.transform.localPosition = pos;
		BrokenLineScript lineScript = mBrokenLine.GetComponent<BrokenLineScript>();
		lineScript.setSize( w, h );
	}

	public void closeBrokenLine() {
		if( mBrokenLine != null ) {
			Destroy( mBrokenLine );
			mBrokenLine = null;
		}
	}

	public void setBlackBG( bool isBlackOn ) {
		mBGBlackObj.SetActive( isBlackOn );
	}

	public void setMessage( string mss, string texURL, Vector2 pos, bool isSmile, bool isTargetChange ) {
		// The window is created once and reused. If setBarMessage made it, this lookup runs on the
		// bar instance, and the setters are skipped whenever this component is absent.
		if( !mWindowObj ) {
			mWindowObj = (GameObject)GameObject.Instantiate( mWindowPrefab );
			mWindowObj.transform.parent = GameContext.instance.getDefaultScreen().transform;
		}
		HowToWinDispScript tutHowToWinScript = mWindowObj.GetComponent<HowToWinDispScript>();
		if( tutHowToWinScript ) {
			tutHowToWinScript.setMessage( mss, isSmile );
			tutHowToWinScript.setTextureURL( texURL );
			tutHowToWinScript.setTarget( pos );
			tutHowToWinScript.targetSpriteChange( isTargetChange );
		}
	}

	public void closeMessage() {
		if( mWindowObj ) {
			Destroy( mWindowObj );
			mWindowObj = null;
		}
	}

	public void setBarMessage( string mss, Vector2 pos ) {
		// Reuses mWindowObj in the same way, so a window created by setMessage stays in place
		// unless closeMessage is called first.
		if( !mWindowObj ) {
			mWindowObj = (GameObject)GameObject.Instantiate( mBarPrefab );
			mWindowObj.transform.parent = GameContext.instance.getDefaultScreen().transform;
		}
		HowToYellowBarScript tutHowToWinScript = mWindowObj.GetComponent<HowToYellowBarScript>();
		if( tutHowToWinScript ) {
			tutHowToWinScript.setMessage( mss );
			tutHowToWinScript.setTarget( pos );
		}
	}

	public void setFukidashi( string txt, Vector3 pos, float angle ) {
		if( mFukidashiObj == null ) {
			mFukidashiObj = (GameObject)GameObject.Instantiate( mFukidashiPrefab );
			mFukidashiObj.transform.parent = GameContext.instance.getDefaultScreen().transform;
		}
		//テキスト
		UILabel label = mFukidashiObj.GetComponentInChildren<UILabel>();
		label.text = txt;
		mFukidashiObj.transform.localPosition = pos;
		mFukidashiObj.transform.localEulerAngles = new Vector3(0,0,angle);
	}

	public void closeFukidashi() {
		if( mFukidashiObj ) {
			GameObject.Destroy(mFukidashiObj);
			mFukidashiObj = null;
		}
	}

	// イントロ01
	public void T01_Shot_Enter()
	{
		canShot( true );
		mGameControllerScript.mSequencePause = true;
	}
	public void T01_Shot_Update()
	{
		// Advances once a ball has been fired, then turns shooting back off.
		if( GameContext.instance.mPlayerStat._ball > 0 ) {
			send("ok");
			canShot( false );
		}
	}

	/// <summary>
	/// Shared by every freeze/thaw pair. Each save must be followed by a restore before the next
	/// save; if time were frozen twice in a row, 0 would be saved and a later restore would leave
	/// time frozen.
	/// </summary>
	private float mTimeScaleOld = 1.0f;
	public void T01_ShotWait_Exit()
	{
		mTimeScaleOld = Time.timeScale;
		// Freezes time so that CircleSet00 can highlight the ball where it stopped.
		Time.timeScale = 0;
	}

	public void CircleSet00_Enter() {
		//球位置を取得してウインドウ
		Transform trans = mGameControllerScript.getBallManager().transform;
		// Finds the ball by the name of its clone child under the ball manager.
		Vector3 pos = trans.Find("BallSpritePrefab(Clone)").position;
		makeCircle( pos );
		send( "ok" );
	}

	public void CircleEnd00_Enter() {
		closeCircle();
		mGameControllerScript.DestroyBall();
		// Thaws the time frozen by T01_ShotWait_Exit.
		Time.timeScale = mTimeScaleOld;
		send( "ok" );
	}

	public void T02_Shot_Enter()
	{
		canShot( true );
		// The starting blue-target count; T02_Shot_Update advances when the count changes, meaning
		// a target was hit.
		mTargetNum = mGameControllerScript.mTargetControllerScript.mTargetHolderScript.getTotalTargetNum( eTargetColor.BLUE );
	}
	public void T02_Shot_Update()
	{
		int totalNum = mGameControllerScript.mTargetControllerScript.mTargetHolderScript.getTotalTargetNum( eTargetColor.BLUE );
		if( totalNum != mTargetNum ) {
			send("ok");
			canShot( false );
		}
	}

	private int mTargetNum; 
	public void T02_ShotWait_Exit()
	{
		mTimeScaleOld = Time.timeScale;
		Time.timeScale = 0;
		mGameControllerScript.DestroyBall();
	}

	public void T02_Wait_02_Exit()
	{
		// Thaws the time frozen by T02_ShotWait_Exit.
		Time.timeScale = mTimeScaleOld;
	}

	public void HowToReload_Enter() {
		canShot( true );
		mGameControllerScript.mSequencePause = true;
		
		//NPC対戦の場合、リロードチュートリアルをスキップするために時間制御を行う
		mCount = 15.0f;
	}
	public void HowToReload_Update() {
		int shotNum = mGameControllerScript.mPlayerScript.getCanShotNum();
		// Out of shots gives TRUE and freezes time. In VsEnemy, once the 15-unit countdown has run
		// out, FALSE is sent and time is left running.
		if( 0 >= shotNum ) {
			mTimeScaleOld = Time.timeScale;
			Time.timeScale = 0;

			canShot( false );
			send( "TRUE" );
		}else if( mFsm.ActiveState.Name == "VsEnemy" && mCount<0.0f ) {
			//時間切れならスキップ
			canShot( false );
			send( "FALSE" );
		}
	}

	//すべてのターゲット取得
	private int getTotal() {
		int totalNum = mGameControllerScript.mTargetControllerScript.mTargetHolderScript.getTotalTargetNum( eTargetColor.BLUE );
		return totalNum;
	}

	public void HowToScatter01_Enter() {
		canShot( true );
		mGameControllerScript.mSequencePause = true;
		mTotalTargetNum = getTotal();
	}
	public void HowToScatter01_Update() {
		int totalNum = getTotal();
		// Ratio of blue targets still present to those present at entry. With 20 at entry, 7 left
		// gives 7f/20f, just under the 0.35000002 float, so the state advances at exactly 35
		// percent. If the count at entry was 0, the division yields NaN or infinity, the test
		// fails and the state never advances.
		float per = ((float)totalNum/(float)mTotalTargetNum);
		if( per < 0.35000002f ) {
			mGameControllerScript.DestroyBall();
			canShot( false );
			send( "ok" );
		}
	}

	public void HowToScatter02_Enter() {
		// The second scatter, left and right lessons use the same baseline and threshold as the
		// first scatter lesson.
		HowToScatter01_Enter();
	}
	public void HowToScatter02_Update() {
		HowToScatter01_Update();
	}

	public void HowToLeft_Enter() {
		HowToScatter01_Enter();
	}
	public void HowToLeft_Update() {
		HowToScatter01_Update();
	}

	public void HowToRight_Enter() {
		HowToScatter01_Enter();
	}
	public void HowToRight_Update() {
		HowToScatter01_Update();
	}

	public void HowToDefeat_Enter() {
		canShot( true );
		mGameControllerScript.mSequencePause = false;
	}

	public void HowToDefeat_Update() {
		// Keeps the enemy gauge hidden for as long as anything turns it on again.
		if( mGameControllerScript.getEnemyControllerScript().isGaugeDisp() ) {
			mGameControllerScript.getEnemyControllerScript().gaugeDisp(false);
		}

		if( mFsm.ActiveState.Name == "ClearNetworkAccess" ) {
			// Only the shooting flag is cleared, so the collision and black overlays stay as they
			// were.
			mGameControllerScript.isShootOk = false;
			send("ok");
		}
	}

	public void DefeatWait_Update() {
		if( mFsm.ActiveState.Name == "Result" ) {
			send("ok");
		}
	}

	public void SendData01_Enter() {
		SendData_Enter();
	}

	public void SendData01_Update() {
		SendData_Update();
	}

	public void ResultDispWait_Enter() {
		canShot( false );
		mBGBlackObj.SetActive(false);
	}
	public void ResultDispWait_Update() {
		bool hd = GameContext.instance.mResolutionParam.isHighresolution;
		// Both resolution branches give -800, so the collision is moved off to y -800 every frame
		// until the result reaches ButtonWait.
		mBGCollisionObj.transform.localPosition = new Vector3(0,hd?(-800):(-800),0);
		//リザルト開始前のボタンを押させないためにコリジョン管理
		Transform resultObj = GameContext.instance.findGameScreenChild( "Anchor_GameScreen/holderBottom/GameScene/EffectHolder/QuestResultPrefab(Clone)" );
		if( resultObj ) {
			QuestResultScript questResult = resultObj.GetComponent<QuestResultScript>();
			if( questResult ) {
				//ボタンが出現したら押せるようにする
				if( questResult.stateName() == "ButtonWait" ) {
					// Once the buttons are up, the collision returns to the origin and the black
					// background comes back.
					mBGCollisionObj.transform.localPosition = new Vector3(0,0,0);
					mBGBlackObj.SetActive(true);
					send( "ok" );
				}
			}
		}
	}

	public void FirstPunchWait_Enter() {
		canShot( true );
		mGameControllerScript.mSequencePause = false;
		// Same hit detection as T02_Shot, except the sequence keeps running.
		mTargetNum = mGameControllerScript.mTargetControllerScript.mTargetHolderScript.getTotalTargetNum( eTargetColor.BLUE );
	}

	public void FirstPunchWait_Update() {
		int totalNum = mGameControllerScript.mTargetControllerScript.mTargetHolderScript.getTotalTargetNum( eTargetColor.BLUE );
		if( totalNum != mTargetNum ) {
			canShot( false );
			send("ok");
		}
	}

	// 打撃01
	public void T11_ShotWait_Exit()
	{
		mTimeScaleOld = Time.timeScale;
		Time.timeScale = 0;
	}

	public void ComboGaugeFlash_Enter()
	{
		canShot( false );
		mBGBlackObj.SetActive(false);
		// Gives the player about 2.0 countdown units to see the gauge before the black background
		// returns.
		mCount = 2.0f;
		//丸くするために球位置を取得してウインドウ
		Transform trans = GameContext.instance.findGameScreenChild( "Anchor_GameScreen/holderBottom/GameScene/IkariGaugePrefab/spriteHolder" );
		Vector3 pos = trans.position;
		makeCircle( pos );
	}

	public void ComboGaugeFlash_Update()
	{
		if( mCount < 0.0f ) {
			mBGBlackObj.SetActive(true);
			send("ok");
		}
	}

	public void ComboGaugeFlash_Exit() {
		closeCircle();
	}

	// 簡易コンボ
	public void ComboGaugeCountDown_Enter()
	{
		// Thaws the time frozen by T11_ShotWait_Exit.
		Time.timeScale = mTimeScaleOld;
		mBGBlackObj.SetActive(false);
		mGameControllerScript.DestroyBall();
	}
	public void ComboGaugeCountDown_Update()
	{
		if( mFsm.ActiveState.Name == "AttackPowerDisp01" ) {
			send("ok");
		}
	}

	public void DamageWait_Update()
	{
		if( mFsm.ActiveState.Name == "VsEnemy" ) {
			send("ok");
		}
	}

	public void ComboHowToStart_Enter()
	{
		canShot( true );
		mGameControllerScript.mSequencePause = false;
	}
	public void ComboHowToStart_Update()
	{
		int dmg = mGameControllerScript.getEnemyControllerScript().getCombo();
		//3コンボなら成功
		if( dmg >= 3 ) {
			send( "TRUE" );
		}
		//再戦の場合は失敗
		if( mFsm.ActiveState.Name == "AttackPowerDisp01" ) {
			send( "FALSE" );
		}
	}

	public void ComboHowToStart_Exit()
	{
		// Clears the ball, blocks shooting and re-pauses the sequence, whichever outcome ended the
		// state.
		mGameControllerScript.DestroyBall();
		canShot( false );
		mBGBlackObj.SetActive( false );
		mGameControllerScript.mSequencePause = true;
	}
	// リトライなら再びタイマーでポーズする
	public void ComboHowToRestart_Update()
	{
		if( mFsm.ActiveState.Name == "VsEnemy" ) {
			canShot( false );
			send("ok");
		}
	}

	// フルコン簡易
	public void FullComboHowToStart_Enter()
	{
		canShot( true );
		mGameControllerScript.mSequencePause = false;
	}
	public void FullComboHowToStart_Update()
	{
		// Reaching FullComboAction counts as success; as in ComboHowToStart_Update, both events
		// can go out in the same frame.
		if( mFsm.ActiveState.Name == "FullComboAction" ) {
			send( "TRUE" );
		}
		//再戦の場合は失敗
		if( mFsm.ActiveState.Name == "AttackPowerDisp01" ) {
			send( "FALSE" );
		}
	}

	public void FullComboHowToStart_Exit()
	{
		mGameControllerScript.DestroyBall();
		mGameControllerScript.mSequencePause = true;
	}

	// リトライなら再びタイマーでポーズする
	public void FullComboHowToRestart_Update()
	{
		if( mFsm.ActiveState.Name == "VsEnemy" ) {
			canShot( false );
			send("ok");
		}
	}

	public void FullComboEndWait_Update()
	{
		if( mFsm.ActiveState.Name == "AttackPowerDisp01" ) {
			canShot( false );
			send("ok");
		}
	}

	public void FullComboPauseStart_Exit()
	{
		mTimeScaleOld = Time.timeScale;
		Time.timeScale = 0;
	}

	public void FullComboPauseEnd_Enter()
	{
		canShot( false );
		mBGBlackObj.SetActive( false );
		// Thaws the time frozen by FullComboPauseStart_Exit.
		Time.timeScale = mTimeScaleOld;
	}

	public void FullComboPauseEnd_Update()
	{
		if( mFsm.ActiveState.Name == "VsEnemy" ) {
			canShot( false );
			send("ok");
		}
	}

	// 必殺撃破02
	public void HowToDefeat02_Enter() {
		canShot( true );
		mGameControllerScript.mSequencePause = false;
	}
	public void HowToDefeat02_Update() {
		if( mFsm.ActiveState.Name == "ClearNetworkAccess" ) {
			mGameControllerScript.isShootOk = false;
			send("ok");
		}
	}

	public void SendData02_Enter() {
		SendData_Enter();
	}
	public void SendData02_Update() {
		SendData_Update();
	}

	public void DefeatWait02_Update() {
		if( mFsm.ActiveState.Name == "Result" ) {
			send("ok");
		}
	}
	public void ResultDispWait02_Enter() {
		ResultDispWait_Enter();
	}
	public void ResultDispWait02_Update() {
		ResultDispWait_Update();
	}

	public void StartPassivePause_Enter() {
		mTimeScaleOld = Time.timeScale;
		// Freezes time and advances at once. PassiveSkillWait_Enter thaws it,
		// PassiveSkillDispWait_Update freezes it again and BattleStart_Enter thaws it last.
		Time.timeScale = 0;
		send( "ok" );
	}

	public void CircleLeader_Enter() {
		// Face plates 0, 1 and 5 are circled by the leader, member and helper states.
		Vector3 pos = mGameControllerScript.mPlayerScript.mFacePlate[0].getPosition();
		makeCircle( pos );
		mBGBlackObj.SetActive(false);
	}

	public void CircleLeader_Exit() {
		closeCircle();
	}

	public void CircleMember_Enter() {
		Vector3 pos = mGameControllerScript.mPlayerScript.mFacePlate[1].getPosition();
		makeCircle( pos );
		mBGBlackObj.SetActive(false);
	}

	public void CircleMember_Exit() {
		closeCircle();
	}

	public void CircleHelper_Enter() {
		Vector3 pos = mGameControllerScript.mPlayerScript.mFacePlate[5].getPosition();
		makeCircle( pos );
		mBGBlackObj.SetActive(false);
	}

	public void CircleHelper_Exit() {
		closeCircle();
	}

	public void PassiveSkillWait_Enter() {
		Time.timeScale = mTimeScaleOld;
	}

	public void PassiveSkillWait_Update() {
		// Waits until the skill manager reports a skill as active.
		bool isActive = mGameControllerScript.mSkillManagerScript.isSkillActive();
		if( isActive ) {
			send( "ok" );
		}
	}

	public void PassiveSkillDispWait_Enter() {
		//スキルを止めて表示しやすいように、数秒待ってからポーズする
		mCount = 1.0f;
	}
	public void PassiveSkillDispWait_Update() {
		//スキルの説明ポップが出て、少ししてからポーズ
		if( mCount < 0.0f ) {
			mTimeScaleOld = Time.timeScale;
			mBGBlackObj.SetActive( true );
			Time.timeScale = 0;
			send( "ok" );
		}
	}

	public void CirclePassiveSkill_Enter() {
		mBGBlackObj.SetActive(false);
		// Circles the skill-name label of the small cut-in.
		Vector3 pos = mGameControllerScript.mSkillManagerScript.mCutInSmallScript.mSkillEffectCutinScript.mCutInSkillName.transform.position;
		makeCircle( pos );
		//一定間隔でポーズ
		mCount = 2.0f;
	}

	public void CirclePassiveSkill_Update() {
		//スキルの説明ポップが出て、少ししてからポーズ
		if( mCount < 0.0f ) {
			// After the 2.0 countdown, advances, dims the screen and removes the circle.
			send( "ok" );
			mBGBlackObj.SetActive(true);
			closeCircle();
		}
	}

	public void BattleStart_Enter() {
		Time.timeScale = mTimeScaleOld;
		mGameControllerScript.mSequencePause = false;
		mBGBlackObj.SetActive(false);
	}

	public void BattleStart_Update() {
		if( mFsm.ActiveState.Name == "VsEnemy" ) {
			// Shooting is turned on only once the FSM is actually in VsEnemy.
			canShot( true );
			send( "ok" );
		}
	}

	// 必殺撃破03
	public void HowToDefeat03_Enter() {
	}

	public void HowToDefeat03_Update() {
		if( mFsm.ActiveState.Name == "ClearNetworkAccess" ) {
			mGameControllerScript.isShootOk = false;
			send("ok");
		}
	}

	public void SendData03_Enter() {
		SendData_Enter();
	}
	public void SendData03_Update() {
		SendData_Update();
	}

	public void DefeatWait03_Enter() {
	}
	public void DefeatWait03_Update() {
		if( mFsm.ActiveState.Name == "Result" ) {
			send("ok");
		}
	}
	public void ResultDispWait03_Enter() {
		ResultDispWait_Enter();
	}
	public void ResultDispWait03_Update() {
		ResultDispWait_Update();
	}

	public void makeTargetTmp_Enter() {
		// Thaws time and then waits, like loadTargetUpdate, for VsEnemy.
		Time.timeScale = mTimeScaleOld;
	}

	public void makeTargetTmp_Update() {
		if( mFsm.ActiveState.Name == "VsEnemy" ) {
			send("ok");
		}
	}



	//気力の円
	public void CircleFever_Enter() {
		Transform trans = GameContext.instance.findGameScreenChild( "Anchor_GameScreen/holderBottom/GameScene/screenWakuPrefab/FeverGauge" );
		Vector3 pos = trans.position;
		makeCircle( pos );
		mBGBlackObj.SetActive(false);
	}
	public void CircleFever_Exit() {
		closeCircle();
	}

	//レジェンドゲージの円
	public void CircleChacker_Enter() {
		mBGBlackObj.SetActive(false);
		// These are world positions, because makeCircle sets transform.position.
		makeCircle( new Vector3(-160,-180,0) );
		makeCircle( new Vector3(160,-180,0) );
	}
	public void CircleChacker_Exit() {
		closeCircle();
	}
	




	// Fever解説用は0.4秒制限をとく
	public void FeverCharge_Enter()
	{
		// Starts the fever lesson with the gauge set to 0.4.
		mGameControllerScript.setFever( 0.4f );
		mGameControllerScript.mPlayerScript.setFeverScaleAction();
		canShot( false );
		mBGBlackObj.SetActive( false );
	}
	public void FeverCheck_Enter()
	{
		canShot( true );
		mGameControllerScript.mSequencePause = true;
	}
	public void FeverCheck_Update()
	{
		// Advances when the gauge is full and the controller is in VsEnemy; the fever is cancelled
		// and the ball removed first.
		if( GameContext.instance.mPlayerStat._feverCount >= 1.0f && mGameControllerScript.stateName() == "VsEnemy" ) {
			mGameControllerScript.mPlayerScript.cancelFever();
			mGameControllerScript.DestroyBall();
			canShot( false );
			send( "ok" );
		}
	}


	public void SwipeFever_Enter() {
		// Paired with SwipeFever_Exit, which switches this off again.
		mGameControllerScript.mPlayerScript.tutorialShotOff( true );
	}
	public void SwipeFever_Update() {
		if( mGameControllerScript.mPlayerScript.mIsFeverStart ) {
			send( "ok" );
		}
	}
	public void SwipeFever_Exit() {
		mGameControllerScript.mPlayerScript.tutorialShotOff( false );
	}
	// Fever待ちはスロットストップを待つ感じで
	public void FeverWait_Update()
	{
		// Looks up the fever cut-in by hierarchy path each frame and advances when its slot has
		// stopped.
		Transform trans = GameContext.instance.findGameScreenChild( "Anchor_GameScreen/holderBottom/GameScene/SkillManagerPrefab/CutInSmall/CutInFeverPrefab(Clone)" );
		if( trans ) {
			CutInFeverScript cutInFever = trans.GetComponent<CutInFeverScript>();
			if( cutInFever ) {
				// カットイン終わったら
				if( cutInFever.isSlotStop() ) {
					send("ok");
				}
			}
		}
	}
	// テキストを見えるように一時停止
	public void FeverWait_Wait_Exit() {
		canShot( false );
		mBGBlackObj.SetActive( false );
		mTimeScaleOld = Time.timeScale;
		// Freezes time; FeverEndWait_Enter thaws it.
		Time.timeScale = 0;
	}

	// 戻る
	public void FeverEndWait_Enter() {
		Time.timeScale = mTimeScaleOld;
	}
	public void FeverEndWait_Update() {
		// When the fever ends, time is frozen again and the scale is saved for WaitLastShot_Enter
		// to restore.
		if( GameContext.instance.mPlayerStat._IsFever == false ) {
			mTimeScaleOld = Time.timeScale;
			Time.timeScale = 0;
			send( "ok" );
		}
	}


	// ラストチャレンジ
	public void WaitLastShot_Enter() {
		mGameControllerScript.mSequencePause = false;
		Time.timeScale = mTimeScaleOld;
	}
	public void WaitLastShot_Update() {
		// Advances when the game context flags the last battle.
		if( GameContext.instance.isLastBattle ) {
			canShot( false );
			send( "ok" );
		}
	}

	public void HowToDefeat04_Enter() {
		canShot( true );
		mGameControllerScript.mSequencePause = false;
	}

	public void HowToDefeat04_Update() {
		if( mFsm.ActiveState.Name == "ClearNetworkAccess" ) {
			mGameControllerScript.isShootOk = false;
			send("ok");
		}
	}

	public void SendData04_Enter() {
		SendData_Enter();
	}
	public void SendData04_Update() {
		SendData_Update();
	}

	public void DefeatWait04_Enter() {
	}
	public void DefeatWait04_Update() {
		if( mFsm.ActiveState.Name == "Result" ) {
			send("ok");
		}
	}
	public void ResultDispWait04_Enter() {
		ResultDispWait_Enter();
	}
	public void ResultDispWait04_Update() {
		ResultDispWait_Update();
	}

	/// <summary>
	/// Clears every target and loads the named target file through MAKE_EX_TARGET, then revives the
	/// enemies. A negative enemyLife, the default, uses enemy 0's mDefaultLife; the parameter hides
	/// the enemyLife field.
	/// </summary>
	private void makeTarget( string fileName, float enemyLife=-1.0f ) {
		//ターゲットクリア
		mGameControllerScript.AllDestroyTarget();
		mGameControllerScript.mTargetControllerScript.setNextTargetID();
		mGameControllerScript.mTargetControllerScript.mFileName = fileName;
		mGameControllerScript.sendOkMessage("MAKE_EX_TARGET");
		// Enemy 0 is read even when an explicit life is given.
		NormalEnemyScript enemyScript = mGameControllerScript.getEnemyControllerScript().getScript( 0 );
		float life = enemyLife;
		if( enemyLife < 0 ) {
			life = enemyScript.mDefaultLife;
		}
		mGameControllerScript.getEnemyControllerScript().ReboneEnemys( life );
	}


	public void tutorialStart_Enter() {
		canShot( true );
		mGameControllerScript.mSequencePause = true;
	}

	public void tutorialStart_Update() {
		send( "ok" );
	}

	public void tutorialStart_Exit() {}

	public void breakWait_Enter() {}
	public void breakWait_Update() {
		// Waits until the controller reports that every target is destroyed.
		if( mGameControllerScript.mIsAllDestroy ) {
			send( "ok" );
		}
	}
	public void breakWait_Exit() {
		// Shooting off and the sequence paused again, ready for the next lesson.
		canShot( false );
		mGameControllerScript.mSequencePause = true;
	}

	public void makeTest_Enter() {
		string fileName = "TargetData_Q0002A0003_00.bytes";
		// Passing -1 gives the default enemy life.
		makeTarget( fileName, -1.0f );
		canShot( true );
	}

	public void makeTest_Update() {
		send( "ok" );
	}
	public void makeTest_Exit() {}



	private void loadTargetInit( string fileName, float enemyLife=-1.0f ) {
		// Thaws time before the new targets are built; the state then waits in loadTargetUpdate
		// for VsEnemy.
		Time.timeScale = mTimeScaleOld;
		makeTarget( fileName, enemyLife );
	}

	private void loadTargetUpdate() {
		if( mFsm.ActiveState.Name == "VsEnemy" ) {
			send( "ok" );
		}
	}



	public void CircleSet01_Enter() {
		//砲台位置を取得してウインドウ
		Vector3 pos = mGameControllerScript.mPlayerScript.mLauncherScript.transform.position;
		makeCircle( pos );
		send( "ok" );
	}

	public void CircleEnd01_Enter() {
		closeCircle();
		mGameControllerScript.DestroyBall();
		// Thaws the time saved earlier in mTimeScaleOld.
		Time.timeScale = mTimeScaleOld;
		send( "ok" );
	}

	// A0001
	public void makeTargetA0001_02_Enter() {
		// Loaders 02 to 07 pass the 1000 life field; loader 08 leaves the life out, so the default
		// life applies.
		loadTargetInit( "TargetData_Q9000A0001_01.bytes", enemyLife );
	}
	public void makeTargetA0001_02_Update() {
		loadTargetUpdate();
	}

	public void makeTargetA0001_03_Enter() {
		loadTargetInit( "TargetData_Q9000A0001_02.bytes", enemyLife );
	}
	public void makeTargetA0001_03_Update() {
		loadTargetUpdate();
	}

	public void makeTargetA0001_04_Enter() {
		loadTargetInit( "TargetData_Q9000A0001_03.bytes", enemyLife );
	}
	public void makeTargetA0001_04_Update() {
		loadTargetUpdate();
	}

	public void makeTargetA0001_05_Enter() {
		loadTargetInit( "TargetData_Q9000A0001_04.bytes", enemyLife );
	}
	public void makeTargetA0001_05_Update() {
		loadTargetUpdate();
	}

	public void makeTargetA0001_06_Enter() {
		loadTargetInit( "TargetData_Q9000A0001_05.bytes", enemyLife );
	}
	public void makeTargetA0001_06_Update() {
		loadTargetUpdate();
	}

	public void makeTargetA0001_07_Enter() {
		loadTargetInit( "TargetData_Q9000A0001_06.bytes", enemyLife );
	}
	public void makeTargetA0001_07_Update() {
		loadTargetUpdate();
	}

	public void makeTargetA0001_08_Enter() {
		loadTargetInit( "TargetData_Q9000A0001_07.bytes" );
	}
	public void makeTargetA0001_08_Update() {
		loadTargetUpdate();
	}

	


	// A0002
	public void makeTargetA0002_02_Enter() {
		loadTargetInit( "TargetData_Q9000A0002_01.bytes", enemyLife );
	}
	public void makeTargetA0002_02_Update() {
		loadTargetUpdate();
	}

	public void makeTargetA0002_03_Enter() {
		loadTargetInit( "TargetData_Q9000A0002_02.bytes", enemyLife );
	}
	public void makeTargetA0002_03_Update() {
		loadTargetUpdate();
	}

	public void makeTargetA0002_04_Enter() {
		loadTargetInit( "TargetData_Q9000A0002_03.bytes" );
		// Unlike the other loaders, this one also lets the sequence run.
		mGameControllerScript.mSequencePause = false;
	}
	public void makeTargetA0002_04_Update() {
		loadTargetUpdate();
	}

	// A0004
	public void makeTargetA0004_02_Enter() {
		// No life is given, so makeTarget falls back to the enemy's default life.
		loadTargetInit( "TargetData_Q9000A0004_01.bytes");
	}
	public void makeTargetA0004_02_Update() {
		loadTargetUpdate();
	}
}
