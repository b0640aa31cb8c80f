// Stand-in for the game server: bookmarks, user search, greetings, the player's profile and coin breakdown.
using System;
using System.Collections;
using System.Collections.Generic;

namespace GameServer
{
	public partial class GameServer
	{
		// the "err" of userIdSearch/ for an id no player has
		public const string ERR_USER_NOT_FOUND = "32";
		// the "err_msg" of addUserBookmark/ when the list is full, of sendGreeting/ when the player is gone
		public const string ERR_BOOKMARK_FULL = "20";
		public const string ERR_GREETING_NO_USER = "3";
		public const int GREETING_MAX = 50;

		partial void RegisterSocial()
		{
			mHandlers["userBookmarkList/"] = Session(BookmarkList);
			mHandlers["userIdSearch/"] = Session(UserIdSearch);
			mHandlers["addUserBookmark/"] = Session(AddBookmark);
			mHandlers["removeUserBookmark/"] = Session(RemoveBookmark);
			mHandlers["sendGreeting/"] = Session(SendGreeting);
			mHandlers["getMyProfile/"] = Session(MyProfile);
			mHandlers["asset/getUserAllAssetData/"] = Session(UserAllAssetData);
		}

		public Account PlayerByPublicId(string publicId)
		{
			foreach (Account a in mAccounts.Values)
			{
				if (a.Created && a.PublicId == publicId)
				{
					return a;
				}
			}
			return null;
		}

		// a player as a row of the bookmark list and the search (BookmarkedUserData)
		private Hashtable UserRow(Account a)
		{
			Hashtable h = new Hashtable();
			h["public_id"] = a.PublicId;
			h["user_name"] = a.Name;
			h["user_image"] = a.Decks.Count > 0 ? LeaderImage(a) : string.Empty;
			h["lv"] = S(mMaster.LevelForExp(a.Exp));
			Guild guild = GuildOf(a.PublicId);
			h["guild_name"] = guild == null ? string.Empty : guild.Name;
			h["last_login"] = JstText(a.LastLogin);
			return h;
		}

		private ArrayList BookmarkRows(Account a)
		{
			ArrayList list = new ArrayList();
			foreach (string id in a.Bookmarks)
			{
				Account b = PlayerByPublicId(id);
				if (b != null)
				{
					list.Add(UserRow(b));
				}
			}
			return list;
		}

		private static Hashtable Result(bool succeed, string errMsg)
		{
			Hashtable h = new Hashtable();
			h["succeed"] = succeed;
			if (!succeed)
			{
				h["err_msg"] = errMsg;
			}
			return h;
		}

		private object BookmarkList(Request r)
		{
			Hashtable h = new Hashtable();
			h["list"] = BookmarkRows(r.User);
			h["max"] = S(r.User.BookmarkMax);
			return h;
		}

		private object UserIdSearch(Request r)
		{
			Account found = PlayerByPublicId(Text(r.Data, "search_public_id"));
			if (found == null || found == r.User)
			{
				return Error(ERR_USER_NOT_FOUND);
			}
			Hashtable h = UserRow(found);
			h["comment"] = found.Comment;
			h["bkstatus"] = r.User.Bookmarks.Contains(found.PublicId) ? "true" : "false";
			h["bknum"] = S(r.User.Bookmarks.Count);
			h["bknummax"] = S(r.User.BookmarkMax);
			return h;
		}

		private object AddBookmark(Request r)
		{
			Account target = PlayerByPublicId(Text(r.Data, "pid"));
			if (target == null || target == r.User)
			{
				return Result(false, ERR_GREETING_NO_USER);
			}
			if (!r.User.Bookmarks.Contains(target.PublicId))
			{
				if (r.User.Bookmarks.Count >= r.User.BookmarkMax)
				{
					return Result(false, ERR_BOOKMARK_FULL);
				}
				r.User.Bookmarks.Add(target.PublicId);
			}
			return Result(true, null);
		}

		private object RemoveBookmark(Request r)
		{
			string pid = Text(r.Data, "pid");
			if (!r.User.Bookmarks.Remove(pid))
			{
				return Result(false, ERR_GREETING_NO_USER);
			}
			Hashtable h = Result(true, null);
			h["list"] = BookmarkRows(r.User);
			return h;
		}

		private object SendGreeting(Request r)
		{
			Account target = PlayerByPublicId(Text(r.Data, "pid"));
			string message = Text(r.Data, "msg") ?? string.Empty;
			if (target == null || target == r.User)
			{
				return Result(false, ERR_GREETING_NO_USER);
			}
			if (message.Trim().Length == 0 || message.Length > GREETING_MAX)
			{
				return Result(false, "4");
			}
			Account.Greeting g = new Account.Greeting();
			g.FromPublicId = r.User.PublicId;
			g.Message = message;
			g.Date = DateTime.UtcNow;
			target.Greetings.Insert(0, g);
			Hashtable h = Result(true, null);
			h["user_name"] = target.Name;
			return h;
		}

		// the player's record and the greetings received, newest first
		private object MyProfile(Request r)
		{
			Account a = r.User;
			ArrayList list = new ArrayList();
			foreach (Account.Greeting g in a.Greetings)
			{
				Account from = PlayerByPublicId(g.FromPublicId);
				Hashtable row = new Hashtable();
				row["public_id"] = g.FromPublicId;
				row["name"] = from == null ? string.Empty : from.Name;
				row["leader_image"] = from == null ? string.Empty : LeaderImage(from);
				row["message"] = g.Message;
				row["date"] = JstText(g.Date);
				list.Add(row);
			}
			HashSet<string> characters = new HashSet<string>();
			HashSet<string> maxed = new HashSet<string>();
			foreach (Account.Card c in a.Cards)
			{
				Hashtable mst = mMaster.Card(c.MstId);
				string chara = mst == null ? c.MstId : mst["character_id"].ToString();
				characters.Add(chara);
				if (mst != null && c.Kizuna >= Master.ToInt(mst["max_kizuna_point"]))
				{
					maxed.Add(chara);
				}
			}
			Hashtable h = new Hashtable();
			h["list"] = list;
			h["battle_count"] = S(a.BattleEntry);
			h["battle_win_count"] = S(a.BattleWin);
			h["max_gangbox"] = S(a.MaxGangBox);
			h["chara_num"] = S(characters.Count);
			h["mabu_num"] = S(maxed.Count);
			return h;
		}

		// the assets, and the gold skulls split into bought (1002) and given free (1001)
		private object UserAllAssetData(Request r)
		{
			int coins = r.User.AssetCount(5, 1);
			int bought = Math.Min(coins, r.User.CoinsBought);
			Hashtable purchase = new Hashtable();
			Hashtable free = new Hashtable();
			free["asset_count"] = S(coins - bought);
			Hashtable paid = new Hashtable();
			paid["asset_count"] = S(bought);
			purchase["1001"] = free;
			purchase["1002"] = paid;
			Hashtable h = new Hashtable();
			h["asset_data"] = AssetBlock(r.User);
			h["purchase_data"] = purchase;
			return h;
		}
	}
}
