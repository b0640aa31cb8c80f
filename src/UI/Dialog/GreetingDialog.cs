/*
 * GreetingDialog shows a single greeting-entry panel, loaded from a resource and placed inside the
 * shared CommonDialog, then checks the message and sends it to the server. When another common
 * dialog is already open, ShowCommonDialog saves the open request, and Update replays it once that
 * dialog closes. SendGreeting rejects an empty or too-long message, encodes the session, target ID
 * and message, and sends the request. Its response callback then shows a success, error or
 * retry/reboot dialog. mMode is WAITING or REQUESTING. In WAITING, Update trims the input,
 * refreshes the counter, and destroys the instance once no common dialog is open.
 */
using UnityEngine;
using System.Collections;
using Dorbetor;

public class GreetingDialog : MonoBehaviour
{
	private static GreetingDialog _instance = null;
	/// <summary>
	/// Awake on an instantiated copy destroys that copy if an instance already exists.
	/// </summary>
	public static GreetingDialog GetInstance()
	{
		if (_instance == null) {
			GameObject prefab = Resources.Load ("GreetingDialogContent") as GameObject;
			GameObject obj = Object.Instantiate (prefab) as GameObject;
			obj.name = "GreetingDialogContent";
			_instance = obj.GetComponent<GreetingDialog>();
		}

		return _instance;
	}

	/// <summary>
	/// Text longer than this shows a red counter while typing and is rejected with dialog 84 when
	/// sent.
	/// </summary>
	private const int MAX_NUM = 50;
	public UIInput inputText;
	public UILabel labelNum;

	public delegate void VoidDelegate ();
	/// <summary>
	/// Only one deferred open is held, and a newer one replaces an older one.
	/// </summary>
	VoidDelegate callbackWaitingShowDialog = null;
	
	private Util.Mode<GreetingDialog, STATE> mMode;
	private enum STATE
	{
		WAITING,
		REQUESTING,
	}

	void Awake()
	{

		if (_instance != null) {
			Destroy (this.gameObject);
			return;
		}
		_instance = this;

		if (_instance == null) {
			Destroy(this.gameObject);
			return;
		}
	}

	void OnDestroy()
	{
		Debug.Log ("GreetingDialog::OnDestroy");
	}

	void Start ()
	{
		this.mMode = new Util.Mode<GreetingDialog, STATE> (this);
		this.mMode.Set (STATE.WAITING);
	}

	void Update ()
	{
		if (this == null) {
			Debug.Log("ouch");
		}
		this.mMode.Proc ();
		
		if (this.mMode.Get () == STATE.WAITING) {
			// Line breaks are stripped every frame, so "ab\ncd" becomes "abcd" and the counter
			// reads "4 / 50".
			string s = this.inputText.value;
			s = s.Replace("\r", string.Empty);
			s = s.Replace("\n", string.Empty);
			this.inputText.value = s;
			
			int num = this.inputText.value.Length;
			
			this.labelNum.text = num + " / " + MAX_NUM;
			
			if (num > MAX_NUM) {
				// "[FF0000]" is an NGUI colour tag that turns the counter red.
				this.labelNum.text = "[FF0000]" + this.labelNum.text;
			}
		}
		
		// The stored open request runs only after the blocking dialog has closed, and it is
		// cleared so it runs once.
		if (callbackWaitingShowDialog != null && CommonDialog.IsExecDialog () == false) {
			this.callbackWaitingShowDialog.Invoke();
			this.callbackWaitingShowDialog = null;
		}

		//クライアント側でのダイアログ終了（各種キャンセル等）的な情報のフック
		if (this.mMode.Get () == STATE.WAITING && CommonDialog.IsExecDialog () == false) {
			this.Clear ();
		}
	}

	void Clear()
	{
		// When a common dialog is open, this only closes it. A later Update in WAITING then
		// destroys the instance.
		if (CommonDialog.IsExecDialog())
		{
			CommonDialog.GetInstance().ForceClose();
		}
		else if (_instance != null) {
			Destroy(_instance.gameObject);
			_instance = null;
		}
	}

	public static void ForceDestroy()
	{
		if (_instance != null) {
			_instance.Clear();
		}
	}
	
	//マイページからコール
	public void ShowDialog (string targetPublicID)
	{
		this.ShowDialog (targetPublicID, string.Empty);
	}
	
	public void ShowDialog (string targetPublicID, string initialMessage)
	{
		this.ShowCommonDialog (2, delegate {
			CommonDialog.GetInstance().SetOpeningCallBack(
				delegate(ref  string title, ref string contents, ref string button0, ref  string button1, ref string button2)
				{
					contents = string.Empty;
					title = "挨拶入力";
					button0 = "書き込む";
					//リソースに共通の閉じるボタンが入っていないので、再設定する
					CommonDialog.GetInstance().closeButton.gameObject.SetActive(true);
					GreetingDialog._instance.inputText.defaultText = string.Empty;
					GreetingDialog._instance.inputText.value = initialMessage;
					CommonDialog.GetInstance().AttachChildren(GreetingDialog._instance.transform, true);
					GreetingDialog._instance.transform.localScale = new Vector3(1f, 1f, 1f);
				});

			CommonDialog.GetInstance().SetButton0_CallBack(
				delegate()
				{
					// The message is read before ForceClose, so the text as typed is what gets
					// sent.
					var message = this.inputText.value;
					CommonDialog.GetInstance().ForceClose();
					this.SendGreeting(targetPublicID, message);
					return -1;
				});
		});
	}

