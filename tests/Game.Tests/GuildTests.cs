using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// the guild screens, the guild board and the user board, played through the host's taps against the server stand-in
	[Collection("Game")]
	public class GuildTests
	{
		readonly GameFixture mFixture;

		public GuildTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		const string HOLDER = "BB/mMainScreen/PanelHolderPrefab(Clone)/";
		/// <summary>
		/// Counts up across tests so every player gets a new name; NewPlayer's lookup and Row rely
		/// on that.
		/// </summary>
		static int sPlayers;

		// a new player on the main screen
		GameServer.Account LoggedIn()
		{
			return mFixture.BootToMain("Guild" + (++sPlayers));
		}

		void Tap(string path)
		{
			mFixture.Tap(path);
		}

		void Type(string path, string text)
		{
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(path), 600), "not shown: " + path);
			Assert.True(mFixture.Host.Type(path, text));
		}

		static string Text(string path)
		{
			// The object must be shown; a missing one throws here.
			return GameHost.Commands.Find(path).GetComponent<UILabel>().text;
		}

		void Press(int id, int button)
		{
			// Waits for the dialog with this id, since another dialog may be showing before it. On
			// failure the message names the id that is showing.
			Assert.True(GameFixture.RunUntil(() => CommonDialog.GetInstance().IsShow() && CommonDialog.GetInstance().getID() == id, 600), "dialog " + id + " (showing " + CommonDialog.GetInstance().getID() + ")");
			Tap("CommonDialog/Button" + button);
		}

		// the link of the open web page with that text, followed as "web N" does
		void WebLink(string text)
		{
			Assert.True(GameFixture.RunUntil(() => NativeWebView.Current != null && !NativeWebView.Current.IsLoading && NativeWebView.Current.Links.Exists(l => l.text == text), 600),
				"no link " + text + (NativeWebView.Current == null ? "" : " in " + string.Join(", ", NativeWebView.Current.Links.Select(l => l.text))));
			// The index is taken from the same link list the wait checked.
			Assert.True(mFixture.Host.Web(NativeWebView.Current.Links.FindIndex(l => l.text == text)));
		}

		// the guild top, from the menu tab
		void GuildTop()
		{
			Tap("BB/mMainScreen/Menu/buttonMenu");
			Tap(HOLDER + "_Menu/Guild");
		}

		const string CREATE = HOLDER + "_GuildCreate/GuildCreate/";

		// a guild made on the top page's form: a typed name, the activity from the pull-down, the confirmation
		void CreateGuild(string name)
		{
			GuildTop();
			WebLink("Create a guild");
			Type(CREATE + "nameInput", name);
			Tap(CREATE + "ActiveButton");
			Tap("PullDownDialog/Item2");
			Tap(CREATE + "decideButton");
			// The first dialog after decide shows the entered name and is confirmed with its
			// second button. The dialog after it is closed with its first button.
			Press(64, 1);
			Press(65, 0);
		}

		// a guild created with a typed name and a pulled-down activity; an empty name leaves the decide button off
		[Fact]
		public void AGuildIsCreatedWithATypedNameAndAnActivity()
		{
			GameServer.Account me = LoggedIn();
			GuildTop();
			WebLink("Create a guild");
			// A blank name counts toward the length (2 of 12) but keeps decide off.
			Type(CREATE + "nameInput", "  ");
			Assert.False(mFixture.Host.Click(CREATE + "decideButton"));
			Assert.Equal("2/12", Text(CREATE + "nameLengthLabel"));
			Type(CREATE + "nameInput", "Night Owls");
			Tap(CREATE + "ActiveButton");
			Tap("PullDownDialog/Item2");
			// Pull-down item 2 shows as this label and reaches the server as active state 2.
			Assert.Equal("ふつう", Text(CREATE + "activeLabel"));
			Tap(CREATE + "decideButton");
			Assert.Contains("Name: Night Owls", Text("CommonDialog/Contents"));
			Press(64, 1);
			Press(65, 0);
			Assert.Equal("Night Owls", GameContext.instance.mPlayerData.GuildName);
			GameServer.GameServer.Guild guild = mFixture.Server.GuildOf(me.PublicId);
			Assert.Equal("Night Owls", guild.Name);
			Assert.Equal(2, guild.ActiveState);
			// This comment reaches the server without being typed.
			Assert.Equal("連合始めました。よろしくお願いします。", guild.Comment);
			Assert.Equal(me.PublicId, guild.Head);
			// the top page now offers the guild's own screens
			WebLink("Guild board");
			Assert.Equal(PanelState._Stat._GuildBoard, GameContext.instance.getMainScreenScript().mPanelHolderScript.getCurrentState());
		}

		const string SEARCH = HOLDER + "_RespectGuildSearch/GuildSearch/";
		const string ROW = SEARCH + "guildPanelRoot/GuildPanel(Clone)";

		// guilds found by a typed name and a pulled-down activity; a row's respect, and a tap on a row opens its plate
		[Fact]
		public void AGuildIsFoundByNameAndRespectedFromItsRow()
		{
			GameServer.Account me = LoggedIn();
			GuildTop();
			WebLink("Search guilds");
			// a random list first
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(ROW + "#1")));
			Type(SEARCH + "inputGuildNameLabel", "iron");
			Tap(SEARCH + "inputGuildActiveStateLabel");
			Tap("PullDownDialog/Item3");
			Tap(SEARCH + "searchButton");
			// The result label repeats the searched name and activity on two lines.
			Assert.True(GameFixture.RunUntil(() => Text(SEARCH + "resultLabel") == "iron\nバリバリ"));
			Assert.Equal("Iron Fists", Text(ROW + "/guildNameLabel"));
			Assert.Equal("Kenji", Text(ROW + "/guildHeadNameLabel"));
			// The search leaves a single row.
			Assert.False(GameFixture.Shown(ROW + "#1"));
			Tap(ROW + "/respectButton");
			Press(66, 1);
			Press(67, 0);
			// The guild is already on the server before the test; only its id is recorded as
			// respected.
			Assert.Equal(new[] { mFixture.Server.GuildOf("900000001").Id }, me.RespectedGuilds);
			Assert.Equal(1, GameContext.instance.mPlayerData.GuildRespectNum);
			Tap(ROW);
			Assert.True(GameFixture.RunUntil(() => GuildProfile.GetInstance().IsShow()));
			Assert.Equal("Iron Fists", Text("GuildProfile/guildNameLabel"));
		}

		// the plate of a guild from the top page: respect with the text of its state, a campaign of GP, and its close
		[Fact]
		public void TheGuildPlateRespectsCampaignsAndCloses()
		{
			GameServer.Account me = LoggedIn();
			mFixture.Server.AddMoney(me, 5000);
			GuildTop();
			WebLink("Guild: Lazy Cats");
			Assert.True(GameFixture.RunUntil(() => GuildProfile.GetInstance().IsShow()));
			Assert.Equal("Pay respect", Text("GuildProfile/respectLabel"));
			Tap("GuildProfile/respectButton");
			Press(66, 1);
			Press(67, 0);
			Assert.Equal("End respect", Text("GuildProfile/respectLabel"));
			GameServer.GameServer.Guild cats = mFixture.Server.GuildOf("900000003");
			Assert.Contains(cats.Id, me.RespectedGuilds);
			int gp = cats.Gp;
			Tap("GuildProfile/campaButton");
			// The first button of both campaign dialogs spends GP and adds 1000 to the guild.
			Press(153, 0);
			Press(154, 0);
			Assert.Equal(gp + 1000, cats.Gp);
			Tap("GuildProfile/visibleRoot/CloseButton");
			// Closing the plate returns to the web page it was opened from.
			Assert.True(GameFixture.RunUntil(() => !GuildProfile.GetInstance().IsShow() && NativeWebView.Current != null && NativeWebView.Current.Visible));
		}

		// a player with less GP than the smallest campaign leaves the campaign dialog by its close and by the back key
		[Fact]
		public void APlayerShortOfGpLeavesTheCampaignDialog()
		{
			// AddMoney with the difference sets the balance to exactly 500.
			mFixture.BootToMain("Guild" + (++sPlayers), a => mFixture.Server.AddMoney(a, 500 - mFixture.Server.MoneyOf(a)));
			GuildTop();
			WebLink("Guild: Lazy Cats");
			Assert.True(GameFixture.RunUntil(() => GuildProfile.GetInstance().IsShow()));
			Tap("GuildProfile/campaButton");
			// The third button leaves without another dialog.
			Press(153, 2);
			Assert.False(CommonDialog.IsShowDialog());
			Tap("GuildProfile/campaButton");
			Assert.True(GameFixture.RunUntil(() => CommonDialog.IsShowDialog(), 300));
			// The back key must close the dialog just as well.
			mFixture.Host.Back();
			Assert.False(CommonDialog.IsShowDialog());
		}

		// this device started again, through the login report into the main screen
		void Resume(string device)
		{
			// The device path is set before Restart, which keeps it, so that device's saved data
			// is read.
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", device);
			mFixture.Restart();
			mFixture.Boot();
			Tap("Boot/titleRoot/TitleButton");
			Assert.True(GameFixture.RunUntil(mFixture.ReportDone, 6000), "no main screen");
		}

		// the path of the shown row of a list whose label has the text
		static string Row(string rows, string label, string text)
		{
			// Rows are looked up as #0, #1 and so on, and the scan stops at the first one not
			// shown.
			for (int i = 0; GameFixture.Shown(rows + "#" + i); i++)
			{
				if (Text(rows + "#" + i + "/" + label) == text)
				{
					return rows + "#" + i;
				}
			}
			Assert.Fail("no row " + text + " in " + rows);
			// Not reached; Assert.Fail throws.
			return null;
		}

		const string INVITE = HOLDER + "_GuildMemberInvitation/GuildMemberInvitation/";
		const string CONFIRM = HOLDER + "_GuildMemberInvitationConfirm/GuildMemberInvitationConfirm/";
		const string HISTORY = HOLDER + "_GuildMemberInvitationHistory/GuildMemberInvitationHistory/";

		// the head invites two players and takes one invitation back; the other, on their own device, joins from the top page
		[Fact]
		public void AnInvitedPlayerJoinsFromAnotherDevice()
		{
			GameServer.Account other = LoggedIn();
			GameServer.Account friend = LoggedIn();
			// Taken now, before the next LoggedIn gives the head a new device.
			string friendDevice = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
			GameServer.Account head = LoggedIn();
			CreateGuild("Two Hands");
			WebLink("Invite members");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(INVITE + "panel_offset/InvitationPanel(Clone)")));
			Tap(Row(INVITE + "panel_offset/InvitationPanel(Clone)", "nameLabel", friend.Name) + "/CheckButton");
			Tap(Row(INVITE + "panel_offset/InvitationPanel(Clone)", "nameLabel", other.Name) + "/CheckButton");
			Tap(INVITE + "invtationButton");
			Type(CONFIRM + "commentInput", "Join us");
			Tap(CONFIRM + "decideButton");
			Press(44, 1);
			Press(45, 0);
			GameServer.GameServer.Guild guild = mFixture.Server.GuildOf(head.PublicId);
			Assert.Equal("Join us", guild.Invites[friend.PublicId].Message);
			Tap(INVITE + "historyButton");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(HISTORY + "history_list_root/HistoryPanel(Clone)#1")));
			// History rows show the name with a "[u]" prefix.
			Tap(Row(HISTORY + "history_list_root/HistoryPanel(Clone)", "nameLabel", "[u]" + other.Name) + "/CancelButton");
			Press(46, 1);
			// The cancel has no result dialog to close, so the server is waited on instead.
			Assert.True(GameFixture.RunUntil(() => guild.Invites.Count == 1));

			Resume(friendDevice);
			GuildTop();
			WebLink("Join Two Hands");
			WebLink("Refresh");
			Assert.True(GameFixture.RunUntil(() => GameContext.instance.mPlayerData.GuildName == "Two Hands"));
			Assert.Equal(2, GameContext.instance.mPlayerData.GuildMemberNum);
			// Members are listed head first, then the friend who joined, and the used invite is
			// gone.
			Assert.Equal(new[] { head.PublicId, friend.PublicId }, guild.Members);
			Assert.Empty(guild.Invites);
		}

		// the head renames the guild from the top page's settings
		[Fact]
		public void TheHeadRenamesTheGuildInItsSettings()
		{
			GameServer.Account head = LoggedIn();
			CreateGuild("Old Name");
			WebLink("Guild settings");
			const string RESET = HOLDER + "_GuildResetting/GuildResetting/";
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(RESET + "nameLabel") && Text(RESET + "nameLabel") == "Old Name"));
			Type(RESET + "nameInput", "New Name");
			Tap(RESET + "decideButton");
			Press(1024, 1);
			Press(1025, 0);
			Assert.Equal("New Name", GameContext.instance.mPlayerData.GuildName);
			Assert.Equal("New Name", mFixture.Server.GuildOf(head.PublicId).Name);
			// the activity pulled down at its creation is sent back unchanged
			Assert.Equal(2, mFixture.Server.GuildOf(head.PublicId).ActiveState);
		}

		const string BOARD = HOLDER + "_GuildBoard/GuildBoard/";
		const string POST = BOARD + "guildBoardPanelRoot/BoardPanel(Clone)";

		void Post(string text)
		{
			// Posting waits until the update button is enabled.
			Assert.True(GameFixture.RunUntil(() => GameHost.Commands.Find(BOARD + "guildBoardUpdateButton").GetComponent<UIImageButton>().isEnabled));
			Type(BOARD + "GuildBoardCommentInput", text);
			Tap(BOARD + "guildBoardWriteButton");
		}

		// two members post on the guild board, each from their own device, see both posts, and one deletes their own
		[Fact]
		public void TwoMembersPostOnTheGuildBoard()
		{
			GameServer.Account friend = LoggedIn();
			string friendDevice = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
			GameServer.Account head = LoggedIn();
			CreateGuild("Posters");
			GameServer.GameServer.Guild guild = mFixture.Server.GuildOf(head.PublicId);
			// The friend is made a member on the server directly, without an invitation.
			guild.Members.Add(friend.PublicId);
			WebLink("Guild board");
			Post("Raid at nine");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(POST) && Text(POST + "/commentLabel") == "Raid at nine"));

			Resume(friendDevice);
			GuildTop();
			WebLink("Guild board");
			Post("I will be there");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(POST + "#1")));
			string mine = Row(POST, "commentLabel", "I will be there");
			string theirs = Row(POST, "commentLabel", "Raid at nine");
			Assert.Equal(head.Name, Text(theirs + "/nameLabel"));
			// Only the writer's own posts offer a delete button.
			Assert.False(GameFixture.Shown(theirs + "/buttonRoot/DeleteButton"));
			Tap(mine + "/buttonRoot/DeleteButton");
			Press(38, 1);
			Press(39, 0);
			Assert.True(GameFixture.RunUntil(() => !GameFixture.Shown(POST + "#1")));
			Assert.Equal("Raid at nine", Text(POST + "/commentLabel"));
			// The server keeps only the remaining post.
			Assert.Equal(new[] { "Raid at nine" }, guild.Board.Select(m => m.Message));
		}

		[Fact]
		public void TheProfileLeadsToTheGuildsThePlayerRespects()
		{
			GameServer.GameServer.Guild guild = mFixture.Server.GuildById(1);
			// The respect is recorded on the account before the login reads it.
			mFixture.BootToMain("Guild" + (++sPlayers), a => a.RespectedGuilds.Add(guild.Id));
			Tap("BB/mMainScreen/Menu/buttonMenu");
			Tap(HOLDER + "_Menu/Profile");
			Tap(HOLDER + "MenuHolder/Tab05/UserProfile/BtnRespect");
			string row = HOLDER + "MenuHolder/Tab03/RespectListPanel/RespectListScript/GuildPanel0/guildNameLabel";
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(row) && Text(row) == guild.Name, 600));
		}

		const string USER_BOARD = HOLDER + "SubHolder/UserBoardHolder/UserBoardPanel/UserBoardController/";

		// the user board, from the menu tab
		void UserBoard()
		{
			Tap("BB/mMainScreen/Menu/buttonMenu");
			Tap(HOLDER + "_Menu/UserBoard");
		}

		// a new thread's Go, greyed while the title and the text are empty: a tap on it leaves the player on the form
		[Fact]
		public void AGreyedGoButtonDoesNothing()
		{
			LoggedIn();
			UserBoard();
			Tap(USER_BOARD + "mPanelThreadList/BtnCreate");
			// A couple of frames let the form open before the tap.
			PlayerLoop.RunFrames(2);
			Tap(USER_BOARD + "mPanelThreadCreate/mBtnGo");
			// Thirty frames give the confirmation panel time to appear if the tap did anything.
			PlayerLoop.RunFrames(30);
			Assert.True(GameFixture.Shown(USER_BOARD + "mPanelThreadCreate/mInputTitle"));
			Assert.False(GameFixture.Shown(USER_BOARD + "mPanelThreadCreateConfirm"));
		}

		// a thread made after the rules are accepted (an empty text gets the code's answer), a comment on it, both seen from another device
		[Fact]
		public void AUserBoardThreadAndItsCommentAreSeenFromAnotherDevice()
		{
			LoggedIn();
			string readerDevice = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
			GameServer.Account writer = LoggedIn();
			UserBoard();
			Tap(USER_BOARD + "mPanelThreadList/BtnCreate");
			Type(USER_BOARD + "mPanelThreadCreate/mInputTitle", "Best deck?");
			// A body of one space passes the form's Go but is refused on sending, with the input
			// error.
			Type(USER_BOARD + "mPanelThreadCreate/mInputBody", " ");
			Tap(USER_BOARD + "mPanelThreadCreate/mBtnGo");
			Assert.Equal("Best deck?", Text(USER_BOARD + "mPanelThreadCreateConfirm/mLabelTitle"));
			// the rules are read and accepted once, on their web page
			Tap(USER_BOARD + "mPanelThreadCreateConfirm/BtnPolicy");
			WebLink("Accept");
			WebLink("Close");
			// Accepting on the web page is recorded on the server for the writer.
			Assert.True(writer.BoardAgreed);
			Tap(USER_BOARD + "mPanelThreadCreateConfirm/BtnGo");
			Press(CommonDialogMsg.MSG_USERBOARD_INPUT_ERR1, 0);
			Tap(USER_BOARD + "mPanelThreadCreateConfirm/BtnModify");
			Type(USER_BOARD + "mPanelThreadCreate/mInputBody", "Post yours");
			Tap(USER_BOARD + "mPanelThreadCreate/mBtnGo");
			Tap(USER_BOARD + "mPanelThreadCreateConfirm/BtnGo");
			Press(CommonDialogMsg.MSG_USERBOARD_THREAD_SENDOK, 0);
			Assert.Equal("Best deck?", Text(USER_BOARD + "mPanelThreadDetail/mLabelTitle"));
			Tap(USER_BOARD + "mPanelThreadDetail/BtnPost");
			Type(USER_BOARD + "mPanelCommentPost/mInputMessage", "Three tigers");
			Tap(USER_BOARD + "mPanelCommentPost/mBtnGo");
			Tap(USER_BOARD + "mPanelCommentPostConfirm/BtnGo");
			Press(CommonDialogMsg.MSG_USERBOARD_COMMENT_SENDOK, 0);

			Resume(readerDevice);
			UserBoard();
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(USER_BOARD + "mPanelThreadList/mListArea/ThreadPanel(Clone)")));
			// The list's title carries the comment count in parentheses.
			string row = Row(USER_BOARD + "mPanelThreadList/mListArea/ThreadPanel(Clone)", "mLabelTitle", "Best deck? (1)");
			Tap(row);
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(USER_BOARD + "mPanelThreadDetail/mListArea/MessagePanel(Clone)")));
			Assert.Equal("Three tigers", Text(USER_BOARD + "mPanelThreadDetail/mListArea/MessagePanel(Clone)/mLabelMessage"));
			Assert.Equal("Post yours", Text(USER_BOARD + "mPanelThreadDetail/mLabelDescription"));
			// back to the menu tab
			Tap("BB/mMainScreen/mFrontTopPanel/TabHolder/RevButton");
			Tap("BB/mMainScreen/mFrontTopPanel/TabHolder/RevButton");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(HOLDER + "_Menu/UserBoard")));
			Assert.False(GameFixture.Shown("BB/mMainScreen/mFrontTopPanel/TabHolder"));
		}
	}
}
