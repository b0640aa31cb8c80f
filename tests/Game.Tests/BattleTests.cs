using System;
using MedalExchange;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// xUnit runs the tests of one collection one after another and hands them the same
	/// GameFixture. Server accounts, guilds and the running game therefore carry over between
	/// tests, so each test boots its own named player.
	/// </summary>
	[Collection("Game")]
	public class BattleTests
	{
		readonly GameFixture mFixture;

		public BattleTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		static T Shown<T>() where T : Component
		{
			T found = null;
			// RunUntil's second argument is a frame budget here and throughout. A false after 30
			// frames fails the test.
			Assert.True(GameFixture.RunUntil(() => (found = UnityEngine.Object.FindObjectOfType<T>()) != null, 30));
			return found;
		}

		static void Tap(Component panel, string button)
		{
			// The button path is relative to the panel's own transform.
			Assert.True(UICamera.Click(panel.transform.Find(button).gameObject));
		}

		// the opponent rows of a player list once the server's answer is laid out
		static BattlePlayerListVer103[] Rows(GameObject root, int count)
		{
			// The count alone is not enough: every row's name must be filled in as well, so
			// callers can read nameLabel at once.
			Assert.True(GameFixture.RunUntil(() => root.transform.childCount == count
				&& Array.TrueForAll(root.GetComponentsInChildren<BattlePlayerListVer103>(), r => r.nameLabel.text.Length > 0), 300));
			return root.GetComponentsInChildren<BattlePlayerListVer103>();
		}

		// the battle tab, the second opponent (a squad of three), the deck's start (a ticket spent); the squad shot down card by card; the win on the server, the result, back to the main screen
		[Fact]
		public void AVsBattleIsPlayedToItsResult()
		{
			GameServer.Account player = mFixture.BootToMain("Ken");
			// 230 points: the server's own Saki (150) and Goro (320, three cards) are offered first
			player.BattlePoint = 230;
			// Taken before the fight so that the win's money can be checked as a difference of
			// 200.
			int money = mFixture.Server.MoneyOf(player);
			mFixture.Tap("BB/mMainScreen/Menu/buttonBattle");
			Assert.True(GameFixture.RunUntil(() => GameContext.instance.mBattleSystemData != null, 300));
			Assert.Equal("5", Shown<BattleTopMenuControlVer103>().battleTiketNumLabel.text);
			mFixture.Tap(MENU + "PlayerSelectButton");
			BattlePlayerListVer103[] rows = Rows(Shown<BattleTopControlNormalVer103>().playerListRoot, 3);
			// At 230 points Goro sits at row 1. A player at 330 points gets him at row 0, as the
			// resume test shows.
			Assert.Equal("Goro", rows[1].nameLabel.text);
			Assert.True(UICamera.Click(rows[1].gameObject));
			Tap(Shown<BattleDeckSelectControl>(), "DecideButton");
			mFixture.Tap("GameContext/mDefaultScreen/TipsBGPrefab(Clone)");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown("BB/mGameScreen"), 600), "no game screen");
			PlayMakerFSM game = GameHost.Commands.Find("BB/mGameScreen").GetComponent<PlayMakerFSM>();
			Assert.True(GameFixture.RunUntil(() => game.Fsm.ActiveStateName == "VsEnemy", 600), "no stage: " + game.Fsm.ActiveStateName);
			// The start spends the ticket: the menu showed five, and now the server's (3, 5) count
			// and the client's BATTLE_TICKET count both read four.
			Assert.Equal(4, player.AssetCount(3, 5));
			Assert.Equal(4, GameContext.instance.GetAssetCount(Item.CountGroup.BATTLE_TICKET));
			Assert.True(Shoot(game, () => game.Fsm.ActiveStateName == "Result", 9000), "no result: " + game.Fsm.ActiveStateName);
			// won: the server's record of the fight, and the result shown from its answer
			GameServer.Account.BattleRecord fight = player.BattleHistory[player.BattleHistory.Count - 1];
			Assert.Equal(1, fight.Result);
			Assert.Equal("900000003", fight.OpponentId);
			int points = GameContext.instance.mBattleEndData.AddBattlePoint;
			Assert.Equal(50, points);
			// On the server 230 + 50 = 280 points. The win also gives three silver medals as (3,
			// 8) and 200 money.
			Assert.Equal(230 + points, player.BattlePoint);
			Assert.Equal(3, player.AssetCount(3, 8));
			Assert.Equal(money + 200, mFixture.Server.MoneyOf(player));
			string result = "BB/mGameScreen/QuestResultPrefab(Clone)/";
			// The labels are read only once the result's button FSM waits in ButtonWait.
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(result + "mButtonObj")
				&& GameHost.Commands.Find(result + "mButtonObj").transform.parent.GetComponent<PlayMakerFSM>().Fsm.ActiveStateName == "ButtonWait", 3000), "no result screen");
			Assert.Equal("VS Goro", GameHost.Commands.Find(result + "mLabelVS0").GetComponent<UILabel>().text);
			Assert.Equal("50 pt", GameHost.Commands.Find(result + "mLabelVS7").GetComponent<UILabel>().text);
			mFixture.Tap(result + "mButtonObj");
			Assert.True(GameFixture.RunUntil(() => GameHost.Commands.Find("BB").GetComponent<PlayMakerFSM>().Fsm.ActiveStateName == "MainScreen", 3000), "not back");
		}

		// a touch every 20 frames (or as often as asked) while the stage takes shots (the gun swings: each goes its own way), until the condition holds
		bool Shoot(PlayMakerFSM game, Func<bool> until, int frames, int every = 20)
		{
			int frame = 0;
			return GameFixture.RunUntil(() => {
				if (++frame % every == 0 && game.Fsm.ActiveStateName == "VsEnemy")
				{
					mFixture.Host.Touch(320, 300);
				}
				return until();
			}, frames);
		}

		// the battle tab, the opponent of the row, the deck's start: the game screen's FSM once the stage takes shots
		PlayMakerFSM StartFight(int row)
		{
			mFixture.Tap("BB/mMainScreen/Menu/buttonBattle");
			mFixture.Tap(MENU + "PlayerSelectButton");
			Assert.True(UICamera.Click(Rows(Shown<BattleTopControlNormalVer103>().playerListRoot, 3)[row].gameObject));
			Tap(Shown<BattleDeckSelectControl>(), "DecideButton");
			mFixture.Tap("GameContext/mDefaultScreen/TipsBGPrefab(Clone)");
			// Waits for VsEnemy, not just the screen, so the FSM returned is already taking shots.
			Assert.True(GameFixture.RunUntil(() => Fighting(), 600), "no fight");
			return GameHost.Commands.Find("BB/mGameScreen").GetComponent<PlayMakerFSM>();
		}

		const string RESULT = "BB/mGameScreen/QuestResultPrefab(Clone)/";

		// the battle points of the players these fights make: far from the server's own players that other fights pick by their points
		const int FAR = 2300;

		// the result's label once the result waits for its button
		static string ResultLabel(string path)
		{
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(RESULT + "mButtonObj")
				&& GameHost.Commands.Find(RESULT + "mButtonObj").transform.parent.GetComponent<PlayMakerFSM>().Fsm.ActiveStateName == "ButtonWait", 3000), "no result screen");
			return GameHost.Commands.Find(RESULT + path).GetComponent<UILabel>().text;
		}

		// the fifth win takes a Rookie past 100 points up a grade: the grade up shows its grade, a tap on it goes on to the result's button and back
		[Fact]
		public void AWinThatRaisesTheGradeGoesOnFromItsResult()
		{
			// Four wins already and 2300 points, past the Rookie's 100. This fight's win is the
			// fifth and lifts the grade to 2, which reads "Brawler".
			GameServer.Account player = mFixture.BootToMain("Gen", a => {
				a.BattlePoint = FAR;
				a.BattleWin = 4;
			});
			PlayMakerFSM game = StartFight(1);
			string gradeUp = "BB/mGameScreen/mEffectHolder/VSResultGradeUpPrefab(Clone)";
			Assert.True(Shoot(game, () => GameFixture.Shown(gradeUp), 9000), "no grade up: " + game.Fsm.ActiveStateName);
			Assert.Equal(2, player.BattleGrade);
			Assert.Equal("Brawler", GameHost.Commands.Find(gradeUp).GetComponent<QuestResultLevelUpScript>().mLabelRank.text);
			mFixture.Tap(gradeUp);
			// The plus is the full-width "＋", and an unchanged grade reads "Grade ±0". The texts
			// must match to the character.
			Assert.Equal("Grade ＋1", ResultLabel("mLabelVS2"));
			mFixture.Tap(RESULT + "mButtonObj");
			Assert.True(GameFixture.RunUntil(() => GameHost.Commands.Find("BB").GetComponent<PlayMakerFSM>().Fsm.ActiveStateName == "MainScreen", 3000), "not back");
		}

		// no shot at all: at 0:00 the fight ends as a time-up, lost on the server, its points taken off on the result
		[Fact]
		public void AFightLeftToRunOutOfTimeEndsAsATimeUp()
		{
			GameServer.Account player = mFixture.BootToMain("Koji", a => a.BattlePoint = FAR);
			PlayMakerFSM game = StartFight(1);
			// No touch at all. 19000 frames leave room for the fight's clock to run out.
			Assert.True(GameFixture.RunUntil(() => game.Fsm.ActiveStateName == "Result", 19000), "no end: " + game.Fsm.ActiveStateName);
			Assert.Equal(StageID.ClearState._BATTLE_TIME_OVER, GameContext.instance.mClearState);
			// Result 2 marks the fight lost on the server.
			Assert.Equal(2, player.BattleHistory[player.BattleHistory.Count - 1].Result);
			Assert.True(player.BattlePoint < FAR);
			// The label is the signed change with no plus sign: 2290 points after the loss would
			// read "-10 pt".
			Assert.Equal(player.BattlePoint - FAR + " pt", ResultLabel("mLabelVS6"));
		}

		// a normal fight won: no revenge or rescue mark, the grade unchanged, the points won, the player's and the opponent's power as the list showed it
		[Fact]
		public void TheResultShowsTheFightsOwnMarksPointsAndPowers()
		{
			GameServer.Account player = mFixture.BootToMain("Taka", a => a.BattlePoint = FAR);
			Assert.True(Shoot(StartFight(1), () => GameFixture.Shown(RESULT + "mButtonObj"), 9000), "no result");
			// A win reads the same way with no sign: 2350 points give "50 pt".
			Assert.Equal(player.BattlePoint - FAR + " pt", ResultLabel("mLabelVS6"));
			Assert.Equal("Grade ±0", ResultLabel("mLabelVS2"));
			Assert.False(GameFixture.Shown(RESULT + "mLavelVSrevenge"));
			Assert.False(GameFixture.Shown(RESULT + "mLavelVSresque"));
			Assert.Equal(GameContext.instance.mBattleOpponentData.PlayerData.TotalPower.ToString(), ResultLabel("mLabelVS11"));
			Assert.NotEqual("0", ResultLabel("mLabelVS10"));
		}

		// the tutorial's second stage played, then a VS battle before the tutorial's end: the battle's result is the only one, from the server's end
		[Fact]
		public void AVsBattleBeforeTheTutorialsEndShowsItsOwnResult()
		{
			// The account is set up before Restart and Boot, so the client starts at tutorial
			// index 2 with 10 points.
			GameServer.Account player = mFixture.NewPlayer("Nao");
			player.TutorialIndex = 2;
			player.BattlePoint = 10;
			mFixture.Restart();
			mFixture.Boot();
			mFixture.Tap("Boot/titleRoot/TitleButton");
			int frame = 0;
			// All three clicks are tried every 20 frames and their results are ignored. Whichever
			// of the tutorial's background, the touch and the result button is up at the time gets
			// the input.
			Assert.True(GameFixture.RunUntil(() => {
				TutorialGameScript tutorial = UnityEngine.Object.FindObjectOfType<TutorialGameScript>();
				if (++frame % 20 == 0 && tutorial != null)
				{
					mFixture.Host.Click("BB/mGameScreen/TutorialGame(Clone)/mBGCollisionObj");
					mFixture.Host.Touch(320, 300);
					mFixture.Host.Click("BB/mGameScreen/QuestResultPrefab(Clone)/mButtonObj");
				}
				return mFixture.ReportDone();
			}, 12000), "no main screen");
			// The battle below is fought before the tutorial is over.
			Assert.False(GameContext.instance.mPlayerData.TutorialEnd);
			mFixture.Tap("BB/mMainScreen/Menu/buttonBattle");
			mFixture.Tap(MENU + "PlayerSelectButton");
			Assert.True(UICamera.Click(Rows(Shown<BattleTopControlNormalVer103>().playerListRoot, 3)[0].gameObject));
			Tap(Shown<BattleDeckSelectControl>(), "DecideButton");
			mFixture.Tap("GameContext/mDefaultScreen/TipsBGPrefab(Clone)");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown("BB/mGameScreen"), 600), "no game screen");
			PlayMakerFSM game = GameHost.Commands.Find("BB/mGameScreen").GetComponent<PlayMakerFSM>();
			// frame carries on from the tutorial loop; only its remainder by 20 matters.
			Assert.True(GameFixture.RunUntil(() => {
				if (++frame % 20 == 0 && game.Fsm.ActiveStateName == "VsEnemy")
				{
					mFixture.Host.Touch(320, 300);
				}
				return game.Fsm.ActiveStateName == "Result" && GameHost.Commands.Find("BB/mGameScreen/QuestResultPrefab(Clone)/mButtonObj").transform.parent.GetComponent<PlayMakerFSM>().Fsm.ActiveStateName == "ButtonWait";
			}, 9000), "no result: " + game.Fsm.ActiveStateName);
			// Single: the tutorial stage's result must not still sit beside the battle's.
			Assert.Single(GameHost.Commands.Find("BB/mGameScreen").GetComponentsInChildren<QuestResultScript>());
			Assert.NotNull(GameContext.instance.mBattleEndData);
			// At 10 points, row 0 is Mika.
			Assert.Equal("VS Mika", GameHost.Commands.Find("BB/mGameScreen/QuestResultPrefab(Clone)/mLabelVS0").GetComponent<UILabel>().text);
		}

		[Fact]
		public void NoTicketLeftIsRefused()
		{
			GameServer.Account player = mFixture.BootToMain("Jiro");
			mFixture.Tap("BB/mMainScreen/Menu/buttonBattle");
			mFixture.Tap(MENU + "PlayerSelectButton");
			BattlePlayerListVer103[] rows = Rows(Shown<BattleTopControlNormalVer103>().playerListRoot, 3);
			Assert.True(UICamera.Click(rows[0].gameObject));
			BattleDeckSelectControl confirm = Shown<BattleDeckSelectControl>();
			// the tickets spent on another device: this one still shows five, the server refuses the start
			player.AddAsset(3, 5, -5, mFixture.Server.Master);
			Tap(confirm, "DecideButton");
			mFixture.Tap("GameContext/mDefaultScreen/TipsBGPrefab(Clone)");
			// the start refused: the scene's own network error
			Assert.True(GameFixture.RunUntil(() => CommonDialog.GetInstance().getID() == 158, 600));
			Assert.Equal("GameAccessErr", GameHost.Commands.Find("BB").GetComponent<PlayMakerFSM>().Fsm.ActiveStateName);
			// Nothing is spent, and no fight is left open on the server.
			Assert.Equal(0, player.AssetCount(3, 5));
			Assert.Null(player.CurrentFight);
		}

		// a defence lost: the opponent list's revenge button lists the one who won it, for a fight of its own
		[Fact]
		public void TheRevengeButtonListsTheDefenceLost()
		{
			GameServer.Account player = mFixture.BootToMain("Kenji");
			// Result 0 with Finished marks a defence lost. Its opponent "900000002" is listed as
			// Saki.
			player.BattleHistory.Add(new GameServer.Account.BattleRecord { Id = 9003, EndTime = DateTime.UtcNow, Result = 0, OpponentId = "900000002", Finished = true });
			mFixture.Tap("BB/mMainScreen/Menu/buttonBattle");
			mFixture.Tap(MENU + "PlayerSelectButton");
			Rows(Shown<BattleTopControlNormalVer103>().playerListRoot, 3);
			mFixture.Tap("BB/mMainScreen/PanelHolderPrefab(Clone)/_BattlePlayerSelect/BattleTopControlNormalVer103/RevengeButton");
			BattleTopControlRevengeVer103 revenge = Shown<BattleTopControlRevengeVer103>();
			BattlePlayerListVer103[] rows = Rows(revenge.playerListRoot, 1);
			Assert.Equal("Saki", rows[0].nameLabel.text);
			// The row jumps to the revenge stage select, not the normal one.
			Assert.Equal(PanelState._Stat._BattlePlayerRevengeStageSelect, rows[0].jump_button.mJumpStat);
		}

		// a guild mate's defence lost: the guild help list offers its opponent to the player of the same guild, and leads back to the normal list
		[Fact]
		public void TheGuildHelpButtonListsTheFightsAGuildMateLost()
		{
			GameServer.Account mate = mFixture.NewPlayer("Ryo");
			mate.BattleHistory.Add(new GameServer.Account.BattleRecord { Id = 9004, EndTime = DateTime.UtcNow, Result = 0, OpponentId = "900000002", Finished = true });
			// Guild 1 lives on the shared server, so the members added here are taken off in
			// finally, even when an assert fails.
			GameServer.GameServer.Guild guild = mFixture.Server.GuildById(1);
			guild.Members.Add(mate.PublicId);
			// The player joins the guild inside BootToMain's setup, before the client boots.
			GameServer.Account player = mFixture.BootToMain("Jun", a => guild.Members.Add(a.PublicId));
			try
			{
				mFixture.Tap("BB/mMainScreen/Menu/buttonBattle");
				mFixture.Tap(MENU + "PlayerSelectButton");
				Rows(Shown<BattleTopControlNormalVer103>().playerListRoot, 3);
				mFixture.Tap("BB/mMainScreen/PanelHolderPrefab(Clone)/_BattlePlayerSelect/BattleTopControlNormalVer103/GuildHelpButton");
				BattlePlayerListVer103[] rows = Rows(Shown<BattleTopControlGuildHelpVer103>().playerListRoot, 1);
				Assert.Equal("Saki", rows[0].nameLabel.text);
				// its normal button leads back to the normal list
				mFixture.Tap("BB/mMainScreen/PanelHolderPrefab(Clone)/_BattlePlayerGuildHelpSelect/BattleTopControlGuildHelpVer103/NormalButton");
				Assert.True(GameFixture.RunUntil(() => GameFixture.Shown("BB/mMainScreen/PanelHolderPrefab(Clone)/_BattlePlayerSelect/BattleTopControlNormalVer103")
					&& !GameFixture.Shown("BB/mMainScreen/PanelHolderPrefab(Clone)/_BattlePlayerGuildHelpSelect"), 300));
			}
			finally
			{
				guild.Members.Remove(mate.PublicId);
				guild.Members.Remove(player.PublicId);
			}
		}

		// a fight broken off once the first of Goro's three cards is down and a hit taken: the device started again offers the resume,
		// and the fight goes on against the same squad with that card still down and the life it had, without a ticket spent again
		[Fact]
		public void AFightBrokenOffIsResumedAfterARestart()
		{
			GameServer.Account player = mFixture.BootToMain("Toru", a => a.BattlePoint = 330);
			PlayMakerFSM game = StartFight(0);
			// These values are taken before Restart. Afterwards GameContext.instance.mPlayerStat
			// is read afresh rather than stat.
			PlayerStat stat = GameContext.instance.mPlayerStat;
			Assert.True(Shoot(game, () => Enemies().isEnemyDead(0) && Fighting(), 9000), "no card down: " + game.Fsm.ActiveStateName);
			// a shot now and then, slower than the squad's gauge: the squad hits back
			Assert.True(Shoot(game, () => stat.Life < stat.BaseLife && Fighting(), 9000, 200), "no hit: " + game.Fsm.ActiveStateName);
			float life = stat.Life;
			float baseLife = stat.BaseLife;
			int front = Enemies().mFrontEnemyID;
			int tickets = player.AssetCount(3, 5);
			mFixture.Restart();
			mFixture.Boot();
			mFixture.Tap("Boot/titleRoot/TitleButton");
			// Button1 takes the resume offer.
			mFixture.Tap("CommonDialog/Button1");
			Assert.True(GameFixture.RunUntil(() => Fighting(), 3000), "not resumed");
			Assert.Equal(StageID.MODE.MODE_VS_BATTLE, GameContext.instance.getGameMode());
			Assert.Equal("900000003", player.CurrentFight.OpponentId);
			Assert.True(Enemies().isEnemyDead(0));
			Assert.Equal(front, Enemies().mFrontEnemyID);
			// Compared as one "life/baseLife" string so that a failure shows both values.
			Assert.Equal(life + "/" + baseLife, GameContext.instance.mPlayerStat.Life + "/" + GameContext.instance.mPlayerStat.BaseLife);
			// The resume spends no ticket.
			Assert.Equal(tickets, player.AssetCount(3, 5));
		}

		static EnemyControllerScript Enemies()
		{
			return GameContext.instance.getGameControllerScript().getEnemyControllerScript();
		}

		static bool Fighting()
		{
			return GameFixture.Shown("BB/mGameScreen") && GameHost.Commands.Find("BB/mGameScreen").GetComponent<PlayMakerFSM>().Fsm.ActiveStateName == "VsEnemy";
		}

		// a fight won and a defence lost on the server: the battle menu's history lists both
		[Fact]
		public void HistoryListsTheFightsPlayed()
		{
			GameServer.Account player = mFixture.BootToMain("Kenta");
			// Result 1 is listed as WIN and Result 0 as LOSE. The ids show as Mika and Ryuji.
			player.BattleHistory.Add(new GameServer.Account.BattleRecord { Id = 9001, EndTime = DateTime.UtcNow, Result = 1, GetPoint = 30, OpponentId = "900000004", Finished = true });
			player.BattleHistory.Add(new GameServer.Account.BattleRecord { Id = 9002, EndTime = DateTime.UtcNow, Result = 0, GetPoint = -5, OpponentId = "900000001", Finished = true });
			mFixture.Tap("BB/mMainScreen/Menu/buttonBattle");
			mFixture.Tap(MENU + "HistoryButton");
			BattleHistoryControlVer103 history = Shown<BattleHistoryControlVer103>();
			Assert.True(GameFixture.RunUntil(() => history.history_list_root.transform.childCount == 2, 300));
			BattlePlayerListVer103[] rows = history.history_list_root.GetComponentsInChildren<BattlePlayerListVer103>();
			// Waits for the second row's name before matching. Names are matched by their end, so
			// whatever precedes the name on the label does not matter.
			Assert.True(GameFixture.RunUntil(() => rows[1].nameLabel.text.Length > 0, 60));
			Assert.Contains(rows, r => r.nameLabel.text.EndsWith("Mika") && r.history_state == BattlePlayerListVer103.HISTORY_STATE.WIN);
			Assert.Contains(rows, r => r.nameLabel.text.EndsWith("Ryuji") && r.history_state == BattlePlayerListVer103.HISTORY_STATE.LOSE);
			Assert.False(history.notHistoryLabel.gameObject.activeSelf);
		}

		// the battle menu's ticket button opens the shop
		[Fact]
		public void TheTicketButtonOpensTheShop()
		{
			mFixture.BootToMain("Shin");
			mFixture.Tap("BB/mMainScreen/Menu/buttonBattle");
			mFixture.Tap(MENU + "TicketButton");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown("BB/mMainScreen/PanelHolderPrefab(Clone)/_Shop"), 300));
		}

		[Fact]
		public void RankingTopPlacesThePlayerByTheWeeksPoints()
		{
			GameServer.Account player = mFixture.BootToMain("Hiro");
			// The week index of now, so the 100000 points count as this week's.
			player.BattleWeek = GameServer.GameServer.WeekIndex(DateTime.UtcNow);
			player.BattleWeekPt = 100000;
			mFixture.Tap("BB/mMainScreen/Menu/buttonBattle");
			mFixture.Tap(MENU + "RankingButton");
			BattleRankingTopControl ranking = Shown<BattleRankingTopControl>();
			Assert.True(GameFixture.RunUntil(() => ranking.mLabelCalcSpan.text.Length > 0, 300));
			// The expected texts keep the space in "1 位" and the comma in "100,000".
			Assert.Equal("1 位", ranking.mLabelOrder.text);
			Assert.Equal("100,000 pt", ranking.mLabelBP.text);
			Assert.True(GameContext.instance.mBattleRankingCurrentTopData[0].mIsMe);
		}

		// a player low in the week's ranking: the top page leaves them out, "around me" turns to their page
		[Fact]
		public void AroundMeShowsThePlayersPageOfTheRanking()
		{
			GameServer.Account player = mFixture.BootToMain("Aki");
			player.BattleWeek = GameServer.GameServer.WeekIndex(DateTime.UtcNow);
			// 5 points keep Aki off the first page.
			player.BattleWeekPt = 5;
			mFixture.Tap("BB/mMainScreen/Menu/buttonBattle");
			mFixture.Tap(MENU + "RankingButton");
			BattleRankingTopControl ranking = Shown<BattleRankingTopControl>();
			Assert.True(GameFixture.RunUntil(() => RankingNames(ranking).Length > 0, 300));
			Assert.DoesNotContain("Aki", RankingNames(ranking));
			Assert.True(UICamera.Click(ranking.mBtnShowAroundMe.gameObject));
			Assert.True(GameFixture.RunUntil(() => Array.IndexOf(RankingNames(ranking), "Aki") >= 0, 300));
			// Aki's row on the around-me page must carry the same order as the header.
			Assert.Equal(ranking.mLabelOrder.text, ranking.mListHolder.GetComponentsInChildren<BattleRankingUserListComponent>()[Array.IndexOf(RankingNames(ranking), "Aki")].mLabelOrder.text);
		}

		// my page's ranking places the player by the week's points as the battle ranking does, the server's own players counted
		[Fact]
		public void MyPagesRankingPlacesThePlayerAsTheBattleRanking()
		{
			mFixture.BootToMain("Rika", a => { a.BattlePoint = 9999999; a.BattleWeek = GameServer.GameServer.WeekIndex(DateTime.UtcNow); a.BattleWeekPt = 1700; });
			string list = "BB/mMainScreen/PanelHolderPrefab(Clone)/_MyPage/MypageRankingControl/mListHolder";
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(list + "/RankingRow(Clone)"), 300), "no ranking on my page");
			// Rika's row on my page is read before the battle ranking opens, and its order is then
			// compared with that ranking's header.
			BattleRankingUserListComponent mine = Array.Find(GameHost.Commands.Find(list).GetComponentsInChildren<BattleRankingUserListComponent>(), r => r.mLabelUserName.text == "Rika");
			mFixture.Tap("BB/mMainScreen/Menu/buttonBattle");
			mFixture.Tap(MENU + "RankingButton");
			BattleRankingTopControl ranking = Shown<BattleRankingTopControl>();
			Assert.True(GameFixture.RunUntil(() => RankingNames(ranking).Length > 0, 300));
			Assert.True(UICamera.Click(ranking.mBtnShowAroundMe.gameObject));
			Assert.True(GameFixture.RunUntil(() => Array.IndexOf(RankingNames(ranking), "Rika") >= 0, 300));
			Assert.Equal(ranking.mLabelOrder.text, mine.mLabelOrder.text);
		}

		// the ranking's history: its grade button lists the grades reached, its ranking button the weeks, its latest button opens last week's ranking
		[Fact]
		public void TheRankingHistorysButtonsSwitchItsLists()
		{
			// Grade 2 in the history reads "Brawler".
			mFixture.BootToMain("Yuki", a => a.GradeHistory.Add(new System.Collections.Generic.KeyValuePair<DateTime, int>(DateTime.UtcNow, 2)));
			mFixture.Tap("BB/mMainScreen/Menu/buttonBattle");
			mFixture.Tap(MENU + "RankingButton");
			mFixture.Tap("BB/mMainScreen/PanelHolderPrefab(Clone)/_BattleRanking/BattleRankingTopControl/HistoryButton");
			BattleRankingHistoryControl history = Shown<BattleRankingHistoryControl>();
			Assert.True(GameFixture.RunUntil(() => history.mListHolderRanking.activeSelf, 300));
			Assert.True(UICamera.Click(history.mBtnShowGrade.gameObject));
			Assert.True(history.mListHolderGrade.activeSelf && !history.mListHolderRanking.activeSelf);
			Assert.Equal("Brawler", history.mListHolderGrade.GetComponentInChildren<BattleGradeHistoryListComponent>().mLabelGrade.text);
			// the rows' templates are not listed beside them
			Assert.False(GameFixture.Shown("BB/mMainScreen/PanelHolderPrefab(Clone)/_BattleRankingHistory/BattleRankingHistoryControl/GradeHistoryRow"));
			Assert.True(UICamera.Click(history.mBtnShowRanking.gameObject));
			Assert.True(history.mListHolderRanking.activeSelf);
			Assert.True(UICamera.Click(history.mBtnGoLatest.gameObject));
			Assert.NotNull(Shown<BattleRankingLatestControl>());
		}

		static string[] RankingNames(BattleRankingTopControl ranking)
		{
			return Array.ConvertAll(ranking.mListHolder.GetComponentsInChildren<BattleRankingUserListComponent>(), r => r.mLabelUserName.text);
		}

		// the medal exchange, reached from the battle tab, for a player with the three silver medals a won fight gives; the items' tab (or another) tapped
		MedalExchangeItemComponent MedalItem(string name, int group = 3)
		{
			mFixture.Tap("BB/mMainScreen/Menu/buttonBattle");
			mFixture.Tap(MENU + "MedalExchangeButton");
			MedalExchangePanelController medal = Shown<MedalExchangePanelController>();
			Assert.True(GameFixture.RunUntil(() => ListedIn(medal), 300));
			Assert.Equal("3枚", medal.mLabelMedalNum1.text);
			// the list waits for a tap once it has slid in
			PlayerLoop.RunFrames(2);
			Assert.True(UICamera.Click((group == 2 ? medal.mBtnShowGroup2 : medal.mBtnShowGroup3).gameObject));
			Assert.True(GameFixture.RunUntil(() => Array.Exists(medal.mListArea.GetComponentsInChildren<MedalExchangeItemComponent>(), x => x.mLabelName.text == name) && ListedIn(medal), 300));
			return Array.Find(medal.mListArea.GetComponentsInChildren<MedalExchangeItemComponent>(), x => x.mLabelName.text == name);
		}

		// the list slid in
		static bool ListedIn(MedalExchangePanelController medal)
		{
			// An enabled TweenPosition means the list is still sliding.
			return medal.mListArea.activeSelf && medal.mListArea.GetComponentsInChildren<MedalExchangeItemComponent>().Length > 0 && !medal.mListArea.GetComponent<TweenPosition>().enabled;
		}

		const string MENU = "BB/mMainScreen/PanelHolderPrefab(Clone)/_Battle/BattleTopMenuControlVer103/";

		[Fact]
		public void MedalExchangeSpendsTheMedals()
		{
			// what a won fight leaves: a ticket spent, three silver medals
			GameServer.Account player = mFixture.BootToMain("Yumi", p => {
				// One ticket taken off and three silver medals added.
				p.AddAsset(3, 5, -1, mFixture.Server.Master);
				p.AddAsset(3, 8, 3, mFixture.Server.Master);
			});
			MedalExchangeItemComponent ticket = MedalItem("Battle ticket");
			int tickets = player.AssetCount(3, 5);
			Assert.True(UICamera.Click(ticket.mBtnItemExchange.gameObject));
			// the question opens: the item and the medals before and after
			PlayerLoop.RunFrames(30);
			// The ticket costs two medals: 3 -> 1.
			Assert.Equal("Exchange medals for Battle ticket?\nMedals: 3 -> 1", CommonDialog.GetInstance().contensLabel.text);
			mFixture.Tap("CommonDialog/Button1");
			// Dialog 26 follows the granted exchange. The medals then read 3 - 2 = 1 on both
			// server and client, with one ticket more.
			Assert.True(GameFixture.RunUntil(() => CommonDialog.GetInstance().getID() == 26, 300));
			Assert.Equal(1, player.AssetCount(3, 8));
			Assert.Equal(tickets + 1, player.AssetCount(3, 5));
			Assert.Equal(1, GameContext.instance.GetAssetCount(Item.CountGroup.BATTLE_MEDAL_SILVER));
		}

		// a card row shows only its card buttons (Kenta's exchange greyed out: no gold medals), an item row only its item button
		[Fact]
		public void AMedalRowShowsOnlyTheButtonsOfItsKind()
		{
			mFixture.BootToMain("Sota", p => p.AddAsset(3, 8, 3, mFixture.Server.Master));
			const string ROW = "BB/mMainScreen/PanelHolderPrefab(Clone)/_BattleMedalExchange/MedalExchangePanelController/mListArea/MedalExchangeItem(Clone)";
			// Kenta is in group 2 among the cards; with no gold medals, his exchange is greyed
			// out.
			MedalExchangeItemComponent kenta = MedalItem("Kenta", 2);
			Assert.False(kenta.mBtnItemExchange.gameObject.activeInHierarchy);
			// The hidden item button takes no click. The card button takes one but opens no
			// dialog.
			Assert.False(mFixture.Host.Click(ROW + "/mBtnItemExchange"));
			Assert.True(mFixture.Host.Click(ROW + "/mAreaCardBtn/mBtnCardExchange"));
			Assert.False(CommonDialog.IsShowDialog());
			MedalExchangeItemComponent ticket = MedalItem("Battle ticket");
			Assert.False(ticket.mBtnCardExchange.gameObject.activeInHierarchy || ticket.mBtnCardDetail.gameObject.activeInHierarchy);
			mFixture.Tap(ROW + "/mAreaItemBtn/mBtnItemExchange");
			PlayerLoop.RunFrames(30);
			Assert.Equal("Exchange medals for Battle ticket?\nMedals: 3 -> 1", mFixture.DialogText());
		}

		[Fact]
		public void TooFewMedalsAreRefused()
		{
			GameServer.Account player = mFixture.BootToMain("Mari", p => p.AddAsset(3, 8, 3, mFixture.Server.Master));
			MedalExchangeItemComponent ticket = MedalItem("Battle ticket");
			int tickets = player.AssetCount(3, 5);
			// the medals spent elsewhere after the list was laid out: the server refuses, the code shows its own answer
			player.AddAsset(3, 8, -3, mFixture.Server.Master);
			Assert.True(UICamera.Click(ticket.mBtnItemExchange.gameObject));
			// the question opens
			PlayerLoop.RunFrames(30);
			mFixture.Tap("CommonDialog/Button1");
			// Dialog 203 is the refusal; tickets and medals stay as the server left them.
			Assert.True(GameFixture.RunUntil(() => CommonDialog.GetInstance().getID() == 203, 300));
			Assert.Equal(tickets, player.AssetCount(3, 5));
			Assert.Equal(0, player.AssetCount(3, 8));
		}
	}
}
