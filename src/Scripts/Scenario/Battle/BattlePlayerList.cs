/*
 * Drives one opponent row in the battle list. It shows the opponent's name, level, region, grade
 * and guild, loads the leader card image, and on click either starts a battle or offers the shop.
 * mMode steps from NONE to LOAD_DATA while the image loads, then to WAIT, where labels, frame
 * sprite and buttons are turned on. SetUserData must supply the data before LOAD_DATA begins, or
 * the row hides itself.
 */
using UnityEngine;

public class BattlePlayerList : MonoBehaviour
{
	private enum IconState
	{
		Normal,
		Revenge,
		Help,
	}
	private enum STATE
	{
		STATE_NONE,
		STATE_LOAD_DATA,
		STATE_WAIT,
	}
	public PanelButtonScript jump_button;
	public UILabel nameLabel;
	public UILabel lvLabel;
	public UILabel locateLabel;
	public UILabel battle_gradeLabel;
	public UILabel guild_nameLabel;
	public UITexture leaderImage;
	public UISprite stateFrame;
	// 残り時間表示用
	public GameObject time_limit_root;
	public bool time_limit_show = false;
	public UILabel time_limit_label;
	// 有効表示/無効表示用
	public bool icon_show = true;

	public bool enableJump = true;
	// ランキング結果用フラグ
	public bool resulted = false;

	/*======================================================================*/
	BattleUserData user_data = null;
	/// <summary>
	/// Loader for the leader image. It is held only while LOAD_DATA waits and is released by
	/// STATE_LOAD_DATA_Term, or by OnDestroy if the object goes away first.
	/// </summary>
	private AssetBundleManager.AssetBundleLoading abls = null;
	/// <summary>
	/// The STATE_*_Init, _Proc and _Term methods are never called directly in this class; they are
	/// reached through this object, which Update advances every frame.
	/// </summary>
	Util.Mode<BattlePlayerList, STATE> mMode;

