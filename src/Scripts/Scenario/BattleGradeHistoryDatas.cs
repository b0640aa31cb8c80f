/*
 * Holds the player's battle grade promotion history, read from the usr_battle_grade_history array
 * of a parsed JSON Hashtable in the order the server sends it. Each entry carries an update time
 * and a grade name. ConvertFromJson appends to the given instance, and Num and GetData read
 * entries by index. SendTest is a debug path that requests this history from the server, shows a
 * retry-or-reboot dialog on failure, and on success decodes the response into a new
 * BattleGradeHistoryDatas.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*===================================================================================*\
 * BattleGradeHistoryData
\*===================================================================================*/
public class BattleGradeHistoryDatas
{
	public class BattleGradeHistoryData
	{
		//-------------- 変更注意ここから ---------------
		[JsonField("update_time", typeof(string))]
			private string update_time = string.Empty;
		[JsonField("battle_grade_name", typeof(string))]
			private string battle_grade_name = string.Empty;
		//-------------- 変更注意ここまで ---------------

		/* Public Method =============================================================== */
		public BattleGradeHistoryData(){}
		/// <summary>
		/// Converted from the stored string on every read; UpdateTimeFormat renders it as the year,
		/// the month without padding and a two-digit day.
		/// </summary>
		public System.DateTime UpdateTime { get { return SessionData.ConvertTimeFrom(this.update_time); } }
		public string UpdateTimeFormat { get { return this.UpdateTime.ToString("yyyy年M月dd日"); } }
		public string BattleGradeName { get { return this.battle_grade_name; } }
		/* SessionData =============================================================== */
		public static void ConvertFromJson(
			ref BattleGradeHistoryData data,
			Hashtable hash)
		{
			JsonConverter.FromJson<BattleGradeHistoryData>(hash, ref data);
		}
	}
	/* Private Member ============================================================== */
	private List<BattleGradeHistoryData> historyList = new List<BattleGradeHistoryData>();

	/* Public Method =============================================================== */
	public BattleGradeHistoryDatas(){}
	public int Num { get { return this.historyList.Count; } }
	public BattleGradeHistoryData GetData(int index)
	{
		return this.historyList[index];
	}
	/* SessionData =============================================================== */
	public static void ConvertFromJson(ref BattleGradeHistoryDatas historyData, Hashtable rjson)
	{
		// バトルランク昇格歴
		if (rjson.ContainsKey("usr_battle_grade_history"))
		{
			ArrayList list = rjson["usr_battle_grade_history"] as ArrayList;
			if (list != null)
			{
				// Every element must be a Hashtable, because foreach casts each one; entries are
				// appended and never sorted or de-duplicated.
				foreach (Hashtable hash in list)
				{
					BattleGradeHistoryData data = new BattleGradeHistoryData();
					BattleGradeHistoryData.ConvertFromJson(ref data, hash);
					historyData.historyList.Add(data);
				}
			}
		}
	}
	#region debug
	/// <summary>
	/// テスト送信用
	/// </summary>
	public static void SendTest()
	{
		Hashtable hash = new Hashtable();
		// The request payload is the session's JSON fields plus the master version, encoded with
		// the X_OR mode and placed in the URL path.
		JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref hash);
		hash = SessionData.SetMasterVersion(hash);
		string text0 = NetworkSecurity.JsonEncode(hash, Ralnezo.Security.Mode.X_OR);
		ServerModule module = new ServerModule("battle/battleGradeHistory/" + text0);

		module.SetCallBackOnLoadEnd(
			(IServerModule m) =>
			{
				ServerModule module1 = m as ServerModule;
				if (module1 != null)
				{
					// A request exception and a non-success result take the same branch and show
					// dialog 1.
					if (module1.Request.exception != null ||
						ServerModule.isSuccess(module1) == false)
					{
						// Button 0 queues a resend of the same module through the dialog's next
						// callback, so this handler runs again for the new response.
						CommonDialog.GetInstance().SetButton0_CallBack((CommonDialog.ClickButtonFunction)(
							() =>
							{
								// リトライ
								CommonDialog.GetInstance().SetNextCallBack(
									(CommonDialog.NextCallFunction)(
									() =>
									{
										MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
									}
								));
								return -1;
							}
						));
						// Button 1 queues a game reboot the same way.
						CommonDialog.GetInstance().SetButton1_CallBack((CommonDialog.ClickButtonFunction)(
							() =>
							{
								CommonDialog.GetInstance().SetNextCallBack(
									(CommonDialog.NextCallFunction)(
									() =>
									{
										GameContext.instance.sceneControllerScript.rebootGame();
									}
								));
								return -1;
							}
						));
						CommonDialog.GetInstance().Show(1);
						if (module1.Request.exception != null)
						{
							Debug.LogError(module1.Request.exception.ToString());
						}
					}
					else
					{
						string data = module1.Request.response.Text;
						AppDebug.Log(data);
						// The response body is decrypted with the same X_OR mode used for the
						// request before JSON decoding.
						string data1 = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, data, null);
						AppDebug.Log(data1);
						Hashtable rjson = Dorbetor.NewJSON.JsonDecode(data1) as Hashtable;
						BattleGradeHistoryDatas historyData = new BattleGradeHistoryDatas();
						BattleGradeHistoryDatas.ConvertFromJson(ref historyData, rjson);
					}
				}
				// Returns true in every branch, including when m is not a ServerModule.
				return true;
			}
		);
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
	}
	#endregion
}
