// Stand-in for the game server: the gacha, the coin shop and the store receipts, item use and the present box.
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
		// the private half of the key the client seals with (Ralnezo.Security.RSAKey.Default); only the server holds it
		public static readonly Ralnezo.Security.RSAKey ReceiptKey = new Ralnezo.Security.RSAKey(""
			+ "-----BEGIN RSA PRIVATE KEY-----\n"
			+ "MIIEogIBAAKCAQEAuWS/r+SZhBboDXNQlsMlSOfjI4Yecq42rPdlS+IQaX/xQ4x8\n"
			+ "mge69Yi2u/29Bcl25hGbxEEUhrI4K5eHViqoD+eKLfZ+MY2UuxgG2ojZbGhOymIj\n"
			+ "8BHfjRzBeAtrM6onIBojaCLJYcfmoPnZZgFamOeilkpiGxZIb996wXvwoO5PRkNY\n"
			+ "KSPTouGEQl1+vT33jyFw0fJxdoNzu0UhYRuiSVzl9Fotk5Xsx3/6nHacPMMA6+S0\n"
			+ "o9FD3eke88qJViNFiQNGcym5+pwBW6Z5RoF7od5n6eeYb1BVllJ3yOi+nTAAZzwI\n"
			+ "dJ+w7fE/L9Dj9n6gCxQW7XRHm6IgqsHRwVOynQIDAQABAoIBAAH6UwMyNKMQnX7Q\n"
			+ "kp+xIEY0AcaAvqAUP2K+rEF60sMACZe3ZCLpNIjnDFAFcnf2gMK5QF3/yxNuy6Oc\n"
			+ "v7sJxHY6+aHo5crAixbTOEt/jJZCp0iIcyqzU3Jix/ubCj89sEzVio1+BYOktCSr\n"
			+ "1bJoDvU0+hU8C5Tkuswavb6vrvmrMds3qLiRDp5U0pltz1lltO+uBG4I6bChRHrH\n"
			+ "GUL/gWgQktLBzZbVRpvNxGJ2rqQYb8nXbjhz3wBNe2rcNHNy8OVmgUlKp4MNgXR/\n"
			+ "d8wqkbfnKzAb03y60PdEKsVGyH5TaokmVQVNmgHnY8HniQZx6ZvUYTHw0fvny4b/\n"
			+ "QhX5QE8CgYEA6jaOXO7t3mIm3XG4vWsMLBjrxH+A35clbDB+T3TMyjLvUv72pz3g\n"
			+ "/PgGmJdooFRHct9qxYhME5LlVYeR9TZIVP8Qw5KVzI/2NzpCMQ7swJlMOmvBcogE\n"
			+ "5OeCRsZaCfnFi4CdqTyAP/2nok20jRYLHZwlpl+VXvjB1IwtJMOB+5cCgYEAyqOg\n"
			+ "QWJyThXJ/om0ZdRmw7EtRcfp1DDpjbg2LR69JrkgyNg7yvAmSBWjLVTpc+dbEjAo\n"
			+ "I0QB4TO1mBx6P+ohuW4n9jpeDZ99JN+S60mxdGBtaEfFRCbFime7PxEALKJ4+GK7\n"
			+ "HQTBiC/pzjSxRCY5wpqhLEWcioOXF4ftb9IQGesCgYAmTbHOpQyl1+t/P7/0ynL9\n"
			+ "Kz4zrp6G8pMeNHgTyohLcTUOn7/67fXDqVR61Bg6UE43DS7LC1VVxipXaIqITc5a\n"
			+ "iDRXp7tz7v9XXOHCYCx7+xYqX8ENWA1k2i/GH15OT1jtTaV7LffTf0pREuA6Sqaa\n"
			+ "uxS1NuCY3Znlht9DKe4yFQKBgH92vW9jhZMokY7S/+6t1JZz9I5YWfVnbwH+RdXL\n"
			+ "6B9bhAvSOIpG1U2yjpoNN2v4s4iVUioctTH7XNb50swxclU5vVldDZx0Hjv7hmcK\n"
			+ "S91wamGWA7gCy29sIJRjFUD+UimrsRdnznTj7qYO7xJ3GQ4YRhmbEATxETF0Bx63\n"
			+ "e/lRAoGABAffEHyHiY34eaoXOzVnAMqDR7gS2MWEIaXBWbFI24w8/8EZOoedPLhb\n"
			+ "GLyjduw3HeKF8TG+KqReKPW277JnuBN2LaVuPosvfcEsVuEtcYiMSK/qryKNBYtF\n"
			+ "hTzRU/iECLhfKloKDBQ7xRR4lt4PDZmdiI+3Xo0+MlNqt0NxSzU=\n"
			+ "-----END RSA PRIVATE KEY-----\n");

		private Random mShopRandom = new Random();
		private long mNextTransaction = 1;

		partial void RegisterShop()
		{
			mPages["gacha/top/"] = GachaTop;
			mPages["gacha/tutorial/"] = GachaTutorialPage;
			mPages["purchase/sctl/"] = SctlPage;
			mHandlers["gacha/proc/"] = Session(GachaProc);
			mHandlers["asset/useItem/"] = Session(UseItem);
			mHandlers["asset/useCoin/"] = Session(UseCoin);
			mHandlers["game/coinshop/update/"] = Session(CoinShopUpdate);
			mHandlers["purchase/list_android/"] = Session(PurchaseList);
			mHandlers["purchase/find_age_limit/"] = FindAgeLimit;
			mHandlers["purchase/update_age_limit/"] = UpdateAgeLimit;
			mHandlers["purchase/could_buy_payment/"] = CouldBuyPayment;
			mHandlers["purchase/get_sctl_param/"] = SctlParam;
			mHandlers["purchase/receive_android/"] = ReceiveAndroid;
			mHandlers["presentboxList/"] = Session(PresentboxList);
			mHandlers["presentReceivedList/"] = Session(PresentReceivedList);
			mHandlers["presentReceive/"] = Session(PresentReceive);
		}

		// ---- gacha ----

		private Hashtable Gacha(string type)
		{
			Hashtable tutorial = mMaster.Table("gacha_tutorial");
			if (type == Text(tutorial, "gacha_type"))
			{
				return tutorial;
			}
			foreach (Hashtable g in mMaster.List("gachas"))
			{
				if (Text(g, "gacha_type") == type)
				{
					return g;
				}
			}
			return null;
		}

		private string GachaPage(Request r, bool tutorial)
		{
			if (r.User == null)
			{
				return Pages.Page("Gacha", Pages.Para("Session expired."));
			}
			Account a = r.User;
			StringBuilder body = new StringBuilder();
			body.Append(Pages.Para("Gold skulls: " + a.AssetCount(5, 1) + "  Gacha tickets: " + a.AssetCount(4, 0)));
			ArrayList gachas = tutorial ? new ArrayList { mMaster.Table("gacha_tutorial") } : mMaster.List("gachas");
			foreach (Hashtable g in gachas)
			{
				int price = Master.ToInt(g["price"]);
				int have = a.AssetCount(Master.ToInt(g["price_type_id"]), Master.ToInt(g["price_count_group"]));
				string unit = Master.ToInt(g["price_type_id"]) == 4 ? " ticket(s)" : " gold skull(s)";
				body.Append(Pages.Para(g["name"] + ": " + g["draws"] + " card(s) for " + price + unit));
				if (tutorial && a.TutorialGachaEnd != 0)
				{
					body.Append(Pages.Para("The welcome gacha was drawn already."));
				}
				else if (have >= price)
				{
					body.Append(Pages.Call("Draw " + g["name"], "doGacha", Text(g, "gacha_type")));
				}
				else
				{
					body.Append(Pages.Para("Not enough for " + g["name"] + "."));
				}
			}
			if (!tutorial)
			{
				body.Append(Pages.Call("Buy gold skulls", "goCoinShop", "coinshop"));
			}
			return Pages.Page(tutorial ? "Welcome gacha" : "Gacha", body.ToString());
		}

		private object GachaTop(Request r)
		{
			return GachaPage(r, false);
		}

		private object GachaTutorialPage(Request r)
		{
			return GachaPage(r, true);
		}

		private string PickCard(Hashtable gacha)
		{
			ArrayList cards = (ArrayList)gacha["cards"];
			int total = 0;
			foreach (ArrayList c in cards)
			{
				total += Master.ToInt(c[1]);
			}
			int roll = mShopRandom.Next(total);
			foreach (ArrayList c in cards)
			{
				roll -= Master.ToInt(c[1]);
				if (roll < 0)
				{
					return c[0].ToString();
				}
			}
			return ((ArrayList)cards[cards.Count - 1])[0].ToString();
		}

		// The card rows of these cards, as the card block lists them.
		private ArrayList CardRows(Account a, List<Account.Card> cards)
		{
			ArrayList rows = new ArrayList();
			foreach (ArrayList row in (ArrayList)CardDataBlock(a)["card_data_list"])
			{
				foreach (Account.Card c in cards)
				{
					if (row[0].ToString() == c.Id.ToString(CultureInfo.InvariantCulture))
					{
						rows.Add(row);
					}
				}
			}
			return rows;
		}

		// Draws the gacha's cards by weight for its price in gold skulls or tickets; err 19 when the player cannot pay.
		private object GachaProc(Request r)
		{
			Account a = r.User;
			Hashtable gacha = Gacha(Text(r.Data, "gacha_type"));
			if (gacha == null)
			{
				return Error("3");
			}
			bool tutorial = gacha == mMaster.Table("gacha_tutorial");
			if (tutorial && a.TutorialGachaEnd != 0)
			{
				return Error("3");
			}
			int priceType = Master.ToInt(gacha["price_type_id"]);
			int priceGroup = Master.ToInt(gacha["price_count_group"]);
			int price = Master.ToInt(gacha["price"]);
			if (a.AssetCount(priceType, priceGroup) < price)
			{
				return Error("19");
			}
			a.AddAsset(priceType, priceGroup, -price, mMaster);
			HashSet<string> had = new HashSet<string>();
			foreach (Account.Card c in a.Cards)
			{
				had.Add(c.MstId);
			}
			List<Account.Card> drawn = new List<Account.Card>();
			ArrayList msts = new ArrayList();
			int draws = Master.ToInt(gacha["draws"]);
			for (int i = 0; i < draws; i++)
			{
				string mstId = PickCard(gacha);
				Account.Card card = a.AddCard(mstId, mMaster);
				drawn.Add(card);
				Hashtable mst = mMaster.Card(mstId);
				Hashtable m = new Hashtable();
				m["card_data_id"] = card.Id.ToString(CultureInfo.InvariantCulture);
				m["card_mst_id"] = mstId;
				m["name"] = mst["name"];
				m["image"] = mst["image"];
				m["rarity"] = mst["rarity"];
				m["attribute"] = mst["attribute"];
				m["is_new"] = had.Add(mstId) ? "1" : "0";
				msts.Add(m);
			}
			ArrayList items = new ArrayList();
			foreach (ArrayList bonus in (ArrayList)gacha["bonus"])
			{
				int type = Master.ToInt(bonus[0]);
				int group = Master.ToInt(bonus[1]);
				int count = Master.ToInt(bonus[2]);
				a.AddAsset(type, group, count, mMaster);
				Hashtable assetMst = mMaster.AssetMst(type, group);
				Hashtable item = new Hashtable();
				item["name"] = assetMst == null ? string.Empty : assetMst["name"];
				item["image"] = assetMst == null ? string.Empty : assetMst["image"];
				item["num"] = S(count);
				items.Add(item);
			}
			if (tutorial)
			{
				a.TutorialGachaEnd = 1;
			}
			Hashtable command = new Hashtable();
			command["addList"] = CardRows(a, drawn);
			Hashtable h = new Hashtable();
			h["card_command"] = command;
			h["card_msts"] = msts;
			h["items"] = items;
			h["asset_data"] = AssetBlock(a);
			h["user_data"] = UserData(a);
			return h;
		}

		// ---- item and coin use ----

		private Hashtable AssetMstByGroup(int group)
		{
			foreach (Hashtable row in mMaster.List("asset_mst_data"))
			{
				if (Master.ToInt(row["asset_type_id"]) != 5 && Master.ToInt(row["count_group"]) == group)
				{
					return row;
				}
			}
			return null;
		}

		private Hashtable UseAnswer(Account a, bool succeed, Hashtable summary)
		{
			Hashtable h = new Hashtable();
			h["succeed"] = succeed;
			h["summary"] = summary;
			h["asset_data"] = AssetBlock(a);
			h["user"] = UserData(a);
			return h;
		}

		private static Hashtable Summary(int before, int after)
		{
			Hashtable s = new Hashtable();
			s["before"] = S(before);
			s["after"] = S(after);
			return s;
		}

		// Fills the stamina by the percent of its maximum; err 22 when it is full already.
		private Hashtable CureStamina(Account a, int percent, Action pay)
		{
			int recovery = mMaster.GameInt("stamina_recovery_time");
			int before = a.CurrentStamina(recovery);
			if (before >= a.StaminaMax)
			{
				return Error("22");
			}
			pay();
			a.Stamina = Math.Min(a.StaminaMax, before + Math.Max(1, a.StaminaMax * percent / 100));
			a.StaminaDate = DateTime.UtcNow;
			return UseAnswer(a, true, Summary(before, a.Stamina));
		}

		// Widens the card box by a step up to the limit; not done (gangbox_max) at the limit.
		private Hashtable ExtendBox(Account a, int step, Action pay)
		{
			int limit = Master.ToInt(((Hashtable)mMaster.Table("use_coin")["extbox"])["limit"]);
			int before = a.MaxGangBox;
			if (before >= limit)
			{
				Hashtable s = Summary(before, before);
				s["err"] = "gangbox_max";
				return UseAnswer(a, false, s);
			}
			pay();
			a.MaxGangBox = Math.Min(limit, before + step);
			Hashtable summary = Summary(before, a.MaxGangBox);
			summary["is_max"] = a.MaxGangBox >= limit;
			return UseAnswer(a, true, summary);
		}

		// Uses one item of the count group: its effect from the master; err 22 when the player has none or it does nothing now.
		private object UseItem(Request r)
		{
			Account a = r.User;
			int group = Master.ToInt(r.Data["count_group"]);
			Hashtable mst = AssetMstByGroup(group);
			Hashtable effect = mMaster.Table("item_effects")[S(group)] as Hashtable;
			if (mst == null || effect == null)
			{
				return Error("3");
			}
			int type = Master.ToInt(mst["asset_type_id"]);
			if (a.AssetCount(type, group) <= 0)
			{
				return Error("22");
			}
			Action pay = () => a.AddAsset(type, group, -1, mMaster);
			if (effect["stamina_percent"] != null)
			{
				return CureStamina(a, Master.ToInt(effect["stamina_percent"]), pay);
			}
			return ExtendBox(a, Master.ToInt(effect["gang_box"]), pay);
		}

		// Spends gold skulls (or fragments) on stamina, the card box or battle tickets; err 22 when the player cannot pay.
		private object UseCoin(Request r)
		{
			Account a = r.User;
			string use = Text(r.Data, "use");
			Hashtable rule = use == null ? null : mMaster.Table("use_coin")[use] as Hashtable;
			if (rule == null)
			{
				return Error("3");
			}
			int price = Master.ToInt(rule["price"]);
			int gold = a.AssetCount(5, 1);
			Action pay = () => a.AddAsset(5, 1, -price, mMaster);
			if (use == "expiece")
			{
				int pieces = a.AssetCount(3, 2);
				int per = Master.ToInt(rule["pieces"]);
				if (pieces < per)
				{
					return Error("22");
				}
				a.AddAsset(3, 2, -(pieces / per) * per, mMaster);
				a.AddAsset(5, 1, pieces / per, mMaster);
				return UseAnswer(a, true, Summary(gold, a.AssetCount(5, 1)));
			}
			if (gold < price)
			{
				return Error("22");
			}
			switch (use)
			{
			case "stcure":
				return CureStamina(a, 100, pay);
			case "extbox":
				return ExtendBox(a, Master.ToInt(rule["step"]), pay);
			default:
				{
					int before = a.AssetCount(3, 5);
					int count = Master.ToInt(rule["count"]);
					Hashtable mst = mMaster.AssetMst(3, 5);
					if (before + count > Master.ToInt(mst["max_count"]))
					{
						Hashtable s = Summary(before, before);
						s["err"] = "over_limit";
						return UseAnswer(a, false, s);
					}
					pay();
					a.AddAsset(3, 5, count, mMaster);
					return UseAnswer(a, true, Summary(before, a.AssetCount(3, 5)));
				}
			}
		}

		// ---- coin shop and store ----

		private object CoinShopUpdate(Request r)
		{
			Hashtable h = new Hashtable();
			AddAllUserData(h, r.User);
			return h;
		}

		private static Hashtable Rpc(object data, int err)
		{
			Hashtable h = new Hashtable();
			h["err"] = err;
			h["data"] = data;
			return h;
		}

		private Hashtable PurchaseItem(string identifier)
		{
			foreach (Hashtable item in mMaster.List("purchase_items"))
			{
				if (Text(item, "item_identifier") == identifier)
				{
					return item;
				}
			}
			return null;
		}

		private object PurchaseList(Request r)
		{
			ArrayList list = new ArrayList();
			foreach (Hashtable item in mMaster.List("purchase_items"))
			{
				Hashtable row = (Hashtable)Master.Copy(item);
				int bought;
				r.User.PacksBought.TryGetValue(Text(item, "item_identifier"), out bought);
				row["buy_num"] = S(bought);
				list.Add(row);
			}
			Hashtable h = new Hashtable();
			h["purchase_list"] = list;
			return h;
		}

		private Hashtable AgeData(Account a, int error, string message)
		{
			Hashtable d = new Hashtable();
			d["error"] = error;
			d["input_year"] = a.AgeYear ?? string.Empty;
			d["input_month"] = a.AgeMonth ?? string.Empty;
			d["confrim_msg"] = message;
			return d;
		}

		// error 1 with the message asking for the age until the player has given it
		private object FindAgeLimit(Request r)
		{
			if (r.User == null)
			{
				return Rpc(null, 2);
			}
			Hashtable messages = mMaster.Table("age_limit_messages");
			return r.User.AgeYear == null ? Rpc(AgeData(r.User, 1, Text(messages, "confirm")), 0) : Rpc(AgeData(r.User, 0, string.Empty), 0);
		}

		private object UpdateAgeLimit(Request r)
		{
			if (r.User == null)
			{
				return Rpc(null, 2);
			}
			int year;
			int month;
			DateTime now = DateTime.UtcNow + JST;
			if (!int.TryParse(Text(r.Data, "year"), out year) || !int.TryParse(Text(r.Data, "month"), out month)
				|| year < 1900 || month < 1 || month > 12 || year * 12 + month > now.Year * 12 + now.Month)
			{
				return Rpc(AgeData(r.User, 1, string.Empty), 1);
			}
			r.User.AgeYear = S(year);
			r.User.AgeMonth = S(month);
			return Rpc(AgeData(r.User, 0, string.Empty), 0);
		}

		// the monthly spending cap of the player's age in yen; 0 means none
		private int MonthlyCap(Account a)
		{
			DateTime now = DateTime.UtcNow + JST;
			int months = (now.Year * 12 + now.Month) - (int.Parse(a.AgeYear, CultureInfo.InvariantCulture) * 12 + int.Parse(a.AgeMonth, CultureInfo.InvariantCulture));
			int age = months / 12;
			foreach (Hashtable row in mMaster.List("age_limits"))
			{
				if (age < Master.ToInt(row["below_age"]))
				{
					return Master.ToInt(row["monthly_yen"]);
				}
			}
			return 0;
		}

		private static string MonthKey()
		{
			return (DateTime.UtcNow + JST).ToString("yyyy-MM", CultureInfo.InvariantCulture);
		}

		// May the player buy this product: the age was given, the month's cap is kept and a limited pack is not used up.
		private object CouldBuyPayment(Request r)
		{
			if (r.User == null)
			{
				return Rpc(null, 2);
			}
			Account a = r.User;
			Hashtable item = PurchaseItem(Text(r.Data, "product_id"));
			Hashtable refusal = new Hashtable();
			refusal["error"] = 1;
			if (item == null)
			{
				return Rpc(null, 3);
			}
			Hashtable messages = mMaster.Table("age_limit_messages");
			if (a.AgeYear == null)
			{
				refusal["dialog_msg"] = Text(messages, "confirm");
				return Rpc(refusal, 0);
			}
			int limit = Master.ToInt(item["buy_limit"]);
			int bought;
			a.PacksBought.TryGetValue(Text(item, "item_identifier"), out bought);
			if (limit > 0 && bought >= limit)
			{
				refusal["dialog_msg"] = item["name"] + " can be bought " + limit + " time(s) only.";
				return Rpc(refusal, 0);
			}
			int cap = MonthlyCap(a);
			int spent;
			a.SpentByMonth.TryGetValue(MonthKey(), out spent);
			if (cap > 0 && spent + Master.ToInt(item["price"]) > cap)
			{
				refusal["dialog_msg"] = string.Format(Text(messages, "over"), cap);
				return Rpc(refusal, 0);
			}
			Hashtable ok = new Hashtable();
			ok["error"] = 0;
			ok["dialog_msg"] = string.Empty;
			return Rpc(ok, 0);
		}

		private object SctlParam(Request r)
		{
			Hashtable sctl = new Hashtable();
			sctl["url"] = r.BaseUrl + "purchase/sctl/";
			Hashtable h = new Hashtable();
			h["sctl_param"] = sctl;
			return h;
		}

		private object SctlPage(Request r)
		{
			return Pages.Page("Specified Commercial Transactions Act",
				Pages.Para("Seller: Dorbetor Games. Prices are shown in the coin shop, tax included.") +
				Pages.Para("Payment: through the store at the time of purchase. Digital goods are not refundable."));
		}

		// The store receipt: the session and the receipt come RSA-sealed; the signature must be the store's,
		// the order new and the product known. Then the gold skulls are credited. err 1: refused, 2: unreadable.
		private object ReceiveAndroid(Request r)
		{
			Hashtable session = Dorbetor.NewJSON.JsonDecode(Ralnezo.Security.decrypt(Ralnezo.Security.Mode.RSA, Uri.UnescapeDataString(r.Rest), ReceiptKey)) as Hashtable;
			Hashtable sealedReceipt = Dorbetor.NewJSON.JsonDecode(Ralnezo.Security.decrypt(Ralnezo.Security.Mode.RSA, Text(r.Form, "receiptData"), ReceiptKey)) as Hashtable;
			int id;
			string sid = Text(session, "sid");
			if (sid == null || !mBySid.TryGetValue(sid, out id) || sealedReceipt == null)
			{
				return Rpc(null, 2);
			}
			Account a = mAccounts[id];
			string signedData = Text(sealedReceipt, "signedData");
			if (!StoreBilling.VerifyReceipt(signedData, Text(sealedReceipt, "signature")))
			{
				return Rpc(null, 2);
			}
			Hashtable order = Dorbetor.NewJSON.JsonDecode(signedData) as Hashtable;
			string orderId = Text(order, "orderId");
			Hashtable item = PurchaseItem(Text(order, "productId"));
			if (orderId == null || item == null || Text(order, "packageName") != StoreBilling.PackageName || Master.ToInt(order["purchaseState"]) != 0)
			{
				return Rpc(null, 2);
			}
			if (!a.Orders.Add(orderId))
			{
				return Rpc(null, 1);
			}
			int type = Master.ToInt(item["asset_type_id"]);
			int group = Master.ToInt(item["asset_id"]);
			a.AddAsset(type, group, Master.ToInt(item["asset_count"]), mMaster);
			foreach (Hashtable extra in (ArrayList)item["discount_assets"])
			{
				a.AddAsset(Master.ToInt(extra["asset_type_id"]), Master.ToInt(extra["asset_id"]), Master.ToInt(extra["asset_count"]), mMaster);
			}
			string key = MonthKey();
			int spent;
			a.SpentByMonth.TryGetValue(key, out spent);
			a.SpentByMonth[key] = spent + Master.ToInt(item["price"]);
			int bought;
			a.PacksBought.TryGetValue(Text(item, "item_identifier"), out bought);
			a.PacksBought[Text(item, "item_identifier")] = bought + 1;
			Hashtable d = new Hashtable();
			d["purchase_item_data_id"] = Master.ToInt(item["purchase_item_data_id"]);
			d["name"] = item["name"];
			d["price"] = Master.ToInt(item["price"]);
			d["asset_type_id"] = type;
			d["asset_id"] = group;
			d["asset_count"] = Master.ToInt(item["asset_count"]);
			d["purchase_date_ms"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			d["product_id"] = item["item_identifier"];
			d["transaction_id"] = mNextTransaction++;
			return Rpc(d, 0);
		}

		// ---- present box ----

		// a new player's box holds the welcome presents (given when the box or its count is first asked for)
		private void GivePresents(Account a)
		{
			if (a.PresentsGiven)
			{
				return;
			}
			a.PresentsGiven = true;
			foreach (Hashtable p in mMaster.List("presents_start"))
			{
				a.AddPresent(Master.ToInt(p["asset_type_id"]), Master.ToInt(p["count_group"]), Text(p, "card_mst_id"), Master.ToInt(p["count"]), Text(p, "message"));
			}
		}

		private Hashtable PresentRow(Account.Present p)
		{
			Hashtable h = new Hashtable();
			string name;
			string image;
			string unit = string.Empty;
			if (p.CardMstId != null)
			{
				Hashtable card = mMaster.Card(p.CardMstId);
				name = card["name"].ToString();
				image = card["image"].ToString();
			}
			else
			{
				Hashtable mst = mMaster.AssetMst(p.AssetTypeId, p.CountGroup);
				name = mst["name"].ToString();
				image = mst["image"].ToString();
				unit = mst["unit"].ToString();
			}
			h["present_box_id"] = S(p.Id);
			h["asset_type_id"] = S(p.AssetTypeId);
			h["name"] = name;
			h["message"] = p.Message;
			h["unit"] = unit;
			h["asset_count"] = S(p.Count);
			h["image"] = image;
			h["created_time"] = JstText(p.Created);
			h["used_time"] = JstText(p.Used == default(DateTime) ? p.Created : p.Used);
			return h;
		}

		private ArrayList PresentRows(Account a, List<Account.Present> presents)
		{
			ArrayList list = new ArrayList();
			// the newest first
			for (int i = presents.Count - 1; i >= 0; i--)
			{
				list.Add(PresentRow(presents[i]));
			}
			return list;
		}

		private object PresentboxList(Request r)
		{
			GivePresents(r.User);
			Hashtable h = new Hashtable();
			h["list"] = PresentRows(r.User, r.User.Presents);
			h["max_num"] = Text(mMaster.Table("present_box"), "max");
			return h;
		}

		private object PresentReceivedList(Request r)
		{
			Hashtable h = new Hashtable();
			h["received_list"] = PresentRows(r.User, r.User.ReceivedPresents);
			return h;
		}

		// Takes the presents named: each goes into the player's items or cards and moves to the received list;
		// one at its item's holding limit stays (exist_failed). err 23 when one was received already.
		private object PresentReceive(Request r)
		{
			Account a = r.User;
			List<Account.Present> chosen = new List<Account.Present>();
			foreach (string part in (Text(r.Data, "ids") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				Account.Present p = a.Presents.Find(x => S(x.Id) == part.Trim());
				if (p == null)
				{
					return Error("23");
				}
				chosen.Add(p);
			}
			int received = 0;
			bool failed = false;
			List<Account.Card> cards = new List<Account.Card>();
			foreach (Account.Present p in chosen)
			{
				if (p.CardMstId != null)
				{
					if (a.Cards.Count + p.Count > a.MaxGangBox)
					{
						failed = true;
						continue;
					}
					for (int i = 0; i < p.Count; i++)
					{
						cards.Add(a.AddCard(p.CardMstId, mMaster));
					}
				}
				else
				{
					Hashtable mst = mMaster.AssetMst(p.AssetTypeId, p.CountGroup);
					if (a.AssetCount(p.AssetTypeId, p.CountGroup) + p.Count > Master.ToInt(mst["max_count"]))
					{
						failed = true;
						continue;
					}
					a.AddAsset(p.AssetTypeId, p.CountGroup, p.Count, mMaster);
				}
				p.Used = DateTime.UtcNow;
				a.Presents.Remove(p);
				a.ReceivedPresents.Add(p);
				received++;
			}
			Hashtable summary = new Hashtable();
			summary["received_present_num"] = S(received);
			summary["exist_failed"] = failed;
			Hashtable command = new Hashtable();
			command["addList"] = CardRows(a, cards);
			Hashtable h = ReportBlock(a);
			h["summary"] = summary;
			h["list"] = PresentRows(a, a.Presents);
			h["asset_data"] = AssetBlock(a);
			h["card_command"] = command;
			h["user"] = UserData(a);
			return h;
		}
	}
}
