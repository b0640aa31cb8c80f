/*
 * Runs the boot sequence as a state machine. Update advances mMode every frame, and per-state
 * methods named STATE_<value>_Init, _Proc and _Term request the next state through mMode.Set. The
 * path runs from a full reset in STATE_NONE through account login or creation, system and master
 * data, user data, asset download and audio setup to the title screen. From the title it continues
 * through policy, name, purchase and auth checks before loading the next scene. Server callbacks
 * either set the next state or raise netOk for the matching Proc to poll. Failures lead to
 * STATE_NETWORK_ERROR or STATE_MAINTENANCE.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NoahUnity;

public class bootScript : MonoBehaviour
{
	/// <summary>
	/// The numeric order of these values matters. updateMeter compares mMode.Get() with
	/// STATE_BIND_CPK (14, counting from STATE_DEBUG_WAIT = 0). Every state up to that one fills
	/// the loading meter in proportion to its position, so inserting or reordering values above it
	/// changes the meter.
	/// </summary>
	enum STATE
	{
		STATE_DEBUG_WAIT = 0,
		STATE_NONE,
		STATE_SEGALOGO,
		STATE_SYSTEM_INIT,
		STATE_MASTER1,
		STATE_MASTER2,
		STATE_GET_USER_DATA,
		STATE_GET_USER_CARD_DATA,
		STATE_GET_USER_DECK_DATA,
		STATE_GET_USER_ITEM_DATA,
		STATE_RESUME_CHECK,
		STATE_FIRST_DL,
		STATE_NOAH,
		STATE_PNOTE_AUTH,
		STATE_BIND_CPK,
		STATE_DONE,
		STATE_TITLE,
		STATE_TITLE_TAPED,
		STATE_PLAYER_PREF,
		STATE_NAME_INPUT,
		STATE_PURCHASE_CHECK,
		STATE_ATOM_AUTH,
		STATE_APP_START,
		STATE_CHANGE_SCENE,
		STATE_TAKE_OVER,
		STATE_TITLE_TO_TAKEOVER,
		STATE_TAKEOVER_TO_TITLE,
		STATE_ACCEPTABLE_USER_POLICY_DIALOG,
		STATE_ACCEPTABLE_USER_POLICY_DIALOG_END,
		STATE_ACCEPTABLE_USER_POLICY,
		STATE_USER_BAN_DIALOG ,
		STATE_CHECK_VERSION_UP,
		STATE_CLOSE_DIALOG,
		
		/// <summary>
		/// These error and notice states sit above STATE_BIND_CPK, so the meter stops moving while
		/// one of them is active.
		/// </summary>
		STATE_NETWORK_ERROR,
		STATE_MAINTENANCE,
		STATE_UPDATE_GAME_VERSION,
	}
	/// <summary>
	/// mCount is the smoothed meter fill that updateMeter eases toward its target. mWait is the
	/// countdown used only by STATE_DONE before the title appears.
	/// </summary>
	float	mCount		= 0.0f;
	float	mWait		= 0.0f;
	
	public LoadingMeterScript	mLoadingMeterScript		= null;
	public NameEntry.NameEntryController mInputNamePanel = null;
	public UISprite inputNameBackGround = null;
	
	/// <summary>
	/// These scene objects are assigned in the inspector and switched on and off by Awake and the
	/// state methods. Each must be set, or the first SetActive on it throws.
	/// </summary>
	public GameObject			bootRoot				= null;
	public GameObject			titleRoot				= null;
	public TweenPosition 		titleFrontTween 		= null;
	public UILabel				gameVerLabel 			= null;
	public GameObject			takeOverRoot			= null;
	public TweenPosition 		takeOverFrontTween		= null;
	public TweenPosition 		takeOverBarTween		= null;
	public UISprite				acceptablePolicyButton		= null;
	public NoahBannerUtility	noahBanner		= null;
	public ParticleSystem       fireEffect      = null;
	/// <summary>
	/// The state machine over STATE, created in Start. Its PrevEnumMode is the state that the
	/// network error retry returns to.
	/// </summary>
	Util.Mode<bootScript, STATE>	mMode				= null;
	/// <summary>
	/// netOk is the handshake between a request callback and the polling Proc of the same state.
	/// The callback sets it true on success, the Proc then moves on, and the Term resets it so the
	/// next state starts from false.
	/// </summary>
	bool							netOk				= false;
	int								total_file			= 0;
	public bool mIsLowResolution = true;

	bool reset_from_takeover = false;	//	タイトル戻りダイアログでタイトル画面に戻ったか
	
	/// <summary>
	/// Puts the UI into its boot layout before Start. Only bootRoot stays active; the title,
	/// take-over, name entry and policy button start hidden, and time scale is forced back to 1.
	/// </summary>
	void Awake()
	{
		//通信モーダルを非表示
		ConnectingScreenPlugin.Init();
		
		GameContext context = GameContext.instance;
		// A missing GameContext is only logged. Boot continues, and every later
		// GameContext.instance call relies on it existing.
		if( context == null )
		{
			Debug.LogError( "week a memory");
		}
		titleRoot.SetActive(false);
		takeOverRoot.SetActive(false);
		mInputNamePanel.gameObject.SetActive(false);
		bootRoot.SetActive(true);
		inputNameBackGround.gameObject.SetActive(false);
		acceptablePolicyButton.gameObject.SetActive(false);
		Time.timeScale = 1.0f;
		
		//パーティトラック初期化
		Partytrack.start(0, "PARTYTRACK_APP_KEY");
	}
	
	/// <summary>
	/// Creates the state machine and enters STATE_NONE, so STATE_DEBUG_WAIT is not the starting
	/// state here. mPlayLoop is zeroed on each boot and later sent as loop_count in the appVersion
	/// request.
	/// </summary>
	void Start()
	{
		//	ここで開始時のデータを復元
		mMode	= new Util.Mode<bootScript, STATE>(this);
		bool flg = GameContext.instance.RebootInit();
		
		mMode.Set(STATE.STATE_NONE);

		//abSaveHeadStr 保持
		MonoBehaviourSingleton<AssetBundleManager>.GetInstance().SaveHeadStr = MonoBehaviourSingleton<ServerManager>.GetInstance().serverType.ToString();
		
		//CommonDialog生成
		CommonDialog comInstance = CommonDialog.GetInstance();

		//ガチャ10連ループ初期化
		GameContext.instance.mPlayLoop = 0;
		
		//報酬付き広告を全てリワードのみ
		Noah.Instance.SetRewardEffect(global::NoahUnity.Noah.RewardEffect.OnlyRewardVideo);
		
		mCount		= 0.0f; //メータの位置にも使用
	}

	/// <summary>
	/// Runs the current state's work first, then eases the meter toward the new state's position,
	/// then updates the banner if one is assigned.
	/// </summary>
	void Update()
	{
		mMode.Proc();
		updateMeter();
		
		//Noahバナーの動作
		if(noahBanner != null)
		{
			noahBanner.updateBanner();
		}
	}

	/// <summary>
	/// Waits until ServerManager reports that the debug wait has ended, then takes the normal reset
	/// path.
	/// </summary>
	void STATE_DEBUG_WAIT_Proc()
	{
		if( MonoBehaviourSingleton<ServerManager>.GetInstance().DebugWaitEnd() )
		{
			mMode.Set(STATE.STATE_NONE);
		}
	}

	/// <summary>
	/// Fully resets the boot. It clears local notification settings and the pending mModule,
	/// restores the boot UI, reboots ServerManager, and resets the dialog and asset bundle managers
	/// before freeing unused assets. Retries, the maintenance page and several dialogs land here,
	/// so each of those paths restarts the whole sequence.
	/// </summary>
	void STATE_NONE_Init()
	{
		Ralnezo.RalnezoLocalNotification.ClearSetting();
		mModule = null;
		titleRoot.SetActive(false);
		takeOverRoot.SetActive(false);
		mInputNamePanel.gameObject.SetActive(false);
		bootRoot.SetActive(true);
		mLoadingMeterScript.gameObject.SetActive(true);
		// The percent label is made visible and the file label hidden. STATE_FIRST_DL shows the
		// file label again when its progress callbacks fire.
		mLoadingMeterScript.mLabelPerObj.alpha = 1.0f;	
		mLoadingMeterScript.mLabelFileObj.gameObject.SetActive(false);
		MonoBehaviourSingleton<ServerManager>.GetInstance().Reboot();
		
		CommonDialog.Reset();

		AssetBundleManager.Reset();
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	/// <summary>
	/// Checks run in priority order each frame: an error wins over maintenance. The boot moves on
	/// to STATE_SEGALOGO only once both ServerManager and CommonDialog report ready; until then it
	/// keeps polling here.
	/// </summary>
	void STATE_NONE_Proc()
	{		
		if( MonoBehaviourSingleton<ServerManager>.GetInstance().IsError == true )
		{
			mMode.Set(STATE.STATE_NETWORK_ERROR);
		}
		else if( MonoBehaviourSingleton<ServerManager>.GetInstance().IsMaintenance == true )
		{
			mMode.Set(STATE.STATE_MAINTENANCE);
		}
		else if( (MonoBehaviourSingleton<ServerManager>.GetInstance().Ready()==true)
			&& (CommonDialog.GetInstance().IsReady()==true) )
		{
			mMode.Set(STATE.STATE_SEGALOGO);
		}
	}

	/// <summary>
	/// Also switches to maintenance if that flag is set while leaving. The screen rect size is
	/// copied into WebGUI here, so every web view opened later (policy, maintenance, game update)
	/// uses it.
	/// </summary>
	void STATE_NONE_Term()
	{
		if( MonoBehaviourSingleton<ServerManager>.GetInstance().IsMaintenance == true )
		{
			mMode.Set(STATE.STATE_MAINTENANCE);
		}
		
		Rect rect = GameContext.instance.getScreenRect();
		WebGUI.g_Width = rect.width;
		WebGUI.g_Height = rect.height;
		AppDebug.Log("WebGUI reso w: " + WebGUI.g_Width);
		AppDebug.Log("WebGUI reso h: " + WebGUI.g_Height);
	}

	/// <summary>
	/// Registers a new account for this device. Before the request it raises InstallCount (absent
	/// becomes 1, otherwise +1) and drops BootCount and the stored policy acceptance, so the new
	/// account restarts its boot count and must accept the policy again. It then zeroes the three
	/// deck index prefs, saves, and fills default save data.
	/// </summary>
	void CreateAccount( Ralnezo.CmnAccount acc )
	{
		if ( PlayerPrefs.HasKey("InstallCount") == true )
		{
			PlayerPrefs.SetInt( "InstallCount", PlayerPrefs.GetInt("InstallCount") + 1 );
		}
		else
		{
			PlayerPrefs.SetInt( "InstallCount", 1 );
		}

		if ( PlayerPrefs.HasKey("BootCount") == true )
		{
			PlayerPrefs.DeleteKey( "BootCount" );
		}

		if ( PlayerPrefs.HasKey("ACCEPTABLE_USE_POLICY") == true )
		{
			PlayerPrefs.DeleteKey( "ACCEPTABLE_USE_POLICY" );
		}
		
		//	デッキ3にセットできる様に
		PlayerPrefs.SetInt( "DeckSelectDispIndex" , 0 );
		PlayerPrefs.SetInt( "DeckCurrentEditDeckIndex" , 0 );
		PlayerPrefs.SetInt( "DeckCurrentEditMemberIndex" , 0 );

		PlayerPrefs.Save();
				
		GameContext.instance.defaultSaveData();	//サーバからデータをもらうまでの間に切られてしまっている時に備える

		//通信
		acc.create( (Ralnezo.CmnAccount.RetMes m, Ralnezo.CmnAccount a, int net_error_code)=>
		           {
					Debug.Log( m );
					
					// A 503 (service unavailable) in either the account's own error code or the
					// network code means maintenance. The uuid is kept first when the reply
					// carried one, so STATE_SEGALOGO_Init later chooses login instead of creating
					// another account.
					if ( a.CreateErrorCode == 503 || net_error_code == 503 )
					{
						if ( a.login_key != null && string.IsNullOrEmpty( a.login_key.uuid ) == false )
						{
							MonoBehaviourSingleton<ServerManager>.GetInstance().RecordUserID = a.login_key.uuid;
						}

						mMode.Set(STATE.STATE_MAINTENANCE);
					}
					else if ( net_error_code == 408 )
					{
						mMode.Set(STATE.STATE_NETWORK_ERROR);
					}
					else if ( m == Ralnezo.CmnAccount.RetMes.OK )
					{
						// On success the uuid is recorded for later logins. The reply's session
						// key initialises networking before STATE_SYSTEM_INIT sends its first
						// session-bearing request.
						MonoBehaviourSingleton<ServerManager>.GetInstance().RecordUserID = a.login_key.uuid;
						
						GameContext.instance.NetworkInit(a.session_key);
						mMode.Set( STATE.STATE_SYSTEM_INIT );
					}
					else
					{
						//インストールコレクトできず
						mMode.Set( STATE.STATE_NETWORK_ERROR );
					}
				   
				}, -1);
	}

	/// <summary>
	/// Logs in with the recorded uuid. 503 and 408 are handled as in CreateAccount. A FAILED result
	/// falls back to creating an account with the same CmnAccount object, and any other non-OK
	/// result is a network error.
	/// </summary>
	void Login( Ralnezo.CmnAccount acc )
	{
		//ログイン
		acc.login( (Ralnezo.CmnAccount.RetMes m, Ralnezo.CmnAccount a, int net_error_code )=>
		          {
					Debug.Log( m+net_error_code.ToString() );
					
					if ( net_error_code == 503 )
					{
						mMode.Set( STATE.STATE_MAINTENANCE );
					}
					else if ( net_error_code == 408 )
					{
						mMode.Set( STATE.STATE_NETWORK_ERROR );
					}
					else if ( m == Ralnezo.CmnAccount.RetMes.OK )
					{
						GameContext.instance.NetworkInit(a.session_key);
						mMode.Set( STATE.STATE_SYSTEM_INIT );
					}
					else if ( m == Ralnezo.CmnAccount.RetMes.FAILED )
					{
						//インストールコレクト
						CreateAccount( acc );
					}
					else
					{
						//ログイン不明
						mMode.Set( STATE.STATE_NETWORK_ERROR );
					}
				   
				}, -1);
	}
	
	/// <summary>
	/// This is the first networked step. It returns early into maintenance if the flag is already
	/// set. Otherwise it builds a CmnAccount from the recorded uuid and chooses login when one
	/// exists, or account creation when it is null or empty. The Proc is empty, so only the account
	/// callbacks leave this state.
	/// </summary>
	void STATE_SEGALOGO_Init()
	{
		//	メンテナンスが入った時
		if( MonoBehaviourSingleton<ServerManager>.GetInstance().IsMaintenance == true )
		{
			mMode.Set(STATE.STATE_MAINTENANCE);
			return;
		}
		mInputNamePanel.gameObject.SetActive(false);
		titleRoot.SetActive(false);
		bootRoot.SetActive(true);
		
		netOk		= false;
		Ralnezo.CmnAccount	acc = new Ralnezo.CmnAccount();
		acc.login_key.uuid = MonoBehaviourSingleton<ServerManager>.GetInstance().RecordUserID;
		

		
		if ( string.IsNullOrEmpty(acc.login_key.uuid) == false ) //ログイン
		{
			Login( acc );
		}
		else //アカウント作成
		{
			CreateAccount( acc );
		}
	}

	void STATE_SEGALOGO_Proc()
	{
	}

	void STATE_SEGALOGO_Term()
	{
	}

	/// <summary>
	/// Sends the appVersion request with the session fields plus platform, asset bundle version,
	/// screen width, dpi and device string. abv falls back to 1 when no AssetBundleVersion pref
	/// exists. loop_count is included only when the InstallCount pref exists.
	/// </summary>
	void STATE_SYSTEM_INIT_Init()
	{
		netOk		= false;
		// json送信用パラメータ
		Hashtable	sendHash = new Hashtable();
		JsonConverter.ToJsonFiled( GameContext.instance.mSession, ref sendHash );
		
		//appVersionのRequest
		sendHash.Add("platform",Ralnezo.CmnAccount.getPlatformInt());		// iPhone:0, Android:1
		if(PlayerPrefs.HasKey("AssetBundleVersion"))
		{
			int abv = PlayerPrefs.GetInt("AssetBundleVersion");
			
			sendHash.Add("abv",abv);
		}
		else
		{
			sendHash.Add("abv",1);
		}
		
		sendHash.Add("web_width", Screen.width);
		sendHash.Add("web_dpi", Screen.dpi);
		sendHash.Add("os_types", DeviceInfo.DeviceString);
		
		//ガチャ10連ループ
		if(PlayerPrefs.HasKey("InstallCount"))
		{
			sendHash.Add("loop_count", GameContext.instance.mPlayLoop);
		}
		
		string jsonStr = NetworkSecurity.JsonEncode( sendHash, Ralnezo.Security.Mode.X_OR );
		// mModule is built only when null, so a retry after a network error re-sends the request
		// built on the first attempt. The success path, STATE_NONE_Init, ModeError and
		// ModeMaintenance clear it, so the next entry builds a fresh request.
		if ( mModule == null )
			mModule		= new ServerModule( "appVersion/" + jsonStr );
		mModule.SetCallBackOnLoadEnd( (IServerModule m)=>
		                             {
			ServerModule call			= m as ServerModule;
			if ( call != null )
			{
				// Exceptions and unsuccessful results go to network error before any body is
				// parsed. A 503 error code takes the maintenance path instead.
				if ( call.Request.exception != null || ServerModule.isSuccess(call) == false )
				{
					mMode.Set( STATE.STATE_NETWORK_ERROR );
				}
				else if( ServerModule.getErrorcode(call) == 503 )
				{
					mMode.Set( STATE.STATE_MAINTENANCE );
				}
				else
				{
					string resStr	= call.Request.response.Text;
					AppDebug.Log( resStr );
					
					string decStr		= Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, resStr, null );
					
					Hashtable json	= Dorbetor.NewJSON.JsonDecode(decStr) as Hashtable;
					
					// The decoded system data is copied into GameContext first, because everything
					// below reads from mSystemData: server time, version text, asset bundle
					// settings and base URL.
					SystemInitData.ConvertFromJson( ref GameContext.instance.mSystemData, json );
					
					//time合わせ
					AppDebug.Log("JTC:" + GameContext.instance.mSystemData.ServerTimeStr);
					AppDebug.Log("UTC-span:" + GameContext.instance.mSystemData.ServerTimeSpan);
					DOCMTimeUtil.setServerTime( GameContext.instance.mSystemData.ServerTimeSpan );
					AppDebug.Log("UTC-time:" + DOCMTimeUtil.UTCNow());
					
					string serverStr = "";
					// Any server type other than GENUIN_SERVER has its name appended after the
					// version text in the label. For GENUIN_SERVER only "ver " plus the version
					// text is shown.
					if(MonoBehaviourSingleton<ServerManager>.GetInstance().serverType != ServerManager.SERVER_TYPE.GENUIN_SERVER)
					{
						serverStr = MonoBehaviourSingleton<ServerManager>.GetInstance().serverType.ToString();
					}

					// ver xx.xx.xx
					gameVerLabel.text = "ver " + GameContext.instance.mSystemData.VersionText + serverStr;
					
					//	データベース初期化
					MonoBehaviourSingleton<TextManager>.GetInstance().InitializeDataBase(json);

					
					// バトル・トップ10 キャッシュデータ取得
					GameContext.instance.UpdateBattleRankingCurrentTopFromJson(json);

					//全アセットバンドル削除
					AppDebug.Log("PABC:" + GameContext.instance.mSystemData.AssetBundleClearForce);
					// Asset bundle versions, base URL and timeout are set here, several states
					// before STATE_FIRST_DL starts the downloader.
					AssetBundleManager.SetVersion(GameContext.instance.mSystemData.AssetBundleVersion, GameContext.instance.mSystemData.AssetBundleClearVersion, GameContext.instance.mSystemData.AssetBundleClearForce);
					PlayerPrefs.Save();
					AssetBundleManager.SetBaseUrl( GameContext.instance.mSystemData.AssetBundleUrl );
					
					//	タイムアウト時間セット
					MonoBehaviourSingleton<AssetBundleManager>.GetInstance().SetTimeout( json );
					CommonDialog.GetInstance().Reload();
					// mModule is cleared and netOk raised only after every step above has
					// completed without throwing. STATE_SYSTEM_INIT_Proc therefore moves on only
					// once the system data has been fully applied.
					mModule = null;
					netOk	= true;
				}
			}
			return true;
		});
		
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request( mModule );
	}

	/// <summary>
	/// Waits for netOk and a ready dialog, then prefers ServerManager.Ready over the maintenance
	/// and game version flags. If none of the three holds, it keeps polling.
	/// </summary>
	void STATE_SYSTEM_INIT_Proc()
	{
		if( netOk == true && ( CommonDialog.GetInstance().IsReady() == true ) )
		{
			if( MonoBehaviourSingleton<ServerManager>.GetInstance().Ready() == true )
			{
				mMode.Set(STATE.STATE_MASTER1);
			}
			else if( MonoBehaviourSingleton<ServerManager>.GetInstance().IsMaintenance == true )
			{
				mMode.Set(STATE.STATE_MAINTENANCE);
			}
			else if (GameContext.instance.IsUpdateGameVersion)
			{
				mMode.Set(STATE.STATE_UPDATE_GAME_VERSION);
			}
		}
	}

	void STATE_SYSTEM_INIT_Term()
	{
		netOk	= false;
	}

	/// <summary>
	/// Loads the cached Master1 data, then asks the server for master1 with the cached version. Any
	/// local problem stores and sends version 0, so the cache is not relied on. Local problems are
	/// a load exception, no entries, undecodable JSON, or a missing user_lv_mst, local_region_mst,
	/// asset_mst_data or battle_grade_mst.
	/// </summary>
	void STATE_MASTER1_Init()
	{
		// 端末に保存されているMASTERデータをロード
		MasterSaveData save = new MasterSaveData("Master1");
		Hashtable	loadHash	= null;

		bool is_load_error = false;
		try
		{
			save.Load();
			if ( save.masterData != null )
			{
				if ( save.masterData.Count > 0 )
				{
					// Only the first entry is examined. loadHash keeps its decoded tables for the
					// reply callback to reuse when the server version matches.
					foreach ( int masterkey in save.masterData.Keys )
					{
						string encStr		= save.masterData[ masterkey ];
						string decStr		= Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, encStr, null );
						
						AppDebug.Log( decStr );
						
						loadHash	= Dorbetor.NewJSON.JsonDecode(decStr) as Hashtable;
						if( loadHash != null )
						{
							if ( !loadHash.ContainsKey("user_lv_mst") )
							{
								PlayerPrefs.SetInt("master1_version", 0);
								is_load_error = true;
							}
							else if ( !loadHash.ContainsKey("local_region_mst") )
							{
								PlayerPrefs.SetInt("master1_version", 0);
								is_load_error = true;
							}
							else if ( !loadHash.ContainsKey("asset_mst_data") )
							{
								PlayerPrefs.SetInt("master1_version", 0);
								is_load_error = true;
							}
							else if ( !loadHash.ContainsKey("battle_grade_mst") )
							{
								PlayerPrefs.SetInt("master1_version", 0);
								is_load_error = true;
							}
						}
						else
						{
							PlayerPrefs.SetInt("master1_version", 0);
							is_load_error = true;
						}
						break;	// 複数のマスターが存在する場合は対応していないので最初の一個
					}
				}
				else
				{
					PlayerPrefs.SetInt("master1_version", 0);
					is_load_error = true;
				}
			}
			
		}
		catch( System.Exception )
		{
			PlayerPrefs.SetInt("master1_version", 0);
			is_load_error = true;
		}
		
		Hashtable	setHash		= new Hashtable();
		JsonConverter.ToJsonFiled( GameContext.instance.mSession, ref setHash );
		int master_version = 0;
		// 0 is sent both when the cache failed to load and when no version pref exists. Example: a
		// valid cache stored as version 12 sends 12; the same cache with asset_mst_data missing
		// sends 0.
		if ( is_load_error == false && PlayerPrefs.HasKey("master1_version") )
		{
			master_version = PlayerPrefs.GetInt("master1_version");
		}
		setHash.Add( "master1_version", master_version );
		string jsonStr = NetworkSecurity.JsonEncode( setHash, Ralnezo.Security.Mode.X_OR );
		ServerModule request	= new ServerModule( "master1/" + jsonStr );
		// Compares the server's master1_version with the stored one. A different version carrying
		// all four tables replaces the cache and uses the reply. The same version reuses loadHash
		// from Init. A missing version pref saves the reply as version 0. The chosen json then
		// goes through four updaters, and any failure resets the version to 0 and ends in network
		// error.
		request.SetCallBackOnLoadEnd( (IServerModule m)=>
		{
			ServerModule call			= m as ServerModule;
			if ( call != null )
			{
				if ( call.Request.exception != null || ServerModule.isSuccess(call) == false )
				{
					mMode.Set( STATE.STATE_NETWORK_ERROR );
				}
				else
				{
					string resStr	= call.Request.response.Text;
					
					AppDebug.Log( resStr );
					
					string decStr		= Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, resStr, null );
					
					Hashtable	json	= Dorbetor.NewJSON.JsonDecode(decStr) as Hashtable;
					
					bool _errFlg = false;
					
					//エラー処理入れないと行けないっぽい
					if ( json.Contains("err") && string.IsNullOrEmpty( json["err"].ToString() ) == false )
					{
						_errFlg = true;
						mMode.Set( STATE.STATE_NETWORK_ERROR );
					}
					
					if (_errFlg == false)
					{	
						if ( PlayerPrefs.HasKey("master1_version") )
						{
							// Re-read from prefs when the reply arrives. Init read it only when
							// the cache had loaded cleanly.
							master_version = PlayerPrefs.GetInt("master1_version");
							if ( json.ContainsKey( "master1_version" ) )
							{
								int s_version = int.Parse( json["master1_version"].ToString() );
								if ( s_version != master_version )
								{
									if ( !json.ContainsKey("user_lv_mst")
										|| !json.ContainsKey("asset_mst_data")
										|| !json.ContainsKey("local_region_mst")
										|| !json.ContainsKey("battle_grade_mst"))
									{
										PlayerPrefs.SetInt("master1_version", 0);
										_errFlg = false;
									}
									else
									{
										try
										{
											AppDebug.LogWarning( "Save Master:" + resStr );
											// The new version is written to prefs, the old cache
											// is deleted, and the still-encrypted reply is saved
											// under the new version. The next boot can then
											// decrypt it the same way Init does.
											PlayerPrefs.SetInt("master1_version", s_version);
											save.Delete();
											save.Save(s_version, resStr);
										}
										catch( System.Exception e)
										{
											AppDebug.LogError( e.Message );
											PlayerPrefs.SetInt("master1_version", 0);
											_errFlg = true;
										}
									}
								}
								else
								{
									// When the versions match, the tables loaded from the cache in
									// Init are applied instead of the reply. Without them the
									// request counts as failed.
									if ( loadHash != null )
										json = loadHash;
									else
									{
										PlayerPrefs.SetInt("master1_version", 0);
										_errFlg = true;
									}
								}
							}
						}
						else
						{
							// With no version pref at all, master_version is still 0 from Init, so
							// the reply is stored as version 0.
							PlayerPrefs.SetInt("master1_version", master_version);
							save.Save(master_version, resStr);
						}
						
						if ( _errFlg )
						{
							mMode.Set( STATE.STATE_NETWORK_ERROR );
						}
						else
						{
							//ここでマスターデータを反映する
							if ( !GameContext.instance.UpdateAssetMstFromJson( json ) )
							{
								Debug.LogError("UpdateAssetMstFromJson");
								_errFlg = true;
							}
							
							if ( !GameContext.instance.UpdateLvMasterFromJson( json ) )
							{
								Debug.LogError("UpdateAssetMstFromJson");
								_errFlg = true;
							}
							
							if ( !GameContext.instance.UpdateLocalRegionMasterFromJson( json ) )
							{
								Debug.LogError("UpdateAssetMstFromJson");
								_errFlg = true;
							}

							//機能制限取るかも
							if( !GameContext.instance.UpdateBattleGradeMasterFromJson( json ) )
							{
								Debug.LogError("UpdateBattleGradeMasterFromJson");
								_errFlg = true;
							}
							
							if ( !_errFlg )
								mMode.Set( STATE.STATE_MASTER2 );
							else
							{
								//マスターキャッシュファイル削除
								PlayerPrefs.SetInt("master1_version", 0);
								mMode.Set( STATE.STATE_NETWORK_ERROR );
							}
						}
					}
				}
			}
			return true;
		});
		
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request( request );
	}

	void STATE_MASTER1_Proc()
	{
		
	}
	
	/// <summary>
	/// Uses the same cache scheme as STATE_MASTER1 for the card master, keyed by
	/// card_master_version and checking key_list and card_mst_list. A failed local load only writes
	/// 0 to the pref. The value sent is always read back from the pref, which reads as 0 when the
	/// key is absent.
	/// </summary>
	void STATE_MASTER2_Init()
	{
		MasterSaveData save = new MasterSaveData("CardMaster");
		Hashtable	loadHash	= null;
		
		try
		{
			save.Load();
			if ( save.masterData != null )
			{
				if ( save.masterData.Count > 0 )
				{
					foreach ( int masterkey in save.masterData.Keys )
					{
						string encStr		= save.masterData[ masterkey ];
						string decStr		= Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, encStr, null );
						
						AppDebug.Log( decStr );
						
						loadHash	= Dorbetor.NewJSON.JsonDecode(decStr) as Hashtable;
						if( loadHash != null )
						{
							if ( !loadHash.ContainsKey("key_list") || !loadHash.ContainsKey("card_mst_list"))
							{
								PlayerPrefs.SetInt("card_master_version", 0);
							}
						}
						else
						{
							PlayerPrefs.SetInt("card_master_version", 0);
						}
						break;
					}
				}
				else
				{
					PlayerPrefs.SetInt("card_master_version", 0);
				}
			}
			
		}
		catch( System.Exception )
		{
			PlayerPrefs.SetInt("card_master_version", 0);
		}
		
		Hashtable sendHash	= new Hashtable();
		JsonConverter.ToJsonFiled( GameContext.instance.mSession, ref sendHash );
		sendHash.Add("card_master_version", PlayerPrefs.GetInt("card_master_version"));
		string jsonStr = NetworkSecurity.JsonEncode( sendHash, Ralnezo.Security.Mode.X_OR );
		ServerModule request	= new ServerModule( "card/getCardMasterInfo/" + jsonStr );
		request.SetCallBackOnLoadEnd( (IServerModule m)=>
		                          {
			ServerModule call			= m as ServerModule;
			if ( call != null )
			{
				if ( call.Request.exception != null || ServerModule.isSuccess(call) == false )
				{
					mMode.Set( STATE.STATE_NETWORK_ERROR );
				}
				else
				{
					string resStr	= call.Request.response.Text;
					
					AppDebug.Log( resStr );
					
					string decStr		= Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, resStr, null );
					
					Hashtable	json	= Dorbetor.NewJSON.JsonDecode(decStr) as Hashtable;
					
					bool _errFlg = false;
					//エラー処理入れないと行けないっぽい
					if ( json.Contains("err") && string.IsNullOrEmpty( json["err"].ToString() ) == false )
					{
						_errFlg = true;
						mMode.Set( STATE.STATE_NETWORK_ERROR );
					}
					
					if (_errFlg == false)
					{	
						int master_version = 0;
						if ( PlayerPrefs.HasKey("card_master_version") )
						{
							master_version = PlayerPrefs.GetInt("card_master_version");
							if ( json.ContainsKey( "card_master_version" ) )
							{
								int s_version = int.Parse( json["card_master_version"].ToString() );
								// A changed version that lacks either list is treated as an error
								// here, so the boot goes to network error.
								if ( s_version != master_version )
								{
									if ( !json.ContainsKey("key_list") || !json.ContainsKey("card_mst_list"))
									{
										PlayerPrefs.SetInt("card_master_version", 0);
										_errFlg = true;
									}
									else
									{
										try
										{
											PlayerPrefs.SetInt("card_master_version", s_version);
											save.Delete();
											save.Save(s_version, resStr);
										}
										catch( System.Exception )
										{
											PlayerPrefs.SetInt("card_master_version", 0);
											_errFlg = true;
										}
									}
								}
								else
								{
									if ( loadHash != null )
										json = loadHash;
									else
									{
										PlayerPrefs.SetInt("card_master_version", 0);
										_errFlg = true;
									}
								}
							}
						}
						else
						{
							// master_version is still 0 from its declaration here, so the reply is
							// saved as version 0.
							PlayerPrefs.SetInt("card_master_version", master_version);
							save.Save(master_version, resStr);
						}
						
						if ( _errFlg )
						{
							mMode.Set( STATE.STATE_NETWORK_ERROR );
						}
						else
						{			
							GameContext.instance.UpdateCardMstFromJson( json );
							
							mMode.Set( STATE.STATE_GET_USER_DATA );
						}
					}
				}
			}
			return true;
		});
		
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request( request );
	}

	void STATE_MASTER2_Proc()
	{
		
	}
	
	/// <summary>
	/// Kept across retries by the states that build it only when null: system init, user data,
	/// resume check and VersionUp. It is set to null on their success, in STATE_NONE_Init, before
	/// the version-up check, and in ModeError and ModeMaintenance.
	/// </summary>
	ServerModule mModule = null;
	
	/// <summary>
	/// Sends createUser with the same platform, asset bundle and screen fields as appVersion, plus
	/// a fixed dummy false, the asset bundle manager's cache clear flag as a string, and
	/// install_count when that pref exists. One successful reply fills player, card, deck and asset
	/// data. The next three states fetch cards, decks and items again one by one.
	/// </summary>
	void STATE_GET_USER_DATA_Init()
	{	
		// Screen.dpi is 0 when the platform cannot report it, so the width-in-inches log runs only
		// for a positive dpi and never divides by zero.
		if ( Screen.dpi > 0 )
		{
			
			AppDebug.Log("APP dpi: " + Screen.dpi);
			AppDebug.Log("APP width: " + Screen.width);
			AppDebug.Log("APP w :" + ((int)(Screen.width / Screen.dpi) ) );
			
		}
		
		// json送信用パラメータ
		Hashtable	sendHash = new Hashtable();
		JsonConverter.ToJsonFiled( GameContext.instance.mSession, ref sendHash );

		sendHash.Add("platform",Ralnezo.CmnAccount.getPlatformInt());		// iPhone:0, Android:1
		sendHash.Add("dummy", false);

		if(PlayerPrefs.HasKey("AssetBundleVersion"))
		{
			int abv = PlayerPrefs.GetInt("AssetBundleVersion");
			
			sendHash.Add("abv",abv);
		}
		else
		{
			sendHash.Add("abv",1);
		}
		
		sendHash.Add("web_width", Screen.width);
		sendHash.Add("web_dpi", Screen.dpi);
		sendHash.Add("os_types", DeviceInfo.DeviceString);

		//ユーザークリアの情報追加
		sendHash.Add("user_clear", MonoBehaviourSingleton<AssetBundleManager>.GetInstance().IsCashClear.ToString());


		//install count送信
		if(PlayerPrefs.HasKey("InstallCount"))
		{
			sendHash.Add("install_count", PlayerPrefs.GetInt("InstallCount"));
		}

		string jsonStr = NetworkSecurity.JsonEncode( sendHash, Ralnezo.Security.Mode.X_OR );
		if ( mModule == null )
			mModule		= new ServerModule( "createUser/" + jsonStr );
		mModule.SetCallBackOnLoadEnd( (IServerModule m)=>
		                             {
			ServerModule call			= m as ServerModule;
			if ( call != null )
			{
				if ( call.Request.exception != null || ServerModule.isSuccess(call) == false )
				{
					mMode.Set( STATE.STATE_NETWORK_ERROR );
				}
				else
				{
					string resStr	= call.Request.response.Text;
					
					AppDebug.Log( resStr );
					
					string decStr		= Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, resStr, null );
					
					Hashtable	json	= Dorbetor.NewJSON.JsonDecode(decStr) as Hashtable;
					
					//エラー処理入れないと行けないっぽい
					if ( json.ContainsKey("err") && string.IsNullOrEmpty( json["err"].ToString() ) == false )
					{
						mMode.Set( STATE.STATE_NETWORK_ERROR );
					}
					else
					{
						
						GameContext.instance.UpdatePlayerDataFromJson( json );
						GameContext.instance.UpdateCardDataFromJson( json );
						GameContext.instance.UpdateDeckDataFromJson( json );
						GameContext.instance.UpdateAssetDataFromJson( json );
						
						netOk	= true;
						mModule = null;
					}
				}
			}
			return true;
		});
		
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request( mModule );
	}
	
	/// <summary>
	/// Moves on only when the reply has been applied and GameContext, AssetBundleManager,
	/// TextManager and CommonDialog all report ready. The maintenance and game version flags then
	/// take priority over the next fetch.
	/// </summary>
	void STATE_GET_USER_DATA_Proc()
	{
		if( (netOk
		&& GameContext.instance.IsStartStat == true
		&& AssetBundleManager.Ready() == true
		&& TextManager.Ready() == true
		&& CommonDialog.Ready() == true) )
		{
			//マンテナンス
			if( GameContext.instance.IsMaintenance )
			{
				mMode.Set( STATE.STATE_MAINTENANCE );
			}
			//ゲームバージョンアップ
			else if( GameContext.instance.IsUpdateGameVersion )
			{
				mMode.Set( STATE.STATE_UPDATE_GAME_VERSION );
			}
			else
			{
				mMode.Set(STATE.STATE_GET_USER_CARD_DATA);
			}
		}
	}
	
	void STATE_GET_USER_DATA_Term()
	{
		netOk = false;
	}
	
	/// <summary>
	/// Fetches the user's cards with only the session fields and replaces the card data. The Proc
	/// repeats the maintenance and version checks before the deck fetch.
	/// </summary>
	void STATE_GET_USER_CARD_DATA_Init()
	{
		netOk		= false;
		
		Hashtable	sendHash	= new Hashtable();
		JsonConverter.ToJsonFiled( GameContext.instance.mSession, ref sendHash );
		
		string jsonStr = NetworkSecurity.JsonEncode( sendHash, Ralnezo.Security.Mode.X_OR );
		ServerModule request	= new ServerModule( "user_card_data/" + jsonStr );
		request.SetCallBackOnLoadEnd( (IServerModule m)=>
		                          {
			ServerModule call			= m as ServerModule;
			if ( call != null )
			{
				if ( call.Request.exception != null || ServerModule.isSuccess(call) == false )
				{
					mMode.Set( STATE.STATE_NETWORK_ERROR );
				}
				else
				{
					string resStr	= call.Request.response.Text;
					
					AppDebug.Log( resStr );
					
					string decStr		= Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, resStr, null );
					
					Hashtable	json	= Dorbetor.NewJSON.JsonDecode(decStr) as Hashtable;
					
					if ( json.ContainsKey("err") )
					{
						mMode.Set( STATE.STATE_NETWORK_ERROR );
					}
					else
					{
						GameContext.instance.UpdateCardDataFromJson( json );
						
						netOk	= true;
					}
				}
			}
			return true;
		});
		
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request( request );
	}
	
	void STATE_GET_USER_CARD_DATA_Proc()
	{
		if( netOk )
		{
			//マンテナンス
			if( GameContext.instance.IsMaintenance )
			{
				mMode.Set( STATE.STATE_MAINTENANCE );
			}
			//ゲームバージョンアップ
			else if( GameContext.instance.IsUpdateGameVersion )
			{
				mMode.Set( STATE.STATE_UPDATE_GAME_VERSION );
			}
			else
			{
				mMode.Set(STATE.STATE_GET_USER_DECK_DATA);
			}
		}
	}
	
	void STATE_GET_USER_CARD_DATA_Term()
	{
		netOk = false;
	}
	
	void STATE_GET_USER_DECK_DATA_Init()
	{
		netOk		= false;
		
		Hashtable	sendHash	= new Hashtable();
		JsonConverter.ToJsonFiled( GameContext.instance.mSession, ref sendHash );
		
		string jsonStr = NetworkSecurity.JsonEncode( sendHash, Ralnezo.Security.Mode.X_OR );
		ServerModule request	= new ServerModule( "user_deck_data/" + jsonStr );
		request.SetCallBackOnLoadEnd( (IServerModule m)=>
		                          {
			ServerModule call			= m as ServerModule;
			if ( call != null )
			{
				if ( call.Request.exception != null || ServerModule.isSuccess(call) == false )
				{
					mMode.Set( STATE.STATE_NETWORK_ERROR );
				}
				else
				{
					string resStr	= call.Request.response.Text;
					
					AppDebug.Log( resStr );
					
					string decStr		= Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, resStr, null );
					
					Hashtable	json	= Dorbetor.NewJSON.JsonDecode(decStr) as Hashtable;
					
					if ( json.ContainsKey("err") )
					{
						mMode.Set( STATE.STATE_NETWORK_ERROR );
					}
					else
					{
						GameContext.instance.UpdateDeckDataFromJson( json );
						
						netOk	= true;
					}
				}
			}
			return true;
		});
		
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request( request );
	}
	
	void STATE_GET_USER_DECK_DATA_Proc()
	{
		if( netOk )
		{
			//マンテナンス
			if( GameContext.instance.IsMaintenance == true )
			{
				mMode.Set( STATE.STATE_MAINTENANCE );
			}
			//ゲームバージョンアップ
			else if( GameContext.instance.IsUpdateGameVersion == true )
			{
				mMode.Set( STATE.STATE_UPDATE_GAME_VERSION );
			}
			else
			{
				mMode.Set(STATE.STATE_GET_USER_ITEM_DATA);
			}
		}
	}
	
	void STATE_GET_USER_DECK_DATA_Term()
	{
		netOk = false;
	}
	
	/// <summary>
	/// The item reply is applied through UpdateAssetDataFromJson, the same updater createUser used
	/// for asset data.
	/// </summary>
	void STATE_GET_USER_ITEM_DATA_Init()
	{
		netOk		= false;
		
		Hashtable	sendHash	= new Hashtable();
		JsonConverter.ToJsonFiled( GameContext.instance.mSession, ref sendHash );
		
		string jsonStr = NetworkSecurity.JsonEncode( sendHash, Ralnezo.Security.Mode.X_OR );
		ServerModule request	= new ServerModule( "user_item_data/" + jsonStr );
		request.SetCallBackOnLoadEnd( (IServerModule m)=>
		                          {
			ServerModule call			= m as ServerModule;
			if ( call != null )
			{
				if ( call.Request.exception != null || ServerModule.isSuccess(call) == false )
				{
					mMode.Set( STATE.STATE_NETWORK_ERROR );
				}
				else
				{
					string resStr	= call.Request.response.Text;
					
					AppDebug.Log( resStr );
					
					string decStr		= Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, resStr, null );
					
					Hashtable	json	= Dorbetor.NewJSON.JsonDecode(decStr) as Hashtable;
					
					if ( json.ContainsKey("err") )
					{
						mMode.Set( STATE.STATE_NETWORK_ERROR );
					}
					else
					{
						GameContext.instance.UpdateAssetDataFromJson( json );
						
						netOk	= true;
					}
				}
			}
			return true;
		});
		
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request( request );
	}
	
	/// <summary>
	/// After items, a DeleteSaveData flag in the player data routes through STATE_RESUME_CHECK
	/// before the download; otherwise the download starts directly.
	/// </summary>
	void STATE_GET_USER_ITEM_DATA_Proc()
	{
		if( netOk )
		{
			//マンテナンス
			if( GameContext.instance.IsMaintenance == true )
			{
				mMode.Set( STATE.STATE_MAINTENANCE );
			}
			//ゲームバージョンアップ
			else if( GameContext.instance.IsUpdateGameVersion == true )
			{
				mMode.Set( STATE.STATE_UPDATE_GAME_VERSION );
			}
			//引き継ぎでセーブしていないデータが帰ってきた時
			else if ( GameContext.instance.mPlayerData.DeleteSaveData )
			{
				mMode.Set(STATE.STATE_RESUME_CHECK);
			}
			else
			{
				mMode.Set(STATE.STATE_FIRST_DL);
			}
		}
	}
	
	void STATE_GET_USER_ITEM_DATA_Term()
	{
		netOk = false;
	}
	
	/// <summary>
	/// Reinitialises local save data first, then reports to game/resumecheck. On success it clears
	/// DeleteSaveData and mModule and goes straight to STATE_FIRST_DL without Proc polling.
	/// Exceptions, timeouts and unsuccessful results are checked separately, but each leads to
	/// network error.
	/// </summary>
	void STATE_RESUME_CHECK_Init()
	{
		GameContext.instance.initSaveData();
		
		//データのサーバに送信
		Hashtable save = new Hashtable();
		
		JsonConverter.ToJsonFiled( GameContext.instance.mSession, ref save );		// json送信用パラメータ
		
		string jsonStr = NetworkSecurity.JsonEncode( save, Ralnezo.Security.Mode.X_OR );
		if ( mModule == null )
			mModule = new ServerModule( "game/resumecheck/" + jsonStr ); 
		mModule.SetCallBackOnLoadEnd( (IServerModule m)=>
		                             {
			ServerModule call			= m as ServerModule;
			if ( call != null )
			{
				if ( call.Request.exception != null )
				{
					mMode.Set( STATE.STATE_NETWORK_ERROR );
				}
				else if ( ServerModule.timeOut( call ) )
				{
					mMode.Set( STATE.STATE_NETWORK_ERROR );
				}
				else if ( ServerModule.isSuccess(call) == false )
				{
					mMode.Set( STATE.STATE_NETWORK_ERROR );
				}
				else
				{
					string resStr	= call.Request.response.Text;
					
					AppDebug.Log( resStr );
					
					string decStr		= Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, resStr, null );
					
					Hashtable	json	= Dorbetor.NewJSON.JsonDecode(decStr) as Hashtable;
					
					bool _errFlg = false;
					//エラー処理入れないと行けないっぽい
					if ( json.ContainsKey("err") )
					{
						// The as cast yields null for a non-string err value, which counts as no
						// error here; only a non-empty string fails.
						string errcode = json["err"] as string;
						if (string.IsNullOrEmpty(errcode) == false)
						{
							_errFlg = true;
							mMode.Set( STATE.STATE_NETWORK_ERROR );
						}
					}
					
					if (_errFlg == false)
					{
						GameContext.instance.mPlayerData.DeleteSaveData = false;
						mModule = null;
						
						mMode.Set(STATE.STATE_FIRST_DL);
					}
				}
			}
			return true;
		});
		
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request( mModule );
	}
	
	/// <summary>
	/// Starts the asset bundle downloader and hooks two progress callbacks onto the file label: a
	/// verification ratio, and a current/total download count. Both are shown as whole percentages.
	/// Example: the download callback with cur 3 and total 8 gives 0.375, which becomes 37.
	/// </summary>
	void STATE_FIRST_DL_Init()
	{
		MonoBehaviourSingleton<AssetBundleDownLoader>.GetInstance().start( 1 );
		
		//ローカルの全ファイル確認
		MonoBehaviourSingleton<AssetBundleDownLoader>.GetInstance().SetFileTotalCallBack(
			(float num)=>
			{
				// Truncates the 0 to 1 ratio to a whole percent, so 0.456 becomes 45 before it is
				// formatted into the label.
				num = (int)(num*100);
				mLoadingMeterScript.mLabelFileObj.gameObject.SetActive(true);
				mLoadingMeterScript.mLabelFileObj.text = string.Format("検証中:{0}%",num);
			}
		);
		
		//ダウンロード
		MonoBehaviourSingleton<AssetBundleDownLoader>.GetInstance().SetCurrentFileNumCallBack(
			(int cur, int total)=> 
			{
				float per = (float)cur/total;
				per = (int)(per*100);
				mLoadingMeterScript.mLabelFileObj.gameObject.SetActive(true);
				mLoadingMeterScript.mLabelFileObj.text = string.Format("ダウンロード:{0}%",per);
				
			}
		);
	}

	/// <summary>
	/// Polls the downloader's End flag. The Term then destroys the downloader singleton.
	/// </summary>
	void STATE_FIRST_DL_Proc()
	{
		if(MonoBehaviourSingleton<AssetBundleDownLoader>.GetInstance().End == true)
		{
			mMode.Set(STATE.STATE_NOAH);
		}
	}

	void STATE_FIRST_DL_Term()
	{
		//ファイル管理クラスをdestroyする
		MonoBehaviourSingleton<AssetBundleDownLoader>.Destroy();
	}

	/// <summary>
	/// Passes straight on to push setup on its first frame.
	/// </summary>
	void STATE_NOAH_Proc()
	{
		mMode.Set( STATE.STATE_PNOTE_AUTH );
	}

	/// <summary>
	/// Push setup is skipped when both event and news pushes are off. Otherwise pNoteConfig starts
	/// with those two flags, and the Proc waits for it to end.
	/// </summary>
	void STATE_PNOTE_AUTH_Init()
	{
		if( !GameContext.instance.mConfig._pushEvent && !GameContext.instance.mConfig._pushNews )
		{
			mMode.Set(STATE.STATE_BIND_CPK);
			return; //認証の必要はないのでケンショーはパスする
		}
		
		Debug.Log("PUSH NEWS:" + GameContext.instance.mConfig._pushNews.ToString());
		Debug.Log("PUSH EVENT:" + GameContext.instance.mConfig._pushEvent.ToString());
		pNoteConfig.start( GameContext.instance.mConfig._pushNews, GameContext.instance.mConfig._pushEvent, false );
	}

	void STATE_PNOTE_AUTH_Proc()
	{
		// The next state is requested before the pNoteConfig singleton is destroyed.
		if( pNoteConfig.isEnd() == true )
		{
			mMode.Set(STATE.STATE_BIND_CPK);
			MonoBehaviourSingleton<pNoteConfig>.Destroy();
		}
	}

	/// <summary>
	/// Creates the audio system and loads audio resources; STATE_BIND_CPK_Proc waits for
	/// isADXReady.
	/// </summary>
	void STATE_BIND_CPK_Init()
	{
		GameContext.instance.makeADX();
		// BGM読み込み
		if( GameContext.instance != null )
		{
			GameContext.instance.loadAudioResources();
		}
	}

	void STATE_BIND_CPK_Proc()
	{
		if( GameContext.instance.isADXReady() == true )
		{
			mMode.Set( STATE.STATE_DONE );
		}
	}
	
	/// <summary>
	/// Snaps the meter to full (1.0) and starts a 0.25 second hold. STATE_DONE is above
	/// STATE_BIND_CPK, so updateMeter leaves the meter at 1.0 from here on.
	/// </summary>
	void STATE_DONE_Init()
	{
		mWait	= 0.25f;
		mCount	= 1.0f;
		mLoadingMeterScript.setPer( mCount );
	}
	
	void STATE_DONE_Proc()
	{
		// mWait falls by frame time until it drops below zero, around the 16th frame at 60 fps.
		mWait	-= Time.deltaTime;
		if( 0.0f > mWait )
		{
			mInputNamePanel.gameObject.SetActive(false);
			mInputNamePanel.enabled = false;
			
			// Root以下のBootSceneを消す
			TweenAlpha tween = bootRoot.GetComponent<TweenAlpha>();
			tween.enabled = true;
			titleRoot.SetActive(true);
			OnAcceptablePolicy();
			mMode.Set(STATE.STATE_TITLE);

			// タイトル中はBGMを再生しなおす
			GameContext.instance.playADX(AudioDB.BGM.BGM_title);
			GameContext.instance.muteADX( !GameContext.instance.mConfig._bgm );
			
			AppDebug.Log("Boot DONE");
		}
	}
	
	/// <summary>
	/// Reached again from several dialogs and from the take-over screen. It re-shows the title,
	/// re-evaluates the policy button, re-enables the big bottom-centred banner 10 units up, hides
	/// take-over and turns the fire effect back on.
	/// </summary>
	void STATE_TITLE_Init()
	{
		titleRoot.SetActive(true);
		titleFrontTween.enabled = false;
		OnAcceptablePolicy();
		
		//ノアバナー初期位置(仮)
		noahBanner.BannerType = Noah.BannerSize.BIG;
		noahBanner.BannerEffect = Noah.BannerEffect.none;
		noahBanner.Pivot = NoahBannerUtility.PivotAlignment.BottomCenter;
		noahBanner.OffsetPos = new Vector2(0.0f, 10.0f);
		noahBanner.enableBanner();
		
		takeOverRoot.SetActive(false);
		fireEffect.gameObject.SetActive(true);
		AppDebug.Log("TITLE Init");
	}
	
	void STATE_TITLE_Proc()
	{
		// On the title, the back key opens the close-app dialog.
		if( GameContext.Exists() )
		{
			//バックキー
			if( GameContext.instance.isBackKey() == true ) 
			{
				mMode.Set(STATE.STATE_CLOSE_DIALOG);
			}
		}
	}
	
	/// <summary>
	/// Decides what follows a title tap, in order. A banned player gets the ban dialog. A missing
	/// or zero ACCEPTABLE_USE_POLICY pref opens the policy dialog. Only an accepted policy reaches
	/// STATE_PLAYER_PREF. Banner and fire effect are turned off first.
	/// </summary>
	void STATE_TITLE_TAPED_Init()
	{
		noahBanner.disableBanner();
		fireEffect.gameObject.SetActive(false);
		
		//スタート音
		if(GameContext.instance != null)
		{
			GameContext.instance.playSE(AudioDB.Category.Common,3);
		}
		
		if ( GameContext.instance.mPlayerData.IsBan )
		{
			mMode.Set(STATE.STATE_USER_BAN_DIALOG);
		}
		else if ( PlayerPrefs.HasKey("ACCEPTABLE_USE_POLICY") == false )
		{
			mMode.Set(STATE.STATE_ACCEPTABLE_USER_POLICY_DIALOG);
		}
		else if ( PlayerPrefs.GetInt("ACCEPTABLE_USE_POLICY") == 0 )
		{
			mMode.Set(STATE.STATE_ACCEPTABLE_USER_POLICY_DIALOG);
		}
		else
		{
			mMode.Set(STATE.STATE_PLAYER_PREF);
		}
	}
	
	/// <summary>
	/// Counts this pass as a boot: an absent BootCount becomes 1, otherwise it grows by one (4
	/// becomes 5). A pending user data version change then goes to the version up dialog. An
	/// entered name goes to the purchase check; otherwise name entry opens.
	/// </summary>
	void STATE_PLAYER_PREF_Init()
	{
		int bootCount = 0;
		if ( PlayerPrefs.HasKey("BootCount") == true )
		{
			bootCount = PlayerPrefs.GetInt("BootCount");
		}

		bootCount ++;

		PlayerPrefs.SetInt("BootCount", bootCount );
		//名前入力判定
		if ( GameContext.instance.mPlayerData.IsUserDataVersionUp )
		{
			// mModule is cleared so that VersionUp builds a fresh game/convert request.
			mModule = null;
			mMode.Set(STATE.STATE_CHECK_VERSION_UP);
		}
		else if ( GameContext.instance.IsNameInput == true )
		{
			mMode.Set(STATE.STATE_PURCHASE_CHECK);
		}
		else
		{
			mMode.Set(STATE.STATE_NAME_INPUT);
		}
	}
	
	/// <summary>
	/// The take-over screen. It is entered from TitleToTakeOverMoveAnimEnd, and the Proc maps the
	/// back key to TakeOverReturnClick.
	/// </summary>
	void STATE_TAKE_OVER_Init()
	{
		noahBanner.disableBanner();
		takeOverRoot.SetActive(true);
	}
	
	void STATE_TAKE_OVER_Proc()
	{
		if( GameContext.Exists() )
		{
			//バックキー
			if(GameContext.instance.isBackKey() == true) 
			{
				TakeOverReturnClick();
			}
		}
	}
	
	/// <summary>
	/// Shows the take-over layer before playing the tweens forward. TitleToTakeOverMoveAnimEnd
	/// advances the state when they finish.
	/// </summary>
	void STATE_TITLE_TO_TAKEOVER_Init()
	{
		takeOverRoot.SetActive(true);
		fireEffect.gameObject.SetActive(false);
		noahBanner.disableBanner();
		moveTitleToTakeOver(true);
	}
	
	void STATE_TAKEOVER_TO_TITLE_Init()
	{
		// Plays the same tweens in reverse. TitleToTakeOverMoveAnimEnd then chooses between the
		// title and a full reset.
		moveTitleToTakeOver(false);
	}
	
	/// <summary>
	/// Fits the name entry panel to the screen using the UIRoot and UICamera above it, hides title
	/// and meter, and shows the panel with its background. The panel's finish_delegate calls
	/// inputEnd, which moves on to the purchase check.
	/// </summary>
	void STATE_NAME_INPUT_Init()
	{
		
		if ( GameContext.Exists() )
		{
			UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(mInputNamePanel.gameObject);
			UICamera uiCamera = NGUITools.FindInParents<UICamera>(mInputNamePanel.gameObject);
			GameContext.instance.FitScreen( uiRoot, uiCamera.camera, mInputNamePanel.transform.parent);
		}
		
		titleRoot.SetActive(false);
		mLoadingMeterScript.gameObject.SetActive(false);

		mInputNamePanel.gameObject.SetActive(true);
		mInputNamePanel.enabled = true;
		
		mInputNamePanel.finish_delegate = new NameEntry.NameEntryController.VoidDelegate( inputEnd );
		
		inputNameBackGround.gameObject.SetActive(true);
		noahBanner.disableBanner();
	}

	void inputEnd()
	{
		mMode.Set(STATE.STATE_PURCHASE_CHECK);
	}

	void STATE_NAME_INPUT_Proc()
	{
	}

	void STATE_NAME_INPUT_Term()
	{
		mInputNamePanel.gameObject.SetActive(false);
		inputNameBackGround.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// An unfinished purchase transaction is verified first, and the Proc waits for the purchase
	/// sequence to finish. Without one, the state moves on at once. bootCheckEnd in Term runs on
	/// both paths.
	/// </summary>
	void STATE_PURCHASE_CHECK_Init()
	{
		PurchaseManager.Init();
		
		//未決済のトランザクションがありますか？
		if ( PurchaseManager.IsLastTransaction() )
		{
			PurchaseManager.VerifyReceipt();
		}
		else
		{
			mMode.Set(STATE.STATE_ATOM_AUTH);
		}
	}
	
	void STATE_PURCHASE_CHECK_Proc()
	{
		if ( PurchaseManager.IsFinishedPurchaseSequence() )
		{
			mMode.Set(STATE.STATE_ATOM_AUTH);
		}
	}
	
	void STATE_PURCHASE_CHECK_Term()
	{
		PurchaseManager.bootCheckEnd();
	}

	/// <summary>
	/// If SendUrlScheme returns false, the state is left at once; otherwise the Proc waits while
	/// AtomManager is waiting. Term destroys AtomManager on either path.
	/// </summary>
	void STATE_ATOM_AUTH_Init()
	{
		AtomManager.Init();
		
		if( !AtomManager.SendUrlScheme() )
		{
			mMode.Set(STATE.STATE_APP_START);
		}
	}
	
	void STATE_ATOM_AUTH_Proc()
	{
		if ( AtomManager.IsWaiting() )
		{
			return;
		}
		
		mMode.Set(STATE.STATE_APP_START);
	}
	
	void STATE_ATOM_AUTH_Term()
	{
		AtomManager.Destroy();
	}
	
	/// <summary>
	/// Requests the scene change first, then frees unused assets and collects garbage before
	/// STATE_CHANGE_SCENE loads the next level.
	/// </summary>
	void STATE_APP_START_Init()
	{
		mMode.Set(STATE.STATE_CHANGE_SCENE);
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	/// <summary>
	/// Sets up three callbacks before showing the policy dialog. on_button_flg is a local captured
	/// by all three lambdas. Either button sets it, so the closed callback returns to the title
	/// only when the dialog was dismissed without one. Button 0 opens the policy page. Button 1
	/// stores acceptance as 1.
	/// </summary>
	void STATE_ACCEPTABLE_USER_POLICY_DIALOG_Init()
	{
		bool on_button_flg = false;

		CommonDialog.GetInstance().SetButton0_CallBack
		(
			()=>
			{
				CommonDialog.GetInstance().SetNextCallBack
				(
					()=>
					{
						mMode.Set(STATE.STATE_ACCEPTABLE_USER_POLICY);
					}
				);

				on_button_flg = true;

				return -1;
			}
		);

		CommonDialog.GetInstance().SetButton1_CallBack
		(
			()=>
			{
				CommonDialog.GetInstance().SetNextCallBack
				(
					()=>
					{
						PlayerPrefs.SetInt("ACCEPTABLE_USE_POLICY", 1 );
						mMode.Set(STATE.STATE_ACCEPTABLE_USER_POLICY_DIALOG_END);
					}
				);
				
				on_button_flg = true;

				return -1;
			}
		);

		CommonDialog.GetInstance().SetClosedCallBack
		(
			()=>
			{
				if ( on_button_flg == false )
				{
					CommonDialog.GetInstance().SetNextCallBack
					(
						()=>
						{
							mMode.Set(STATE.STATE_TITLE);
						}
					);
				}
			}
		);

		CommonDialog.GetInstance().Show( (int) SystemMessageDB.ID.ACCEPTABLE_USER_POLICY_DIALOG );
		
		noahBanner.disableBanner();
	}

	/// <summary>
	/// Waits until the dialog has finished before replaying the tap checks in STATE_TITLE_TAPED.
	/// Those checks now pass the policy test and reach STATE_PLAYER_PREF unless the player is
	/// banned.
	/// </summary>
	void STATE_ACCEPTABLE_USER_POLICY_DIALOG_END_Proc()
	{
		if ( CommonDialog.Exists() )
		{
			if ( CommonDialog.IsExecDialog() == false )
			{
				mMode.Set(STATE.STATE_TITLE_TAPED);
			}
		}
	}

	/// <summary>
	/// Opens the policy page in a web view. The session is serialised, encrypted and appended to
	/// the server base URL. The view is 640 units wide and twice the camera's orthographic size
	/// tall before convertRect maps it to the screen.
	/// </summary>
	void STATE_ACCEPTABLE_USER_POLICY_Init()
	{
		fireEffect.gameObject.SetActive(false);
		noahBanner.disableBanner();
		
		string str = JsonConverter.ToJson(new object[]{GameContext.instance.mSession});
		string encStr = Ralnezo.Security.encrypt( Ralnezo.Security.Mode.X_OR, str );
		
		float height = GameContext.instance.mResolutionParam.orthographicSize * 2;
		string url	= MonoBehaviourSingleton<ServerManager>.GetInstance().BaseUrl + "help/acceptable_policy/" + encStr;
		
		AppDebug.Log( url );
		
		Rect r = new Rect( 0, 0, 640, height );
		r = GameContext.instance.convertRect( r );
		WebGUI.setScroll(false);
		WebGUI.Init( url, r );
		
		// The page can call back infoJumpFunction and windowClose; the Term removes both before
		// destroying the view.
		WebGUI.addFunction( "infoJumpFunction", infoJumpFunction );
		WebGUI.addFunction( "windowClose", windowClose );
		WebGUI.addOnEnd( WebGUIErrorCallBack );
	}
	
	void STATE_ACCEPTABLE_USER_POLICY_Proc()
	{
		// Escape, which Unity also reports for the Android back key, closes the page the same way
		// the page's own close call does.
		if( Input.GetKeyDown(KeyCode.Escape ) )
		{
			windowClose(null);
		}
	}
	
	void STATE_ACCEPTABLE_USER_POLICY_Term()
	{
		WebGUI.delFunction("infoJumpFunction");
		WebGUI.delFunction("windowClose");
		WebGUI.Destroy();
	}

	/// <summary>
	/// Shared end handler for the policy, maintenance and game update web views. 503 marks
	/// maintenance in the system data and switches to maintenance. A negative code other than -999
	/// hides the view and offers a reload or a restart from STATE_NONE. Any other code is only
	/// logged.
	/// </summary>
	void WebGUIErrorCallBack( int code )
	{
		Debug.Log("WebGUIErrorCallBack" + code );

		//timeout mainteくる
		if( code == 503 )
		{
			//mainte
			GameContext.instance.mSystemData.IsMaintenance = true;
			ModeMaintenance();
		}
		else if( (code < 0) && (code != -999) )
		{
			WebGUI.visible( false );
			ConnectingScreen.HideIndicator();
			
			CommonDialog.GetInstance().SetButton0_CallBack(
				()=>
				{
					CommonDialog.GetInstance().SetNextCallBack
						(
						()=>
						{
							WebGUIReload();
						}
					);
					return -1;
				}
			);
			CommonDialog.GetInstance().SetButton1_CallBack(
				()=>
				{
					CommonDialog.GetInstance().SetNextCallBack
						(
						()=>
						{
							mMode.Set(STATE.STATE_NONE);
						}
					);
					return -1;
				}
			);
			CommonDialog.GetInstance().Show( (int)SystemMessageDB.ID.FATAL_ERROR_WEB );
		}
	}
	
	/// <summary>
	/// Makes the hidden view visible again with the connecting indicator and reloads the same page.
	/// </summary>
	void WebGUIReload()
	{
		Debug.Log("WebGUIReload");
		WebGUI.visible( true );
		ConnectingScreen.ShowIndicator();
		WebGUI.Reload();
		Debug.Log("WebGUIReload Reload");
	}

	/// <summary>
	/// Called by the page or by Escape. If the policy is accepted (pref present and non-zero), the
	/// boot returns to the title; otherwise it goes back to the policy dialog. The null return is
	/// the result handed back to WebGUI.
	/// </summary>
	Hashtable windowClose( ArrayList args )
	{
		if ( PlayerPrefs.HasKey("ACCEPTABLE_USE_POLICY") == true && PlayerPrefs.GetInt("ACCEPTABLE_USE_POLICY") != 0 )
		{
			mMode.Set(STATE.STATE_TITLE);
		}
		else
		{
			mMode.Set(STATE.STATE_ACCEPTABLE_USER_POLICY_DIALOG);
		}
		return null;
	}

	/// <summary>
	/// OnOpeningUserBanDialog replaces the dialog body with the player's BanMessage as it opens.
	/// The single button returns to the title, so each tap ends here again while IsBan stays set.
	/// </summary>
	void STATE_USER_BAN_DIALOG_Init()
	{
		CommonDialog modalDialog = CommonDialog.GetInstance();
		modalDialog.SetOpeningCallBack(OnOpeningUserBanDialog);
		CommonDialog.GetInstance().SetButton0_CallBack(
			()=>
			{
				CommonDialog.GetInstance().SetNextCallBack
				(
					()=>
					{
						mMode.Set( STATE.STATE_TITLE );
					}
				);
				return -1;
			}
		);
		
		CommonDialog.GetInstance().Show( (int)SystemMessageDB.ID.BAN_USER );
	}
	
	static void OnOpeningUserBanDialog( ref string title, ref string contents, ref string button0, ref string button1, ref string button2 )
	{
		contents = GameContext.instance.mPlayerData.BanMessage;
	}
	
	/// <summary>
	/// Confirm-exit dialog from the title's back key. Button 0 or closing returns to the title;
	/// button 1 quits the application.
	/// </summary>
	void STATE_CLOSE_DIALOG_Init()
	{
		CommonDialog.GetInstance().SetButton0_CallBack(
				()=>
				{
					CommonDialog.GetInstance().SetNextCallBack
							(
							()=>
							{
								mMode.Set(STATE.STATE_TITLE);
							}
					);
					return -1;
				}
		);
		CommonDialog.GetInstance().SetButton1_CallBack(
				()=>
				{
					Application.Quit();
					return -1;
				}
		);
		
		CommonDialog.GetInstance().SetClosedCallBack(
			()=>
			{
				mMode.Set(STATE.STATE_TITLE);
			}
		
			
		);
		CommonDialog.GetInstance().Show( (int)SystemMessageDB.ID.CONDITIONS_WINDOW_CLOSE );
	}
	
	
	/// <summary>
	/// Last boot state: hides the banner and loads the next scene by name.
	/// </summary>
	void STATE_CHANGE_SCENE_Init()
	{
		noahBanner.disableBanner();
		
		Application.LoadLevel( "BB" );
	}
	
	/// <summary>
	/// Shows the communication error dialog. Its button retries by re-entering the state that was
	/// active before the error, so that state's Init sends its request again. Example: a failed
	/// reply in STATE_MASTER2 retries STATE_MASTER2. If the previous state was the error state
	/// itself, the retry restarts from STATE_NONE.
	/// </summary>
	void STATE_NETWORK_ERROR_Init()
	{
		CommonDialog.GetInstance().SetButton0_CallBack(
			()=>
			{
				CommonDialog.GetInstance().SetNextCallBack
				(
					()=>
					{
						STATE current = mMode.PrevEnumMode;
						if( current == STATE.STATE_NETWORK_ERROR )
						{
							current = STATE.STATE_NONE;
						}
						mMode.Set(current);
					}
				);
				return -1;
			}
		);
		
		CommonDialog.GetInstance().Show(157); //通信エラー
	}
	
	//
	// メンテナンス処理
	//
	
	/// <summary>
	/// メンテナンス
	/// </summary>
	void STATE_MAINTENANCE_Init()
	{
		// Hides the indicator, meter and name panel and opens the maintenance page at the same
		// 640-wide size as the policy page. The page reports back through maintenanceUpdate, and
		// errors go to WebGUIErrorCallBack.
		ConnectingScreen.HideIndicator();
		mLoadingMeterScript.gameObject.SetActive(false);
		mInputNamePanel.gameObject.SetActive(false);
		
		string url = maintenanceInit();
		AppDebug.Log(url);
		//コールバック
		float height = GameContext.instance.mResolutionParam.orthographicSize * 2;
		
		Rect r = new Rect( 0, 0, 640, height );
		r = GameContext.instance.convertRect(r);
		WebGUI.Init( url, r );
		WebGUI.addFunction( "maintenanceUpdate", maintenanceUpdate );
		WebGUI.addOnEnd( WebGUIErrorCallBack);
	}
	
	string maintenanceInit()
	{
		// Builds the maintenance page URL from platform and screen values only, without the
		// session fields the other requests carry. The result is encrypted and passed to
		// GameContext.GetMaintenanceURL.
		Hashtable	setHash	= new Hashtable();
		
		// json送信用パラメータ
		setHash.Add( "platform",Ralnezo.CmnAccount.getPlatformInt() );		// iPhone:0, Android:1
		setHash.Add( "web_width", Screen.width );	
		setHash.Add( "web_dpi", Screen.dpi);
		
		if(setHash.ContainsKey("err"))
		{
			setHash.Remove("err");
		}
		string sendStr		= NetworkSecurity.JsonEncode( setHash, Ralnezo.Security.Mode.X_OR );
		
		string url = GameContext.instance.GetMaintenanceURL(sendStr);
		return url;
	}

	void STATE_MAINTENANCE_Proc()
	{
	}

	/// <summary>
	/// Removes the page callback and destroys the view on every exit, including the restart through
	/// STATE_NONE.
	/// </summary>
	void STATE_MAINTENANCE_Term()
	{
		WebGUI.delFunction( "maintenanceUpdate" );
		WebGUI.Destroy();
	}

	//webview→unity
	Hashtable maintenanceUpdate( ArrayList args )
	{
		// The page sends either an encrypted status string or the literal maintenanceError, which
		// restarts the boot; an empty argument list does nothing. A parsed status refreshes system
		// data, and checkGameSystem then gates the outcome. Ongoing maintenance reloads the page
		// behind the connecting screen, a required game update opens that state, and anything else
		// restarts from STATE_NONE whatever reset says.
		if(args.Count > 0)
		{
			string decStr = args[0].ToString();
			if(decStr == "maintenanceError")
			{
				mMode.Set(STATE.STATE_NONE);
				return null;
			}
			
			string json		= Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, decStr, null );
			Hashtable hash = Dorbetor.NewJSON.JsonDecode(json) as Hashtable;

			// A failure while copying into system data is only logged; the flags below are then
			// read from whatever was applied.
			try
			{
				//データベースキャッシュ対応　ここから
				if (hash != null)
				{
					if ( GameContext.Exists() && GameContext.instance.mSystemData != null )
					{
						SystemInitData.ConvertFromJson( ref GameContext.instance.mSystemData, hash );
					}
				}
				//データベースキャッシュ対応　ここまで
			}
			catch( System.Exception e )
			{
				AppDebug.LogError( e.Message );
			}
			
			if(hash != null)
			{
				if(NetworkSecurity.checkGameSystem(hash))
				{
					//メンテナンス
					if(GameContext.instance.IsMaintenance)
					{
						ConnectingScreen.GetInstance().Show();
						WebGUI.Reload();
					}
					//ゲームバージョンアップ
					else if(GameContext.instance.IsUpdateGameVersion)
					{
						mMode.Set(STATE.STATE_UPDATE_GAME_VERSION);
					}
					//次の画面へ
					else if(hash.ContainsKey("reset") && hash["reset"].ToString().Equals("true"))
					{
						mMode.Set(STATE.STATE_NONE);
					}
					else
					{
						mMode.Set(STATE.STATE_NONE);
					}
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// ゲームバージョンアップ
	/// </summary>
	void STATE_UPDATE_GAME_VERSION_Init()
	{
		// Shows the game update dialog. Its button opens the update page with the session,
		// platform, screen and device fields, and the page can open external links through
		// infoJumpFunction. The Proc and Term are empty, so the boot stays in this state.
		mLoadingMeterScript.gameObject.SetActive(false);
		mInputNamePanel.gameObject.SetActive(false);
		
		CommonDialog.GetInstance().SetButton0_CallBack(
				()=>
				{
					//NOAHSDK連携情報収集させるため、データ収集
					Hashtable	setHash	= new Hashtable();
					// json送信用パラメータ
					JsonConverter.ToJsonFiled( GameContext.instance.mSession, ref setHash );
					
					setHash.Add( "platform",Ralnezo.CmnAccount.getPlatformInt() );		// iPhone:0, Android:1
					setHash.Add( "web_width", Screen.width );	
					setHash.Add( "web_dpi", Screen.dpi);
					setHash.Add( "os_types", DeviceInfo.DeviceString);
					
					string sendStr		= NetworkSecurity.JsonEncode( setHash, Ralnezo.Security.Mode.X_OR );
					
					string url = GameContext.instance.GetGameVersionURL(sendStr);
					AppDebug.Log(url);
					//コールバック
					float height = GameContext.instance.mResolutionParam.orthographicSize * 2;
					
					Rect r = new Rect( 0, 0, 640, height );
					r = GameContext.instance.convertRect(r);
					WebGUI.Init( url, r );
					
					WebGUI.addFunction( "infoJumpFunction", infoJumpFunction );
					WebGUI.addOnEnd( WebGUIErrorCallBack);
					
					return -1;
				}
				
			);
		
		CommonDialog.GetInstance().Show(160); //ゲームバージョンアップ
	}
	
	Hashtable infoJumpFunction( ArrayList args )
	{
		if ( 0 < args.Count )
		{
			string str = args[0] as string;
			if ( string.IsNullOrEmpty(str) == false )
			{
				if ( str.Contains("http://") == true || str.Contains("https://") == true )
				{
					Application.OpenURL(str);
				}
			}
		}
		return null;
	}

	void STATE_UPDATE_GAME_VERSION_Proc()
	{
		
	}

	void STATE_UPDATE_GAME_VERSION_Term()
	{
		
	}
	

	/// <summary>
	/// Each frame, moves mCount 10% of the remaining gap toward the current state's share of
	/// STATE_BIND_CPK (14). Example: in STATE_MASTER2 (5) the target is 5/14 ≈ 0.357, so from 0 the
	/// meter reads 0.036, then 0.068, and so on. States above STATE_BIND_CPK leave the meter
	/// untouched.
	/// </summary>
	void updateMeter()
	{
		if( mMode.Get() <= (int)STATE.STATE_BIND_CPK )
		{
			float	per		= mMode.Get() / (float)STATE.STATE_BIND_CPK;
			mCount	+= (per-mCount)*0.1f;
			mLoadingMeterScript.setPer( Mathf.Clamp01(mCount) );
		}
	}
	
	//
	// イベントハンドラ
	//
	public void BootRootAnimEnd()
	{
		// Ends the boot screen fade started in STATE_DONE by hiding bootRoot and disabling its
		// TweenAlpha.
		bootRoot.SetActive(false);
		TweenAlpha tween = bootRoot.GetComponent<TweenAlpha>();
		tween.enabled = false;
	}
	
	public void TitleStartAnimEnd()
	{
		// Public handler that sets STATE_TITLE, which runs its Init again.
		mMode.Set(STATE.STATE_TITLE);
	}
	
	public void TitleToTakeOverMoveAnimEnd()
	{
		// Handles the end of the title/take-over tweens in either direction. Forward enters the
		// take-over screen. Reverse returns to the title, or, when ResetTakeOverFromTakeOver has
		// set the flag, clears it and restarts the boot.
		if (mMode.EnumMode == STATE.STATE_TITLE_TO_TAKEOVER)
		{
			mMode.Set(STATE.STATE_TAKE_OVER);
		}
		else
		{
			if (reset_from_takeover)
			{
				reset_from_takeover = false;

				mMode.Set(STATE.STATE_NONE);
			}
			else
			{
				mMode.Set(STATE.STATE_TITLE);
			}
		}
	}
	
	public void ClickTitle()
	{
		// Taps count only in STATE_TITLE, and a tap that hit the banner is left to the banner
		// instead of starting the game.
		if (mMode.EnumMode != STATE.STATE_TITLE)
		{
			return;
		}

		//Noahバナー
		if(noahBanner != null)
		{
			//バナー押下
			if(noahBanner.isClickBanner())
			{
				return;
			}
		}
			
		mMode.Set(STATE.STATE_TITLE_TAPED);
	}
	
	public void TakeOverClick()
	{
		// Opens the take-over screen only from the title, playing a sound effect when GameContext
		// exists.
		if (mMode.EnumMode != STATE.STATE_TITLE)
		{
			return;
		}

		if ( GameContext.instance != null )
		{
			GameContext.instance.playSE(AudioDB.Category.Common, 4);
		}
		

		mMode.Set(STATE.STATE_TITLE_TO_TAKEOVER);
	}
	
	public void AcceptablePolicyClick()
	{
		// Reopens the policy page from the title's policy button, which OnAcceptablePolicy shows
		// only after acceptance.
		if (mMode.EnumMode != STATE.STATE_TITLE)
		{
			return;
		}

		if ( GameContext.instance != null )
		{
			GameContext.instance.playSE(AudioDB.Category.Common, 4);
		}

		mMode.Set(STATE.STATE_ACCEPTABLE_USER_POLICY);
	}

	public void TakeOverReturnClick()
	{
		// Leaves take-over only from STATE_TAKE_OVER. After the first press the state changes, so
		// repeated back presses during the reverse tween are ignored.
		if (mMode.EnumMode != STATE.STATE_TAKE_OVER)
		{
			return;
		}

		if ( GameContext.instance != null )
		{
			GameContext.instance.playSE(AudioDB.Category.Common, 1);
		}

		mMode.Set(STATE.STATE_TAKEOVER_TO_TITLE);
	}
	
	void moveTitleToTakeOver(bool forward)
	{
		// Plays the title front, take-over front and take-over bar tweens together, forward to
		// show take-over and backward to return. Each tween is enabled first.
		titleFrontTween.enabled = true;
		titleFrontTween.Play(forward);
		
		takeOverFrontTween.enabled = true;
		takeOverFrontTween.Play(forward);
		takeOverBarTween.enabled = true;
		takeOverBarTween.Play(forward);
	}
	
	void OnAcceptablePolicy()
	{
		// This only ever shows the policy button. Awake hides it, and nothing here hides it again.
		if ( PlayerPrefs.HasKey("ACCEPTABLE_USE_POLICY") == true && PlayerPrefs.GetInt("ACCEPTABLE_USE_POLICY") != 0 )
		{
			acceptablePolicyButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// 引き継ぎ画面がタイトル画面かどうか調べる
	/// </summary>
	/// <returns>true if is take over only; otherwise, false.</returns>
	public bool isTakeOver ()
	{
		//引き継ぎ画面か
		if ( mMode.EnumMode == STATE.STATE_TAKE_OVER )
		{
			return true;
		}
		return false;
	}

	//	引き継ぎ画面からタイトル画面に戻った時fresh画面に戻ったフラグを立てる
	public void ResetTakeOverFromTakeOver ()
	{
		reset_from_takeover = true;
	}

	//エラー処理
	public void ModeError()
	{
	// Public entry for forcing the error state. Clearing mModule first makes the retried state
	// build a new request instead of re-sending the old one.
	mModule = null;
		Debug.Log( "STATE_NETWORK_ERROR" );
		mMode.Set(STATE.STATE_NETWORK_ERROR);
	}
	
	//メンテナンス処理
	public void ModeMaintenance()
	{
		// Same for maintenance; WebGUIErrorCallBack also uses it for a 503.
		mModule = null;
		Debug.Log( "STATE_MAINTENANCE" );
		mMode.Set(STATE.STATE_MAINTENANCE);
	}

	public void STATE_CHECK_VERSION_UP_Init()
	{
		// Asks the player to confirm the user data conversion; the dialog's next callback starts
		// VersionUp.
		CommonDialog.GetInstance().SetNextCallBack(
			()=>
			{
				VersionUp();
			}
		);
		CommonDialog.GetInstance().Show( (int) SystemMessageDB.ID.VERSION_UP_CONFIRM_MESSAGE );
		
	}
	
	/// <summary>
	/// Sends game/convert with the session and the player's user_data_version. The reply is handled
	/// in this order: maintenance, a required game update, an err of 1000, an err above 10000, any
	/// other non-empty err, and finally success.
	/// </summary>
	void VersionUp()
	{
		// 送信用パラメータ
		Hashtable	setHash	= new Hashtable();
		JsonConverter.ToJsonFiled( GameContext.instance.mSession, ref setHash );
		// json送信用パラメータ
		setHash.Add( "user_data_version", GameContext.instance.mPlayerData.UserDataVersion);
		
		string sendStr		= NetworkSecurity.JsonEncode( setHash, Ralnezo.Security.Mode.X_OR );
		
		if ( mModule == null )
			mModule		= new ServerModule( "game/convert/" + sendStr, true );
		mModule.SetCallBackOnLoadEnd( ( mod )=>
		{
			ServerModule req	= mod as ServerModule;
			if ( req != null )
			{
				if ( req.Request.exception != null || ServerModule.isSuccess(req) == false )
				{
					mMode.Set( STATE.STATE_NETWORK_ERROR );
				}
				else
				{
					string resStr	= req.Request.response.Text;
					
					AppDebug.Log( resStr );
					
					string decStr		= Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, resStr, null );
					
					Hashtable	json	= Dorbetor.NewJSON.JsonDecode(decStr) as Hashtable;
					
					// System data is refreshed from the reply first, so the maintenance and update
					// checks below see the server's latest flags.
					SystemInitData.ConvertFromJson( ref GameContext.instance.mSystemData, json );
					
					//データベースキャッシュ対応　ここから
					if( GameContext.instance.IsMaintenance )
					{
						AppDebug.Log("SystemCheckCallBack mente");
						mMode.Set( STATE.STATE_MAINTENANCE );
						ConnectingScreen.HideIndicator();
						// These early returns skip the mModule = null at the end, so a later
						// VersionUp call sends this same request object again.
						return true;
					}
					else if( GameContext.instance.IsUpdateGameVersion )
					{
						CommonDialog.GetInstance().SetButton0_CallBack
						(
							()=>
							{
								CommonDialog.GetInstance().SetNextCallBack
								(
									()=>{
										mMode.Set(STATE.STATE_UPDATE_GAME_VERSION);
										}
								);
								return -1;
							}
						);
						
						AppDebug.Log("SystemCheckCallBack game update");
						ConnectingScreen.HideIndicator();
						CommonDialog.GetInstance().Show(160); //ゲームバージョンアップ
						
						return true;
					}
					else if(json.Contains("err") && json["err"] != null && string.IsNullOrEmpty(json["err"].ToString())==false )
					{
						// err is parsed as an integer only to pick out the two special codes. Any
						// other value, such as 500 or a non-numeric string, falls through to the
						// generic check below and becomes a network error.
						int errcode = 0;
						if(int.TryParse(json["err"].ToString(), out errcode))
						{
							//サーバとクライアントのドメイン設定が微妙に違うエラーの時
							if(errcode == 1000)
							{
								CommonDialog.GetInstance().SetButton0_CallBack
								(
									()=>
									{
										CommonDialog.GetInstance().SetNextCallBack
										(
											()=>{
												mMode.Set(STATE.STATE_NONE);
												}
										);
										return -1;
									}
								);
								
								// Destroys any web view and hides the indicator before showing the
								// dialog whose button restarts the boot.
								WebGUI.Destroy();
								ConnectingScreen.HideIndicator();	
								CommonDialog.GetInstance().Show(175);
								
								return true;
							}
							//一致しないトラッキングコード
							else if(errcode > 10000)
							{
								CommonDialog.GetInstance().SetButton0_CallBack
								(
									()=>
									{
										CommonDialog.GetInstance().SetNextCallBack
										(
											()=>{
												mMode.Set(STATE.STATE_NONE);
												}
										);
										return -1;
									}
								);
								
								WebGUI.Destroy();
								ConnectingScreen.HideIndicator();	
								CommonDialog.GetInstance().Show(2);
								
								return true;
							}
						}
					}
					//データベースキャッシュ対応　ここまで
					
					bool _errFlg = false;
					//エラー処理入れないと行けないっぽい
					if ( json.Contains("err") && string.IsNullOrEmpty( json["err"].ToString() ) == false )
					{
						_errFlg = true;
						mMode.Set( STATE.STATE_NETWORK_ERROR );
					}
					// On success, resets the tutorial member selection and shows the success
					// dialog. Closing it restarts the boot from STATE_NONE, so all data is fetched
					// again after the conversion.
					if (_errFlg == false)
					{
						//タイトルメニューに戻す
						GameContext.instance.TutorialMemberSelectReset();
						
						CommonDialog.GetInstance().SetNextCallBack
							(
							()=>
							{
								mMode.Set(STATE.STATE_NONE);
							}
						);
						
						CommonDialog.GetInstance().Show(208); //成功
					}
					mModule = null;
					
				}
			}
			return true;
		});
		
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request( mModule );
	}
}
