// The game's own HTTP layer (namespace HTTP): where a Request stands.
namespace HTTP
{
	public enum RequestState
	{
		Waiting,
		Reading,
		Done,
		Timeout,
	}
}
