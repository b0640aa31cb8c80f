// Stand-in for the game server: guilds (create, search, profile, respect, invitations, settings), the guild board and the user board, kept per world in memory.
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
		public class Guild
		{
			public int Id;
			public string Name;
			public string Comment = string.Empty;
			public int ActiveState;
			public int Gp;
			public string Head;
			public List<string> Members = new List<string>();
			// invited players' public ids → when and with what message
			public Dictionary<string, Invitation> Invites = new Dictionary<string, Invitation>();
			public List<BoardMessage> Board = new List<BoardMessage>();
		}

		public class Invitation
		{
			public DateTime Date;
			public string Message;
		}

		public class BoardMessage
		{
			public int Id;
			public string PublicId;
			public string Message;
			public DateTime Date;
		}

		public class Thread_
		{
			public int Id;
			public string Title;
			public string Body;
			public string Owner;
			public DateTime Date;
			public List<BoardMessage> Messages = new List<BoardMessage>();
			public int NextSeq = 1;
		}

		// one player as others see them: an account or one of the world's other players from the master
		public class Person
		{
			public string PublicId;
			public string Name;
			public int Lv;
			public int RegionId;
			public string LeaderImage;
			public Account Account;
		}

		private List<Guild> mGuilds = new List<Guild>();
		private List<Thread_> mThreads = new List<Thread_>();
		private int mNextGuildId = 1;
		private int mNextMessageId = 1;
		private int mNextThreadId = 1;

		partial void RegisterGuild()
		{
			foreach (Hashtable row in mMaster.List("guilds"))
			{
				Guild g = new Guild();
				g.Id = mNextGuildId++;
				g.Name = row["name"].ToString();
				g.Comment = row["comment"].ToString();
				g.ActiveState = Master.ToInt(row["active_state"]);
				g.Gp = Master.ToInt(row["gp"]);
				g.Head = row["head"].ToString();
				foreach (object m in (ArrayList)row["members"])
				{
					g.Members.Add(m.ToString());
				}
				mGuilds.Add(g);
			}
			mPages["guildTop/"] = GuildTopPage;
			mPages["guildTop/join/"] = GuildJoinPage;
			mPages["userBoard/agreement/"] = BoardAgreementPage;
			mPages["userBoard/agreement/accept/"] = BoardAgreementAccept;
			mHandlers["guildCreateSubmit/"] = Session(GuildCreate);
			mHandlers["guildResetting/"] = Session(GuildResetting);
			mHandlers["guildSearchGuild/"] = Session(GuildSearch);
			mHandlers["guildSearchGuildRespectAdd/"] = Session(GuildSearchRespectAdd);
			mHandlers["guildAnyoneProfile/"] = Session(GuildAnyoneProfile);
			mHandlers["guildAnyoneProfileRespectAdd/"] = Session(GuildAnyoneRespectAdd);
			mHandlers["guildAnyoneProfileRespectEnd/"] = Session(GuildAnyoneRespectEnd);
			mHandlers["guildAnyoneProfileCampa/"] = Session(GuildAnyoneCampa);
			mHandlers["respectGuildList/"] = Session(RespectGuildList);
			mHandlers["respectGuildListRemove/"] = Session(RespectGuildListRemove);
			mHandlers["guildMemberInvSearch/"] = Session(GuildInvSearch);
			mHandlers["guildMemberInvPost/"] = Session(GuildInvPost);
			mHandlers["guildMemberInvHistory/"] = Session(GuildInvHistory);
			mHandlers["guildMemberInvCancel/"] = Session(GuildInvCancel);
			mHandlers["guildBoard/"] = Session(GuildBoardList);
			mHandlers["guildBoardPost/"] = Session(GuildBoardPost);
			mHandlers["guildBoardDelete/"] = Session(GuildBoardDelete);
			mHandlers["userBoard/threadList/"] = Session(ThreadList);
			mHandlers["userBoard/threadDetail/"] = Session(ThreadDetail);
			mHandlers["userBoard/threadCreate/"] = Session(ThreadCreate);
			mHandlers["userBoard/messagePost/"] = Session(MessagePost);
			mHandlers["userBoard/messageDelete/"] = Session(MessageDelete);
		}

		private Hashtable GuildGame { get { return mMaster.Table("guild_game"); } }

		private int GuildInt(string key)
		{
			return Master.ToInt(GuildGame[key]);
		}

		// ---- the world's guilds and players ----

		public Guild GuildById(int id)
		{
			return mGuilds.Find(g => g.Id == id);
		}

		public Guild GuildOf(string publicId)
		{
			return mGuilds.Find(g => g.Members.Contains(publicId));
		}

		public Account AccountByPublicId(string publicId)
		{
			foreach (Account a in mAccounts.Values)
			{
				if (a.PublicId == publicId)
				{
					return a;
				}
			}
			return null;
		}

		private Person FindPerson(string publicId)
		{
			Account a = AccountByPublicId(publicId);
			if (a != null)
			{
				Person p = new Person();
				p.PublicId = a.PublicId;
				p.Name = a.Name;
				p.Lv = mMaster.LevelForExp(a.Exp);
				p.RegionId = Math.Max(0, a.RegionId);
				p.LeaderImage = a.Decks.Count > 0 && a.Decks[0][0] != "0" ? LeaderImage(a) : string.Empty;
				p.Account = a;
				return p;
			}
			foreach (Hashtable row in mMaster.List("guild_npc_players"))
			{
				if (row["public_id"].ToString() == publicId)
				{
					Person p = new Person();
					p.PublicId = publicId;
					p.Name = row["name"].ToString();
					p.Lv = Master.ToInt(row["lv"]);
					p.RegionId = Master.ToInt(row["local_region_id"]);
					p.LeaderImage = row["leader_image"].ToString();
					return p;
				}
			}
			return null;
		}

		// every player a guild could invite: the named accounts, the newest first, and the master's players
		private List<Person> AllPeople()
		{
			List<Person> all = new List<Person>();
			List<Account> accounts = new List<Account>(mAccounts.Values);
			accounts.Sort((x, y) => y.UserId.CompareTo(x.UserId));
			foreach (Account a in accounts)
			{
				if (a.Created && !string.IsNullOrEmpty(a.Name))
				{
					all.Add(FindPerson(a.PublicId));
				}
			}
			foreach (Hashtable row in mMaster.List("guild_npc_players"))
			{
				all.Add(FindPerson(row["public_id"].ToString()));
			}
			return all;
		}

		private int Followers(Guild g)
		{
			int n = 0;
			foreach (Account a in mAccounts.Values)
			{
				if (a.RespectedGuilds.Contains(g.Id))
				{
					n++;
				}
			}
			return n;
		}

		private Hashtable Rank(Guild g)
		{
			Hashtable rank = null;
			foreach (Hashtable row in mMaster.List("guild_ranks"))
			{
				if (g.Gp >= Master.ToInt(row["gp"]))
				{
					rank = row;
				}
			}
			return rank;
		}

		// the guild's fields as user_data carries them ("guild_…"); a player without a guild gets team_id "0"
		private void AddGuildFields(Hashtable u, Guild g, string publicId)
		{
			if (g == null)
			{
				u["team_id"] = "0";
				u["guild_name"] = string.Empty;
				return;
			}
			Hashtable rank = Rank(g);
			u["team_id"] = S(g.Id);
			u["guild_name"] = g.Name;
			u["guild_comment"] = g.Comment;
			u["guild_emblem_id"] = S(g.Id % 10);
			u["guild_active_state"] = S(g.ActiveState);
			u["guild_member_num"] = S(g.Members.Count);
			u["guild_member_max"] = S(GuildInt("member_max"));
			u["guild_post"] = g.Head == publicId ? "head" : "member";
			u["guild_rank"] = S(Master.ToInt(rank["rank"]));
			u["guild_rank_name"] = rank["name"].ToString();
			u["guild_follower_num"] = S(Followers(g));
		}

		partial void AddGuildUserData(Account a, Hashtable u)
		{
			AddGuildFields(u, GuildOf(a.PublicId), a.PublicId);
			u["guild_respect_num"] = S(a.RespectedGuilds.Count);
			u["max_respect_num"] = S(GuildInt("max_respect_num"));
		}

		// another player as the lists show them, with their guild
		private Hashtable PersonBlock(Person p)
		{
			Hashtable u = new Hashtable();
			u["public_id"] = p.PublicId;
			u["name"] = p.Name;
			u["lv"] = S(p.Lv);
			u["local_region_id"] = S(p.RegionId);
			u["leader_image"] = p.LeaderImage;
			u["battle_grade_name"] = mMaster.GradeName(p.Account != null ? p.Account.BattleGrade : 1);
			u["lastlogindate"] = string.Empty;
			AddGuildFields(u, GuildOf(p.PublicId), p.PublicId);
			return u;
		}

		private bool HasNgWord(string text)
		{
			foreach (object w in (ArrayList)GuildGame["ng_words"])
			{
				if (text.IndexOf(w.ToString(), StringComparison.OrdinalIgnoreCase) >= 0)
				{
					return true;
				}
			}
			return false;
		}

		private static string Blank(string text)
		{
			return (text ?? string.Empty).Replace(" ", string.Empty).Replace("\u3000", string.Empty);
		}

		// ---- create and settings ----

		// err 6: no name; err 3: a name or comment that cannot be used (too long, an NG word, taken, or the player is in a guild already)
		private object GuildCreate(Request r)
		{
			string name = (Text(r.Data, "name") ?? string.Empty).Trim();
			string comment = Text(r.Data, "comment") ?? string.Empty;
			if (Blank(name).Length == 0)
			{
				return Error("6");
			}
			if (GuildOf(r.User.PublicId) != null || !NameUsable(name, comment, null))
			{
				return Error("3");
			}
			Guild g = new Guild();
			g.Id = mNextGuildId++;
			g.Name = name;
			g.Comment = comment;
			g.ActiveState = Math.Max(0, Math.Min(3, Master.ToInt(r.Data["active_state"])));
			g.Head = r.User.PublicId;
			g.Members.Add(r.User.PublicId);
			mGuilds.Add(g);
			Hashtable h = new Hashtable();
			h["user_data"] = UserData(r.User);
			return h;
		}

		private bool NameUsable(string name, string comment, Guild self)
		{
			if (name.Length > GuildInt("name_max") || comment.Length > GuildInt("comment_max") || HasNgWord(name) || HasNgWord(comment))
			{
				return false;
			}
			return !mGuilds.Exists(g => g != self && string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		// err 1: a wrong setting; err 2: only the head may change them; err 3: an NG word; err 6: the name cannot be used
		private object GuildResetting(Request r)
		{
			Guild g = GuildOf(r.User.PublicId);
			if (g == null || g.Head != r.User.PublicId)
			{
				return Error("2");
			}
			string name = (Text(r.Data, "name") ?? string.Empty).Trim();
			string comment = Text(r.Data, "comment") ?? string.Empty;
			int active = Master.ToInt(r.Data["active_state"]);
			if (active < 0 || active > 3)
			{
				return Error("1");
			}
			if (HasNgWord(name) || HasNgWord(comment))
			{
				return Error("3");
			}
			if (Blank(name).Length == 0 || !NameUsable(name, comment, g))
			{
				return Error("6");
			}
			g.Name = name;
			g.Comment = comment;
			g.ActiveState = active;
			Hashtable h = new Hashtable();
			h["user_data"] = UserData(r.User);
			return h;
		}

		// ---- search and respect ----

		private ArrayList SearchRow(Guild g)
		{
			Person head = FindPerson(g.Head);
			Hashtable rank = Rank(g);
			ArrayList guild = new ArrayList { g.Name, S(g.ActiveState), S(Master.ToInt(rank["rank"])), S(g.Members.Count), S(GuildInt("member_max")), rank["name"].ToString(), S(GuildInt("max_respect_num")), S(Followers(g)), "head" };
			return new ArrayList { head.Name, S(head.Lv), head.PublicId, head.LeaderImage, guild, S(g.Id) };
		}

		// by name (a part of it) and activity (0: any), or all guilds for a random search; never the player's own
		private Hashtable SearchAnswer(Request r)
		{
			string name = Text(r.Data, "name") ?? string.Empty;
			int active = Master.ToInt(r.Data["active_state"]);
			bool random = Text(r.Data, "random") == "True" || Text(r.Data, "random") == "true" || Text(r.Data, "random") == "1";
			Guild mine = GuildOf(r.User.PublicId);
			ArrayList rows = new ArrayList();
			foreach (Guild g in mGuilds)
			{
				if (g == mine || rows.Count >= GuildInt("search_size"))
				{
					continue;
				}
				if (!random && (g.Name.IndexOf(name.Trim(), StringComparison.OrdinalIgnoreCase) < 0 || active != 0 && g.ActiveState != active))
				{
					continue;
				}
				rows.Add(SearchRow(g));
			}
			Hashtable h = new Hashtable();
			h["name"] = name;
			h["active_state"] = S(active);
			h["random"] = random;
			h["guild_search_data"] = rows;
			return h;
		}

		private object GuildSearch(Request r)
		{
			return SearchAnswer(r);
		}

		// the error a respect of the guild would meet (18 none, 29 the player's limit, 30 the player's own guild, 31 respected already), or null
		private string RespectError(Account a, Guild g)
		{
			if (g == null)
			{
				return "18";
			}
			if (GuildOf(a.PublicId) == g)
			{
				return "30";
			}
			if (a.RespectedGuilds.Contains(g.Id))
			{
				return "31";
			}
			if (a.RespectedGuilds.Count >= GuildInt("max_respect_num"))
			{
				return "29";
			}
			return null;
		}

		private object GuildSearchRespectAdd(Request r)
		{
			string head = Text(r.Data, "public_id");
			Guild g = mGuilds.Find(x => x.Head == head);
			string err = RespectError(r.User, g);
			if (err != null)
			{
				return Error(err);
			}
			r.User.RespectedGuilds.Add(g.Id);
			Hashtable h = SearchAnswer(r);
			h["user_data"] = UserData(r.User);
			return h;
		}

		// the guild as its head's user_data, with what the asking player may do about respect
		private Hashtable AnyoneAnswer(Account a, int teamId)
		{
			Guild g = GuildById(teamId);
			Hashtable u;
			if (g == null)
			{
				u = new Hashtable();
				u["respect_status"] = S((int)AnyoneGuildData.RespectState.NOT_EXIST_GUILD);
			}
			else
			{
				u = PersonBlock(FindPerson(g.Head));
				AnyoneGuildData.RespectState state = AnyoneGuildData.RespectState.ENABLE_RESPECT;
				string err = RespectError(a, g);
				if (err != null)
				{
					state = AnyoneGuildData.ErrorIDToStatus(err);
				}
				u["respect_status"] = S((int)state);
			}
			Hashtable any = new Hashtable();
			any["user_data"] = u;
			Hashtable h = new Hashtable();
			h["anyone_guild"] = any;
			h["user_data"] = UserData(a);
			return h;
		}

		private object GuildAnyoneProfile(Request r)
		{
			return AnyoneAnswer(r.User, Master.ToInt(r.Data["team_id"]));
		}

		private object GuildAnyoneRespectAdd(Request r)
		{
			int id = Master.ToInt(r.Data["team_id"]);
			string err = RespectError(r.User, GuildById(id));
			if (err != null)
			{
				return Error(err);
			}
			r.User.RespectedGuilds.Add(id);
			return AnyoneAnswer(r.User, id);
		}

		private object GuildAnyoneRespectEnd(Request r)
		{
			int id = Master.ToInt(r.Data["team_id"]);
			r.User.RespectedGuilds.Remove(id);
			return AnyoneAnswer(r.User, id);
		}

		// gives the guild some of the player's GP; respect_status names why not (no such guild, not enough GP)
		private object GuildAnyoneCampa(Request r)
		{
			Guild g = GuildById(Master.ToInt(r.Data["team_id"]));
			int gp = Master.ToInt(r.Data["campa_gp"]);
			Hashtable h = new Hashtable();
			if (g == null)
			{
				h["respect_status"] = S((int)AnyoneGuildData.RespectState.NOT_EXIST_GUILD);
			}
			else if (gp <= 0 || MoneyOf(r.User) < gp)
			{
				h["respect_status"] = "gp";
			}
			else
			{
				AddMoney(r.User, -gp);
				g.Gp += gp;
			}
			h["user_data"] = UserData(r.User);
			return h;
		}

		private Hashtable RespectListAnswer(Account a, int offset)
		{
			int size = GuildInt("search_size");
			offset = Math.Max(0, Math.Min(offset, Math.Max(0, a.RespectedGuilds.Count - 1) / size * size));
			ArrayList rows = new ArrayList();
			for (int i = offset; i < a.RespectedGuilds.Count && i < offset + size; i++)
			{
				Guild g = GuildById(a.RespectedGuilds[i]);
				if (g == null)
				{
					continue;
				}
				Hashtable row = new Hashtable();
				row["user_data"] = PersonBlock(FindPerson(g.Head));
				rows.Add(row);
			}
			Hashtable h = new Hashtable();
			h["offset"] = S(offset);
			h["respect_data"] = rows;
			h["user_data"] = UserData(a);
			return h;
		}

		private object RespectGuildList(Request r)
		{
			return RespectListAnswer(r.User, Master.ToInt(r.Data["offset"]));
		}

		private object RespectGuildListRemove(Request r)
		{
			r.User.RespectedGuilds.Remove(Master.ToInt(r.Data["team_id"]));
			return RespectListAnswer(r.User, Master.ToInt(r.Data["offset"]));
		}

		// ---- invitations ----

		// players without a guild and not invited yet, a page at a time; each new search (search_count) shows the next page
		private Hashtable InvitationAnswer(Account a, int searchCount)
		{
			Guild g = GuildOf(a.PublicId);
			List<Person> free = AllPeople().FindAll(p => GuildOf(p.PublicId) == null && (g == null || !g.Invites.ContainsKey(p.PublicId)));
			int size = GuildInt("invite_list_size");
			int start = free.Count == 0 ? 0 : searchCount * size % Math.Max(size, free.Count);
			if (start >= free.Count)
			{
				start = 0;
			}
			ArrayList rows = new ArrayList();
			for (int i = start; i < free.Count && rows.Count < size; i++)
			{
				rows.Add(PersonBlock(free[i]));
			}
			Hashtable data = new Hashtable();
			data["now_invitaion_num"] = S(g == null ? 0 : g.Invites.Count);
			data["invtaion_data"] = g == null ? new ArrayList() : rows;
			Hashtable h = new Hashtable();
			h["guild_member_invitation_data"] = data;
			h["user_data"] = UserData(a);
			return h;
		}

		private object GuildInvSearch(Request r)
		{
			return InvitationAnswer(r.User, Master.ToInt(r.Data["search_count"]));
		}

		// err 6: no message; err 3: a message that cannot be used; err 16: more than the guild has room for
		private object GuildInvPost(Request r)
		{
			Guild g = GuildOf(r.User.PublicId);
			string message = Text(r.Data, "message") ?? string.Empty;
			ArrayList ids = r.Data["invitation_public_ids"] as ArrayList ?? new ArrayList();
			if (g == null)
			{
				return Error("2");
			}
			if (Blank(message).Length == 0)
			{
				return Error("6");
			}
			if (message.Length > GuildInt("invite_message_max") || HasNgWord(message))
			{
				return Error("3");
			}
			if (ids.Count == 0 || g.Members.Count + g.Invites.Count + ids.Count > GuildInt("member_max"))
			{
				return Error("16");
			}
			foreach (object id in ids)
			{
				Person p = FindPerson(id.ToString());
				if (p == null || GuildOf(p.PublicId) != null)
				{
					return Error("16");
				}
			}
			foreach (object id in ids)
			{
				Invitation inv = new Invitation();
				inv.Date = DateTime.UtcNow;
				inv.Message = message;
				g.Invites[id.ToString()] = inv;
			}
			return InvitationAnswer(r.User, 0);
		}

		private Hashtable HistoryAnswer(Account a)
		{
			Guild g = GuildOf(a.PublicId);
			ArrayList rows = new ArrayList();
			if (g != null)
			{
				foreach (KeyValuePair<string, Invitation> e in g.Invites)
				{
					Person p = FindPerson(e.Key);
					if (p == null)
					{
						continue;
					}
					Hashtable row = PersonBlock(p);
					row["invitedate"] = JstText(e.Value.Date);
					rows.Add(row);
				}
			}
			Hashtable data = new Hashtable();
			data["now_invitaion_num"] = S(rows.Count);
			data["invtaion_data"] = rows;
			Hashtable h = new Hashtable();
			h["guild_member_invitation_history_data"] = data;
			h["user_data"] = UserData(a);
			return h;
		}

		private object GuildInvHistory(Request r)
		{
			return HistoryAnswer(r.User);
		}

		private object GuildInvCancel(Request r)
		{
			Guild g = GuildOf(r.User.PublicId);
			if (g != null)
			{
				g.Invites.Remove(Text(r.Data, "cancel_id") ?? string.Empty);
			}
			return HistoryAnswer(r.User);
		}

		// ---- guild board ----

		// the page at offset moved by update_status (-1 back, 1 on), newest first
		private Hashtable BoardAnswer(Account a, int offset, int update)
		{
			Guild g = GuildOf(a.PublicId);
			List<BoardMessage> board = g == null ? new List<BoardMessage>() : g.Board;
			int size = GuildInt("board_page_size");
			offset = offset + update * size;
			offset = Math.Max(0, Math.Min(offset, Math.Max(0, board.Count - 1) / size * size));
			ArrayList rows = new ArrayList();
			for (int i = board.Count - 1 - offset; i >= 0 && rows.Count < size; i--)
			{
				BoardMessage m = board[i];
				Person p = FindPerson(m.PublicId);
				Hashtable row = new Hashtable();
				row["enable_delete"] = m.PublicId == a.PublicId || g.Head == a.PublicId ? "1" : "0";
				row["message_id"] = S(m.Id);
				row["public_id"] = m.PublicId;
				row["name"] = p == null ? string.Empty : p.Name;
				row["message"] = m.Message;
				row["post_time"] = JstText(m.Date);
				row["image"] = p == null ? string.Empty : p.LeaderImage;
				rows.Add(row);
			}
			Hashtable h = new Hashtable();
			h["offset"] = S(offset);
			h["update_status"] = "0";
			h["guild_id"] = g == null ? "0" : S(g.Id);
			h["total_message_num"] = S(board.Count);
			h["guild_board_data"] = rows;
			h["user_data"] = UserData(a);
			return h;
		}

		private object GuildBoardList(Request r)
		{
			return BoardAnswer(r.User, Master.ToInt(r.Data["offset"]), Master.ToInt(r.Data["update_status"]));
		}

		// err 6: an empty or too long message, or no guild; err 3: an NG word
		private object GuildBoardPost(Request r)
		{
			Guild g = GuildOf(r.User.PublicId);
			string message = Text(r.Data, "message") ?? string.Empty;
			if (g == null || Blank(message).Length == 0 || message.Length > GuildInt("board_message_max"))
			{
				return Error("6");
			}
			if (HasNgWord(message))
			{
				return Error("3");
			}
			BoardMessage m = new BoardMessage();
			m.Id = mNextMessageId++;
			m.PublicId = r.User.PublicId;
			m.Message = message;
			m.Date = DateTime.UtcNow;
			g.Board.Add(m);
			return BoardAnswer(r.User, 0, 0);
		}

		// the writer or the guild's head deletes a message
		private object GuildBoardDelete(Request r)
		{
			Guild g = GuildOf(r.User.PublicId);
			int id = Master.ToInt(r.Data["bbs_message_id"]);
			if (g != null)
			{
				g.Board.RemoveAll(m => m.Id == id && (m.PublicId == r.User.PublicId || g.Head == r.User.PublicId));
			}
			return BoardAnswer(r.User, 0, 0);
		}

		// ---- user board ----

		private ArrayList ThreadRow(Thread_ t)
		{
			Person p = FindPerson(t.Owner);
			Guild g = GuildOf(t.Owner);
			DateTime last = t.Messages.Count > 0 ? t.Messages[t.Messages.Count - 1].Date : t.Date;
			return new ArrayList { t.Id, t.Title, t.Body, S(t.Messages.Count), JstText(last), t.Owner, p == null ? string.Empty : p.Name, p == null ? string.Empty : p.LeaderImage, g == null ? string.Empty : g.Name };
		}

		// md 1: the latest threads; md 2: the threads the player made or wrote in. sz a page, p the page
		private object ThreadList(Request r)
		{
			string me = r.User.PublicId;
			List<Thread_> list = new List<Thread_>(mThreads);
			if (Master.ToInt(r.Data["md"]) == 2)
			{
				list.RemoveAll(t => t.Owner != me && !t.Messages.Exists(m => m.PublicId == me));
			}
			list.Sort((x, y) => LastDate(y).CompareTo(LastDate(x)));
			int size = Math.Max(1, Master.ToInt(r.Data["sz"]));
			int page = Math.Max(0, Master.ToInt(r.Data["p"]));
			ArrayList rows = new ArrayList();
			for (int i = page * size; i < list.Count && i < (page + 1) * size; i++)
			{
				rows.Add(ThreadRow(list[i]));
			}
			Hashtable h = new Hashtable();
			h["list"] = rows;
			h["total_num"] = S(list.Count);
			return h;
		}

		private static DateTime LastDate(Thread_ t)
		{
			return t.Messages.Count > 0 ? t.Messages[t.Messages.Count - 1].Date : t.Date;
		}

		// the thread's comments in the order written, a page at a time
		private object ThreadDetail(Request r)
		{
			Thread_ t = mThreads.Find(x => x.Id == Master.ToInt(r.Data["tid"]));
			if (t == null)
			{
				return Error("18");
			}
			int size = Math.Max(1, Master.ToInt(r.Data["sz"]));
			int page = Math.Max(0, Master.ToInt(r.Data["p"]));
			ArrayList rows = new ArrayList();
			for (int i = page * size; i < t.Messages.Count && i < (page + 1) * size; i++)
			{
				BoardMessage m = t.Messages[i];
				Person p = FindPerson(m.PublicId);
				Guild g = GuildOf(m.PublicId);
				rows.Add(new ArrayList { S(i + 1), S(m.Id), m.Message, JstText(m.Date), m.PublicId, p == null ? string.Empty : p.Name, p == null ? string.Empty : p.LeaderImage, g == null ? string.Empty : g.Name, m.PublicId == r.User.PublicId ? "1" : "0" });
			}
			Hashtable h = new Hashtable();
			h["list"] = rows;
			h["total_num"] = S(t.Messages.Count);
			return h;
		}

		// err 26: the rules are not accepted yet; err 27: an empty or too long text; err 3: an NG word
		private string BoardTextError(Account a, string text, int max)
		{
			if (!a.BoardAgreed)
			{
				return "26";
			}
			if (Blank(text).Length == 0 || text.Length > max)
			{
				return "27";
			}
			return HasNgWord(text) ? "3" : null;
		}

		private object ThreadCreate(Request r)
		{
			string title = Text(r.Data, "ttl") ?? string.Empty;
			string body = Text(r.Data, "cmt") ?? string.Empty;
			string err = BoardTextError(r.User, title, GuildInt("thread_title_max")) ?? BoardTextError(r.User, body, GuildInt("thread_body_max"));
			if (err != null)
			{
				return Error(err);
			}
			Thread_ t = new Thread_();
			t.Id = mNextThreadId++;
			t.Title = title;
			t.Body = body;
			t.Owner = r.User.PublicId;
			t.Date = DateTime.UtcNow;
			mThreads.Add(t);
			Hashtable h = new Hashtable();
			h["thread_info"] = ThreadRow(t);
			return h;
		}

		private object MessagePost(Request r)
		{
			Thread_ t = mThreads.Find(x => x.Id == Master.ToInt(r.Data["tid"]));
			string text = Text(r.Data, "msg") ?? string.Empty;
			if (t == null)
			{
				return Error("18");
			}
			string err = BoardTextError(r.User, text, GuildInt("board_comment_max"));
			if (err != null)
			{
				return Error(err);
			}
			BoardMessage m = new BoardMessage();
			m.Id = mNextMessageId++;
			m.PublicId = r.User.PublicId;
			m.Message = text;
			m.Date = DateTime.UtcNow;
			t.Messages.Add(m);
			Hashtable h = new Hashtable();
			h["thread_info"] = ThreadRow(t);
			return h;
		}

		// only the writer deletes a comment: succeed "false" with err_msg otherwise
		private object MessageDelete(Request r)
		{
			Thread_ t = mThreads.Find(x => x.Id == Master.ToInt(r.Data["tid"]));
			string mid = Text(r.Data, "mid") ?? string.Empty;
			int removed = t == null ? 0 : t.Messages.RemoveAll(m => S(m.Id) == mid && m.PublicId == r.User.PublicId);
			Hashtable h = new Hashtable();
			h["succeed"] = removed > 0 ? "true" : "false";
			if (removed == 0)
			{
				h["err_msg"] = "no such comment of yours";
			}
			return h;
		}

		// ---- pages ----

		private static string Link(string text, string href)
		{
			return "<p><a href=\"" + WebUtility.HtmlEncode(href) + "\">" + WebUtility.HtmlEncode(text) + "</a></p>\n";
		}

		private static string Call(string text, string function, params string[] args)
		{
			StringBuilder href = new StringBuilder("game:").Append(function);
			for (int i = 0; i < args.Length; i++)
			{
				href.Append(i == 0 ? '?' : '&').Append(Uri.EscapeDataString(args[i]));
			}
			return Link(text, href.ToString());
		}

		private static string HtmlPage(string title, string body)
		{
			return "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(title) + "</title></head>\n<body>\n<h1>" + WebUtility.HtmlEncode(title) + "</h1>\n" + body + "</body></html>\n";
		}

		private static string Para(string text)
		{
			return "<p>" + WebUtility.HtmlEncode(text) + "</p>\n";
		}

		private static string Coded(string key, string value)
		{
			Hashtable h = new Hashtable();
			h[key] = value;
			return Encode(h);
		}

		// the guild top: the player's guild with its members and the guild's screens, or, without a guild, create and search
		private object GuildTopPage(Request r)
		{
			if (r.User == null)
			{
				return HtmlPage("Guild", Para("Please log in again.") + Call("Close", "windowClose"));
			}
			Guild g = GuildOf(r.User.PublicId);
			StringBuilder b = new StringBuilder();
			if (g == null)
			{
				b.Append(Para("You do not belong to a guild."));
				foreach (Guild inviting in mGuilds.FindAll(x => x.Invites.ContainsKey(r.User.PublicId)))
				{
					Hashtable join = new Hashtable();
					join["sid"] = r.User.Sid;
					join["team_id"] = S(inviting.Id);
					b.Append(Para(inviting.Name + " invites you: " + inviting.Invites[r.User.PublicId].Message));
					b.Append(Link("Join " + inviting.Name, r.BaseUrl + "guildTop/join/" + Uri.EscapeDataString(Encode(join))));
				}
				b.Append(Call("Create a guild", "createGuildTop"));
				b.Append(Call("Search guilds", "guildSearch"));
			}
			else
			{
				Hashtable rank = Rank(g);
				b.Append(Para(g.Name + " (" + rank["name"] + ") " + g.Members.Count + "/" + GuildInt("member_max") + " members, " + Followers(g) + " respects"));
				b.Append(Para(g.Comment));
				foreach (string member in g.Members)
				{
					Person p = FindPerson(member);
					if (p != null && member != r.User.PublicId)
					{
						b.Append(Call(p.Name + (member == g.Head ? " (head)" : string.Empty), "showPlayerProfile", Coded("public_id", member)));
					}
				}
				b.Append(Call("Guild board", "guildBoard"));
				b.Append(Call("Invite members", "guildMemberInvitation"));
				b.Append(Call("Invitations sent", "guildMemberInvitationHistory"));
				if (g.Head == r.User.PublicId)
				{
					b.Append(Call("Guild settings", "guildResetting"));
				}
				b.Append(Call("Search guilds", "guildSearch"));
				b.Append(Call("Guild help battle", "guildToBattle"));
			}
			foreach (Guild other in mGuilds)
			{
				if (other != g)
				{
					b.Append(Call("Guild: " + other.Name, "showGuildProfile", Coded("team_id", S(other.Id))));
				}
			}
			Hashtable data = new Hashtable();
			data["user_data"] = UserData(r.User);
			b.Append(Call("Refresh", "updateUserData", Encode(data)));
			b.Append(Call("Help", "jumpHelp"));
			b.Append(Call("Close", "windowClose"));
			return HtmlPage("Guild", b.ToString());
		}

		// an invited player joins the guild while it has room; the player's other invitations end, and the top page shows the guild
		private object GuildJoinPage(Request r)
		{
			Guild g = r.User == null ? null : GuildById(Master.ToInt(r.Data["team_id"]));
			if (g != null && g.Invites.ContainsKey(r.User.PublicId) && GuildOf(r.User.PublicId) == null && g.Members.Count < GuildInt("member_max"))
			{
				g.Members.Add(r.User.PublicId);
				foreach (Guild other in mGuilds)
				{
					other.Invites.Remove(r.User.PublicId);
				}
			}
			return GuildTopPage(r);
		}

		private string SessionPath(Request r)
		{
			Hashtable h = new Hashtable();
			h["sid"] = r.User.Sid;
			return Uri.EscapeDataString(Encode(h));
		}

		// the user board's rules; "Accept" records the player's acceptance, once
		private object BoardAgreementPage(Request r)
		{
			string rules = Para("1. Be kind. 2. No personal data. 3. No trading of accounts. 4. Posts breaking the rules are deleted.");
			if (r.User == null)
			{
				return HtmlPage("User board rules", rules + Call("Close", "windowClose"));
			}
			string body = r.User.BoardAgreed
				? Para("You have accepted the rules.") + Call("Close", "windowClose")
				: Link("Accept", r.BaseUrl + "userBoard/agreement/accept/" + SessionPath(r)) + Call("Close", "windowClose");
			return HtmlPage("User board rules", rules + body);
		}

		private object BoardAgreementAccept(Request r)
		{
			if (r.User == null)
			{
				return HtmlPage("User board rules", Para("Please log in again.") + Call("Close", "windowClose"));
			}
			r.User.BoardAgreed = true;
			return HtmlPage("User board rules", Para("Thank you. You can now write on the board.") + Call("Close", "windowClose"));
		}
	}
}
