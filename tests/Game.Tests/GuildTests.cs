using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UserBoard;
using Xunit;

namespace Game.Tests
{
	// issue 10: the guild screens, the guild board and the user board against the server stand-in
	[Collection("Game")]
	public class GuildTests
	{
		readonly GameFixture mFixture;

		public GuildTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		static int sPlayers;
		GameServer.Account mMe;

		// a new player on the main screen
		PanelHolderScript LoggedIn()
		{
			mMe = mFixture.BootToMain("Guild" + (++sPlayers));
			return GameContext.instance.getMainScreenScript().mPanelHolderScript;
		}

		GameServer.Account Me
		{
			get { return mMe; }
		}

		static T Shown<T>(PanelHolderScript holder, PanelState._Stat stat) where T : Component
		{
			Assert.True(holder.jumpPanel(stat));
			PlayerLoop.RunFrames(2);
			return holder.GetComponentInChildren<T>();
		}

		static void WaitDialog(int id)
		{
			Assert.True(GameFixture.RunUntil(() => CommonDialog.GetInstance().IsShow() && CommonDialog.GetInstance().getID() == id, 600), "dialog " + id + " (showing " + CommonDialog.GetInstance().getID() + ")");
		}

		static void Press(int id, int button)
		{
			WaitDialog(id);
			CommonDialog.GetInstance().OnButton(button);
			PlayerLoop.RunFrames(3);
		}

		static void WebLink(string text)
		{
			Assert.True(GameFixture.RunUntil(() => NativeWebView.Current != null && !NativeWebView.Current.IsLoading && NativeWebView.Current.Links.Count > 0, 600));
			int n = NativeWebView.Current.Links.FindIndex(l => l.text == text);
			Assert.True(n >= 0, "no link " + text + " in " + string.Join(", ", NativeWebView.Current.Links.Select(l => l.text)));
			NativeWebView.Current.Follow(n);
			PlayerLoop.RunFrames(3);
		}

		// the guild a player makes: the top page's link, a name and a pull-down choice, the confirmation, and the server's guild
		GuildCreate CreateGuild(PanelHolderScript holder, string name)
		{
			Shown<GuildTop>(holder, PanelState._Stat._Guild);
			WebLink("Create a guild");
			Assert.Equal(PanelState._Stat._GuildCreate, holder.getCurrentState());
			GuildCreate create = holder.GetComponentInChildren<GuildCreate>();
			create.nameLabel.text = name;
			create.GuildActiveClick();
			UICamera.Click(PullDownDialog._instance.transform.Find("Item2").gameObject);
			create.GuildCreateButtonClick();
			return create;
		}

		[Fact]
		public void GuildTopCreatesAGuild()
		{
			PanelHolderScript holder = LoggedIn();
			CreateGuild(holder, "Night Owls");
			Press(64, 1);
			Press(65, 0);
			Assert.Equal("Night Owls", GameContext.instance.mPlayerData.GuildName);
			Assert.Equal("ふつう", GameContext.instance.mPlayerData.GuildActiveStateStr);
			Assert.Equal(PanelState._Stat._Guild, holder.getCurrentState());
			GameServer.GameServer.Guild guild = mFixture.Server.GuildOf(Me.PublicId);
			Assert.Equal(2, guild.ActiveState);
			Assert.Equal(Me.PublicId, guild.Head);
			// the top page now offers the guild's own screens
			WebLink("Guild board");
			Assert.Equal(PanelState._Stat._GuildBoard, holder.getCurrentState());
		}

		[Fact]
		public void GuildCreateWithoutANameIsRefused()
		{
			PanelHolderScript holder = LoggedIn();
			CreateGuild(holder, "  ");
			Press(94, 0);
			WaitDialog(98);
			Assert.Null(mFixture.Server.GuildOf(Me.PublicId));
			Assert.False(GameContext.instance.mPlayerData.BelongGuld);
		}

