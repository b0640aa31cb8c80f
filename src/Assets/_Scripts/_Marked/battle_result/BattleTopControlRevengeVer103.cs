/*
 * Runs the revenge opponent list on the battle top screen through a state machine in mMode.
 * STATE_INIT posts the encoded session, deck index and master version to the revenge player-select
 * endpoint and keeps the call's key in requestKey. A good reply is decrypted into mMatchingData
 * and leads to STATE_DONE, which rebuilds the rows, refreshes the deck image and sets the
 * guild-help button. A failed reply opens a retry/reboot dialog and holds in STATE_NETWORK_ERROR.
 * Update must call mMode.Proc each frame, and the handlers act only in STATE_DONE.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleTopControlRevengeVer103 : BattleTopControlBaseVer103
{
	enum STATE
	{
		STATE_INIT,
		STATE_DONE,
		STATE_NORMAL_SELECT,
		STATE_GUILDHELP_SELECT,
		STATE_NETWORK_ERROR,
	}
	public UILabel revenge_oddsLabel;
	public UILabel guild_help_oddsLabel;

	public GameObject playerListRoot;
	public GameObject playerListOrigin;

	public GameObject normalButtonOn;

	public GameObject guildHelpButtonOn;
	public GameObject guildHelpButtonOff;

	/// <summary>
	/// Current screen state. Each STATE value pairs by name with a STATE_&lt;name&gt;_Init method
	/// below, and none of those methods is called directly.
	/// </summary>
	Util.Mode<BattleTopControlRevengeVer103,STATE> mMode;

	/// <summary>
	/// Key of the pending request, aborted in OnDestroy when set. Only a successful reply clears
	/// it.
	/// </summary>
	string requestKey;

	/// <summary>
	/// Refilled in place by FromJson on every load. The field itself is only assigned here.
	/// </summary>
	private BattleMatchingData mMatchingData = new BattleMatchingData();

	public override void Start()
	{
		// Starting hints. CreatePlayerList puts the reply's InfoTexts in their place whenever
		// these are non-null.
		SetHintTexts(new string[] {
			"バトルを仕掛けてきた相手に反撃だ！",
			"勝てば相手リーダー属性の強化素材が手に入る！",
			"今ならリベンジボーナスで獲得ポイントアップ！",
		});
		base.Start();

		mMode = new Util.Mode<BattleTopControlRevengeVer103,STATE> (this);
		mMode.Set(STATE.STATE_INIT);

		// Colliders stay off, inactive ones included, until STATE_DONE turns them on.
		EnableCollider (false);

		// 連合援軍マッチングを無効にしておく
		guildHelpButtonOn.SetActive (false);
		guildHelpButtonOff.SetActive (true);
	}

	public override void Update()
	{
		base.Update();

		mMode.Proc ();
	}

	public override void OnDestroy()
	{
		base.OnDestroy ();
		// キャンセルしていないリクエストがある場合
		if (requestKey != null)
		{
			// 処理を中断する
			MonoBehaviourSingleton<ServerManager>.GetInstance ().Abort (requestKey);
			requestKey = null;
		}
	}

	// 接続と通信
	void STATE_INIT_Init()
	{
		// トップページから組み立てるのでフィールドデータを渡す必要は無い
		Hashtable parameters = new Hashtable();
		BattleTopPacket field_data = new BattleTopPacket( GameContext.instance.mSession );
		JsonConverter.ToJsonFiled( field_data, ref parameters );

		// デッキ番号設定
		parameters["deck_index"] = this.DeckIndex;

		// JSONオブジェクトに対応するマスターデータのバージョン情報を付与
		parameters = SessionData.SetMasterVersion(parameters);

		string session = NetworkSecurity.JsonEncode(parameters, Ralnezo.Security.Mode.X_OR);
		// The encoded parameters form part of the URL path, so the retry button resends exactly
		// the values captured at this first attempt.
		ServerModule module = new ServerModule("battle/playerSelect/revenge/" + session);
		module.SetCallBackOnLoadEnd((IServerModule m) => {
			ServerModule sm = m as ServerModule;
			if (sm != null)
			{
	            // バージョン確認。
	            if (sm.Request.exception != null || ServerModule.isSuccess( sm ) == false) {
					// Button 0 retries the same module and button 1 reboots the game. Each defers
					// through SetNextCallBack and returns NOCLOSE.
					CommonDialog.GetInstance().SetButton0_CallBack(delegate()
						{
							CommonDialog.GetInstance().SetNextCallBack(delegate()
								{
									requestKey = MonoBehaviourSingleton<ServerManager>.GetInstance().Request (module);
									mMode.Set(STATE.STATE_INIT);
									return ;
								});
							return CommonDialog.CSSceneCloseFunctionRetCode.NOCLOSE;
						});
					CommonDialog.GetInstance().SetButton1_CallBack(delegate()
						{
							CommonDialog.GetInstance().SetNextCallBack(delegate()
								{
									GameContext.instance.sceneControllerScript.rebootGame();
									return ;
								});
							return CommonDialog.CSSceneCloseFunctionRetCode.NOCLOSE;
						});
					CommonDialog.GetInstance().Show(CommonDialog.Type.RETRY_REBOOT);
					// Holds the mode here so that every STATE_DONE-guarded handler stays idle
					// behind the dialog.
					mMode.Set(STATE.STATE_NETWORK_ERROR);
				}
				else
				{
					string responseText = sm.Request.response.Text;
					AppDebug.Log( responseText );
					// Decoded with the same X_OR mode used for the request. A non-object JSON
					// result gives a null json that FromJson still receives.
					string decode = Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, responseText, null );
					AppDebug.Log( decode );
					Hashtable json = Dorbetor.NewJSON.JsonDecode( decode ) as Hashtable;
					mMatchingData.FromJson( json );

					// The key is cleared only on this path. If m is not a ServerModule, both the
					// key and STATE_INIT stay as they are.
					mMode.Set(STATE.STATE_DONE);
					requestKey = null;
				}
			}
			return true;
		});
		requestKey = MonoBehaviourSingleton<ServerManager>.GetInstance().Request (module);
	}

	void STATE_DONE_Init()
	{
		// Colliders return before the rows are rebuilt. The deck image and the guild-help button
		// update even when no players came back.
		EnableCollider (true);

		// 古いプレイヤーリストを削除
		DeletePlayerList ();
		// 新しいプレイヤーリストを作成
		if (mMatchingData != null && GameContext.Exists () && mMatchingData.Num > 0)
		{
			CreatePlayerList ();
		}
		// デッキ画像更新
		DeckImage (this.DeckIndex);
		
		AnyBattle ();
	}

	void STATE_NORMAL_SELECT_Init()
	{
		// The mode stays in this state after the jump, so the guarded handlers idle until
		// OnClickLeft or OnClickRight sets STATE_INIT.
		GameContext.instance.getMainScreenScript().jumpPanel(PanelState._Stat._BattlePlayerSelect);
	}

	void STATE_GUILDHELP_SELECT_Init()
	{
		GameContext.instance.getMainScreenScript().jumpPanel(PanelState._Stat._BattlePlayerGuildHelpSelect);
	}

	private void CreatePlayerList()
	{
		// One row per player. The scroll area then becomes 200*num+1000, so 2 players give 1400.
		int num = mMatchingData.Num;
		for (int i = 0; i < num; ++i)
		{
			GameObject clone = Instantiate (playerListOrigin) as GameObject;
			clone.transform.parent = playerListRoot.transform;
			// Rows go 200 units lower each time, so the second row (i = 1) sits at y = -200.
			clone.transform.localPosition = new Vector3 (0.0f , - 200.0f * i , 0.0f );
			BattlePlayerListVer103 player_list = clone.GetComponent<BattlePlayerListVer103>();
			if (player_list != null)
			{
				// Each row's jump target becomes the revenge stage select panel before the player
				// data is applied.
				player_list.jump_button.mJumpStat = PanelState._Stat._BattlePlayerRevengeStageSelect;
				player_list.SetUserData (mMatchingData.GetData (i));
			}
		}
		// ヒントの更新
		if( mMatchingData.InfoTexts != null )
		{
			SetHintTexts( mMatchingData.InfoTexts );
		}

		// UIScrollViewの範囲を拡張する
		GameContext.instance.getMainScreenScript().mPanelHolderScript.resizePanel(200*num+1000);
	}

	private void AnyBattle()
	{
		// The on form needs guild membership and the reply's EnableGuildHelp. Otherwise the off
		// form shows, with UIButtonMessage_bis and UIButtonOffset disabled on its parent.
		if (GameContext.instance.mPlayerData.BelongGuld && mMatchingData.EnableGuildHelp) {

			// 有効
			guildHelpButtonOn.SetActive (true);
			guildHelpButtonOff.SetActive (false);

			UIButtonMessage_bis guildHelpOnUIButtonMessage = guildHelpButtonOn.transform.parent.GetComponent<UIButtonMessage_bis>();
			guildHelpOnUIButtonMessage.enabled = true;

			UIButtonOffset guildHelpOnUIButtonOffset = guildHelpButtonOn.transform.parent.GetComponent<UIButtonOffset>();
			guildHelpOnUIButtonOffset.enabled = true;

		} else {

			// 無効
			guildHelpButtonOn.SetActive (false);
			guildHelpButtonOff.SetActive (true);

			UIButtonMessage_bis guildHelpOffUIButtonMessage = guildHelpButtonOff.transform.parent.GetComponent<UIButtonMessage_bis>();
			guildHelpOffUIButtonMessage.enabled = false;

			UIButtonOffset guildHelpOffUIButtonOffset = guildHelpButtonOff.transform.parent.GetComponent<UIButtonOffset>();
			guildHelpOffUIButtonOffset.enabled = false;
		}
	}

	private void DeletePlayerList()
	{
		// なんか消すときにコケるので一回リストアップしてから消す。
		List<GameObject> _list = new List<GameObject>();
		// All children are listed first, then destroyed. Object.Destroy takes effect at the end of
		// the frame, so the old rows remain while new ones are added.
		for (int i = 0, count = playerListRoot.transform.childCount; i < count; ++i)
		{
			Transform t = playerListRoot.transform.GetChild(i);
			_list.Add(t.gameObject);
		}
		foreach(GameObject _go in _list)
		{
			Destroy(_go);
		}
		UIScrollView _scrollView = NGUITools.FindInParents<UIScrollView>(transform.parent.gameObject);
		// The scroll view is found from this object's parent upward and reset so the list starts
		// at the top.
		_scrollView.ResetPosition();
}

	private void EnableCollider(bool enable)
	{
		// The true argument reaches colliders on inactive children too, such as the hidden
		// guild-help button form.
		BoxCollider[] cols = GetComponentsInChildren<BoxCollider>(true);
		foreach (BoxCollider col in cols)
		{
			col.enabled = enable;
		}
	}

	public void ReloadMatchingData()
	{
		// ロード完了時以外はジャマしない
		if( mMode.EnumMode != STATE.STATE_DONE )
		{
			return;
		}
		// Reloads only from STATE_DONE, so this entry never overlaps a pending request.
		mMode.Set(STATE.STATE_INIT);
	}

	// シンプルバトルボタン
	public void OnClickNormal()
	{
		// ロード完了時以外はジャマしない
		if( mMode.EnumMode != STATE.STATE_DONE )
		{
			return;
		}
		mMode.Set(STATE.STATE_NORMAL_SELECT);
	}

	// 連合援軍マッチングボタン
	public void OnClickGuildHelp()
	{
		// ロード完了時以外はジャマしない
		if( mMode.EnumMode != STATE.STATE_DONE )
		{
			return;
		}
		mMode.Set(STATE.STATE_GUILDHELP_SELECT);
	}

	public override void OnClickLeft()
	{
		base.OnClickLeft();
		// After the base handler, the list reloads with the current DeckIndex, without the
		// STATE_DONE guard used by ReloadMatchingData.
		mMode.Set(STATE.STATE_INIT);
	}

	public override void OnClickRight()
	{
		base.OnClickRight();
		// Mirrors OnClickLeft: the base handler runs, then an unguarded reload follows.
		mMode.Set(STATE.STATE_INIT);
	}
}
