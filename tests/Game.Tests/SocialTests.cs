/*
 * Drives the game's social screens end to end through the shared GameFixture: it boots server
 * accounts, taps and types into UI objects addressed by hierarchy path, and checks both the labels
 * on screen and the server-side Account records. Where a test boots several accounts, the last one
 * booted is the player the UI acts as, as the bookmark and greeting sender checks show. Server
 * answers, dialogs and textures arrive over later frames, so most checks poll with RunUntil under
 * a bound rather than asserting at once. The path constants and the small helpers build the object
 * paths that every test taps. The last test clears Purchase's static age fields so that the tests
 * after it start with no age stored.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// xUnit runs tests in one collection one at a time, so these tests can share the fixture's
	/// single running game without interfering.
	/// </summary>
	[Collection("Game")]
	public class SocialTests
	{
		/// <summary>
		/// paths end in a slash so that child names can be appended directly; List and Search are
		/// built from Holder, and Profile is a root path.
		/// </summary>
		const string Holder = "BB/mMainScreen/PanelHolderPrefab(Clone)/";
		const string List = Holder + "MenuHolder/Tab06/BookmarkUser/Contents/";
		const string Search = Holder + "SubHolder/UserSearchHolder/UserSearch/";
		const string Profile = "AnyoneProfileFloatPanel/";

		readonly GameFixture mFixture;

		public SocialTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		// a tab of the bottom menu, then one of its buttons
		void Open(string tab, string button)
		{
			// for example, Open("Menu", "Bookmark") taps "BB/mMainScreen/Menu/buttonMenu" and then
			// Holder + "_Menu/Bookmark".
			mFixture.Tap("BB/mMainScreen/Menu/button" + tab);
			mFixture.Tap(Holder + "_" + tab + "/" + button);
		}

		void SearchFor(string id)
		{
			mFixture.Host.Type(Search + "mInputLabel", id);
			mFixture.Tap(Search + "BtnSearch");
			// the 30 frames give the search result time to land, since callers assert right after
			// this call without a RunUntil.
			PlayerLoop.RunFrames(30);
		}

		static string Label(string path)
		{
			// the found object must carry a UILabel; the label's current text is returned as it
			// stands.
			return GameHost.Commands.Find(path).GetComponent<UILabel>().text;
		}

		[Fact]
		public void SearchBookmarkGreetAndRemoveAPlayer()
		{
			GameServer.Account friend = mFixture.BootToMain("Friend");
			GameServer.Account me = mFixture.BootToMain("Seeker");
			Open("Menu", "Bookmark");
			// the empty-list object shows once the server's bookmark list has loaded and holds
			// nobody, so this is the starting state for the test.
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(List + "mEmptyObj"), 300));
			mFixture.Tap(List + "BtnUserSearch");

			// a search that finds no account brings up the warning root instead of a user panel.
			SearchFor("100000000");
			Assert.True(GameFixture.Shown(Search + "mWarnRoot"));
			SearchFor(friend.PublicId);
			Assert.Equal("Friend", Label(Search + "mUserRoot/BookmarkedUserPanel/mName"));
			mFixture.Tap(Search + "mUserRoot/BookmarkedUserPanel/BtnAdd");
			// Button1 confirms the add; the Remove button then stands in place of Add only after
			// the server has stored the bookmark.
			mFixture.Tap("CommonDialog/Button1");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(Search + "mUserRoot/BookmarkedUserPanel/BtnRemove"), 300));
			Assert.Equal(new[] { friend.PublicId }, me.Bookmarks.ToArray());
			// the count label reads "used / limit", so one bookmark gives "1 / 20".
			Assert.Equal("1 / 20", Label(Search + "mBookMarkNum"));
			mFixture.Tap("CommonDialog/Button0");

			// the greeting dialog is cancelled by its close button, then written
			mFixture.Tap(Search + "mUserRoot/BookmarkedUserPanel/BtnGreeting");
			// closing by the close button must send nothing and leave no dialog open.
			mFixture.Tap("CommonDialog/CloseButton");
			Assert.False(CommonDialog.IsShowDialog());
			mFixture.Tap(Search + "mUserRoot/BookmarkedUserPanel/BtnGreeting");
			Assert.True(GameFixture.RunUntil(() => CommonDialog.IsShowDialog(), 100));
			// Type returns whether the text reached the input; the second argument is the message
			// shown on failure.
			Assert.True(mFixture.Host.Type("CommonDialog/Panel/GreetingDialogContent/inputText", "Hello!"), GameHost.Commands.Show());
			mFixture.Tap("CommonDialog/Button0");
			// the greeting is stored on the receiving account, so the friend's list is checked and
			// not the sender's.
			Assert.True(GameFixture.RunUntil(() => friend.Greetings.Count == 1, 300));
			Assert.Equal("Hello!", friend.Greetings[0].Message);
			Assert.Equal(me.PublicId, friend.Greetings[0].FromPublicId);
			mFixture.Tap("CommonDialog/Button0");

			// the list now holds the friend: the row opens the profile, and removes them
			Open("Menu", "Bookmark");
			// "(Clone)" is part of the row's name because the row is instantiated from a prefab.
			string row = List + "mListHolder/BookmarkedUserPanel(Clone)/";
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(row + "mName"), 300), GameHost.Commands.Show());
			Assert.Equal("Friend", Label(row + "mName"));
			Assert.Equal("1 / 20", Label(List + "mLabelNum"));
			mFixture.Tap(row + "BtnProfile");
			Assert.True(AnyoneProfileFloatPanel.IsShowDialog());
			Assert.Equal(friend.PublicId, Label("AnyoneProfileFloatPanel/PublicId"));
			mFixture.Tap("AnyoneProfileFloatPanel/CloseButton");
			mFixture.Tap(row + "BtnRemove");
			mFixture.Tap("CommonDialog/Button1");
			// removing the last bookmark brings the empty-list object back, and the server list is
			// left empty.
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(List + "mEmptyObj"), 300));
			Assert.Empty(me.Bookmarks);
		}

		// a greeting the server refuses: its retry is sent again and its answer shown as the first one's
		[Fact]
		public void ARefusedGreetingIsSentAgainOnRetry()
		{
			GameServer.Account friend = mFixture.BootToMain("Refuser");
			mFixture.BootToMain("Blank");
			Open("Menu", "Bookmark");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(List + "mEmptyObj"), 300));
			mFixture.Tap(List + "BtnUserSearch");
			SearchFor(friend.PublicId);
			mFixture.Tap(Search + "mUserRoot/BookmarkedUserPanel/BtnGreeting");
			Assert.True(GameFixture.RunUntil(() => CommonDialog.IsShowDialog(), 100));
			// the message is a single space.
			Assert.True(mFixture.Host.Type("CommonDialog/Panel/GreetingDialogContent/inputText", " "));
			mFixture.Tap("CommonDialog/Button0");
			// the first send has to end in the RETRY dialog, or the test fails with "not refused".
			Assert.True(GameFixture.RunUntil(() => CommonDialog.IsShowDialog() && CommonDialog.GetInstance().getID() == (int)CommonDialog.TYPE.RETRY, 300), "not refused");
			// Button0 on the RETRY dialog sends the greeting again, and that attempt must also end
			// in a RETRY dialog.
			mFixture.Tap("CommonDialog/Button0");
			Assert.True(GameFixture.RunUntil(() => CommonDialog.IsShowDialog() && CommonDialog.GetInstance().getID() == (int)CommonDialog.TYPE.RETRY, 300), "the retry's answer not shown");
			// none of the attempts may leave a greeting stored on the friend's account.
			Assert.Empty(friend.Greetings);
		}

		// another player's profile from the battle history: their name, level, leader and comment; a greeting written from it, then closed
		[Fact]
		public void AnotherPlayersProfileShowsThemAndTakesAGreeting()
		{
			GameServer.Account rival = mFixture.BootToMain("Rival");
			// the comment is set on the server before the viewer boots, so the profile has to show
			// it from server data.
			rival.Comment = "Come at me";
			// the finished battle record names the rival as opponent, which gives the history
			// screen a row leading to the rival's profile.
			GameServer.Account me = mFixture.BootToMain("Viewer", a => a.BattleHistory.Add(new GameServer.Account.BattleRecord { Id = 9101, EndTime = DateTime.UtcNow, Result = 1, OpponentId = rival.PublicId, Finished = true }));
			mFixture.Tap("BB/mMainScreen/Menu/buttonBattle");
			mFixture.Tap(Holder + "_Battle/BattleTopMenuControlVer103/HistoryButton");
			mFixture.Tap(Holder + "_BattleHistory/BattleHistoryControlVer103/history_list_root/HistoryRow(Clone)/root/PlayerRow(Clone)");
			Assert.True(GameFixture.RunUntil(() => Label(Profile + "Name") == "Rival", 300));
			// the level label's full text, prefix included, is compared exactly.
			Assert.Equal("俺ランク: 1", Label(Profile + "Level"));
			Assert.Equal("Come at me", Label(Profile + "Comment"));
			// the leader picture loads after the labels, so it is polled until the texture is set.
			Assert.True(GameFixture.RunUntil(() => GameHost.Commands.Find(Profile + "Leader").GetComponent<UITexture>().mainTexture != null, 100));

			mFixture.Tap(Profile + "GreetingButton");
			Assert.True(mFixture.Host.Type("CommonDialog/Panel/GreetingDialogContent/inputText", "Nice fight"));
			mFixture.Tap("CommonDialog/Button0");
			Assert.True(GameFixture.RunUntil(() => rival.Greetings.Count == 1, 300));
			Assert.Equal(me.PublicId, rival.Greetings[0].FromPublicId);
			mFixture.Tap("CommonDialog/Button0");
			mFixture.Tap(Profile + "CloseButton");
			// once the profile is closed, its name label must no longer be shown.
			Assert.False(GameFixture.Shown(Profile + "Name"));
		}

		// the profile's greeting list: every greeting received, newest first, with its sender's picture; its back button returns to the profile
		[Fact]
		public void TheGreetingListShowsEveryGreetingReceived()
		{
			GameServer.Account greeter = mFixture.BootToMain("Waver");
			mFixture.BootToMain("Greeted", a => {
				// each Insert(0) puts its greeting in front, so "Again" ends up first and "Hi"
				// second, matching the newest-first order checked below.
				a.Greetings.Insert(0, new GameServer.Account.Greeting { FromPublicId = greeter.PublicId, Message = "Hi", Date = DateTime.UtcNow });
				a.Greetings.Insert(0, new GameServer.Account.Greeting { FromPublicId = greeter.PublicId, Message = "Again", Date = DateTime.UtcNow });
			});
			Open("Menu", "Profile");
			mFixture.Tap(Holder + "MenuHolder/Tab05/UserProfile/BtnGreetingList");
			string list = Holder + "SubHolder/GreeHolder/GreetingList/";
			// waiting for the second clone means both rows have been built before their labels are
			// read.
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(list + "mListHolder/GreetedPanel(Clone)#1"), 300), GameHost.Commands.Show());
			Assert.Equal("Again", Label(list + "mListHolder/GreetedPanel(Clone)#0/mMessage"));
			Assert.Equal("Hi", Label(list + "mListHolder/GreetedPanel(Clone)#1/mMessage"));
			Assert.Equal("Waver", Label(list + "mListHolder/GreetedPanel(Clone)#1/mName"));
			Assert.True(GameFixture.RunUntil(() => GameHost.Commands.Find(list + "mListHolder/GreetedPanel(Clone)#1/mUserImage").GetComponent<UITexture>().mainTexture != null, 100), "the sender's picture not shown");
			mFixture.Tap(list + "BtnBack");
			// the back button must show the profile again and hide the greeting list in the same
			// step.
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(Holder + "MenuHolder/Tab05/UserProfile") && !GameFixture.Shown(list), 100), GameHost.Commands.Show());
		}

		// the Add button is the found player's; a search that then finds nobody leaves no Add or Remove button
		[Fact]
		public void ASearchThatFindsNobodyLeavesNoBookmarkButtons()
		{
			GameServer.Account found = mFixture.BootToMain("Findme");
			mFixture.BootToMain("Looker");
			Open("Menu", "Bookmark");
			mFixture.Tap(List + "BtnUserSearch");
			SearchFor(found.PublicId);
			Assert.True(GameFixture.Shown(Search + "mUserRoot/BookmarkedUserPanel/BtnAdd"));
			SearchFor("100000000");
			Assert.True(GameFixture.Shown(Search + "mWarnRoot"));
			// GetComponentsInChildren skips inactive objects by default, so only active Add or
			// Remove buttons left over from the earlier result would fail this check.
			Assert.DoesNotContain(GameHost.Commands.Find(Search).GetComponentsInChildren<UIButtonMessage>(), b => b.functionName == "OnClickBtnAdd" || b.functionName == "OnClickBtnRemove");
		}

		[Fact]
		public void SearchingOnesOwnIdSaysSoWithOneButton()
		{
			GameServer.Account me = mFixture.BootToMain("Myself");
			Open("Menu", "Bookmark");
			mFixture.Tap(List + "BtnUserSearch");
			// the search is typed and tapped here without SearchFor's 30 frames; RunUntil waits
			// for the dialog instead.
			mFixture.Host.Type(Search + "mInputLabel", me.PublicId);
			mFixture.Tap(Search + "BtnSearch");
			Assert.True(GameFixture.RunUntil(() => CommonDialog.IsShowDialog(), 100));
			Assert.Equal("あなたのユーザーIDです。", Label("CommonDialog/Contents"));
			// the own-id notice has no title and a single OK button.
			Assert.False(GameFixture.Shown("CommonDialog/Title"));
			Assert.Equal("OK", Label("CommonDialog/Button0/Label"));
			Assert.False(GameFixture.Shown("CommonDialog/Button1"));
			mFixture.Tap("CommonDialog/Button0");
			Assert.False(CommonDialog.IsShowDialog());
		}

		[Fact]
		public void TheProfileShowsTheRecordAndGreetingsAndUserDataTheCoinSplit()
		{
			GameServer.Account greeter = mFixture.BootToMain("Greeter");
			GameServer.Account me = mFixture.BootToMain("Profiler");
			// the greeting and the record counts are written to the server after boot, so the
			// profile screen must fetch them when it opens.
			me.Greetings.Insert(0, new GameServer.Account.Greeting { FromPublicId = greeter.PublicId, Message = "Good game!", Date = DateTime.UtcNow });
			me.BattleEntry = 7;
			me.BattleWin = 4;
			Open("Menu", "Profile");
			string profile = Holder + "MenuHolder/Tab05/UserProfile/";
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(profile + "mRecord") && Label(profile + "mRecord").Length > 0, 300));
			// 7 entries with 4 wins must appear in the record label.
			Assert.Contains("7戦4勝", Label(profile + "mRecord"));
			Assert.Equal(me.PublicId, Label(profile + "mUserID"));
			Assert.Equal("Greeter", Label(profile + "mGreetingBox/GreetedPanel(Clone)/mName"));
			Assert.Equal("Good game!", Label(profile + "mGreetingBox/GreetedPanel(Clone)/mMessage"));

			me.Assets[GameServer.Account.AssetKey(5, 1)] = 10;
			// of the 10 coins held, 3 count as bought, so the dialog must split them into 3 bought
			// and 10 − 3 = 7 free.
			me.CoinsBought = 3;
			Open("Menu", "UserData");
			mFixture.Tap(Holder + "MenuHolder/Tab04/UserData/BtnCoin");
			Assert.True(GameFixture.RunUntil(() => CommonDialog.IsShowDialog(), 300));
			string text = CommonDialog.GetInstance().contensLabel.text;
			Assert.Contains("購入分：3個", text);
			Assert.Contains("無料配布分：7個", text);
			// the asset stored under key (5, 1) is counted by the client under the GOLD_SKULL
			// group.
			Assert.Equal(10, GameContext.instance.GetAssetCount(Item.CountGroup.GOLD_SKULL));
			mFixture.Tap("CommonDialog/Button0");
			// the age limit, asked through PurchaseManager as the coin shop does
			mFixture.Tap(Holder + "MenuHolder/Tab04/UserData/BtnAgeLimit");
			// the dialog that reports the birth date as saved also means the age was sent, and the
			// server account's AgeYear is then set.
			Assert.True(GameFixture.RunUntil(() => CommonDialog.IsShowDialog() && CommonDialog.GetInstance().getID() == (int)CommonDialog.DIALOG_TYPE.COMP_1_BTN_OK_YOUR_BIRTH_UPDATE_IS_COMPLATED, 300));
			Assert.NotNull(me.AgeYear);
			mFixture.Tap("CommonDialog/Button0");
			// the store plugin keeps the age for the app's life; the next test is another device
			foreach (string field in new[] { "bConfrimAgeLimit", "mAgeLimitInputYear", "mAgeLimitInputMonth" })
			{
				// for a static field the target is null; a field name that is not found makes
				// GetField return null, and this line then throws.
				typeof(Purchase).GetField(field, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
			}
		}
	}
}
