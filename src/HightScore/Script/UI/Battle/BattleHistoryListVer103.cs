/*
 * Fills one row of the Ver103 battle history: clones the battlePlayerlist template under root,
 * switches off its PanelButtonScript while still setting its panel states, and hands the battle to
 * BattlePlayerListVer103 as a WIN or LOSE history state. Unlike BattleHistoryList, it makes no
 * revenge distinction, and every row stays tappable.
 */
using UnityEngine;

public class BattleHistoryListVer103 : MonoBehaviour {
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
            // ここをFALSEにしないと、BattlePlayerListVer103#ResultClick()が飛んでくる
			panelButtonScript.enabled = false;
			panelButtonScript.mPanelButtonState.mStat = PanelState._Stat._BattleHistory;
			panelButtonScript.mJumpStat = PanelState._Stat._BattleHistoryStageSelect;
		}
		
		BattlePlayerListVer103 battlePlayerListVer103 = clonePlayerList.GetComponent<BattlePlayerListVer103>();
		if(battlePlayerListVer103 != null){
            battlePlayerListVer103.resulted = false;
            
            battlePlayerListVer103.enableJump = true;
            battlePlayerListVer103.resulted = false;
            // data.Texts is put into infoLabel, which is then hidden; the same text appears
            // through the clone's totalPowerLabel further down.
            infoLabel.text = data.Texts;
            infoLabel.gameObject.SetActive(false);
            
            dateLabel.text = data.BattleEndTimeFormat;
            
            if(data.IsWin){
				battlePlayerListVer103.history_state = BattlePlayerListVer103.HISTORY_STATE.WIN;
                baseSprite.spriteName = "battle_frame_s_01";
                iconSprite.spriteName = "battle_badge_versus_01";
            }else{
				battlePlayerListVer103.history_state = BattlePlayerListVer103.HISTORY_STATE.LOSE;
                baseSprite.spriteName = "battle_frame_s_02";
                iconSprite.spriteName = "battle_badge_versus_02";
            }
			// The points earned in this battle are written into both WinPoint and LosePoint of
			// data.UserData itself before it is handed over.
			data.UserData.WinPoint = data.GetPointByBattle;
			data.UserData.LosePoint = data.GetPointByBattle;
			battlePlayerListVer103.SetUserData(data.UserData);
            battlePlayerListVer103.totalPowerLabel.text = data.Texts;
            
			{
				// 確認画面をFALSEにしない
                BoxCollider boxCollider = battlePlayerListVer103.GetComponent<BoxCollider>();
                // The collider is enabled for every row, whatever the outcome.
                boxCollider.enabled = true;
            }
		}
		getpointLabel.gameObject.SetActive(false);
	}
}
