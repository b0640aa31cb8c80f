/*
 * Loads opponent candidates for a battle and lists them. Start turns off every child BoxCollider.
 * Entering STATE_INIT encodes the session packet and requests battle/playerSelect. The callback
 * decodes the reply into mMatchingData and moves to STATE_DONE, where colliders come back on and
 * the rows under playerListRoot are rebuilt. A failed request opens a dialog offering a retry or a
 * game reboot and parks in STATE_NETWORK_ERROR, and requestKey lets OnDestroy abort a request
 * still in flight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ralnezo;

/// <summary>
/// バトルTOP
/// </summary>
public class BattleTopControl : MonoBehaviour
{
    /// <summary>
    /// State.
    /// </summary>
    enum STATE
    {
        STATE_INIT,
        STATE_DONE,
        STATE_NETWORK_ERROR,
    }

    public UILabel revenge_oddsLabel;
    public UILabel guild_help_oddsLabel;

    private Util.Mode<BattleTopControl, STATE> mMode;

    /// <summary>
    /// Key of the latest request sent; cleared on success and after OnDestroy aborts it.
    /// </summary>
    private string requestKey = null;
	
	public GameObject playerListRoot;
	public GameObject playerListOrigin;

    private BattleMatchingData mMatchingData = new BattleMatchingData();

    /// <summary>
    /// シーンループ (Unity MonoBehaviour)
    /// </summary>
    void Start()
    {
        mMode = new Util.Mode<BattleTopControl, BattleTopControl.STATE>(this);
		EnableCollider(false);
		
		if (GameContext.Exists())
		{
		}
    }
	
	void Update()
	{
		mMode.Proc();
	}
	
	private void OnDestroy() 
	{
		if (requestKey != null)
		{
			MonoBehaviourSingleton<ServerManager>.GetInstance().Abort(requestKey);
			requestKey = null;
		}
	}
	
	private void STATE_INIT_Init()
	{
		Hashtable hashTable = new Hashtable();
		BattleTopPacket sendData = new BattleTopPacket(GameContext.instance.mSession);
		JsonConverter.ToJsonFiled(sendData, ref hashTable);
		hashTable = SessionData.SetMasterVersion(hashTable);
		string packetStr = NetworkSecurity.JsonEncode(hashTable, Security.Mode.X_OR);

		ServerModule module = new ServerModule("battle/playerSelect/" + packetStr);
		module.SetCallBackOnLoadEnd((IServerModule m) => {
			ServerModule sm = m as ServerModule;
			if (sm != null)
			{
				if ((sm.Request.exception != null) || (!ServerModule.isSuccess(sm)))
				{
					// Button 0 sends the same module again and re-enters STATE_INIT; button 1
					// reboots the game.
					CommonDialog.GetInstance().SetButton0_CallBack( () => { CommonDialog.GetInstance().SetNextCallBack( () => {
						requestKey = MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
						mMode.Set(STATE.STATE_INIT);
					} ); return -1; } ); 
					CommonDialog.GetInstance().SetButton1_CallBack( () => { CommonDialog.GetInstance().SetNextCallBack( () => {
							GameContext.instance.sceneControllerScript.rebootGame();
					} ); return -1; } ); 
					CommonDialog.GetInstance().Show(1);
					mMode.Set(STATE.STATE_NETWORK_ERROR);
				}
				else
				{
					string response = sm.Request.response.Text;
					AppDebug.Log(response);
					response = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, response, null);
					AppDebug.Log(response);
					Hashtable table = Dorbetor.NewJSON.JsonDecode( response ) as Hashtable;
					
					mMatchingData.FromJson(table);

					// 状態遷移
					mMode.Set(STATE.STATE_DONE);
					requestKey = null;			// コールバックが呼ばれたらリクエストが終了したので変数を初期化する。
				}
			}
			return true;
		});
		// サーバーへリクエスト送信
		requestKey = MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
	}

	private void STATE_DONE_Init()
	{
		// Colliders come back only once data has arrived, so rows cannot be touched while loading.
		EnableCollider(true);

		// Old rows are removed first so a reload replaces the list instead of stacking on it; with
		// zero candidates the list stays empty.
		DeletePlayerList();
		if (mMatchingData != null && GameContext.Exists() && mMatchingData.Num > 0)
		{
			CreatePlayerList();
		}
	}

	/// <summary>
	/// プレイヤーのリストを作る
	/// </summary>
	private void CreatePlayerList()
	{
		int num = mMatchingData.Num;

		// リストの表示
		for (int i = 0; i < num; ++i)
		{
			GameObject obj = Instantiate(playerListOrigin) as GameObject;
			obj.transform.parent = playerListRoot.transform;
			// Rows sit 200 units apart, and the panel is then sized 200 per row plus 500, so 3
			// rows give 1100.
			obj.transform.localPosition = new Vector3(0.0f, -200.0f * i, 0.0f);
			BattlePlayerList script = obj.GetComponent<BattlePlayerList>();
			if (script != null)
			{
				script.SetUserData(mMatchingData.GetData(i));
			}
		}

		// リストに合わせてスクロールエリアを変更
		GameContext.instance.getMainScreenScript().mPanelHolderScript.resizePanel(200 * num + 500);
	}

	/// <summary>
	/// リストをすべて削除する
	/// </summary>
	private void DeletePlayerList()
	{
		// リストのものを取得
		List<GameObject> buffList = new List<GameObject>();
		// Children are gathered before any Destroy call; Unity defers destruction to the end of
		// the frame, so the old rows still count as children until then.
		for (int i = 0, max = playerListRoot.transform.childCount; i < max; ++i)
		{
			var t = playerListRoot.transform.GetChild(i);
			buffList.Add(t.gameObject);
		}

		// 削除を実行
		foreach (var deleteObject in buffList)
		{
			Destroy(deleteObject);
		}

		// 画面をリストの先頭に戻す
		UIScrollView panelScript = NGUITools.FindInParents<UIScrollView>(transform.parent.gameObject);
		panelScript.ResetPosition();
	}

	/// <summary>
	/// 選手選択を再読み込み
	/// </summary>
	public void ReloadMatchingData()
	{
		// Reloads are accepted only after a completed load, so a pending request or an open error
		// dialog blocks them.
		if (mMode.EnumMode != STATE.STATE_DONE)
		{
			return;
		}
		mMode.Set(STATE.STATE_INIT);
	}

	/// <summary>
	/// コライダーの有効・無効を切り替える
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	private void EnableCollider(bool enable)
	{
		// Passing true includes colliders on inactive children, so objects hidden now are switched
		// as well.
		BoxCollider[] children = GetComponentsInChildren<BoxCollider>(true);

		// Colliderをすべて切り替える
		foreach (BoxCollider child in children)
		{
			child.enabled = enable;
		}
	}
}
