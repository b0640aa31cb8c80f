// Stand-in for the game server: the web pages of events, help and serial codes, plain HTML whose links name the game function to call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;

namespace GameServer
{
	public partial class GameServer
	{
		partial void RegisterWeb()
		{
			mPages["event/notice/"] = EventNoticePage;
			mPages["event/open/"] = EventOpenPage;
			mPages["event/closed/"] = EventClosedPage;
			mPages["help/top/"] = HelpTopPage;
			mPages["help/topic/"] = HelpTopicPage;
			mPages["atom/inputCodeList/"] = CodeListPage;
			mPages["atom/inputCode/"] = CodeInputPage;
			mPages["atom/invite/info/"] = InviteInfo;
			mPages["atom/invite/accept/"] = InviteAccept;
			mPages["atom/campaign/accept/"] = CampaignAccept;
		}

		// an argument the page hands the game: encrypted JSON, as the client's functions decrypt it
		private static string Packed(string key, object value)
		{
			Hashtable h = new Hashtable();
			h[key] = value;
			return Encode(h);
		}

		private static DateTime JstParse(string text)
		{
			return DateTime.ParseExact(text, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) - JST;
		}

		private List<Hashtable> Events(string state)
		{
			List<Hashtable> list = new List<Hashtable>();
			foreach (Hashtable e in mMaster.List("events"))
			{
				if (e["state"].ToString() == state)
				{
					list.Add(e);
				}
			}
			return list;
		}

		private static string EventHead(Hashtable e)
		{
			return "<h2>" + WebUtility.HtmlEncode(e["title"].ToString()) + "</h2>\n" +
				Pages.Para(e["start"] + " - " + e["end"]) + Pages.Para(e["text"].ToString());
		}

		// the players with the most battle points, for the event's ranking
		private List<Account> EventRanking()
		{
			List<Account> all = new List<Account>(mAccounts.Values);
			all.RemoveAll(x => !x.Created || string.IsNullOrEmpty(x.Name));
			all.Sort((x, y) => y.BattlePoint != x.BattlePoint ? y.BattlePoint.CompareTo(x.BattlePoint) : x.UserId.CompareTo(y.UserId));
			return all;
		}

		private object EventNoticePage(Request r)
		{
			if (r.User == null)
			{
				return Pages.Page("Events", Pages.Para("Session expired."));
			}
			StringBuilder body = new StringBuilder();
			foreach (Hashtable e in Events("notice"))
			{
				body.Append(EventHead(e));
			}
			if (body.Length == 0)
			{
				body.Append(Pages.Para("No event is announced."));
			}
			return Pages.Page("Event notice", body.ToString());
		}

		private object EventOpenPage(Request r)
		{
			if (r.User == null)
			{
				return Pages.Page("Events", Pages.Para("Session expired."));
			}
			StringBuilder body = new StringBuilder();
			foreach (Hashtable e in Events("open"))
			{
				body.Append(EventHead(e));
				body.Append(Pages.Call("Go to the event quest", "jumpMenu", Packed("jump_menu", e["jump_quest"].ToString())));
				body.Append(Pages.Call("Go to VS battle", "jumpMenu", Packed("jump_menu", e["jump_battle"].ToString())));
				List<Account> ranking = EventRanking();
				for (int i = 0; i < ranking.Count && i < 3; i++)
				{
					Account a = ranking[i];
					body.Append(Pages.Call((i + 1) + ". " + a.Name + " " + a.BattlePoint + "pt", "showPlayerProfile", Packed("public_id", a.PublicId)));
				}
				body.Append(Pages.Call("The organizing guild", "showGuildProfile", Packed("team_id", e["team_id"].ToString())));
				Hashtable scene = new Hashtable();
				scene["abn"] = e["story_abn"].ToString();
				scene["pfn"] = e["story_pfn"].ToString();
				scene["et"] = e["end"].ToString();
				Hashtable end = new Hashtable();
				end["sid"] = r.User.Sid;
				end["scene_id"] = "event" + e["id"];
				scene["pm"] = "interruptScene/end/" + Encode(end);
				scene["arg"] = string.Empty;
				body.Append(Pages.Call("Watch the story", "eventStory", Packed("irc", new ArrayList { scene })));
				Hashtable data = SystemData(r);
				data["user_data"] = UserData(r.User);
				data["deck_data"] = DeckBlock(r.User);
				data["asset_data"] = AssetBlock(r.User);
				body.Append(Pages.Call("Refresh", "updateUserData", Encode(data)));
				body.Append(Pages.Call("Event rules", "jumpMenu", Packed("jump_menu", HelpOutsideUrl())));
			}
			if (body.Length == 0)
			{
				body.Append(Pages.Para("No event is open now."));
			}
			return Pages.Page("Event", body.ToString());
		}

