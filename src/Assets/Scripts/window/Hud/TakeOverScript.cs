/*
 * Runs the account take-over panel. It sets a password for the player's own take-over ID, and it
 * submits another ID and password to take over that account. Each request builds a TakeOverParam
 * from the current session and turns its fields into a Hashtable. The table is encoded into the
 * ServerModule path, and the result is handled in the load-end callback. mMode records which
 * request is in flight, so repeat clicks are ignored until the callback returns it to STATE_EXEC.
 * Update re-checks every frame whether the two buttons may be enabled, based on the input fields.
 */
using UnityEngine;
using System.Collections;
using static Dorbetor.NewJSON;

public class TakeOverScript : MonoBehaviour
{
	/// <summary>
	/// Session-backed request payload. JsonFieldAttribute writes its two fields to the JSON keys
	/// take_over_id and take_over_password.
	/// </summary>
	public class TakeOverParam : SessionData {
		[JsonFieldAttribute("take_over_id", typeof(string))]
		protected string take_over_id = string.Empty;
		[JsonFieldAttribute("take_over_password", typeof(string))]
		protected string take_over_password = string.Empty;

		/// <summary>
		/// 初期化
		/// </summary>
		public TakeOverParam(Ralnezo.CmnAccount.SessionKey _sessionKey)
		: base(_sessionKey) {
		}
		/// <summary>
		/// 初期化
		/// </summary>
		public TakeOverParam(SessionData _sessionKey)
		: base(_sessionKey) {
		}
		/// <summary>
		/// 複製(値渡し)
		/// </summary>
		public TakeOverParam(TakeOverParam src)
		: base(src) {
			// The base constructor copies the session part, and Copy adds the two take-over
			// fields.
			Copy(src);
		}
		public void Copy(TakeOverParam src) {
			take_over_id = src.take_over_id;
			take_over_password = src.take_over_password;
		}
		public void setSetting( string _take_over_id, string _take_over_password ){
			take_over_id = _take_over_id;
			take_over_password = _take_over_password;
		}
	}

	public	UILabel	takeOverIdLabel = null;
	public	UIImageButton takeOverPasswordSettingButton = null;
	public	UIImageButton takeOverButton = null;

	public	UILabel	passwordSettingLabel = null;
	public	UILabel	passwordRecomSettingLabel = null;	//　パスワード再確認
	public	UILabel	takeOverSendIdLabel = null;
	public	UILabel	takeOverSendPasswordLabel = null;

	private	enum STATE {
		STATE_EXEC,
		STATE_PASSWORD_SENDING,
		STATE_TAKE_OVER_SENDING,
		STATE_NETWORK_ERROR,
	};

	private Util.Mode<TakeOverScript, STATE> mMode;

	void Start()
	{
		// Both buttons start disabled until the per-frame checks in Update find valid input.
		mMode = new Util.Mode<TakeOverScript, STATE>(this);
		mMode.Set(STATE.STATE_EXEC);

		takeOverButton.isEnabled = false;
		takeOverPasswordSettingButton.isEnabled = false;
	}

	void OnEnable()
	{
		// OnEnable runs before Start when the object is first activated, so mMode may not exist
		// yet and is created here if needed. Each later activation refreshes the shown ID and
		// returns to STATE_EXEC.
		if( takeOverIdLabel != null && GameContext.instance != null && GameContext.instance.mPlayerData != null )
		{
			takeOverIdLabel.text = GameContext.instance.mPlayerData.TakeOverId;
			if( mMode == null)
			{
				mMode = new Util.Mode<TakeOverScript, STATE>(this);
			}
			mMode.Set(STATE.STATE_EXEC);
		}
	}

	void Update(){
		// The button checks run after Proc on every frame. They overwrite any isEnabled value that
		// a click handler set on the previous frame.
		mMode.Proc();
		InputTextTakeOverSendIdEnter();
		InputTextPaswordReconfirmSettingEnterCheck();
	}

	void enableCollider(bool enable){
		// Passing true also finds colliders on inactive children.
		UnityEngine.Collider[] c = this.gameObject.GetComponentsInChildren<UnityEngine.Collider>(true);
		foreach( UnityEngine.Collider ci in c ){
			ci.enabled = enable;
		}
	}

