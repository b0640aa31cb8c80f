/*
 * Runs the game's top-level scene flow as a set of Enter, Update and Exit handlers, one group per
 * sequence state, each reporting its outcome by passing an event name such as "ok", "Tutorial",
 * "Resume" or "NetWorkErr" to send. Awake wires the three screens into GameContext and hides them,
 * and Start enables mFSM afterwards so no handler runs before that setup. Most handlers wait on
 * shared GameContext flags such as BlackOut, IsLoadEnd or isGameClear before sending. The network
 * handlers build encoded request paths, and their callbacks either store the parsed response in
 * GameContext or open CommonDialog retry and reboot dialogs. The nested loadGameData class is a
 * small state machine that loads card, background and face textures before the game screen opens.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// シーンコントローラスクリプト.
/// </summary>
public class SceneControllerScript : PlayMakerCustom.ActionBase
{
	/// <summary>
	/// When true, Awake skips SetUserDeck(false) even if a ServerManager instance exists.
	/// </summary>
	public bool userDummyCardData;

	/// <summary>
	/// スクリーンホルダ：UIルート.
	/// </summary>
	public Transform mScreenHolder = null;

	/// <summary>
	/// メインスクリーン.
	/// </summary>
	public Transform mMainScreen = null;

	/// <summary>
	/// ゲームスクリーン.
	/// </summary>
	public Transform mGameScreen = null;

	/// <summary>
	/// Shown and hidden together with mMainScreen in every handler that toggles the main screen.
	/// </summary>
	public Transform mADLiner = null;

	/// <summary>
	/// シーンシーケンス.
	/// </summary>
	public PlayMakerFSM mFSM = null;

	/// <summary>
	/// Passed to setRetry for the battle start request; reset to false each time the main screen
	/// exits.
	/// </summary>
	private bool networkRetry = false;
	//デバックタイマー
	private float mCount = 0.0f;

	/// <summary>
	/// Entries are matched by mMstID in TopicCheck, and each entry's array index is also its bit
	/// position in the "TutorialTipsID" preference mask.
	/// </summary>
	public tutorialTips[] mTutorialTips;

	/// <summary>
	/// Tutorial highlight circle shared by makeTutorialCircle and closeTutorialCircle; null means
	/// none is on screen.
	/// </summary>
	private GameObject mCircleObj = null;

	/// <summary>
	/// Recreated on every LoadGameData_Enter and ended in LoadGameData_Exit.
	/// </summary>
	public loadGameData mloadGameData;

	/// <summary>
	/// Loads game textures in a fixed order: one face card per main member for the skill manager,
	/// then the background, then one small face texture per deck slot. Update is polled once per
	/// frame from LoadGameData_Update until mIsEnd becomes true.
	/// </summary>
	public class loadGameData{
		private enum STATE{
			STATE_CARD_FILESET,//カードセットアップ
			STATE_CARD_LOAD,//カードリソース読み込み
			STATE_CARD_SET,//カードリソース反映
			STATE_BG_FILESET,//BGセットアップ
			STATE_BG_LOAD,//BGリソース読み込み
			STATE_BG_SET,//BGリソース反映
			STATE_FACE_LOAD ,//顔リソース読み込み
			STATE_MEMBER_FACE_LOAD ,//Member顔リソース読み込み
			STATE_LOAD_NEXT,//次の読み込み反映
			STATE_END,//セットアップ終了

		}

		/// <summary>
		/// Holds the current STATE; Set switches state, Proc runs the current state's work on each
		/// Update, and Term ends it.
		/// </summary>
		private Util.Mode<loadGameData,STATE> mMode;
		public bool mIsEnd;
		
		/// <summary>
		/// The loader of the asset currently in flight; each load state that starts one also
		/// releases it in its Term handler.
		/// </summary>
		private AssetBundleManager.AssetBundleLoading mAbls;
		/// <summary>
		/// Member index reused by both loops: it walks the card loop first and is reset to 0 in
		/// STATE_FACE_LOAD_Init.
		/// </summary>
		private int mCount;
		
		/// <summary>
		/// Captured once in the constructor, so members added to mMainMember later are not loaded.
		/// </summary>
		private int mTotalMember;
		private Texture2D mTexture2D;

		public loadGameData()
		{
			mMode = new Util.Mode<loadGameData, STATE>(this);
			mMode.Set(STATE.STATE_CARD_FILESET);

			mIsEnd = false;


			// GameContext.instance.mMemberData.mMainMember must already be filled when this object
			// is built in LoadGameData_Enter.
			mTotalMember = GameContext.instance.mMemberData.mMainMember.Length;
			mCount = 0;

		}
		public void Update()
		{
		mMode.Proc();
		}
		
		public void Term()
		{	
			mMode.Term();
		}
		
		/// <summary>
		/// A negative mCardID means the slot has no card, so loading is skipped and STATE_CARD_SET
		/// only advances the index.
		/// </summary>
		void STATE_CARD_FILESET_Proc(){
			_Card.CardData data = GameContext.instance.mMemberData.mMainMember[mCount].mCardData;

			if(data.mCardID  >= 0 ){
				mMode.Set(STATE.STATE_CARD_LOAD);
			}
			else{
			mMode.Set(STATE.STATE_CARD_SET);
			}
		}
		void STATE_CARD_LOAD_Init(){
			_Card.CardData data = GameContext.instance.mMemberData.mMainMember[mCount].mCardData;
			
			// Starts the asynchronous face card texture load for the current member;
			// STATE_CARD_LOAD_Proc polls it.
			mAbls = _Card.CardData.GetFaceCardAssetLoader(data.mImage);
			AssetBundleManager.LoadStart<Texture2D>( mAbls );

		}

		void STATE_CARD_LOAD_Proc(){
			// Polled every frame; while not loaded, AssetErrCheck is called so load errors are
			// handled by GameContext.
			if(  AssetBundleManager.IsLoaded( mAbls )  )
			{
				SkillManagerScript _script = GameContext.instance.getGameControllerScript().mSkillManagerScript;

				// Without a skill manager script the texture is dropped but the loop still
				// advances.
				if(_script){
				// Slot mCount of the skill manager's texture array matches the member index, so
				// that array needs at least mTotalMember entries.
				_script.texture2D[mCount] = AssetBundleManager.GetObject<Texture2D>( mAbls );
				}

				mMode.Set(STATE.STATE_CARD_SET);	
			}
			else
			{
				GameContext.instance.AssetErrCheck<Texture2D>( mAbls );
			}

		}
		
		void STATE_CARD_LOAD_Term(){
			
			AssetBundleManager.Release(mAbls);
		}
		
		/// <summary>
		/// Advances to the next member or leaves the card loop; for example, with 5 members mCount
		/// goes 0 to 4, and after member 4 it becomes 5 and the flow moves on to the background.
		/// </summary>
		void STATE_CARD_SET_Proc(){
			
			mCount++;
			if(mCount >= mTotalMember){
				mMode.Set(STATE.STATE_BG_FILESET);
			}
			else{
			mMode.Set(STATE.STATE_CARD_FILESET);
			}

		}


		void STATE_BG_FILESET_Proc(){
			// setBackground prepares the background once, and STATE_BG_LOAD_Proc then polls
			// loadBackground until it returns true.
			GameContext.instance.getGameControllerScript().setBackground();

			mMode.Set(STATE.STATE_BG_LOAD);
		}
		void STATE_BG_LOAD_Init(){
		}
		void STATE_BG_LOAD_Proc(){
			bool ret = false;

			ret = GameContext.instance.getGameControllerScript().loadBackground();

			if(ret){
				mMode.Set(STATE.STATE_BG_SET);
			}
		}
		void STATE_BG_SET_Proc(){
			mMode.Set(STATE.STATE_FACE_LOAD);
		}
		/// <summary>
		/// The face loop starts over at member 0; its texture goes to slot 0 and mCount then moves
		/// to 1 for STATE_MEMBER_FACE_LOAD.
		/// </summary>
		void STATE_FACE_LOAD_Init(){	
			mCount = 0;
			_Card.CardData data = GameContext.instance.mMemberData.mMainMember[mCount].mCardData;
			
			mAbls = _Card.CardData.GetSmallCardAssetLoader(data.mImage);
			AssetBundleManager.LoadStart<Texture2D>( mAbls );
		}

		void STATE_FACE_LOAD_Proc(){	
			if(  AssetBundleManager.IsLoaded( mAbls )  )
			{
				Texture2D texture2D = AssetBundleManager.GetObject<Texture2D>( mAbls );

				GameContext.instance.getGameControllerScript().setFaceTexture( 0, texture2D );

				mCount++;

				mMode.Set(STATE.STATE_MEMBER_FACE_LOAD);
			}
			else
			{
				GameContext.instance.AssetErrCheck<Texture2D>( mAbls );
			}
		}
		
		void STATE_FACE_LOAD_Term(){

			AssetBundleManager.Release(mAbls);
		}
		/// <summary>
		/// An empty image name is replaced with a fixed fallback name, so an empty slot still gets
		/// a face texture.
		/// </summary>
		void STATE_MEMBER_FACE_LOAD_Init(){
			string image = GameContext.instance.mMemberData.mMainMember[mCount].mCardData.mImage;
				if(image == string.Empty){
					image = "_900000";
				}
			mAbls = _Card.CardData.GetSmallCardAssetLoader(image);
			AssetBundleManager.LoadStart<Texture2D>( mAbls );
		}
		void STATE_MEMBER_FACE_LOAD_Proc(){
			if(  AssetBundleManager.IsLoaded( mAbls )  )
			{

				Texture2D texture2D = AssetBundleManager.GetObject<Texture2D>( mAbls );
				
				// Stores the texture in face slot mCount, which at this point still equals the
				// member index.
				GameContext.instance.getGameControllerScript().setFaceTexture( mCount, texture2D );

				mMode.Set(STATE.STATE_LOAD_NEXT);
			}
			else
			{
				GameContext.instance.AssetErrCheck<Texture2D>( mAbls );
			}

		}
		
		void STATE_MEMBER_FACE_LOAD_Term(){
			AssetBundleManager.Release(mAbls);
		}
		
		/// <summary>
		/// Slots 1 to _Card.Deck._MainMember - 1 go through STATE_MEMBER_FACE_LOAD, and slot 0 was
		/// done by STATE_FACE_LOAD; this count is the deck constant, not mTotalMember.
		/// </summary>
		void STATE_LOAD_NEXT_Init(){
			mCount++;
			if(mCount >= _Card.Deck._MainMember){
				mMode.Set(STATE.STATE_END);
			}
			else{
				mMode.Set(STATE.STATE_MEMBER_FACE_LOAD);
			}

		}
		/// <summary>
		/// mIsEnd is the only completion signal; LoadGameData_Update sends "ok" when it reads true.
		/// </summary>
		void STATE_END_Init(){
			mIsEnd = true;
		}
		
	}
	/// <summary>
	/// Registers the screens and this controller with GameContext before mFSM is enabled in Start,
	/// then hides every screen so the first sequence starts from a blank view.
	/// </summary>
	private void Awake()
	{
		GameContext.instance.setScreenHolder( mMainScreen, mGameScreen, mScreenHolder );

		GameContext.instance.init();
		// The user deck is only loaded from server data when a ServerManager instance exists and
		// dummy card data is not requested.
		if (MonoBehaviourSingleton<ServerManager>.IsInstance() && userDummyCardData == false)
		{
			GameContext.instance.SetUserDeck(false);
		}

		GameContext.instance.sceneControllerScript = this ;

		mMainScreen.gameObject.SetActive(false);
		mADLiner.gameObject.SetActive(false);
		mGameScreen.gameObject.SetActive(false);
	}

	private void Start()
	{
		mFSM.enabled = true ;
	}

	private void Update()
	{

		// Counts down by frame time on every frame.
		mCount -= Time.deltaTime;
	}

	private void OnDestroy()
	{
		// Destroys the tips background if one is still alive, so it does not outlive this
		// controller.
		TipsDisp_Exit ();
	}

	//============================================================
	//初期化シーケンス.
	//============================================================
	public void Init_Enter()
	{
		// Unpauses and hides every screen so the sequence always starts from a known state.
		GameContext.instance.setPause(false);
		mMainScreen.gameObject.SetActive(false);
		mADLiner.gameObject.SetActive(false);
		mGameScreen.gameObject.SetActive(false);
	}
	
	public void Init_Update()
	{
		// Polled each frame until BlackOut returns true.
		if( GameContext.instance.BlackOut() )
		{
			send("ok");
		}
	}

	//============================================================
	//マスターデータ取り込みシーケンス
	//============================================================
	public void MasterDataLoad_Enter()
	{
		// The quest list is created only once, but it is reset and re-initialised every time this
		// sequence is entered.
		if( GameContext.instance.mQuestDataList == null ){
			GameContext.instance.mQuestDataList = new QuestDataList();
		}
		GameContext.instance.mQuestDataList.reset ();
		GameContext.instance.mQuestDataList.init();
	}
	
	public void MasterDataLoad_Update()
	{
		// Advances the master data load one step per frame; "ok" is sent once isLoadEnd reports
		// completion.
		GameContext.instance.mQuestDataList.update();
		bool bEnd = GameContext.instance.mQuestDataList.isLoadEnd();
		if( bEnd == true )
		{
			send( "ok" );
		}
	}

	public void Load_Enter()
	{
		GameContext.instance.loadResources();
	}
	
	public void Load_Update()
	{
		if( GameContext.instance.IsLoadEnd() ){
			send( "ok" );
		}

	}

	//============================================================
	//チュートリアルデータ読み込みシーケンス
	//============================================================

	public void TutorialResourceLoad_Enter()
	{
		// Tutorial resources are loaded only for players who have not finished the tutorial.
		if( GameContext.instance.mPlayerData.TutorialEnd == false ){
			TutorialResourceMngScript.instance.init();
		}
	}
	
	public void TutorialResourceLoad_Update()
	{
		// Players who have finished the tutorial pass straight through with "ok" on the first
		// update.
		if( GameContext.instance.mPlayerData.TutorialEnd == false )
		{
			if( TutorialResourceMngScript.instance.mIsLoadEnd )
				send( "ok" );
		}
		else
			send( "ok" );
	}


	//============================================================
	//ゲームタイトルシーケンス.
	//============================================================
	public void GameTitle_Enter()
	{
		// Clears the black screen on entry, and GameTitle_Update waits for BlackOut to return true
		// before moving on.
		GameContext.instance.BlackClear();
	}
	
	public void GameTitle_Update()
	{
		if( GameContext.instance.BlackOut() )
		{
			send( "ok" );
		}
	}
	
	//============================================================
	//シーンシーケンスチェック.
	//============================================================
	public void SequenceCheck_Enter()
	{
		// Hides every screen before deciding the next step; sends "Tutorial" when isPlayTutorial
		// is true, otherwise "ok".
		mMainScreen.gameObject.SetActive(false);
		mADLiner.gameObject.SetActive(false);
		mGameScreen.gameObject.SetActive(false);

		string nextState = "ok";

		if( isPlayTutorial() )  	nextState = "Tutorial" ;

		send(nextState);
	}
	
	//============================================================
	//ステータスチェックシーケンス.
	//============================================================
	public void StatusCheck_Enter()
	{
		// Sends "Resume" only when the tutorial is finished, a saved scene ID other than
		// QUEST_NONE exists, and the resume flag for the saved mode is enabled; every other case
		// sends "ok".
		string nextState = "ok";

		if( GameContext.instance.mPlayerData.TutorialEnd )
		{
		//次シーン選択.
		// 中断データ状態・
			GameContext.instance.mResumeSceneID = (PlayerPrefsKey.SceneID)PlayerPrefs.GetInt("ResumeData");

			if( GameContext.instance.mResumeSceneID != PlayerPrefsKey.SceneID.QUEST_NONE)
			{	//レジュームデータ有り・中断データセット.
				bool isVsMode = false;
				// The saved mode picks the flag to check: BattleResumeEnable for VS battles and
				// QuestResumeEnable for every other mode.
				StageID.MODE mode = (StageID.MODE)PlayerPrefs.GetInt("S_Mode");
				if ( mode == StageID.MODE.MODE_VS_BATTLE )
				{
					isVsMode = true;
				}

				if ( isVsMode )
				{
					if ( GameContext.instance.mPlayerData.BattleResumeEnable )
					{
						nextState = "Resume"  ;
					}
				}
				else
				{
					if ( GameContext.instance.mPlayerData.QuestResumeEnable )
					{
						nextState = "Resume"  ;
					}
				}
			}

		}

		send( nextState );
	}

	/// <summary>
	/// Opens dialog 171 and turns the button choice into "TRUE" for button 1 and "FALSE" for button
	/// 0 or the close button, sent from the closed callback rather than from the button callbacks.
	/// </summary>
	public void IsResume_Enter()
	{
		CommonDialog.GetInstance().Open(171);

		// ユーザーが「いいえ」を選択.
		CommonDialog.GetInstance().SetButton0_CallBack(
			delegate() {
				keyData = -1;
				return -1;
			}
		);

		// ユーザーが「はい」を選択.
		CommonDialog.GetInstance().SetButton1_CallBack(
			delegate() {
				keyData = 1;
				return -1;
			}
		);

		// ユーザーが「閉じる」を選択.
		CommonDialog.GetInstance().SetCloseButton_CallBack(
			delegate() {
				keyData = -1;
				return -1;
			}
		);

		// ユーザーが「いいえ」「はい」「閉じる」を選択して
		// ダイアログが閉じる時に実際に呼ばれる.
		CommonDialog.GetInstance().SetClosedCallBack(
			delegate() {
				// keyData was set by whichever button callback ran before the dialog closed; only
				// a positive value counts as yes.
				if (keyData > 0)
				{
					send( "TRUE" );
				}
				else
				{
					send( "FALSE" );
				}
			}
		);
	}

	/// <summary>
	/// Shared by both confirmation dialogs: 1 for yes, -1 for no or close.
	/// </summary>
	int keyData;
	public void ConfirmResumeData_Enter()
	{	
		// Reset before the dialog opens, so a close that sets no value is read as "FALSE".
		keyData = 0;
		CommonDialog.GetInstance().Open(172);

		// ユーザーが「いいえ」を選択.
		CommonDialog.GetInstance().SetButton0_CallBack(
			delegate() {
				keyData = -1;
				return -1;
			}
		);

		// ユーザーが「はい」を選択.
		CommonDialog.GetInstance().SetButton1_CallBack(
			delegate() {
				keyData = 1;
				return -1;
			}
		);

		// ユーザーが「閉じる」を選択.
		CommonDialog.GetInstance().SetCloseButton_CallBack(
			delegate() {
				keyData = -1;
				return -1;
			}
		);

		// ユーザーが「いいえ」「はい」「閉じる」を選択して
		// ダイアログが閉じる時に実際に呼ばれる.
		CommonDialog.GetInstance().SetClosedCallBack(
			delegate() {
				if (keyData > 0)
				{
					send( "TRUE" );
				}
				else
				{
					send( "FALSE" );
				}
			}
		);
	}
	/// <summary>
	/// Resends the interrupted quest or battle using the values saved in PlayerPrefs, then reports
	/// "ok" through decideResumeData, "NetWorkErr" for access or data errors, or "err" when the
	/// quest server returns an error message.
	/// </summary>
	public void DecideResumeData_Enter()
	{	
	// Without a ServerManager instance no request is sent and this handler sends no event.
	if (MonoBehaviourSingleton<ServerManager>.IsInstance())
	{
			// Cleared first so any enemy data left from earlier cannot be used if the resume
			// fails.
			GameContext.instance.mQuestEnemyParam = null ; //敵データ初期化.
			
			StageID.MODE mode = (StageID.MODE)PlayerPrefs.GetInt("S_Mode");
			switch( mode )
			{
				case StageID.MODE.MODE_QUEST:
				{
					QuestStartActionData inputData = new QuestStartActionData( GameContext.instance.mSession );
					// The quest ID comes from the saved "S_QuestMstId" preference, not from the
					// current GameContext quest.
					inputData.Id = PlayerPrefs.GetInt("S_QuestMstId");	// クエストマスターID
					inputData.CurrentDeckNum = GameContext.instance.mPlayerData.CurrentDeck ; //デッキ番号
					System.Collections.Hashtable postDataHash2 = new System.Collections.Hashtable();
					JsonConverter.ToJsonFiled(inputData, ref postDataHash2);
					postDataHash2 = SessionData.SetMasterVersion(postDataHash2);
					// The request fields are converted to a hashtable, the master version is
					// added, and the encoded result becomes the last path segment of the URL.
					string param2 = NetworkSecurity.JsonEncode(postDataHash2, Ralnezo.Security.Mode.X_OR);
					ServerModule module = new ServerModule("quest/resumeQuest/" + param2);
					// コールバック設定.
					module.SetCallBackOnLoadEnd(
					delegate(IServerModule module_) {
						var m = module_ as ServerModule ;

						if ( m != null )
						{
							// A transport exception or a failed status both go to the network
							// error event.
							if( m.Request.exception != null || ServerModule.isSuccess(m) == false ){
								
								AppDebug.LogError("Quest:" + m.Request.exception);
								
								decideAccessErrResumeData();
							}
							else{
								string rep = m.Request.response.Text;
								
								AppDebug.Log(rep);
								
								string json = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, rep, null);
								AppDebug.Log(json);
								
								System.Collections.Hashtable res = Dorbetor.NewJSON.JsonDecode(json) as System.Collections.Hashtable;									
								
								// A non-empty "err" text sends "err" rather than "NetWorkErr" and
								// skips all data updates.
								if( res.Contains("err") && res["err"] != null )
								{
									string errStr = res["err"] as string ;
									if( ! string.IsNullOrEmpty(errStr) )
									{
										AppDebug.LogWarning("Quest:" + errStr);

										RestartErrResumeData();
										return true ;
									}
								}
								
								if( res.ContainsKey("user_data") )
								{
									System.Collections.Hashtable playerData = res["user_data"] as System.Collections.Hashtable ;
									// Player account fields in "user_data" are merged into the
									// existing mPlayerData, so fields missing from the response
									// keep their current values.
									JsonConverter.FromJson<UserAccountData>( playerData, ref GameContext.instance.mPlayerData );
								}
								
								// レイドボスイベント宝箱.
								GameContext.instance.mBakusouEventTresureBoxParam = EventParam.BakusouEventTresureBoxParam.ConvertFromJson( res );
								GameContext.instance.mPlayerStat.loadEventPointGetList();
								
								QuestEnemyParam param = new QuestEnemyParam();
								// GameContext state is committed only when enemy data converts:
								// helper player, enemy parameters, a new QuestFinishData for the
								// current quest, and the user deck are all set before
								// decideResumeData marks the resume.
								if( QuestEnemyParam.ConvertFromJson(ref param, res) )
								{
									QuestHelperPlayerData helper =new QuestHelperPlayerData (GameContext.instance.mSession);
									QuestHelperPlayerData.ResumeLoad(ref helper);
									GameContext.instance.setQuestHelperPlayerId(helper);
									
									GameContext.instance.mQuestEnemyParam = param ;
									
									GameContext.instance.mQuestFinishData = new QuestFinishData( GameContext.instance.mSession);
									GameContext.instance.mQuestFinishData.quest_mst_id = GameContext.instance.QuestMstID;
									GameContext.instance.mQuestFinishData.setHelperPlayerData(GameContext.instance.mPlayerStat.mStageID);
									GameContext.instance.SetUserDeck(false);
									
									
									decideResumeData();
								}
								else
								{
									AppDebug.LogError("Quest:dont convert data");
									
									decideAccessErrResumeData();
								}
							}
						}	
						return true;
					});
				
					// リクエストを投げる.
					ServerManager.GetInstance().Request(module);
					break;
				}
				case StageID.MODE.MODE_VS_BATTLE:
				{
					BattleStartPacket inputData = new BattleStartPacket( GameContext.instance.mSession );
					// Opponent data is rebuilt from the saved "S_" preferences; any missing key
					// reads as an empty string or 0.
					inputData.SetVsPlayerPublicId(PlayerPrefs.GetString("S_PublicId"),
					                              PlayerPrefs.GetString("S_RevengeId"),
					                              PlayerPrefs.GetString("S_GuildHelpId"),
					                              PlayerPrefs.GetInt("S_WinPoint"),
					                              PlayerPrefs.GetInt("S_LosePoint"),
					                              PlayerPrefs.GetInt("S_WinMoney"),
					                              PlayerPrefs.GetInt("S_LoseMoney"),
					                              PlayerPrefs.GetInt("S_GuildHelpNum"),
					                              PlayerPrefs.GetInt("S_BattleNum"),
					                              PlayerPrefs.GetInt("S_VsGrade"),
					                              PlayerPrefs.GetInt("S_VsTotalPower")
					                              );
					
					inputData.CurrentDeckIndex( GameContext.instance.mPlayerData.CurrentDeck );
					inputData.setEncountBattle(GameContext.instance.mPlayerStat.EncountBattle);
					_Card.DeckStatus deckStatus = _Card.DeckStatus.Get( GameContext.instance.mPlayerData.CurrentDeck );
					inputData.setTotalPower(deckStatus.totalPower);
					
					// The stage ID is added only when a saved "BT_StageId" exists.
					if(PlayerPrefs.HasKey("BT_StageId")){
						inputData.setStageId(PlayerPrefs.GetInt("BT_StageId"));
					}
					// Retry is always set for a resumed battle, unlike the first battle start,
					// which passes networkRetry.
					inputData.setRetry(true);
					
					System.Collections.Hashtable postDataHash1 = new System.Collections.Hashtable();
					JsonConverter.ToJsonFiled(inputData, ref postDataHash1);
					postDataHash1 = SessionData.SetMasterVersion(postDataHash1);
					
					string param1 = NetworkSecurity.JsonEncode(postDataHash1, Ralnezo.Security.Mode.X_OR);
					
					ServerModule module = new ServerModule("battle/resumeBattle/" + param1);
					// コールバック設定.
					module.SetCallBackOnLoadEnd(
					delegate(IServerModule module_) {
						var m = module_ as ServerModule ;
						if ( m != null )
						{
							if( m.Request.exception != null || ServerModule.isSuccess(m) == false ){
								AppDebug.LogError("Battle:" + m.Request.exception);
								
								decideAccessErrResumeData();
							}
							else{
								
								if(ServerModule.timeOut(m)){
								}
								string rep = m.Request.response.Text;
								
								AppDebug.Log(rep);
								if(ServerModule.isSuccess(m)){
								string json = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, rep, null);
								AppDebug.Log(json);
								
								System.Collections.Hashtable res = Dorbetor.NewJSON.JsonDecode(json) as System.Collections.Hashtable;	
								
								// A non-empty "err" text sends "NetWorkErr" and skips all data
								// updates.
								if( res.Contains("err") && res["err"] != null )
								{
									string errStr = res["err"] as string ;
									if( ! string.IsNullOrEmpty(errStr) )
									{
										AppDebug.LogError("Battle:" + errStr);
										
										decideAccessErrResumeData();
										return true ;
									}
								}
								
								// 取得したバトルデータをセットしておく.
								GameContext.instance.updateBattleSystemData( res );
								GameContext.instance.setBattleResumeData( res );
								GameContext.instance.UpdatePlayerDataFromJson(res);
								GameContext.instance.UpdateAssetDataFromJson(res);
								QuestEnemyParam param = new QuestEnemyParam();
								if( QuestEnemyParam.ConvertFromJson(ref param, res) )
								{
									GameContext.instance.mQuestEnemyParam = param ;
									GameContext.instance.SetUserDeck(true);
									decideResumeData();
								}
								else{
									AppDebug.LogError("Battle:dont convert data");
									// Dialog 158's button 0 sets a next callback that reboots the
									// game once the dialog has finished.
									CommonDialog.GetInstance().SetButton0_CallBack(
										delegate() {
											CommonDialog.GetInstance().SetNextCallBack(
												delegate() {
													//再起動
													rebootGame();
													return;
												}
											);
											return -1;
										}
									);
									CommonDialog.GetInstance().Show(158);
								}	
							}
							else{
								decideAccessErrResumeData();
							}
						}
						}
						return true;
						});
					
					//リクエストを投げる
					ServerManager.GetInstance().Request(module);
					break;
				}
			}
		}
	}

	public void DecideResumeData_Update()
	{
	}
	/// <summary>
	/// Marks the session as resumed and loads stage data before sending "ok", so the next state
	/// sees the resumed stage.
	/// </summary>
	void decideResumeData(){
		GameContext.instance.mIsResume = true ;
		GameContext.instance.LoadStageData();
		send( "ok" );
	}
	void decideAccessErrResumeData(){
		send( "NetWorkErr" );
	}
	void RestartErrResumeData(){
		send( "err" );
	}

	/// <summary>
	/// Dialog 178's button 0 drops the saved resume state through cancelResumeData, which also
	/// sends "ok".
	/// </summary>
	void ResumeErr_Enter(){
		CommonDialog.GetInstance().Open(178);
		
		// ユーザーが「再試行」を選択.
		CommonDialog.GetInstance().SetButton0_CallBack(
			delegate() {
				cancelResumeData();
				return -1;
			}
		);
	}

	public void CancelResumeData_Enter()
	{	
	}
	/// <summary>
	/// Calls cancelResumeData on every update, so ResumeCancel and "ok" repeat each frame until the
	/// state changes.
	/// </summary>
	public void CancelResumeData_Update(){
		cancelResumeData();
	}
	
	void cancelResumeData(){
		GameContext.instance.ResumeCancel();
		send( "ok" );
	}
	void cancelAccessErrResumeData(){
		send( "FALSE" );
	}

	//============================================================
	//遷移先モードチェックシーケンス.
	//============================================================
	public void ModeCheck_Enter()
	{
		// Unfinished tutorials go to "Tutorial" or "HowToPlay" based on isPlayTutorial; otherwise
		// a pending encounter battle goes to "EncountBattle"; every other case sends "ok".
		string nextState = "ok";
		// HowToPlay表示中かチェック.

			if( GameContext.instance.mPlayerData.TutorialEnd == false )
			{
			//ハウトゥプレイモードチェック.
				if( isPlayTutorial() == false )
					nextState = "HowToPlay";
				else
					nextState = "Tutorial";
			}
			else if(GameContext.instance.mPlayerStat.EncountBattle == true)
			{
			//対戦データの妥当性チェック.
				GameContext.instance.setStageID("B0000");
				GameContext.instance.setAreaID("A0000");
				GameContext.instance.setStepID("00");
				GameContext.instance.setGameMode( StageID.MODE.MODE_VS_BATTLE );
				GameContext.instance.mOpeningPrefab = string.Empty;
				GameContext.instance.SetUserDeck( true );
				nextState = "EncountBattle";

				GameContext.instance.getMainScreenScript().updateQuestSelectPanelStatus();
			}
		
		send( nextState );
	}
	
	//============================================================
	//メインスクリーンシーケンス.
	//============================================================
	public void MainScreen_Enter()
	{
		// Frees unused assets before the main screen is built; the main screen script is
		// initialised only after its object is active.
		memoryClean();
		//ゲーム開始.
		GameContext.instance.GameStart(false);
		GameContext.instance.BlackClear();
		mMainScreen.gameObject.SetActive(true);
		mADLiner.gameObject.SetActive(true);

		mMainScreen.gameObject.GetComponent<MainScreenScript>().init();

		//メインBGM再生.
		TopicCheck();
		// TopicCheck runs before the BGM starts and may open a tutorial tip dialog over the main
		// screen.
		GameContext.instance.playBGM(1);
	}
	
	public void MainScreen_Update()
	{
		// A pending system data update takes priority: once BlackOut is true, both update flags
		// are cleared and "Update" is sent instead of "ok".
		if( GameContext.instance.mSystemDataUpdate )
		{
			if( GameContext.instance.BlackOut() )
			{
				GameContext.instance.mSystemDataUpdate = false;
				GameContext.instance.mSystemDataUpdateReserve = false;
				send( "Update" );
			}

		}else{
			if( GameContext.instance.isGameStart() && GameContext.instance.BlackOut() )
			{
				send( "ok" );
			}
		}
	}

	public void MainScreen_Exit()
	{
		// The null check lets this exit run even after the screen object has been destroyed.
		if ( mMainScreen != null )
		{
			mMainScreen.gameObject.GetComponent<MainScreenScript>().close();

			mMainScreen.gameObject.SetActive(false);
			mADLiner.gameObject.SetActive(false);
		}
		networkRetry = false;

	}
	/// <summary>
	/// Shows at most one tutorial tip per call, and only for MAIN quest category, a positive quest
	/// ID and quest mode: the first mTutorialTips entry whose quest is cleared and whose bit is not
	/// yet set in the saved "TutorialTipsID" mask.
	/// </summary>
	void TopicCheck(){

		if(GameContext.instance.mQuestCategory == QuestCategory.MAIN)
		{
			int mstId =  GameContext.instance.QuestMstID;

			if(mstId> 0 )
			{
				switch(GameContext.instance.mPlayerStat.mStageID.mode)
				{
				case StageID.MODE.MODE_QUEST:

					int tutorialTipsId = PlayerPrefs.GetInt("TutorialTipsID");
					int maxTbl = mTutorialTips.Length;
					
					int disp_tbl_num = -1 ;
					for(int i = 0 ;i < maxTbl; i++)
					{
						int id = mTutorialTips[i].mMstID;
						
						if(id == mstId)
						{
							disp_tbl_num = i ;

							QuestAreaData pQuestAreaData;
							pQuestAreaData = GameContext.instance.GetQuestAreaData(GameContext.instance.mQuestCategory , id);

							if(pQuestAreaData.mIsClear == true)
							{
								// Bit index equals the table index; for example, entry 2 gives
								// flag 4, and with a stored mask of 1 the test 1 & 4 is 0, so the
								// tip shows and the stored mask becomes 5. An int mask holds bits
								// for indices 0 to 31.
								int flag = 1<< disp_tbl_num;
								if((tutorialTipsId & flag) == 0)
								{
									int dialogId = mTutorialTips[disp_tbl_num].mDialogID;
									bool isHighResolution = GameContext.instance.mResolutionParam.isHighresolution;
									// The y position comes from hy on high-resolution screens and
									// from ly otherwise.
									Vector3 position = new Vector3(mTutorialTips[disp_tbl_num].x, isHighResolution?mTutorialTips[disp_tbl_num].hy:mTutorialTips[disp_tbl_num].ly,0);
									// The bit is saved before the dialog opens, so the tip is
									// never shown again even if the dialog is closed at once.
									tutorialTipsId |= flag;
									PlayerPrefs.SetInt("TutorialTipsID", tutorialTipsId);
									CommonDialog.GetInstance().Open(dialogId);
									makeTutorialCircle(position);
									
									CommonDialog.GetInstance ().SetButton0_CallBack (
										delegate () {
										closeTutorialCircle();
											return -1;
										}
								);
									CommonDialog.GetInstance ().SetCloseButton_CallBack (
										delegate () {
										closeTutorialCircle();
											return -1;
										}
									);

									// Leaves the for loop after one tip, so several newly eligible
									// tips are shown on later visits, one per call.
									break;
								}
							}
						}
					}
					break;
				}
			}
		}
	}
	/// <summary>
	/// Reuses an existing circle when one is alive and instantiates the prefab only when mCircleObj
	/// is null, then places it under the dialog panel at depth 0.
	/// </summary>
	void makeTutorialCircle(Vector3 pos){
	
		if(mCircleObj == null){
			GameObject prefab = AssetBundleManager.DirectResourcesLoad("Tutorial/HowToCirclePrefab")as GameObject;
			
			if(prefab){
				mCircleObj = GameObject.Instantiate( prefab ) as GameObject;
			}
		}
		mCircleObj.transform.parent = CommonDialog.GetInstance().parentPanel.transform;
		mCircleObj.transform.localPosition= pos;
		mCircleObj.GetComponent<UISprite>().depth = 0;//dialogの下にしたい
	}
	/// <summary>
	/// Destroys the circle and nulls the field so the next makeTutorialCircle call instantiates a
	/// new one.
	/// </summary>
	void closeTutorialCircle(){
		if(mCircleObj){
			Destroy(mCircleObj);
			mCircleObj = null;
		}
	}
	//============================================================
	//通信開始シーケンス.
	//============================================================
	public void NetworkAccessGameScreen_Enter()
	{
		// 通信メインモジュール設定.
		//モードによるモジュール取得.
	if (MonoBehaviourSingleton<ServerManager>.IsInstance())
	{
			// Cleared so enemy data from an earlier game cannot be used if this request fails.
			GameContext.instance.mQuestEnemyParam = null ; //敵データ初期化.
			
			switch( GameContext.instance.mPlayerStat.mStageID.mode )
			{
				case StageID.MODE.MODE_QUEST:
				{
					QuestStartActionData inputData = new QuestStartActionData(GameContext.instance.mSession);
					inputData.Id = GameContext.instance.QuestMstID;	// クエストマスターID
					inputData.CurrentDeckNum = GameContext.instance.mPlayerData.CurrentDeck ; //デッキ番号

					QuestAreaData pQuestAreaData;
					pQuestAreaData = GameContext.instance.GetQuestAreaData( GameContext.instance.mQuestCategory, inputData.Id );
					// Stamina is sent only when area data exists for this quest ID.
					if( pQuestAreaData != null )
					{
						inputData.Stamina = pQuestAreaData.mStamina;
					}

					System.Collections.Hashtable postDataHash2 = new System.Collections.Hashtable();
					JsonConverter.ToJsonFiled(inputData, ref postDataHash2);
					postDataHash2 = SessionData.SetMasterVersion(postDataHash2);
					string param2 = NetworkSecurity.JsonEncode(postDataHash2, Ralnezo.Security.Mode.X_OR);
					ServerModule module = new ServerModule("quest/startQuest/" + param2);
					// コールバック設定.
					module.SetCallBackOnLoadEnd(
						delegate(IServerModule module_) {
							ServerModule mm = module_ as ServerModule;
							if ( mm != null )
							{
							// Exception or failed status opens dialog 1, where button 0 resends
							// the same module mm and button 1 reboots; both actions run from the
							// next callback after the dialog finishes.
							if( mm.Request.exception != null || ServerModule.isSuccess(mm) == false ){

								AppDebug.LogError("Quest:" + mm.Request.exception);

									CommonDialog.GetInstance().SetButton0_CallBack(
										delegate() {
										CommonDialog.GetInstance().SetNextCallBack(//リトライ
												delegate() {
													MonoBehaviourSingleton<ServerManager>.GetInstance().Request(mm);
													return ;
												}
									);
											return -1;
										}
									);
									CommonDialog.GetInstance().SetButton1_CallBack(
										delegate() {
											CommonDialog.GetInstance().SetNextCallBack(
												delegate() {
													//キャンセル再起動
													rebootGame();
													return;
												}
											);
											return -1;
										}
									);
									CommonDialog.GetInstance().Show(1);
								}
							else if(ServerModule.timeOut(mm)){
								CommonDialog.GetInstance().SetButton0_CallBack(
										delegate() {
										CommonDialog.GetInstance().SetNextCallBack(//リトライ
											delegate() {
												MonoBehaviourSingleton<ServerManager>.GetInstance().Request(mm);
												return;
											}
										);
										return -1;
									}
								);
								CommonDialog.GetInstance().SetButton1_CallBack(
										delegate() {
										CommonDialog.GetInstance().SetNextCallBack(
											delegate() {
												rebootGame();//再起動
												return;
											}
										);
										return -1;
									}
								);
								CommonDialog.GetInstance().Show(1);
							}
							else if(ServerModule.isSuccess(mm)){

							string rep = mm.Request.response.Text;
							
							AppDebug.Log(rep);

								string json = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, rep, null);
							AppDebug.Log(json);
							
							System.Collections.Hashtable res = Dorbetor.NewJSON.JsonDecode(json) as System.Collections.Hashtable;									

								bool bErr = false;
							// A non-empty "err" value is read as an integer code: 12 sends
							// "UpdateMessage", 13 opens dialog 203 and then reboots, and any other
							// code sends "NetWorkErr". In every case bErr blocks the data updates
							// below.
							if( res.ContainsKey("err") 
							   && res["err"] != null			//エラーNOあり
							   && string.IsNullOrEmpty(res["err"].ToString()) == false ){

								int errCode = int.Parse(res["err"].ToString()) ;

									switch(errCode)
									{
										case 12 :
											sendGameUpdateMessage();
											break;
										case 13 :
											CommonDialog.GetInstance().SetButton0_CallBack(
												delegate() {
													CommonDialog.GetInstance().SetNextCallBack(
														delegate() {
															GameContext.instance.sceneControllerScript.rebootGame();//再起動
															return ;
														}
													);
													return -1;
												}
											);
											CommonDialog.GetInstance().Show(203);
											break;
										default:
									send( "NetWorkErr" );
											break;
									}
									
									bErr = true ;
							}

							
							if( ! bErr )
							{
								if( res.ContainsKey("user_data") )
								{
									System.Collections.Hashtable playerData = res["user_data"] as System.Collections.Hashtable ;
									JsonConverter.FromJson<UserAccountData>( playerData, ref GameContext.instance.mPlayerData );
								}
								
								//敵データ.
								// レイドボスイベント宝箱.
								GameContext.instance.mBakusouEventTresureBoxParam = EventParam.BakusouEventTresureBoxParam.ConvertFromJson( res );

								QuestEnemyParam param = new QuestEnemyParam();
								// Enemy data must convert before the quest starts; on success a
								// new QuestFinishData for the current quest is prepared and the
								// quest area is updated from the response before "ok".
								if( QuestEnemyParam.ConvertFromJson(ref param, res) )
								{
									GameContext.instance.mQuestEnemyParam = param ;

									GameContext.instance.mQuestFinishData = new QuestFinishData( GameContext.instance.mSession);
									GameContext.instance.mQuestFinishData.quest_mst_id = GameContext.instance.QuestMstID;
									GameContext.instance.mQuestFinishData.setHelperPlayerData(GameContext.instance.mPlayerStat.mStageID);


									GameContext.instance.UpdateQuestArea( res );
								
									send( "ok" );
								}
								else{
									AppDebug.LogError("Quest:dont convert data");
									//ダイアログに誘導

										send("NetWorkErr");
								}
								}
							}
							else{
								// Dialog 2's button 0 reboots the game after the dialog finishes.
								CommonDialog.GetInstance().SetButton0_CallBack(
									delegate() {
										CommonDialog.GetInstance().SetNextCallBack(
											delegate() {
												rebootGame();//再起動
												return;
											}
										);
										return -1;
									}
								);
								CommonDialog.GetInstance().Show(2);
							}	
						}
						return true;
						});

					// リクエストを投げる.
					ServerManager.GetInstance().Request(module);
					break;
				}
				case StageID.MODE.MODE_VS_BATTLE:
				{
					BattleStartPacket inputData = new BattleStartPacket( GameContext.instance.mSession );
					// Opponent data comes from the live mPlayerStat here, not from saved
					// preferences as in the resume path.
					inputData.SetVsPlayerPublicId( GameContext.instance.mPlayerStat );

					inputData.CurrentDeckIndex( GameContext.instance.mPlayerData.CurrentDeck );
					inputData.setEnableFreeBattle(GameContext.instance.mBattleSystemData.FreeBattle);
					inputData.setEncountBattle(GameContext.instance.mPlayerStat.EncountBattle);
					// The retry flag comes from networkRetry, which MainScreen_Exit resets to
					// false.
					inputData.setRetry(networkRetry);
					_Card.DeckStatus deckStatus = _Card.DeckStatus.Get( GameContext.instance.mPlayerData.CurrentDeck );
					inputData.setTotalPower(deckStatus.totalPower);

				
				System.Collections.Hashtable postDataHash1 = new System.Collections.Hashtable();
				JsonConverter.ToJsonFiled(inputData, ref postDataHash1);
				postDataHash1 = SessionData.SetMasterVersion(postDataHash1);
				
				string param1 = NetworkSecurity.JsonEncode(postDataHash1, Ralnezo.Security.Mode.X_OR);
					
					ServerModule module = new ServerModule("battle/startBattle/" + param1);
					// コールバック設定.
					module.SetCallBackOnLoadEnd(
					delegate(IServerModule module_) {
						ServerModule mm = module_ as ServerModule;
						if ( mm != null )
						{
							// Exception or failed status opens dialog 1 with retry (resend mm) or
							// reboot, as in the quest branch.
							if( mm.Request.exception != null || ServerModule.isSuccess(mm) == false ){
								AppDebug.LogError("Battle:" + mm.Request.exception);
								AppDebug.LogError("Quest:" + mm.Request.exception);
								CommonDialog.GetInstance().SetButton0_CallBack(
									delegate() {
									CommonDialog.GetInstance().SetNextCallBack(//リトライ
											delegate() {
												MonoBehaviourSingleton<ServerManager>.GetInstance().Request(mm);
												return ;
											}
								);
										return -1;
									}
								);
								CommonDialog.GetInstance().SetButton1_CallBack(
									delegate() {
										CommonDialog.GetInstance().SetNextCallBack(
											delegate() {
												//キャンセル再起動
												rebootGame();
												return;
											}
										);
										return -1;
									}
								);
								CommonDialog.GetInstance().Show(1);
							}
							else{
								
								// This timeout check is not chained with the success check below,
								// so a response that is both timed out and successful opens dialog
								// 1 and is still processed.
								if(ServerModule.timeOut(mm)){
									CommonDialog.GetInstance().SetButton0_CallBack(
										delegate() {
											CommonDialog.GetInstance().SetNextCallBack(//リトライ
												delegate() {
													MonoBehaviourSingleton<ServerManager>.GetInstance().Request(mm);
													return;
												}
											);
											return -1;
										}
									);
									CommonDialog.GetInstance().SetButton1_CallBack(
										delegate() {
											CommonDialog.GetInstance().SetNextCallBack(
												delegate() {
													//再起動.
													rebootGame();
													return;
												}
											);
											return -1;
										}
									);
									CommonDialog.GetInstance().Show(1);
								}
								if(  ServerModule.isSuccess(mm) ){
								
								string rep = mm.Request.response.Text;
								
								AppDebug.Log(rep);
								
								string json = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, rep, null);
								AppDebug.Log(json);
								
								System.Collections.Hashtable res = Dorbetor.NewJSON.JsonDecode(json) as System.Collections.Hashtable;
								
								if( res.Contains("err") && res["err"] != null )
								{
									string errStr = res["err"] as string ;
									if( ! string.IsNullOrEmpty(errStr) )
									{
										AppDebug.LogError("Battle:" + errStr);
										
											send( "NetWorkErr" );
										return true ;
									}
								}
								
								// 取得したバトルデータをセットしておく.
								GameContext.instance.setBattleData( res );
								GameContext.instance.UpdatePlayerDataFromJson(res);
								GameContext.instance.UpdateAssetDataFromJson(res);
								QuestEnemyParam param = new QuestEnemyParam();
								if( QuestEnemyParam.ConvertFromJson(ref param, res) )
								{
									GameContext.instance.mQuestEnemyParam = param ;

									send( "ok" );
								}
								else{
									AppDebug.LogError("Battle:dont convert data");

									CommonDialog.GetInstance().SetButton0_CallBack(
										delegate() {
											CommonDialog.GetInstance().SetNextCallBack(
												delegate() {
													//再起動
													rebootGame();
													return;
												}
											);
											return -1;
										}
									);
									CommonDialog.GetInstance().Show(158);
								}
							}
							else{
								CommonDialog.GetInstance().SetButton0_CallBack(
									delegate() {
										CommonDialog.GetInstance().SetNextCallBack(
											delegate() {
												rebootGame();//再起動
												return;
											}
										);
										return -1;
									}
								);
								CommonDialog.GetInstance().Show(2);
							}
							}
						}
						return true;
						});
				
				//リクエストを投げる
				ServerManager.GetInstance().Request(module);
					break;
				}
			}
		}
		else{
			send( "ok" );
		}
	}

	public void NetworkAccessGameScreen_Update()
	{
	}
	
	public void NetworkAccessGameScreen_Exit()
	{
	}
	public void sendErr(){
		send( "NetWorkErr" );
	}
	/// <summary>
	/// For quest and VS modes, dialog 158 is shown and its button 0 sends "ok"; the black screen is
	/// cleared in every case so the dialog is visible.
	/// </summary>
	public void GameAccessErr_Enter(){
		if (MonoBehaviourSingleton<ServerManager>.IsInstance())
		{
			GameContext.instance.mQuestEnemyParam = null ; //敵データ初期化.
			
			switch( GameContext.instance.mPlayerStat.mStageID.mode )
			{
				case StageID.MODE.MODE_QUEST:
					CommonDialog.GetInstance().SetButton0_CallBack(
						delegate() {
						send( "ok" );
							return -1;
						}
					);
					CommonDialog.GetInstance().Show(158);
				break;
				case StageID.MODE.MODE_VS_BATTLE:
					
					CommonDialog.GetInstance().SetButton0_CallBack(
						delegate() {
						send( "ok" );
							return -1;
						}
					);
					CommonDialog.GetInstance().Show(158);
					break;
			}
		}
		GameContext.instance.BlackClear();
	}
	public void sendGameUpdateMessage(){
		send( "UpdateMessage" );
	}
	/// <summary>
	/// Clears the black screen, then opens dialog 175, whose button 0 sends "ok".
	/// </summary>
	public void UpdateMessageErr_Enter(){
		GameContext.instance.BlackClear();	
		CommonDialog.GetInstance().Open(175);
		CommonDialog.GetInstance().SetButton0_CallBack(
			delegate() {
				send( "ok" );
				return -1;
			}
		);
	}
	/// <summary>
	/// Stops all sound before sending "RebootGame", so no audio carries over into the reboot state.
	/// </summary>
	public void rebootGame(){
		GameContext.instance.stopAllSound();
		send( "RebootGame" );
	}
	//============================================================
	//ゲーム素材ロードシーケンス.
	//============================================================
	public void LoadGameData_Enter()
	{
		// Enemy dummy data is loaded before loadGameData is built, and the constructor reads the
		// main member list at once.
		mGameScreen.gameObject.GetComponent<GameControllerScript>().getEnemyControllerScript().dummyDataLoad();
		mloadGameData  = new loadGameData();
	}
	
	public void LoadGameData_Update()
	{
				
				// Advances the loader one step per frame and sends "ok" once it sets mIsEnd.
				mloadGameData.Update();
				if(mloadGameData.mIsEnd){
					send("ok");
				}
	}
	public void LoadGameData_Exit()
	{
		// Ends the loader's current state so its asset handle is released, then frees unused
		// assets.
		mloadGameData.Term();
		memoryClean();
	}
	//============================================================
	//レポートスクリーンシーケンス.
	//============================================================
	public void ReportScreen_Enter()
	{
		// Resets the game clear flag for the report screen.
		GameContext.instance.GameClear(false);
	}
	
	//============================================================
	//ゲームスクリーンシーケンス.
	//============================================================
	public void GameScreen_Enter()
	{
		// GameClear(false) resets the clear flag so GameScreen_Update waits for a new clear rather
		// than an old one.
		GameContext.instance.GameStart(true);
		GameContext.instance.GameClear(false);
		GameContext.instance.BlackClear();
		mGameScreen.gameObject.SetActive(true);
		memoryClean();
	}
	
	public void GameScreen_Update()
	{
		// Leaves only after the game reports a clear and BlackOut returns true.
		if(  GameContext.instance.isGameClear() && GameContext.instance.BlackOut() )
		{
			send( "ok" );
		}
	}
	
	public void GameScreen_Exit()
	{
		if ( mGameScreen != null )
		{
			// Closes the game controller before hiding the screen; the null check covers a
			// destroyed screen object.
			mGameScreen.gameObject.GetComponent<GameControllerScript>().close();
			mGameScreen.gameObject.SetActive(false);
		}
		
	}

	//============================================================
	//チュートリアルシーケンス
	//============================================================
	
	public void Tutorial_Enter()
	{
		// Instantiates the tutorial manager under the default screen at its local origin; nothing
		// here sends an event, so leaving this state depends on other callers.
		GameObject prefab =  AssetBundleManager.DirectResourcesLoad("Tutorial/TutorialMngPrefab") as GameObject;
		if(prefab){
			GameObject obj = GameObject.Instantiate(prefab) as GameObject;
			obj.transform.parent = GameContext.instance.getDefaultScreen().transform;
			obj.transform.localPosition = Vector3.zero;
		}
	}
	
	public void Tutorial_Update()
	{
	}
	public void Tutorial_Exit()
	{
	}
	//============================================================
	//HowtoPlayシーケンス
	//============================================================
	
	public void MakeHowToPlay_Enter()
	{
		GameObject prefab =  AssetBundleManager.DirectResourcesLoad("Tutorial/HowToMngPrefab") as GameObject;
		if(prefab){
			GameObject obj = GameObject.Instantiate(prefab) as GameObject;
			// The how-to manager is placed beside the screen holder, under its parent, and
			// registered with the main screen script before save data is reset and "ok" is sent.
			obj.transform.parent = mScreenHolder.parent;
			 GameContext.instance.getMainScreenScript().mHowToMngScript = obj.GetComponent<HowToMngScript>();
		}
		GameContext.instance.initSaveData();
		send("ok");
	}
	//============================================================
	//クエストデモシーケンス
	//============================================================
	public void OpeningDemoCheck_Enter()
	{
	}
	//============================================================
	//OPデモファイルチェック
	//============================================================
	public void OpeningDemoCheck_Update()
	{

		// In quest mode, sends "TRUE" when the quest's area data has a non-null opening demo name
		// (an empty name also counts); every other mode sends "FALSE".
		switch(  GameContext.instance.mPlayerStat.mStageID.mode )
		{
		case StageID.MODE.MODE_QUEST:

			int QuestId = GameContext.instance.QuestMstID;

			QuestAreaData pQuestAreaData;
			pQuestAreaData = GameContext.instance.GetQuestAreaData( GameContext.instance.mQuestCategory, QuestId );
			string OpDemoName = pQuestAreaData.mOpDemoName;
				if(OpDemoName != null){
					send("TRUE");
				}else{
					send("FALSE");
				}
			break;
			default:
				send("FALSE");
			break;
		}


	}
	public void OpeningDemoCheck_Exit()
	{
	}
	//============================================================
	//OPデモ
	//============================================================
	public void OpeningDemo_Enter(){
		// Clears the black screen when the demo starts; OpeningDemo_Exit calls BlackOut and
		// ignores its result.
		GameContext.instance.BlackClear();
	}


	public void OpeningDemo_Update()
	{
	}
	public void OpeningDemo_Exit()
	{
		GameContext.instance.BlackOut();
	}




	//============================================================
	//クリアデモシーケンス
	//============================================================
	public void ClearDemoCheck_Enter()
	{
	}
	public void ClearDemoCheck_Update()
	{
		// Fixed to false, so this check always sends "FALSE".
		bool isCutIn = false;
		
		if( isCutIn == true)
		{	
			send("TRUE");
		}
		else{

			send("FALSE");
		}
		
	}
	//デモ存在チェック
	public void ClearDemoCheck_Exit()
	{
	}
	public void ClearDemoLoad_Enter()
	{
	}
	/// <summary>
	/// Sends "ok" on the first update, so the clear demo load finishes at once.
	/// </summary>
	public void ClearDemoLoad_Update()
	{
			send("ok");
	}
	//クリアデモ読み込み
	public void ClearDemoLoad_Exit()
	{
		
	}
	public void ClearDemo_Enter(){
		GameContext.instance.BlackClear();
	}
	public void ClearDemo_Update()
	{
		// Sends "ok" on the first update, right after ClearDemo_Enter clears the black screen.
		send("ok");
	}
	//クリアデモ終了
	public void ClearDemo_Exit()
	{
		
	}


	/// <summary>
	/// Lets other scripts send any event name through this controller.
	/// </summary>
	public void sendOkMessage(string mss){
		send(mss);

	}
	
	//============================================================
	//各シーケンスで行うサブルーチン（業務で使うもの）
	//============================================================
	private bool isPlayTutorial(){
		
		// Returns true only while the tutorial is unfinished and the current TutorialIndex is 0,
		// 1, 2 or 5; index 6 and every other value return false.
		bool bRet = false;
		
		//チュートリアル中断判断.
		if( GameContext.instance.mPlayerData.TutorialEnd == false )
		{		// TutorialInfo
			// チュートリアルんの途中から開始かどうか.
			int tutorialInfo = GameContext.instance.mPlayerData.TutorialEndIndex ;
			
			// 描画中のチュートリアルIndex.
			int tutorialIndex = GameContext.instance.mPlayerData.TutorialIndex ;
			
			// チュートリアルを実行する.
			switch( tutorialIndex )
			{
				case 0:
				case 1:
				case 2:
				case 5:
					bRet = true ;
					break;
				case 6:
				default:
					bRet = false ;
					break;
			}
		}
		return bRet;
	}
	//============================================================
	//リブート
	//============================================================
	public void Reboot_Enter()
	{

		// Hands the reboot to GameContext.RebootClose; this handler sends no event itself.
		GameContext.instance.RebootClose ();
	}
	//============================================================
	//Tips表示
	//============================================================

	GameObject mTipsBGObj = null;
	/// <summary>
	/// Creates the tips background only once while mTipsBGObj is null, shows one random tip from
	/// the "TIPS" text group, and sets a fixed title.
	/// </summary>
	public void TipsDisp_Enter()
	{
		if(mTipsBGObj == null){

			GameObject prefab = AssetBundleManager.DirectResourcesLoad("TipsBGPrefab")as GameObject;
			
			if(prefab){
				mTipsBGObj = GameObject.Instantiate( prefab ) as GameObject;
				mTipsBGObj.transform.parent = GameContext.instance.getDefaultScreen().transform;
				mTipsBGObj.transform.localPosition = Vector3.zero;

				TipsBGScript script = mTipsBGObj.GetComponent<TipsBGScript>();
				if(script){
					//Tips設定.
					int num = MonoBehaviourSingleton<TextManager>.GetInstance().DB.GetCountByGroupe("TIPS");
					
					// Picks a tip number from 1 to num - 1; for example, with num 20 and
					// Random.value 0.537 this gives 107, then 107 % 20 = 7, so key "TIPS_0007". A
					// result of 0 becomes 1.
					int rand =(int)( UnityEngine.Random.value * (((float) num) * 10.0f));
					rand = rand % num;
					
					if (rand==0){
						rand=1;
					}
		
					// The number is zero-padded to four digits to form the text key.
					TextDBData ttd = MonoBehaviourSingleton<TextManager>.GetInstance().DB.GetTextData("TIPS", "TIPS_" + rand.ToString("d4"));
					script.mTipsMss.text = ttd.Texts ;	
					
		
					
					//タイトル設定.
					script.mTipsTitle.text = "勝つための心得";
				}
			}
		}
	}
	public void TipsDisp_Update()
	{
		// Sends "ok" once the player clicks the tips background; before it exists nothing is sent.
		if(mTipsBGObj != null)
		{
			TipsBGScript script = mTipsBGObj.GetComponent<TipsBGScript>();
			if(script.isClick()){
				send("ok");
			}
		}
	
	}
	public void TipsDisp_Exit()
	{
		// Destroys the tips object and nulls the field so the next TipsDisp_Enter creates a new
		// one; OnDestroy also calls this.
		if(mTipsBGObj){
			Destroy(mTipsBGObj);
			mTipsBGObj =  null;
		}
	}
	/// <summary>
	/// Unloads unused assets and forces a garbage collection; called on main screen entry, game
	/// screen entry and game data load exit.
	/// </summary>
	void memoryClean(){
	Resources.UnloadUnusedAssets();
	System.GC.Collect();
	}
}
