/*
 * Shows the player's respect list in pages of ten guilds and lets the player page through it or
 * remove a guild from it. Each change of offset sets STATE_INVALID, whose init handler requests
 * "respectGuildList" with the current offset. The reply replaces respect_list and moves to
 * STATE_INIT, which lays out the panels, pager buttons and labels. A respect button stores the
 * chosen guild in respect_finish_data. Once that choice is confirmed, STATE_RESPECT_SEND posts a
 * removal whose reply also refreshes the list and ends in STATE_INIT, where a still-set
 * respect_finish_data triggers the completion notice.
 */
using UnityEngine;
using Ralnezo;
using Dorbetor;
using System.Collections;
using Guild;

public class RespectListScript : MonoBehaviour {
	/// <summary>
	/// STATE_INVALID refetches the page, STATE_INIT redraws it and STATE_RESPECT_SEND posts the
	/// removal; STATE_WAIT has an empty init handler, so it only idles.
	/// </summary>
	private enum STATE
	{
		STATE_INVALID,
		STATE_INIT,
		STATE_WAIT,
		STATE_RESPECT_SEND,
	}
	/// <summary>
	/// Holds the offset sent with each request and the guild entries from the latest reply; the
	/// pager moves the offset in steps of 10.
	/// </summary>
	RespectGuildListData respect_list = new RespectGuildListData();
	/// <summary>
	/// Fixed height added on top of the per-row height; with 3 rows the background becomes 3 * 300
	/// + 400 = 1300.
	/// </summary>
	private const int height_offset = 400;
	private const int list_height = 300;

	public UILabel mRespectNumLabel;
	public UISprite mbackGround;
	public ButtonToggleComponent mTopBtnPagePrev;
	public ButtonToggleComponent mTopBtnPageNext;
	public UILabel mTopLabelPager;
	public ButtonToggleComponent mButtomBtnPagePrev;
	public ButtonToggleComponent mButtomBtnPageNext;
	public UILabel mButtomLabelPager;
	public GuildPanelScript[] guild_datas;

	/// <summary>
	/// Each STATE value has a matching STATE_*_Init method in this class.
	/// </summary>
	private Util.Mode<RespectListScript, STATE> mMode;
	/// <summary>
	/// Guild chosen with a respect button; it stays set after the confirm button so the next
	/// STATE_INIT shows the completion notice, and dismissing a dialog clears it.
	/// </summary>
	private BattleUserData respect_finish_data;

	// Use this for initialization
	void Start () 
	{
		mMode = new Util.Mode<RespectListScript, STATE> (this);
		// Entering STATE_INVALID issues the first list request.
		mMode.Set (STATE.STATE_INVALID);
		// The pager stays disabled and the label reads page 0 until the first reply arrives.
		setNext (false);
		setPrev (false);
		setLabel (0);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Advances the state machine once per frame.
		mMode.Proc ();
	}

