// Stand-in for the Atom deep-link / campaign SDK: reads the launch URL the app was opened with and answers its code on the next frame
using System;
using System.Collections.Generic;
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

	static AtomDelegateInterface sDelegate;
	static string[] sValidSchemes = new string[0];
	static string sSessionId;
	static bool sRequesting;
	// players (by id) who entered a friend's invite code
	static readonly HashSet<string> sInviteAccepted = new HashSet<string>();
	// campaign code -> the player who used it
	static readonly Dictionary<string, string> sCampaignUsedBy = new Dictionary<string, string>();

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
		string sessionId = sSessionId;
		SdkDispatcher.Post(() =>
		{
			AtomServerResponse r = new AtomServerResponse();
			AtomServerResultStatus status = Resolve(data, sessionId, r);
			sRequesting = false;
			PlayerPrefs.DeleteKey(LaunchUrlKey);
			if (sDelegate != null)
			{
				sDelegate.OnFinishSendServer(status, r);
			}
		});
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

	static AtomServerResultStatus Resolve(AtomData data, string playerId, AtomServerResponse r)
	{
		string code;
		if (data == null || string.IsNullOrEmpty(playerId) || !data.parameters.TryGetValue("code", out code) || code.Length == 0)
		{
			return AtomServerResultStatus.RESULT_INVALID_PARAM;
		}
		if (data.host == "invite")
		{
			string cid;
			data.parameters.TryGetValue("cid", out cid);
			if (cid != AtomInviteLib.CampaignCode)
			{
				return AtomServerResultStatus.RESULT_NOT_EXIST_INVITE_CAMPAIGN;
			}
			r.campaignName = AtomInviteLib.CampaignName;
			if (!AtomInviteLib.IsCodeShape(code))
			{
				return AtomServerResultStatus.RESULT_INVALID_PARAM;
			}
			if (code == AtomInviteLib.CodeOf(playerId))
			{
				return AtomServerResultStatus.RESULT_MYSELF_INVITE_CODE;
			}
			if (sInviteAccepted.Contains(playerId))
			{
				return AtomServerResultStatus.RESULT_ALREADY_ACCEPTED_INVITE_CODE;
			}
			sInviteAccepted.Add(playerId);
			int num;
			AtomInviteLib.sInvitedNum.TryGetValue(code, out num);
			AtomInviteLib.sInvitedNum[code] = num + 1;
			r.acceptanceMessage = "招待コード " + code + " を受け付けました。";
			return AtomServerResultStatus.RESULT_SUCCESS;
		}
		r.campaignName = "キャンペーン " + code;
		string usedBy;
		if (sCampaignUsedBy.TryGetValue(code, out usedBy))
		{
			return usedBy == playerId ? AtomServerResultStatus.RESULT_ALREADY_PRESENT_RECIVED : AtomServerResultStatus.RESULT_CODE_USED;
		}
		sCampaignUsedBy[code] = playerId;
		r.acceptanceMessage = "キャンペーンコード " + code + " を受け付けました。";
		return AtomServerResultStatus.RESULT_SUCCESS;
	}
}
