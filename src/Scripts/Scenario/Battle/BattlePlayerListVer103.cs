/*
 * A variant of the opponent row that shows total power, combo text and win/lose points; its
 * history_state field decides both the layout and what a click does. With NONE it is a challenge
 * row, and a click checks battle tickets and starts a battle. With WIN or LOSE it is a history
 * row: the name is underlined, only the matching point label is shown, and a click opens the
 * opponent's profile. Loading goes through the same NONE, LOAD_DATA and WAIT states, with the
 * leader image loaded asynchronously.
 */
using UnityEngine;

public class BattlePlayerListVer103 : MonoBehaviour
{
	public enum HISTORY_STATE
	{
		NONE,
		WIN,
		LOSE,
	}
	private enum STATE
	{
		STATE_NONE,
		STATE_LOAD_DATA,
		STATE_WAIT,
	}
	public PanelButtonScript jump_button;
	public UILabel nameLabel;
	public UILabel totalPowerLabel;
	public UILabel comboLabel;
	public UILabel battle_gradeLabel;
	public UILabel guild_nameLabel;
	public UITexture leaderImage;

	public UILabel winPointLabel;
	public UILabel losePointLabel;
	/// <summary>
	/// Must be set before Start. For WIN and LOSE, Start hides both point labels so that LOAD_DATA
	/// can reveal the one that matches.
	/// </summary>
	public HISTORY_STATE history_state = HISTORY_STATE.NONE;
	public bool enableJump = true;
	// ランキング結果用フラグ
	public bool resulted = false;

	/*======================================================================*/
	BattleUserData user_data = null;
	private AssetBundleManager.AssetBundleLoading abls = null;
	Util.Mode<BattlePlayerListVer103, STATE> mMode;

	/* UIマネージャの仕様 | 気を付けること
	 * -----------------------------------------------------------------
	 * UnityEditorでコンポーネントをONOFFできるように、
	 * Start() 関数でセットアップをすること。
	 * ------------------------------------------------------------------
	 */
	void Start ()
	{
		mMode = new Util.Mode<BattlePlayerListVer103, STATE>(this);
		mMode.Set(STATE.STATE_NONE);
		if (history_state != HISTORY_STATE.NONE)
		{
			losePointLabel.gameObject.SetActive(false);
			winPointLabel.gameObject.SetActive(false);
		}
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
		totalPowerLabel.enabled = enable;
		comboLabel.enabled = enable;
        battle_gradeLabel.enabled = enable;
        guild_nameLabel.enabled = enable;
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

	/* State Method ============================================================ */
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

		if (string.IsNullOrEmpty(user_data.LeaderImage) == false)
		{
			// Format string filled with TotalPower only for NONE rows; WIN and LOSE rows keep
			// totalPowerLabel's existing text and only turn it white.
			string strTotalPower = "総合力：{0}";

			guild_nameLabel.text = user_data.GuildName;
            battle_gradeLabel.text = user_data.BattleGradeName;
            // Both point labels get text in every state, but for NONE rows their visibility is
            // left as authored, since Start does not touch them.
            winPointLabel.text = "勝：" + user_data.WinPoint;
            losePointLabel.text = "負：" + user_data.LosePoint;
			comboLabel.text = user_data.ComboText;
			switch (history_state)
			{
				case HISTORY_STATE.NONE:
					nameLabel.text = user_data.Name;
					totalPowerLabel.text = string.Format(strTotalPower, user_data.TotalPower);
					break;
				case HISTORY_STATE.WIN:
					// [u] is NGUI's underline markup for label text.
					nameLabel.text = "[u]" + user_data.Name;
					totalPowerLabel.color = Color.white;
					winPointLabel.gameObject.SetActive(true);
					losePointLabel.gameObject.SetActive(false);
					break;
				case HISTORY_STATE.LOSE:
					nameLabel.text = "[u]" + user_data.Name;
					totalPowerLabel.color = Color.white;
					winPointLabel.gameObject.SetActive(false);
					losePointLabel.gameObject.SetActive(true);
					break;
			}
			// If LoadStart returns the texture at once, WAIT is entered without polling; otherwise
			// STATE_LOAD_DATA_Proc polls until the bundle loads or reports an error.
			abls = _Card.CardData.GetSmallCardAssetLoader(user_data.LeaderImage);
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
			// A loaded bundle that yields no texture leaves the state unchanged, so polling
			// continues.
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

	/// <summary>
	/// Unlike BattlePlayerList there is no frame sprite here; only the labels and the button
	/// components are turned on.
	/// </summary>
	void STATE_WAIT_Init ()
	{
		EnableLable(true);
	}

	public void OnClickPlayerList()
	{
		// Only challenge rows check tickets; history rows open the opponent's profile by public
		// id.
		if (this.history_state == HISTORY_STATE.NONE)
		{
			// ここで対戦可能か確認します。
			if (GameContext.instance.canStartBattleByTicket() == false)
			{
				// When the ticket check fails, dialog 137 offers a jump to the shop, and no battle
				// is started.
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
			GameContext.instance.setBattleUserId(user_data);
			jump_button.OnClickSelect00();
		}
		else
		{
			AnyoneProfileFloatPanel.GetInstance().SetPublicId(user_data.PublicId);
			AnyoneProfileFloatPanel.GetInstance().Show();
		}
	}

	public void SetUserData(BattleUserData data)
	{
		user_data = data;
	}
}
