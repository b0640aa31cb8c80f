/*
 * Fetches the player's battle history from the server and shows it in pages of up to page_num
 * rows, with previous/next buttons or an empty-history message. STATE_INIT_Init sends the request;
 * its callback either opens a retry/reboot dialog or fills history_datas and moves to STATE_DONE.
 * current_start is the index of the first entry shown, and every page change runs DeleteList and
 * then CreateList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleHistoryControlVer103 : MonoBehaviour {
	private const int page_num = 10;
	public UILabel warnLabel;
	public UILabel notHistoryLabel;
	public GameObject history_list_root;
	public GameObject page_root;
	public UIImageButton prevButton;
	public UIImageButton nextButton;
	public GameObject historyGameObject;

	enum STATE{
		STATE_INIT,
		STATE_DONE,
		STATE_NETWORK_ERROR,
		STATE_BATTLE_TICKET,
	}

	BattleHistoryDatas history_datas;

	/// <summary>
	/// Methods named STATE_&lt;value&gt;_Init hold each state's entry work, and Update calls Proc
	/// on this object every frame.
	/// </summary>
	Util.Mode<BattleHistoryControlVer103, STATE> mMode;
	
	int current_start = 0;

	void Start () {
		mMode = new Util.Mode<BattleHistoryControlVer103, STATE>(this);
		mMode.Set(STATE.STATE_INIT);

		//ページの切り替え用ボタンを非表示にしておく
		page_root.SetActive(false);

		//警告文を非表示
		warnLabel.gameObject.SetActive(false);

		//empty文を非表示
		notHistoryLabel.gameObject.SetActive(false);
	}

	void Update()
	{
		mMode.Proc();
	}

	void STATE_INIT_Init()
	{
		// Session fields and the master version are packed into a table, encoded with the X_OR
		// mode and appended to the request path.
		System.Collections.Hashtable arg = new System.Collections.Hashtable();
		JsonConverter.ToJsonFiled( GameContext.instance.mSession, ref arg );
		arg = SessionData.SetMasterVersion(arg);
		string data = NetworkSecurity.JsonEncode( arg , Ralnezo.Security.Mode.X_OR );
		
		ServerModule sm0 = new ServerModule("battle/battleHistory/" + data);
		sm0.SetCallBackOnLoadEnd( delegate( IServerModule m )
		{
			ServerModule sm = m as ServerModule;
			if( sm != null )
			{
				if(((sm.Request.exception != null)||( !ServerModule.isSuccess(sm))))
				{
					// The first button re-sends the same sm0, so this callback runs again and can
					// still reach STATE_DONE; the second button reboots the game.
					CommonDialog.GetInstance().SetButton0_CallBack(delegate() {
						CommonDialog.GetInstance().SetNextCallBack( delegate(){
							MonoBehaviourSingleton<ServerManager>.GetInstance().Request( sm0 );
							return;
						});
						return -1;
					});
					CommonDialog.GetInstance().SetButton1_CallBack(delegate() {
						CommonDialog.GetInstance().SetNextCallBack( delegate(){
							GameContext.instance.sceneControllerScript.rebootGame();
							return;
						});
						return -1;
					});
					CommonDialog.GetInstance().Show(CommonDialog.TYPE.YES_NO);
					mMode.Set( STATE.STATE_NETWORK_ERROR );
				} else {
					string raw = sm.Request.response.Text;
					AppDebug.Log(raw);
					string json = Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR,raw, null );
					AppDebug.Log(json);
					
					System.Collections.Hashtable hashtable = Dorbetor.NewJSON.JsonDecode( json ) as System.Collections.Hashtable;
					history_datas = new BattleHistoryDatas();
					BattleHistoryDatas.ConvertFromJson(ref history_datas, hashtable );
					mMode.Set( STATE.STATE_DONE );
				}
			}
			return true;
		});
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request( sm0 );
	}

	void STATE_DONE_Init()
	{
		current_start = 0;
		DeleteList();
		CreateList();
	}

	void STATE_BATTLE_TICKET_Init()
	{
		// The ticket state sends the panel holder to the shop panel.
		GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel(PanelState._Stat._Shop);
	}

	void CreateList(){
		float height;
		
		int num = history_datas.Num;
		
		// PrevClick can push current_start below zero, so it is clamped before any row is built.
		if(current_start < 0){
			current_start = 0;
		}
		
		int count = 0;
		for(int i=current_start;i<num ;i++){
			if(count >= page_num){
				break;
			}
			
			int pos_index = i - current_start;
			GameObject rankingListObj = Instantiate(historyGameObject) as GameObject;
			rankingListObj.transform.parent = history_list_root.transform;
			// Rows are stacked 260 units apart downward: pos_index 2 sits at y = -520.
			rankingListObj.transform.localPosition = new Vector3(0,(-260)*pos_index,0);
			count++;

			BattleHistoryListVer103 battleHistoryListVer103 = rankingListObj.GetComponent<BattleHistoryListVer103>();
			if(battleHistoryListVer103 != null){
				battleHistoryListVer103.setHistoryData(history_datas.GetData(i));
			}
		}
		
		// count is 0 when the history is empty or NextClick went past the last entry, and paging
		// then goes back to the start.
		if(count == 0){
			//エラーメッセージを出す
			current_start = 0;
			page_root.SetActive(false);
			warnLabel.gameObject.SetActive(false);
			notHistoryLabel.gameObject.SetActive(true);
		}else{
			//エラーメッセージを消す
			warnLabel.gameObject.SetActive(true);
			notHistoryLabel.gameObject.SetActive(false);
			
			float pottomHeight = -260*count - 130;
			
			page_root.SetActive(true);
			page_root.transform.localPosition = new Vector3(0,pottomHeight,0);
			
			// With 25 entries: start 0 disables prev and enables next, start 10 enables both, and
			// start 20 shows 5 rows where 20+5 is not below 25, so next is disabled.
			if(num <= page_num){
				page_root.SetActive(false);
				prevButton.isEnabled = false;
				nextButton.isEnabled = false;
			}else{
				if(current_start == 0){
					prevButton.isEnabled = false;
					if(count < num){
						nextButton.isEnabled = true;
					}else{
						nextButton.isEnabled = false;
					}
				}else{
					prevButton.isEnabled = true;
					if(current_start + count < num){
						nextButton.isEnabled = true;
					}else{
						nextButton.isEnabled = false;
					}
				}
			}
		}
		
		// Three rows give a height of 1080; the collider's center moves to -540 so it extends
		// downward from the top.
		height = 260*count + 300;
		GameContext.instance.getMainScreenScript().mPanelHolderScript.resizePanel(height);
		BoxCollider collider = this.GetComponent<BoxCollider>();
		Vector3 size = collider.size;
		collider.size = new Vector3(size.x,height,size.z);
		Vector3 center = collider.center;
		collider.center = new Vector3(center.x, -height/2, center.z);
	}

	void DeleteList(){
		List<GameObject> removeObjects = new List<GameObject>();
		for (int i = 0, max = history_list_root.transform.childCount; i < max; i++) {
			var t = history_list_root.transform.GetChild(i);
			removeObjects.Add(t.gameObject);
		}
		
		foreach (var obj in removeObjects) {
			Destroy(obj);
		}
		
		// The enclosing UIScrollView is reset so the rebuilt page is shown from its top.
		UIScrollView scrollview = NGUITools.FindInParents<UIScrollView>(transform.parent.gameObject);
		scrollview.ResetPosition();
	}
	
	public void PrevClick(){
		current_start -= page_num;
		DeleteList();
		CreateList();
	}
	
	public void NextClick(){
		current_start += page_num;
		DeleteList();
		CreateList();
	}

	private void BattleTicketMenuButtonClick()
	{
		mMode.Set( STATE.STATE_BATTLE_TICKET );
	}
}
