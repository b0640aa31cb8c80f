/*
 * Keeps the chapter events of a decoded answer and looks one up by chapter id.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The chapter events of the "quest/getEventInfo/" answer ("chapter_event" list), found by chapter id.
/// </summary>
[Serializable]
public class QuestStageEventDataList
{
	List<QuestStageEventData> mList = new List<QuestStageEventData>();

	public QuestStageEventData GetData(int chapterId)
	{
		// Linear search: with duplicate chapter ids the first one read wins, and null means no
		// event for that chapter.
		foreach (QuestStageEventData data in mList)
		{
			if (data.ChapterId == chapterId) return data;
		}
		return null;
	}

	public static void ConvertFromJson(Hashtable rjson, ref QuestStageEventDataList data)
	{
		if (data == null) data = new QuestStageEventDataList();
		// Cleared first, so a null answer or a missing "chapter_event" array leaves no events;
		// non-object entries are skipped.
		data.mList.Clear();
		if (rjson == null) return;
		ArrayList list = rjson["chapter_event"] as ArrayList;
		if (list == null) return;
		foreach (object item in list)
		{
			Hashtable h = item as Hashtable;
			if (h == null) continue;
			QuestStageEventData ev = new QuestStageEventData();
			QuestStageEventData.ConvertFromJson(h, ref ev);
			data.mList.Add(ev);
		}
	}
}
