/*
 * On start, looks up the current quest's area data in GameContext by category and quest ID, and
 * shows its location time and location name on the two labels.
 */
using UnityEngine;

/*-----------------------------------------------------------
 * クラス : エリアステージタイトルの背景
-----------------------------------------------------------*/
public class StageTitleBackScript : MonoBehaviour {
	
	// ラベル
	public UILabel mLabelTime;
	public UILabel mLabelStage;
	
/*-----------------------------------------------------------
 * 関数
-----------------------------------------------------------*/
/*-----------------------------------------------------------
 * @brief  : 開始
-----------------------------------------------------------*/
	//! 初期化
	void Start () 
	{
		int qID = GameContext.instance.QuestMstID;
		QuestAreaData mAreaData = GameContext.instance.GetQuestAreaData( GameContext.instance.mQuestCategory, qID );
		
		mLabelTime.text = mAreaData.LocationTime;	// 始まる時刻
		mLabelStage.text = mAreaData.LocationName;	// どこへ
	}
}
