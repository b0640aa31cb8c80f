// Stand-in for the game server: the quest's helpers and drops, its start, continue, resume and end (stamina, exp, money, cards, the next quest opening).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
	public partial class GameServer
	{
		public const string ERR_QUEST_UNKNOWN = "20";
		public const string ERR_QUEST_CLOSED = "21";
		public const string ERR_STAMINA = "22";
		public const string ERR_NOT_IN_QUEST = "23";
		public const string ERR_NO_COIN = "24";

		private Random mQuestRandom = new Random(7);

		partial void RegisterQuest()
		{
			mHandlers["quest/questHelper/"] = Session(QuestHelper);
			mHandlers["quest/questItemInfo/"] = Session(QuestItemInfo);
			mHandlers["quest/startQuest/"] = Session(StartQuest);
			mHandlers["quest/resumeQuest/"] = Session(ResumeQuest);
			mHandlers["quest/endQuest/"] = Session(EndQuest);
			mHandlers["game/continue/"] = Session(Continue);
		}

		// the player the tests look up: the account with that session
		public Account AccountBySid(string sid)
		{
			int id;
			return sid != null && mBySid.TryGetValue(sid, out id) ? mAccounts[id] : null;
		}

		private int QuestInt(string key)
		{
			return Master.ToInt(mMaster.Table("quest_game")[key]);
		}

		// The quest's place in its chapter: its chapter and the quest before it (null for the first); false when no chapter holds it.
		private bool FindQuest(string questId, out string chapterId, out string previous)
		{
			chapterId = null;
			previous = null;
			foreach (Hashtable category in mMaster.List("quest_categories"))
			{
				foreach (DictionaryEntry chapter in category)
				{
					string before = null;
					foreach (object id in (ArrayList)chapter.Value)
					{
						if (id.ToString() == questId)
						{
							chapterId = chapter.Key.ToString();
							previous = before;
							return true;
						}
						before = id.ToString();
					}
				}
			}
			return false;
		}

		private Hashtable LeaderCard(string cardMstId, string cardDataId, int exp)
		{
			Hashtable card = mMaster.Card(cardMstId) ?? new Hashtable();
			card["card_data_id"] = cardDataId;
			card["kizuna_point"] = "0";
			card["exp"] = S(exp);
			card["lv"] = S(CardLevel(exp));
			return card;
		}

		// The helpers offered: the other named players (their deck leader), then the server's own.
		private object QuestHelper(Request r)
		{
			ArrayList list = new ArrayList();
			foreach (Account a in mAccounts.Values)
			{
				if (a == r.User || !a.Created || string.IsNullOrEmpty(a.Name) || a.Decks.Count == 0)
				{
					continue;
				}
				Account.Card leader = a.FindCard(a.Decks[Math.Min(a.CurrentDeck, a.Decks.Count - 1)][0]);
				if (leader == null)
				{
					continue;
				}
				Hashtable h = new Hashtable();
				h["public_id"] = a.PublicId;
				h["name"] = a.Name;
				h["guild_name"] = string.Empty;
				h["helper_state"] = "0";
				h["present_zeni"] = r.User.HelpersUsed.Contains(a.PublicId) ? "0" : "10";
				h["can_respect"] = "0";
				h["leader_card"] = LeaderCard(leader.MstId, leader.Id.ToString(CultureInfo.InvariantCulture), leader.Exp);
				list.Add(h);
			}
			foreach (Hashtable row in mMaster.List("quest_helpers"))
			{
				Hashtable h = new Hashtable();
				h["public_id"] = row["public_id"];
				h["name"] = row["name"];
				h["guild_name"] = row["guild_name"];
				h["helper_state"] = row["helper_state"];
				h["present_zeni"] = r.User.HelpersUsed.Contains(row["public_id"].ToString()) ? "0" : row["present_zeni"];
				h["can_respect"] = "0";
				h["leader_card"] = LeaderCard(row["card_mst_id"].ToString(), "0", Master.ToInt(row["card_exp"]));
				list.Add(h);
			}
			Hashtable answer = QuestDrops(r.User, Text(r.Data, "quest_mst_id"));
			answer["helper_list"] = list;
			return answer;
		}

		// The cards the quest's enemies may drop, with whether the player has one already.
		private Hashtable QuestDrops(Account a, string questId)
		{
			ArrayList drops = new ArrayList();
			ArrayList enemies = questId == null ? null : mMaster.Table("quest_enemies")[questId] as ArrayList;
			if (enemies != null)
			{
				foreach (Hashtable e in enemies)
				{
					string item = e["item_id"].ToString();
					if (Master.ToInt(item) == 0 || Master.ToInt(e["asset_type"]) != 1)
					{
						continue;
					}
					Hashtable card = mMaster.Card(item);
					bool have = a.Cards.Exists(c => c.MstId == item);
					Hashtable d = new Hashtable();
					d["asset_type_id"] = e["asset_type"];
					d["asset_id"] = item;
					d["image"] = card == null ? string.Empty : card["image"];
					d["is_have"] = have ? "1" : "0";
					d["rarity"] = card == null ? "0" : card["rarity"];
					drops.Add(d);
				}
			}
			Hashtable h = new Hashtable();
			h["drop_item"] = drops;
			return h;
		}

		private object QuestItemInfo(Request r)
		{
			string questId = Text(r.Data, "quest_mst_id");
			if (questId == null || mMaster.Quest(questId) == null)
			{
				return Error(ERR_QUEST_UNKNOWN);
			}
			return QuestDrops(r.User, questId);
		}

		// The enemies of the quest by wave, and for an event quest its treasure boxes.
		private void AddStage(Hashtable h, Account a, string questId)
		{
			ArrayList enemies = (ArrayList)Master.Copy(mMaster.Table("quest_enemies")[questId] ?? new ArrayList());
			foreach (Hashtable e in enemies)
			{
				e["quest_mst_id"] = questId;
			}
			h["enemy_list"] = enemies;
			if (a.QuestTreasureMeters.Count > 0)
			{
				Hashtable bakusou = new Hashtable();
				ArrayList meters = new ArrayList();
				foreach (int m in a.QuestTreasureMeters)
				{
					meters.Add(S(m));
				}
				bakusou["treasure_bonus"] = meters;
				h["bakusou_data"] = bakusou;
			}
		}

		private Hashtable QuestProgressList(Account a)
		{
			return (Hashtable)QuestUserData(new Request { User = a });
		}

		// Starts a quest: it must be open, the level high enough and the stamina there; the stamina is spent.
		private object StartQuest(Request r)
		{
			Account a = r.User;
			string questId = Text(r.Data, "quest_mst_id");
			Hashtable quest = questId == null ? null : mMaster.Quest(questId);
			string chapterId, previous;
			if (quest == null || !FindQuest(questId, out chapterId, out previous))
			{
				return Error(ERR_QUEST_UNKNOWN);
			}
			if (previous != null && !a.ClearedQuests.Contains(previous) || mMaster.LevelForExp(a.Exp) < Master.ToInt(quest["level_limit"]))
			{
				return Error(ERR_QUEST_CLOSED);
			}
			if (!a.SpendStamina(Master.ToInt(quest["stamina"]), mMaster.GameInt("stamina_recovery_time")))
			{
				return Error(ERR_STAMINA);
			}
			a.QuestInPlay = questId;
			a.QuestDeck = Master.ToInt(r.Data["deck_num"]);
			// the squad played, when it has a leader, is the player's current one from now on
			if (a.QuestDeck >= 0 && a.QuestDeck < a.Decks.Count && a.Decks[a.QuestDeck][0] != "0")
			{
				a.CurrentDeck = a.QuestDeck;
			}
			a.QuestStarted = DateTime.UtcNow;
			a.QuestContinues = 0;
			a.QuestsPlayed++;
			a.QuestTreasureMeters.Clear();
			Hashtable bakusou = mMaster.Table("bakusou_quests")[questId] as Hashtable;
			if (bakusou != null)
			{
				foreach (object m in (ArrayList)bakusou["treasure_meters"])
				{
					a.QuestTreasureMeters.Add(Master.ToInt(m));
				}
			}
			Hashtable h = new Hashtable();
			h["user_data"] = UserData(a);
			AddStage(h, a, questId);
			h["quest_info"] = QuestProgressList(a)["quest_info"];
			return h;
		}

		// The quest in play again after a break: the same enemies, no stamina spent.
		private object ResumeQuest(Request r)
		{
			Account a = r.User;
			string questId = Text(r.Data, "quest_mst_id");
			if (a.QuestInPlay == null || a.QuestInPlay != questId)
			{
				return Error(ERR_NOT_IN_QUEST);
			}
			Hashtable h = new Hashtable();
			h["user_data"] = UserData(a);
			AddStage(h, a, questId);
			return h;
		}

		// A continue costs gold skulls; it is refused when the player has too few or plays no quest.
		private object Continue(Request r)
		{
			Account a = r.User;
			int mode = Master.ToInt(r.Data["mode"]);
			if (mode == (int)StageID.MODE.MODE_QUEST && a.QuestInPlay == null)
			{
				return Error(ERR_NOT_IN_QUEST);
			}
			int type = QuestInt("continue_asset_type_id");
			int group = QuestInt("continue_count_group");
			int cost = QuestInt("continue_cost");
			if (a.AssetCount(type, group) < cost)
			{
				return Error(ERR_NO_COIN);
			}
			a.AddAsset(type, group, -cost, mMaster);
			a.QuestContinues++;
			Hashtable h = new Hashtable();
			h["err"] = string.Empty;
			h["asset_data"] = AssetBlock(a);
			return h;
		}

		// The rank thresholds from where the rank of exp starts up to where the rank of upTo ends (the result's gauge runs over each rank passed);
		// a level row's exp is where that level ends, the top rank's beyond what play reaches
		private ArrayList ExpSpan(int exp, int upTo)
		{
			int lv = mMaster.LevelForExp(exp);
			int last = mMaster.LevelForExp(upTo);
			ArrayList span = new ArrayList();
			if (lv == 1)
			{
				span.Add(S(0));
			}
			foreach (Hashtable row in mMaster.List("user_lv_mst"))
			{
				int rowLv = Master.ToInt(row["lv"]);
				if (rowLv >= lv - 1 && rowLv <= last)
				{
					span.Add(S(Master.ToInt(row["exp"])));
				}
			}
			return span;
		}

		private int StaminaMaxFor(int lv, int fallback)
		{
			foreach (Hashtable row in mMaster.List("user_lv_mst"))
			{
				if (Master.ToInt(row["lv"]) == lv)
				{
					return Master.ToInt(row["stamina_max"]);
				}
			}
			return fallback;
		}

		// Ends the quest in play: a clear gives exp, money, the drops and the deck's bond, and opens the next quest.
		private object EndQuest(Request r)
		{
			Account a = r.User;
			string questId = Text(r.Data, "quest_mst_id");
			if (a.QuestInPlay == null || a.QuestInPlay != questId)
			{
				return Error(ERR_NOT_IN_QUEST);
			}
			bool clear = Text(r.Data, "result") == "clear";
			a.QuestInPlay = null;
			Hashtable h = new Hashtable();
			int prevExp = a.Exp;
			int prevLv = mMaster.LevelForExp(prevExp);
			int prevStaminaMax = a.StaminaMax;
			int gainedExp = 0;
			int gainedZeni = 0;
			ArrayList items = new ArrayList();
			ArrayList added = new ArrayList();
			ArrayList dachi = new ArrayList();
			if (clear)
			{
				Hashtable reward = (Hashtable)mMaster.Table("quest_rewards")[questId];
				gainedExp = reward == null ? 0 : Master.ToInt(reward["exp"]);
				// the money picked up in the stage, at most what its enemies could give, and the quest's own
				int picked = Math.Max(0, Math.Min(Master.ToInt(r.Data["zeni"]), 1000));
				gainedZeni = (reward == null ? 0 : Master.ToInt(reward["zeni"])) + picked;
				string helper = Text(r.Data, "helper_public_id");
				if (!string.IsNullOrEmpty(helper) && a.HelpersUsed.Add(helper))
				{
					gainedZeni += HelperPresent(helper);
				}
				a.Exp += gainedExp;
				a.AddAsset(QuestInt("money_asset_type_id"), QuestInt("money_count_group"), gainedZeni, mMaster);
				foreach (Hashtable e in (ArrayList)(mMaster.Table("quest_enemies")[questId] ?? new ArrayList()))
				{
					string item = e["item_id"].ToString();
					int rate = Master.ToInt(e["drop_rate"]);
					if (Master.ToInt(item) == 0 || Master.ToInt(e["asset_type"]) != 1 || mQuestRandom.Next(100) >= rate)
					{
						continue;
					}
					bool isNew = !a.Cards.Exists(c => c.MstId == item);
					Account.Card card = a.AddCard(item, mMaster);
					added.Add(card.Id);
					Hashtable it = new Hashtable();
					it["id"] = card.Id;
					it["type"] = "3";
					it["num"] = S(Math.Max(1, Master.ToInt(e["item_num"])));
					it["count_group"] = "0";
					it["is_new"] = isNew ? "1" : "0";
					items.Add(it);
				}
				a.ClearedQuests.Add(questId);
			}
			// the bond the deck's members gain
			int rateDachi = QuestInt("dachi_exp_rate");
			string[] deck = a.Decks.Count > 0 ? a.Decks[Math.Min(Math.Max(a.QuestDeck, 0), a.Decks.Count - 1)] : new string[0];
			int bond = 0;
			for (int i = 0; i < 5; i++)
			{
				Account.Card card = i < deck.Length ? a.FindCard(deck[i]) : null;
				Hashtable d = new Hashtable();
				Hashtable mst = card == null ? null : mMaster.Card(card.MstId);
				int max = mst == null ? 0 : Master.ToInt(mst["max_kizuna_point"]);
				int gain = card == null ? 0 : Math.Min(gainedExp * rateDachi / 100, max - card.Kizuna);
				bool mabu = false;
				if (card != null)
				{
					card.Kizuna += gain;
					mabu = gain > 0 && card.Kizuna == max;
				}
				bond += gain;
				d["exp"] = S(gain);
				d["current_kizuna_point"] = S(card == null ? 0 : card.Kizuna);
				d["max_kizuna_point"] = S(max);
				d["be_mabu"] = mabu ? "1" : "0";
				d["bonus"] = mst == null ? string.Empty : mst["skill_text"];
				d["name"] = mst == null ? string.Empty : mst["name"];
				d["bonus_count"] = "0";
				dachi.Add(d);
			}
			// the rank grows by the quest's exp and the bond its members gained
			a.Exp += bond;
			gainedExp += bond;
			int lv = mMaster.LevelForExp(a.Exp);
			if (lv > prevLv)
			{
				a.StaminaMax = StaminaMaxFor(lv, a.StaminaMax);
				Hashtable up = new Hashtable();
				up["oldLv"] = S(prevLv);
				up["newLv"] = S(lv);
				up["oldStamina"] = S(prevStaminaMax);
				up["newStamina"] = S(a.StaminaMax);
				up["oldSubdeckNum"] = S(a.MaxSubDeckNum);
				up["newSubdeckNum"] = S(a.MaxSubDeckNum);
				up["oldCost"] = S(a.MaxDeckCost);
				up["newCost"] = S(a.MaxDeckCost);
				up["oldRespect"] = "0";
				up["newRespect"] = "0";
				up["oldSupport"] = "0";
				up["newSupport"] = "0";
				h["rankUpData"] = up;
				// a rank up fills the stamina
				a.Stamina = Math.Max(a.CurrentStamina(mMaster.GameInt("stamina_recovery_time")), a.StaminaMax);
				a.StaminaDate = DateTime.UtcNow;
			}
			ArrayList span = ExpSpan(prevExp, a.Exp);
			h["exp"] = S(gainedExp);
			h["zeni"] = S(a.AssetCount(QuestInt("money_asset_type_id"), QuestInt("money_count_group")));
			h["get_zeni"] = S(gainedZeni);
			h["guild_bounus_zeni"] = "0";
			h["prev_exp"] = S(prevExp);
			ArrayList next = ExpSpan(a.Exp, a.Exp);
			h["to_next"] = S(Math.Max(0, Master.ToInt(next[next.Count - 1]) - a.Exp));
			h["exp_list"] = span;
			h["encount_battle"] = false;
			h["dachi_info"] = dachi;
			h["items"] = items;
			Hashtable command = new Hashtable();
			ArrayList rows = new ArrayList();
			foreach (ArrayList row in (ArrayList)CardDataBlock(a)["card_data_list"])
			{
				if (added.Contains(long.Parse(row[0].ToString(), CultureInfo.InvariantCulture)))
				{
					rows.Add(row);
				}
			}
			command["addList"] = rows;
			h["card_command"] = command;
			AddBakusouResult(h, a, questId, clear, r.Data);
			h["user_data"] = UserData(a);
			h["asset_data"] = AssetBlock(a);
			h["deck_data"] = DeckBlock(a);
			h["quest_info"] = QuestProgressList(a)["quest_info"];
			return h;
		}

		private int HelperPresent(string publicId)
		{
			foreach (Hashtable row in mMaster.List("quest_helpers"))
			{
				if (row["public_id"].ToString() == publicId)
				{
					return Master.ToInt(row["present_zeni"]);
				}
			}
			// another player's present: the same as the helper list offered
			foreach (Account other in mAccounts.Values)
			{
				if (other.PublicId == publicId)
				{
					return 10;
				}
			}
			return 0;
		}

		// The event quest's result: points for the clear, the distance, the boxes opened, and the rewards the points reach.
		private void AddBakusouResult(Hashtable h, Account a, string questId, bool clear, Hashtable sent)
		{
			Hashtable ev = mMaster.Table("bakusou_quests")[questId] as Hashtable;
			if (ev == null)
			{
				return;
			}
			int opened = 0;
			Hashtable data = sent["bakusou_data"] as Hashtable;
			ArrayList boxes = data == null ? null : data["treasure_bonus"] as ArrayList;
			if (boxes != null)
			{
				for (int i = 0; i < boxes.Count && i < a.QuestTreasureMeters.Count; i++)
				{
					opened += Master.ToInt(boxes[i]) != 0 ? 1 : 0;
				}
			}
			int clearPoint = clear ? Master.ToInt(ev["clear_point"]) : 0;
			int achievement = clear ? Master.ToInt(ev["achievement_point"]) : 0;
			int treasure = opened * Master.ToInt(ev["treasure_point"]);
			int multiple = Math.Max(1, Master.ToInt(ev["multiple"]));
			int total = (clearPoint + achievement + treasure) * multiple;
			int before = a.EventPoint;
			a.EventPoint += total;
			Hashtable result = new Hashtable();
			result["clear_point"] = S(clearPoint);
			result["achievement_bonus"] = S(achievement);
			result["treasure_bonus"] = S(treasure);
			// the multiplier in thousandths, as the result shows it to three places
			result["multiple"] = S(multiple * 1000);
			// the points are the metres run: this run's, and all the runs' so far
			result["distance_covered"] = S(total);
			result["total"] = S(a.EventPoint);
			result["texture_url"] = ev["texture_url"];
			result["texture_name"] = ev["texture_name"];
			ArrayList reached = new ArrayList();
			Hashtable next = null;
			foreach (Hashtable reward in (ArrayList)ev["rewards"])
			{
				int point = Master.ToInt(reward["point"]);
				if (point > before && point <= a.EventPoint)
				{
					a.AddAsset(Master.ToInt(reward["asset_type_id"]), Master.ToInt(reward["asset_id"]), Master.ToInt(reward["asset_num"]), mMaster);
					reached.Add(Master.Copy(reward));
				}
				else if (point > a.EventPoint && next == null)
				{
					next = (Hashtable)Master.Copy(reward);
				}
			}
			result["reward"] = reached;
			if (next != null)
			{
				result["next"] = next;
			}
			h["bakusou_result"] = result;
			a.QuestTreasureMeters.Clear();
			// the run that passes the event's challenger mark brings a rival: the player nearest in battle points
			int mark = Master.ToInt(ev["challenger_point"]);
			if (mark > 0 && before < mark && mark <= a.EventPoint)
			{
				List<Opponent> rivals = AllOpponents().FindAll(o => o.Id != a.PublicId && o.Deck.Count > 0);
				rivals.Sort((x, y) => (x.User == null).CompareTo(y.User == null) != 0 ? (x.User == null).CompareTo(y.User == null) : Math.Abs(x.Point - a.BattlePoint).CompareTo(Math.Abs(y.Point - a.BattlePoint)));
				if (rivals.Count > 0)
				{
					Opponent rival = rivals[0];
					mEncounters[a] = rival.Id;
					Hashtable opponent = new Hashtable();
					opponent["vs_player"] = VsPlayer(a, rival, 0, null);
					opponent["deck_data"] = OpponentDeck(rival);
					h["encount_battle"] = true;
					h["battle_opponent_data"] = opponent;
					h["battle_system_data"] = BattleSystemBlock();
				}
			}
		}

		// the rival each player met after an event quest, until the fight starts
		private readonly Dictionary<Account, string> mEncounters = new Dictionary<Account, string>();
	}
}
