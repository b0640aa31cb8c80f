/*
 * Holds one helper player read from a decoded JSON object, and keeps that object as text so it can
 * be saved and read back. ConvertFromJson fills the [JsonField] fields through JsonConverter,
 * reads the leader card from the nested "leader_card" table and re-encodes the whole object.
 * ResumeSave stores that text, and ResumeLoad decodes it and runs ConvertFromJson again. Before
 * any ConvertFromJson the text is empty, and ResumeLoad of an empty save leaves data as it was.
 */
using System;
using System.Collections;

/// <summary>
/// A player offered as helper for a quest ("helper_list" entries), kept on the device while the quest runs.
/// </summary>
[Serializable]
public class QuestHelperPlayerData : SessionData
{
	public enum HelperState
	{
		UNKNOWN = 0,
		GUILD_MEMBER = 1,
		RESPECT_GUILD = 2,
	}

	[JsonField("public_id", typeof(string))]
	protected string public_id = string.Empty;
	[JsonField("name", typeof(string))]
	protected string name = string.Empty;
	[JsonField("guild_name", typeof(string))]
	protected string guild_name = string.Empty;
	[JsonField("helper_state", typeof(int))]
	protected HelperState helper_state = HelperState.UNKNOWN;
	[JsonField("present_zeni", typeof(int))]
	protected int present_zeni = 0;
	[JsonField("can_respect", typeof(int))]
	protected int can_respect = 0;

	/// <summary>
	/// Not a [JsonField]: each ConvertFromJson replaces it, so a helper without "leader_card" gets
	/// an empty card, not the previous helper's.
	/// </summary>
	protected _Card.CardData leader_card = new _Card.CardData();
	protected string json_data = string.Empty;

	public QuestHelperPlayerData(Ralnezo.CmnAccount.SessionKey _sessionKey) : base(_sessionKey) { }
	public QuestHelperPlayerData(SessionData _sessionKey) : base(_sessionKey) { }

	public string PublicId { get { return public_id; } }
	public string Name { get { return name; } }
	public string GuildName { get { return guild_name; } }
	public HelperState HelperStatus { get { return helper_state; } }
	public int PresentZeni { get { return present_zeni; } }
	public bool canRespect { get { return can_respect != 0; } }
	public _Card.CardData LeaderCardData { get { return leader_card; } }

	public static void ConvertFromJson(ref QuestHelperPlayerData data, Hashtable rjson)
	{
		if (rjson == null) return;
		// Absent keys keep their fields, and helper_state arrives as a number that becomes that
		// enum value, e.g. 2 is RESPECT_GUILD.
		JsonConverter.FromJson<QuestHelperPlayerData>(rjson, ref data);
		Hashtable card = rjson["leader_card"] as Hashtable;
		data.leader_card = new _Card.CardData();
		if (card != null)
		{
			_Card.CardData.ConvertFromJason(ref data.leader_card, card);
		}
		data.json_data = Dorbetor.NewJSON.JsonEncode(rjson);
	}

	public static void ResumeSave(QuestHelperPlayerData data)
	{
		LocalStringSaveData save = new LocalStringSaveData("drbp", "QuestHelperPlayerData");
		save.resume_data = data.json_data;
		save.Save();
	}

	public static void ResumeLoad(ref QuestHelperPlayerData data)
	{
		LocalStringSaveData save = new LocalStringSaveData("drbp", "QuestHelperPlayerData");
		try
		{
			save.Load();
			if (string.IsNullOrEmpty(save.resume_data)) return;
			Hashtable rjson = Dorbetor.NewJSON.JsonDecode(save.resume_data) as Hashtable;
			if (rjson != null) ConvertFromJson(ref data, rjson);
		}
		catch (Exception e)
		{
			// A failure is only logged, and data keeps whatever was set before it.
			AppDebug.LogWarning("helper resume load failed:" + e.Message);
		}
	}
}