	void STATE_INVALID_Init()
	{
		RespectGuildListPacket paket = new RespectGuildListPacket(GameContext.instance.mSession);
		// The server pages by offset, not by page number.
		paket.offset = respect_list.offset;
		Hashtable ht = new Hashtable ();
		JsonConverter.ToJsonFiled (paket, ref ht);
		ht = SessionData.SetMasterVersion(ht);
		// Request parameters travel as X_OR-encoded JSON appended to the request path.
		string param = NetworkSecurity.JsonEncode (ht, Security.Mode.X_OR);
		ServerModule m = new ServerModule ("respectGuildList/" + param, true);
		m.SetCallBackOnLoadEnd (delegate(IServerModule mm) {
			ServerModule module = mm as ServerModule;
			if (module != null)
			{
				// On a network exception, button 0 resends the same module and button 1 reboots
				// the game.
				if (module.Request.exception != null) 
				{
					CommonDialog.GetInstance().SetButton0_CallBack(delegate() {
						CommonDialog.GetInstance().SetNextCallBack(delegate() {
							// The retry reuses this module and its callback, so a later success
							// still reaches the success branch below.
							MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
						});
						return -1;
					});
					CommonDialog.GetInstance().SetButton1_CallBack(delegate() {
						GameContext.instance.sceneControllerScript.rebootGame();
						return -1;
					});
					CommonDialog.GetInstance().Show((int)(1));
				}
				// タイムアウトチェック
				else if (ServerModule.timeOut(module) == true) 
				{
					// Same choices as the exception branch, but here the reboot is also deferred
					// through SetNextCallBack.
					CommonDialog.GetInstance().SetButton0_CallBack(delegate() {
						CommonDialog.GetInstance().SetNextCallBack(delegate() {
							MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
						});
						return -1;
					});
					CommonDialog.GetInstance().SetButton1_CallBack(delegate() {
						CommonDialog.GetInstance().SetNextCallBack(delegate() {
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					});
					CommonDialog.GetInstance().Show((int)(1));
				}
				else if (ServerModule.isSuccess (module))
				{
					string response_text = module.Request.response.Text;
					AppDebug.Log (response_text);
					// The reply is decrypted with the same X_OR mode used to encode the request.
					string decrypted_text = Security.decrypt(Security.Mode.X_OR, response_text, null);
					Hashtable response = Dorbetor.NewJSON.JsonDecode(decrypted_text) as Hashtable;
					// Player data is refreshed before the redraw, so STATE_INIT reads the current
					// GuildRespectNum.
					GameContext.instance.UpdatePlayerDataFromJson(response);
					RespectGuildListData list = new RespectGuildListData();
					RespectGuildListData.ConvertFromJson (ref list, response);
					// The offset reported in the reply is adopted, so the pager follows the
					// server's page if it differs from the one requested.
					if (list.offset != respect_list.offset) 
					{
						respect_list.offset = list.offset;
					}
					respect_list.guildData = list.guildData;
					mMode.Set (STATE.STATE_INIT);
				}
				else
				{
					// Any other failure shows the system error dialog and reboots when it is
					// closed.
					CommonDialog.GetInstance().SetButton0_CallBack(delegate() {
						CommonDialog.GetInstance().SetNextCallBack(delegate() {
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					});
					CommonDialog.GetInstance().Show((int)(setting_tips.System_Error));
				}
			}
			// The callback returns true whatever the outcome.
			return true;
		});
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request(m);
	}

	void STATE_INIT_Init()
	{
		// Scrolls back to the top for the new page.
		UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject.transform.parent.gameObject);
		scrollView.ResetPosition();

		int respect_num = GameContext.instance.mPlayerData.GuildRespectNum;
		// Pager rules for 10 per page: with 25 respects, offset 20 gives 30 >= 25, so only Prev is
		// enabled; offset 0 enables only Next; offset 10 enables both; 10 or fewer respects
		// disables both.
		if (respect_num <= 10)
		{
			setPrev (false);
			setNext (false);
		}
		else if ((respect_list.offset + 10) >= respect_num)
		{
			setPrev (true);
			setNext (false);
		}
		else if (respect_list.offset <= 0)
		{
			setPrev (false);
			setNext (true);
		}
		else
		{
			setPrev (true);
			setNext (true);
		}

		// Page number from offset: offset 20 gives 20 / 10 + 1 = page 3.
		int tmp = respect_list.offset / 10;
		setLabel ((tmp + 1));
		int data_count = 0;
		// Panels beyond the returned entries are hidden, and data_count counts only the shown ones
		// for the height below.
		for (int i = 0; i < guild_datas.Length; ++i)
		{
			if (respect_list.Num > i)
			{
				++data_count;
				guild_datas [i].gameObject.SetActive (true);
				guild_datas [i].setGuildData (this, respect_list.GetData (i));
			}
			else
			{
				guild_datas [i].gameObject.SetActive (false);
			}
		}
		int height = data_count * list_height + height_offset;
		mbackGround.height = height;

		// Makes each child UIAnchor reposition against the new background height.
		UIAnchor[] g = GetComponentsInChildren<UIAnchor>();
		foreach (UIAnchor a in g)
		{
			a.SendMessage("Update");
		}

		// Only set after a confirmed respect; the close button and button 0 clear it, so the
		// notice appears once.
		if (respect_finish_data != null)
		{
			CommonDialog.GetInstance().SetCloseButton_CallBack(delegate(){
				respect_finish_data = null;
				return -1;
			});
			CommonDialog.GetInstance().SetButton0_CallBack(delegate() {
				respect_finish_data = null;
				return -1;
			});
			CommonDialog.GetInstance().SetOpeningCallBack (delegate(ref string title, ref string comment, ref string button0, ref string button1, ref string button2) {
				// The guild name fills the {0} placeholder in the dialog's comment text.
				comment = string.Format(comment, respect_finish_data.GuildName);
			});
			CommonDialog.GetInstance().Show((int)(setting_tips.Respect_Notice));
		}
		// The panel holder is sized 500 larger than the background.
		GameContext.instance.getMainScreenScript().mPanelHolderScript.resizePanel(height + 500);
	}

	void STATE_WAIT_Init()
	{
	}

	/// <summary>
	/// Reads respect_finish_data, which RespectButtonClick set before its confirm button chose this
	/// state.
	/// </summary>
	void STATE_RESPECT_SEND_Init()
	{
		RespectGuildListRemovePacket paket = new RespectGuildListRemovePacket(GameContext.instance.mSession);
		paket.team_id = respect_finish_data.TeamId;
		Hashtable ht = new Hashtable ();
		JsonConverter.ToJsonFiled (paket, ref ht);
		ht = SessionData.SetMasterVersion(ht);
		string param = NetworkSecurity.JsonEncode (ht, Security.Mode.X_OR);
		ServerModule m = new ServerModule ("respectGuildListRemove/" + param, true);
		m.SetCallBackOnLoadEnd (delegate(IServerModule mm) {
			ServerModule module = mm as ServerModule;
			if (module != null)
			{
				if (module.Request.exception != null) 
				{
					// Unlike the list request, a retry here resends immediately, without
					// SetNextCallBack.
					CommonDialog.GetInstance().SetButton0_CallBack(delegate() {
						MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
						return -1;
					});
					CommonDialog.GetInstance().SetButton1_CallBack(delegate() {
						CommonDialog.GetInstance().SetNextCallBack(delegate() {
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					});
					CommonDialog.GetInstance().Show((int)(1));
				}
				// タイムアウトチェック
				else if (ServerModule.timeOut(module) == true) 
				{
					CommonDialog.GetInstance().SetButton0_CallBack(delegate() {
						MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
						return -1;
					});
					CommonDialog.GetInstance().SetButton1_CallBack(delegate() {
						CommonDialog.GetInstance().SetNextCallBack(delegate() {
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					});
					CommonDialog.GetInstance().Show((int)(1));
				}
				else if (ServerModule.isSuccess (module))
				{
					string response_text = module.Request.response.Text;
					AppDebug.Log (response_text);
					string decrypted_text = Security.decrypt(Security.Mode.X_OR, response_text, null);
					Hashtable response = Dorbetor.NewJSON.JsonDecode(decrypted_text) as Hashtable;
					GameContext.instance.UpdatePlayerDataFromJson(response);
					// The removal reply carries the refreshed list, parsed as in the list request,
					// so no separate fetch is needed.
					RespectGuildListData list = new RespectGuildListData();
					RespectGuildListData.ConvertFromJson (ref list, response);
					if (list.offset != respect_list.offset) 
					{
						respect_list.offset = list.offset;
					}
					respect_list.guildData = list.guildData;
					mMode.Set (STATE.STATE_INIT);
				}
				else
				{
					CommonDialog.GetInstance().SetButton0_CallBack(delegate() {
						CommonDialog.GetInstance().SetNextCallBack(delegate() {
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					});
					CommonDialog.GetInstance().Show((int)(setting_tips.System_Error));
				}
			}
			return true;
		});
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request(m);
	}

	void GuildSerchOnClick()
	{
		GameContext.instance.getMainScreenScript().jumpPanel (PanelState._Stat._RespectGuildSearch);
	}

	void PanelClick(BattleUserData data)
	{
		// The profile opens with its respect button disabled.
		GuildProfile.GetInstance().SetDiableRespectButton();
		GuildProfile.GetInstance().Show(data.TeamId);
	}

	void RespectButtonClick(BattleUserData data)
	{
		// Button 0 and the close button cancel by clearing the selection; button 1 enters
		// STATE_RESPECT_SEND, which sends this guild's TeamId.
		respect_finish_data = data;
		CommonDialog.GetInstance().SetCloseButton_CallBack(delegate(){
			respect_finish_data = null;
			return -1;
		});
		CommonDialog.GetInstance().SetButton0_CallBack(delegate() {
			respect_finish_data = null;
			return -1;
		});
		CommonDialog.GetInstance().SetButton1_CallBack(delegate() {
			mMode.Set (STATE.STATE_RESPECT_SEND);
			return -1;
		});
		CommonDialog.GetInstance().SetOpeningCallBack (delegate(ref string title, ref string comment, ref string button0, ref string button1, ref string button2) {
			comment = string.Format(comment, respect_finish_data.GuildName);
		});
		CommonDialog.GetInstance().Show((int)(setting_tips.Respect_Confirm));
	}

	public void OnClickPagerPrev()
	{
		// The offset is clamped at zero, so offset 5 becomes -5 and then 0.
		respect_list.offset -= 10;
		if (respect_list.offset < 0)
		{
			respect_list.offset = 0;
		}
		mMode.Set (STATE.STATE_INVALID);
	}

	public void OnClickPagerNext()
	{
		// With 25 respects and offset 20, 30 > 25, so the offset becomes 25 / 10 * 10 = 20 and
		// stays on the last page.
		int num = GameContext.instance.mPlayerData.GuildRespectNum;
		respect_list.offset += 10;
		if (respect_list.offset > num)
		{
			int num_tmp = num / 10;
			respect_list.offset = num_tmp * 10;
		}
		mMode.Set (STATE.STATE_INVALID);
	}

	private void setNext(bool enable)
	{
		// The top and bottom pager buttons are always toggled together.
		mTopBtnPageNext.SetEnable(enable);
		mButtomBtnPageNext.SetEnable(enable);
	}
	private void setPrev(bool enable)
	{
		mTopBtnPagePrev.SetEnable(enable);
		mButtomBtnPagePrev.SetEnable(enable);
	}
	private void setLabel(int page)
	{
		int num = GameContext.instance.mPlayerData.GuildRespectNum;
		var str = string.Format("リスペクト数：[ff0000]{0}/{1}", num, GameContext.instance.mPlayerData.MaxRespectNum);
		mRespectNumLabel.text = str;
		// The page total rounds up: 25 respects gives 2 remainder 5, so 3 pages and the label
		// "3/3" on the last page; with 0 respects the total is 0.
		int num_tmp = num / 10;
		int num_amari = num % 10;
		if (num_amari > 0)
		{
			num_tmp += 1;
		}
		var text = string.Format("{0}/{1} ページ", page, num_tmp);
		mTopLabelPager.text = text;
		mButtomLabelPager.text = text;
	}
}
