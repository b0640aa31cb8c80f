using System;
using System.Collections;

/// <summary>
/// An event running on a chapter ("quest/getEventInfo/"): its type, parameter and panel message.
/// Type 4 raises the stamina of the chapter's quests by Param0 percent.
/// </summary>
[Serializable]
public class QuestStageEventData
{
	public int ChapterId;
	public int EventType;
	public int Param0;
	public string PanelMessage = string.Empty;

	public static void ConvertFromJson(Hashtable rjson, ref QuestStageEventData data)
	{
		if (data == null) data = new QuestStageEventData();
		if (rjson == null) return;
		data.ChapterId = QuestJson.Int(rjson, "chapter_mst_id", data.ChapterId);
		data.EventType = QuestJson.Int(rjson, "event_type", data.EventType);
		data.Param0 = QuestJson.Int(rjson, "param0", data.Param0);
		data.PanelMessage = QuestJson.Str(rjson, "panel_message", data.PanelMessage);
	}
}
