// Stand-in for the game server: the VS battle (menu, opponents, start, history, weekly ranking, grade history, ranking rewards) and the medal exchange.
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
		public const string ERR_NO_TICKET = "137";
		public const string ERR_NO_OPPONENT = "3";
		public const string ERR_FEW_MEDALS = "24";

		// the Monday (JST) the weekly rankings count from
		private static readonly DateTime WEEK_EPOCH = new DateTime(2020, 1, 6, 0, 0, 0, DateTimeKind.Unspecified);

		// A player one can fight: another account, or one of the server's own players (master "battle_npcs").
		public class Opponent
		{
			public string Id;
			public string Name;
			public int Lv;
			public int Region;
			public int Point;
			public int WeekPt;
			public int Grade;
			public int WinNum;
			public List<string> Deck = new List<string>();
			public string Combo = string.Empty;
			public string Text = string.Empty;
			public Hashtable Weeks = new Hashtable();
			public Account User;
		}

		// guild help lists fights lost by guild mates: the guild an account belongs to
		private string BattleGuildOf(Account a)
		{
			Guild g = GuildOf(a.PublicId);
			return g == null ? null : g.Id.ToString();
		}

		private int mNextBattleRecordId = 1;

		partial void RegisterBattle()
		{
			ArrayList assets = mMaster.List("asset_mst_data");
			foreach (Hashtable row in mMaster.List("battle_asset_mst_data"))
			{
				if (mMaster.AssetMst(Master.ToInt(row["asset_type_id"]), Master.ToInt(row["count_group"])) == null)
				{
					assets.Add(Master.Copy(row));
				}
			}
			// the art the battle screens wait for: medal exchange thumbnails and small card faces
			ArrayList bundles = mMaster.List("asset_bundles");
			foreach (ArrayList row in mMaster.List("battle_asset_bundles"))
			{
				bool listed = false;
				foreach (ArrayList have in bundles)
				{
					listed |= have[0].ToString() == row[0].ToString();
				}
				if (!listed)
				{
					bundles.Add(Master.Copy(row));
				}
			}
			mHandlers["battle/menu/"] = Session(BattleMenu);
			mHandlers["battle/playerSelect/"] = r => PlayerSelect(r, "default");
			mHandlers["battle/playerSelect/default/"] = r => PlayerSelect(r, "default");
			mHandlers["battle/playerSelect/revenge/"] = r => PlayerSelect(r, "revenge");
			mHandlers["battle/playerSelect/guildhelp/"] = r => PlayerSelect(r, "guildhelp");
			mHandlers["battle/startBattle/"] = Session(StartBattle);
			mHandlers["battle/resumeBattle/"] = Session(ResumeBattle);
			mHandlers["battle/endBattle/"] = Session(EndBattle);
			mHandlers["battle/battleHistory/"] = Session(BattleHistory);
			mHandlers["battle/rankingTop/"] = Session(RankingTopPage);
			mHandlers["battle/rankingLatest/"] = Session(RankingLatest);
			mHandlers["battle/rankingHistory/"] = Session(RankingHistory);
			mHandlers["battle/battleGradeHistory/"] = Session(GradeHistory);
			mPages["battle/rewardRanking/"] = RewardRanking;
			mHandlers["medalExchange/list/"] = Session(MedalList);
			mHandlers["medalExchange/exec/"] = Session(MedalExec);
		}

		private Hashtable BattleTable { get { return mMaster.Table("battle"); } }

		private int BattleInt(string key)
		{
			return Master.ToInt(BattleTable[key]);
		}

		// ---- weeks ----

		public static int WeekIndex(DateTime utc)
		{
			return (int)Math.Floor(((utc + JST) - WEEK_EPOCH).TotalDays / 7.0);
		}

		public static string WeekSpan(int week)
		{
			DateTime from = WEEK_EPOCH.AddDays(7 * week);
			return from.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture) + " - " + from.AddDays(6).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
		}

		// Closes the weeks that ended since the account last fought: their points go to the week's record.
		private void RollWeek(Account a)
		{
			int week = WeekIndex(DateTime.UtcNow);
			if (a.BattleWeek >= 0 && a.BattleWeek < week && a.BattleWeekPt > 0)
			{
				a.BattleWeekPoints[a.BattleWeek] = a.BattleWeekPt;
			}
			if (a.BattleWeek != week)
			{
				a.BattleWeekPt = 0;
				a.BattleWeek = week;
			}
		}

		// ---- players ----

		private List<Opponent> AllOpponents()
		{
			List<Opponent> all = new List<Opponent>();
			foreach (Hashtable row in mMaster.List("battle_npcs"))
			{
				Opponent o = new Opponent();
				o.Id = row["public_id"].ToString();
				o.Name = row["name"].ToString();
				o.Lv = Master.ToInt(row["lv"]);
				o.Region = Master.ToInt(row["local_region_id"]);
				o.Point = Master.ToInt(row["battle_point"]);
				o.WeekPt = o.Point;
				o.Grade = Master.ToInt(row["battle_grade"]);
				o.WinNum = Master.ToInt(row["battle_win_num"]);
				foreach (object id in (ArrayList)row["deck"])
				{
					o.Deck.Add(id.ToString());
				}
				o.Combo = row["combo"].ToString();
				o.Text = row["text"].ToString();
				o.Weeks = row["weeks"] as Hashtable ?? new Hashtable();
				all.Add(o);
			}
			foreach (Account a in mAccounts.Values)
			{
				if (!a.Created || string.IsNullOrEmpty(a.Name))
				{
					continue;
				}
				RollWeek(a);
				Opponent o = new Opponent();
				o.Id = a.PublicId;
				o.Name = a.Name;
				o.Lv = mMaster.LevelForExp(a.Exp);
				o.Region = Math.Max(0, a.RegionId);
				o.Point = a.BattlePoint;
				o.WeekPt = a.BattleWeekPt;
				o.Grade = a.BattleGrade;
				o.WinNum = a.BattleWin;
				string[] deck = a.Decks.Count > 0 ? a.Decks[Math.Min(a.CurrentDeck, a.Decks.Count - 1)] : new string[0];
				for (int i = 0; i < deck.Length && i < 5; i++)
				{
					Account.Card c = a.Cards.Find(x => x.Id.ToString(CultureInfo.InvariantCulture) == deck[i]);
					if (c != null)
					{
						o.Deck.Add(c.MstId);
					}
				}
				foreach (KeyValuePair<int, int> w in a.BattleWeekPoints)
				{
					o.Weeks[S(WeekIndex(DateTime.UtcNow) - w.Key)] = S(w.Value);
				}
				o.User = a;
				all.Add(o);
			}
			return all;
		}

		private Opponent FindOpponent(string publicId)
		{
			return AllOpponents().Find(o => o.Id == publicId);
		}

		private int TotalPower(Opponent o)
		{
			int total = 0;
			foreach (string id in o.Deck)
			{
				Hashtable c = mMaster.Card(id);
				if (c != null)
				{
					total += Master.ToInt(c["life"]) + Master.ToInt(c["offence"]) + Master.ToInt(c["defence"]);
				}
			}
			return total;
		}

		private string LeaderImage(Opponent o)
		{
			Hashtable c = o.Deck.Count > 0 ? mMaster.Card(o.Deck[0]) : null;
			return c == null ? string.Empty : c["image"].ToString();
		}

		// points won and lost against the opponent: more against a higher grade, with the revenge and guild help bonus
		private void Stakes(Account me, Opponent o, double odds, out int win, out int lose, out int winMoney, out int loseMoney)
		{
			int diff = o.Grade - me.BattleGrade;
			win = (int)Math.Round(Math.Max(10, BattleInt("win_point") + 10 * diff) * odds);
			lose = Math.Max(5, BattleInt("lose_point") - 5 * diff);
			winMoney = (int)Math.Round(BattleInt("win_money") * odds);
			loseMoney = BattleInt("lose_money");
		}

		private double Odds(string key)
		{
			return double.Parse(Convert.ToString(BattleTable[key], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
		}

		private Hashtable VsPlayer(Account me, Opponent o, int revengeId, string guildHelpId)
		{
			double odds = revengeId > 0 ? Odds("revenge_odds") : !string.IsNullOrEmpty(guildHelpId) ? Odds("guild_help_odds") : 1.0;
			int win, lose, winMoney, loseMoney;
			Stakes(me, o, odds, out win, out lose, out winMoney, out loseMoney);
			Hashtable h = new Hashtable();
			h["public_id"] = o.Id;
			h["name"] = o.Name;
			h["lv"] = S(o.Lv);
			h["local_region_id"] = S(o.Region);
			h["local_region_name"] = mMaster.RegionName(o.Region) ?? string.Empty;
			h["battle_point"] = S(o.Point);
			h["battle_grade"] = S(o.Grade);
			h["battle_grade_name"] = mMaster.GradeName(o.Grade);
			h["battle_win_num"] = S(o.WinNum);
			h["leader_image"] = LeaderImage(o);
			h["leader_card_mst_id"] = o.Deck.Count > 0 ? o.Deck[0] : "0";
			h["total_power"] = S(TotalPower(o));
			h["win_point"] = S(win);
			h["lose_point"] = S(lose);
			h["win_money"] = S(winMoney);
			h["lose_money"] = S(loseMoney);
			h["time_limit"] = string.Empty;
			h["combo_str"] = o.Combo;
			h["reward_card_mst_id"] = o.Deck.Count > 0 ? o.Deck[0] : "0";
			h["guild_help_num"] = "0";
			h["battle_num"] = S(me.BattleEntry);
			h["revenge_id"] = revengeId > 0 ? S(revengeId) : "0";
			h["guild_help_id"] = string.IsNullOrEmpty(guildHelpId) ? "0" : guildHelpId;
			return h;
		}

		// The fights the account lost in defence and has not yet paid back.
		private List<Account.BattleRecord> RevengeTargets(Account a)
		{
			return a.BattleHistory.FindAll(x => x.Finished && x.Result == 0 && !x.Revenged);
		}

		// The fights lost in defence by the account's guild mates.
		private List<KeyValuePair<Account, Account.BattleRecord>> GuildHelpTargets(Account a)
		{
			List<KeyValuePair<Account, Account.BattleRecord>> list = new List<KeyValuePair<Account, Account.BattleRecord>>();
			string guild = BattleGuildOf(a);
			if (string.IsNullOrEmpty(guild))
			{
				return list;
			}
			foreach (Account mate in mAccounts.Values)
			{
				if (mate != a && BattleGuildOf(mate) == guild)
				{
					foreach (Account.BattleRecord rec in RevengeTargets(mate))
					{
						if (rec.OpponentId != a.PublicId)
						{
							list.Add(new KeyValuePair<Account, Account.BattleRecord>(mate, rec));
						}
					}
				}
			}
			return list;
		}

		// ---- menu and opponents ----

		private Hashtable BattleSystemBlock()
		{
			Hashtable system = new Hashtable();
			system["event_type"] = "0";
			system["free_battle_start_datetime"] = BattleTable["free_battle_start"];
			system["free_battle_end_datetime"] = BattleTable["free_battle_end"];
			system["battle_bounus_revenge_odds"] = BattleTable["revenge_odds"];
			system["battle_bounus_guild_help_odds"] = BattleTable["guild_help_odds"];
			system["meda_exchange_icon"] = BattleTable["medal_exchange_icon"];
			return system;
		}

		private object BattleMenu(Request r)
		{
			RollWeek(r.User);
			Hashtable h = new Hashtable();
			h["battle_system_data"] = BattleSystemBlock();
			List<ArrayList> ranking = RankingRows(r.User, -1);
			if (ranking.Count > 0)
			{
				h["ranking1"] = ranking[0];
			}
			h["ranking_show"] = true;
			h["battle_top_banner_enable"] = false;
			// the result of the week closed last, shown once
			int last = WeekIndex(DateTime.UtcNow) - 1;
			Hashtable announce = new Hashtable();
			announce["is_show"] = false;
			int pt;
			if (r.User.BattleWeekPoints.TryGetValue(last, out pt) && !r.User.AnnouncedWeeks.Contains(last))
			{
				r.User.AnnouncedWeeks.Add(last);
				announce["is_show"] = true;
				announce["pt"] = S(pt);
				announce["order"] = S(OrderOf(r.User, last));
				announce["calc_span"] = WeekSpan(last);
			}
			h["ranking_announce_data"] = announce;
			h["user_data"] = UserData(r.User);
			h["asset_data"] = AssetBlock(r.User);
			return h;
		}

		private object PlayerSelect(Request r, string kind)
		{
			if (r.User == null)
			{
				return Error("2");
			}
			Account me = r.User;
			ArrayList players = new ArrayList();
			List<Opponent> all = AllOpponents();
			if (kind == "default")
			{
				// the players nearest in battle points
				all.RemoveAll(o => o.Id == me.PublicId);
				all.Sort((x, y) => Math.Abs(x.Point - me.BattlePoint) != Math.Abs(y.Point - me.BattlePoint) ? Math.Abs(x.Point - me.BattlePoint).CompareTo(Math.Abs(y.Point - me.BattlePoint)) : string.CompareOrdinal(x.Id, y.Id));
				for (int i = 0; i < all.Count && i < BattleInt("vs_list_size"); i++)
				{
					players.Add(VsPlayer(me, all[i], 0, null));
				}
			}
			else if (kind == "revenge")
			{
				foreach (Account.BattleRecord rec in RevengeTargets(me))
				{
					Opponent o = all.Find(x => x.Id == rec.OpponentId);
					if (o != null)
					{
						players.Add(VsPlayer(me, o, rec.Id, null));
					}
				}
			}
			else
			{
				foreach (KeyValuePair<Account, Account.BattleRecord> help in GuildHelpTargets(me))
				{
					Opponent o = all.Find(x => x.Id == help.Value.OpponentId);
					if (o != null)
					{
						players.Add(VsPlayer(me, o, 0, help.Key.PublicId + "_" + S(help.Value.Id)));
					}
				}
			}
			Hashtable h = new Hashtable();
			h["vs_players"] = players;
			h["revenge_num"] = S(RevengeTargets(me).Count);
			h["guildhelp_num"] = S(GuildHelpTargets(me).Count);
			h["info_text"] = Master.Copy(BattleTable["info_text"]);
			return h;
		}

		// ---- start ----

		private bool FreeBattleNow()
		{
			string from = Text(BattleTable, "free_battle_start");
			string to = Text(BattleTable, "free_battle_end");
			if (string.IsNullOrEmpty(from) || string.IsNullOrEmpty(to))
			{
				return false;
			}
			string now = JstText(DateTime.UtcNow);
			return string.CompareOrdinal(from, now) <= 0 && string.CompareOrdinal(now, to) < 0;
		}

		private object StartBattle(Request r)
		{
			Account me = r.User;
			RollWeek(me);
			Opponent o = FindOpponent(Text(r.Data, "vs_player_public_id"));
			if (o == null || o.Id == me.PublicId)
			{
				return Error(ERR_NO_OPPONENT);
			}
			int revengeId = Master.ToInt(r.Data["revenge_id"]);
			Account.BattleRecord revenged = null;
			if (revengeId > 0)
			{
				revenged = RevengeTargets(me).Find(x => x.Id == revengeId && x.OpponentId == o.Id);
				if (revenged == null)
				{
					return Error(ERR_NO_OPPONENT);
				}
			}
			string guildHelpId = Text(r.Data, "guild_help_id");
			if (guildHelpId == "0")
			{
				guildHelpId = null;
			}
			// a challenger met after an event quest: the one the quest's end named, once, without a ticket
			string encounter;
			bool encount = (Text(r.Data, "encount_battle") ?? string.Empty).ToLowerInvariant() is "true" or "1";
			if (encount && (!mEncounters.TryGetValue(me, out encounter) || encounter != o.Id))
			{
				return Error(ERR_NO_OPPONENT);
			}
			mEncounters.Remove(me);
			if (!encount && !FreeBattleNow())
			{
				if (me.AssetCount(3, 5) <= 0)
				{
					return Error(ERR_NO_TICKET);
				}
				me.AddAsset(3, 5, -1, mMaster);
			}
			me.BattleEntry++;
			int deck = Master.ToInt(r.Data["c_decknum"]);
			if (deck >= 0 && deck < me.Decks.Count)
			{
				me.CurrentDeck = deck;
			}
			Hashtable vs = VsPlayer(me, o, revengeId, guildHelpId);
			Account.BattleFight fight = new Account.BattleFight();
			fight.OpponentId = o.Id;
			fight.RevengeId = revengeId;
			fight.GuildHelpId = guildHelpId ?? string.Empty;
			fight.WinPoint = Master.ToInt(vs["win_point"]);
			fight.LosePoint = Master.ToInt(vs["lose_point"]);
			fight.WinMoney = Master.ToInt(vs["win_money"]);
			fight.LoseMoney = Master.ToInt(vs["lose_money"]);
			// a fight not ended counts as lost
			fight.Record = NewRecord(me, 2, o.Id, o.Text);
			if (o.User != null)
			{
				fight.DefenderRecord = NewRecord(o.User, -1, me.PublicId, string.Empty);
			}
			me.CurrentFight = fight;

			Hashtable stage = Master.Copy(mMaster.List("battle_stages")[me.BattleEntry % mMaster.List("battle_stages").Count]) as Hashtable;
			Hashtable deckData = OpponentDeck(o);
			ArrayList enemies = new ArrayList();
			for (int i = 0; i < o.Deck.Count; i++)
			{
				Hashtable card = mMaster.Card(o.Deck[i]);
				Hashtable e = new Hashtable();
				e["enemy_mst_id"] = o.Deck[i];
				e["wave"] = "1";
				e["front"] = i == 0 ? "1" : "0";
				e["attr"] = card["attribute"];
				e["pow"] = card["offence"];
				e["def"] = card["defence"];
				e["life"] = card["life"];
				e["texture_0"] = card["image"];
				e["texture_1"] = card["image2"];
				e["score"] = S(100 * (i + 1));
				// the seconds the squad's gauge runs after a hit before it hits back
				e["count"] = "5";
				enemies.Add(e);
			}
			fight.Stage = stage;
			fight.Enemies = enemies;
			Hashtable opponent = new Hashtable();
			opponent["vs_player"] = vs;
			opponent["deck_data"] = deckData;
			Hashtable h = new Hashtable();
			h["battle_stage"] = stage;
			h["battle_opponent_data"] = opponent;
			h["enemy_list"] = enemies;
			h["user_data"] = UserData(me);
			h["asset_data"] = AssetBlock(me);
			return h;
		}

		// The opponent's squad as the client reads it: six main places, an empty place a card without id.
		private Hashtable OpponentDeck(Opponent o)
		{
			Hashtable deckData = new Hashtable();
			for (int i = 0; i < 6; i++)
			{
				Hashtable card = i < o.Deck.Count ? mMaster.Card(o.Deck[i]) : new Hashtable { { "card_mst_id", "0" } };
				// an owned card: the result counts its power
				if (i < o.Deck.Count)
				{
					card["card_data_id"] = S(i + 1);
				}
				deckData["main_card_id" + S(i)] = card;
			}
			return deckData;
		}

		// The fight the client was in when it stopped: its stage and the opponent's squad again, nothing spent again.
		private object ResumeBattle(Request r)
		{
			Account.BattleFight fight = r.User.CurrentFight;
			if (fight == null || fight.OpponentId != Text(r.Data, "vs_player_public_id"))
			{
				return Error(ERR_NO_OPPONENT);
			}
			Hashtable h = new Hashtable();
			h["battle_system_data"] = BattleSystemBlock();
			h["user_data"] = UserData(r.User);
			h["asset_data"] = AssetBlock(r.User);
			h["battle_stage"] = fight.Stage;
			h["enemy_list"] = fight.Enemies;
			return h;
		}

		// The end of the fight the client sends ("win", "lose", "retired", "timeup"), with the player's new data.
		private object EndBattle(Request r)
		{
			string result = Text(r.Data, "result");
			if (Array.IndexOf(new[] { "win", "lose", "retired", "timeup" }, result) < 0 || r.User.CurrentFight == null
				|| r.User.CurrentFight.OpponentId != Text(r.Data, "vs_player_public_id"))
			{
				return Error(ERR_NO_OPPONENT);
			}
			Hashtable h = FinishBattle(r.User, result);
			h["user_data"] = UserData(r.User);
			h["asset_data"] = AssetBlock(r.User);
			h["deck_data"] = DeckBlock(r.User);
			return h;
		}

		private Account.BattleRecord NewRecord(Account a, int result, string opponentId, string text)
		{
			Account.BattleRecord rec = new Account.BattleRecord();
			rec.Id = mNextBattleRecordId++;
			rec.EndTime = DateTime.UtcNow;
			rec.Result = result;
			rec.OpponentId = opponentId;
			rec.Text = text;
			a.BattleHistory.Add(rec);
			return rec;
		}

		// Ends the account's current fight ("win", "lose", "retired", "timeup"): points, medals, grade, both sides' history and the revenge.
		// The battle end's answer (battle/endBattle/) calls it; the keys returned are those BattleEndData reads.
		public Hashtable FinishBattle(Account me, string result)
		{
			Account.BattleFight fight = me.CurrentFight;
			if (fight == null)
			{
				return null;
			}
			me.CurrentFight = null;
			RollWeek(me);
			bool win = result == "win";
			int add = win ? fight.WinPoint : -Math.Min(fight.LosePoint, me.BattlePoint);
			me.BattlePoint += add;
			me.BattleWeekPt = Math.Max(0, me.BattleWeekPt + add);
			fight.Record.Result = win ? 1 : 2;
			fight.Record.GetPoint = Math.Abs(add);
			fight.Record.EndTime = DateTime.UtcNow;
			fight.Record.Finished = true;
			if (fight.DefenderRecord != null)
			{
				fight.DefenderRecord.Result = win ? 0 : -1;
				fight.DefenderRecord.GetPoint = fight.LosePoint;
				fight.DefenderRecord.EndTime = DateTime.UtcNow;
				fight.DefenderRecord.Finished = true;
			}
			if (fight.RevengeId > 0)
			{
				Account.BattleRecord revenged = me.BattleHistory.Find(x => x.Id == fight.RevengeId);
				if (revenged != null)
				{
					revenged.RevengeTime = DateTime.UtcNow;
					revenged.RevengeResult = win ? 1 : 0;
					revenged.RevengeGetPoint = Math.Abs(add);
				}
			}
			if (win)
			{
				me.BattleWin++;
				foreach (ArrayList row in (ArrayList)BattleTable["win_medals"])
				{
					me.AddAsset(Master.ToInt(row[0]), Master.ToInt(row[1]), Master.ToInt(row[2]), mMaster);
				}
			}
			int grade = me.BattleGrade;
			GradeUp(me);
			// the money the opponent's row promised for a win or a loss
			int money = win ? fight.WinMoney : fight.LoseMoney;
			me.AddAsset(QuestInt("money_asset_type_id"), QuestInt("money_count_group"), money, mMaster);
			Hashtable h = new Hashtable();
			h["get_zeni"] = S(money);
			h["battle_base_point"] = S(win ? BattleInt("win_point") : 0);
			h["battle_point"] = S(Math.Abs(add));
			h["add_battle_point"] = S(add);
			h["diff_grade"] = S(me.BattleGrade - grade);
			h["diff_grade_odds"] = "1";
			h["revenge_odds"] = fight.RevengeId > 0 ? BattleTable["revenge_odds"] : "0";
			h["guild_help_odds"] = fight.GuildHelpId.Length > 0 ? BattleTable["guild_help_odds"] : "0";
			h["battle_num"] = S(me.BattleEntry);
			h["battle_num_odds"] = fight.RevengeId > 0 ? BattleTable["revenge_odds"] : fight.GuildHelpId.Length > 0 ? BattleTable["guild_help_odds"] : "1";
			h["next_battle_point"] = S(fight.WinPoint);
			h["next_battle_win_count"] = "1";
			return h;
		}

		// A grade's row names the points and wins that take its holder to the next grade.
		private void GradeUp(Account a)
		{
			foreach (Hashtable row in mMaster.List("battle_grade_mst"))
			{
				int need = Master.ToInt(row["grade_point"]);
				if (Master.ToInt(row["battle_grade"]) == a.BattleGrade && need > 0 && a.BattlePoint >= need && a.BattleWin >= Master.ToInt(row["total_battle_num_cap"])
					&& mMaster.GradeName(a.BattleGrade + 1).Length > 0)
				{
					a.BattleGrade++;
					a.GradeHistory.Add(new KeyValuePair<DateTime, int>(DateTime.UtcNow, a.BattleGrade));
					return;
				}
			}
		}

		// ---- history ----

		private object BattleHistory(Request r)
		{
			List<Opponent> all = AllOpponents();
			ArrayList list = new ArrayList();
			foreach (Account.BattleRecord rec in r.User.BattleHistory)
			{
				Opponent o = all.Find(x => x.Id == rec.OpponentId);
				// a fight left without its end counts as lost once another starts; a defence shows when the attacker ended it
				bool current = r.User.CurrentFight != null && r.User.CurrentFight.Record == rec;
				if (o == null || !rec.Finished && (rec.Result != 2 || current))
				{
					continue;
				}
				bool revenge = rec.Result == 0 && !rec.Revenged;
				ArrayList user = new ArrayList { o.Name, S(o.Lv), S(o.Region), o.Id, string.Empty, LeaderImage(o),
					new ArrayList { S(o.Grade), mMaster.GradeName(o.Grade) }, revenge ? S(rec.Id) : "0", "0" };
				list.Add(new ArrayList { S(rec.Id), JstText(rec.EndTime), S(rec.Result), S(rec.GetPoint), rec.Text, user });
			}
			Hashtable h = new Hashtable();
			h["user_battle_historys"] = list;
			return h;
		}

		// ---- ranking ----

		// The week's standings (week -1: the current one): [user_name, image, guild, pt, order, me], highest first; only players with points.
		private List<ArrayList> RankingRows(Account me, int week)
		{
			int now = WeekIndex(DateTime.UtcNow);
			List<KeyValuePair<Opponent, int>> rows = new List<KeyValuePair<Opponent, int>>();
			foreach (Opponent o in AllOpponents())
			{
				int pt = week < 0 || week == now ? o.WeekPt : Master.ToInt(o.Weeks[S(now - week)]);
				if (pt > 0)
				{
					rows.Add(new KeyValuePair<Opponent, int>(o, pt));
				}
			}
			rows.Sort((x, y) => x.Value != y.Value ? y.Value.CompareTo(x.Value) : string.CompareOrdinal(x.Key.Id, y.Key.Id));
			List<ArrayList> list = new List<ArrayList>();
			for (int i = 0; i < rows.Count; i++)
			{
				Opponent o = rows[i].Key;
				list.Add(new ArrayList { o.Name, LeaderImage(o), string.Empty, S(rows[i].Value), S(i + 1), me != null && o.Id == me.PublicId ? "1" : "0" });
			}
			return list;
		}

		private static int MyIndex(List<ArrayList> rows)
		{
			return rows.FindIndex(x => (string)x[5] == "1");
		}

		private int OrderOf(Account me, int week)
		{
			return MyIndex(RankingRows(me, week)) + 1;
		}

		private object RankingTopPage(Request r)
		{
			List<ArrayList> rows = RankingRows(r.User, -1);
			int size = Math.Max(1, Master.ToInt(r.Data["sz"]));
			int mine = MyIndex(rows);
			Pager.Pager pager = new Pager.Pager(rows.Count, size);
			pager.SetCurrentIndex(Master.ToInt(r.Data["md"]) == 2 && mine >= 0 ? mine / size : Master.ToInt(r.Data["p"]));
			ArrayList list = new ArrayList();
			for (int i = pager.GetCurrentStartPos(); i <= pager.GetCurrentEndPos(); i++)
			{
				list.Add(rows[i]);
			}
			Hashtable info = new Hashtable();
			info["calc_span"] = WeekSpan(WeekIndex(DateTime.UtcNow));
			info["is_joined"] = mine >= 0;
			info["order"] = S(mine + 1);
			info["pt"] = mine >= 0 ? rows[mine][3] : "0";
			Hashtable h = new Hashtable();
			h["list"] = list;
			h["total_num"] = S(rows.Count);
			h["crr_page"] = S(pager.GetCurrentIndex());
			h["info"] = info;
			h["notice"] = BattleTable["ranking_notice"];
			h["battle_ranking_current_top"] = RankingTop(rows);
			return h;
		}

		// The week closed last, from the row "idx" on, keyed "w<place>".
		private object RankingLatest(Request r)
		{
			int week = WeekIndex(DateTime.UtcNow) - 1;
			List<ArrayList> rows = RankingRows(r.User, week);
			int from = Math.Max(0, Master.ToInt(r.Data["idx"]));
			Hashtable hash = new Hashtable();
			for (int i = from; i < rows.Count && i < from + 10; i++)
			{
				hash["w" + S(i)] = rows[i];
			}
			int mine = MyIndex(rows);
			Hashtable info = new Hashtable();
			info["calc_span"] = WeekSpan(week);
			info["order"] = S(mine < 0 ? -1 : mine + 1);
			info["pt"] = mine < 0 ? "0" : rows[mine][3];
			Hashtable h = new Hashtable();
			h["hash"] = hash;
			h["total_num"] = S(rows.Count);
			h["seq_me"] = S(mine);
			h["info"] = info;
			return h;
		}

		private ArrayList GradeHistoryList(Account a)
		{
			ArrayList list = new ArrayList();
			for (int i = a.GradeHistory.Count - 1; i >= 0; i--)
			{
				Hashtable g = new Hashtable();
				g["update_time"] = JstText(a.GradeHistory[i].Key);
				g["battle_grade_name"] = mMaster.GradeName(a.GradeHistory[i].Value);
				list.Add(g);
			}
			return list;
		}

		private object RankingHistory(Request r)
		{
			Account me = r.User;
			RollWeek(me);
			int last = WeekIndex(DateTime.UtcNow) - 1;
			List<ArrayList> rows = RankingRows(me, last);
			int mine = MyIndex(rows);
			Hashtable info = new Hashtable();
			info["calc_span"] = rows.Count > 0 ? WeekSpan(last) : string.Empty;
			info["order"] = S(mine < 0 ? -1 : mine + 1);
			info["pt"] = mine < 0 ? "0" : rows[mine][3];
			info["is_fixed"] = "1";
			ArrayList weeks = new ArrayList();
			List<int> keys = new List<int>(me.BattleWeekPoints.Keys);
			keys.Sort((x, y) => y.CompareTo(x));
			foreach (int w in keys)
			{
				DateTime from = WEEK_EPOCH.AddDays(7 * w);
				Hashtable row = new Hashtable();
				row["pt"] = S(me.BattleWeekPoints[w]);
				row["order"] = S(OrderOf(me, w));
				row["calc_span_from"] = from.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				row["calc_span_to"] = from.AddDays(7).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				weeks.Add(row);
			}
			Hashtable h = new Hashtable();
			h["info"] = info;
			h["usr_battle_ranking_history"] = weeks;
			h["usr_battle_grade_history"] = GradeHistoryList(me);
			return h;
		}

		private object GradeHistory(Request r)
		{
			Hashtable h = new Hashtable();
			h["usr_battle_grade_history"] = GradeHistoryList(r.User);
			return h;
		}

		private object RewardRanking(Request r)
		{
			StringBuilder body = new StringBuilder();
			if (r.User != null)
			{
				RollWeek(r.User);
				int order = OrderOf(r.User, -1);
				body.Append(Pages.Para(order > 0 ? "Your place this week: " + S(order) : "You are not in this week's ranking yet."));
			}
			foreach (Hashtable row in mMaster.List("ranking_rewards"))
			{
				string place = row["from"].ToString() == row["to"].ToString() ? row["from"] + "" : row["from"] + "-" + row["to"];
				body.Append(Pages.Para("Place " + place + ": " + row["text"]));
			}
			body.Append(Pages.Call("Rules", "log", "ranking rules: points won in VS battles this week"));
			return Pages.Page("Ranking rewards", body.ToString());
		}

		// ---- medal exchange ----

		private int ExchangeRest(Account a, Hashtable row)
		{
			int limit = Master.ToInt(row["limit"]);
			if (limit <= 0)
			{
				return -1;
			}
			int done;
			a.MedalExchanged.TryGetValue(Master.ToInt(row["ex_id"]), out done);
			return Math.Max(0, limit - done);
		}

		private Hashtable MedalLists(Account a)
		{
			Hashtable lists = new Hashtable();
			foreach (Hashtable row in mMaster.List("medal_exchange"))
			{
				string group = "_" + row["group"];
				if (!lists.ContainsKey(group))
				{
					lists[group] = new ArrayList();
				}
				int medal = Master.ToInt(row["target_medal"]);
				Hashtable item = new Hashtable();
				item["ex_id"] = row["ex_id"];
				item["name"] = row["name"];
				item["asset_type_id"] = row["asset_type_id"];
				item["target_medal"] = row["target_medal"];
				item["medal_num"] = row["medal_num"];
				Hashtable medalMst = mMaster.AssetMst(3, medal);
				item["need_medal"] = (medalMst == null ? string.Empty : medalMst["name"] + " x") + row["medal_num"];
				item["description"] = row["description"];
				item["limit_type"] = Master.ToInt(row["limit"]) > 0 ? "1" : "0";
				item["rest"] = S(ExchangeRest(a, row));
				item["image"] = row["image"];
				if (row.ContainsKey("card_mst_id"))
				{
					Hashtable card = mMaster.Card(row["card_mst_id"].ToString());
					ArrayList skills = mMaster.Table("card_skills")[row["card_mst_id"]] as ArrayList;
					Hashtable c = new Hashtable();
					c["id"] = row["card_mst_id"];
					c["hp"] = card["life"];
					c["of"] = card["offence"];
					c["df"] = card["defence"];
					if (skills != null && skills.Count > 0)
					{
						c["s0"] = skills[0];
					}
					item["card"] = c;
				}
				((ArrayList)lists[group]).Add(item);
			}
			return lists;
		}

		private object MedalList(Request r)
		{
			Hashtable h = new Hashtable();
			h["list"] = MedalLists(r.User);
			return h;
		}

		private object MedalExec(Request r)
		{
			Account a = r.User;
			int id = Master.ToInt(r.Data["exid"]);
			Hashtable row = null;
			foreach (Hashtable x in mMaster.List("medal_exchange"))
			{
				if (Master.ToInt(x["ex_id"]) == id)
				{
					row = x;
				}
			}
			if (row == null)
			{
				return Error("3");
			}
			int medal = Master.ToInt(row["target_medal"]);
			int price = Master.ToInt(row["medal_num"]);
			if (a.AssetCount(3, medal) < price || ExchangeRest(a, row) == 0)
			{
				return Error(ERR_FEW_MEDALS);
			}
			a.AddAsset(3, medal, -price, mMaster);
			int count = Master.ToInt(row["count"]);
			Hashtable h = new Hashtable();
			if (row.ContainsKey("card_mst_id"))
			{
				ArrayList added = new ArrayList();
				for (int i = 0; i < count; i++)
				{
					a.AddCard(row["card_mst_id"].ToString(), mMaster);
					ArrayList all = (ArrayList)CardDataBlock(a)["card_data_list"];
					added.Add(all[all.Count - 1]);
				}
				Hashtable command = new Hashtable();
				command["addList"] = added;
				h["card_command"] = command;
			}
			else
			{
				a.AddAsset(Master.ToInt(row["asset_type_id"]), Master.ToInt(row["count_group"]), count, mMaster);
			}
			int done;
			a.MedalExchanged.TryGetValue(id, out done);
			a.MedalExchanged[id] = done + 1;
			h["list"] = MedalLists(a);
			h["asset_data"] = AssetBlock(a);
			h["user"] = UserData(a);
			return h;
		}
	}
}
