/*
 * Fills one battle-history row: clones the battlePlayerlist template under root, points its
 * PanelButtonScript at the stage-select panel, and sets caption, date, win/lose sprites and
 * opponent data. Whether the clone takes taps depends on the battle type.
 */
using UnityEngine;

public class BattleHistoryList : MonoBehaviour {
	public UISprite baseSprite;
	public UISprite iconSprite;
	public UILabel dateLabel;
	public UILabel infoLabel;
	public UILabel getpointLabel;
	public GameObject root;
	public GameObject battlePlayerlist;
	private GameObject clonePlayerList;
	
	public void setHistoryData(BattleHistoryDatas.BattleHistoryData data){
		//リストの複製と初期化
		clonePlayerList = Instantiate(battlePlayerlist) as GameObject;
		clonePlayerList.transform.parent = root.transform;
		clonePlayerList.transform.localPosition = Vector3.zero;
		
		//クローンしたゲームオブジェクトに貼られているBattlePlayerListスクリプトにバトルデータを渡す
		PanelButtonScript panelButtonScript = clonePlayerList.GetComponent<PanelButtonScript>();
		if(panelButtonScript != null){
			panelButtonScript.mPanelButtonState.mStat = PanelState._Stat._BattleHistory;
			panelButtonScript.mJumpStat = PanelState._Stat._BattleHistoryStageSelect;
		}

		BattlePlayerList battlePlayerList = clonePlayerList.GetComponent<BattlePlayerList>();
		if(battlePlayerList != null){
			battlePlayerList.resulted = false;
			
			// Only a revenge battle without a result keeps enableJump true and resulted false;
			// resulted revenge battles and all non-revenge battles end with resulted true.
			if(data.IsRevengeBattle){
				infoLabel.text = "喧嘩を売られた";
				battlePlayerList.icon_show = true;
				battlePlayerList.enableJump = true;
				battlePlayerList.resulted = false;
				if(data.IsRevengedResult){
					battlePlayerList.enableJump = false;
					battlePlayerList.resulted = true;
				}
			}else{
				battlePlayerList.icon_show = true;
				battlePlayerList.enableJump = false;
				battlePlayerList.resulted= true;
				// A non-revenge row uses one caption when the player attacked and otherwise the
				// same caption as revenge rows.
				if(data.IsAttack){
					infoLabel.text = "喧嘩を売った";
				}else{
					infoLabel.text = "喧嘩を売られた";
				}
			}
			dateLabel.text = data.BattleEndTimeFormat;
			
			if(data.IsWin){
				baseSprite.spriteName = "battle_frame_s_01";
				iconSprite.spriteName = "battle_badge_versus_01";
			}else{
				baseSprite.spriteName = "battle_frame_s_02";
				iconSprite.spriteName = "battle_badge_versus_02";
			}
			battlePlayerList.SetUserData(data.UserData);

			// リザルトからの判断を優先
			{
				// The collider follows resulted, so only rows still open for a revenge take taps;
				// this assumes the clone has a BoxCollider.
				BoxCollider boxCollider = battlePlayerList.GetComponent<BoxCollider>();
				boxCollider.enabled = !battlePlayerList.resulted;
			}
		}
		getpointLabel.gameObject.SetActive(false);
	}
}