	/* UIマネージャの仕様 | 気を付けること
	 * -----------------------------------------------------------------
	 * UnityEditorでコンポーネントをONOFFできるように、
	 * Start() 関数でセットアップをすること。
	 * ------------------------------------------------------------------
	 */
	void Start ()
	{
		mMode = new Util.Mode<BattlePlayerList, STATE>(this);
		mMode.Set(STATE.STATE_NONE);
		// Kept hidden until STATE_WAIT_Init decides, through EnableSprite, whether it shows.
		time_limit_root.gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update ()
	{
		mMode.Proc();
	}

	void OnDestroy()
	{
		if (abls != null)
		{
			AssetBundleManager.Release(abls);
			abls = null;
		}
	}

	/* Private Method ========================================================== */
	private void EnableLable(bool enable)
	{
		nameLabel.enabled = enable;
		lvLabel.enabled = enable;
		locateLabel.enabled = enable;
		battle_gradeLabel.enabled = enable;
		guild_nameLabel.enabled = enable;

		// Both components must be on this GameObject. When enableJump is on, they follow this
		// component's own enabled flag rather than the argument.
		var button2d = GetComponent<UIButtonMessage_bis>();
		var button_tween = GetComponent<UIButtonOffset>();
		if (enableJump == false)
		{
			button2d.enabled = false;
			button_tween.enabled = false;
		}
		else
		{
			button_tween.enabled = this.enabled;
			button2d.enabled = this.enabled;
		}


	}

	private void EnableSprite(bool enable)
	{
		// icon_show off hides both the frame and the time limit, while time_limit_show off hides
		// only the time limit. For example, icon_show true, time_limit_show false and enable true
		// show the frame without the timer.
		if (icon_show == false)	enable = false;
		stateFrame.enabled = enable;
		if (time_limit_show == false) enable = false;
		time_limit_root.gameObject.SetActive(enable);
	}

	private void EnableCollision(bool enable)
	{
		Collider[] colliders
			= this.GetComponentsInChildren<Collider>(true);
		foreach(Collider col in colliders)
		{
			col.enabled = enable;
		}
	}


	void STATE_NONE_Init ()
	{
		leaderImage.enabled = false;
		mMode.Set(STATE.STATE_LOAD_DATA);
	}

	void STATE_LOAD_DATA_Init ()
	{
		if (user_data == null)
		{
			// データ自体が入ってないならUIも非表示
			this.gameObject.SetActive(false);
			return;
		}

		// With no leader image nothing is filled in and abls stays null, so STATE_LOAD_DATA_Proc
		// returns at once every frame and the row stays in this state.
		if (string.IsNullOrEmpty(user_data.LeaderImage) == false)
		{
			nameLabel.text = user_data.Name;
			TextDBData textData = MonoBehaviourSingleton<TextManager>.GetInstance().DB.GetTextData("COMMON","COMMON_0002");
			lvLabel.text = string.Format(textData.Texts, user_data.Lv.ToString());
            guild_nameLabel.text = user_data.GuildName;
            battle_gradeLabel.text = user_data.BattleGradeName;
			LocalRegionMst localRegionData = GameContext.instance.GetLocalReagionData(user_data.LocalRegionId);
			locateLabel.text = localRegionData.mName;

			abls = _Card.CardData.GetSmallCardAssetLoader(user_data.LeaderImage);
			// LoadStart can hand back the texture at once, in which case the row skips polling and
			// goes straight to WAIT.
			Texture2D tex = AssetBundleManager.LoadStart<Texture2D>(abls);
			if (tex != null)
			{
				leaderImage.mainTexture = tex;
				leaderImage.enabled = true;

				mMode.Set(STATE.STATE_WAIT);
			}
		}
	}

	void STATE_LOAD_DATA_Proc ()
	{
		if(abls==null)
		{
			return;
		}
		if (AssetBundleManager.IsLoaded(abls))
		{
			Texture2D tex = AssetBundleManager.GetObject<Texture2D>(abls);
			// A loaded bundle that yields no texture leaves the state unchanged, so polling goes
			// on; only isError ends the wait without an image.
			if (tex != null)
			{
				leaderImage.mainTexture = tex;
				leaderImage.enabled = true;

				mMode.Set(STATE.STATE_WAIT);
			}
		}
		else
		{
			// 異常終了したら
			if (abls.isError)
			{
				leaderImage.enabled = false;

				mMode.Set(STATE.STATE_WAIT);
			}
		}
	}
	void STATE_LOAD_DATA_Term ()
	{
		AssetBundleManager.Release(abls);
		abls = null;
	}

	void STATE_WAIT_Init ()
	{
		SetSpriteState();
		EnableLable(true);
		EnableSprite(true);
	}

	private void SetSpriteState()
	{
		// resulted overrides everything else; otherwise revenge takes priority over guild help,
		// and if neither applies the plain frame is used.
		if (resulted == true)
		{
			stateFrame.spriteName = "battle_button_challenge_11";
		}
		else
		{
			stateFrame.spriteName = "battle_button_challenge_01";
			if (user_data.EnableRevenge == true)
			{
				stateFrame.spriteName = "battle_button_challenge_04";
			}
			else if (user_data.EnableGuildHelp == true)
			{
				stateFrame.spriteName = "battle_button_challenge_07";
			}
		}
	}

	public void OnClickPlayerList()
	{
		// ここで対戦可能か確認します。
		if (GameContext.instance.canStartBattleByTicket() == false)
		{
			// When the ticket check fails, dialog 137 is shown with a button that jumps to the
			// shop panel, and no battle is started.
			CommonDialog.GetInstance().SetButton1_CallBack(
					(CommonDialog.ClickButtonFunction)(() =>
					{
						PanelHolderModule panelHolder = GameContext.instance.getMainScreenScript().mPanelHolderScript;
						panelHolder.jumpPanel(PanelState._Stat._Shop);
						return -1;
					})
				);
			CommonDialog.GetInstance().Show(137);
			return;
		}

		// The opponent is handed to GameContext before jump_button's select action runs.
		GameContext.instance.setBattleUserId(user_data);
		jump_button.OnClickSelect00();
	}

	public void SetUserData(BattleUserData data)
	{
		user_data = data;
	}
}
