// Stand-in for the Atom invite SDK: AtomInviteLib (the player's invite code and invited count, asked of the invite service that the game server stand-in plays)
using System;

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
		AtomLib.Call("invite/info/?sid=" + Uri.EscapeDataString(sessionId ?? string.Empty), answer =>
		{
			if (AtomLib.Text(answer, "status") != "RESULT_SUCCESS")
			{
				if (mError != null)
				{
					mError();
				}
				return;
			}
			AtomInviteServerResponse r = new AtomInviteServerResponse();
			r.campaignCode = AtomLib.Text(answer, "campaign_code");
			r.inviteCode = AtomLib.Text(answer, "invite_code");
			r.inviteMessage = AtomLib.Text(answer, "invite_message");
			r.invitedNum = int.Parse(AtomLib.Text(answer, "invited_num"));
			r.invitedNumLimit = int.Parse(AtomLib.Text(answer, "invited_num_limit"));
			if (mSucceed != null)
			{
				mSucceed(r);
			}
		});
	}
}
