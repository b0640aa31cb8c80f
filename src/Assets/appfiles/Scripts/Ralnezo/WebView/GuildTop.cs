/*
 * Opens an in-game web view for the guild top page and maps the page's script calls onto native
 * panels and profile popups. InitWeb, run from Start, builds the URL from the base URL, post_url
 * and the encoded session, then registers one handler per script call name. Navigation handlers
 * set a state and raise mCloseWeb. Update then runs EndWeb, which unregisters those names and
 * destroys the view, before mMode.Proc runs. Profile handlers keep the view alive but hide it
 * until the popup closes, and user data sent by the page is stored as a string and applied on the
 * next Update.
 */
using UnityEngine;
using System;
using System.Collections;
using Dorbetor;
using Ralnezo;

public class GuildTop : MonoBehaviour 
{
	private bool mInitWeb;
	private bool mCloseWeb;
	/// <summary>
	/// Path placed between the server base URL and the encoded session parameters.
	/// </summary>
	public string post_url = string.Empty;
	/// <summary>
	/// The height is added to the main panel's screenSize before conversion; a screenSize of 200
	/// gives 1180 before convertRect.
	/// </summary>
	public Rect window_size = new Rect(0.0f, 0.0f, 640.0f, 980.0f);
	private Rect w;
	/// <summary>
	/// Written by updateUserData and consumed, then cleared, by UpdateUserdataConvert.
	/// </summary>
	private string update_user_data_str;
	/// <summary>
	/// Set by the profile handlers and cleared once the matching state's init has used it.
	/// </summary>
	private string profile_public_id;
	private string profile_team_id;

	private enum STATE
	{
		/// <summary>
		/// STATE_WEB is the resting state while the page is shown; each other state is entered from
		/// one script call.
		/// </summary>
		STATE_WEB,
		STATE_CREATE_GUILD_INPUT,
		STATE_GUILD_BOARD,
		STATE_GUILD_SEARCH,
		STATE_GUILD_MEMBER_INVITATION,
		STATE_GUILD_MEMBER_INVITATION_CONFIRM,
		STATE_GUILD_MEMBER_INVITATION_HISTORY,
		STATE_GUILD_RESETTING,
		STATE_GUILD_TO_BATTLE,
		STATE_GUILD_SHOW_PLAYER_PROFILE,
		STATE_GUILD_SHOW_GUILD_PROFILE,
	};
	private Util.Mode<GuildTop, STATE> mMode;
	// Use this for initialization
	void Start () 
	{
		mMode = new Util.Mode<GuildTop, STATE> (this);
		InitWeb ();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Order matters: deferred user data is applied first, then the view is torn down if a
		// handler asked to close, then the state machine runs.
		UpdateUserdataConvert ();
		EndWeb ();
		mMode.Proc ();
	}

	void OnDestroy()
	{
		// Forces EndWeb to tear down the view even when the page never called a closing function.
		if (mCloseWeb == false)
		{
			mCloseWeb = true;
		}
		AppDebug.Log("GuildTop Destroy:" + mCloseWeb.ToString());
		EndWeb ();
	}

	void STATE_CREATE_GUILD_INPUT_Init ()
	{
		// チーム名入力
		GameContext.instance.getMainScreenScript ().mPanelHolderScript.jumpPanel (PanelState._Stat._GuildCreate);
	}
	void STATE_GUILD_BOARD_Init ()
	{
		GameContext.instance.getMainScreenScript ().mPanelHolderScript.jumpPanel (PanelState._Stat._GuildBoard);
	}
	void STATE_GUILD_SEARCH_Init ()
	{
		GameContext.instance.getMainScreenScript ().mPanelHolderScript.jumpPanel (PanelState._Stat._RespectGuildSearch);
	}
	void STATE_GUILD_MEMBER_INVITATION_Init ()
	{
		GameContext.instance.getMainScreenScript ().mPanelHolderScript.jumpPanel (PanelState._Stat._GuildMemberInvitation);
	}
	void STATE_GUILD_MEMBER_INVITATION_CONFIRM_Init ()
	{
		GameContext.instance.getMainScreenScript ().mPanelHolderScript.jumpPanel (PanelState._Stat._GuildMemberInvitationConfirm);
	}
	void STATE_GUILD_MEMBER_INVITATION_HISTORY_Init ()
	{
		GameContext.instance.getMainScreenScript ().mPanelHolderScript.jumpPanel (PanelState._Stat._GuildMemberInvitationHistory);
	}
	void STATE_GUILD_RESETTING_Init ()
	{
		GameContext.instance.getMainScreenScript ().mPanelHolderScript.jumpPanel (PanelState._Stat._GuildResetting);
	}
	void STATE_GUILD_TO_BATTLE_Init ()
	{
		GameContext.instance.getMainScreenScript ().mPanelHolderScript.jumpPanel (PanelState._Stat._Battle);
	}
	void STATE_GUILD_SHOW_PLAYER_PROFILE_Init ()
	{
		// With an id, the web view is hidden behind the popup and reappears in STATE_WEB when the
		// popup closes; without one, the state returns to STATE_WEB at once.
		if (profile_public_id != null)
		{
			WebGUI.visible (false);
			AnyoneProfileFloatPanel.GetInstance().SetClosedCallBack(new AnyoneProfileFloatPanel.ClosedFunction(()=>{
				mMode.Set(STATE.STATE_WEB);
				WebGUI.visible (true);
			}));
	        AnyoneProfileFloatPanel.GetInstance().SetPublicId(profile_public_id);
	        AnyoneProfileFloatPanel.GetInstance().Show();
	    }
		else
		{
			mMode.Set(STATE.STATE_WEB);
			WebGUI.visible (true);
		}
		// Cleared so that a later request needs a fresh id from the page.
		profile_public_id = null;
	}
	void STATE_GUILD_SHOW_PLAYER_PROFILE_Term ()
	{
	}
	void STATE_GUILD_SHOW_GUILD_PROFILE_Init ()
	{
		if (profile_team_id != null)
		{
			WebGUI.visible (false);
			GuildProfile.GetInstance().SetClosedCallBack(new GuildProfile.ClosedFunction(()=>{
				mMode.Set(STATE.STATE_WEB);
				WebGUI.visible (true);
			}));
		    GuildProfile.GetInstance().Show(profile_team_id);
		}
		else
		{
			mMode.Set(STATE.STATE_WEB);
			WebGUI.visible (true);
		}
		profile_team_id = null;
	}
	void STATE_GUILD_SHOW_GUILD_PROFILE_Term ()
	{
	}