	void ShowCommonDialog (int id, VoidDelegate preOpenCallback)
	{
		if (CommonDialog.IsExecDialog ()) {
			this.callbackWaitingShowDialog = delegate {
				this.ShowCommonDialog(id, preOpenCallback);
			};
		} else {
			// On close, this object is detached from the common dialog it was attached to in the
			// opening callback.
			CommonDialog.GetInstance ().SetClosedCallBack (
				delegate {
					this.transform.parent = null;
				});
			
			preOpenCallback();

			CommonDialog.ShowDialog (id);
		}
	}

	void SendGreeting (string targetPublicID, string message)
	{
		// Button 0 of the empty-message and too-long dialogs reopens the input prefilled with the
		// same message, so it can be edited.
		if (message.Length == 0)
		{
			this.ShowCommonDialog (86, delegate {
				CommonDialog.GetInstance().SetButton0_CallBack(
					delegate()
					{
						CommonDialog.GetInstance().ForceClose();
						this.ShowDialog(targetPublicID, message);
						return -1;
					});
			});
			return;
		}

		if(message.Length > MAX_NUM)
		{
			this.ShowCommonDialog (84, delegate {
				CommonDialog.GetInstance().SetButton0_CallBack(
						delegate()
						{
							CommonDialog.GetInstance().ForceClose();
							this.ShowDialog(targetPublicID, message);
							return -1;
						});
			});
			return;
		}

		if (GameContext.instance == null || GameContext.instance.mSession == null) {
			Debug.Log ("error!");
			return;
		}
		
		// The payload is the session fields plus the master version, "pid" and "msg", XOR-encoded
		// and added to the request path.
		var table = new System.Collections.Hashtable();
		JsonConverter.ToJsonFiled (GameContext.instance.mSession, ref table);
		table = SessionData.SetMasterVersion (table);
		table.Add ("pid", targetPublicID);
		table.Add ("msg", message);

        var json = NetworkSecurity.JsonEncode(table, Ralnezo.Security.Mode.X_OR);

		var m = new ServerModule ("sendGreeting/" + json);
		m.SetCallBackOnLoadEnd (
			delegate(IServerModule im) {
				// Any response puts the mode back to WAITING, which lets Update clear the dialog
				// once no common dialog is showing.
				this.mMode.Set(STATE.WAITING);

				var serverModule = im as ServerModule;
				if (serverModule != null)
				{
					if (this == null)
					{
						return true;
					}
					
					// When the request fails, dialog 1 offers a resend of the same module (button
					// 0, back to REQUESTING) or a game reboot (button 1).
					if (serverModule.Request.exception != null || !ServerModule.isSuccess (serverModule))
					{
						CommonDialog.GetInstance().SetButton0_CallBack(
							delegate()
							{
								CommonDialog.GetInstance().SetNextCallBack(
									delegate()
									{
										MonoBehaviourSingleton<ServerManager>.GetInstance().Request(m);
										this.mMode.Set(STATE.REQUESTING);
									});
								return -1;
							});
						CommonDialog.GetInstance().SetButton1_CallBack(
							delegate()
							{
								CommonDialog.GetInstance().SetNextCallBack(
									delegate()
									{
										GameContext.instance.sceneControllerScript.rebootGame();
									});
								return -1;
							});
						CommonDialog.GetInstance().Show(1);
						return true;
					}
					string strContents = serverModule.Request.response.Text;

                    strContents = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, strContents, null);
                    AppDebug.Log(strContents);

					var responseHashTable = Dorbetor.NewJSON.JsonDecode(strContents) as System.Collections.Hashtable;
					// A response that can't be decoded, or one that has an "err" key, shows
					// network error dialog 157.
					if(responseHashTable == null || responseHashTable.ContainsKey("err"))
					{
						this.ShowNetworkErrorDialog();
						return true;
					}

					bool succeed = bool.Parse(responseHashTable["succeed"].ToString());

					if(!succeed)
					{
						Debug.Log (responseHashTable["err_msg"].ToString());
						// Any other err_msg gets the same retry-or-reboot choice as a failed
						// request.
						if(responseHashTable["err_msg"].ToString() == "3")
						{
							//相手が退会してるのでOKしかない
							this.ShowErrorDialog();
						}
						else
						{

							CommonDialog.GetInstance().SetButton0_CallBack(
								delegate()
								{
									CommonDialog.GetInstance().SetNextCallBack(
										delegate()
										{
											MonoBehaviourSingleton<ServerManager>.GetInstance().Request(m);
											this.mMode.Set(STATE.REQUESTING);
										});
									return -1;
								});
							CommonDialog.GetInstance().SetButton1_CallBack(
								delegate()
								{
									CommonDialog.GetInstance().SetNextCallBack(
										delegate()
										{
											GameContext.instance.sceneControllerScript.rebootGame();
										});
									return -1;
								});
							CommonDialog.GetInstance().Show(1);
						}
					}
					else
					{
						var userName = responseHashTable["user_name"].ToString();
						this.ShowCommonDialog (117, delegate{
							CommonDialog.GetInstance().SetOpeningCallBack(
								delegate(ref  string title, ref string contents, ref string button0, ref  string button1, ref string button2)
								{
									// The user name from the server fills the placeholder in
									// dialog 117's text.
									contents = string.Format (contents, userName);
								});
						});
					}
				}
				return true;
			});
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request(m);
		
		// REQUESTING is set after sending, which keeps Update from clearing the instance while it
		// waits for the response.
		this.mMode.Set (STATE.REQUESTING);
	}

	void ShowErrorDialog ()
	{
		this.ShowCommonDialog (85, delegate {
		});
	}

	void ShowNetworkErrorDialog()
	{
		CommonDialog.GetInstance ().SetButton0_CallBack (
			delegate {
				return -1;
			});
		CommonDialog.ShowDialog (157);
	}
}
