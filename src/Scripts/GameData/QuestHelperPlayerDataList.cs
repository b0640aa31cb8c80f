/*
 * Turns the "helper_list" array of a decoded answer into QuestHelperPlayerData objects, each read
 * by that class's ConvertFromJson.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The helpers the server offers for a quest ("helper_list").
/// </summary>
public class QuestHelperPlayerDataList
{
	public List<QuestHelperPlayerData> mQuestHelperPlayerDatas = new List<QuestHelperPlayerData>();

	public static void ConvertFromJson(ref QuestHelperPlayerDataList data, Hashtable rjson)
	{
		if (data == null) data = new QuestHelperPlayerDataList();
		// Cleared before any check, so a null answer or a missing or non-array "helper_list"
		// leaves an empty list, not the previous helpers.
		data.mQuestHelperPlayerDatas.Clear();
		if (rjson == null) return;
		ArrayList list = rjson["helper_list"] as ArrayList;
		if (list == null) return;
		foreach (object item in list)
		{
			Hashtable h = item as Hashtable;
			// Entries that are not objects are skipped without a placeholder.
			if (h == null) continue;
			QuestHelperPlayerData helper = new QuestHelperPlayerData(GameContext.instance.mSession);
			QuestHelperPlayerData.ConvertFromJson(ref helper, h);
			data.mQuestHelperPlayerDatas.Add(helper);
		}
	}
}