	void InitWeb()
	{
		// Prevents a second view from being created; EndWeb resets the flag.
		if (mInitWeb == true)
		{
			return;
		}
		Hashtable ht = new Hashtable ();
		JsonConverter.ToJsonFiled (GameContext.instance.mSession, ref ht);
		ht = SessionData.SetMasterVersion(ht);
		string param = NetworkSecurity.JsonEncode (ht, Security.Mode.X_OR);

		float height = GameContext.instance.mMainPanel.screenSize;
		string url = MonoBehaviourSingleton<ServerManager>.GetInstance ().BaseUrl + post_url + param;
		AppDebug.Log (url);
		w = new Rect (window_size.x, window_size.y, window_size.width, height + window_size.height);
		AppDebug.Log (w.ToString());
		w = GameContext.instance.convertRect (w);
		AppDebug.Log (w.ToString());
		// Every name registered below is removed again in EndWeb.
		WebGUI.Init (url, w);
		WebGUI.addFunction ("windowClose", windowClose);
		WebGUI.addFunction ("createGuildTop", createGuildTop);
		WebGUI.addFunction ("guildBoard", guildBoard);
		WebGUI.addFunction ("guildSearch", guildSearch);
		WebGUI.addFunction ("guildMemberInvitation", guildMemberInvitation);
		WebGUI.addFunction ("guildMemberInvitationConfirm", guildMemberInvitationConfirm);
		WebGUI.addFunction ("guildMemberInvitationHistory", guildMemberInvitationHistory);
		WebGUI.addFunction ("guildResetting", guildResetting);
		WebGUI.addFunction ("guildToBattle", guildToBattle);
		WebGUI.addFunction ("updateUserData", updateUserData);
		WebGUI.addFunction ("showPlayerProfile", showPlayerProfile);
		WebGUI.addFunction ("showGuildProfile", showGuildProfile);
		WebGUI.addFunction ("jumpHelp", jumpHelp);
		WebGUI.addFunction ("log", log);
		mInitWeb = true;
		mMode.Set (STATE.STATE_WEB);
	}

	void EndWeb()
	{
		// Tears down only a view that exists and has been asked to close; resetting mCloseWeb
		// makes it run once.
		if ((mInitWeb == true) && (mCloseWeb == true))
		{
			AppDebug.Log("GuildTop Destroy:" + mCloseWeb.ToString());
			// Shows the view before destroying it, which undoes the hiding done by the profile
			// states.
			WebGUI.visible (true);
			mCloseWeb = false;
			WebGUI.delFunction ("windowClose");
			WebGUI.delFunction ("createGuildTop");
			WebGUI.delFunction ("guildBoard");
			WebGUI.delFunction ("guildSearch");
			WebGUI.delFunction ("guildMemberInvitation");
			WebGUI.delFunction ("guildMemberInvitationConfirm");
			WebGUI.delFunction ("guildMemberInvitationHistory");
			WebGUI.delFunction ("guildResetting");
			WebGUI.delFunction ("guildToBattle");
			WebGUI.delFunction ("showPlayerProfile");
			WebGUI.delFunction ("showGuildProfile");
			WebGUI.delFunction ("updateUserData");
			WebGUI.delFunction ("jumpHelp");
			WebGUI.delFunction ("log");
			WebGUI.Destroy ();
			mInitWeb = false;
		}
	}

