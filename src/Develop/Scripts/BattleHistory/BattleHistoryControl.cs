/*
 * Shows the player's battle history as pages of up to ten rows. Start fills the ticket label and
 * hides the paging and message widgets, then Update drives mMode every frame, whose handlers are
 * named after the STATE values. The init handler sends the encoded session to the battle history
 * endpoint. On success it decodes the reply into history_datas and moves to STATE_DONE, which
 * builds the first page. Prev and next clicks shift current_start by page_num, and DeleteList runs
 * before CreateList each time so the old rows are removed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleHistoryControl:MonoBehaviour {

	private const int page_num = 10;
	public UILabel ticketLabel;
	public UILabel warnLabel;
	public UILabel notHistoryLabel;
	public GameObject history_list_root;
	public GameObject page_root;
	public UIImageButton prevButton;
	public UIImageButton nextButton;
	public GameObject historyGameObject;

	private BattleHistoryDatas history_datas;
	/// <summary>
	/// Index in history_datas of the first row on the shown page; it moves in steps of page_num and
	/// is reset to 0 when a page comes out empty.
	/// </summary>
	private int current_start;

	private Util.Mode<BattleHistoryControl,STATE> mMode;
	private enum STATE{
		STATE_INIT,
		STATE_DONE,
		STATE_NETWORK_ERROR,
		STATE_BATTLE_TICKET,
	}
	
	private void Start () {
		mMode = new Util.Mode<BattleHistoryControl,STATE>(this);

		if (GameContext.Exists ()) {
			var ticket = GameContext.instance.GetAssetDataByCountGroup(Item.CountGroup.BATTLE_TICKET);
			if(ticket==null) {
				ticketLabel.text = "0枚";
			} else {
				ticketLabel.text = 	ticket.mCount.ToString() + ticket.mUnit;
			}
		}
		page_root.SetActive (false);
		warnLabel.gameObject.SetActive (false);
		notHistoryLabel.gameObject.SetActive(false);
	}

	void Update () {
		mMode.Proc();
	}

	//=========================================================
	// 準備開始
	private void STATE_INIT_Init(){
		Hashtable param = new Hashtable ();
		JsonConverter.ToJsonFiled (GameContext.instance.mSession, ref param);
		param = SessionData.SetMasterVersion (param);

		string encrypt_query = NetworkSecurity.JsonEncode (param, Ralnezo.Security.Mode.X_OR);

		ServerModule request = new ServerModule("battle/battleHistory/"+encrypt_query);
		request.SetCallBackOnLoadEnd(delegate(IServerModule m){

			ServerModule sm = m as ServerModule;
			if (sm != null){
				// A thrown request or a failed server result opens a yes/no dialog: the first
				// button resends the same request object, and the second reboots the game.
				if (sm.Request.exception != null || ! ServerModule.isSuccess(sm)){
					CommonDialog.GetInstance().SetButton0_CallBack(
					delegate() {
						CommonDialog.GetInstance().SetNextCallBack(
						delegate(){
							MonoBehaviourSingleton<ServerManager>.GetInstance().Request(request);
							return;
						});

						return -1;
					});
						
					CommonDialog.GetInstance().SetButton1_CallBack(
					delegate() {
						CommonDialog.GetInstance().SetNextCallBack(
						delegate(){
							GameContext.instance.sceneControllerScript.rebootGame();
							return;
						});				
						return -1;
					});
					CommonDialog.GetInstance().Show(CommonDialog.DialogType.YES_NO);
					mMode.Set(STATE.STATE_NETWORK_ERROR);
					
				}else {
					// The reply is decrypted in the same X_OR mode used for the query, then parsed
					// as a JSON object into a new history_datas before the state advances.
					string data = sm.Request.response.Text;
					AppDebug.Log(data);

					string decryptStr = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, data, null);
					AppDebug.Log(decryptStr);
					Hashtable ret = Dorbetor.NewJSON.JsonDecode(decryptStr) as Hashtable;
					history_datas = new BattleHistoryDatas();
					BattleHistoryDatas.ConvertFromJson(ref history_datas, ret);
					mMode.Set(STATE.STATE_DONE);
				}
			}

			return true;
		});
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request(request);
	}

	// 表示完了
	private void STATE_DONE_Init(){
		current_start = 0;
		DeleteList ();
		CreateList ();
	}

	private void STATE_BATTLE_TICKET_Init(){
		GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel(PanelState._Stat._Shop);
	}



	private void CreateList() {
		int listCnt = history_datas.Num;

		if (current_start < 0) {
			current_start = 0;
		}

		int cnt = 0;
		// Builds at most page_num rows from current_start, each 260 lower than the one before;
		// with 25 entries and current_start 20, rows 20 to 24 are built and cnt ends at 5.
		for (int i = current_start; i < listCnt; i++) {
			if (cnt >= page_num) {
				break;
			}

			int j = i - current_start;
			GameObject obj = (Instantiate(historyGameObject) as GameObject);
			obj.transform.parent = history_list_root.transform;
			obj.transform.localPosition = new Vector3(0, -260 * j, 0);	//History で決まった値

			cnt++;

			BattleHistoryList scr = obj.GetComponent<BattleHistoryList>();
			if (scr != null) {
				scr.setHistoryData(history_datas.GetData(i));
			}
		}





		// リストの実体がない場合
		if (cnt == 0) {
			// An empty page, such as one reached by paging past the end, sends paging back to the
			// start and shows the no-history label instead of the bar.
			current_start = 0;
			page_root.SetActive (false);
			warnLabel.gameObject.SetActive (false);
			notHistoryLabel.gameObject.SetActive(true);
		} else {
			warnLabel.gameObject.SetActive (true);
			notHistoryLabel.gameObject.SetActive(false);

			// ページ
			float page_y = -260 * cnt - 130;
			// The page bar sits half a row below the last row: with cnt 10, page_y is -2730.
			page_root.SetActive (true);
			page_root.transform.localPosition = new Vector3 (0, page_y, 0);		//History で決まった値
			// The bar is hidden when all entries fit on one page. Otherwise prev is on after the
			// first page, and next is on only while entries remain past this page, so the 25-entry
			// example at start 20 gets prev on and next off.
			if (listCnt <= page_num) {
				page_root.SetActive (false);
				prevButton.isEnabled = false;
				nextButton.isEnabled = false;
			} else if (current_start == 0) {
				prevButton.isEnabled = false;
				if (cnt < listCnt) {
					nextButton.isEnabled = true;
				} else {
					nextButton.isEnabled = false;
				}
			} else {
				prevButton.isEnabled = true;
				if (current_start + cnt < listCnt) {
					nextButton.isEnabled = true;
				} else {
					nextButton.isEnabled = false;
				}
			}
		}

		// The panel is resized only beyond three rows; ten rows give 260*10+200 = 2800.
		if(cnt>3) {
			GameContext.instance.getMainScreenScript().mPanelHolderScript.resizePanel(260*cnt + 200);
		}
		
	}



	private void DeleteList() {
		//削除用のリストに追加
		List<GameObject> n_list = new List<GameObject>();
		// Children are gathered first so that destroying them cannot disturb the index loop.
		for (int i = history_list_root.transform.childCount, j = 0; j < i; ++j) {
			Transform t = history_list_root.transform.GetChild(j);
			n_list.Add(t.gameObject);
		}

		foreach (GameObject n in n_list) {
			Destroy(n);
		}

		//スクロールのリセット
		UIScrollView scroll = NGUITools.FindInParents<UIScrollView>(transform.parent.gameObject);
		// The scroll view is searched upward from the parent and moved back to its start for the
		// new page.
		scroll.ResetPosition();
	}



	public void PrevClick() {
		// No lower bound here; CreateList clamps a negative start to 0.
		current_start -= page_num;
		DeleteList ();
		CreateList ();
	}
	public void NextClick() {
		// No upper bound here; a start past the end yields an empty page, and CreateList then
		// resets it.
		current_start += page_num;
		DeleteList ();
		CreateList ();
	}


	private void BattleTicketMenuButtonClick() {
		mMode.Set(STATE.STATE_BATTLE_TICKET);
	}

}
