using System;
using System.Linq;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class QuestTests
	{
		readonly GameFixture mFixture;

		public QuestTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		static PlayMakerFSM Fsm(string path)
		{
			return GameHost.Commands.Find(path).GetComponent<PlayMakerFSM>();
		}

		// a quest of the list shown, the first helper, the deck's start: the stage taking shots
		PlayMakerFSM StartStage(string quest)
		{
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/" + quest);
			mFixture.Tap("BB/mMainScreen/PanelHolderPrefab(Clone)/_QuestAreaSelect/SelectFriendPanelPrefab(Clone)");
			mFixture.Tap("BB/mMainScreen/PanelHolderPrefab(Clone)/_QuestFriendSelect/QuestDeckSelectControl/DecideButton");
			mFixture.Tap("GameContext/mDefaultScreen/TipsBGPrefab(Clone)");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown("BB/mGameScreen"), 600), "no game screen");
			PlayMakerFSM game = Fsm("BB/mGameScreen");
			Assert.True(GameFixture.RunUntil(() => game.Fsm.ActiveStateName == "VsEnemy", 600), "no stage");
			return game;
		}

		// a quest of the list shown, the first helper, the deck's start; the stage shot through until it has ended on the server
		void PlayStage(GameServer.Account player, string quest, string questId)
		{
			PlayMakerFSM game = StartStage(quest);
			// The server marks the quest in play as the stage starts.
			Assert.Equal(questId, player.QuestInPlay);
			// a shot while the stage takes shots, timed as a player aims it: the swinging gun pointing up the middle, until the stage has ended
			int frame = 0;
			// A touch fires at most once every 21 frames, and only while the gun is within 10
			// degrees of 180. frame restarts at 0 after each touch, so the shots are spaced out.
			Assert.True(GameFixture.RunUntil(() => {
				string state = game.Fsm.ActiveStateName;
				float gun = GameContext.instance.getGameControllerScript().mPlayerScript.mLauncherScript.mGunPodObject.transform.eulerAngles.z;
				if ((state == "VsEnemy" || state == "BossLastAttack") && ++frame > 20 && Mathf.Abs(gun - 180f) < 10f)
				{
					mFixture.Host.Touch(320, 300);
					frame = 0;
				}
				// The wait ends on the client's Result state, and the server may not have ended
				// the quest yet. Callers that check QuestInPlay wait for it separately.
				return state == "Result";
			}, 6000), "no result: " + game.Fsm.ActiveStateName);
		}

		// the quest tab, a chapter, a quest, a helper, the deck's start; the stage shot through to the boss; the result, the exp gained and the rank up, back to the main screen
		[Fact]
		public void AQuestIsChosenPlayedClearedAndShownFromTheMainScreen()
		{
			GameServer.Account player = mFixture.BootToMain("Quester");
			// ten short of rank 2; its commercial seen already
			player.Exp = 20;
			player.ScenesSeen.Add("1");
			// Money is read before the quest, so the check below can compare it with the zeni
			// gained.
			int money = mFixture.Server.MoneyOf(player);
			mFixture.Tap("BB/mMainScreen/Menu/buttonQuest");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestStagePrefab(Clone)#0");
			// Quest 101 costs 3 stamina; the drink test checks the same 3 as StaminaMax - 3.
			Assert.Equal("3", GameHost.Commands.Find("BB/mMainScreen/mUIGrid_bis/SelectQuestAreaPrefab(Clone)#0/mLabelStamina").GetComponent<UILabel>().text);
			PlayStage(player, "SelectQuestAreaPrefab(Clone)#0", "101");
			// the stamina spent, then filled by the rank up
			Assert.Equal(player.StaminaMax, player.Stamina);
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown("BB/mGameScreen/QuestResultPrefab(Clone)/mButtonObj"), 3000), "no result");
			Assert.True(GameContext.instance.mPlayerStat._score > 0);
			Assert.True(GameFixture.RunUntil(() => Fsm("BB/mGameScreen/QuestResultPrefab(Clone)").Fsm.ActiveStateName == "ButtonWait", 3000), "no stars");
			Assert.Equal("3 balls or fewer", GameHost.Commands.Find("BB/mGameScreen/QuestResultPrefab(Clone)/mLabelUseBall").GetComponent<UILabel>().text);
			// the quest's 20 and ten a member for the bond
			Assert.Equal(50, GameContext.instance.mQuestEndData.Exp);
			// the quest's own money, the gold coins the balls picked up in the stage and the present of the first helper, Kenji (the highest level)
			int coins = GameContext.instance.mPlayerStat._coin;
			Assert.True(coins > 0);
			int zeni = GameContext.instance.mQuestEndData.GetZeni;
			// Example: with 40 coins picked up, 500 + 40 + 30 = 570 zeni. The 30 matches the
			// helper panel's "+30 money" checked in the squad test.
			Assert.Equal(500 + coins + 30, zeni);
			// The server's money has grown by exactly what the result shows.
			Assert.Equal(money + zeni, mFixture.Server.MoneyOf(player));
			Assert.Contains("101", player.ClearedQuests);
			Assert.Null(player.QuestInPlay);
			mFixture.Tap("BB/mGameScreen/QuestResultPrefab(Clone)/mButtonObj");
			// the exp result counts up the quest's 20 and the bond's 30, then the rank up to 2 is cut in
			string exp = "BB/mGameScreen/ResultDispPrefab(Clone)";
			ExpResultShown();
			Assert.Equal("+20", GameHost.Commands.Find(exp + "/DachiDo/Info/clear/clearExpValue").GetComponent<UILabel>().text);
			Assert.Equal("+30", GameHost.Commands.Find(exp + "/DachiDo/Info/dachido/dachiExpValue").GetComponent<UILabel>().text);
			mFixture.Tap(exp + "/mButtonTrns");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(exp + "/mRankupRoot"), 600), "no rank up");
			Assert.Equal("2", GameHost.Commands.Find(exp + "/mRankupRankLabel").GetComponent<UILabel>().text);
			mFixture.Tap(exp + "/mRankupRoot/mRankupSkipButton");
			Assert.True(GameFixture.RunUntil(() => Fsm("BB").Fsm.ActiveStateName == "MainScreen", 3000), "not back");
			// 20 before the quest plus the 50 gained is 70.
			Assert.Equal(70, GameContext.instance.mPlayerData.Exp);
			Assert.Equal(2, GameContext.instance.mPlayerData.Lv);
		}

		// quest 101 played to its result and closed, then 102 from the quest list in the same run: the second stage takes shots and ends too
		[Fact]
		public void ASecondQuestInTheSameRunIsPlayedToItsResult()
		{
			GameServer.Account player = mFixture.BootToMain("Twice");
			// the commercial of the rank reached seen already
			player.ScenesSeen.Add("1");
			mFixture.Tap("BB/mMainScreen/Menu/buttonQuest");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestStagePrefab(Clone)#0");
			PlayStage(player, "SelectQuestAreaPrefab(Clone)#0", "101");
			CloseResult();
			mFixture.Tap("BB/mMainScreen/Menu/buttonQuest");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestStagePrefab(Clone)#0");
			// Row #1 is quest 102, listed after 101's clear.
			PlayStage(player, "SelectQuestAreaPrefab(Clone)#1", "102");
			Assert.Contains("102", player.ClearedQuests);
			Assert.Null(player.QuestInPlay);
		}

		// a new player's first clear of quest 102: its Saburo, met for the first time, shows after the result's button; a tap on it goes on to the exp result and the main screen
		[Fact]
		public void ANewCardMetInAQuestIsShownAndATapGoesOn()
		{
			GameServer.Account player = mFixture.BootToMain("Greeter", a => { a.ClearedQuests.Add("101"); a.ScenesSeen.Add("1"); });
			mFixture.Tap("BB/mMainScreen/Menu/buttonQuest");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestStagePrefab(Clone)#0");
			PlayStage(player, "SelectQuestAreaPrefab(Clone)#1", "102");
			mFixture.Tap("BB/mGameScreen/QuestResultPrefab(Clone)/mButtonObj");
			string card = "BB/mGameScreen/QuestResultPrefab(Clone)/NewComerDispPrefab(Clone)";
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(card), 600), "no new card");
			Assert.Equal("Saburo", GameHost.Commands.Find(card + "/mCardName").GetComponent<UILabel>().text);
			PlayerLoop.RunFrames(30);
			mFixture.Tap(card);
			PassExpResult();
			Assert.True(GameFixture.RunUntil(() => Fsm("BB").Fsm.ActiveStateName == "MainScreen", 3000), "not back");
		}

		// a player past rank 5's end (400) plays a quest to its end: the exp result counts up to the rank above and goes on; my page tells the exp still to go
		[Fact]
		public void APlayerPastRankFivePlaysAQuestToItsEnd()
		{
			// 420 exp is past rank 5's end at 400, so the player starts in rank 6.
			GameServer.Account player = mFixture.BootToMain("Veteran", a => { a.Exp = 420; a.ScenesSeen.Add("1"); });
			mFixture.Tap("BB/mMainScreen/Menu/buttonQuest");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestStagePrefab(Clone)#0");
			PlayStage(player, "SelectQuestAreaPrefab(Clone)#0", "101");
			CloseResult();
			// rank 6 ends at 600
			Assert.Equal(6, GameContext.instance.mPlayerData.Lv);
			UILabel left = GameHost.Commands.Find("BB/mMainScreen/mLvRemainLabel").GetComponent<UILabel>();
			// The label is compared with the server's exp after the quest. Example: 470 exp gives
			// "あと 130". The wait allows the label to be updated after the main screen returns.
			Assert.True(GameFixture.RunUntil(() => left.text == "あと " + (600 - player.Exp), 300), left.text);
		}

		// the helper list: each row shows the level of the helper's leader card (Kenji's at 1500 exp is level 13), none a level 0
		[Fact]
		public void HelperRowsShowTheirLeadersLevels()
		{
			mFixture.BootToMain("Helped");
			mFixture.Tap("BB/mMainScreen/Menu/buttonQuest");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestStagePrefab(Clone)#0");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestAreaPrefab(Clone)#0");
			// The wait ends once Kenji's row has its name; the two frames after it come before
			// every row is read.
			Assert.True(GameFixture.RunUntil(() => UnityEngine.Object.FindObjectsOfType<PanelButtonFriendSelectScript>().Any(r => r.mLabelName.text == "Kenji"), 600), "no helpers");
			PlayerLoop.RunFrames(2);
			PanelButtonFriendSelectScript[] rows = UnityEngine.Object.FindObjectsOfType<PanelButtonFriendSelectScript>();
			// First cannot throw here, because the wait already found a Kenji row.
			Assert.Equal("Lv.13", rows.First(r => r.mLabelName.text == "Kenji").mLabelSortParam.text);
			// No row may show a level of 0.
			Assert.DoesNotContain(rows, r => r.mLabelSortParam.text == "Lv.0");
		}

		// the card tab opened (its list asks for the cards' icons), then a quest: the stage starts and ends
		[Fact]
		public void AQuestAfterTheCardTabStartsAndEnds()
		{
			GameServer.Account player = mFixture.BootToMain("Carder");
			mFixture.Tap("BB/mMainScreen/Menu/buttonCard");
			PlayerLoop.RunFrames(60);
			mFixture.Tap("BB/mMainScreen/Menu/buttonQuest");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestStagePrefab(Clone)#0");
			PlayStage(player, "SelectQuestAreaPrefab(Clone)#0", "101");
			Assert.Contains("101", player.ClearedQuests);
		}

		// a quest's details button: dialog 152 with the quest's drops, the boss's card in the boss's slot
		[Fact]
		public void AQuestsDetailsShowItsDrops()
		{
			mFixture.BootToMain("Curious");
			mFixture.Tap("BB/mMainScreen/Menu/buttonQuest");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestStagePrefab(Clone)#0");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestAreaPrefab(Clone)#0/mDetailButtonObj");
			Assert.True(GameFixture.RunUntil(() => CommonDialog.Exists() && CommonDialog.GetInstance().IsShow() && CommonDialog.GetInstance().getID() == 152, 600), "no details");
			QuestQualifyDialogControl details = UnityEngine.Object.FindObjectOfType<QuestQualifyDialogControl>();
			Assert.Equal(1002, GameContext.instance.mQuestDropData[0].AssetID);
			// The last image is the boss's slot, and it holds a card, so the boss placeholder
			// label stays hidden.
			Assert.True(details.images[details.images.Length - 1].gameObject.activeSelf);
			Assert.False(details.boss_nonLabel.gameObject.activeSelf);
			mFixture.Tap("CommonDialog/Button0");
		}

		// the deck select's right arrow on the first squad: the second squad is the one the quest is started with
		[Fact]
		public void TheSecondSquadIsChosenForAQuest()
		{
			GameServer.Account player = mFixture.BootToMain("Squad");
			// the second squad led by the first one's second member
			player.Decks[1][0] = player.Decks[0][1];
			Relogin();
			mFixture.Tap("BB/mMainScreen/Menu/buttonQuest");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestStagePrefab(Clone)#0");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestAreaPrefab(Clone)#0");
			Assert.Equal("+30 money", GameHost.Commands.Find("BB/mMainScreen/PanelHolderPrefab(Clone)/_QuestAreaSelect/SelectFriendPanelPrefab(Clone)/mLabelCoin").GetComponent<UILabel>().text);
			mFixture.Tap("BB/mMainScreen/PanelHolderPrefab(Clone)/_QuestAreaSelect/SelectFriendPanelPrefab(Clone)");
			string select = "BB/mMainScreen/PanelHolderPrefab(Clone)/_QuestFriendSelect/QuestDeckSelectControl";
			mFixture.Tap(select + "/memberSelectRoot/deckControlOriginal(Clone)#0/mButttonR");
			PlayerLoop.RunFrames(30);
			mFixture.Tap(select + "/DecideButton");
			mFixture.Tap("GameContext/mDefaultScreen/TipsBGPrefab(Clone)");
			Assert.True(GameFixture.RunUntil(() => player.QuestInPlay == "101", 600), "not started");
			// Decks are indexed from 0, so 1 is the second squad, on both the server and the
			// client.
			Assert.Equal(1, player.QuestDeck);
			Assert.Equal(1, GameContext.instance.mPlayerData.CurrentDeck);
		}

		// the result's button, the exp result's and the rank up's skip tapped until the main screen is back
		void CloseResult()
		{
			Assert.True(GameFixture.RunUntil(() => {
				// Every button shown is clicked each frame, in any order. Rank up appears only
				// when the rank went up, so a missing button is simply skipped.
				foreach (string button in new[] { "QuestResultPrefab(Clone)/mButtonObj", "ResultDispPrefab(Clone)/mButtonTrns", "ResultDispPrefab(Clone)/mRankupRoot/mRankupSkipButton" })
				{
					if (GameFixture.Shown("BB/mGameScreen/" + button))
					{
						mFixture.Host.Click("BB/mGameScreen/" + button);
					}
				}
				// It ends only on the main screen, not on any button.
				return Fsm("BB").Fsm.ActiveStateName == "MainScreen";
			}, 3000), "not back");
		}

		// the exp result counted up, its button slid in
		void ExpResultShown()
		{
			string exp = "BB/mGameScreen/ResultDispPrefab(Clone)";
			// The button's x is compared with exactly 0, the end of its slide. A tap made earlier
			// could miss the moving button.
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(exp) && Fsm(exp).Fsm.ActiveStateName == "scene00" && GameHost.Commands.Find(exp + "/mButtonTrns").transform.localPosition.x == 0f, 1200), "no exp result");
		}

		// the exp result's button, and the rank up's skip when the rank went up
		void PassExpResult()
		{
			ExpResultShown();
			mFixture.Tap("BB/mGameScreen/ResultDispPrefab(Clone)/mButtonTrns");
			// rankUpData is only non-null when the rank went up; only then is the rank up's skip
			// button tapped.
			if (GameContext.instance.mQuestEndData.rankUpData != null)
			{
				mFixture.Tap("BB/mGameScreen/ResultDispPrefab(Clone)/mRankupRoot/mRankupSkipButton");
			}
		}

		// the event page's jump to the event quests, the Bakusou stage played; its points counted up as the metres run, the reward reached popped up, the next one's distance
		[Fact]
		public void AnEventQuestIsPlayedAndItsDistanceAndRewardsShown()
		{
			GameServer.Account player = mFixture.BootToMain("Runner");
			int drinks = player.AssetCount(3, (int)Item.CountGroup.STAMINA_CURE);
			PlayEventStage(player);
			string result = "BB/mGameScreen/EventResultPrefab(Clone)";
			string popup = "BB/mGameScreen/mEffectHolder/EventRewardPrefab(Clone)";
			string reached = null;
			mFixture.Tap("BB/mGameScreen/QuestResultPrefab(Clone)/mButtonObj");
			Assert.True(GameFixture.RunUntil(() => {
				// Only the first popup is read and clicked. The assert below expects that one
				// reward, the drink.
				if (reached == null && GameFixture.Shown(popup))
				{
					reached = GameHost.Commands.Find(popup).GetComponent<evBakusouShinozakiScript>().mLabelRewardItem.text;
					mFixture.Host.Click(popup);
				}
				return GameFixture.Shown(result) && Fsm(result).Fsm.ActiveStateName == "ButtonWait";
			}, 3000), "no event result");
			// what the stage sent of its boxes, and what the server made of it
			int opened = GameContext.instance.mBakusouEventTresureBoxParam.mParam.Count(b => b.isOpen);
			Assert.True(opened > 0);
			QuestEndData.BakusouResult run = GameContext.instance.mQuestEndData.bakusouResult;
			// Worked numbers: 2 boxes give 100 bonus, so the distance is (100 + 20 + 100) × 2 =
			// 440. The ×2 is the "×2.000" shown below.
			Assert.Equal(opened * 50, run.treasureBonus);
			Assert.Equal((100 + 20 + run.treasureBonus) * 2, run.distanceCovered);
			Assert.Equal(player.EventPoint, run.total);
			Assert.Equal("×2.000", GameHost.Commands.Find(result + "/mEVResultNumDisp3/mLabel").GetComponent<UILabel>().text);
			// Example: 440 is shown as "0.440km".
			Assert.Equal((run.distanceCovered / 1000f).ToString("f3") + "km", GameHost.Commands.Find(result + "/mEVResultNumDisp4/mLabel").GetComponent<UILabel>().text);
			// 200 m reached: the drink given; the skull at 500 m is next
			Assert.Equal("Stamina drink×1", reached);
			Assert.Equal(drinks + 1, player.AssetCount(3, (int)Item.CountGroup.STAMINA_CURE));
			Assert.Equal("Next: Gold skull", GameHost.Commands.Find(result + "/mLabelGetItemName").GetComponent<UILabel>().text);
			// Example: a total of 440 leaves "0.060km to go" to the 500 m skull. 1000f makes it a
			// float division.
			Assert.Equal(((500 - run.total) / 1000f).ToString("f3") + "km to go", GameHost.Commands.Find(result + "/mLabelDistance").GetComponent<UILabel>().text);
			// OK closes the stage; the report plays the gacha commercial the server schedules from level 2 on, Skip ends it and the main screen comes back
			mFixture.Tap(result + "/mButtonObj");
			PassExpResult();
			Assert.True(GameFixture.RunUntil(() => UnityEngine.Object.FindObjectOfType<InterruptedSceneControl>() != null, 3000), "no story");
			UICamera.Click(UnityEngine.Object.FindObjectOfType<InterruptedSceneControl>().transform.Find("SkipButton").gameObject);
			Assert.True(GameFixture.RunUntil(() => Fsm("BB").Fsm.ActiveStateName == "MainScreen", 3000), "not back: " + Fsm("BB").Fsm.ActiveStateName);
		}

		// the event page's jump to the event quests, the Bakusou stage played to its end
		void PlayEventStage(GameServer.Account player)
		{
			mFixture.Tap("BB/mMainScreen/Menu/buttonMenu");
			mFixture.Tap("BB/mMainScreen/PanelHolderPrefab(Clone)/_Menu/EventOpen");
			Assert.True(GameFixture.RunUntil(() => NativeWebView.Current != null && NativeWebView.Current.Links.Exists(l => l.text == "Go to the event quest"), 600));
			NativeWebView.Current.Follow(NativeWebView.Current.Links.FindIndex(l => l.text == "Go to the event quest"));
			PlayerLoop.RunFrames(30);
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestStagePrefab(Clone)#0");
			// The web link leads to the special stages, not to the normal quest list.
			Assert.Equal(QuestDataList.Category.Special_Stage, GameContext.instance.mQuestCategory);
			PlayStage(player, "SelectQuestAreaPrefab(Clone)#0", "201");
		}

		// the Bakusou run that passes the challenger mark (1000 points): a rival named by the quest's end, the scene goes from the result straight into the VS fight with them, no ticket spent
		[Fact]
		public void AnEventClearPastTheChallengerMarkLeadsIntoTheEncounterBattle()
		{
			GameServer.Account player = mFixture.BootToMain("Challenged");
			// 900 points, so this run's points carry the player past the 1000 mark.
			player.EventPoint = 900;
			// Tickets are counted before the run; the encounter must leave the count the same.
			int tickets = player.AssetCount(3, 5);
			PlayEventStage(player);
			// The encounter is decided by the quest's end, before any result button is tapped.
			Assert.True(GameContext.instance.mPlayerStat.EncountBattle);
			string rival = GameContext.instance.mBattleOpponentData.PlayerData.PublicId;
			Assert.NotEqual(player.PublicId, rival);
			mFixture.Tap("BB/mGameScreen/QuestResultPrefab(Clone)/mButtonObj");
			string result = "BB/mGameScreen/EventResultPrefab(Clone)";
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(result) && Fsm(result).Fsm.ActiveStateName == "ButtonWait", 3000), "no event result");
			mFixture.Tap(result + "/mButtonObj");
			PassExpResult();
			Assert.True(GameFixture.RunUntil(() => player.CurrentFight != null, 3000), "no encounter: " + Fsm("BB").Fsm.ActiveStateName);
			Assert.Equal(rival, player.CurrentFight.OpponentId);
			Assert.Equal(StageID.MODE.MODE_VS_BATTLE, GameContext.instance.getGameMode());
			Assert.Equal(tickets, player.AssetCount(3, 5));
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown("BB/mGameScreen") && Fsm("BB/mGameScreen").Fsm.ActiveStateName == "VsEnemy", 3000), "no fight: " + Fsm("BB").Fsm.ActiveStateName);
		}

		// a quest broken off mid-stage: the device started again offers the resume, and the stage goes on from its saved point without stamina spent again
		[Fact]
		public void AStageBrokenOffIsResumedAfterARestart()
		{
			GameServer.Account player = mFixture.BootToMain("Breaker");
			mFixture.Tap("BB/mMainScreen/Menu/buttonQuest");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestStagePrefab(Clone)#0");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestAreaPrefab(Clone)#0");
			mFixture.Tap("BB/mMainScreen/PanelHolderPrefab(Clone)/_QuestAreaSelect/SelectFriendPanelPrefab(Clone)");
			mFixture.Tap("BB/mMainScreen/PanelHolderPrefab(Clone)/_QuestFriendSelect/QuestDeckSelectControl/DecideButton");
			mFixture.Tap("GameContext/mDefaultScreen/TipsBGPrefab(Clone)");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown("BB/mGameScreen") && Fsm("BB/mGameScreen").Fsm.ActiveStateName == "VsEnemy", 600), "no stage");
			// Read after the stage has started, so the quest's cost is already taken. The resume
			// must not change it.
			int stamina = player.Stamina;
			mFixture.Restart();
			mFixture.Boot();
			mFixture.Tap("Boot/titleRoot/TitleButton");
			// Button1 takes the resume; the decline test answers the same offer with Button0.
			mFixture.Tap("CommonDialog/Button1");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown("BB/mGameScreen") && Fsm("BB/mGameScreen").Fsm.ActiveStateName == "VsEnemy", 3000), "not resumed: " + Fsm("BB").Fsm.ActiveStateName);
			Assert.True(GameContext.instance.mIsResume);
			Assert.Equal(101, GameContext.instance.QuestMstID);
			Assert.Equal(stamina, player.Stamina);
			Assert.Equal("101", player.QuestInPlay);
		}

		// paused while the player walks on after the first wave fell (no shot taken then) and given up: the quest ends on the server with nothing won, and its results lead back to the main screen
		[Fact]
		public void AQuestGivenUpBetweenShotsEndsOnTheServer()
		{
			GameServer.Account player = mFixture.BootToMain("Quitter");
			mFixture.Tap("BB/mMainScreen/Menu/buttonQuest");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestStagePrefab(Clone)#0");
			PlayMakerFSM game = StartStage("SelectQuestAreaPrefab(Clone)#0");
			bool fell = false;
			Assert.True(GameFixture.RunUntil(() => {
				// Touches only while a shot is allowed. fell latches on the first BeatOut. The
				// wait ends on the Walk after it, when no shot is in flight.
				if (game.Fsm.ActiveStateName == "VsEnemy" && GameContext.instance.getGameControllerScript().isShootOk)
				{
					mFixture.Host.Touch(320, 300);
				}
				fell |= game.Fsm.ActiveStateName == "BeatOut";
				return fell && game.Fsm.ActiveStateName == "Walk";
			}, 3000), "no wave fell");
			mFixture.Tap("BB/mGameScreen/PauseButton");
			mFixture.Tap("CommonDialog/Button1");
			mFixture.Tap("CommonDialog/Button1");
			Assert.True(GameFixture.RunUntil(() => player.QuestInPlay == null, 600), "not ended: " + game.Fsm.ActiveStateName);
			Assert.DoesNotContain("101", player.ClearedQuests);
			string zeni = "BB/mGameScreen/QuestResultPrefab(Clone)/mLabelZeni";
			// Nothing won: the result shows 0 zeni.
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(zeni) && GameHost.Commands.Find(zeni).GetComponent<UILabel>().text == "0ゼニ", 600), "no result");
			CloseResult();
		}

		// a quest broken off mid-stage and its resume declined at the next start: the start after that goes to the main screen, and a new quest starts and clears
		[Fact]
		public void AResumeDeclinedIsNotOfferedAgain()
		{
			GameServer.Account player = mFixture.BootToMain("Decliner");
			player.ScenesSeen.Add("1");
			mFixture.Tap("BB/mMainScreen/Menu/buttonQuest");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestStagePrefab(Clone)#0");
			StartStage("SelectQuestAreaPrefab(Clone)#0");
			mFixture.Restart();
			mFixture.Boot();
			mFixture.Tap("Boot/titleRoot/TitleButton");
			Assert.True(GameFixture.RunUntil(() => CommonDialog.Exists() && CommonDialog.GetInstance().IsShow() && CommonDialog.GetInstance().getID() == 171, 3000), "no resume offered");
			mFixture.Tap("CommonDialog/Button0");
			// Declining the resume asks again, with dialog 172, whether to discard the stage.
			Assert.True(GameFixture.RunUntil(() => CommonDialog.GetInstance().IsShow() && CommonDialog.GetInstance().getID() == 172, 60), "no discard asked");
			mFixture.Tap("CommonDialog/Button1");
			Assert.True(GameFixture.RunUntil(mFixture.ReportDone, 6000), "no main screen");
			// A second start, to show the resume is not offered again; ReportDone reaching the
			// main screen proves it.
			Relogin();
			mFixture.Tap("BB/mMainScreen/Menu/buttonQuest");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestStagePrefab(Clone)#0");
			PlayStage(player, "SelectQuestAreaPrefab(Clone)#0", "101");
			// PlayStage ends on the client's result, so the server's end is awaited here.
			Assert.True(GameFixture.RunUntil(() => player.QuestInPlay == null, 600), "not ended");
			Assert.Contains("101", player.ClearedQuests);
		}

		// the same device logs in again into the main screen (what the server was given shows)
		void Relogin()
		{
			mFixture.Restart();
			mFixture.Boot();
			mFixture.Tap("Boot/titleRoot/TitleButton");
			Assert.True(GameFixture.RunUntil(mFixture.ReportDone, 6000), "no main screen");
		}

		// a quest costing more than the stamina left: the panel shows the stamina, the drink recovers it, and a tap on the quest then starts it
		[Fact]
		public void TooLittleStaminaOffersTheDrinkAndTheQuestThenStarts()
		{
			GameServer.Account player = mFixture.BootToMain("Tired");
			player.Stamina = 2;
			player.StaminaDate = DateTime.UtcNow;
			player.AddAsset(3, (int)Item.CountGroup.STAMINA_CURE, 1, mFixture.Server.Master);
			int drinks = player.AssetCount(3, (int)Item.CountGroup.STAMINA_CURE);
			// Stamina and drinks were changed on the server only; the relogin sends them to the
			// client.
			Relogin();
			mFixture.Tap("BB/mMainScreen/Menu/buttonQuest");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestStagePrefab(Clone)#0");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestAreaPrefab(Clone)#0");
			string panel = "BB/mMainScreen/StaminaRecoverPanel(Clone)";
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(panel), 60), "no panel");
			PlayerLoop.RunFrames(2);
			// 2 is less than quest 101's 3, so the panel shows up in place of the helper select.
			Assert.Equal("Not enough stamina: 2/" + player.StaminaMax, GameHost.Commands.Find(panel + "/mLabelStamina").GetComponent<UILabel>().text);
			mFixture.Tap(panel + "/ItemButton");
			mFixture.Tap("CommonDialog/Button1");
			Assert.True(GameFixture.RunUntil(() => !GameFixture.Shown(panel), 600), "panel stays");
			// The drink count drops by one, and the stamina goes to its maximum.
			Assert.Equal(drinks - 1, player.AssetCount(3, (int)Item.CountGroup.STAMINA_CURE));
			Assert.Equal(player.StaminaMax, player.Stamina);
			mFixture.Tap("CommonDialog/Button0");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestAreaPrefab(Clone)#0");
			mFixture.Tap("BB/mMainScreen/PanelHolderPrefab(Clone)/_QuestAreaSelect/SelectFriendPanelPrefab(Clone)");
			mFixture.Tap("BB/mMainScreen/PanelHolderPrefab(Clone)/_QuestFriendSelect/QuestDeckSelectControl/DecideButton");
			mFixture.Tap("GameContext/mDefaultScreen/TipsBGPrefab(Clone)");
			Assert.True(GameFixture.RunUntil(() => player.QuestInPlay == "101", 600), "not started");
			// Only the quest's 3 is spent from the refilled maximum.
			Assert.Equal(player.StaminaMax - 3, player.Stamina);
		}

		// a shot at the start of each of the player's turns, until the dialog asked for shows
		// a touch as each turn starts, and another while the turn goes on long after it (a touch may fire no shot)
		bool ShootEachTurnUntilDialog(PlayMakerFSM game, int dialog)
		{
			bool shot = false;
			int idle = 0;
			return GameFixture.RunUntil(() => {
				bool turn = game.Fsm.ActiveStateName == "VsEnemy" && GameContext.instance.getGameControllerScript().isShootOk;
				// idle counts the frames of one turn in a row, and restarts when the turn ends.
				idle = turn ? idle + 1 : 0;
				// A touch when a turn begins (shot was false the frame before), and again after
				// 120 frames of the same turn, since a touch may fire no shot.
				if (turn && (!shot || idle > 120))
				{
					mFixture.Host.Touch(320, 300);
					idle = 0;
				}
				// shot holds the previous frame's turn state, so a turn start is seen as a change
				// from false to true.
				shot = turn;
				return CommonDialog.Exists() && CommonDialog.GetInstance().IsShow() && CommonDialog.GetInstance().getID() == dialog;
			}, 6000);
		}

		// the rooftop boss outlasts a player who hits once a turn: its attacks take the player's life, the continue spends a gold skull
		// and the stage goes on; beaten again, the player gives up and the quest ends uncleared
		[Fact]
		public void AStageIsLostContinuedWithAGoldSkullAndThenRetired()
		{
			GameServer.Account player = mFixture.BootToMain("Loser");
			// With 101 and 102 cleared, row #2 is quest 103, the one checked as uncleared at the
			// end.
			player.ClearedQuests.Add("101");
			player.ClearedQuests.Add("102");
			player.Exp = 30;
			// the commercial shown to level 2 seen already
			player.ScenesSeen.Add("1");
			// Gold skulls are counted on the server before the stage; a continue spends one.
			int skulls = player.AssetCount(5, 1);
			Relogin();
			mFixture.Tap("BB/mMainScreen/Menu/buttonQuest");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestStagePrefab(Clone)#0");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestAreaPrefab(Clone)#2");
			mFixture.Tap("BB/mMainScreen/PanelHolderPrefab(Clone)/_QuestAreaSelect/SelectFriendPanelPrefab(Clone)");
			mFixture.Tap("BB/mMainScreen/PanelHolderPrefab(Clone)/_QuestFriendSelect/QuestDeckSelectControl/DecideButton");
			mFixture.Tap("GameContext/mDefaultScreen/TipsBGPrefab(Clone)");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown("BB/mGameScreen") && Fsm("BB/mGameScreen").Fsm.ActiveStateName == "VsEnemy", 600), "no stage");
			PlayMakerFSM game = Fsm("BB/mGameScreen");
			Assert.True(ShootEachTurnUntilDialog(game, (int)CommonDialog.DialogID.CONTINUE), "not lost: " + game.Fsm.ActiveStateName);
			Assert.True(GameContext.instance.mPlayerStat.isDead);
			mFixture.Tap("CommonDialog/Button1");
			Assert.True(GameFixture.RunUntil(() => CommonDialog.GetInstance().IsShow() && CommonDialog.GetInstance().getID() == (int)CommonDialog.DialogID.CONTINUE_CONFIRM, 60), "no confirm");
			mFixture.Tap("CommonDialog/Button1");
			Assert.True(GameFixture.RunUntil(() => game.Fsm.ActiveStateName == "VsEnemy", 600), "not continued: " + game.Fsm.ActiveStateName);
			Assert.Equal(skulls - 1, player.AssetCount(5, 1));
			// The client's count has to agree with the server's after the continue.
			Assert.Equal(skulls - 1, GameContext.instance.GetAssetCount(Item.CountGroup.GOLD_SKULL));
			Assert.False(GameContext.instance.mPlayerStat.isDead);
			Assert.True(ShootEachTurnUntilDialog(game, (int)CommonDialog.DialogID.CONTINUE), "not lost again: " + game.Fsm.ActiveStateName);
			// Button0 turns down the second continue, which retires the quest.
			mFixture.Tap("CommonDialog/Button0");
			Assert.True(GameFixture.RunUntil(() => player.QuestInPlay == null, 600), "not retired: " + game.Fsm.ActiveStateName);
			Assert.DoesNotContain("103", player.ClearedQuests);
			// Retiring costs no skull; only the one continue spent has been taken.
			Assert.Equal(skulls - 1, player.AssetCount(5, 1));
		}
	}
}