	/// <summary>
	/// パスワードを設定ボタン押下時の処理
	/// </summary>
	public void TakeOverPasswordSettingClick()
	{
		// Ignores the click while a password-setting request is in flight.
		if (mMode.EnumMode == STATE.STATE_PASSWORD_SENDING) {
			return;
		}

		if (GameContext.instance != null)
		{
			GameContext.instance.playSE(AudioDB.Category.Common, (int)AudioDB.Common.SE_btn_decide);
		}

		UIInput input = passwordSettingLabel.GetComponent<UIInput>();
		UIInput inputRe = passwordRecomSettingLabel.GetComponent<UIInput>();
		// The mismatch check only applies once the reconfirm field has some text.
		if( inputRe.value.Length > 0 && input.value != inputRe.value ){
			CommonDialog.GetInstance().Show(GameWebAPI.RespDataMA_MessageMasterAdd.MA_MessageMaster.PASSWORD_RECONFIRM_DIFFERENCE);
			takeOverPasswordSettingButton.isEnabled = false;
			return;
		}

		// The state is set before sending, so further clicks return early until the callback
		// resets it.
		mMode.Set(STATE.STATE_PASSWORD_SENDING);
		var input_data = new Hashtable();
		var param = new TakeOverParam(GameContext.instance.mSession);
		// Sends the player's own TakeOverId together with the new password.
		param.setSetting( GameContext.instance.mPlayerData.TakeOverId, input.value);
		JsonConverter.ToJsonFiled(param, ref input_data);

		string json = NetworkSecurity.JsonEncode(input_data);
        ServerModule module = new ServerModule("takeOver/setting/" + json);
		module.SetCallBackOnLoadEnd((m) => {
			var handler = m as ServerModule;
			if (handler != null) {
				// A request exception or a non-success result counts as failure. Error code 503
				// hands control to bootScript to reset and leave the take-over flow. Any other
				// failure shows a dialog whose button re-requests this same module. On these paths
				// mMode stays in STATE_PASSWORD_SENDING.
				if (handler.Request.exception != null || ServerModule.isSuccess(handler) == false) {
					if( ServerModule.getErrorcode( handler ) == 503 ) {
						bootScript boot = FindObjectOfType< bootScript >();
						if( boot != null ){
							boot.ResetTakeOverFromTakeOver();
							boot.TakeOverReturnClick();
						}
					} else {
						CommonDialog.GetInstance().SetButton0_CallBack(()=>{
							CommonDialog.GetInstance().SetNextCallBack(()=>{
								MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
							});
							return -1;
						});
						CommonDialog.GetInstance().Show(GameWebAPI.RespDataMA_MessageMasterAdd.MA_MessageMaster.SERVER_CONECTION_EXCEPTION);
					}
				} else {
					var json_text = handler.Request.response.Text;
					// The response is decrypted in X_OR mode before JSON decoding.
					json_text = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, json_text);
					Hashtable data = Dorbetor.NewJSON.JsonDecode(json_text) as Hashtable;

					GameContext.instance.UpdatePlayerDataFromJson(data);

					// This callback must be registered before Show. It fills the message's
					// placeholder with the new take-over limit date, read from the player data
					// that was just updated.
					CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string comment, ref string button0, ref string button1, ref string button2 ) => {
						comment = string.Format(comment, GameContext.instance.mPlayerData.TakeOverLimitDateTimeStr);
						} 
					);
					CommonDialog.GetInstance().Show(GameWebAPI.RespDataMA_MessageMasterAdd.MA_MessageMaster.TAKE_OVER_PERIOD_UPDATE);

					mMode.Set(STATE.STATE_EXEC);
				}
			}
			return true;
		});
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
	}

	/// <summary>
	/// 引継ぎ
	/// </summary>
	public void TakeOverClick()
	{
		// The empty-field check runs before the in-flight check, so its dialog can appear even
		// while a submit is pending.
		if(takeOverSendIdLabel.text.Length == 0 || takeOverSendPasswordLabel.text.Length == 0)
		{
			if (GameContext.instance != null)
			{
				GameContext.instance.playSE(AudioDB.Category.Common, (int)AudioDB.Common.SE_btn_decide);
			}

			CommonDialog.GetInstance().Show(GameWebAPI.RespDataMA_MessageMasterAdd.MA_MessageMaster.INHERITANCE_ID_FAILED);
			takeOverButton.isEnabled = false;
			return;
		}

		if (mMode.EnumMode == STATE.STATE_TAKE_OVER_SENDING) {
			return;
		}

		if (GameContext.instance != null)
		{
			GameContext.instance.playSE(AudioDB.Category.Common, (int)AudioDB.Common.SE_btn_decide);
		}

		// Reads the typed values through the UIInput components, while the emptiness check above
		// reads the labels' text.
		mMode.Set(STATE.STATE_TAKE_OVER_SENDING);
		var input0 = takeOverSendIdLabel.GetComponent<UIInput>();
		var input1 = takeOverSendPasswordLabel.GetComponent<UIInput>();
		var input_data = new Hashtable();
		var param = new TakeOverParam(GameContext.instance.mSession);
		param.setSetting ( input0.value, input1.value );
		JsonConverter.ToJsonFiled(param, ref input_data);
		//ダミーサーバーか
		input_data.Add("dummy", (MonoBehaviourSingleton<ServerManager>.GetInstance().serverType == ServerManager.SERVER_TYPE.TERMINAL_SERVER)?true:false );
		string json = NetworkSecurity.JsonEncode(input_data);
		ServerModule module = new ServerModule("takeOver/submit/" + json);
		module.SetCallBackOnLoadEnd((m) => {
			var handler = m as ServerModule;
			if (handler != null) {
				if (handler.Request.exception != null || ServerModule.isSuccess(handler) == false) {
					// The failure handling matches the password-setting request: 503 goes back
					// through bootScript, and anything else offers a retry of the same module.
					if( ServerModule.getErrorcode( handler ) == 503 ) {
						bootScript boot = FindObjectOfType< bootScript >();
						if( boot != null ){
							boot.ResetTakeOverFromTakeOver();
							boot.TakeOverReturnClick();
						}
					} else {
						CommonDialog.GetInstance().SetButton0_CallBack(()=>{
							CommonDialog.GetInstance().SetNextCallBack(()=>{
								MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
							});
							return -1;
						});
						CommonDialog.GetInstance().Show(GameWebAPI.RespDataMA_MessageMasterAdd.MA_MessageMaster.SERVER_CONECTION_EXCEPTION);
					}
				} else {
					var json_text = handler.Request.response.Text;
					json_text = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, json_text);
					Hashtable data = Dorbetor.NewJSON.JsonDecode(json_text) as Hashtable;
					//エラーコードが帰ってきている場合は、エラー処理を行う
					int err_value = 0;
					// A missing, empty or non-numeric "err" leaves err_value at 0, which is the
					// success branch. For example, "5" parses to 5 and shows the password-mismatch
					// dialog.
					if( data.Contains("err") == true ){
						string err_text = data["err"].ToString();
						if( string.IsNullOrEmpty( err_text ) == false ){
							int.TryParse( err_text, out err_value );
						}
					}

					switch( err_value ) {
					//ＩＤが見つからない
					case 4: 
						CommonDialog.GetInstance().Show(WebAPI.InherenceIdNotExist);
						break;
					//パスワードが一致しない
					case 5: 
						CommonDialog.GetInstance().Show(WebAPI.InherencePassWordMismatch);
						break;
					//再設定を必要とする
					case 14: 
						CommonDialog.GetInstance().Show(WebAPI.InherencePassWordReset);
						break;
					//会員コードのユーザの使用不可設定
					case 15: 
						CommonDialog.GetInstance().Show(WebAPI.InherenceUnavailable);
						break;
					case 0:
						//正常に引き継ぎ完了
						Ralnezo.CmnAccount.SessionKey newkey = new Ralnezo.CmnAccount.SessionKey();
						newkey.sid = data["sid"] as string;
	
						GameContext.instance.NetworkInit(newkey);

						PlayerPrefs.SetInt("ACCEPTABLE_USE_POLICY", 1 );
						PlayerPrefs.SetInt("DeckSelectDispIndex",0);
						PlayerPrefs.SetInt("DeckCurrentEditDeckIndex",0);
						PlayerPrefs.SetInt("DeckCurrentEditMemberIndex",0);

						// System, player, card, deck and asset data are all loaded from the same
						// response before saving.
						SystemInitData.ConvertFromJson( ref GameContext.instance.mSystemData, data );
						GameContext.instance.UpdatePlayerDataFromJson(data);
						GameContext.instance.UpdateCardDataFromJson(data);
						GameContext.instance.UpdateDeckDataFromJson(data);
						GameContext.instance.UpdateAssetDataFromJson(data);

						//更新出来たら一度ローカルセーブしておく
						GameContext.instance.defaultSaveData();

						// Shows the TakeOverId from the refreshed player data, which is the ID of
						// the account now in use.
						takeOverIdLabel.text = GameContext.instance.mPlayerData.TakeOverId;
						CommonDialog.GetInstance().Show(GameWebAPI.RespDataMA_MessageMasterAdd.MA_MessageMaster.SUCCESS_SUCCESSION);
						break;

					default:
						// For an unrecognised error code, the dialog's button returns through
						// bootScript instead of retrying.
						CommonDialog.GetInstance().SetButton0_CallBack(()=>{
							CommonDialog.GetInstance().SetNextCallBack(()=>{
								bootScript boot = FindObjectOfType< bootScript >();
								if( boot != null ){
									boot.ResetTakeOverFromTakeOver();
									boot.TakeOverReturnClick();
								}
							});
							return -1;
						});
						CommonDialog.GetInstance().Show(GameWebAPI.RespDataMA_MessageMasterAdd.MA_MessageMaster.SERVER_CONNECTION_ERROR);
						break;

					}

					// Every parsed err_value returns to STATE_EXEC, including the error dialogs.
					mMode.Set(STATE.STATE_EXEC);
				}
			}
			return true;
		});
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);


	}

	/// <summary>
	/// パスワード入力中の処理
	/// </summary>
	public void InputTextPaswordSettingEnter()
	{
		var length = passwordSettingLabel.text.Length;
		// The password must be 6 to 12 characters, inclusive, measured on the label text. This
		// handler can only disable the button; enabling is left to the reconfirm handlers.
		if (length < 6 || length > 12)
		{
			CommonDialog.GetInstance().Show(GameWebAPI.RespDataMA_MessageMasterAdd.MA_MessageMaster.INPUT_CHAR_NUM_OVER_TAKE_OVER);
			takeOverPasswordSettingButton.isEnabled = false;
			return;
		}
		UIInput input = passwordSettingLabel.GetComponent<UIInput>();
		UIInput inputRe = passwordRecomSettingLabel.GetComponent<UIInput>();
		if( inputRe.value.Length > 0 && input.value != inputRe.value ){
			CommonDialog.GetInstance().Show(GameWebAPI.RespDataMA_MessageMasterAdd.MA_MessageMaster.PASSWORD_RECONFIRM_DIFFERENCE);
			takeOverPasswordSettingButton.isEnabled = false;
			return;
		}
	}

	/// <summary>
	/// パスワード再確認入力中の処理
	/// </summary>
	public void InputTextPaswordReconfirmSettingEnter()
	{
		var length = passwordRecomSettingLabel.text.Length;
		// Only the reconfirm field's length is checked here. The setting field is compared for
		// equality below but not checked for length.
		if (length < 6 || length > 12)
		{
			CommonDialog.GetInstance().Show(GameWebAPI.RespDataMA_MessageMasterAdd.MA_MessageMaster.INPUT_CHAR_NUM_OVER_TAKE_OVER);
			takeOverPasswordSettingButton.isEnabled = false;
			return;
		}
		UIInput input = passwordSettingLabel.GetComponent<UIInput>();
		UIInput inputRe = passwordRecomSettingLabel.GetComponent<UIInput>();
		// Unlike the setting-field handler, any difference fails here, even when the other field
		// is empty.
		if( input.value != inputRe.value ){
			CommonDialog.GetInstance().Show(GameWebAPI.RespDataMA_MessageMasterAdd.MA_MessageMaster.PASSWORD_RECONFIRM_DIFFERENCE);
			takeOverPasswordSettingButton.isEnabled = false;
			return;
		}
		takeOverPasswordSettingButton.isEnabled = true;
	}
	/// <summary>
	/// Silent per-frame check with no dialogs. Both fields must be 6 to 12 characters and equal, so
	/// "abc123" in each enables the button, while "abc12" does not.
	/// </summary>
	public void InputTextPaswordReconfirmSettingEnterCheck()
	{
		var length = passwordRecomSettingLabel.text.Length;
		if (length < 6 || length > 12)
		{
			takeOverPasswordSettingButton.isEnabled = false;
			return;
		}
		length = passwordSettingLabel.text.Length;
		if (length < 6 || length > 12)
		{
			takeOverPasswordSettingButton.isEnabled = false;
			return;
		}
		UIInput input = passwordSettingLabel.GetComponent<UIInput>();
		UIInput inputRe = passwordRecomSettingLabel.GetComponent<UIInput>();
		if( input.value != inputRe.value ){
			takeOverPasswordSettingButton.isEnabled = false;
			return;
		}
		takeOverPasswordSettingButton.isEnabled = true;
	}


	// 引き継ぎIDの入力
	public	void InputTextTakeOverSendIdEnter(){
		// The take-over button is enabled only while both the ID and the password labels have
		// text.
		if(takeOverSendIdLabel.text.Length > 0 && takeOverSendPasswordLabel.text.Length > 0 )
		{
			takeOverButton.isEnabled = true;
		}
		else
		{
			takeOverButton.isEnabled = false;
		}
	}

	/// <summary>
	/// 引き継ぎのパスワードの入力
	/// </summary>
	public	void	InputTextTakeOverSendPasswordEnter(){
		InputTextTakeOverSendIdEnter();
	}

	/// <summary>
	/// ユーザー引継ぎＩＤをコピーする
	/// </summary>
	public void CopyTakeOverIdClick()
	{
		// The select sound plays only when the clipboard plugin reports success.
		if( CopyClipBoardPlugin.SetClipBoard( takeOverIdLabel.text ) ){
			if (GameContext.instance != null)
			{
				GameContext.instance.playSE(AudioDB.Category.Common, (int)AudioDB.Common.SE_btn_select);
			}
		}
	}
}
