/*
 * Confirms and sends guild invitations for the users selected on the invitation screen. Start
 * builds one row per user from GameContext.mGuildInvitationSelectDatas and returns straight to the
 * invitation panel if there is no selection. InvClick shows a confirmation with the selected
 * count, and its second button enters STATE_SEND, which posts the users and message to
 * guildMemberInvPost. On success the refreshed invitation list goes back into GameContext, the
 * selection is cleared and the finish dialog returns to the invitation panel. Known error codes
 * show a dialog and fall back to STATE_INVALID, and network failures offer retry or reboot.
 */
using UnityEngine;
using System.Collections;

public class GuildMemberInvitationConfirm : MonoBehaviour
{
	public UILabel guildNameLabel;
	public UILabel commentLabel;

	public UIImageButton decideButton;

	public GameObject option_root;
	public GameObject panel_original;
	public GameObject panel_offset;

	public UILabel commentLengthLabel;
	public UIInput commentInput;

	enum STATE
	{
		STATE_INVALID,
		STATE_SEND,
		STATE_SEND_END,
		STATE_NETWORK_ERROR,
	}
	
	private Util.Mode<GuildMemberInvitationConfirm, STATE> mMode;

	void Start()
	{
		mMode = new Util.Mode<GuildMemberInvitationConfirm, STATE>(this);
		
		// Disabled at first, then set by ValidateComment at the end of Start and on every Update
		// through MessageEnter.
		decideButton.isEnabled = false;
		
		guildNameLabel.text = GameContext.instance.mPlayerData.GuildName;

		// Without a selection there is nothing to confirm, so it jumps back and skips building
		// rows.
		if (GameContext.instance.mGuildInvitationSelectDatas == null) {
			ReturnClick();
			return;
		}

        var length = GameContext.instance.mGuildInvitationSelectDatas.Length;
        var height = 0.0f;

		for (int i = 0; i < length; i++) {
			int num = i;
			var offset = GameObject.Instantiate(panel_original) as GameObject;
			offset.transform.parent = panel_offset.transform;
			// height accumulates -180 per row, ending at -180*length; for example, 4 rows put
			// option_root at y = -720, one step below the last row at -540.
			height += -180;

			offset.transform.localPosition = new Vector3(0, -180 * num, 0);
			GuildMemberInvitationConfirmPanel panel = offset.GetComponent<GuildMemberInvitationConfirmPanel>();
			if (panel != null) {
				var data = GameContext.instance.mGuildInvitationSelectDatas[i];
				panel.SetData(this, data);
			}

		}

		option_root.transform.localPosition = new Vector3(0, height, 0);
		
		decideButton.isEnabled = ValidateComment();

		// Marks the enclosing NGUI panel dirty so the new rows are drawn.
		UIPanel parent_panel = NGUITools.FindInParents<UIPanel>(this.transform);
        if (parent_panel != null) {
			parent_panel.SetDirty();
		}

	}
	
	void Update()
	{
		mMode.Proc();

		MessageEnter ();
	}

