// The game's own session packet base as the Network namespace names it: the global SessionData.
namespace Network
{
	/// <summary>
	/// Lets Network code build a session packet from either a session key or an existing global
	/// SessionData.
	/// </summary>
	public class SessionData : global::SessionData
	{
		public SessionData(Ralnezo.CmnAccount.SessionKey sessionKey)
			: base(sessionKey)
		{
		}

		public SessionData(global::SessionData sessionKey)
			: base(sessionKey)
		{
		}
	}
}
