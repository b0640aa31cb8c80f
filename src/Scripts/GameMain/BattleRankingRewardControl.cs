/*
 * Opens an embedded web view on the reward ranking page while this component exists. Start builds
 * the URL from the server base URL and the encrypted session JSON, sizes the view with the screen
 * size added to its height, and registers a "log" callback for page script. EndWeb tears down only
 * when both flags are set; OnDestroy sets mCloseWeb before calling it.
 */
using System.Collections;
using UnityEngine;

public class BattleRankingRewardControl : MonoBehaviour
{
	/// <summary>
	/// Webへのアクセスが終了したか
	/// </summary>
	private bool mInitWeb;
	private bool mCloseWeb;
	/// <summary>
	/// WebGUIの位置
	/// </summary>
	public Rect window_size = new Rect(0f, 0f, 640f, 980f);

	/// <summary>
	/// Webページの呼び出し
	/// </summary>
	private void Start()
	{
		InitWeb();
	}

	void Update()
	{
		EndWeb();
	}

	private void OnDestroy()
	{
		if (mCloseWeb == false) {
			mCloseWeb = true;
		}
		EndWeb();
	}

	/// <summary>
	/// webページ初期化
	/// </summary>
	private void InitWeb()
	{
		if (mInitWeb) return;
		//送信データ生成
		string data = JsonConverter.ToJson(new object[] {
			GameContext.instance.mSession,
		});
		//暗号化
		string url = Ralnezo.Security.encrypt(Ralnezo.Security.Mode.X_OR, data);


		//切り出し
		float safe = GameContext.instance.mMainPanel.screenSize;
		//URL
		url = MonoBehaviourSingleton<ServerManager>.GetInstance().BaseUrl + "battle/rewardRanking/" + url;
		AppDebug.Log(MonoBehaviourSingleton<ServerManager>.GetInstance().BaseUrl + "battle/rewardRanking/");

		//WebGUI設定
		Rect win_rect = new Rect(window_size.x, window_size.y, window_size.width, safe + window_size.height);
		win_rect = GameContext.instance.convertRect(win_rect);
		WebGUI.Init(url, win_rect);

		WebGUI.addFunction("log", log);

		mInitWeb = true;
	}

	/// <summary>
	/// web終了
	/// </summary>
	private void EndWeb()
	{
		if (mInitWeb && mCloseWeb) {
			AppDebug.Log("BattleRankingRewardControl Destroy:" + mCloseWeb.ToString());
			// Both flags are reset so that a later InitWeb call can open the view again.
			mCloseWeb = false;
			WebGUI.delFunction("log");
			WebGUI.Destroy();
			mInitWeb = false;
		}
	}

	/// <summary>
	/// js log
	/// </summary>
	Hashtable log(ArrayList args)
	{
		// The callback logs the page's first argument when it is a string and always returns null.
		if(args.Count > 0) {
			string value = args[0] as string;
			if(value != null) {
				AppDebug.Log(value);
			}
		}
		return null;
	}
}
