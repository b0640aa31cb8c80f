namespace EventParam
{
	/// <summary>
	/// The kind of event running ("event_type" of the battle system data).
	/// </summary>
	public enum EventType
	{
		NONE = 0,
	}
}