		[Fact]
		public void GuildSearchRespectsAGuildAndTheProfileEndsIt()
		{
			PanelHolderScript holder = LoggedIn();
			GuildSearch search = Shown<GuildSearch>(holder, PanelState._Stat._RespectGuildSearch);
			Assert.True(GameFixture.RunUntil(() => search.guildPanelRoot.GetComponentsInChildren<GuildPanelScript>().Length >= 2));
			GuildPanelScript first = search.guildPanelRoot.GetComponentsInChildren<GuildPanelScript>().First(p => p.guildNameLabel.text == "Iron Fists");
			Assert.Equal("Iron Fists", first.guildNameLabel.text);
			Assert.Equal("Silver", first.rankNameLabel.text);
			Assert.Equal("Kenji", first.guildHeadNameLabel.text);
			first.RespectButtonClick();
			Press(66, 1);
			WaitDialog(67);
			Assert.Equal(1, GameContext.instance.mPlayerData.GuildRespectNum);
			int team = mFixture.Server.GuildOf("900000001").Id;
			Assert.Contains(team, Me.RespectedGuilds);
			CommonDialog.GetInstance().OnButton(0);

			// the profile plate of the same guild offers to end the respect
			GuildProfile.GetInstance().Show(team.ToString());
			Assert.True(GameFixture.RunUntil(() => GuildProfile.GetInstance().IsShow()));
			Assert.Equal("Iron Fists", GuildProfile.GetInstance().guildNameLabel.text);
			Assert.Equal("1人にリスペクトされています。", GuildProfile.GetInstance().guildFollwerNumLabel.text);
			GuildProfile.GetInstance().RespectButtonClick();
			Press(68, 1);
			WaitDialog(69);
			Assert.Empty(Me.RespectedGuilds);
			Assert.Equal(0, GameContext.instance.mPlayerData.GuildRespectNum);
		}

		[Fact]
		public void RespectingAGuildRespectedMeanwhileIsRefused()
		{
			LoggedIn();
			int team = mFixture.Server.GuildOf("900000003").Id;
			GuildProfile.GetInstance().Show(team.ToString());
			Assert.True(GameFixture.RunUntil(() => GuildProfile.GetInstance().IsShow()));
			// respected from another screen while the plate was open: the server answers err 31 (already)
			Me.RespectedGuilds.Add(team);
			GuildProfile.GetInstance().RespectButtonClick();
			Press(66, 1);
			WaitDialog(105);
			Assert.Single(Me.RespectedGuilds);
		}

		[Fact]
		public void RespectListShowsAndRemovesRespectedGuilds()
		{
			LoggedIn();
			Me.RespectedGuilds.Add(mFixture.Server.GuildOf("900000003").Id);
			GameObject go = UnityEngine.Object.Instantiate(Resources.Load(GameHost.Prefabs.RESPECT_LIST)) as GameObject;
			RespectListScript list = go.GetComponentInChildren<RespectListScript>();
			Assert.True(GameFixture.RunUntil(() => GameContext.instance.mPlayerData.GuildRespectNum == 1 && list.guild_datas.Length > 0 && list.guild_datas[0].guildNameLabel.text == "Lazy Cats"));
			list.guild_datas[0].RespectButtonClick();
			PlayerLoop.RunFrames(2);
			CommonDialog.GetInstance().OnButton(1);
			Assert.True(GameFixture.RunUntil(() => GameContext.instance.mPlayerData.GuildRespectNum == 0));
			Assert.Empty(Me.RespectedGuilds);
		}

