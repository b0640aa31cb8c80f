/*
 * Builds the quest selection panels for one category from GameContext's quest data: one stage
 * panel per QuestStageData, and under each one an area panel for every area whose mChapter equals
 * that stage's mID. setQuestObject creates the objects and marks IsCreated. resetQuestObject later
 * refreshes only the open and new flags of existing panels, reading their ids back out of the
 * value arrays that setQuestObject wrote. Both return at once when no ServerManager exists.
 */
using UnityEngine;

/// <summary>
/// クエスト画面つくるよ
/// </summary>
public class QuestPanelMakerScript : MonoBehaviour
{
	/// <summary>
	/// Instantiated for each matching area and parented under its stage panel; its PanelMakerScript
	/// receives the area values.
	/// </summary>
	public GameObject mAreaPrefab;
	/// <summary>
	/// Instantiated once per stage; its PanelMakerScript receives the stage values.
	/// </summary>
	public GameObject mStagePrefab;

	/// <summary>
	/// Stays false when no ServerManager exists; set true after a build, even one with no stages.
	/// </summary>
	private bool isSetEnd;

	public QuestPanelMakerScript() {}
	
	/// <summary>
	/// セットおわりましたよ（いいかんじになれば）
	/// </summary>
	public bool IsCreated
	{get { return isSetEnd; }}

	/// <summary>
	/// 決められた場所にオブジェクトを生成しよう
	/// </summary>
	public void setQuestObject( QuestDataList.Category cat)
	{
		if ( MonoBehaviourSingleton<ServerManager>.IsInstance() == false)
			return;

		/// category別チャプタ - ステージ情報取得
		QuestCategoryData rdata = GameContext.instance.mQuestDataList.mQuestCategoryDataList[(int)cat];


		// ステージ&エリアのPanel生成
		int stageCount = rdata == null || rdata.mQuestStageData == null ? 0 : rdata.mQuestStageData.Length;
		// A null category or stage array gives zero stages, so nothing is built.
		for ( int stageSum = 0; stageCount > stageSum; stageSum++)
		{
			///******* ステージをリストに追加 *******/
			GameObject stage = GameObject.Instantiate( mStagePrefab) as GameObject;
			PanelMakerScript makeStageObj = stage.GetComponent<PanelMakerScript>();

			// prefab_idを4桁にフォーマットしてからオブジェクト名を設定する
			string prefabName = rdata.mQuestStageData[stageSum].mPrefabName.ToString("d4");
			// ID is compared with each area's mChapter below and is also stored in mValue[2],
			// which resetQuestObject parses back.
			int ID = rdata.mQuestStageData[stageSum].mID;
			// The prefab number is padded to four digits, so 12 gives the name Q0012.
			stage.name = "Q" + prefabName;
			makeStageObj.mPanelMakeList.mIsOpen = rdata.mQuestStageData[stageSum].mIsOpen == 1 ? true : false;
			makeStageObj.mPanelMakeList.mIsNew = rdata.mQuestStageData[stageSum].mIsNew == 1 ? true : false;
			makeStageObj.mPanelMakeList.mPanelName = rdata.mQuestStageData[stageSum].mPanelName;
			// Panelバリュー値存在しない場合は空白で埋める
			makeStageObj.mPanelMakeList.mValue = new string[4];
			// [ 0 ] Stage_Name
			makeStageObj.mPanelMakeList.mValue[0] = rdata.mQuestStageData[stageSum].mStageName;
			// [ 1 ] BG_Image1
			if ( string.IsNullOrEmpty( rdata.mQuestStageData[stageSum].mBGImage1) == false)
			{
				// Background entries stay null when the stage data has none.
				makeStageObj.mPanelMakeList.mValue[1] = rdata.mQuestStageData[stageSum].mBGImage1;
			}
			// [ 2 ] Chapter_ID
			makeStageObj.mPanelMakeList.mValue[2] = rdata.mQuestStageData[stageSum].mID.ToString();
			// [ 3 ] BG_Image
			if ( string.IsNullOrEmpty( rdata.mQuestStageData[stageSum].mBGImage) == false)
			{
				makeStageObj.mPanelMakeList.mValue[3] = rdata.mQuestStageData[stageSum].mBGImage;
			}

			stage.transform.parent = this.transform;
			///******* ステージをリストに追加 *******/


			for ( int resultSum = rdata.mQuestAreaData.Length, questCount = 0; resultSum > questCount; questCount++)
			{
				// Every area of the category is scanned for each stage, and only those whose
				// mChapter equals the stage ID get a panel.
				int page = rdata.mQuestAreaData[questCount].mChapter;

				if ( ID == page)
				{
					// The stage's images and boss name are written into the area data itself, not
					// only into the panel.
					rdata.mQuestAreaData[questCount].PanelBossImage = rdata.mQuestStageData[stageSum].mBGImage;
					rdata.mQuestAreaData[questCount].PanelBgImage = rdata.mQuestStageData[stageSum].mBGImage1;
					rdata.mQuestAreaData[questCount].PanelBossName = rdata.mQuestStageData[stageSum].mBossName;

					/***** チャプターをリストに追加 *****/
					GameObject area = GameObject.Instantiate( mAreaPrefab) as GameObject;
					PanelMakerScript makeAreaObj = area.GetComponent<PanelMakerScript>();

					// prefab_idを4桁にフォーマットしてからオブジェクト名を設定する
					string areaName = rdata.mQuestAreaData[questCount].mPrefabName.ToString("d4");
					// Area names follow the stage pattern, so prefab 7 gives A0007; mValue[1]
					// below holds the quest name that resetQuestObject parses.
					area.name = "A" + areaName;

					makeAreaObj.mPanelMakeList.mIsOpen = rdata.mQuestAreaData[questCount].mIsOpen == 1 ? true : false;
					makeAreaObj.mPanelMakeList.mIsNew = rdata.mQuestAreaData[questCount].mIsNew == 1 ? true : false;
					makeAreaObj.mPanelMakeList.mPanelName = rdata.mQuestAreaData[questCount].mPanelName;
					// Panelバリュー値存在しない場合は空白で埋める
					makeAreaObj.mPanelMakeList.mValue = new string[3];
					// [ 0 ] AreaName
					makeAreaObj.mPanelMakeList.mValue[0] = rdata.mQuestAreaData[questCount].mAreaName;
					// [ 1 ] Quest_Name
					makeAreaObj.mPanelMakeList.mValue[1] = rdata.mQuestAreaData[questCount].mQuestName.ToString();
					// [ 2 ] Chapter_Next
					makeAreaObj.mPanelMakeList.mValue[2] = rdata.mQuestAreaData[questCount].mNext.ToString();

					// 期間
					string from = rdata.mQuestAreaData[questCount].mEffectiveFromStr;
					string to = rdata.mQuestAreaData[questCount].mEffectiveToStr;
					// Both panels get this area's period, so a stage with several areas keeps the
					// period of the last one.
					makeAreaObj.mPanelMakeList.setDate( from, to);
					makeStageObj.mPanelMakeList.setDate( from, to);

					area.transform.parent = stage.transform;
					/***** チャプターをリストに追加 *****/
				}
			}
		}
		isSetEnd = true;
	}

