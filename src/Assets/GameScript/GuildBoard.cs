using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Dorbetor;
using Ralnezo;
using Dorbetor.Cnx;
using Dorbetor.Cnx.ConnectingBase;

public class GuildBoard : MonoBehaviour
{
	private const int	page_num = 10;

	public UILabel			guildNameLabel;		// ギルド名表示.
	public UILabel			guildBoardComment;	// ギルド告知文表示.

	public UIImageButton	guildBoardWriteButton;		// ギルド掲示板書き込みボタン.
	public UIImageButton	guildBoardUpdateButton;		// ギルド掲示板更新ボタン.
	public GameObject		guildBoardPanelOriginal;	// ギルド掲示板パネル複製元.
	public GameObject		guildBoardPanelRoot;		// ギルド掲示板パネル配置Root.
	public GameObject		warnLabel;					// 掲示板読み込みエラー表示

	public GameObject		pageRoot;					// ページ移動のルートGameObject
	public UIImageButton	prevButton;					// 前のページボタン
	public UIImageButton	nextButton;					// 次のページボタン

	public GameObject		pageRoot2;					// ページ移動のルートGameObject
	public UIImageButton	prevButton2;				// 前のページボタン
	public UIImageButton	nextButton2;				// 次のページボタン

	public UILabel			GuildBoardCommentLengthLabel;		// ギルド掲示板のコメントの文字装数
	public UIInput			GuildBoardCommentInput;				// ギルド掲示板のコメント入力

	private int					current_start;		// 現在のデータ開始位置
	private int					offset;				// 掲示板用のオフセット値
	private GuildBoardPacket.UPDATE_STATUS	update;	// 掲示板用の更新種別

	private enum STATE : int
	{
		STATE_INVALID = 0,
		STATE_SEND,
		STATE_WRITE_SEND,
		STATE_DELETE_SEND,
		STATE_NETWORK_ERROR,
	}
	
	private Util.Mode<GuildBoard, GuildBoard.STATE>	mMode;
	private GuildBoardDataList		result_datas;
	private GuildBoardData			delete_data;