		[Fact]
		public void GuildInvitesPlayersAndCancelsAnInvitation()
		{
			PanelHolderScript holder = LoggedIn();
			CreateGuild(holder, "Inviters");
			Press(64, 1);
			Press(65, 0);
			GuildMemberInvitation inv = Shown<GuildMemberInvitation>(holder, PanelState._Stat._GuildMemberInvitation);
			Assert.True(GameFixture.RunUntil(() => inv.panel_offset.GetComponentsInChildren<GuildMemberInvitationPanel>().Length > 0));
			GuildMemberInvitationPanel[] rows = inv.panel_offset.GetComponentsInChildren<GuildMemberInvitationPanel>();
			// players in a guild are not offered
			Assert.DoesNotContain(rows, r => r.Data.Name == "Kenji");
			GuildMemberInvitationPanel chosen = rows.First();
			chosen.InvCheckButton();
			inv.InvitationClick();
			PlayerLoop.RunFrames(2);
			Assert.Equal(PanelState._Stat._GuildMemberInvitationConfirm, holder.getCurrentState());
			GuildMemberInvitationConfirm confirm = holder.GetComponentInChildren<GuildMemberInvitationConfirm>();
			confirm.commentLabel.text = "Join us";
			confirm.InvClick();
			Press(44, 1);
			Press(45, 0);
			GameServer.GameServer.Guild guild = mFixture.Server.GuildOf(Me.PublicId);
			Assert.Equal("Join us", guild.Invites[chosen.Data.PublicId].Message);

			GuildMemberInvitationHistory history = Shown<GuildMemberInvitationHistory>(holder, PanelState._Stat._GuildMemberInvitationHistory);
			Assert.True(GameFixture.RunUntil(() => history.history_list_root.GetComponentsInChildren<GuildMemberInvitationHistoryPanel>().Length == 1));
			history.history_list_root.GetComponentInChildren<GuildMemberInvitationHistoryPanel>().CancelClick();
			Press(46, 1);
			Assert.True(GameFixture.RunUntil(() => guild.Invites.Count == 0));
		}

		[Fact]
		public void GuildResettingRenamesTheGuild()
		{
			PanelHolderScript holder = LoggedIn();
			CreateGuild(holder, "Old Name");
			Press(64, 1);
			Press(65, 0);
			GuildResetting reset = Shown<GuildResetting>(holder, PanelState._Stat._GuildResetting);
			Assert.Equal("Old Name", reset.nameLabel.text);
			reset.nameLabel.text = "New Name";
			reset.GuildResettingButtonClick();
			Press(1024, 1);
			WaitDialog(1025);
			Assert.Equal("New Name", GameContext.instance.mPlayerData.GuildName);
			Assert.Equal("New Name", mFixture.Server.GuildOf(Me.PublicId).Name);
		}

		[Fact]
		public void GuildBoardPostsListsAndDeletes()
		{
			PanelHolderScript holder = LoggedIn();
			CreateGuild(holder, "Posters");
			Press(64, 1);
			Press(65, 0);
			GuildBoard board = Shown<GuildBoard>(holder, PanelState._Stat._GuildBoard);
			Assert.True(GameFixture.RunUntil(() => board.guildBoardUpdateButton.isEnabled));
			board.guildBoardComment.text = "Raid at nine";
			board.BoardWriteClick();
			Assert.True(GameFixture.RunUntil(() => board.guildBoardPanelRoot.GetComponentsInChildren<GuildBoardPanelScript>().Length == 1));
			GuildBoardPanelScript row = board.guildBoardPanelRoot.GetComponentInChildren<GuildBoardPanelScript>();
			Assert.Equal("Raid at nine", row.commentLabel.text);
			Assert.Single(mFixture.Server.GuildOf(Me.PublicId).Board);
			row.DeleteClick();
			Press(38, 1);
			WaitDialog(39);
			Assert.Empty(mFixture.Server.GuildOf(Me.PublicId).Board);
			Assert.Empty(board.guildBoardPanelRoot.GetComponentsInChildren<GuildBoardPanelScript>());
		}

		[Fact]
		public void GuildBoardRefusesAnNgWord()
		{
			PanelHolderScript holder = LoggedIn();
			CreateGuild(holder, "Quiet Ones");
			Press(64, 1);
			Press(65, 0);
			GuildBoard board = Shown<GuildBoard>(holder, PanelState._Stat._GuildBoard);
			Assert.True(GameFixture.RunUntil(() => board.guildBoardUpdateButton.isEnabled));
			board.guildBoardComment.text = "use a cheat";
			board.BoardWriteClick();
			WaitDialog(123);
			Assert.Empty(mFixture.Server.GuildOf(Me.PublicId).Board);
		}

