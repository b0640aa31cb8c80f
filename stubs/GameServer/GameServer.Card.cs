// Stand-in for the game server: the card box (fusion, awakening, sale, lock, text), the decks and the album.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
	public partial class GameServer
	{
		partial void RegisterCard()
		{
			MergeRows("cards", "card_rows");
			MergeRows("card_skills", "card_skill_rows");
			mHandlers["fusion/proc/"] = Session(FusionProc);
			mHandlers["awake/proc/"] = Session(AwakeProc);
			mHandlers["sell/proc/"] = Session(SellProc);
			mHandlers["card/protectCard/"] = Session(ProtectCard);
			mHandlers["card/getCardText/"] = CardText;
			mHandlers["editDeckCommit/"] = Session(EditDeckCommit);
			mHandlers["editDeckRefresh/"] = Session(EditDeckRefresh);
			mHandlers["albumList/"] = Session(AlbumList);
			mHandlers["albumItem/"] = Session(AlbumItem);
			mHandlers["albumBonus/"] = Session(AlbumBonus);
			mHandlers["albumBonusReceive/"] = Session(AlbumBonusReceive);
		}

		// the card area's extra master rows join the shared tables
		private void MergeRows(string table, string rows)
		{
			Hashtable to = mMaster.Table(table);
			Hashtable from = mMaster.Table(rows);
			if (to == null || from == null)
			{
				return;
			}
			foreach (DictionaryEntry e in from)
			{
				to[e.Key] = e.Value;
			}
		}

		// ---- the card rules (the same sums the client shows) ----

		private Hashtable Rules { get { return mMaster.Table("card_rules"); } }

		private int RuleInt(string key)
		{
			return Master.ToInt(Rules[key]);
		}

		private float RuleFloat(string key)
		{
			return (float)Convert.ToDouble(Rules[key], CultureInfo.InvariantCulture);
		}

		private static object At(ArrayList list, int index)
		{
			return list[Math.Max(0, Math.Min(index, list.Count - 1))];
		}

		public int MoneyOf(Account a)
		{
			ArrayList m = (ArrayList)Rules["money_asset"];
			return a.AssetCount(Master.ToInt(m[0]), Master.ToInt(m[1]));
		}

		public void AddMoney(Account a, int amount)
		{
			ArrayList m = (ArrayList)Rules["money_asset"];
			a.AddAsset(Master.ToInt(m[0]), Master.ToInt(m[1]), amount, mMaster);
		}

		// the exp a card needs to pass the level
		public int NextLevelExp(int level)
		{
			if (level <= 0)
			{
				level = 0;
			}
			float c1 = RuleFloat("level_c1");
			float c2 = RuleFloat("level_c2");
			float g = 1 + (1 / (1 + ((level + (1.0f / c1)) * c2)));
			return (int)(RuleInt("level_e0") * MathF.Pow(g, level) * level + 0.5f);
		}

		public int CardLevel(int exp)
		{
			for (int i = 1; i < 200; i++)
			{
				if (exp < NextLevelExp(i))
				{
					return i;
				}
			}
			return 1;
		}

		private static int RarityIndex(Hashtable mst)
		{
			int r = Master.ToInt(mst["rarity"]) / 10 - 1;
			return r < 0 || r > 9 ? 0 : r;
		}

		private int MaxExp(Hashtable mst)
		{
			return NextLevelExp(Master.ToInt(mst["max_lv"]) - 1);
		}

		public int SellPrice(Account.Card c)
		{
			Hashtable mst = mMaster.Card(c.MstId);
			int price = Master.ToInt(At((ArrayList)Rules["sell_rarity_price"], RarityIndex(mst)));
			float mul = (float)Convert.ToDouble(At((ArrayList)Rules["sell_cost_mul"], Master.ToInt(mst["cost"]) - 1), CultureInfo.InvariantCulture);
			return (int)(price * mul);
		}

		// the exp a card gives as a material
		public int FusionExp(Account.Card c)
		{
			Hashtable mst = mMaster.Card(c.MstId);
			int lv = CardLevel(c.Exp);
			return Master.ToInt(At((ArrayList)Rules["rare_exp"], RarityIndex(mst)))
				+ Master.ToInt(At((ArrayList)Rules["level_exp"], lv - 1))
				+ Master.ToInt(At((ArrayList)Rules["cost_exp"], Master.ToInt(mst["cost"]) - 1));
		}

		private int SkillNextExp(int level, int rarity)
		{
			ArrayList row = (ArrayList)At((ArrayList)Rules["skill_next_exp"], rarity / 2);
			return Master.ToInt(At(row, Math.Max(0, level)));
		}

		private int SkillLevel(int exp, int rarity)
		{
			for (int i = 1; i < 10; i++)
			{
				int next = SkillNextExp(i, rarity);
				if (next == -1)
				{
					return 10;
				}
				if (exp < next)
				{
					return i;
				}
			}
			return 1;
		}

		private static ArrayList CardRow(Account.Card c)
		{
			ArrayList skills = new ArrayList();
			foreach (int[] s in c.Skills)
			{
				skills.Add(new ArrayList { s[0], s[1] });
			}
			return new ArrayList { c.Id.ToString(CultureInfo.InvariantCulture), c.MstId, c.Kizuna, c.Exp, c.Protected ? 1 : 0, skills };
		}

		// the card changes the client applies (GameContext.ExecuteCardCommandFromJson)
		private static Hashtable CardCommand(IEnumerable<Account.Card> removed, IEnumerable<Account.Card> added)
		{
			Hashtable del = new Hashtable();
			foreach (Account.Card c in removed)
			{
				del[c.Id.ToString(CultureInfo.InvariantCulture)] = "1";
			}
			ArrayList add = new ArrayList();
			foreach (Account.Card c in added)
			{
				add.Add(CardRow(c));
			}
			Hashtable h = new Hashtable();
			h["delList"] = del;
			h["addList"] = add;
			return h;
		}

		// an answer carrying the player's fields at its top, as the screens read them into UserAccountData
		private Hashtable WithUser(Account a)
		{
			Hashtable h = UserData(a);
			h["asset_data"] = AssetBlock(a);
			return h;
		}

		private static ArrayList Ids(object value)
		{
			ArrayList list = value as ArrayList;
			ArrayList ids = new ArrayList();
			if (list != null)
			{
				foreach (object o in list)
				{
					ids.Add(Convert.ToString(o, CultureInfo.InvariantCulture));
				}
			}
			return ids;
		}

		// ---- fusion ----

		// Fuses the materials into the base: their exp (half again for the same attribute) for the price the client shows.
		private object FusionProc(Request r)
		{
			Account a = r.User;
			Account.Card baseCard = a.FindCard(Text(r.Data, "base"));
			List<Account.Card> materials = new List<Account.Card>();
			foreach (string id in Ids(r.Data["materials"]))
			{
				Account.Card m = a.FindCard(id);
				if (m == null || m == baseCard || m.Protected || a.InDeck(id) || materials.Contains(m))
				{
					return Error("3");
				}
				materials.Add(m);
			}
			if (baseCard == null || materials.Count == 0)
			{
				return Error("3");
			}
			Hashtable baseMst = mMaster.Card(baseCard.MstId);
			int gain = 0;
			foreach (Account.Card m in materials)
			{
				float rate = mMaster.Card(m.MstId)["attribute"].ToString() == baseMst["attribute"].ToString() ? RuleFloat("same_attribute_rate") : 1f;
				gain += (int)(FusionExp(m) * rate);
			}
			int oldLv = CardLevel(baseCard.Exp);
			float f = (float)(RuleInt("fusion_base_price") + RuleInt("fusion_price_step") * (oldLv - 1)) + gain * 0.2f;
			int price = ((int)(f * 100f) + 90) / 100;
			if (MoneyOf(a) < price)
			{
				return Error("4");
			}
			AddMoney(a, -price);
			int maxLv = Master.ToInt(baseMst["max_lv"]);
			int oldExp = baseCard.Exp;
			baseCard.Exp = Math.Min(oldExp + gain, MaxExp(baseMst));
			Hashtable h = WithUser(a);
			h["base_exp"] = S(oldExp);
			h["add_exp"] = S(baseCard.Exp - oldExp);
			ArrayList expList = new ArrayList();
			for (int lv = oldLv - 1; lv < maxLv; lv++)
			{
				expList.Add(S(NextLevelExp(lv)));
			}
			// at the top level there is nothing left to fill: the result shows the card as it is
			if (expList.Count > 1)
			{
				h["exp_list"] = expList;
			}
			// a skill grows by the materials that carry the same skill
			int rarity = RarityIndex(baseMst);
			for (int i = 0; i < baseCard.Skills.Count && i < 2; i++)
			{
				int[] skill = baseCard.Skills[i];
				int add = 0;
				foreach (Account.Card m in materials)
				{
					foreach (int[] s in m.Skills)
					{
						if (s[0] == skill[0])
						{
							add += RuleInt("skill_fusion_exp");
						}
					}
				}
				int oldSkillExp = skill[1];
				int skillLv = SkillLevel(oldSkillExp, rarity);
				ArrayList skillList = new ArrayList();
				int top = oldSkillExp;
				for (int lv = skillLv - 1; lv <= 10; lv++)
				{
					int next = SkillNextExp(lv, rarity);
					if (next < 0)
					{
						break;
					}
					skillList.Add(S(next));
					top = next;
				}
				skill[1] = Math.Min(oldSkillExp + add, top);
				string n = S(i + 1);
				h["skill_" + n + "_base_exp"] = S(oldSkillExp);
				h["skill_" + n + "_add_exp"] = S(skill[1] - oldSkillExp);
				if (skillList.Count > 1)
				{
					h["skill_exp_list_" + n] = skillList;
				}
			}
			h["bonus"] = "1.0";
			foreach (Account.Card m in materials)
			{
				a.RemoveCard(m);
			}
			List<Account.Card> removed = new List<Account.Card>(materials);
			removed.Add(baseCard);
			h["card_command"] = CardCommand(removed, new[] { baseCard });
			return h;
		}

		// ---- awakening ----

		// The base and a second copy of it become the awakened card, for a price by the base's rarity.
		private object AwakeProc(Request r)
		{
			Account a = r.User;
			Account.Card baseCard = a.FindCard(Text(r.Data, "base"));
			Account.Card material = a.FindCard(Text(r.Data, "material"));
			if (baseCard == null || material == null || baseCard == material || material.Protected || baseCard.MstId != material.MstId
				|| a.InDeck(Text(r.Data, "material")))
			{
				return Error("3");
			}
			Hashtable mst = mMaster.Card(baseCard.MstId);
			string awakeId = mst["awaking_id"].ToString();
			if (awakeId == "0" || mMaster.Card(awakeId) == null)
			{
				return Error("3");
			}
			int price = Master.ToInt(At((ArrayList)Rules["awake_price"], RarityIndex(mst) / 2));
			if (MoneyOf(a) < price)
			{
				return Error("4");
			}
			AddMoney(a, -price);
			Account.Card awaked = a.AddCard(awakeId, mMaster);
			awaked.Kizuna = baseCard.Kizuna;
			a.MetCards.Add(awakeId);
			string baseId = baseCard.Id.ToString(CultureInfo.InvariantCulture);
			string newId = awaked.Id.ToString(CultureInfo.InvariantCulture);
			foreach (string[] deck in a.Decks)
			{
				for (int i = 0; i < deck.Length; i++)
				{
					if (deck[i] == baseId)
					{
						deck[i] = newId;
					}
				}
			}
			a.RemoveCard(baseCard);
			a.RemoveCard(material);
			Hashtable h = WithUser(a);
			h["new_id"] = newId;
			h["card_command"] = CardCommand(new[] { baseCard, material }, new[] { awaked });
			h["deck_data"] = DeckBlock(a);
			return h;
		}

		// ---- sale ----

		private object SellProc(Request r)
		{
			Account a = r.User;
			List<Account.Card> sold = new List<Account.Card>();
			foreach (string id in Ids(r.Data["cards"]))
			{
				Account.Card c = a.FindCard(id);
				if (c == null || c.Protected || a.InDeck(id) || sold.Contains(c))
				{
					return Error("3");
				}
				sold.Add(c);
			}
			if (sold.Count == 0)
			{
				return Error("3");
			}
			int total = 0;
			foreach (Account.Card c in sold)
			{
				total += SellPrice(c);
				a.RemoveCard(c);
			}
			AddMoney(a, total);
			Hashtable h = WithUser(a);
			h["sell_price"] = S(total);
			h["card_command"] = CardCommand(sold, new Account.Card[0]);
			return h;
		}

		// ---- card profile ----

		private object ProtectCard(Request r)
		{
			Account a = r.User;
			Account.Card c = a.FindCard(Text(r.Data, "card_data_id"));
			if (c == null)
			{
				return Error("3");
			}
			c.Protected = Master.ToInt(r.Data["is_protected"]) != 0;
			Hashtable h = new Hashtable();
			h["card_data_id"] = c.Id.ToString(CultureInfo.InvariantCulture);
			h["is_protected"] = c.Protected;
			return h;
		}

		private object CardText(Request r)
		{
			Hashtable mst = mMaster.Card(Text(r.Data, "card_mst_id") ?? string.Empty);
			if (mst == null)
			{
				return Error("3");
			}
			Hashtable h = new Hashtable();
			h["role"] = mst["role"];
			h["title"] = mst["title"];
			h["text"] = mst["text"];
			return h;
		}

		// ---- decks ----

		// Saves one deck: five main members (a leader first, one of each character, within the cost) and the support members.
		private object EditDeckCommit(Request r)
		{
			Account a = r.User;
			int index = Master.ToInt(r.Data["deck_index"]);
			if (index < 0 || index >= a.Decks.Count)
			{
				return Error("3");
			}
			string[] deck = new string[a.Decks[index].Length];
			HashSet<string> seen = new HashSet<string>();
			HashSet<string> characters = new HashSet<string>();
			int cost = 0;
			int subs = 0;
			for (int i = 0; i < deck.Length; i++)
			{
				string key = i < 5 ? "main_card_id_" + S(i) : "sub_card_id_" + S(i - 5);
				string id = Text(r.Data, key) ?? "0";
				deck[i] = id;
				if (id == "0")
				{
					continue;
				}
				Account.Card c = a.FindCard(id);
				if (c == null || !seen.Add(id))
				{
					return Error("3");
				}
				Hashtable mst = mMaster.Card(c.MstId);
				if (Master.ToInt(mst["deck_disable"]) != 0)
				{
					return Error("3");
				}
				if (i < 5)
				{
					if (!characters.Add(mst["character_id"].ToString()))
					{
						return Error("5");
					}
					cost += Master.ToInt(mst["cost"]);
				}
				else
				{
					subs++;
				}
			}
			if (cost > a.MaxDeckCost)
			{
				return Error("6");
			}
			if (subs > a.MaxSubDeckNum)
			{
				return Error("7");
			}
			a.Decks[index] = deck;
			Hashtable h = new Hashtable();
			h["deck_data"] = DeckBlock(a);
			return h;
		}

		private object EditDeckRefresh(Request r)
		{
			Hashtable h = new Hashtable();
			h["deck_data"] = DeckBlock(r.User);
			return h;
		}

		// ---- album ----

		private HashSet<string> Discovered(Account a)
		{
			HashSet<string> met = new HashSet<string>(a.MetCards);
			foreach (Account.Card c in a.Cards)
			{
				met.Add(c.MstId);
			}
			return met;
		}

		// every card of the master by album number: [card_mst_id, discovered, kizuna_point, dachi_degree]
		private object AlbumList(Request r)
		{
			Account a = r.User;
			HashSet<string> met = Discovered(a);
			List<string> ids = new List<string>();
			foreach (DictionaryEntry e in mMaster.Table("cards"))
			{
				ids.Add(e.Key.ToString());
			}
			ids.Sort((x, y) => Master.ToInt(mMaster.Card(x)["album_no"]).CompareTo(Master.ToInt(mMaster.Card(y)["album_no"])));
			ArrayList list = new ArrayList();
			foreach (string id in ids)
			{
				int kizuna = 0;
				foreach (Account.Card c in a.Cards)
				{
					if (c.MstId == id)
					{
						kizuna = Math.Max(kizuna, c.Kizuna);
					}
				}
				list.Add(new ArrayList { id, met.Contains(id) ? "1" : "0", S(kizuna), "0" });
			}
			Hashtable h = new Hashtable();
			h["list"] = list;
			return h;
		}

		private Hashtable AlbumCard(string mstId)
		{
			Hashtable card = mMaster.Card(mstId);
			card["lv"] = "1";
			card["exp"] = "0";
			Hashtable item = new Hashtable();
			item["card"] = card;
			item["next_cid"] = card["awaking_id"].ToString();
			return item;
		}

		private object AlbumItem(Request r)
		{
			Account a = r.User;
			string id = Text(r.Data, "card_mst_id");
			if (id == null || mMaster.Card(id) == null || !Discovered(a).Contains(id))
			{
				return Error("3");
			}
			Hashtable h = new Hashtable();
			Hashtable item = AlbumCard(id);
			h["item"] = item;
			string next = item["next_cid"].ToString();
			if (next != "0" && mMaster.Card(next) != null)
			{
				h["awaked"] = AlbumCard(next);
			}
			return h;
		}

		private int AlbumCount(Account a, Hashtable bonus)
		{
			int count = 0;
			foreach (string id in Discovered(a))
			{
				Hashtable mst = mMaster.Card(id);
				if (mst != null && Master.ToInt(mst["rarity"]) >= Master.ToInt(bonus["rarity_min"]))
				{
					count++;
				}
			}
			return count;
		}

		private object AlbumBonus(Request r)
		{
			Account a = r.User;
			ArrayList list = new ArrayList();
			foreach (Hashtable b in mMaster.List("album_bonus"))
			{
				int id = Master.ToInt(b["album_bonus_mst_id"]);
				int current = AlbumCount(a, b);
				int need = Master.ToInt(b["need"]);
				Hashtable row = new Hashtable();
				row["album_bonus_mst_id"] = S(id);
				row["bonus_type_name"] = b["name"];
				row["current_num"] = S(current);
				row["next_num"] = S(need);
				row["asset_count_str"] = "x" + S(Master.ToInt(b["count"]));
				row["asset_name"] = b["asset_name"];
				row["receivable_bonus"] = current >= need && !a.AlbumBonusReceived.Contains(id);
				list.Add(row);
			}
			Hashtable h = new Hashtable();
			h["list"] = list;
			return h;
		}

		private object AlbumBonusReceive(Request r)
		{
			Account a = r.User;
			int id = Master.ToInt(r.Data["album_bonus_mst_id"]);
			foreach (Hashtable b in mMaster.List("album_bonus"))
			{
				if (Master.ToInt(b["album_bonus_mst_id"]) != id)
				{
					continue;
				}
				if (a.AlbumBonusReceived.Contains(id) || AlbumCount(a, b) < Master.ToInt(b["need"]))
				{
					return Error("3");
				}
				a.AlbumBonusReceived.Add(id);
				a.AddAsset(Master.ToInt(b["asset_type_id"]), Master.ToInt(b["count_group"]), Master.ToInt(b["count"]), mMaster);
				return WithUser(a);
			}
			return Error("3");
		}
	}
}
