using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class WebTests
	{
		const string Holder = "BB/mMainScreen/PanelHolderPrefab(Clone)/";

		readonly GameFixture mFixture;

		public WebTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		PanelHolderScript Panels
		{
			get { return GameContext.instance.getMainScreenScript().mPanelHolderScript; }
		}

		// a tab of the bottom menu, one of its buttons, and the page it opens
		NativeWebView Open(string tab, string button)
		{
			mFixture.Tap("BB/mMainScreen/Menu/button" + tab);
			mFixture.Tap(Holder + "_" + tab + "/" + button);
			return Page();
		}

		static NativeWebView Page()
		{
			// A page counts as ready when it is not loading and its status is 200.
			Assert.True(GameFixture.RunUntil(() => NativeWebView.Current != null && !NativeWebView.Current.IsLoading && NativeWebView.Current.Status == 200, 600));
			return NativeWebView.Current;
		}

		static void Follow(NativeWebView view, string text)
		{
			// The first link whose text starts with the given text, compared ordinally, is
			// followed, and then 5 frames run.
			int n = view.Links.FindIndex(l => l.text.StartsWith(text, StringComparison.Ordinal));
			Assert.True(n >= 0, text);
			view.Follow(n);
			PlayerLoop.RunFrames(5);
		}

		// what Application.OpenURL prints while the action runs
		static string Printed(Action action)
		{
			// The console is restored in the finally block, so a failing action cannot leave the
			// writer swapped for later tests.
			TextWriter console = Console.Out;
			StringWriter printed = new StringWriter();
			Console.SetOut(printed);
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(console);
			}
			return printed.ToString();
		}

		[Fact]
		public void EventPagesShowTheRankingAndJumpToTheirScreens()
		{
			GameServer.Account me = mFixture.BootToMain("Eventer");
			// The points are set on the server's account after boot, and the ranking pages read
			// them when opened.
			me.BattlePoint = 999999;
			Assert.Contains("Summer festival", Open("Menu", "EventNotice").Html);
			Assert.Contains("Your rank: 1 (999999pt)", Open("Menu", "EventClosed").Html);

			NativeWebView view = Open("Menu", "EventOpen");
			Assert.Contains("East side showdown", view.Html);
			Follow(view, "1. Eventer");
			Assert.True(AnyoneProfileFloatPanel.IsShowDialog());
			Assert.Equal(me.PublicId, GameHost.Commands.Find("AnyoneProfileFloatPanel/PublicId").GetComponent<UILabel>().text);
			mFixture.Tap("AnyoneProfileFloatPanel/CloseButton");
			Follow(view, "The organizing guild");
			Assert.True(GameFixture.RunUntil(() => GuildProfile.IsShowDialog(), 300));
			Assert.Equal("Iron Fists", GuildProfile.GetInstance().guildNameLabel.text);
			GuildProfile.GetInstance().Backtap();
			Assert.True(GameFixture.RunUntil(() => !GuildProfile.IsExecDialog(), 300));
			Follow(view, "Go to VS battle");
			Assert.Equal(PanelState._Stat._BattlePlayerSelect, Panels.getCurrentState());
			Assert.Equal(QuestDataList.Category.Normal_Stage, GameContext.instance.mQuestCategory);
		}

		[Fact]
		public void HelpOpensOutsideAddressesInTheBrowserAndClosesToItsTab()
		{
			mFixture.BootToMain("Helper");
			NativeWebView view = Open("Other", "mHelpButton");
			// The help records Other as the tab to return to when it is closed.
			Assert.Equal(PanelState._Stat._Other, GameContext.instance.guide_back_status);
			Assert.Contains("OpenURL: https://support.example.com/faq", Printed(() => Follow(view, "Contact support")));
			Follow(view, "Close");
			Assert.True(GameFixture.RunUntil(() => Panels.getCurrentState() == PanelState._Stat._Other, 60));
			// Closing the page drops the web view.
			Assert.Null(NativeWebView.Current);

			// the main screen's own help window
			MainScreenScript main = GameContext.instance.getMainScreenScript();
			main.openHelpWin("help/top/");
			PlayerLoop.RunFrames(2);
			Assert.Equal("help/top/", main.mHelpPanelScript.mLabel.text);
			Assert.NotNull(main.mHelpPanelScript.transform.Find("testPrefab(Clone)"));
			main.OnClickHelpClose();
			Assert.False(main.mHelpPanelScript.gameObject.activeSelf);
		}

		[Fact]
		public void MyPagesHelpButtonOpensTheGuideHelp()
		{
			mFixture.BootToMain("MyHelper");
			mFixture.Tap("BB/mMainScreen/mPanelAddStatScript/mHelpButton");
			NativeWebView view = Page();
			Assert.Equal(PanelState._Stat._GuideHelp, Panels.getCurrentState());
			Follow(view, "Close");
			Assert.True(GameFixture.RunUntil(() => Panels.getCurrentState() == PanelState._Stat._MyPage, 60));
			Assert.Null(NativeWebView.Current);
		}

		// the code sent from the page's form, as a player types it; the server's answer
		string SendCode(NativeWebView view, string code)
		{
			// The form is the link whose text starts with "form: ". After an answer the form can
			// be missing, so "Enter another code" is followed first.
			int form = view.Links.FindIndex(l => l.text.StartsWith("form: ", StringComparison.Ordinal));
			if (form < 0)
			{
				Follow(view, "Enter another code");
				Assert.True(GameFixture.RunUntil(() => !view.IsLoading, 600));
				form = view.Links.FindIndex(l => l.text.StartsWith("form: ", StringComparison.Ordinal));
			}
			Assert.True(mFixture.Host.Web(form, code));
			Assert.True(GameFixture.RunUntil(() => !view.IsLoading, 600));
			return view.Html;
		}

		[Fact]
		public void ASerialCodeSentFromThePageGivesItsPresentOnce()
		{
			GameServer.Account me = mFixture.BootToMain("Coder");
			NativeWebView view = Open("Other", "CodeInput");
			// An empty code is refused by the server's page.
			Assert.Contains("Please enter a code.", SendCode(view, ""));
			Assert.Contains("Received: Gold skull x5", SendCode(view, "welcome2015"));
			// Codes match without regard to case, so the upper-case form of a used code counts as
			// used. The present's message carries the code in upper case.
			Assert.Contains("has already been used", SendCode(view, "WELCOME2015"));
			GameServer.Account.Present present = Assert.Single(me.Presents, p => p.Message == "Serial code WELCOME2015");
			Assert.Equal(5, present.Count);
			Follow(view, "Back to my page");
			Assert.Equal(PanelState._Stat._MyPage, Panels.getCurrentState());
		}

		// show prints the open page's text: the serial code's answer
		[Fact]
		public void ShowPrintsTheOpenPagesText()
		{
			mFixture.BootToMain("Reader");
			SendCode(Open("Other", "CodeInput"), "");
			// Show prints the page text indented by two spaces, each line on its own.
			Assert.Contains("\n  Please enter a code.\n", GameHost.Commands.Show());
		}

		// the invite screen of the other tab: the player's code, once shown, and the invited count
		string InviteCode(out string invited)
		{
			string panel = Holder + "MenuHolder/Tab08/Invite/";
			mFixture.Tap("BB/mMainScreen/Menu/buttonOther");
			mFixture.Tap(Holder + "_Other/Invite");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(panel + "mLabelInviteCode"), 300));
			invited = GameHost.Commands.Find(panel + "mLabelInvitedNum").GetComponent<UILabel>().text;
			return GameHost.Commands.Find(panel + "mLabelInviteCode").GetComponent<UILabel>().text;
		}

		// the device's app opened from the address: the service's answer after the title tap
		string OpenedFrom(string address)
		{
			mFixture.Host.Run("url " + address);
			mFixture.Restart();
			mFixture.Boot();
			mFixture.Tap("Boot/titleRoot/TitleButton");
			return mFixture.DialogText();
		}

		[Fact]
		public void AFriendOpeningTheInviteAddressIsAcceptedOnceAndBothAreRewarded()
		{
			GameServer.Account inviter = mFixture.BootToMain("Inviter");
			// The inviter's data path is kept so the inviter's device can be started again after
			// the friend's.
			string device = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
			string invited;
			string code = InviteCode(out invited);
			// The code has 8 characters, and "0 / 10" is the invited count against its limit.
			Assert.Equal(8, code.Length);
			Assert.Equal("0 / 10", invited);
			mFixture.Tap(Holder + "MenuHolder/Tab08/Invite/BtnCopy");
			Assert.Equal(code, CopyClipBoardPlugin.Text);
			// The printed address is escaped, so it is unescaped before the search.
			string line = Uri.UnescapeDataString(Printed(() => mFixture.Tap(Holder + "MenuHolder/Tab08/Invite/BtnLine")));
			Assert.Contains("OpenURL: http://line.me/R/msg/text/?", line);
			Assert.Contains("cid=INV01&code=" + code, line);

			GameServer.Account friend = mFixture.BootToMain("Invitee");
			// A wrong code is refused. The right code is accepted once, and the same code a second
			// time is refused.
			Assert.Equal("認証に失敗しました。", OpenedFrom("squads.atom://invite?cid=INV01&code=ZZZZ2222"));
			Assert.StartsWith("招待コード " + code + " を受け付けました。", OpenedFrom("squads.atom://invite?cid=INV01&code=" + code));
			Assert.Equal("既に招待コードを入力済みです。", OpenedFrom("squads.atom://invite?cid=INV01&code=" + code));
			Assert.Single(friend.Presents, p => p.Message == "Invited by Inviter");

			// the inviter's app started again: the same code, one friend counted and rewarded
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", device);
			mFixture.Restart();
			mFixture.Boot();
			mFixture.Tap("Boot/titleRoot/TitleButton");
			Assert.True(GameFixture.RunUntil(mFixture.ReportDone, 6000), "no main screen");
			Assert.Equal(code, InviteCode(out invited));
			Assert.Equal("1 / 10", invited);
			GameServer.Account.Present present = Assert.Single(inviter.Presents, p => p.Message == "Your friend Invitee joined");
			// The inviter's present for one joined friend has a count of 3.
			Assert.Equal(3, present.Count);
		}
	}
}
