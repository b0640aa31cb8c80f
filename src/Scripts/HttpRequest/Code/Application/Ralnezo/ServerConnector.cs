// The game's own first contact with the server (Ralnezo framework): asks the address in "ni" for the API address to use.
using System.Collections;

namespace Ralnezo
{
	/// <summary>
	/// connections sends the game version and platform in a GET path and calls result exactly once,
	/// from either the loaded or the error handler.
	/// </summary>
	public class ServerConnector
	{
		public enum RetMes
		{
			SUCCESS,
			MAINTENANCE,
			ERROR,
		}

		public delegate void ResultDelegate(RetMes mes, ServerConnector connector);

		public const string CONNECT_PATH = "connect/";
		public const string GAME_VERSION = "1.0.0";

		public string ResultBaseUrl = string.Empty;

		public static string GetGameVersion()
		{
			return GAME_VERSION;
		}

		public void connections(ResultDelegate result)
		{
			Hashtable send = new Hashtable();
			send.Add("gv", GetGameVersion());
			send.Add("platform", CmnAccount.getPlatformInt());
			Dorbetor.HttpHandler handler = new Dorbetor.HttpHandler(CONNECT_PATH + NetworkSecurity.JsonEncode(send, Security.Mode.X_OR), Dorbetor.HttpHandler.Method.GET);
			handler.loaded = (byte[] data) =>
			{
				string dec = Security.decrypt(Security.Mode.X_OR, System.Text.Encoding.UTF8.GetString(data), null);
				// An answer that does not decode to a table gives ERROR.
				Hashtable reply = Dorbetor.NewJSON.JsonDecode(dec) as Hashtable;
				if (reply == null)
				{
					result(RetMes.ERROR, this);
					return;
				}
				// The flag goes through JsonConverter's bool conversion, so only a value it turns
				// into true reports maintenance.
				if (reply.ContainsKey("maintenance_now") && JsonConverter.ConvertValue(reply["maintenance_now"], typeof(bool)).Equals(true))
				{
					result(RetMes.MAINTENANCE, this);
					return;
				}
				// A missing or empty "url" falls back to Dorbetor.Http.base_url; ResultBaseUrl is
				// only written on this success path.
				ResultBaseUrl = reply.ContainsKey("url") && reply["url"] != null && reply["url"].ToString().Length > 0 ? reply["url"].ToString() : Dorbetor.Http.base_url;
				result(RetMes.SUCCESS, this);
			};
			handler.error = (int code, Dorbetor.HttpHandler h) =>
			{
				// HTTP 503 is read as maintenance; every other failure code is ERROR.
				result(code == 503 ? RetMes.MAINTENANCE : RetMes.ERROR, this);
			};
			Dorbetor.Http.connect(handler);
		}
	}
}
