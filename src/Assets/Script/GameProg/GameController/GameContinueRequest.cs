/// <summary>
/// The "game/continue/" request: the mode being played and its quest (or battle location) id.
/// </summary>
public class GameContinueRequest : SessionData
{
	/// <summary>
	/// Sent as the StageID.MODE value cast to int.
	/// </summary>
	[JsonField("mode", typeof(int))]
	protected int mode = 0;
	/// <summary>
	/// In VS battle mode this carries the battle location id, not a quest id.
	/// </summary>
	[JsonField("quest_mst_id", typeof(int))]
	protected int quest_mst_id = 0;

	public GameContinueRequest(Ralnezo.CmnAccount.SessionKey _sessionKey) : base(_sessionKey) { }
	public GameContinueRequest(SessionData _sessionKey) : base(_sessionKey) { }

	public void setMode(StageID.MODE _mode, int questId)
	{
		mode = (int)_mode;
		quest_mst_id = questId;
	}
}
