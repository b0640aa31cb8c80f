// The game's own interface of what ServerManager queues and runs (ServerModule, ContentsModule).
using System.Collections;

public interface IServerModule
{
	string ManagerControlKey { get; }

	HTTP.Request Request { get { return (this as ServerModule)?.Request; } }

	IEnumerator SetRequest(string _baseUri, ServerManager.OnLoadEndDelegate endfunc);

	bool Abort();

	bool OnLoadEnd(IServerModule module);
}
