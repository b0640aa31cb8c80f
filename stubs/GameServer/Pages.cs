// Stand-in for the game server: its web pages, plain HTML whose links "game:FUNC?ARGS" name the game function the page would call.
using System;
using System.Collections;
using System.Net;
using System.Text;

namespace GameServer
{
	public class Pages
	{
		private GameServer mServer;
		private Master mMaster;

		public Pages(GameServer server, Master master)
		{
			mServer = server;
			mMaster = master;
		}

		internal static string Page(string title, string body)
		{
			return "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(title) + "</title></head>\n<body>\n<h1>" + WebUtility.HtmlEncode(title) + "</h1>\n" + body + "</body></html>\n";
		}

		// A link that calls the game function with the arguments (each URL-escaped, joined by '&').
		internal static string Call(string text, string function, params string[] args)
		{
			StringBuilder href = new StringBuilder("game:").Append(function);
			for (int i = 0; i < args.Length; i++)
			{
				href.Append(i == 0 ? '?' : '&').Append(Uri.EscapeDataString(args[i]));
			}
			return "<p><a href=\"" + WebUtility.HtmlEncode(href.ToString()) + "\">" + WebUtility.HtmlEncode(text) + "</a></p>\n";
		}

		internal static string Para(string text)
		{
			return "<p>" + WebUtility.HtmlEncode(text) + "</p>\n";
		}

		private string NewsList(Account a)
		{
			StringBuilder b = new StringBuilder("<ul>\n");
			foreach (Hashtable n in mMaster.List("news"))
			{
				bool unread = a != null && Master.ToInt(n["id"]) > a.NewsSeen;
				b.Append("<li>").Append(unread ? "[NEW] " : string.Empty)
					.Append(WebUtility.HtmlEncode(n["date"] + " " + n["title"] + ": " + n["body"])).Append("</li>\n");
			}
			return b.Append("</ul>\n").ToString();
		}

		public object AcceptablePolicy(GameServer.Request r)
		{
			string body = Para("Terms of use") +
				Para("1. Play fair. 2. Do not sell accounts. 3. Purchases are for the account holder only.") +
				Call("Help", "infoJumpFunction", r.BaseUrl + "store/") +
				Call("Close", "windowClose");
			return Page("Terms of use", body);
		}

		// The maintenance notice; its button hands the game the server's state as a system answer.
		public object MaintenancePage(GameServer.Request r)
		{
			Hashtable state = mServer.SystemData(r);
			string body = mServer.Maintenance
				? Para("The game is under maintenance. Please wait a little.")
				: Para("The maintenance is over.");
			body += Call("Check again", "maintenanceUpdate", GameServer.Encode(state));
			return Page("Maintenance", body);
		}

		public object GameVersionUpdate(GameServer.Request r)
		{
			string body = Para("A new version " + mServer.GameVersion + " is out. Please update the game from the store.") +
				Call("Go to the store", "infoJumpFunction", r.BaseUrl + "store/");
			return Page("Game update", body);
		}

		public object Store(GameServer.Request r)
		{
			return Page("Store", Para("Version " + mServer.GameVersion + " of the game."));
		}

		// The news at the top of My page; closing hands back the refreshed My page data.
		public object InfoTop(GameServer.Request r)
		{
			if (r.User == null)
			{
				return Page("News", Para("Session expired."));
			}
			string body = NewsList(r.User);
			r.User.NewsSeen = mServer.LatestNews();
			foreach (Hashtable n in mMaster.List("news"))
			{
				if (n["jump"] != null)
				{
					body += Call("Open: " + n["title"], "infoJumpFunction", n["jump"].ToString());
				}
			}
			Hashtable back = new Hashtable();
			back["mypage_data"] = mServer.MyPageData(r.User);
			body += Call("Close", "infoWindowClose", GameServer.Encode(back));
			return Page("News", body);
		}

		// The news shown once after login.
		public object InfoLogin(GameServer.Request r)
		{
			if (r.User == null)
			{
				return Page("News", Para("Session expired."));
			}
			string body = NewsList(r.User);
			r.User.NewsSeen = mServer.LatestNews();
			body += Call("Help", "infoJumpFunction", r.BaseUrl + "store/");
			return Page("News", body);
		}

		// Gives today's bonus and shows it; the link hands the game its new data.
		public object LoginBonus(GameServer.Request r)
		{
			if (r.User == null)
			{
				return Page("Login bonus", Para("Session expired.") + Call("Close", "windowClose"));
			}
			Hashtable given = mServer.GiveLoginBonus(r.User);
			string body = given == null
				? Para("Today's bonus has been received already.")
				: Para("Day " + r.User.BonusDays + ": " + given["name"] + " x" + given["count"]);
			Hashtable data = new Hashtable();
			data["user_data"] = mServer.UserData(r.User);
			data["asset_data"] = mServer.AssetBlock(r.User);
			body += Call("Receive", "updateUserData", GameServer.Encode(data));
			body += Call("Close", "windowClose");
			return Page("Login bonus", body);
		}
	}
}
