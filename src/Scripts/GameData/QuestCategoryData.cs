/*
 * Turns a quest master hashtable into flat arrays of chapters and quests, added after any the
 * object already holds. ConvertFromJson either reads one chapter directly or walks a table of
 * chapters in id order. AddChapter converts each chapter and its list of quests.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The chapters and quests of one quest category. The master hands either one chapter object
/// (with its "quests") or an object of chapters keyed by their id.
/// </summary>
[Serializable]
public class QuestCategoryData
{
	public int chapter_type = -1;
	public QuestStageData[] mQuestStageData = new QuestStageData[0];
	public QuestAreaData[] mQuestAreaData = new QuestAreaData[0];

	public static void ConvertFromJson(ref QuestCategoryData data, Hashtable rjson)
	{
		if (data == null) data = new QuestCategoryData();
		if (rjson == null) return;
		// Seeded with the current arrays, so a second call appends instead of replacing.
		List<QuestStageData> stages = new List<QuestStageData>(data.mQuestStageData);
		List<QuestAreaData> areas = new List<QuestAreaData>(data.mQuestAreaData);
		if (rjson.ContainsKey("chapter_type") || rjson.ContainsKey("quests"))
		{
			AddChapter(data, rjson, stages, areas);
		}
		else
		{
			List<string> keys = new List<string>();
			foreach (object key in rjson.Keys) keys.Add(Convert.ToString(key));
			// Numeric keys sort by value and all other keys come after them, so "10", "2", "x"
			// gives 2, 10, x.
			keys.Sort((a, b) => QuestOrder(a).CompareTo(QuestOrder(b)));
			foreach (string key in keys)
			{
				Hashtable chapter = rjson[key] as Hashtable;
				if (chapter == null) continue;
				// Writes the key into the input table when the chapter has no id of its own.
				if (!chapter.ContainsKey("chapter_mst_id")) chapter["chapter_mst_id"] = key;
				AddChapter(data, chapter, stages, areas);
			}
		}
		data.mQuestStageData = stages.ToArray();
		data.mQuestAreaData = areas.ToArray();
	}

	static long QuestOrder(string key)
	{
		long v;
		return long.TryParse(key, out v) ? v : long.MaxValue;
	}

	static void AddChapter(QuestCategoryData data, Hashtable chapter, List<QuestStageData> stages, List<QuestAreaData> areas)
	{
		QuestStageData stage = new QuestStageData();
		QuestStageData.ConvertFromJson(chapter, ref stage);
		// Set only while chapter_type is still negative (it starts at -1), so the first chapter
		// added decides it.
		if (data.chapter_type < 0) data.chapter_type = QuestJson.Int(chapter, "chapter_type", 0);
		stages.Add(stage);
		ArrayList quests = chapter["quests"] as ArrayList;
		if (quests == null) return;
		foreach (object item in quests)
		{
			Hashtable quest = item as Hashtable;
			if (quest == null) continue;
			QuestAreaData area = new QuestAreaData();
			// Set before the quest's JSON is read, so the chapter's id is already in place when
			// the quest is converted.
			area.mChapter = stage.mID;
			QuestAreaData.ConvertFromJson(quest, ref area);
			areas.Add(area);
		}
	}
}
