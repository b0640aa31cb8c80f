// The game's own request packing: the table as JSON, then through the wire codec.
using System.Collections;

public static class NetworkSecurity
{
	public static string JsonEncode(Hashtable data)
	{
		return JsonEncode(data, Ralnezo.Security.Mode.X_OR);
	}

	public static string JsonEncode(Hashtable data, Ralnezo.Security.Mode mode)
	{
		return Ralnezo.Security.encrypt(mode, Dorbetor.NewJSON.JsonEncode(data));
	}

	// True when the table is a system answer the game can go on with (no error set).
	public static bool checkGameSystem(Hashtable data)
	{
		if (data == null)
		{
			return false;
		}
		if (data.ContainsKey("err") && data["err"] != null && data["err"].ToString().Length > 0)
		{
			return false;
		}
		return true;
	}
}