	/// <summary>
	/// Refreshes flags from current data without rebuilding: stage ids come from mValue[2] and area
	/// ids from mValue[1], and int.Parse throws if either is not a number.
	/// </summary>
	public void resetQuestObject( QuestDataList.Category cat, Transform[] stageObjs, Transform[] areaObjs)
	{
		if ( MonoBehaviourSingleton<ServerManager>.IsInstance() == false)
			return;

		foreach ( Transform obj in stageObjs)
		{
			PanelMakerScript obj2 = obj.GetComponent<PanelMakerScript>();
			if ( obj2 == null)
				continue;
			int id = int.Parse( obj2.mPanelMakeList.mValue[2]);
			QuestStageData data = GameContext.instance.GetQuestStageData( cat, id);
			// A panel whose id no longer resolves keeps its old flags and is only logged.
			if ( data == null)
			{
				AppDebug.LogError( "[Quest]:stage update error [id = " + id + "]");
				continue;
			}
			obj2.mPanelMakeList.mIsOpen = data.mIsOpen == 1 ? true : false;
			obj2.mPanelMakeList.mIsNew = data.mIsNew == 1 ? true : false;
		}
		foreach ( Transform obj in areaObjs)
		{
			PanelMakerScript obj2 = obj.GetComponent<PanelMakerScript>();
			if ( obj2 == null)
				continue;
			int id = int.Parse( obj2.mPanelMakeList.mValue[1]);
			QuestAreaData data = GameContext.instance.GetQuestAreaData( cat, id);
			if ( data == null)
			{
				AppDebug.LogError( "[Quest]:area update error [id = " + id + "]");
				continue;
			}
			obj2.mPanelMakeList.mIsOpen = data.mIsOpen == 1 ? true : false;
			obj2.mPanelMakeList.mIsNew = data.mIsNew == 1 ? true : false;
		}
	}
}
