// Stand-in for the Atom invite SDK: AtomInviteLib (the player's invite code, made from the player's id, answered on the next frame)
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class AtomInviteLib
{
	public class AtomInviteServerResponse
	{
		public string campaignCode;
		public string inviteCode;
		public string inviteMessage;
		public int invitedNum;
		public int invitedNumLimit;
	}

	internal const string CampaignCode = "INV01";
	internal const string CampaignName = "友達招待キャンペーン";
	internal const int InvitedNumLimit = 10;
	const string CodeLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

	// invite code -> number of players who entered it
	internal static readonly Dictionary<string, int> sInvitedNum = new Dictionary<string, int>();

	Action mError;
	Action<AtomInviteServerResponse> mSucceed;

	public void SetErrorCallback(Action callback)
	{
		mError = callback;
	}

	public void SetSucceedCallback(Action<AtomInviteServerResponse> callback)
	{
		mSucceed = callback;
	}

	public void RequestServer(string sessionId)
	{
		SdkDispatcher.Post(() =>
		{
			if (string.IsNullOrEmpty(sessionId))
			{
				if (mError != null)
				{
					mError();
				}
				return;
			}
			AtomInviteServerResponse r = new AtomInviteServerResponse();
			r.campaignCode = CampaignCode;
			r.inviteCode = CodeOf(sessionId);
			int num;
			sInvitedNum.TryGetValue(r.inviteCode, out num);
			r.invitedNum = num;
			r.invitedNumLimit = InvitedNumLimit;
			r.inviteMessage = "{\"twitter\":\"一緒に遊ぼう！招待コードはこちら {0}\","
				+ "\"line\":\"一緒に遊ぼう！招待コードはこちら {0}\","
				+ "\"mail_subject\":\"ゲームへの招待\","
				+ "\"mail\":\"一緒に遊ぼう！こちらから招待コードを入力してね {0}\"}";
			if (mSucceed != null)
			{
				mSucceed(r);
			}
		});
	}

	internal static string CodeOf(string playerId)
	{
		byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(playerId));
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < 8; i++)
		{
			sb.Append(CodeLetters[hash[i] % CodeLetters.Length]);
		}
		return sb.ToString();
	}

	internal static bool IsCodeShape(string code)
	{
		if (code == null || code.Length != 8)
		{
			return false;
		}
		foreach (char c in code)
		{
			if (CodeLetters.IndexOf(c) < 0)
			{
				return false;
			}
		}
		return true;
	}
}
