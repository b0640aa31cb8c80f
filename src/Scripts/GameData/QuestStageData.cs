/*
 * Holds one chapter entry read from a decoded JSON object through QuestJson, and builds the asset
 * bundle request for a panel background.
 */
using System;
using System.Collections;

/// <summary>
/// One chapter ("stage") of a quest category as the quest master lists it.
/// </summary>
[Serializable]
public class QuestStageData
{
	public int mID;
	public int mChapterType;
	public int mPrefabName;
	public string mPanelName = string.Empty;
	public string mStageName = string.Empty;
	public string mBGImage = string.Empty;
	public string mBGImage1 = string.Empty;
	public string mBossName = string.Empty;
	public int mIsOpen;
	public int mIsNew;

	public static void ConvertFromJson(Hashtable rjson, ref QuestStageData data)
	{
		if (data == null) data = new QuestStageData();
		if (rjson == null) return;
		// Each read falls back to the field's current value, so a key that is absent, null or not
		// a number keeps what the object held. Numbers are cut toward zero, so 3.7 gives 3.
		data.mID = QuestJson.Int(rjson, "chapter_mst_id", data.mID);
		data.mChapterType = QuestJson.Int(rjson, "chapter_type", data.mChapterType);
		data.mPrefabName = QuestJson.Int(rjson, "prefab_id", data.mPrefabName);
		data.mPanelName = QuestJson.Str(rjson, "panel_name", data.mPanelName);
		data.mStageName = QuestJson.Str(rjson, "stage_name", data.mStageName);
		data.mBGImage = QuestJson.Str(rjson, "bg_image", data.mBGImage);
		data.mBGImage1 = QuestJson.Str(rjson, "bg_image1", data.mBGImage1);
		data.mBossName = QuestJson.Str(rjson, "boss_name", data.mBossName);
		data.mIsOpen = QuestJson.Int(rjson, "is_open", data.mIsOpen);
		data.mIsNew = QuestJson.Int(rjson, "is_new", data.mIsNew);
	}

	public static AssetBundleManager.AssetBundleLoading GetPanelBackGroundLoader(string imageNum)
	{
		// The same number names both the bundle and the asset: "1" gives bundle
		// "QuestPanel/bg1.unity3d" with asset "bg1.png".
		return new AssetBundleManager.AssetBundleLoading("QuestPanel/bg" + imageNum + ".unity3d", "bg" + imageNum + ".png");
	}
}
