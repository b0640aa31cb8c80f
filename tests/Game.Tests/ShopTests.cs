/*
 * Drives the gacha, the coin shop, the item shop, the item list and the present box against the
 * server, and checks both the client's counts and the server account after each step. Some tests
 * boot to the title only and call the client's request or purchase code directly; others go
 * through BootToMain and tap the screens. Shop records what PurchaseManager reports, and
 * OpenCoinShop installs it. Press, Page, CoinShopShown and PresentBoxReady each wait for a screen
 * to settle before a test reads or taps it.
 */
using System;
using System.Collections;
using Item;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class ShopTests
	{
		readonly GameFixture mFixture;

		public ShopTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		// a new player logged in through the boot sequence up to the title; the server's account of it
		GameServer.Account Boot()
		{
			// A fresh data path gives a new player; the title button only has to appear, since
			// logging in to it is enough for the server to hold the account.
			mFixture.NewDevice();
			Application.LoadLevel("Boot");
			Assert.True(GameFixture.RunUntil(() => GameHost.Commands.Find("Boot/titleRoot/TitleButton") != null, 5000));
			// The client's public id links this device to the server account the tests change and
			// check.
			return mFixture.Server.AccountByPublicId(GameContext.instance.mPlayerData.PublicId);
		}

		static int Assets(CountGroup group)
		{
			return GameContext.instance.GetAssetCount(group);
		}

		static void Press(int button)
		{
			// Unlike the fixture's Tap, this takes whatever dialog is showing without checking its
			// id, clicks its button directly and runs two frames for the answer.
			Assert.True(GameFixture.RunUntil(() => CommonDialog.IsShowDialog(), 300));
			UICamera.Click(CommonDialog.GetInstance().transform.Find("Button" + button).gameObject);
			PlayerLoop.RunFrames(2);
		}

		// what PurchaseManager hands the coin shop screen
		class Shop : PurchaseManagerDelegate
		{
			/// <summary>
			/// Only the age update and product list answers are kept; the age lookup answer is
			/// ignored.
			/// </summary>
			public Purchase.AGE_LIMIT_UPDATE AgeUpdate;
			public string Year;
			public PurchaseItemTypeData[] Products;
			public bool Completed;

			public void OnFindAgeLimitRequest(Purchase.AGE_LIMIT_REQUEST status, int year, int month, int neterr_code)
			{
			}

			public void OnUpdateAgeLimitRequest(Purchase.AGE_LIMIT_UPDATE status, string year, string month, int neterr_code)
			{
				AgeUpdate = status;
				Year = year;
			}

			public void OnProductsListRequest(Purchase.PURCHASE_LIST_REQUEST status, PurchaseItemTypeData[] data)
			{
				Products = data;
			}

			public void OnPaymentCompleted()
			{
				Completed = true;
			}
		}

		Shop OpenCoinShop()
		{
			Shop shop = new Shop();
			// PurchaseManager is initialised first and the recorder set as its delegate after, so
			// the results of later calls reach it.
			PurchaseManager.Init();
			PurchaseManager.setManagerDelegator(shop);
			return shop;
		}

		[Fact]
		public void GachaDrawShowsTheDrawnCardAndItsProfile()
		{
			GameServer.Account account = mFixture.BootToMain();
			// Gold skulls are read from the account before the draw to show the free draw takes
			// none.
			int gold = account.AssetCount(5, 1);
			int cards = GameContext.instance.mCardData.Length;
			mFixture.Tap("BB/mMainScreen/Menu/buttonGacha");
			Assert.True(GameFixture.RunUntil(() => NativeWebView.Current != null && !NativeWebView.Current.IsLoading && NativeWebView.Current.Links.Count > 0, 600));
			// a player's first draw is the free welcome gacha
			NativeWebView.Current.Follow(NativeWebView.Current.Links.FindIndex(l => l.href == "game:doGacha?tutorial"));
			Gacha.ResultController result = null;
			Assert.True(GameFixture.RunUntil(() => (result = UnityEngine.Object.FindObjectOfType<Gacha.ResultController>()) != null && result.isActiveAndEnabled
				&& result.transform.Find("Anim/LabelPanel/NameLabel").GetComponent<UILabel>().text.Length > 0, 1200));

			Assert.Equal(cards + 1, GameContext.instance.mCardData.Length);
			// Index cards is the old length, so it points at the one card just added on both
			// sides.
			Assert.Equal(account.Cards[cards].MstId, GameContext.instance.mCardData[cards].mCardID.ToString());
			Assert.Equal(gold, Assets(CountGroup.GOLD_SKULL));
			Assert.Equal(1, account.TutorialGachaEnd);
			// The card's name is looked up in the server's master data by its master id, so the
			// label is checked against the same source the server draws from.
			string name = GameServer.Master.Row(mFixture.Server.Master.List("card_keys"), (ArrayList)mFixture.Server.Master.Table("cards")[account.Cards[cards].MstId])["name"].ToString();
			Assert.Equal(name, result.transform.Find("Anim/LabelPanel/NameLabel").GetComponent<UILabel>().text);

			// the summary: the one card drawn, its thumbnail shows its profile
			string summary = HOLDER + "_Gacha/GachaResult2/GetChara/";
			// Next goes on once the card's showing has run
			Assert.True(GameFixture.RunUntil(() => {
				// Next is clicked every frame until the summary shows, because it has no effect
				// while the card's showing still runs.
				mFixture.Host.Click("BB/mMainScreen/mFrontPanel/GachaResult/GachaResultPrefs/Next");
				return GameFixture.Shown(summary + "Single/Texture");
			}, 600));
			mFixture.Tap(summary + "Single/Texture");
			Assert.False(GameFixture.Shown(summary + "Multi/Texture1"));
			// no bonus item: no item thumbnails
			Assert.False(GameFixture.Shown(HOLDER + "_Gacha/GachaResult2/GetItem"));
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown("ProfilePrefs(Clone)"), 300));
			Assert.Equal(name, Text("ProfilePrefs(Clone)/Camera/ProfilePageTop/ProfileTopRoot/NameScale/Name"));
			mFixture.Tap("ProfilePrefs(Clone)/Camera/ProfilePageTop/ProfileTopRoot/CloseButton");
		}

		const string HOLDER = "BB/mMainScreen/PanelHolderPrefab(Clone)/";

		static NativeWebView Page()
		{
			Assert.True(GameFixture.RunUntil(() => NativeWebView.Current != null && !NativeWebView.Current.IsLoading && NativeWebView.Current.Links.Count > 0, 600));
			return NativeWebView.Current;
		}

		// the coin shop's list is in when its rows are
		static void CoinShopShown()
		{
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(HOLDER + "CoinShopHolder/_CoinShop/CoinShop/CoinShopList(Clone)/BtnBuy"), 600));
			Assert.Equal(PanelState._Stat._CoinShop, GameContext.instance.getMainScreenScript().getCurrentStat());
		}

		[Fact]
		public void TheGachaPageAndTheShopTabOpenTheCoinShop()
		{
			// With the tutorial gacha done, the gacha page links to the coin shop; the age is set
			// on the account beforehand.
			GameServer.Account account = mFixture.BootToMain(setup: a => {
				a.TutorialGachaEnd = 1;
				a.AgeYear = "1990";
				a.AgeMonth = "4";
			});
			mFixture.Tap("BB/mMainScreen/Menu/buttonGacha");
			mFixture.Host.Web(Page().Links.FindIndex(l => l.href == "game:goCoinShop?coinshop"));
			CoinShopShown();
			Assert.False(GameFixture.Shown(HOLDER + "_Gacha"));

			// the shop, from the item list's gold skull row, and its tab's coin purchase
			OpenShop();
			mFixture.Tap(HOLDER + "_Shop/ShopTab/PurchaseCoin");
			CoinShopShown();
			// bought, the store answers unpaid: no skulls come
			mFixture.Tap(HOLDER + "CoinShopHolder/_CoinShop/CoinShop/CoinShopList(Clone)#0/BtnBuy");
			Press(1);
			Press(0);
			Assert.True(GameFixture.RunUntil(() => PurchaseManager.IsFinishedPurchaseSequence(), 300));
			// Starting from 5 gold skulls, both server and client still hold 5 after the unpaid
			// purchase.
			Assert.Equal(5, account.AssetCount(5, 1));
			Assert.Equal(5, Assets(CountGroup.GOLD_SKULL));
		}

		// the shop, from the gold skulls' row of the item list
		void OpenShop()
		{
			mFixture.Tap("BB/mMainScreen/Menu/buttonMenu");
			mFixture.Tap(HOLDER + "_Menu/Item");
			mFixture.Tap(HOLDER + "SubHolder/ItemHolder/Item/ItemList/ItemList(Clone)#0/mBtnNext");
		}

		[Fact]
		public void TheShopsRowsExtendTheBoxRecoverStaminaAndBuyBattleTicketsWithSkulls()
		{
			GameServer.Account account = mFixture.BootToMain(setup: a => {
				a.Stamina = 3;
				// Battle tickets are lowered by 4 so the ticket row has something to buy.
				a.AddAsset(3, (int)CountGroup.BATTLE_TICKET, -4, mFixture.Server.Master);
			});
			OpenShop();
			mFixture.Tap(HOLDER + "_Shop/Shop/ShopListPanel(Clone)#0/mButton");
			Press(1);
			// The first row's second dialog, id 109, appears only after the first is answered, so
			// it is waited for before its button is pressed.
			Assert.True(GameFixture.RunUntil(() => CommonDialog.IsShowDialog() && CommonDialog.GetInstance().getID() == 109, 300));
			Press(0);
			Assert.Equal(55, account.MaxGangBox);
			Assert.Equal(55, GameContext.instance.mPlayerData.MaxGangBox);

			mFixture.Tap(HOLDER + "_Shop/Shop/ShopListPanel(Clone)#1/mButton");
			Press(1);
			Press(0);
			Assert.Equal(20, account.Stamina);
			Assert.Equal(20, GameContext.instance.mPlayerData.Stamina);
			// From 5 gold skulls, the first two rows leave 3, and the ticket purchase leaves 2.
			Assert.Equal(3, Assets(CountGroup.GOLD_SKULL));

			mFixture.Tap(HOLDER + "_Shop/Shop/ShopListPanel(Clone)#2/mButton");
			Press(1);
			Press(0);
			Assert.Equal(4, account.AssetCount(3, (int)CountGroup.BATTLE_TICKET));
			Assert.Equal(4, Assets(CountGroup.BATTLE_TICKET));
			Assert.Equal(2, account.AssetCount(5, 1));
			// The main screen's ticket label follows the new count without a reload.
			Assert.Equal("4/5", GameHost.Commands.Find("BB/mMainScreen/mBattleTicket").GetComponent<UILabel>().text);
		}

		[Fact]
		public void GachaTakesThePriceAndRefusesADrawThePlayerCannotPay()
		{
			GameServer.Account account = Boot();
			Hashtable draw = new Hashtable();
			draw["gacha_type"] = "1";
			string err = null;
			Util.Request request = new Util.Request();
			// The first draw's reply updates the client's assets; the handler that reads err keeps
			// any error code the server sends.
			request.Start("gacha/proc/", draw, reply => { err = reply["err"] as string; return true; }, reply => GameContext.instance.UpdateAssetDataFromJson(reply));
			Assert.True(GameFixture.RunUntil(() => !request.IsRequesting(), 300));
			Assert.Equal(2, Assets(CountGroup.GOLD_SKULL));
			// The second draw's success handler does nothing, so only err can end the wait.
			request.Start("gacha/proc/", draw, reply => { err = reply["err"] as string; return true; }, reply => { });
			Assert.True(GameFixture.RunUntil(() => err != null, 300));

			Assert.Equal("19", err);
			Assert.Equal(2, account.AssetCount(5, 1));
			// A refused draw leaves the gold at 2 and adds no card.
			Assert.Equal(4, account.Cards.Count);
		}

		[Fact]
		public void CoinShopKeepsTheAgeAndCreditsAPaidPurchase()
		{
			GameServer.Account account = Boot();
			Shop shop = OpenCoinShop();
			// the age picker's answer (the game asks only once while it runs)
			Purchase.updateAgeLimitUserData(GameContext.instance.mSession.sId, "1990", "4");
			Assert.True(GameFixture.RunUntil(() => shop.AgeUpdate != Purchase.AGE_LIMIT_UPDATE.NONE, 300));
			Assert.Equal(Purchase.AGE_LIMIT_UPDATE.COMPLETED, shop.AgeUpdate);
			Assert.Equal("1990", account.AgeYear);
			PurchaseManager.getProductsList();
			Assert.True(GameFixture.RunUntil(() => shop.Products != null, 300));

			StoreBilling.SetPaid(true);
			// With the store set to paid, the product at index 1 is bought and its confirming
			// dialog answered.
			PurchaseManager.BuyProduct(shop.Products[1].item_identifier);
			Press(0);
			Assert.True(GameFixture.RunUntil(() => shop.Completed, 60));

			// The purchase adds 26 to the new player's 5 gold skulls, making 31.
			Assert.Equal(5 + 26, account.AssetCount(5, 1));
			Assert.True(PurchaseManager.IsFinishedPurchaseSequence());
			Assert.False(PurchaseManager.IsLastTransaction());
		}

		[Fact]
		public void UnpaidPurchaseAddsNoCoins()
		{
			GameServer.Account account = Boot();
			// The age is put on the account directly, so the purchase goes ahead without asking
			// for it.
			account.AgeYear = "1990";
			account.AgeMonth = "4";
			OpenCoinShop();
			PurchaseManager.BuyProduct("com.dorbetor.game.skull5");
			Press(0);

			Assert.Equal(5, account.AssetCount(5, 1));
			Assert.True(PurchaseManager.IsFinishedPurchaseSequence());
		}

		[Fact]
		public void MinorsMonthlyCapRefusesTheSale()
		{
			GameServer.Account account = Boot();
			// A player aged about 12 who has already spent 4900 this month, the month taken in
			// UTC+9 as yyyy-MM, gets the sale refused by the server.
			account.AgeYear = (DateTime.UtcNow.Year - 12).ToString();
			account.AgeMonth = "1";
			account.SpentByMonth[DateTime.UtcNow.AddHours(9).ToString("yyyy-MM")] = 4900;
			OpenCoinShop();
			StoreBilling.SetPaid(true);
			PurchaseManager.BuyProduct("com.dorbetor.game.skull5");
			Assert.True(GameFixture.RunUntil(() => PurchaseManager.IsFinishedPurchaseSequence(), 300));
			// Paid mode is turned back off before the asserts so later tests start unpaid.
			StoreBilling.SetPaid(false);

			Assert.Equal(5, account.AssetCount(5, 1));
			Assert.False(PurchaseManager.IsLastTransaction());
		}

		[Fact]
		public void TheItemListUsesAStaminaDrinkAndAsksToShopWhenNoneIsLeft()
		{
			GameServer.Account account = mFixture.BootToMain(setup: a => {
				a.Stamina = 3;
				// one drink
				a.AddAsset(3, (int)CountGroup.STAMINA_CURE, 1 - a.AssetCount(3, (int)CountGroup.STAMINA_CURE), mFixture.Server.Master);
			});
			mFixture.Tap("BB/mMainScreen/Menu/buttonMenu");
			mFixture.Tap(HOLDER + "_Menu/Item");
			string drink = HOLDER + "SubHolder/ItemHolder/Item/ItemList/ItemList(Clone)#2/";
			mFixture.Tap(drink + "mBtnNext");
			Assert.Equal("Stamina drink", GameHost.Commands.Find(drink + "mName").GetComponent<UILabel>().text);
			Press(1);
			Press(0);
			Assert.Equal(20, account.Stamina);
			Assert.Equal(0, account.AssetCount(3, (int)CountGroup.STAMINA_CURE));
			Assert.Equal("0", GameHost.Commands.Find(drink + "mCount").GetComponent<UILabel>().text);

			mFixture.Tap(drink + "mBtnNext");
			Assert.True(GameFixture.RunUntil(() => CommonDialog.IsShowDialog(), 300));
			// With no drinks left, the same button opens dialog 113 instead of the use dialog.
			Assert.Equal(113, CommonDialog.GetInstance().getID());
		}

		// the item dialogs carry the counts their callers put in
		[Fact]
		public void TheItemDialogsShowTheCountsTheyAskAbout()
		{
			mFixture.BootToMain(setup: a => a.Stamina = 3);
			mFixture.Tap("BB/mMainScreen/Menu/buttonMenu");
			mFixture.Tap(HOLDER + "_Menu/Item");
			mFixture.Tap(HOLDER + "SubHolder/ItemHolder/Item/ItemList/ItemList(Clone)#2/mBtnNext");
			// DialogText closes each dialog with its first button, so no item is used and nothing
			// is bought before the next screen opens.
			Assert.Equal("Use one Stamina drink?\nStamina drink: 1 -> 0", mFixture.DialogText());
			OpenShop();
			mFixture.Tap(HOLDER + "_Shop/Shop/ShopListPanel(Clone)#1/mButton");
			Assert.Equal("Use a gold skull to recover stamina?\nGold skulls: 5", mFixture.DialogText());
		}

		// skull pieces, five a gold skull, exchanged from the item list: the player's zeni is not counted as pieces
		[Fact]
		public void SkullPiecesExchangeForWhatThePiecesAreWorth()
		{
			GameServer.Account account = mFixture.BootToMain(setup: a => {
				a.AddAsset(3, (int)CountGroup.GOLD_SKULL_PIECE, 12, mFixture.Server.Master);
				mFixture.Server.AddMoney(a, 2824 - mFixture.Server.MoneyOf(a));
			});
			int pieces = Assets(CountGroup.GOLD_SKULL_PIECE);
			int gold = Assets(CountGroup.GOLD_SKULL);
			mFixture.Tap("BB/mMainScreen/Menu/buttonMenu");
			mFixture.Tap(HOLDER + "_Menu/Item");
			mFixture.Tap(HOLDER + "SubHolder/ItemHolder/Item/ItemList/ItemList(Clone)#1/mBtnNext");
			Press(1);
			Press(0);
			// The exchange gives one gold skull per five pieces and leaves the remainder; for
			// example 12 pieces would give 2 gold skulls and leave 2.
			Assert.Equal(gold + pieces / 5, account.AssetCount(5, 1));
			Assert.Equal(pieces % 5, Assets(CountGroup.GOLD_SKULL_PIECE));
			// Gp stays at the 2824 set up, which shows zeni is not spent or counted as pieces.
			Assert.Equal(2824, GameContext.instance.mPlayerData.Gp);
		}

		// the tab of the gacha tapped again while its page shows: the page opens again
		[Fact]
		public void TheGachaTabTappedTwiceStillShowsTheGachaPage()
		{
			mFixture.BootToMain();
			mFixture.Tap("BB/mMainScreen/Menu/buttonGacha");
			Page();
			mFixture.Tap("BB/mMainScreen/Menu/buttonGacha");
			PlayerLoop.RunFrames(30);
			// The second tap must open the page again: the Url is read from the page shown after
			// 30 more frames.
			Assert.Contains("/gacha/", Page().Url);
		}

		// the box's list is in and still, ready for a receive
		static Presentbox.PresentboxController PresentBoxReady()
		{
			Presentbox.PresentboxController c = null;
			// The box is ready when its controller exists, the pager and list are active, and the
			// list is no longer animating; two more frames follow for its buttons.
			Assert.True(GameFixture.RunUntil(() => (c = UnityEngine.Object.FindObjectOfType<Presentbox.PresentboxController>()) != null
				&& c.mLabelPager.gameObject.activeSelf && c.mListItemHolder.gameObject.activeSelf && !c.mListItemHolder.isAnimation, 600));
			PlayerLoop.RunFrames(2);
			return c;
		}

		static string Text(string path)
		{
			return GameHost.Commands.Find(path).GetComponent<UILabel>().text;
		}

		[Fact]
		public void MyPageOpensThePresentBoxWhereOneAndThenAllPresentsAreReceived()
		{
			GameServer.Account account = mFixture.BootToMain(setup: a => a.AddAsset(3, (int)CountGroup.BATTLE_TICKET, -4, mFixture.Server.Master));
			string page = HOLDER + "_MyPage/";
			// The new player's 11 waiting presents fill two pages.
			Assert.Equal("11", Text(page + "presentNumLabel"));
			Assert.True(GameFixture.Shown(page + "presentNumSprite"));
			int pieces = Assets(CountGroup.GOLD_SKULL_PIECE);
			mFixture.Tap(page + "presentBtnCollider");
			Presentbox.PresentboxController c = PresentBoxReady();
			string box = HOLDER + "SubHolder/PresentBoxHolder/PresentBox/Contents/";
			Assert.Equal("1 / 2 ページ", c.mLabelPager.text);

			// the newest (a skull piece) kept selected, the rest of the page not
			for (int i = 1; i < 10; i++)
			{
				mFixture.Host.Click(box + "mListItemHolder/PresentItem(Clone)#" + i);
			}
			mFixture.Tap(box + "mBtnReceiveTop/Btn");
			Press(0);
			Assert.Single(account.ReceivedPresents);
			Assert.Equal(10, account.Presents.Count);
			// One present received: ten remain on the server and the skull pieces go up by one.
			Assert.Equal(pieces + 1, Assets(CountGroup.GOLD_SKULL_PIECE));

			c = PresentBoxReady();
			// With ten left they fit on one page, and the same button now receives them all.
			Assert.Equal("1 / 1 ページ", c.mLabelPager.text);
			int cards = GameContext.instance.mCardData.Length;
			mFixture.Tap(box + "mBtnReceiveTop/Btn");
			Assert.True(GameFixture.RunUntil(() => CommonDialog.IsShowDialog(), 300));
			Assert.Equal((int)CommonDialog.eMode.PRESENT_RECEIVED_ALL, CommonDialog.GetInstance().getID());
			Press(0);
			Assert.Empty(account.Presents);
			Assert.Equal(cards + 1, GameContext.instance.mCardData.Length);
			Assert.Equal(5 + 3, Assets(CountGroup.GOLD_SKULL));
			// Receiving everything brings one card, 3 gold skulls on top of the 5, and battle
			// tickets back to 2 after the 4 taken in setup.
			Assert.Equal(2, Assets(CountGroup.BATTLE_TICKET));
			// the received list: no check marks
			mFixture.Tap(box + "mBtnShowReceived/Btn");
			PresentBoxReady();
			// Received items are shown without a checked box.
			Assert.False(GameHost.Commands.Find(box + "mListItemHolder/PresentItem(Clone)#0").GetComponent<Presentbox.PresentItemComponent>().mCheckBoxOn.gameObject.activeInHierarchy);

			// back on my page, no presents are waiting
			mFixture.Tap("BB/mMainScreen/Menu/buttonMyPage");
			Assert.True(GameFixture.RunUntil(() => GameContext.instance.getMainScreenScript().getCurrentStat() == PanelState._Stat._MyPage
				&& GameFixture.Shown(page + "presentBtnCollider"), 600));
			// With nothing waiting, my page hides its present count badge.
			Assert.False(GameFixture.Shown(page + "presentNumSprite"));
		}
	}
}