	private void Awake()
	{
		mMode = new Util.Mode<GuildBoard, GuildBoard.STATE>(this);
		mMode.Set(STATE.STATE_SEND);
	}
	// 初期化.
	private void Start()
	{
		result_datas = new GuildBoardDataList(GameContext.instance.mSession);
		// ギルド名
		guildNameLabel.text = GameContext.instance.mPlayerData.GuildName;
		// ギルド掲示板書き込みボタン.
		guildBoardWriteButton.isEnabled = false;
		guildBoardUpdateButton.isEnabled = false;
		pageRoot.SetActive(false);
		pageRoot2.SetActive(false);
	}
	private void Update()
	{
		mMode.Proc();
		CommentOnChange();
		BoardCommentInputEnter();
	}
	void STATE_INVALID_Init()
	{
		DeleteEnable(true);
	}
	void STATE_SEND_Init()
	{
		DeleteEnable(false);												// 削除ボタンを押させないようにしておく
		guildBoardWriteButton.isEnabled = false;
		guildBoardUpdateButton.isEnabled = false;
		// サーバー接続.
		Hashtable data = new Hashtable();
		GuildBoardPacket packet = new GuildBoardPacket(GameContext.instance.mSession);
		packet.setData(
			GameContext.instance.mPlayerData,
			offset,
			update
		);
		JsonConverter.ToJsonFiled(packet, ref data);
		data = SessionData.SetMasterVersion(data);
		
		string json = NetworkSecurity.JsonEncode(data, Ralnezo.Security.Mode.X_OR);
		ServerModule module_ = new ServerModule("guildBoard/" + json);
		module_.SetCallBackOnLoadEnd(delegate(IServerModule m)
				{
			ServerModule sm = m as ServerModule;
			if(sm != null)
			{
				if(sm.Request.exception != null)
				{
					CommonDialog.GetInstance().SetButton0_CallBack(delegate()
					{
						CommonDialog.GetInstance().SetNextCallBack(delegate(){
							MonoBehaviourSingleton<ServerManager>.GetInstance().Request(sm);
						});
						return -1;
					});
					CommonDialog.GetInstance().SetButton1_CallBack(delegate()
					{
						CommonDialog.GetInstance().SetNextCallBack(delegate(){
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					});
					CommonDialog.GetInstance().Show(1);
				}
				else if(ServerModule.timeOut(sm))
				{
					CommonDialog.GetInstance().SetButton0_CallBack(delegate()
					{
						CommonDialog.GetInstance().SetNextCallBack(delegate(){
							MonoBehaviourSingleton<ServerManager>.GetInstance().Request(sm);
						});
						return -1;
					});
					CommonDialog.GetInstance().SetButton1_CallBack(delegate()
					{
						CommonDialog.GetInstance().SetNextCallBack(delegate(){
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					});
					CommonDialog.GetInstance().Show(1);
				}
				else if(ServerModule.isSuccess(sm))
				{
					string json_text = sm.Request.response.Text;
#if SHOWLOG
					AppDebug.Log(json_text);
#endif
					var decrypted_json = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, json_text, null);
#if SHOWLOG
					AppDebug.Log(decrypted_json);
#endif
					Hashtable hash_json = Dorbetor.NewJSON.JsonDecode(decrypted_json) as Hashtable;
					GuildBoardDataList.ConvertFromJson(ref result_datas, hash_json);
					result_datas.getData(ref offset, ref update);
					// 画面をクリアする.
					mMode.Set(STATE.STATE_INVALID);
				}
				else
				{
					CommonDialog.GetInstance().SetButton0_CallBack(delegate()
					{
						CommonDialog.GetInstance().SetNextCallBack(delegate(){
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					});
					CommonDialog.GetInstance().Show(2);
				}
			}
			return true;
		});
		
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module_);
	}
	void STATE_SEND_Term()
	{
		guildBoardWriteButton.isEnabled = ValidateCommnet();					// クリア後チェック有.
		guildBoardUpdateButton.isEnabled = true;								// クリア後チェック有.
		// 前のリストデータを削除
		DeleteList();
		// リストデータを作成
		CreateList();
	}
	void STATE_WRITE_SEND_Init()
	{
		DeleteEnable(false);												// 削除ボタンを押させないようにしておく
		guildBoardWriteButton.isEnabled = false;
		guildBoardUpdateButton.isEnabled = false;
		// サーバー接続.
		Hashtable data = new Hashtable();
		GuildBoardCommitPacket packet = new GuildBoardCommitPacket(GameContext.instance.mSession);
		packet.SetData(result_datas, GameContext.instance.mPlayerData, guildBoardComment.text);
		JsonConverter.ToJsonFiled(packet, ref data);
		data = SessionData.SetMasterVersion(data);
		
		string json = NetworkSecurity.JsonEncode(data, Ralnezo.Security.Mode.X_OR);
		ServerModule module_ = new ServerModule("guildBoardPost/" + json);
		module_.SetCallBackOnLoadEnd(delegate(IServerModule m)
				{
			ServerModule sm = m as ServerModule;
			if(sm != null)
			{
				if(sm.Request.exception != null)
				{
					CommonDialog.GetInstance().SetButton0_CallBack(delegate()
					{
						CommonDialog.GetInstance().SetNextCallBack(delegate(){
							MonoBehaviourSingleton<ServerManager>.GetInstance().Request(sm);
						});
						return -1;
					});
					CommonDialog.GetInstance().SetButton1_CallBack(delegate()
					{
						CommonDialog.GetInstance().SetNextCallBack(delegate(){
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					});
					CommonDialog.GetInstance().Show(1);
				}
				else if(ServerModule.timeOut(sm))
				{
					CommonDialog.GetInstance().SetButton0_CallBack(delegate()
					{
						CommonDialog.GetInstance().SetNextCallBack(delegate(){
							MonoBehaviourSingleton<ServerManager>.GetInstance().Request(sm);
						});
						return -1;
					});
					CommonDialog.GetInstance().SetButton1_CallBack(delegate()
					{
						CommonDialog.GetInstance().SetNextCallBack(delegate(){
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					});
					CommonDialog.GetInstance().Show(1);
				}
				else if(ServerModule.isSuccess(sm))
				{
					string json_text = sm.Request.response.Text;
#if SHOWLOG
					AppDebug.Log(json_text);
#endif
					var decrypted_json = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, json_text, null);
#if SHOWLOG
					AppDebug.Log(decrypted_json);
#endif
					Hashtable hash_json = Dorbetor.NewJSON.JsonDecode(decrypted_json) as Hashtable;

					bool iserror = false;
					if(hash_json.ContainsKey ("err") == true && hash_json["err"] != null){
						string errType = hash_json["err"].ToString();
						if(errType.Equals("3")){
							iserror = true;
							CommonDialog.GetInstance().Show(123);
						}else if(errType.Equals("6")){
							iserror = true;
							CommonDialog.GetInstance().Show(123);
						}
					}
					// リストを更新する.
					if(!iserror){
						GuildBoardDataList.ConvertFromJson(ref result_datas, hash_json);
						result_datas.getData(ref offset, ref update);
						guildBoardComment.text = string.Empty;
						GuildBoardCommentInput.value = string.Empty;
						GameContext.instance.UpdatePlayerDataFromJson(hash_json);
					}
					// 画面をクリアする.
					mMode.Set(STATE.STATE_INVALID);
				}
				else
				{
					CommonDialog.GetInstance().SetButton0_CallBack(delegate()
					{
						CommonDialog.GetInstance().SetNextCallBack(delegate(){
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					});
					CommonDialog.GetInstance().Show(2);
				}
			}
			return true;
		});
		
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module_);
	}
	void STATE_WRITE_SEND_Term()
	{
		guildBoardWriteButton.isEnabled = ValidateCommnet();					// クリア後チェック有.
		guildBoardUpdateButton.isEnabled = true;								// クリア後チェック有.
		// 前のリストデータを削除
		DeleteList();
		// リストデータを作成
		CreateList();
	}
	void STATE_DELETE_SEND_Init()
	{
		DeleteEnable(false);												// 削除ボタンを押させないようにしておく
		guildBoardWriteButton.isEnabled = false;
		guildBoardUpdateButton.isEnabled = false;
		// サーバー接続.
		Hashtable data = new Hashtable();
		GuildBoardDeletePacket packet = new GuildBoardDeletePacket(GameContext.instance.mSession);
		packet.SetData(delete_data, GameContext.instance.mPlayerData, result_datas.TotalNum);
		JsonConverter.ToJsonFiled(packet, ref data);
		data = SessionData.SetMasterVersion(data);
		
		string json = NetworkSecurity.JsonEncode(data, Ralnezo.Security.Mode.X_OR);
		ServerModule module_ = new ServerModule("guildBoardDelete/" + json);
		module_.SetCallBackOnLoadEnd(delegate(IServerModule m)
				{
			ServerModule sm = m as ServerModule;
			if(sm != null)
			{
				if(sm.Request.exception != null)
				{
					CommonDialog.GetInstance().SetButton0_CallBack(delegate()
					{
						CommonDialog.GetInstance().SetNextCallBack(delegate(){
							MonoBehaviourSingleton<ServerManager>.GetInstance().Request(sm);
						});
						return -1;
					});
					CommonDialog.GetInstance().SetButton1_CallBack(delegate()
					{
						CommonDialog.GetInstance().SetNextCallBack(delegate(){
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					});
					CommonDialog.GetInstance().Show(1);
				}
				else if(ServerModule.timeOut(sm))
				{
					CommonDialog.GetInstance().SetButton0_CallBack(delegate()
					{
						CommonDialog.GetInstance().SetNextCallBack(delegate(){
							MonoBehaviourSingleton<ServerManager>.GetInstance().Request(sm);
						});
						return -1;
					});
					CommonDialog.GetInstance().SetButton1_CallBack(delegate()
					{
						CommonDialog.GetInstance().SetNextCallBack(delegate(){
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					});
					CommonDialog.GetInstance().Show(1);
				}
				else if(ServerModule.isSuccess(sm))
				{
					string json_text = sm.Request.response.Text;
#if SHOWLOG
					AppDebug.Log(json_text);
#endif
					var decrypted_json = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, json_text, null);
#if SHOWLOG
					AppDebug.Log(decrypted_json);
#endif
					Hashtable hash_json = Dorbetor.NewJSON.JsonDecode(decrypted_json) as Hashtable;
					// リストを更新する.
					GuildBoardDataList.ConvertFromJson(ref result_datas, hash_json);
					result_datas.getData(ref offset, ref update);
					GameContext.instance.UpdatePlayerDataFromJson(hash_json);
					CommonDialog.GetInstance().Show(39);
					
					// 画面をクリアする.
					mMode.Set(STATE.STATE_INVALID);
				}
				else
				{
					CommonDialog.GetInstance().SetButton0_CallBack(delegate()
					{
						CommonDialog.GetInstance().SetNextCallBack(delegate(){
							GameContext.instance.sceneControllerScript.rebootGame();
						});
						return -1;
					});
					CommonDialog.GetInstance().Show(2);
				}
			}
			return true;
		});
		
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module_);
	}
	void STATE_DELETE_SEND_Term()
	{
		guildBoardWriteButton.isEnabled = ValidateCommnet();					// クリア後チェック有.
		guildBoardUpdateButton.isEnabled = true;								// クリア後チェック有.
		// 前のリストデータを削除
		DeleteList();
		// リストデータを作成
		CreateList();
	}

	// 書き込みボタンのチェック.
	bool ValidateCommnet()
	{
		string str = guildBoardComment.text;
		str = str.Replace(" ", string.Empty).Replace("　", string.Empty);
		if (str.Length <= 0)
		{
			return false;
		}
		return true;
	}
	// コメントがエンターキーで更新されたらチェック.
	public void BoardCommentInputEnter()
	{
		guildBoardWriteButton.isEnabled = guildBoardUpdateButton.isEnabled && ValidateCommnet();
	}
	// ギルド掲示板書込みボタン.
	public void BoardWriteClick()
	{
		mMode.Set(STATE.STATE_WRITE_SEND);
	}
	// ボタン押されるとき（更新ボタンを押しただけ時）
	public void BoardUpdateClick()
	{
		update = GuildBoardPacket.UPDATE_STATUS.INVALID;
		mMode.Set(STATE.STATE_SEND);
	}
	// 削除ボタン
	public void DeleteClick(GuildBoardData data){
		// 消す関連情報を記録する
		delete_data = data;
		CommonDialog.GetInstance().SetButton1_CallBack(delegate{
			mMode.Set (STATE.STATE_DELETE_SEND);
			return -1;
		});
		CommonDialog.GetInstance().Show(38);
	}
	// 実際にデータを作成する.
	private void CreateList()
	{
		// データリストを作成する.
		int num = result_datas.TotalNum;
		int rest = num - offset;
		rest = Mathf.Min(rest, page_num);
		for(int i=offset; i<offset + rest; ++i)
		{
			if(i >= num) { break; }
			int pos_offset = i - offset;
			GameObject obj = Instantiate(guildBoardPanelOriginal) as GameObject;
			obj.transform.parent = guildBoardPanelRoot.transform;
			obj.transform.localPosition = new Vector3(0, -276f * pos_offset, 0);
			
			GuildBoardPanelScript gb = obj.GetComponent<GuildBoardPanelScript>();
			if(gb != null)
			{
				gb.SetData(this, result_datas.GetData(i - offset));
			}
		}
		// リストがなければpageRootとwarnLabelを表示非表示
		if(rest == 0)
		{
			pageRoot .SetActive(false);
			pageRoot2.SetActive(false);
			warnLabel.SetActive(true);
			// あったら 
		}else{
			warnLabel.SetActive(false);
			guildBoardPanelRoot.gameObject.SetActive(true);
			// 位置を決めて.
			float height = -276f * (rest+1) - 276f/2 - 170f;
			GameContext.instance.getMainScreenScript().mPanelHolderScript.resizePanel(-height + 570);
			pageRoot.SetActive(true);
			pageRoot.transform.localPosition = new Vector3(0f, height, 0f);
			pageRoot2.SetActive (true);
			// ボタンが押せるかどうか判定.
			if(num <= page_num)
			{
				// データが規定数以下だったら次も前もない。
				prevButton.isEnabled = false;
				prevButton2.isEnabled = false;
				nextButton.isEnabled = false;
				nextButton2.isEnabled = false;
			}
			else if(offset == 0)
			{
				// おふせっとが０だったら前は無理.
				prevButton.isEnabled = false;
				prevButton2.isEnabled = false;
				if(rest < num){
					nextButton.isEnabled = true;
					nextButton2.isEnabled = true;
				}else{
					nextButton.isEnabled = false;
					nextButton2.isEnabled = false;
				}
			}
			// おふせっと＋restがnumに達していたら次は無理.
			else
			{
				prevButton.isEnabled = true;
				prevButton2.isEnabled = true;
				if((offset + rest) < num){
					nextButton.isEnabled = true;
					nextButton2.isEnabled = true;
				}else{
					nextButton.isEnabled = false;
					nextButton2.isEnabled = false;
				}
			}
		}
		UIPanel panel = NGUITools.FindInParents<UIPanel>(transform);
		if(panel != null)
		{
			panel.SetDirty();
		}
	}
	// 全リストを削除
	private void DeleteList()
	{
		List<GameObject> obj_list = new List<GameObject>();
		int child_num = guildBoardPanelRoot.transform.childCount;
		for(int i=0; i<child_num; ++i)
		{
			Transform tr = guildBoardPanelRoot.transform.GetChild(i);
			obj_list.Add(tr.gameObject);
		}
		foreach(GameObject obj in obj_list)
		{
			GameObject.Destroy(obj);
		}
		// 上に戻す.
		UIScrollView scroll = NGUITools.FindInParents<UIScrollView>(transform.parent.gameObject);
		scroll.ResetPosition();
	}
	// 前にすすむ.
	public void PrevClick()
	{
		update = GuildBoardPacket.UPDATE_STATUS.PREV;
		mMode.Set(STATE.STATE_SEND);
	}
	// 次にすすむ.
	public void NextClick()
	{
		update = GuildBoardPacket.UPDATE_STATUS.NEXT;
		mMode.Set(STATE.STATE_SEND);
	}
	private void DeleteEnable(bool enable)
	{
		Collider[] collider_list =
			guildBoardPanelRoot.GetComponentsInChildren<Collider>(true);
		foreach(Collider collider_ in collider_list)
		{
			collider_.enabled = enable;
		}
	}
	public void CommentOnChange(){
		GuildBoardCommentLengthLabel.text = GuildBoardCommentInput.value.Length.ToString() + "/" + GuildBoardCommentInput.characterLimit.ToString();
	}
}