	void STATE_SEND_Init()
	{
		GuildMemberInvitationCommitPacket packet;
		packet = new GuildMemberInvitationCommitPacket(GameContext.instance.mSession);
		// The message loses CRLF pairs first, then any single \n or \r.
		packet.SetCount( GameContext.instance.mGuildInvitationSelectDatas , commentLabel.text.Replace("\r\n", string.Empty).Replace ("\n", string.Empty).Replace ("\r", string.Empty) );

        // The packet serializes itself, and the resulting string goes straight into the request
        // path.
        string json = GuildMemberInvitationCommitPacket.ToJson(ref packet);

		ServerModule module = new ServerModule("guildMemberInvPost/" + json);
		module.SetCallBackOnLoadEnd(( m ) => {
			
			ServerModule reqModule = m as ServerModule;
			if (reqModule != null) {
				if( reqModule.Request.exception != null || !ServerModule.isSuccess(reqModule)) {
					
					CommonDialog.GetInstance().SetButton0_CallBack ( () => {
						
						CommonDialog.GetInstance().SetNextCallBack( () => {
							// Retry re-sends the same module, so its reply comes back through this
							// same callback.
							MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
						});
						
						return -1;
					});
					
					CommonDialog.GetInstance().SetButton1_CallBack ( () => {
						
						CommonDialog.GetInstance().SetNextCallBack( () => {
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						
						return -1;
					});
					
					CommonDialog.GetInstance().Show(1);
					
					mMode.Set(STATE.STATE_NETWORK_ERROR);
					
				}else{
					
					string responseText = reqModule.Request.response.Text;
					AppDebug.Log(responseText);
					string json_hash = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR,responseText,null);
					AppDebug.Log(json_hash);
					Hashtable rjsonHash = Dorbetor.NewJSON.JsonDecode(json_hash) as Hashtable;
					
					bool isErr = false;
					// Error codes "3" and "6" share dialog 85, "16" shows dialog 194 and "17"
					// shows dialog 195; each of them returns to STATE_INVALID. Any other err
					// value, or none, takes the success path.
					if (rjsonHash.ContainsKey("err"))
					{
						string errValue = rjsonHash["err"] as string;					
						if (errValue.Equals("3")) {
							isErr = true;
							CommonDialog.GetInstance().Show(85);
							mMode.Set(STATE.STATE_INVALID);
						}else if (errValue.Equals("6")) {
							isErr = true;
							CommonDialog.GetInstance().Show(85);
							mMode.Set(STATE.STATE_INVALID);
						}
						
						if(errValue.Equals("16")) {
							CommonDialog.GetInstance().Show(194);
							mMode.Set(STATE.STATE_INVALID);
							isErr = true;
						}else if (errValue.Equals("17")) {
							// 脱退制限中に連合を脱退したら出るエラー時
							CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string comment, ref string button0, ref string button1, ref string button2) => {
								// For "17" the dialog's {0} becomes the server's limit_date;
								// without that key the whole comment is replaced by a fixed
								// message.
								if (rjsonHash.ContainsKey("limit_date")) {
									string limitDate = rjsonHash["limit_date"].ToString();
									comment = string.Format(comment, limitDate);
								}else{
									comment = "脱退制限により連合に加入できませんでした。";
								}
							});

							CommonDialog.GetInstance().Show(195);
							mMode.Set(STATE.STATE_INVALID);
							isErr = true;
						}
					}

					if( !isErr ) {
						// Writing the reply into GameContext.mGuildInvitationDatas and clearing
						// the selection makes the invitation screen take its cached path, with no
						// rows prechecked.
						GuildMemberInvitationDataList.ConvertFromJson(ref GameContext.instance.mGuildInvitationDatas, rjsonHash);
						GameContext.instance.UpdatePlayerDataFromJson(rjsonHash);
						GameContext.instance.mGuildInvitationSelectDatas = null;

						mMode.Set(STATE.STATE_SEND_END);

					}			
				}
			}
			return true;
		});
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);

	}
	
	void STATE_SEND_END_Init()
	{
		
		CommonDialog.GetInstance().SetButton0_CallBack ( () => {
			
			// The finish dialog's button returns to the invitation list.
			GameContext.instance.getMainScreenScript().jumpPanel(PanelState._Stat._GuildMemberInvitation);
			return -1;
		});
		CommonDialog.GetInstance().Show (45);
	}

    public void InvClick()
    {
        // {0} is the number of selected users; Start guarantees a selection exists before this can
        // be clicked.
        CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string comment, ref string button0, ref string button1, ref string button2) => {
        
            comment = string.Format(comment, GameContext.instance.mGuildInvitationSelectDatas.Length.ToString());
        
        });

		// Only the second button is wired here, and it starts the send.
		CommonDialog.GetInstance().SetButton1_CallBack ( () => {

			mMode.Set (STATE.STATE_SEND);
			return -1;
		});
		
		CommonDialog.GetInstance().Show(44);
    }

    public void ReturnClick()
    {
        // Leaves both GameContext handoff fields untouched, so the invitation screen restores its
        // list and checked rows.
        GameContext.instance.getMainScreenScript().jumpPanel(PanelState._Stat._GuildMemberInvitation);
    }

	public void MessageEnter() {
		decideButton.isEnabled = ValidateComment();
	}

	/// <summary>
	/// Same rule as the guild name check: ASCII and full-width spaces are removed, and anything
	/// left counts as a message.
	/// </summary>
	bool ValidateComment() {
		string text = commentLabel.text;
		text = text.Replace(" ", string.Empty).Replace("　", string.Empty);
		if(text.Length <= 0){
			return false;
		}
		return true;
	}
	
	public void CommentOnChange() {
		// Shows current length over the input's limit, for example "12/100".
		commentLengthLabel.text = commentInput.value.Length.ToString() + "/" + commentInput.characterLimit.ToString();
	}
}
