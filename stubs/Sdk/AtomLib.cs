// Stand-in for the Atom deep-link / campaign SDK: reads the launch URL the app was opened with and sends its code to the invite service (played by the game server stand-in)
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

// The launch URL is kept, as the native side does, in PlayerPrefs "UrlScheme", e.g.
// "squads.atom://invite?cid=INV01&code=ABCD2345" (a friend's invite code) or "squads.atom://campaign?code=SPRING".
public class AtomLib
{
	public interface AtomDelegateInterface
	{
		void OnFinishSendServer(AtomServerResultStatus status, AtomServerResponse r);
	}

	public enum AtomServerResultStatus
	{
		RESULT_SUCCESS,
		RESULT_CODE_USED,
		RESULT_ALREADY_PRESENT_RECIVED,
		RESULT_INVALID_PARAM,
		RESULT_ALREADY_ACCEPTED_INVITE_CODE,
		RESULT_MYSELF_INVITE_CODE,
		RESULT_NOT_EXIST_INVITE_CAMPAIGN,
		RESULT_NETWORK_ERROR,
	}

	public class AtomData
	{
		public string url;
		public string scheme;
		public string host;
		public Dictionary<string, string> parameters = new Dictionary<string, string>();
	}

	public class AtomServerResponse
	{
		public string campaignName;
		public string acceptanceMessage;
	}

	const string LaunchUrlKey = "UrlScheme";
	// the invite service, which the game server stand-in plays
	const string ServiceUrl = "http://127.0.0.1:18080/atom/";

	static readonly HttpClient sHttp = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };

	static AtomDelegateInterface sDelegate;
	static string[] sValidSchemes = new string[0];
	static string sSessionId;
	static bool sRequesting;

	public static void Init(AtomDelegateInterface callback)
	{
		sDelegate = callback;
		sRequesting = false;
	}

	public static void SetValidSchemeList(string[] schemes)
	{
		sValidSchemes = schemes ?? new string[0];
	}

	public static void SetSessionID(string sessionId)
	{
		sSessionId = sessionId;
	}

	public static AtomData GetUrlSchemeInfo()
	{
		if (!PlayerPrefs.HasKey(LaunchUrlKey))
		{
			return null;
		}
		string url = PlayerPrefs.GetString(LaunchUrlKey);
		int sep = url.IndexOf("://", StringComparison.Ordinal);
		if (sep <= 0)
		{
			return null;
		}
		AtomData data = new AtomData();
		data.url = url;
		data.scheme = url.Substring(0, sep);
		if (Array.IndexOf(sValidSchemes, data.scheme) < 0)
		{
			return null;
		}
		string rest = url.Substring(sep + 3);
		int q = rest.IndexOf('?');
		data.host = (q < 0 ? rest : rest.Substring(0, q)).TrimEnd('/');
		if (q >= 0)
		{
			foreach (string part in rest.Substring(q + 1).Split('&'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				int eq = part.IndexOf('=');
				string key = Uri.UnescapeDataString(eq < 0 ? part : part.Substring(0, eq));
				data.parameters[key] = eq < 0 ? string.Empty : Uri.UnescapeDataString(part.Substring(eq + 1));
			}
		}
		return data;
	}

	public static void SendServer(AtomData data)
	{
		sRequesting = true;
		string code;
		string path;
		if (data == null || !data.parameters.TryGetValue("code", out code))
		{
			code = string.Empty;
		}
		if (data != null && data.host == "invite")
		{
			string cid;
			data.parameters.TryGetValue("cid", out cid);
			path = "invite/accept/?cid=" + Uri.EscapeDataString(cid ?? string.Empty) + "&";
		}
		else
		{
			path = "campaign/accept/?";
		}
		Call(path + "code=" + Uri.EscapeDataString(code) + "&sid=" + Uri.EscapeDataString(sSessionId ?? string.Empty), answer =>
		{
			AtomServerResponse r = new AtomServerResponse();
			AtomServerResultStatus status = AtomServerResultStatus.RESULT_NETWORK_ERROR;
			if (answer != null)
			{
				Enum.TryParse(Text(answer, "status"), out status);
				r.campaignName = Text(answer, "campaign_name");
				r.acceptanceMessage = Text(answer, "message");
				PlayerPrefs.DeleteKey(LaunchUrlKey);
			}
			sRequesting = false;
			if (sDelegate != null)
			{
				sDelegate.OnFinishSendServer(status, r);
			}
		});
	}

	// asks the service and hands its JSON answer (null when it could not be reached) on the frame after it came
	internal static void Call(string path, Action<JsonElement?> done)
	{
		Task<string> fetch = sHttp.GetStringAsync(ServiceUrl + path);
		SdkDispatcher.When(fetch, () =>
		{
			JsonElement? answer = null;
			if (fetch.IsCompletedSuccessfully)
			{
				answer = JsonDocument.Parse(fetch.Result).RootElement;
			}
			done(answer);
		});
	}

	internal static string Text(JsonElement? answer, string key)
	{
		JsonElement value;
		if (answer == null || !answer.Value.TryGetProperty(key, out value) || value.ValueKind == JsonValueKind.Null)
		{
			return null;
		}
		return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
	}

	public static bool IsRequesting()
	{
		return sRequesting;
	}

	public static void Destroy()
	{
		sDelegate = null;
		sRequesting = false;
	}
}
