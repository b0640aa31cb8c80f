using System;
using System.Collections;

/// <summary>
/// Hosts the event notice web view. Pages call back into the registered functions, and the mode
/// switches between the web view and native profile or story screens.
/// </summary>
public class EventWebBaseScript : UnityEngine.MonoBehaviour
{
	protected string profile_public_id = null;
	// 重複インスタンス回避ロジック：プロフィール画面表示用
	protected string profile_team_id = null;
	// 重複インスタンス回避ロジック：ギルドプロフィール画面表示用

	protected int current_innterrupt_scene_index;
	/// <summary>
	/// Scenes play in array order. current_innterrupt_scene_index skips entries whose Enable is
	/// false.
	/// </summary>
	protected ReportData.InterruptScene[] innterruptScenes = null;
	protected AssetBundleManager.AssetBundleLoading current_innterrupt_load = null;
	protected AssetBundleManager.AssetBundleLoading innterrupt_pre_load = null;
	protected InterruptedSceneControl current_innterrupt_scene = null;
	
	/// <summary>
	/// Each state has Init and Term methods named after it; STATE_STORY also has a Proc method.
	/// </summary>
	protected enum STATE
	{
		STATE_WEB,
		STATE_GUILD_SHOW_PLAYER_PROFILE,
		STATE_GUILD_SHOW_GUILD_PROFILE,
		STATE_STORY,
	}
	
	private Util.Mode<EventWebBaseScript, STATE> mMode;

	/// <summary>
	/// The encoded session string is appended to the path unescaped. Subclasses can override this
	/// to point at a different page.
	/// </summary>
	protected virtual string getPageUrl(string data)
	{
        string baseUrl = MonoBehaviourSingleton<ServerManager>.GetInstance().BaseUrl;
        string url = baseUrl + "event/notice/" + data;
		return url;
	}

	// 初期化
	protected virtual void Start ()
	{
		// The mode must exist before the WebGUI callbacks are registered, because every callback
		// calls mMode.Set.
		mMode = new Util.Mode<EventWebBaseScript, STATE>(this);
		mMode.Set(STATE.STATE_WEB);


		float screenSize = GameContext.instance.mMainPanel.screenSize;

		// The rect is in 640-wide layout units, 138 down from the top and screenSize - 60 tall.
		// convertRect maps it to the real screen.
		UnityEngine.Rect webRect = new UnityEngine.Rect(0.0f, 138.0f, 640.0f, screenSize - 60.0f);
		webRect = GameContext.instance.convertRect(webRect);
		
		// Session fields plus the master version are serialized, then XOR-encoded, and passed to
		// the page as part of the URL.
		Hashtable hash_session = new Hashtable();
        JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref hash_session);
        hash_session = SessionData.SetMasterVersion(hash_session);
		
		string hashString = NetworkSecurity.JsonEncode(hash_session, Ralnezo.Security.Mode.X_OR);
		
		string url = this.getPageUrl(hashString);
		AppDebug.Log(url);
		WebGUI.setScroll( false );
		WebGUI.Init(url, webRect);

		// Every name registered here must also be removed in OnDestroy, before WebGUI.Destroy.
		WebGUI.addFunction ("updateUserData", updateUserData);
		WebGUI.addFunction("showPlayerProfile", showPlayerProfile);
		WebGUI.addFunction("showGuildProfile", showGuildProfile);
		WebGUI.addFunction("jumpMenu", jumpMenu);
		WebGUI.addFunction("eventStory", eventStory);
		
