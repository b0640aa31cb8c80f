/*
 * Shows a modal profile plate for a guild chosen by id and handles the respect, un-respect and GP
 * donation actions on it. A caller gets the single persistent instance through GetInstance, may
 * set a closed callback or disable the respect action, then calls Show. Show stores the id and
 * moves the Util.Mode state machine to STATE_GET_DATA, whose server callback fills the labels
 * through setGuildData and opens the panel. Update finishes the two image loads and then drives
 * mMode each frame. Button clicks open CommonDialog confirmations whose callbacks enter the send
 * states, and each successful send returns to STATE_SHOW until closing runs the reverse tweens and
 * the one-shot closed callback.
 */
using System.Collections;
using UnityEngine;
using Guild.Anyone;
using Ralnezo;
using MasterData;
using Consts;

// -------------------------------------------------------
// GuildProfile
// -------------------------------------------------------
public class GuildProfile : MonoBehaviour
{
	/// <summary>
	/// Callback type run once after the plate closes; STATE_CLOSE_Term invokes it and then clears
	/// it.
	/// </summary>
	public delegate void ClosedFunction();

	/// <summary>
	/// The declaration order is relied on: IsReady treats STATE_OPEN and every later value as
	/// ready, and IsExec treats every value before STATE_WAIT as busy, so reordering or inserting
	/// values changes both answers.
	/// </summary>
	private enum STATE
	{
		STATE_INIT,
		STATE_GET_DATA,
		STATE_CAMPA_SEND,
		STATE_RESPECT_START_SEND,
		STATE_RESPECT_END_SEND,
		STATE_NETWORK_ERROR,

		STATE_OPEN,
		STATE_SHOW,
		STATE_CLOSE,
		STATE_WAIT
	}
	/// <summary>
	/// One-shot callback set through SetClosedCallBack; it is reset to null after it runs, so it
	/// must be set again for each opening.
	/// </summary>
	private ClosedFunction closedfunc = null;
	
	[SerializeField] public UIRoot uiRoot;
	[SerializeField] public Camera uiCamera;
	[SerializeField] private Transform resolutionRoot;
	[SerializeField] public UIPanel parentPanel;
	[SerializeField] public UIPanel backGroundPanel;
	[SerializeField] public UISprite backGround;

	// photo
	public GameObject visibleRoot = null;
	public UITexture head_image = null;
	public UILabel rankNameLabel = null;
	public UISprite rankBg;
	public UILabel guildNameLabel = null;
	public UILabel guildMemberNumLabel = null;
	public UILabel guildActiveStateLabel = null;
	public UILabel guildFollwerNumLabel = null;
	public UILabel guildHeadNameLabel = null;
	public UILabel guildCommnetLabel = null;

	// buttons
	public UIImageButton respectButton;
	public UIImageButton campaButton;
	public UILabel respectLabel;

	public UITexture title_image = null;

	/// <summary>
	/// When true, the respect button becomes a greeting button for the guild head; STATE_CLOSE_Init
	/// resets it, so it lasts for one opening only.
	/// </summary>
	private bool disable_respect_button = false;

	/// <summary>
	/// Pending asset loads for the leader card image and the guild emblem; Update polls them and
	/// releases each once it loads or fails.
	/// </summary>
	private AssetBundleManager.AssetBundleLoading image_loader = null;
	private AssetBundleManager.AssetBundleLoading title_image_loader = null;

	/// <summary>
	/// Last guild data received from any of the four requests; the button handlers and the dialog
	/// text formatters read it, so they assume a response has already arrived.
	/// </summary>
	private AnyoneGuildData userData = null;

	/// <summary>
	/// Extra delay for the closing tweens; -1 is treated as "no delay override" in
	/// STATE_CLOSE_Init.
	/// </summary>
	private float close_wait_sec = 0.0f;
	/// <summary>
	/// GP amount picked in the donation dialog (1000 or 10000); it is sent in the campa packet and
	/// shown again in the result message.
	/// </summary>
	private int campa_gp = 0;

	/// <summary>
	/// State machine whose current value gates Show, Backtap and the Is* queries; it is created in
	/// Awake, so those members need Awake to have run first.
	/// </summary>
	private Util.Mode<GuildProfile, STATE> mMode;

	private bool enableBackGround = true;

	private string guild_id = string.Empty;