	Hashtable windowClose(ArrayList args)
	{
		// Handlers run from web view callbacks and only set flags; the teardown happens in the
		// next Update.
		mCloseWeb = true;
		return null;
	}

	Hashtable createGuildTop(ArrayList args)
	{
		// Because mCloseWeb is set too, the next Update destroys the view and then runs the state
		// that jumps to the panel.
		mMode.Set (STATE.STATE_CREATE_GUILD_INPUT);
		mCloseWeb = true;
		return null;
	}

	Hashtable guildBoard(ArrayList args)
	{
		mMode.Set (STATE.STATE_GUILD_BOARD);
		mCloseWeb = true;
		return null;
	}

	Hashtable guildSearch(ArrayList args)
	{
		mMode.Set (STATE.STATE_GUILD_SEARCH);
		mCloseWeb = true;
		return null;
	}

	Hashtable guildMemberInvitation(ArrayList args)
	{
		mMode.Set (STATE.STATE_GUILD_MEMBER_INVITATION);
		mCloseWeb = true;
		return null;
	}

	Hashtable guildMemberInvitationConfirm(ArrayList args)
	{
		mMode.Set (STATE.STATE_GUILD_MEMBER_INVITATION_CONFIRM);
		mCloseWeb = true;
		return null;
	}

	Hashtable guildMemberInvitationHistory(ArrayList args)
	{
		mMode.Set (STATE.STATE_GUILD_MEMBER_INVITATION_HISTORY);
		mCloseWeb = true;
		return null;
	}

	Hashtable guildResetting(ArrayList args)
	{
		mMode.Set (STATE.STATE_GUILD_RESETTING);
		mCloseWeb = true;
		return null;
	}

	Hashtable guildToBattle(ArrayList args)
	{
		mMode.Set (STATE.STATE_GUILD_TO_BATTLE);
		mCloseWeb = true;
		return null;
	}
	
	Hashtable updateUserData(ArrayList args)
	{
		
		if (args.Count > 0) 
		{
			string str = args [0] as string;
			if (!string.IsNullOrEmpty(str))
			{
				// Keeps only the last non-empty payload; decoding waits for UpdateUserdataConvert.
				update_user_data_str = str;
			}
		}
		return null;
	}

	Hashtable log(ArrayList args)
	{
		
		if (args.Count > 0) 
		{
			string log = args [0] as string;
			if (log != null)
			{
				AppDebug.Log(log);
			}
		}
		return null;
	}

	Hashtable jumpHelp(ArrayList args)
	{
		// Saves the current panel as guide_back_status before jumping to help; the view is not
		// flagged to close here.
		GameContext.instance.guide_back_status = GameContext.instance.getMainScreenScript().getStat();
		GameContext.instance.getMainScreenScript ().jumpPanel (PanelState._Stat._GuideHelp);
		return null;
	}

	Hashtable showPlayerProfile(ArrayList args)
	{
		if (args.Count > 0) 
		{
			string arg = args [0] as string;
			if (!string.IsNullOrEmpty(arg))
			{
				// The argument is X_OR-encrypted JSON; without a "public_id" key nothing happens,
				// and mCloseWeb stays unset, so the view survives behind the popup.
				string str = Security.decrypt(Security.Mode.X_OR, arg, null);
				Hashtable hash = Dorbetor.NewJSON.JsonDecode(str) as Hashtable;
				if (hash.Contains("public_id"))
				{
					profile_public_id = hash["public_id"].ToString();
					mMode.Set (STATE.STATE_GUILD_SHOW_PLAYER_PROFILE);
				}
			}
		}
		return null;
	}

	Hashtable showGuildProfile(ArrayList args)
	{
		if (args.Count > 0) 
		{
			string arg = args [0] as string;
			if (!string.IsNullOrEmpty(arg))
			{
				// Same decoding as showPlayerProfile, keyed on "team_id".
				string str = Security.decrypt(Security.Mode.X_OR, arg, null);
				Hashtable hash = Dorbetor.NewJSON.JsonDecode(str) as Hashtable;
				if (hash.Contains("team_id"))
				{
					profile_team_id = hash["team_id"].ToString();
					mMode.Set (STATE.STATE_GUILD_SHOW_GUILD_PROFILE);
				}
			}
		}
		return null;
	}

	private void UpdateUserdataConvert()
	{
		if (update_user_data_str != null)
		{
			// Failures while decrypting or applying the data are only logged.
			try
			{
				AppDebug.Log(update_user_data_str);
				string str = Security.decrypt(Security.Mode.X_OR, update_user_data_str, null);
				Hashtable hash = Dorbetor.NewJSON.JsonDecode(str) as Hashtable;
				GameContext.instance.UpdatePlayerDataFromJson(hash);
				BackGroundReport.isMenuBadgeNum(ref GameContext.instance.mMenuBadgeNum, hash);
			}
			catch(Exception e)
			{
				AppDebug.LogError(e.Message);
			}
			// Cleared even after a failure, so a bad payload is not retried every frame.
			update_user_data_str = null;
		}
	}
}