		WebGUI.addFunction ("log", log);
	}
	
	protected virtual void Update()
	{
		mMode.Proc();
	}
	
	/// <summary>
	/// Visibility and scroll are reset so a later web view starts from the same settings.
	/// </summary>
	protected virtual void OnDestroy()
	{
		WebGUI.setScroll( false );
		WebGUI.visible( true );
		
		WebGUI.delFunction ("showPlayerProfile");
		WebGUI.delFunction ("showGuildProfile");
		WebGUI.delFunction ("jumpMenu");
		WebGUI.delFunction ("updateUserData");
		WebGUI.delFunction ("eventStory");
		WebGUI.delFunction ("log");
		WebGUI.Destroy();
		// A story scene still running when this is destroyed would otherwise stay in the scene.
		if(current_innterrupt_scene != null)
		{
			UnityEngine.GameObject.Destroy(current_innterrupt_scene.gameObject);
			current_innterrupt_scene = null;
		}
	}
	
	private void STATE_WEB_Init()
	{
		WebGUI.visible( true );
	}
	
	/// <summary>
	/// The web view is hidden in every other state so native panels and story scenes appear in
	/// front of it.
	/// </summary>
	private void STATE_WEB_Term()
	{
		WebGUI.visible( false );
	}

	/// <summary>
	/// Consumes profile_public_id: it is cleared after use. A null id goes straight back to
	/// STATE_WEB.
	/// </summary>
	protected void STATE_GUILD_SHOW_PLAYER_PROFILE_Init()
	{
		if( profile_public_id != null )
		{
			// Closing the panel is the only way back to the web view from this state.
			AnyoneProfileFloatPanel.GetInstance().SetClosedCallBack( delegate
			{
				mMode.Set( STATE.STATE_WEB );
			} );
			
			AnyoneProfileFloatPanel.GetInstance().SetPublicId( profile_public_id );
			AnyoneProfileFloatPanel.GetInstance().Show();
		}
		else
		{
			mMode.Set( STATE.STATE_WEB );
		}
		
		profile_public_id = null;
	}
	
	protected void STATE_GUILD_SHOW_PLAYER_PROFILE_Term()
	{
	}

	/// <summary>
	/// Same consume-and-clear rule as the player profile, using profile_team_id.
	/// </summary>
	protected void STATE_GUILD_SHOW_GUILD_PROFILE_Init()
	{
		if( profile_team_id != null )
		{
			GuildProfile.GetInstance().SetClosedCallBack( delegate
			{
				mMode.Set( STATE.STATE_WEB );
			} );
			GuildProfile.GetInstance().Show(profile_team_id);
		}
		else
		{
			mMode.Set( STATE.STATE_WEB );
		}
		
		profile_team_id = null;
	}
	
	protected void STATE_GUILD_SHOW_GUILD_PROFILE_Term()
	{
	}

	/// <summary>
	/// Starts at current_innterrupt_scene_index and skips disabled entries. Running past the end
	/// returns to STATE_WEB. Starts loading the current scene and builds a handle for the next one.
	/// </summary>
	protected void STATE_STORY_Init()
	{
		if(innterruptScenes == null){
			mMode.Set(STATE.STATE_WEB);
			return;
		}
		ReportData.InterruptScene is_current =  null;
		while(true)
		{
			if(current_innterrupt_scene_index >= innterruptScenes.Length)
			{
				mMode.Set(STATE.STATE_WEB);
				return;
			}
			is_current = innterruptScenes[current_innterrupt_scene_index];
			if(!is_current.Enable)
			{
				current_innterrupt_scene_index++;
			}else{
				break;
			}
		}
		string ab = is_current.AssetBundleName;
		string prefab = is_current.SceneName;
		current_innterrupt_load = new AssetBundleManager.AssetBundleLoading(ab, prefab, AssetBundleManager.DataType.GENUIN);
		AssetBundleManager.LoadStart<UnityEngine.GameObject>(current_innterrupt_load);
		// A handle left from a previous scene is dropped so only the next entry is tracked.
		innterrupt_pre_load = null;
		if(current_innterrupt_scene_index + 1 < innterruptScenes.Length)
		{
			is_current = innterruptScenes[current_innterrupt_scene_index + 1];
			ab = is_current.AssetBundleName;
			prefab = is_current.SceneName;
			innterrupt_pre_load = new AssetBundleManager.AssetBundleLoading(ab, prefab, AssetBundleManager.DataType.GENUIN);
		}
	}

	/// <summary>
	/// A finished scene is destroyed and the index advanced; a failed load skips that entry. Either
	/// way Init is re-entered to find the next scene.
	/// </summary>
	protected void STATE_STORY_Proc()
	{
		if(current_innterrupt_scene != null)
		{
			if(current_innterrupt_scene.IsEnd)
			{
				UnityEngine.GameObject.Destroy(current_innterrupt_scene.gameObject);
				current_innterrupt_scene = null;
				current_innterrupt_scene_index++;
				STATE_STORY_Init();
			}
		}else if(current_innterrupt_load != null){
			bool is_loaded = AssetBundleManager.IsLoaded(current_innterrupt_load);
			if(is_loaded)
			{
				UnityEngine.GameObject prefab = AssetBundleManager.GetObject<UnityEngine.GameObject>(current_innterrupt_load);
				MonoBehaviourSingleton<TextManager>.GetInstance().SetLabels( prefab );
				current_innterrupt_scene = prefab.GetComponent<InterruptedSceneControl>();
				if(current_innterrupt_scene != null)
				{
					current_innterrupt_scene.Initialized(innterruptScenes[current_innterrupt_scene_index].EndRequestUrl);
					string argJson = innterruptScenes[current_innterrupt_scene_index].ArgJson;
					if(argJson != string.Empty){
						current_innterrupt_scene.setArgJson(argJson);
					}
					AssetBundleManager.Release(current_innterrupt_load);
					current_innterrupt_load = null;
				}
			}else if(current_innterrupt_load.isError)
			{
				AssetBundleManager.Release(current_innterrupt_load);
				current_innterrupt_load = null;
				current_innterrupt_scene_index++;
				STATE_STORY_Init();
			}
		}
		// The next scene's handle is released once it reports loaded. The scene itself is built
		// from current_innterrupt_load when its turn comes.
		if(innterrupt_pre_load != null)
		{
			bool is_loaded = AssetBundleManager.IsLoaded(innterrupt_pre_load);
			if(is_loaded)
			{
				AssetBundleManager.Release(innterrupt_pre_load);
				innterrupt_pre_load = null;
			}
		}
		
	}

	protected void STATE_STORY_Term()
	{
	}

	/// <summary>
	/// Page callbacks take XOR-encrypted JSON in args[0]. Missing or empty args and absent keys are
	/// ignored. All of them return null.
	/// </summary>
	private Hashtable showPlayerProfile( ArrayList args )
	{
		if( args.Count > 0 )
		{
			string json = args[0] as string;
			if( !string.IsNullOrEmpty( json ) )
			{
				string decrypted = Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, json, null );
				Hashtable data = Dorbetor.NewJSON.JsonDecode( decrypted ) as Hashtable;
				
				if (data.Contains("public_id"))
				{
					profile_public_id = data["public_id"].ToString();
					mMode.Set( STATE.STATE_GUILD_SHOW_PLAYER_PROFILE );
				}
			}
		}

		return null;
	}
	
	private Hashtable showGuildProfile( ArrayList args )
	{
		if( args.Count > 0 )
		{
			string json = args[0] as string;
			if( !string.IsNullOrEmpty( json ) )
			{
				string decrypted = Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, json, null );
				Hashtable data = Dorbetor.NewJSON.JsonDecode( decrypted ) as Hashtable;
				
				if (data.Contains("team_id"))
				{
					profile_team_id = data["team_id"].ToString();
					mMode.Set( STATE.STATE_GUILD_SHOW_GUILD_PROFILE );
				}
			}
		}
		
		return null;
	}
	
	private Hashtable jumpMenu( ArrayList args )
	{
		if( args.Count > 0 )
		{
            string json = args[0] as string;
            if (json != null)
            {
                json = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, json, null);

                //jsonからデータを取得して、ページ遷移を呼び出す
                if (json.Contains("jump_menu"))
                {
                    Hashtable data = Dorbetor.NewJSON.JsonDecode(json) as Hashtable;
                    string key = data["jump_menu"].ToString();

                    //MainMenu jump case key
                    if (key.Contains("http://") || key.Contains("https://"))
                    {
                        UnityEngine.Application.OpenURL(key);
                    }
                    else
                    {
                        PanelState._Stat menu = (PanelState._Stat)Enum.Parse(typeof(PanelState._Stat), key, true);
                        switch (menu)
                        {
                            default:
                                GameContext.instance.getMainScreenScript().jumpPanel(menu);
                                break;
                            // The quest category is set before jumpPanel so the event quest list
                            // opens, then the bottom Quest button is highlighted.
                            case PanelState._Stat._QuestEvent:
                                GameContext.instance.mQuestCategory = QuestDataList.Category.Special_Stage; //  クエストカテゴリーはイベントに設定
                                PanelButtonState wui = new PanelButtonState();
                                wui.mStat = PanelState._Stat._QuestEvent;
                                GameContext.instance.getMainScreenScript().jumpPanel(menu);
                                GameContext.instance.getMainScreenScript().onButtonSprite(PanelState._Stat._Quest);//下部クエストメニューへ
                                break;
                            case PanelState._Stat._BattlePlayerSelect:
                                GameContext.instance.mQuestCategory = QuestDataList.Category.Normal_Stage; //クエストカテゴリはノーマルに設定
                                PanelButtonState battle = new PanelButtonState();
                                battle.mStat = PanelState._Stat._BattlePlayerSelect;
                                GameContext.instance.getMainScreenScript().jumpPanel(menu);
                                GameContext.instance.getMainScreenScript().onButtonSprite(PanelState._Stat._Battle);//下部バトルメニューへ
                                break;
                        }

                    }
                }
            }
		}
		
		return null;
	}
	
	/// <summary>
	/// Applies a server response to system, player, deck, asset, ranking and battle data, all from
	/// the same decoded table.
	/// </summary>
	private Hashtable updateUserData( ArrayList args )
	{
		if( args.Count > 0 )
		{
			string json = args[0] as string;
			if( !string.IsNullOrEmpty( json ) )
			{
				string decrypted = Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, json, null );
				Hashtable data = Dorbetor.NewJSON.JsonDecode( decrypted ) as Hashtable;
				
				SystemInitData.ConvertFromJson(ref GameContext.instance.mSystemData, data);
				GameContext.instance.UpdatePlayerDataFromJson(data);
				GameContext.instance.UpdateDeckDataFromJson(data);
				GameContext.instance.UpdateAssetDataFromJson(data);
				GameContext.instance.UpdateBattleRankingCurrentTopFromJson(data);
				GameContext.instance.updateBattleSystemData( data );
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// The scene array is cloned and the index reset to 0 before entering STATE_STORY. Decode
	/// errors are logged, not thrown back to the page.
	/// </summary>
	private Hashtable eventStory( ArrayList args )
	{
		if( args.Count > 0 )
		{
			string interruptJson = args[0] as string;
			if (interruptJson != null)
			{
				try
				{
					string decrypted = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, interruptJson, null);
					AppDebug.Log(decrypted);
					Hashtable php = Dorbetor.NewJSON.JsonDecode(decrypted) as Hashtable;
					ReportData rep = new ReportData();
					if (ReportData.isInterruptScene(ref rep, php))
					{
						innterruptScenes =  rep._InterruptScenes.Clone() as ReportData.InterruptScene[];
						current_innterrupt_scene_index = 0;
						mMode.Set(STATE.STATE_STORY);
					}
				}catch(Exception e)
				{
					AppDebug.LogError(e.Message);
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// The text is logged as received, without decryption.
	/// </summary>
	private Hashtable log( ArrayList args )
	{
		if( args.Count > 0 )
		{
			string json = args[0] as string;
			if (json != null)
			{
				//デバッグログに表示する
				AppDebug.Log(json);
			}
		}
		return null;
	}
	
}
