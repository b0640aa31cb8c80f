// Stand-in for the game server: the invite and campaign service the Atom SDK calls (plain JSON answers), each player's fixed invite code, the accepted invites and their rewards.
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
	public partial class GameServer
	{
		const string INVITE_CODE_LETTERS = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

		// a player's invite code: made from the public id, so the same at every login
		public static string InviteCode(Account a)
		{
			byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes("invite:" + a.PublicId));
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < 8; i++)
			{
				sb.Append(INVITE_CODE_LETTERS[hash[i] % INVITE_CODE_LETTERS.Length]);
			}
			return sb.ToString();
		}

		private Account PlayerByInviteCode(string code)
		{
			foreach (Account a in mAccounts.Values)
			{
				if (a.Created && a.PublicId != null && InviteCode(a) == code)
				{
					return a;
				}
			}
			return null;
		}

		private static string QueryText(Request r, string key)
		{
			string value = r.Query == null ? null : r.Query[key];
			return value == null ? string.Empty : value.Trim();
		}

		private static string AtomAnswer(string status, string campaignName, string message)
		{
			Hashtable h = new Hashtable();
			h["status"] = status;
			h["campaign_name"] = campaignName;
			h["message"] = message;
			return Dorbetor.NewJSON.JsonEncode(h);
		}

		// the player's code, the campaign and how many entered the code (sid in the query)
		private object InviteInfo(Request r)
		{
			Account a = AccountBySid(QueryText(r, "sid"));
			Hashtable invite = mMaster.Table("invite");
			Hashtable h = new Hashtable();
			if (a == null)
			{
				h["status"] = "RESULT_INVALID_PARAM";
				return Dorbetor.NewJSON.JsonEncode(h);
			}
			h["status"] = "RESULT_SUCCESS";
			h["campaign_code"] = invite["campaign_code"];
			h["invite_code"] = InviteCode(a);
			h["invite_message"] = invite["invite_message"];
			h["invited_num"] = a.InvitedNum;
			h["invited_num_limit"] = Master.ToInt(invite["limit"]);
			return Dorbetor.NewJSON.JsonEncode(h);
		}

		// a friend's code entered (sid, cid, code): once per player, not one's own; both get the reward in their present box,
		// the inviter while fewer than the limit have entered the code
		private object InviteAccept(Request r)
		{
			Hashtable invite = mMaster.Table("invite");
			string name = invite["campaign_name"].ToString();
			Account a = AccountBySid(QueryText(r, "sid"));
			string code = QueryText(r, "code").ToUpperInvariant();
			if (QueryText(r, "cid") != invite["campaign_code"].ToString())
			{
				return AtomAnswer("RESULT_NOT_EXIST_INVITE_CAMPAIGN", name, null);
			}
			Account inviter = PlayerByInviteCode(code);
			if (a == null || inviter == null)
			{
				return AtomAnswer("RESULT_INVALID_PARAM", name, null);
			}
			if (inviter == a)
			{
				return AtomAnswer("RESULT_MYSELF_INVITE_CODE", name, null);
			}
			if (a.InvitedBy != null)
			{
				return AtomAnswer("RESULT_ALREADY_ACCEPTED_INVITE_CODE", name, null);
			}
			a.InvitedBy = inviter.PublicId;
			int type = Master.ToInt(invite["asset_type_id"]);
			int group = Master.ToInt(invite["count_group"]);
			int count = Master.ToInt(invite["count"]);
			a.AddPresent(type, group, null, count, "Invited by " + inviter.Name);
			if (inviter.InvitedNum < Master.ToInt(invite["limit"]))
			{
				inviter.InvitedNum++;
				inviter.AddPresent(type, group, null, count, "Your friend " + a.Name + " joined");
			}
			return AtomAnswer("RESULT_SUCCESS", name, "招待コード " + code + " を受け付けました。報酬をプレゼントボックスに送りました。");
		}

		// a campaign code of the launch address (sid, code): a serial code, its present once per player
		private object CampaignAccept(Request r)
		{
			Account a = AccountBySid(QueryText(r, "sid"));
			string code = QueryText(r, "code").ToUpperInvariant();
			string name = "キャンペーン " + code;
			if (a == null)
			{
				return AtomAnswer("RESULT_INVALID_PARAM", name, null);
			}
			if (a.UsedCodes.Contains(code))
			{
				return AtomAnswer("RESULT_ALREADY_PRESENT_RECIVED", name, null);
			}
			string result = CheckCode(a, code);
			return a.UsedCodes.Contains(code) ? AtomAnswer("RESULT_SUCCESS", name, result) : AtomAnswer("RESULT_INVALID_PARAM", name, null);
		}
	}
}