	/// <summary>
	/// Public id of the player profile this plate was opened from; when it is set, closing reopens
	/// that player's float panel.
	/// </summary>
	private string backup_public_id = string.Empty;

	static public GuildProfile _instance = null;

	/// <summary>
	/// Lazily creates the singleton by instantiating the "GuildProfile" prefab from Resources;
	/// Awake on the new object registers it as _instance and sets its initial state.
	/// </summary>
	static public GuildProfile GetInstance()
	{

		if (_instance == null)
		{
			var go = Resources.Load("GuildProfile") as GameObject;
			var _go = Instantiate(go) as GameObject;
			_go.name = "GuildProfile";
			_instance = _go.GetComponent<GuildProfile>();
		}
		return _instance;
	}

	/// <summary>
	/// Lets a global back-key handler close the plate; it only acts while the plate is in
	/// STATE_SHOW, because Backtap ignores every other state.
	/// </summary>
	public static void BackKeyForceClose()
	{
		if (_instance)
		{
			_instance.Backtap();
		}
	}

	public static bool IsShowDialog()
	{
		if (_instance)
		{
			return _instance.IsShow();
		}
		return false;
	}

	public static bool IsExecDialog()
	{
		if (_instance)
		{
			return _instance.IsExec();
		}
		return false;
	}

	/// <summary>
	/// True from STATE_OPEN onward, which by the enum order also includes STATE_SHOW, STATE_CLOSE
	/// and STATE_WAIT.
	/// </summary>
	public bool IsReady()
	{
		if (mMode.EnumMode >= STATE.STATE_OPEN)
		{
			return true;
		}

		return false;
	}

	public bool IsShow()
	{
		if (mMode.EnumMode == STATE.STATE_SHOW)
		{
			return true;
		}

		return false;
	}


	/// <summary>
	/// Since STATE_INIT is the lowest value, this is true for every state except STATE_WAIT,
	/// including the loading, sending and network error states.
	/// </summary>
	public bool IsExec()
	{
		if (STATE.STATE_INIT <= mMode.EnumMode && mMode.EnumMode < STATE.STATE_WAIT)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// A second copy destroys itself so only the first instance survives scene loads; the surviving
	/// one starts in STATE_INIT.
	/// </summary>
	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(this.gameObject);
			return;
		}

		_instance = this;

		if (_instance == null)
		{
			Destroy(this.gameObject);
			return;
		}

		DontDestroyOnLoad(this.gameObject);

