using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Tests in one xUnit collection share the GameFixture and never run in parallel, so the game
	/// and the server persist from one test to the next.
	/// </summary>
	[Collection("Game")]
	public class CardTests
	{
		readonly GameFixture mFixture;

		public CardTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		/// <summary>
		/// Static because xUnit builds a new CardTests for every test; the count carries over, so
		/// each test gets a player name no earlier test used.
		/// </summary>
		static int sPlayers;

		// a new player through the title and the login report into the main screen; the server's account
		GameServer.Account Main()
		{
			// The pre-increment makes the first name "Card1", then "Card2", and so on.
			return mFixture.BootToMain("Card" + (++sPlayers));
		}

		// the server changes the player's money or cards; the client reads them as after any answer that carries them
		void Sync(GameServer.Account a)
		{
			Hashtable h = new Hashtable();
			h["user_data"] = mFixture.Server.UserData(a);
			h["card_data_s"] = mFixture.Server.CardDataBlock(a);
			GameContext.instance.UpdatePlayerDataFromJson(h);
			GameContext.instance.UpdateCardDataFromJson(h);
		}

		static _Card.CardData Card(string uniqueId)
		{
			// Null when the client holds no card with that id; tests use this to check that a card
			// is gone.
			return GameContext.instance.mCardData.FirstOrDefault(c => c.mUniqueID == uniqueId);
		}

		// taps the picker's panel of the card (in the picker under the root, if given)
		internal static void Pick(string uniqueId, Transform root = null)
		{
			// With a root, only that subtree is searched, so a panel for the same card in another
			// picker can't be the one tapped.
			Fusion.CharaPanelController panel = (root != null ? root.GetComponentsInChildren<Fusion.CharaPanelController>() : UnityEngine.Object.FindObjectsOfType<Fusion.CharaPanelController>())
				.First(p => p.GetCardData() != null && p.GetCardData().mUniqueID == uniqueId && p.gameObject.activeInHierarchy);
			UICamera.Click(panel.GetComponentInChildren<UIButtonMessage_PressHoldOrClick>().gameObject);
			// Two frames let the click take effect before the caller looks again.
			PlayerLoop.RunFrames(2);
		}

		// the base chosen, two materials chosen on the material step, the fusion confirmed: the base's level rises, the materials go, the price is paid
		[Fact]
		public void FusionOfTwoChosenMaterialsRaisesTheBasesLevel()
		{
			GameServer.Account a = Main();
			mFixture.Server.AddMoney(a, 5000);
			string baseId = a.AddCard("1001", mFixture.Server.Master).Id.ToString();
			string first = a.AddCard("1001", mFixture.Server.Master).Id.ToString();
			string second = a.AddCard("1003", mFixture.Server.Master).Id.ToString();
			Sync(a);
			int money = mFixture.Server.MoneyOf(a);
			PowerUp(baseId, first, second);
			mFixture.Tap(Top_ + "FusionTopPrefab(Clone)/FusionButton");
			mFixture.Tap("CommonDialog/Button1");
			// The materials are gone on the server only after the fusion's answer, so this waits
			// rather than checks once.
			Assert.True(GameFixture.RunUntil(() => a.FindCard(first) == null && a.FindCard(second) == null, 300));
			Assert.True(mFixture.Server.MoneyOf(a) < money);
			// The client's money must match the server's, which shows it read the answer.
			Assert.Equal(mFixture.Server.MoneyOf(a), GameContext.instance.mPlayerData.Gp);
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(Result_), 300));
			PlayerLoop.RunFrames(200);
			_Card.CardData fused = Card(baseId);
			Assert.True(fused.mLevel > 1);
			// The server derives the level from the card's experience; the client's level must
			// agree with it.
			Assert.Equal(mFixture.Server.CardLevel(a.FindCard(baseId).Exp), fused.mLevel);
		}

		/// <summary>
		/// A const may use Holder_ before its declaration, since C# const order within a class
		/// doesn't matter.
		/// </summary>
		const string Top_ = Holder_ + "CardHolder/Tab01/InnerHolder00/Tab/";
		const string Result_ = Holder_ + "CardHolder/Tab01/InnerHolder02/Tab/FusionResultPrefab(Clone)/";

		// from the card tab: the power-up and its base; the top shows
		void PowerUpBase(string baseId)
		{
			CardMenu();
			mFixture.Tap(Holder_ + "_Card/Menu/PowerUpButton");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(Holder_ + "CardHolder/Tab01/CharaSelector(Clone)"), 300));
			Pick(baseId);
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(Top_ + "FusionTopPrefab(Clone)/FusionButton"), 300));
		}

		// the base, then the materials marked on the material step; the top shows them
		void PowerUp(string baseId, params string[] materials)
		{
			PowerUpBase(baseId);
			mFixture.Tap(Top_ + "mMaterialCharBox/CharaPanel(Clone)#0/mUIBM");
			string select = Holder_ + "CardHolder/Tab01/InnerHolder01/Tab/FusionMaterialSelectPrefab(Clone)/";
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(select + "DecideButton"), 300));
			foreach (string id in materials)
			{
				// Searching only the material step avoids tapping the base picker's panel for the
				// same card, which can still exist.
				Pick(id, GameHost.Commands.Find(select).transform);
			}
			mFixture.Tap(select + "DecideButton");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(Top_ + "FusionTopPrefab(Clone)/FusionButton"), 300));
		}

		static string Text(string path)
		{
			return GameHost.Commands.Find(path).GetComponent<UILabel>().text;
		}

		// a second power-up in the same run: the base list without the cards used up, the top with the base as it is now and the price
		// the confirmation states and the server takes, the result from the base before this fusion to its new level
		[Fact]
		public void ASecondFusionInTheSameRunShowsTheCardsAsTheyAreNow()
		{
			GameServer.Account a = Main();
			mFixture.Server.AddMoney(a, 10000);
			// ids[0] is the base, ids[1] and ids[2] feed the first fusion, ids[3] and ids[4] the
			// second.
			string[] ids = new[] { "1001", "1001", "1003", "1004", "1002" }.Select(m => a.AddCard(m, mFixture.Server.Master).Id.ToString()).ToArray();
			Sync(a);
			PowerUp(ids[0], ids[1], ids[2]);
			mFixture.Tap(Top_ + "FusionTopPrefab(Clone)/FusionButton");
			mFixture.Tap("CommonDialog/Button1");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(Result_), 300));
			PlayerLoop.RunFrames(200);
			// Read after the first fusion, so it holds the base as it stands before the second.
			_Card.CardData before = Card(ids[0]);
			// The money after the first fusion, the starting point for the second price.
			int money = mFixture.Server.MoneyOf(a);
			PowerUp(ids[0], ids[3], ids[4]);
			// The base picker from this second power-up: ids[1], used up in the first fusion, must
			// not be offered.
			string[] offered = GameHost.Commands.Find(Holder_ + "CardHolder/Tab01/CharaSelector(Clone)").GetComponentsInChildren<Fusion.CharaPanelController>()
				.Where(p => p.GetCardData() != null).Select(p => p.GetCardData().mUniqueID).ToArray();
			Assert.Contains(ids[0], offered);
			Assert.DoesNotContain(ids[1], offered);
			// The top shows "Lv.<level>/<max>", taken from the base after the first fusion, not
			// from its original card.
			Assert.Equal("Lv." + before.mLevel + "/" + before.mMaxLevel, Text(Top_ + "mLevelLabel"));
			string price = Text(Top_ + "mPriceValueLabel");
			mFixture.Tap(Top_ + "FusionTopPrefab(Clone)/FusionButton");
			Assert.True(GameFixture.RunUntil(() => CommonDialog.IsShowDialog(), 300));
			// The price in the dialog must be the exact text of the top's price label.
			Assert.Contains("Price: " + price + " zeni", CommonDialog.GetInstance().contensLabel.text);
			mFixture.Tap("CommonDialog/Button1");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(Result_), 300));
			PlayerLoop.RunFrames(200);
			// int.Parse throws if the price label holds anything but digits.
			Assert.Equal(money - int.Parse(price), mFixture.Server.MoneyOf(a));
			// The result's HP label holds the base's HP from before this fusion.
			Assert.Equal(before.mHitPoint.ToString(), Text(Result_ + "mHPValueLabel"));
			// Unlike the top, the result's level label has no "Lv." prefix.
			Assert.Equal(Card(ids[0]).mLevel + "/" + before.mMaxLevel, Text(Result_ + "mLevelLabel"));
			Assert.True(Card(ids[0]).mLevel > before.mLevel);
		}

		// a base chosen, then my page from the bottom menu: no step of the power-up stays on under it
		[Fact]
		public void APowerUpLeftForMyPageLeavesNothingOfItShown()
		{
			GameServer.Account a = Main();
			string baseId = a.AddCard("1001", mFixture.Server.Master).Id.ToString();
			Sync(a);
			PowerUpBase(baseId);
			mFixture.Tap("BB/mMainScreen/Menu/buttonMyPage");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(Holder_ + "_MyPage"), 300));
			Assert.False(GameFixture.Shown(Holder_ + "CardHolder"));
		}

		const string Holder_ = "BB/mMainScreen/PanelHolderPrefab(Clone)/";

		// the card tab from the bottom menu
		void CardMenu()
		{
			mFixture.Tap("BB/mMainScreen/Menu/buttonCard");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(Holder_ + "_Card/Menu/AwakeButton"), 300));
		}

		// two copies of the card the first quest drops, the money of two quests: the base, its second copy, the awakening
		[Fact]
		public void AwakeningTurnsTwoCopiesIntoTheAwakenedCard()
		{
			GameServer.Account a = Main();
			// Exactly the cost of one awakening: the checks below expect 1000 taken.
			mFixture.Server.AddMoney(a, 1000);
			string baseId = a.AddCard("1011", mFixture.Server.Master).Id.ToString();
			string materialId = a.AddCard("1011", mFixture.Server.Master).Id.ToString();
			Sync(a);
			int money = mFixture.Server.MoneyOf(a);
			Awake(baseId, materialId);
			// Single throws unless the client holds exactly one card 1012.
			_Card.CardData awaked = GameContext.instance.mCardData.Single(c => c.mCardID == 1012);
			Assert.Null(Card(baseId));
			Assert.Null(Card(materialId));
			Assert.Equal(money - 1000, mFixture.Server.MoneyOf(a));
			Assert.Equal(money - 1000, GameContext.instance.mPlayerData.Gp);
			Assert.Equal(awaked.mUniqueID, a.Cards.Single(c => c.MstId == "1012").Id.ToString());
			// Only the start is checked: level/max, a line break, then HP.
			Assert.StartsWith(awaked.mLevel + "/" + awaked.mMaxLevel + "\n" + awaked.mHitPoint, Text(Awake_ + "InnerHolder02/Tab/AwakeResult/Box/NewValue"));
		}

		const string Awake_ = Holder_ + "CardHolder/Tab02/";

		// from the card tab: the awakening of the base with the material, up to its result
		void Awake(string baseId, string materialId)
		{
			CardMenu();
			mFixture.Tap(Holder_ + "_Card/Menu/AwakeButton");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(Awake_ + "CharaSelector(Clone)"), 300));
			Pick(baseId);
			mFixture.Tap(Awake_ + "InnerHolder00/Tab/AwakeTop/mMaterialSelectButton");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(Awake_ + "InnerHolder01/Tab/CharaSelector(Clone)"), 300));
			Pick(materialId, GameHost.Commands.Find(Awake_ + "InnerHolder01/Tab").transform);
			mFixture.Tap(Awake_ + "InnerHolder00/Tab/AwakeTop/Button");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(Awake_ + "InnerHolder02/Tab/AwakeResult/Box/NewValue"), 300));
			PlayerLoop.RunFrames(2);
		}

		// two pairs of the same card awakened one after the other in the same run: each from the lists as they are, both awakened
		[Fact]
		public void TwoAwakeningsInTheSameRunBothSucceed()
		{
			GameServer.Account a = Main();
			// Enough for two awakenings at 1000 each.
			mFixture.Server.AddMoney(a, 2000);
			string[] ids = Enumerable.Range(0, 4).Select(i => a.AddCard("1011", mFixture.Server.Master).Id.ToString()).ToArray();
			Sync(a);
			Awake(ids[0], ids[1]);
			Awake(ids[2], ids[3]);
			Assert.Equal(2, a.Cards.Count(c => c.MstId == "1012"));
			// All four copies of 1011 must be used up, two per awakening.
			Assert.Empty(a.Cards.Where(c => c.MstId == "1011"));
			Assert.Equal(2, GameContext.instance.mCardData.Count(c => c.mCardID == 1012));
		}

		// the awakening with no two of the same card: its dialog says so
		[Fact]
		public void AwakeningWithNoPairSaysSo()
		{
			Main();
			CardMenu();
			mFixture.Tap(Holder_ + "_Card/Menu/AwakeButton");
			Assert.Equal("No card can awaken yet: awakening needs two of the same card.", mFixture.DialogText());
		}

		// a box of two pages: the next page, then the cards sorted by rarity from the tab's sort button
		[Fact]
		public void BoxPagesAndSortsByRarity()
		{
			GameServer.Account a = Main();
			// 15 cards cycling through 1001 to 1005: three of each.
			for (int i = 0; i < 15; i++)
			{
				a.AddCard((1001 + i % 5).ToString(), mFixture.Server.Master);
			}
			Sync(a);
			CardMenu();
			string box = Holder_ + "_Card/Box/CharaSelector(Clone)/";
			UILabel page = GameHost.Commands.Find(box + "mPageLabel").GetComponent<UILabel>();
			Assert.Equal("1/2", page.text);
			mFixture.Tap(Holder_ + "_Card/holder/SortButton");
			mFixture.Tap("CommonSortDialog/Sort2");
			mFixture.Tap("CommonSortDialog/CloseButton");
			// The button's label takes the name of the sort just chosen.
			Assert.Equal("レア", GameHost.Commands.Find(Holder_ + "_Card/holder/SortButton/SortLabel").GetComponent<UILabel>().text);
			Func<int, int[]> rarities = n => GameHost.Commands.Find(box + "ScrollView/CharPage" + n + "/CharBox").GetComponentsInChildren<Fusion.CharaPanelController>()
				.Select(p => (int)p.GetCardData().mRarity).ToArray();
			// All 15 panels of the first page are read.
			Assert.Equal(15, rarities(0).Length);
			// Sorted by rarity, highest first, across pages: no card on page two outranks any card
			// on page one.
			Assert.True(rarities(0).Min() >= rarities(1).Max());
			// And the first page holds a rarity higher than anything on the second.
			Assert.True(rarities(0).Max() > rarities(1).Max());
			mFixture.Tap(box + "NextButton");
			Assert.True(GameFixture.RunUntil(() => page.text == "2/2", 60));
		}

		// a press held on a card of the box opens its profile: its text, the lock with its message, the close button
		[Fact]
		public void BoxOpensTheProfileWithItsTextLocksTheCardAndCloses()
		{
			GameServer.Account a = Main();
			GameServer.Account.Card spare = a.AddCard("1004", mFixture.Server.Master);
			Sync(a);
			string id = spare.Id.ToString();
			CardMenu();
			// The card's position among the first page's panels picks the panel to hold in the
			// path below.
			int index = GameObject.Find(Holder_ + "_Card/Box/CharaSelector(Clone)/ScrollView/CharPage0/CharBox").GetComponentsInChildren<Fusion.CharaPanelController>()
				.ToList().FindIndex(p => p.GetCardData().mUniqueID == id);
			Assert.True(mFixture.Host.Hold(Holder_ + "_Card/Box/CharaSelector(Clone)/ScrollView/CharPage0/CharBox/CharaPanel(Clone)#" + index + "/mUIBM"));
			string top = "ProfilePrefs(Clone)/Camera/ProfilePageTop/ProfileTopRoot/";
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(top + "CloseButton"), 120));
			ProfileController profile = ProfileController.GetInstance();
			// The title is a private field, read by reflection; if the field is renamed, GetField
			// returns null and this line throws.
			UILabel title = (UILabel)typeof(ProfileController).GetField("mTitle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(profile);
			Assert.Equal(mFixture.Server.Master.Card("1004")["title"].ToString(), title.text);
			// the whole of the profile's waking ran: the board it draws on has its mesh
			Assert.NotNull(GameHost.Commands.Find(top + "Chart").GetComponent<MeshFilter>().sharedMesh);
			mFixture.Tap(top + "LockButton");
			Assert.True(GameFixture.RunUntil(() => CommonDialog.GetInstance().IsShow(), 300));
			Assert.Equal("Kenta is locked: it can't be sold or used up in a fusion.", GameHost.Commands.Find("CommonDialog/Contents").GetComponent<UILabel>().text);
			// The lock is stored both on the server and in the client's card data.
			Assert.True(spare.Protected);
			Assert.Equal(1, Card(id).mProtected);
			mFixture.Tap("CommonDialog/Button0");
			mFixture.Tap(top + "CloseButton");
			// Closing the profile clears its instance, not just hides it.
			Assert.Null(ProfileController.GetInstance());
			Assert.False(GameFixture.Shown("ProfilePrefs(Clone)"));
		}

		// two cards marked on the sale screen, the sale confirmed: the cards go, their prices are paid
		[Fact]
		public void SellRemovesTheCardsAndPaysTheirPrice()
		{
			GameServer.Account a = Main();
			GameServer.Account.Card first = a.AddCard("1004", mFixture.Server.Master);
			GameServer.Account.Card second = a.AddCard("1001", mFixture.Server.Master);
			Sync(a);
			// The expected total comes from the server's prices, taken before the sale.
			int price = mFixture.Server.SellPrice(first) + mFixture.Server.SellPrice(second);
			int money = mFixture.Server.MoneyOf(a);
			CardMenu();
			mFixture.Tap(Holder_ + "_Card/Menu/SellButton");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(Holder_ + "_SellMember/Sell/CharaSelector(Clone)"), 300));
			Pick(first.Id.ToString());
			Pick(second.Id.ToString());
			mFixture.Tap(Holder_ + "_SellMember/Sell/FixedParts/FButton");
			Assert.Contains(price + " zeni", GameHost.Commands.Find("CommonDialog/Contents").GetComponent<UILabel>().text);
			mFixture.Tap("CommonDialog/Button1");
			Assert.True(GameFixture.RunUntil(() => Card(first.Id.ToString()) == null && Card(second.Id.ToString()) == null, 300));
			Assert.Equal(money + price, mFixture.Server.MoneyOf(a));
			Assert.Equal(money + price, GameContext.instance.mPlayerData.Gp);
			Assert.Null(a.FindCard(first.Id.ToString()));
		}

		// the album from the menu: the cards met counted, a met card's cell opens its detail, which closes
		[Fact]
		public void AlbumCountsTheCardsMetAndOpensACardsDetail()
		{
			GameServer.Account a = Main();
			mFixture.Tap("BB/mMainScreen/Menu/buttonMenu");
			mFixture.Tap(Holder_ + "_Menu/Album");
			string album = Holder_ + "_AlbumBonus/";
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(album + "List/CellHolder0/AlbumCell(Clone)#0/image"), 300));
			int all = mFixture.Server.Master.Table("cards").Count;
			// The count reads "<distinct cards met> / <all cards in the master table>".
			Assert.Equal(a.Cards.Select(c => c.MstId).Distinct().Count() + " / " + all, GameHost.Commands.Find(album + "gamgNumLabel").GetComponent<UILabel>().text);
			mFixture.Tap(album + "List/CellHolder0/AlbumCell(Clone)#0");
			string top = "ProfilePrefs(Clone)/Camera/ProfilePageTop/ProfileTopRoot/";
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(top + "StatusTopRoot/Attack"), 300));
			// The first cell of the album is expected to be card 1001.
			Hashtable first = mFixture.Server.Master.Card("1001");
			Assert.Equal(first["name"].ToString(), GameHost.Commands.Find(top + "NameScale/Name").GetComponent<UILabel>().text);
			Assert.Equal(first["offence"].ToString(), GameHost.Commands.Find(top + "StatusTopRoot/Attack").GetComponent<UILabel>().text);
			mFixture.Tap(top + "CloseButton");
			Assert.Null(ProfileController.GetInstance());
		}

		// the card put in the deck's place from its change button, saved on the server; then the device started again into the main screen
		void PutInAndRestart(GameServer.Account a, string member, int deck, int place, string id)
		{
			mFixture.Tap(member + "ChangeButton");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(Holder_ + "_MemberSelectMain/Select/CharaSelector(Clone)"), 300));
			PlayerLoop.RunFrames(3);
			Pick(id);
			// Waits both for the server to save the place and for the slot to show the card's
			// level.
			Assert.True(GameFixture.RunUntil(() => a.Decks[deck][place] == id && GameFixture.Shown(member + "Lv"), 300));
			// After the restart, the deck can only come from what the server saved.
			mFixture.Restart();
			mFixture.Boot();
			mFixture.Tap("Boot/titleRoot/TitleButton");
			// A full boot through the title and the login report gets a larger limit than the
			// other waits.
			Assert.True(GameFixture.RunUntil(mFixture.ReportDone, 6000));
		}

		// a member of the first deck removed (はずす) and another card put in its place: the deck is saved and read again after a restart
		[Fact]
		public void DeckMemberRemovedAndAnotherPutInIsKeptAfterARestart()
		{
			GameServer.Account a = Main();
			string id = a.AddCard("1004", mFixture.Server.Master).Id.ToString();
			Sync(a);
			CardMenu();
			mFixture.Tap(Holder_ + "_Card/Menu/DeckButton");
			string member = Holder_ + "_MemberSelect/mDeckPanelOriginal#0/Member2/";
			mFixture.Tap(member + "ChangeButton");
			mFixture.Tap(Holder_ + "_MemberSelectMain/Select/CharaSelector(Clone)/ScrollView/CharPage0/CharBox/mRemoveButtonObject");
			// The server marks an empty place with "0".
			Assert.True(GameFixture.RunUntil(() => a.Decks[0][2] == "0" && GameFixture.Shown(member + "ChangeButton"), 300));
			// An empty place shows no level.
			Assert.False(GameFixture.Shown(member + "Lv"));
			PutInAndRestart(a, member, 0, 2, id);
			Assert.Equal(id, GameContext.instance.GetDeckMainCardData(0)[2].mUniqueID);
			CardMenu();
			mFixture.Tap(Holder_ + "_Card/Menu/DeckButton");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(member + "Lv"), 300));
			// A card just added is at level 1.
			Assert.Equal("Lv.1", GameHost.Commands.Find(member + "Lv/Label").GetComponent<UILabel>().text);
		}

		// a member chosen first for the empty second squad, before its leader: kept, and shown after a restart
		[Fact]
		public void AMemberChosenBeforeTheLeaderOfAnEmptySquadIsKept()
		{
			GameServer.Account a = Main();
			string id = a.AddCard("1004", mFixture.Server.Master).Id.ToString();
			Sync(a);
			CardMenu();
			mFixture.Tap(Holder_ + "_Card/Menu/DeckButton");
			string member = Holder_ + "_MemberSelect/mDeckPanelOriginal#1/Member1/";
			PutInAndRestart(a, member, 1, 1, id);
			CardMenu();
			mFixture.Tap(Holder_ + "_Card/Menu/DeckButton");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(member + "Lv"), 300));
			Assert.Equal(id, GameContext.instance.GetDeckMainCardData(1)[1].mUniqueID);
		}
	}
}
