/*
 * Runs the guild creation form. Each frame, Update calls mMode.Proc, refreshes the two character
 * counters and enables the decide button only while the name holds something besides spaces. A
 * click on the create button sends mMode to a confirmation or a warning dialog. Confirming builds
 * a GuildCreatePacket from the labels and posts it to guildCreateSubmit. The reply leads to a
 * retry-or-reboot dialog on network failure, an error dialog for server error codes, or a player
 * data refresh and the finish dialog that jumps to the guild panel. The STATE_*_Init methods are
 * entry handlers tied to mMode's states by name.
 */
using UnityEngine;
using System.Collections;

public class GuildCreate : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel commnetLabel;
	public UILabel activeLabel;
	public UIImageButton decideButton;
	/// <summary>
	/// Activity policy index sent as ActiveState. Only the pull-down selection callback in
	/// GuildActiveClick assigns it.
	/// </summary>
	public int selectActiveIndex;
	
	public UILabel nameLengthLabel;
	public UILabel commentLengthLabel;
	public UIInput nameInput;
	public UIInput commentInput;
	
	private enum STATE {
		STATE_INVALID,
		STATE_DIALOG,
		STATE_DIALOG_WARN,
		STATE_DIALOG_ACTIVE_PULL_DOWN,
		STATE_SEND,
		STATE_SEND_END,
		STATE_NETWORK_ERROR,
	}
	/// <summary>
	/// State machine shared by every dialog callback in this class; Set switches state and Proc
	/// advances it once per frame.
	/// </summary>
	private Util.Mode<GuildCreate, STATE> mMode;

	void Start ()
	{
		mMode = new Util.Mode<GuildCreate, STATE>(this);
		// Starts disabled; GuildNameEnter re-evaluates it on every Update.
		decideButton.isEnabled = false;
		nameLabel.text = string.Empty;
		activeLabel.text = "未設定";
		// Default guild comment, sent unchanged if the player never edits it.
		commnetLabel.text = "連合始めました。よろしくお願いします。";
	}
	
	void Update ()
	{
		// The state machine runs before the per-frame UI refresh, so the counters and button
		// reflect any label changes made by this frame's state handling.
		mMode.Proc();
		NameInputChange();
		CommentInputChange();
		GuildNameEnter();
	}

	void STATE_DIALOG_Init()
	{
		CommonDialog.GetInstance().SetButton0_CallBack(DialogClose_Click);
		CommonDialog.GetInstance().SetButton1_CallBack(DialogSend_Click);
		CommonDialog.GetInstance().SetCloseButton_CallBack(DialogClose_Click);
		// Fills placeholders {0}, {1} and {2} of the dialog's comment with the name, the activity
		// policy and the comment as currently shown.
		CommonDialog.GetInstance ().SetOpeningCallBack ((ref string title, ref string comment, ref string button0, ref string button1, ref string button2) => {
			comment = string.Format(comment, nameLabel.text, activeLabel.text, commnetLabel.text);
		});
		CommonDialog.GetInstance().Show(64);
	}
	
	void STATE_DIALOG_WARN_Init()
	{
		// In the warning dialog the first button is also wired to DialogSend_Click.
		CommonDialog.GetInstance().SetButton0_CallBack(DialogSend_Click);
		CommonDialog.GetInstance().SetCloseButton_CallBack(DialogClose_Click);
		CommonDialog.GetInstance().Show(94);
	}

	void STATE_SEND_END_Init()
	{
		CommonDialog.GetInstance().SetButton0_CallBack ( () => {
			
			// Leaves this screen for the guild panel once the creation has succeeded.
			GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel(PanelState._Stat._Guild);
			return -1;
		});

		CommonDialog.GetInstance().SetOpeningCallBack ( (ref string title, ref string comment, ref string button0, ref string button1, ref string button2) => {
			// {0} becomes the guild name taken from player data, which the success path has just
			// refreshed from the server reply.
			comment = string.Format(comment,GameContext.instance.mPlayerData.GuildName );
		});

		CommonDialog.GetInstance().Show(65);
	}

	/// <summary>
	/// Serializes the packet fields into a Hashtable, adds the master version, encodes it in XOR
	/// mode and appends the result to the request path. The load-end callback then decides between
	/// STATE_NETWORK_ERROR, an error dialog, or STATE_SEND_END.
	/// </summary>
	int DialogSend_Click()
	{
		Hashtable hash = new Hashtable();
		JsonConverter.ToJsonFiled( new GuildCreatePacket( GameContext.instance.mSession ) {
			
			Name = nameLabel.text.Replace("\r", string.Empty).Replace ("\r", string.Empty).Replace ("\r\n", string.Empty),
			ActiveState = selectActiveIndex,
			Comment = commnetLabel.text.Replace("\r", string.Empty).Replace ("\r", string.Empty).Replace ("\r\n", string.Empty)
			
		}, ref hash);
		
		hash = SessionData.SetMasterVersion(hash);
		string postData = NetworkSecurity.JsonEncode(hash, Ralnezo.Security.Mode.X_OR);
		
		ServerModule module = new ServerModule("guildCreateSubmit/" + postData);
		module.SetCallBackOnLoadEnd((m) => {
			
			ServerModule reqModule = m as ServerModule;
			if (reqModule != null) {
				// Either a transport exception or a reply that ServerModule.isSuccess rejects
				// counts as a network failure.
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

				} else {
					
					string responseText = reqModule.Request.response.Text;
					AppDebug.Log(responseText);
					string json_hash = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR,responseText,null);
					AppDebug.Log(json_hash);
					Hashtable rjsonHash = Dorbetor.NewJSON.JsonDecode(json_hash) as Hashtable;
					
					bool isErr = false;
					// Only err values "3" and "6" get their own dialogs and leave the mode at
					// STATE_SEND; a reply with no err key, or with any other err value, takes the
					// success path.
					if (rjsonHash.ContainsKey("err"))
					{
						string errValue = rjsonHash["err"] as string;
						if (errValue.Equals("3")) {
							isErr = true;
							CommonDialog.GetInstance().Show(96);
						
						}else if (errValue.Equals("6")) {
							isErr = true;
							CommonDialog.GetInstance().Show(98);
						}
					}
					
					if (!isErr) {
						GameContext.instance.UpdatePlayerDataFromJson(rjsonHash);
						
						mMode.Set(STATE.STATE_SEND_END);
					}
				}
			}
			return true;
		});
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
		
		mMode.Set(STATE.STATE_SEND);
		return -1;
	}
	
	int DialogClose_Click()
	{
		// Closing or cancelling a dialog returns to STATE_INVALID, the idle state, which has no
		// Init handler here.
		mMode.Set(STATE.STATE_INVALID);
		return -1;
	}
	
	public void GuildNameEnter() {
		decideButton.isEnabled = ValidateName();
	}

	public void GuildCommentEnter() {
	}

	public void GuildActiveClick() {
		// The pull-down opens with the title 連合活動方針, the entries from
		// GuildActiveStateStatic.ActiveStatusString and no entry preselected (-1).
		PullDownDialog.GetInstance().SetOpeningCallBack ((ref string title, ref string[] panelList, ref int selectedIndex) => {
			title = "連合活動方針";
			panelList = GuildActiveStateStatic.ActiveStatusString;
			selectedIndex = -1;
		});
		PullDownDialog.GetInstance().SetSelectItemFunction( (PullDownPanelController pullDownPanelController) => {
			
			// Both the index sent to the server and the text shown on the form come from the
			// picked panel.
			selectActiveIndex = pullDownPanelController.GetIndex();
			activeLabel.text = pullDownPanelController.GetText();
			
			PullDownDialog.GetInstance().Close();
			mMode.Set(STATE.STATE_INVALID);
			return 0;
		});
		PullDownDialog.GetInstance().Show();
		
		mMode.Set(STATE.STATE_DIALOG_ACTIVE_PULL_DOWN);
	}

	/// <summary>
	/// Uses the same check as the per-frame button enabling, so a blank name gets the warning
	/// dialog instead of the confirmation.
	/// </summary>
	public void GuildCreateButtonClick() {
		if(!ValidateName()){
			mMode.Set(STATE.STATE_DIALOG_WARN);
		}else{
			mMode.Set(STATE.STATE_DIALOG);
		}
		
		
	}

	bool ValidateName() {
		string name = nameLabel.text;
		name = name.Replace(" ", string.Empty).Replace("　", string.Empty);
		if(name.Length <= 0){
			return false;
		}
		return true;
	}
	
	public void NameInputChange() {
		// Shows current length over the input's limit, for example "5/20".
		nameLengthLabel.text = nameInput.value.Length.ToString() + "/" + nameInput.characterLimit.ToString();
	}
	
	public void CommentInputChange() {
		commentLengthLabel.text = commentInput.value.Length.ToString() + "/" + commentInput.characterLimit.ToString();
	}

}