		mMode = new Util.Mode<GuildProfile, STATE>(this);
		mMode.Set(STATE.STATE_INIT);
	}



	/// <summary>
	/// The plate starts hidden with its camera off; STATE_OPEN_Init turns the camera on and fits
	/// the screen again.
	/// </summary>
	void Start()
	{
		if (GameContext.Exists())
		{
			GameContext.instance.FitScreen(uiRoot, uiCamera, resolutionRoot);
		}
		uiCamera.enabled = false;
		visibleRoot.SetActive(false);
	}
	void Update()
	{
		// Image loads are finished here, before mMode.Proc, so a texture that finished loading is
		// applied in the same frame.
		if (image_loader != null)
		{
			if (AssetBundleManager.IsLoaded(image_loader) == true)
			{
				Texture2D image = AssetBundleManager.GetObject<Texture2D>(image_loader);
				head_image.mainTexture = image;
				AssetBundleManager.Release(image_loader);
				image_loader = null;
			}
			else if (image_loader.isError == true)
			{
				// On a failed leader image load the previous texture stays on head_image, while a
				// failed emblem load clears title_image below.
				AssetBundleManager.Release(image_loader);
				image_loader = null;
			}
		}

		if (title_image_loader != null)
		{
			if (AssetBundleManager.IsLoaded(title_image_loader) == true)
			{
				Texture2D image = AssetBundleManager.GetObject<Texture2D>(title_image_loader);
				title_image.mainTexture = image;
				AssetBundleManager.Release(title_image_loader);
				title_image_loader = null;
			}
			else if (title_image_loader.isError == true)
			{
				AssetBundleManager.Release(title_image_loader);
				title_image_loader = null;
				title_image.mainTexture = null;
			}
		}
		// Runs the current state's per-frame handler after the loader checks.
		mMode.Proc();
	}

	/// <summary>
	/// Releases loads still pending when the object is destroyed and clears _instance only if it
	/// still points to this object, so a destroyed duplicate does not unregister the live one.
	/// </summary>
	void OnDestroy()
	{
		if (image_loader != null)
		{
			AssetBundleManager.Release(image_loader);
			image_loader = null;
		}

		if (title_image_loader != null)
		{
			AssetBundleManager.Release(title_image_loader);
			title_image_loader = null;
		}
		if (_instance == this)
		{
			_instance = null;
		}
	}

	#region //=================== STATE_INIT

	/// <summary>
	/// Waits for AssetBundleManager to be ready before entering STATE_WAIT; Show still accepts a
	/// request while in this state.
	/// </summary>
	void STATE_INIT_Proc()
	{
		if (AssetBundleManager.Ready() == true)
		{
			mMode.Set(STATE.STATE_WAIT);
		}
	}
	#endregion
	#region //=================== STATE_GET_DATA
	/// <summary>
	/// Requests the profile of guild_id. The packet and master version are JSON-encoded with X_OR
	/// mode and appended to the endpoint path; without a GameContext no request is sent and the
	/// plate opens directly.
	/// </summary>
	void STATE_GET_DATA_Init()
	{
		if (GameContext.Exists())
		{
			Hashtable Json = new Hashtable();
			AnyoneGuildPacket packet = new AnyoneGuildPacket(GameContext.instance.mSession);
			Json = SessionData.SetMasterVersion(Json);
			packet.SetGuildId(guild_id);
			JsonConverter.ToJsonFiled(packet, ref Json);
			string send_data = NetworkSecurity.JsonEncode(Json, Ralnezo.Security.Mode.X_OR);

			ServerModule server = new ServerModule("guildAnyoneProfile/" + send_data);
			server.SetCallBackOnLoadEnd((m) =>
			{
				ServerModule module = m as ServerModule;

				if (module != null)
				{
					if (module.Request.exception != null || !ServerModule.isSuccess(module))
					{
						// Error dialog buttons: button 0 sends the same module again and button 1
						// reboots the game, while the state stays STATE_NETWORK_ERROR until a
						// later response changes it.
						CommonDialog.GetInstance().SetButton0_CallBack(() =>
						{
							CommonDialog.GetInstance().SetNextCallBack(() =>
							{
								ServerManager.GetInstance().Request(m);
							});
							return -1;
						}
						);
						CommonDialog.GetInstance().SetButton1_CallBack(() =>
						{
							CommonDialog.GetInstance().SetNextCallBack(() =>
							{
								GameContext.instance.sceneControllerScript.rebootGame();
							});
							return -1;
						}
						);
						CommonDialog.GetInstance().Show(1);
						mMode.Set(STATE.STATE_NETWORK_ERROR);
					}
					else
					{
						string _result = module.Request.response.Text;
						AppDebug.Log(_result);
						string json_str = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, _result);
						AppDebug.Log(json_str);
						Hashtable Get_Json = Dorbetor.NewJSON.JsonDecode(json_str) as Hashtable;
						userData = new AnyoneGuildData(GameContext.instance.mSession);
						AnyoneGuildData.ConvertFromJson(ref userData, Get_Json);
						// STATE_OPEN is set before setGuildData, so when setGuildData finds a
						// missing guild its switch to STATE_CLOSE takes precedence.
						mMode.Set(STATE.STATE_OPEN);
						setGuildData(userData);
					}


				}

				return true;
			});



			ServerManager.GetInstance().Request(server);

		}
		else
		{
			mMode.Set(STATE.STATE_OPEN);
		}
	}
	#endregion

	#region //=================== STATE_OPEN
	/// <summary>
	/// Shows the panels and plays the scale and alpha tweens forward from a zero delay; OpenAnimEnd
	/// moves on to STATE_SHOW.
	/// </summary>
	void STATE_OPEN_Init()
	{
		if (GameContext.Exists())
		{
			GameContext.instance.FitScreen(uiRoot, uiCamera, resolutionRoot);
		}
		uiCamera.enabled = true;
		parentPanel.gameObject.SetActive(true);
		TweenScale ts = parentPanel.GetComponent<TweenScale>();
		if (ts != null)
		{
			ts.delay = 0.0f;
			ts.PlayForward();
		}

		backGroundPanel.gameObject.SetActive(true);
		TweenAlpha ta = backGroundPanel.GetComponent<TweenAlpha>();
		if (ta != null)
		{
			ta.delay = 0.0f;
			ta.PlayForward();
		}
		backGround.gameObject.SetActive(enableBackGround);
	}

	void STATE_OPEN_Proc()
	{
	}

	void STATE_OPEN_Term()
	{
	}
	#endregion

	#region //=================== STATE_CLOSE
	/// <summary>
	/// Plays the opening tweens in reverse to hide the plate and drops the greeting mode set by
	/// SetDiableRespectButton.
	/// </summary>
	void STATE_CLOSE_Init()
	{
		disable_respect_button = false;
		TweenScale ts = parentPanel.GetComponent<TweenScale>();
		if (ts != null)
		{
			ts.delay = 0.0f;
			// For example, close_wait_sec = 0.5 delays the scale tween by 0.5 s; at -1 the delay
			// stays 0.
			if (close_wait_sec != -1.0f)
			{
				ts.delay = close_wait_sec;
			}
			ts.PlayReverse();
		}
		backGroundPanel.gameObject.SetActive(true);
		TweenAlpha ta = backGroundPanel.GetComponent<TweenAlpha>();
		if (ta != null)
		{
			if (close_wait_sec != -1.0f)
			{
				ta.delay = close_wait_sec;
			}
			else
			ts.delay = 0.2f;
			ta.PlayReverse();
		}
		backGround.gameObject.SetActive(enableBackGround);
	}

	void STATE_CLOSE_Proc()
	{
		
	}

	/// <summary>
	/// Cleanup after the close: runs and clears the closed callback, hides both panels, turns the
	/// UI camera off, and returns to STATE_WAIT so Show is accepted again.
	/// </summary>
	void STATE_CLOSE_Term()
	{
		// 後処理用コールバック
		if (closedfunc != null)
		{
			closedfunc();
			closedfunc = null;
		}
		parentPanel.gameObject.SetActive(false);
		backGroundPanel.gameObject.SetActive(false);
		uiCamera.enabled = false;


		// Reopens the player profile float panel that launched this plate, then forgets its id so
		// the next close does not reopen it.
		if (!string.IsNullOrEmpty(backup_public_id))
		{
			AnyoneProfileFloatPanel.GetInstance().SetPublicId(backup_public_id);
			AnyoneProfileFloatPanel.GetInstance().Show();
			backup_public_id = string.Empty;
		}
		mMode.Set(STATE.STATE_WAIT);
	}
	#endregion

	#region //=================== STATE_RESPECT_START_SEND
	/// <summary>
	/// Sends the respect request for guild_id; a response carrying "err" shows a status dialog, and
	/// any other response refreshes the plate and the player's respect counts.
	/// </summary>
	void STATE_RESPECT_START_SEND_Init()
	{
		Hashtable Json = new Hashtable();
		AnyoneGuildPacket packet = new AnyoneGuildPacket(GameContext.instance.mSession);
		packet.SetGuildId(guild_id);
		JsonConverter.ToJsonFiled(packet, ref Json);
		Json = SessionData.SetMasterVersion(Json);
		string send_data = NetworkSecurity.JsonEncode(Json, Ralnezo.Security.Mode.X_OR);

		ServerModule server = new ServerModule("guildAnyoneProfileRespectAdd/" + send_data);
		server.SetCallBackOnLoadEnd((m) =>
		{
			ServerModule module = m as ServerModule;

			if (module != null)
			{
				if (module.Request.exception != null || !ServerModule.isSuccess(module))
				{
					CommonDialog.GetInstance().SetButton0_CallBack(() =>
					{
						CommonDialog.GetInstance().SetNextCallBack(() =>
						{
							ServerManager.GetInstance().Request(m);
						});
						return -1;
					}
					);
					CommonDialog.GetInstance().SetButton1_CallBack(() =>
					{
						CommonDialog.GetInstance().SetNextCallBack(() =>
						{
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					}
					);
					CommonDialog.GetInstance().Show(1);
					mMode.Set(STATE.STATE_NETWORK_ERROR);
				}
				else // ok
				{
					string _result = module.Request.response.Text;
					AppDebug.Log(_result);
					string json_str = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, _result);
					AppDebug.Log(json_str);
					Hashtable Get_Json = Dorbetor.NewJSON.JsonDecode(json_str) as Hashtable;

					// The server's error id is mapped to a respect status, and each status picks
					// its own dialog; statuses with no case use CommonDialog.ShowDialog(104).
					if (Get_Json.ContainsKey("err"))
					{
						AnyoneGuildData.RespectState status = AnyoneGuildData.ErrorIDToStatus(Get_Json["err"].ToString());
						switch (status)
						{
							case AnyoneGuildData.RespectState.NOT_EXIST_GUILD:
								CommonDialog.GetInstance().Show(103);
								break;
							case AnyoneGuildData.RespectState.RESPECT_MAX_MINE_LIMNIT:
								CommonDialog.GetInstance().Show(144);
								break;
							case AnyoneGuildData.RespectState.RESPECT_MAX_GUILD_LIMIT:
								CommonDialog.GetInstance().Show(202);
								break;
							case AnyoneGuildData.RespectState.ALREADY_RESPECT:
							case AnyoneGuildData.RespectState.SAME_GUILD_AND_HEAD:
								CommonDialog.GetInstance().Show(105);
								break;
							default:
								CommonDialog.ShowDialog(104);
								break;
						}
						// Closing the error dialog returns to STATE_SHOW so the buttons respond
						// again.
						CommonDialog.GetInstance().SetButton0_CallBack(() =>
						{
							mMode.Set(STATE.STATE_SHOW);
							return -1;
						});
					}
					else
					{
						userData = new AnyoneGuildData(GameContext.instance.mSession);
						AnyoneGuildData.ConvertFromJson(ref userData, Get_Json);
						setGuildData(userData);
						// 設定した回数を更新
						GameContext.instance.UpdatePlayerDataFromJson(Get_Json);

						// For a missing guild, setGuildData above has already shown dialog 103 and
						// switched to STATE_CLOSE; this branch shows dialog 103 again and its
						// button 0 callback sets STATE_SHOW.
						if (userData.RespectStatus != AnyoneGuildData.RespectState.NOT_EXIST_GUILD)
						{
							CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string comment, ref string button0, ref string button1, ref string button2) =>
								{
									// The formatter runs when the dialog opens and fills three
									// slots: guild name, then the player's respect count and its
									// maximum, read after UpdatePlayerDataFromJson has refreshed
									// them.
									comment = string.Format(comment, userData.GuildName, GameContext.instance.mPlayerData.GuildRespectNum, GameContext.instance.mPlayerData.MaxRespectNum);
								});

							CommonDialog.GetInstance().Show(67);
							mMode.Set(STATE.STATE_SHOW);
						}
						else
						{
							CommonDialog.GetInstance().SetButton0_CallBack(() =>
							{
								mMode.Set(STATE.STATE_SHOW);
								return -1;
							});
							CommonDialog.ShowDialog(103);
						}
					}
				}
			}

			return true;
		});



		ServerManager.GetInstance().Request(server);
	}
	#endregion

	#region //=================== STATE_RESPECT_END_SEND
	/// <summary>
	/// Sends the un-respect request; on success it refreshes the plate and player data and shows
	/// dialog 69 with the guild name.
	/// </summary>
	void STATE_RESPECT_END_SEND_Init()
	{
		Hashtable Json = new Hashtable();
		AnyoneGuildPacket packet = new AnyoneGuildPacket(GameContext.instance.mSession);
		packet.SetGuildId(guild_id);
		JsonConverter.ToJsonFiled(packet, ref Json);
		Json = SessionData.SetMasterVersion(Json);
		string send_data = NetworkSecurity.JsonEncode(Json, Ralnezo.Security.Mode.X_OR);

		ServerModule server = new ServerModule("guildAnyoneProfileRespectEnd/" + send_data);
		server.SetCallBackOnLoadEnd((m) =>
		{
			ServerModule module = m as ServerModule;

			if (module != null)
			{
				if (module.Request.exception != null ||	!ServerModule.isSuccess(module))
				{
                    CommonDialog.GetInstance().SetButton0_CallBack(() =>
					{
						CommonDialog.GetInstance().SetNextCallBack(() =>
						{
							ServerManager.GetInstance().Request(m);
						});
						return -1;
					}
					);
					CommonDialog.GetInstance().SetButton1_CallBack(() =>
					{
						CommonDialog.GetInstance().SetNextCallBack(() =>
						{
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					}
					);
					CommonDialog.GetInstance().Show(1);
                    mMode.Set(STATE.STATE_NETWORK_ERROR);
				}
				else // ok
				{
					string _result = module.Request.response.Text;
					AppDebug.Log(_result);
					string json_str = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, _result);
					AppDebug.Log(json_str);
					Hashtable Get_Json = Dorbetor.NewJSON.JsonDecode(json_str) as Hashtable;
					userData = new AnyoneGuildData(GameContext.instance.mSession);
					AnyoneGuildData.ConvertFromJson(ref userData, Get_Json);
					setGuildData(userData);

					// 設定した回数を更新
					GameContext.instance.UpdatePlayerDataFromJson(Get_Json);

					// When the guild no longer exists no result dialog is shown here; setGuildData
					// has already switched to STATE_CLOSE.
					if (userData.RespectStatus != AnyoneGuildData.RespectState.NOT_EXIST_GUILD)
					{
						CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string comment, ref string button0, ref string button1, ref string button2) =>
						{
							comment = string.Format(comment, userData.GuildName);
						});

						CommonDialog.GetInstance().Show(69);
						mMode.Set(STATE.STATE_SHOW);
					}
					
				}
			}

			return true;
		});



		ServerManager.GetInstance().Request(server);
	}
    #endregion

    #region //=================== STATE_CAMPA_SEND
	/// <summary>
	/// Sends the GP donation with campa_gp; the player data, including the GP total shown in the
	/// result, is updated from the response.
	/// </summary>
	void STATE_CAMPA_SEND_Init()
	{
		Hashtable Json = new Hashtable();
		AnyoneGuildCampaPacket  packet = new AnyoneGuildCampaPacket (GameContext.instance.mSession);      
		packet.SetGuildId(guild_id);
        packet.SetCampa(campa_gp);
		JsonConverter.ToJsonFiled(packet, ref Json);
		Json = SessionData.SetMasterVersion(Json);
		string send_data = NetworkSecurity.JsonEncode(Json, Ralnezo.Security.Mode.X_OR);

		ServerModule server = new ServerModule("guildAnyoneProfileCampa/" + send_data);
		server.SetCallBackOnLoadEnd((m) =>
		{
			ServerModule module = m as ServerModule;

			if (module != null)
			{
				if (module.Request.exception != null ||
					!ServerModule.isSuccess(module))
				{
                    CommonDialog.GetInstance().SetButton0_CallBack(() =>
					{
						CommonDialog.GetInstance().SetNextCallBack(() =>
						{
							ServerManager.GetInstance().Request(m);
						});
						return -1;
					}
					);
					CommonDialog.GetInstance().SetButton1_CallBack(() =>
					{
						CommonDialog.GetInstance().SetNextCallBack(() =>
						{
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					}
					);
					CommonDialog.GetInstance().Show(1);
                    mMode.Set(STATE.STATE_NETWORK_ERROR);
				}
				else // ok
				{
					string _result = module.Request.response.Text;
					AppDebug.Log(_result);
					string json_str = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, _result);
					AppDebug.Log(json_str);
					Hashtable Get_Json = Dorbetor.NewJSON.JsonDecode(json_str) as Hashtable;
					GameContext.instance.UpdatePlayerDataFromJson(Get_Json);

					// A non-empty "respect_status" in the response takes the missing-guild dialog;
					// otherwise dialog 154 shows guild name, donated GP and the remaining GP.
					if (Get_Json.Contains("respect_status") && !string.IsNullOrEmpty(Get_Json["respect_status"].ToString()))
					{
						CommonDialog.GetInstance().Show(103);
					}
					else
					{
						CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string comment, ref string button0, ref string button1, ref string button2) =>
						{
							int now_gp = GameContext.instance.mPlayerData.Gp;
							comment = string.Format(comment, userData.GuildName, campa_gp.ToString(), now_gp.ToString());
						});

						CommonDialog.GetInstance().Show(154);

					}


					// Both outcomes return to STATE_SHOW.
					mMode.Set(STATE.STATE_SHOW);
				}
			}

			return true;
		});



		ServerManager.GetInstance().Request(server);
	}
	#endregion

	/// <summary>
	/// プロフィールプレートを表示
	/// </summary>
	public void ShowFromPlyerProfile(string _guild_id, string now_player_public_id)
	{
		// Stored before Show is called, so it is kept even when Show ignores the request because
		// the plate is busy.
		backup_public_id = now_player_public_id;

		Show(_guild_id);
	}

	public void Show(string _guild_id)
	{
		// Requests made in any state other than STATE_WAIT or STATE_INIT are dropped, so a second
		// Show while the plate is loading or open does nothing.
		if (mMode.EnumMode == STATE.STATE_WAIT ||
			mMode.EnumMode == STATE.STATE_INIT)
		{
			guild_id = _guild_id;
			mMode.Set(STATE.STATE_GET_DATA);
		}
	}

	/// <summary>
	/// プロフィールプレートを閉じる
	/// </summary>
	private void Close()
	{
		mMode.Set(STATE.STATE_CLOSE);
	}

	/// <summary>
	/// 強制的に閉じる
	/// </summary>
	public void ForceClose()
	{
		Close();
	}

	public void RespectButtonClick()
	{
		// In greeting mode the button skips every respect check and opens the greeting dialog
		// addressed to the guild head's public id.
		if (disable_respect_button == true)
		{
			Greeting.GreetingListPanelController.OpenSendGreetingDialog(userData.PublicId);
			return;
		}

		// Confirmation dialogs are used for ENABLE_RESPECT and ALREADY_RESPECT, whose button 1
		// enters the matching send state; the limit and missing-guild statuses only show an
		// information dialog.
		switch (userData.RespectStatus)
		{
			case AnyoneGuildData.RespectState.NOT_EXIST_GUILD:
				CommonDialog.GetInstance().Show(103);
				break;
			case AnyoneGuildData.RespectState.RESPECT_MAX_GUILD_LIMIT:
				CommonDialog.GetInstance().Show(202);
				break;
			case AnyoneGuildData.RespectState.RESPECT_MAX_MINE_LIMNIT:
				CommonDialog.GetInstance().Show(144);
				break;
			case AnyoneGuildData.RespectState.ENABLE_RESPECT:
				{
                    CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string comment, ref string button0, ref string button1, ref string button2) =>
                    {
                        comment = string.Format(comment, userData.GuildName);
                    });

					CommonDialog.GetInstance().SetButton1_CallBack(() =>
					{
						mMode.Set(STATE.STATE_RESPECT_START_SEND);
						return -1;
					}
					);
                    CommonDialog.GetInstance().Show(66);
                }
				break;
			case AnyoneGuildData.RespectState.ALREADY_RESPECT:
				{
                    CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string comment, ref string button0, ref string button1, ref string button2) =>
                    {
                       comment = string.Format(comment, userData.GuildName);
                    });
					CommonDialog.GetInstance().SetButton1_CallBack(() =>
					{
						mMode.Set(STATE.STATE_RESPECT_END_SEND);
						return -1;
					}
					);
                    CommonDialog.GetInstance().Show(68);
                }
				break;
			// The button is already hidden by setGuildData for this status, so a click does
			// nothing.
			case AnyoneGuildData.RespectState.SAME_GUILD_AND_HEAD:
				break;
		}
	}

	/// <summary>
	/// Donation dialog with two fixed amounts: button 0 gives 1000 GP and button 1 gives 10000 GP,
	/// and each sets campa_gp before entering STATE_CAMPA_SEND.
	/// </summary>
	public void CampaButtonClick()
	{
		CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string comment, ref string button0, ref string button1, ref string button2) =>
		{
			int now_gp = GameContext.instance.mPlayerData.Gp;
			comment = string.Format(comment, userData.GuildName, now_gp.ToString());
			// Each button is disabled when the player holds less GP than its amount; for example
			// with 5000 GP button 1 is disabled and button 0 stays enabled.
			if (now_gp < 10000)
			{
				CommonDialog.GetInstance().EnableButton1(false);
			}
			if (now_gp < 1000)
			{
				CommonDialog.GetInstance().EnableButton0(false);
			}
		});
		CommonDialog.GetInstance().SetButton0_CallBack(() =>
		{
			campa_gp = 1000;
			mMode.Set(STATE.STATE_CAMPA_SEND);
			return -1;
		}
		);

		CommonDialog.GetInstance().SetButton1_CallBack(() =>
		{
			campa_gp = 10000;
			mMode.Set(STATE.STATE_CAMPA_SEND);
			return -1;
		}
		);
		CommonDialog.GetInstance().Show(153);

	}

	// -------------------------------------------------------
	// setGuildData
	public void setGuildData(AnyoneGuildData data)
	{
		// The button is shown by default and hidden only for SAME_GUILD_AND_HEAD; the label comes
		// from the text database according to the respect status.
		respectButton.gameObject.SetActive(true);
		switch (data.RespectStatus)
		{
			case AnyoneGuildData.RespectState.ENABLE_RESPECT:
			case AnyoneGuildData.RespectState.RESPECT_MAX_MINE_LIMNIT:
			case AnyoneGuildData.RespectState.RESPECT_MAX_GUILD_LIMIT:
				{
					// テキスト取得。
					var text = MonoBehaviourSingleton<TextManager>.GetInstance().DB.GetTextData("GUILD", "GUILD_0254");
					respectLabel.text = text.Texts;
				}
				break;
			case AnyoneGuildData.RespectState.ALREADY_RESPECT:
				{
					var text = MonoBehaviourSingleton<TextManager>.GetInstance().DB.GetTextData("GUILD", "GUILD_0260");
					respectLabel.text = text.Texts;
					
				}
				break;
			case AnyoneGuildData.RespectState.SAME_GUILD_AND_HEAD:
				respectButton.gameObject.SetActive(false);
				break;
			// A missing guild shows dialog 103 and closes the plate without filling the labels or
			// starting the image loads.
			case AnyoneGuildData.RespectState.NOT_EXIST_GUILD:
				CommonDialog.GetInstance().Show(103);
				mMode.Set(STATE.STATE_CLOSE);
				return;
		}

		guildNameLabel.text = data.GuildName;
		// Respect count text, e.g. 12 followers gives "12人にリスペクトされています。".
		guildFollwerNumLabel.text = string.Format("{0}人にリスペクトされています。", data.GuildFollwerNum.ToString());
		guildMemberNumLabel.text = data.GuildMemberNum.ToString() + "/" + data.GuildMemberMax.ToString();
		rankNameLabel.text = data.GuildRankName;
		rankBg.color = UserAccountData.UserGuildData.GetGuildRankColor(data.GuildRank);
		guildActiveStateLabel.text = data.GuildActiveStateStr;
		guildHeadNameLabel.text = data.Name;
		guildCommnetLabel.text = data.GuildComment;
		// Starts both image loads; Update applies the textures when they finish, and a new call
		// replaces the references to any loads still pending.
		image_loader = _Card.CardData.GetSmallCardAssetLoader(data.LeaderImage);
		AssetBundleManager.LoadStart<Texture2D>(image_loader);
		title_image_loader = GuildEmblem.GetEmblemAssetLoader(data.GuildEmblemId);
		AssetBundleManager.LoadStart<Texture2D>(title_image_loader);

		visibleRoot.SetActive(true);
		respectButton.isEnabled = true;

		// Greeting mode overrides the status choice above, showing the button again even for
		// SAME_GUILD_AND_HEAD and replacing its label.
		if (disable_respect_button == true)
		{
			respectButton.gameObject.SetActive(true);
			respectLabel.text = "ヘッドに挨拶する";
		}
		
	}

// -------------------------------------------------------
	public void Backtap()
	{

		// Back taps are ignored while loading, sending, opening or closing.
		if (mMode.EnumMode == STATE.STATE_SHOW)
		{
			Close();
		}
	}

	/// <summary>
	/// Called when a tween finishes: the open animation leads to STATE_SHOW and the close animation
	/// to STATE_WAIT; in any other state the call has no effect.
	/// </summary>
	public void OpenAnimEnd()
	{
		if (mMode.Get() == (int)STATE.STATE_OPEN)
		{
			mMode.Set(STATE.STATE_SHOW);
		}
		else if (mMode.Get() == (int)STATE.STATE_CLOSE)
		{
			mMode.Set(STATE.STATE_WAIT);
		}
	}
	
	/// <summary>
	/// 閉じた後のコールバックを設定。
	/// </summary>
	public void SetClosedCallBack(ClosedFunction cd)
	{
		closedfunc = cd;
	}

	/// <summary>
	/// Turns on greeting mode for the next plate; it is read when setGuildData and
	/// RespectButtonClick run and is cleared on close.
	/// </summary>
	public void SetDiableRespectButton()
	{
		disable_respect_button = true;
	
	}
}