		private object EventClosedPage(Request r)
		{
			if (r.User == null)
			{
				return Pages.Page("Events", Pages.Para("Session expired."));
			}
			StringBuilder body = new StringBuilder();
			foreach (Hashtable e in Events("closed"))
			{
				body.Append(EventHead(e));
			}
			List<Account> ranking = EventRanking();
			int mine = ranking.IndexOf(r.User);
			body.Append(Pages.Para(mine < 0 ? "You did not take part." : "Your rank: " + (mine + 1) + " (" + r.User.BattlePoint + "pt)"));
			return Pages.Page("Closed events", body.ToString());
		}

		// the outside address of the support pages
		private string HelpOutsideUrl()
		{
			Hashtable web = mMaster.Table("web");
			return web == null || web["help_outside_url"] == null ? string.Empty : web["help_outside_url"].ToString();
		}

		private object HelpTopPage(Request r)
		{
			string session = Encode(r.Data);
			StringBuilder body = new StringBuilder();
			foreach (Hashtable t in mMaster.List("help_topics"))
			{
				body.Append("<p><a href=\"").Append(WebUtility.HtmlEncode(r.BaseUrl + "help/topic/" + session + "?id=" + t["id"]))
					.Append("\">").Append(WebUtility.HtmlEncode(t["title"].ToString())).Append("</a></p>\n");
			}
			body.Append(Pages.Call("Contact support", "infoJumpFunction", HelpOutsideUrl()));
			body.Append(Pages.Call("Close", "windowClose"));
			return Pages.Page("Help", body.ToString());
		}

		private object HelpTopicPage(Request r)
		{
			string id = r.Query == null ? null : r.Query["id"];
			foreach (Hashtable t in mMaster.List("help_topics"))
			{
				if (t["id"].ToString() == id)
				{
					string back = "<p><a href=\"" + WebUtility.HtmlEncode(r.BaseUrl + "help/top/" + Encode(r.Data)) + "\">Back</a></p>\n";
					return Pages.Page(t["title"].ToString(), Pages.Para(t["body"].ToString()) + back + Pages.Call("Close", "windowClose"));
				}
			}
			return Pages.Page("Help", Pages.Para("No such topic.") + Pages.Call("Close", "windowClose"));
		}

		// the serial code form (a GET form to atom/inputCode/) and the codes the player used
		private object CodeListPage(Request r)
		{
			if (r.User == null)
			{
				return Pages.Page("Serial code", Pages.Para("Session expired."));
			}
			string action = r.BaseUrl + "atom/inputCode/" + Encode(r.Data);
			StringBuilder body = new StringBuilder();
			body.Append("<form action=\"").Append(WebUtility.HtmlEncode(action)).Append("\" method=\"get\"><input name=\"code\"><input type=\"submit\" value=\"Send\"></form>\n");
			foreach (string used in r.User.UsedCodes)
			{
				body.Append(Pages.Para("Used: " + used));
			}
			body.Append(Pages.Call("Back to my page", "jump", "_MyPage"));
			body.Append(Pages.Call("About codes", "jump", HelpOutsideUrl()));
			return Pages.Page("Serial code", body.ToString());
		}

		// checks the code sent by the form: unknown, expired or used codes are refused, a good one gives its present
		public string CheckCode(Account a, string code)
		{
			code = (code ?? string.Empty).Trim().ToUpperInvariant();
			if (code.Length == 0)
			{
				return "Please enter a code.";
			}
			foreach (Hashtable row in mMaster.List("serial_codes"))
			{
				if (row["code"].ToString() != code)
				{
					continue;
				}
				if (JstParse(row["end"].ToString()) < DateTime.UtcNow)
				{
					return "The code " + code + " has expired.";
				}
				if (a.UsedCodes.Contains(code))
				{
					return "The code " + code + " has already been used.";
				}
				a.UsedCodes.Add(code);
				a.AddPresent(Master.ToInt(row["asset_type_id"]), Master.ToInt(row["count_group"]), null, Master.ToInt(row["count"]), "Serial code " + code);
				return "Received: " + row["name"] + " x" + row["count"] + ". It is waiting in your present box.";
			}
			return "The code " + code + " does not exist.";
		}

		private object CodeInputPage(Request r)
		{
			if (r.User == null)
			{
				return Pages.Page("Serial code", Pages.Para("Session expired."));
			}
			string result = CheckCode(r.User, r.Query == null ? null : r.Query["code"]);
			string back = "<p><a href=\"" + WebUtility.HtmlEncode(r.BaseUrl + "atom/inputCodeList/" + Encode(r.Data)) + "\">Enter another code</a></p>\n";
			return Pages.Page("Serial code", Pages.Para(result) + back + Pages.Call("Back to my page", "jump", "_MyPage"));
		}
	}
}