		// the user board, from a screen of its own on the main screen: its tab bar and the grid's spacer stand there
		UserBoardController OpenUserBoard()
		{
			MainScreenScript screen = GameContext.instance.getMainScreenScript();
			if (screen.mUIGrid_bis == null)
			{
				screen.mUIGrid_bis = new GameObject("Grid").AddComponent<UIGrid_bis>();
				screen.mUIGrid_bis.transform.parent = screen.transform;
			}
			new GameObject("PanelSpacePrefab").transform.parent = screen.mUIGrid_bis.transform;
			if (screen.mFrontTopPanel == null)
			{
				screen.mFrontTopPanel = new GameObject("FrontTop").transform;
				screen.mFrontTopPanel.parent = screen.transform;
			}
			if (screen.mFrontTopPanel.Find("TabHolder") == null)
			{
				GameObject tabs = new GameObject("TabHolder");
				tabs.transform.parent = screen.mFrontTopPanel;
				tabs.AddComponent<UserBoardTabPanelScript>();
			}
			GameObject go = UnityEngine.Object.Instantiate(Resources.Load(GameHost.Prefabs.USER_BOARD)) as GameObject;
			go.transform.parent = screen.mPanelHolderScript.transform;
			PlayerLoop.RunFrames(2);
			return go.GetComponentInChildren<UserBoardController>();
		}

		[Fact]
		public void UserBoardThreadAndCommentAfterTheRules()
		{
			LoggedIn();
			UserBoardController board = OpenUserBoard();
			Assert.True(GameFixture.RunUntil(() => board.mPanelThreadList.mObjEmpty.activeSelf));
			board.ShowThreadCreate();
			PlayerLoop.RunFrames(30);
			board.mPanelThreadCreate.mInputTitle.value = "Best deck?";
			board.mPanelThreadCreate.mInputBody.value = "Post yours";
			board.mPanelThreadCreate.SendMessage("OnClickGo");
			PlayerLoop.RunFrames(30);
			// the rules are read and accepted once, on their web page
			board.mPanelThreadCreateConfirm.SendMessage("OnClickShowPolicy");
			WebLink("Accept");
			WebLink("Close");
			Assert.True(Me.BoardAgreed);
			board.mPanelThreadCreateConfirm.SendMessage("OnClickGo");
			Press(CommonDialogMsg.MSG_USERBOARD_THREAD_SENDOK, 0);
			PlayerLoop.RunFrames(30);
			Assert.Equal(UserBoardController.PANEL.THREAD_DETAIL, board.GetCurrentPanel());
			Assert.Equal("Best deck?", board.mPanelThreadDetail.mLabelTitle.text);

			board.mPanelThreadDetail.SendMessage("OnClickPost");
			PlayerLoop.RunFrames(30);
			board.mPanelCommentPost.mInputMessage.value = "Three tigers";
			board.mPanelCommentPost.SendMessage("OnClickGo");
			PlayerLoop.RunFrames(30);
			board.mPanelCommentPostConfirm.SendMessage("OnClickGo");
			Press(CommonDialogMsg.MSG_USERBOARD_COMMENT_SENDOK, 0);
			Assert.True(GameFixture.RunUntil(() => board.mPanelThreadDetail.mListArea.GetComponentsInChildren<MessagePanelComponent>().Length == 1));
			MessagePanelComponent comment = board.mPanelThreadDetail.mListArea.GetComponentInChildren<MessagePanelComponent>();
			Assert.Equal("Three tigers", comment.mLabelMessage.text);

			// the writer deletes their own comment
			comment.SendMessage("OnClickDelete");
			Press(38, 1);
			Press(39, 0);
			Assert.True(GameFixture.RunUntil(() => board.mPanelThreadDetail.mObjEmpty.activeSelf));
		}

		[Fact]
		public void UserBoardRefusesAnEmptyThread()
		{
			LoggedIn();
			Me.BoardAgreed = true;
			UserBoardController board = OpenUserBoard();
			board.ShowThreadCreateConfirm();
			PlayerLoop.RunFrames(30);
			board.mPanelThreadCreateConfirm.StartInit("Title", " ");
			board.mPanelThreadCreateConfirm.SendMessage("OnClickGo");
			WaitDialog(CommonDialogMsg.MSG_USERBOARD_INPUT_ERR1);
		}
	}
}
