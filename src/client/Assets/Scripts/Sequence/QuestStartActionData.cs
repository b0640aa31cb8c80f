using System;

/// <summary>
/// The quest start / resume request: which quest, with which deck, at what stamina cost.
/// </summary>
public class QuestStartActionData : SessionData
{
	[JsonField("quest_mst_id", typeof(int))]
	protected int quest_mst_id = 0;
	[JsonField("deck_num", typeof(int))]
	protected int deck_num = 0;
	[JsonField("stamina", typeof(int))]
	protected int stamina = 0;

	public QuestStartActionData(Ralnezo.CmnAccount.SessionKey _sessionKey) : base(_sessionKey) { }
	public QuestStartActionData(SessionData _sessionKey) : base(_sessionKey) { }

	public int Id { get { return quest_mst_id; } set { quest_mst_id = value; } }
	public int CurrentDeckNum { get { return deck_num; } set { deck_num = value; } }
	public int Stamina { get { return stamina; } set { stamina = value; } }
}
