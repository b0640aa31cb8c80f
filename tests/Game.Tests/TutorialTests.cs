using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class TutorialTests
	{
		readonly GameFixture mFixture;

		public TutorialTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		static string SceneState()
		{
			return GameObject.Find("BB").GetComponent<PlayMakerFSM>().ActiveStateName;
		}

		// the tutorial's stage has been asked of the server: the scene has left its tutorial state for the game screen
		bool StageStarted(GameServer.Account me)
		{
			return me.QuestInPlay == "101" && SceneState() != "Tutorial";
		}

		[Fact]
		public void ANewPlayerChoosesAStarterAndGoesOnToTheTutorialStage()
		{
			GameServer.Account me = mFixture.NewPlayer("Starter");
			Assert.True(GameFixture.RunUntil(() => SceneState() == "Tutorial"));
			TutorialCharSelScript sel = null;
			Assert.True(GameFixture.RunUntil(() => (sel = UnityEngine.Object.FindObjectOfType<TutorialCharSelScript>()) != null));
			GameObject mng = sel.gameObject;
			// the opening's pages and the guide's words, each tapped on when it may be, until the choice waits
			bool guided = false;
			Assert.True(GameFixture.RunUntil(() => {
				bool window = GameObject.Find("HowToWindow(Clone)") != null;
				guided |= window;
				if (guided && !window && !sel.mBlackBG.activeSelf)
				{
					return true;
				}
				UICamera.Click(mng.transform.Find("ButtonMap").gameObject);
				UICamera.Click(mng.transform.Find("ButtonBG").gameObject);
				PlayerLoop.RunFrames(30);
				return false;
			}));
			PlayerLoop.RunFrames(60);
			Assert.Equal("Hanako", sel.mCharacter[1].mLabelName.text);
			UICamera.Click(mng.transform.Find("ButtonR").gameObject);
			PlayerLoop.RunFrames(2);
			Assert.Equal("2 / 3", sel.mLabel.text);
			UICamera.Click(mng.transform.Find("ButtonOK").gameObject);
			mFixture.Tap("CommonDialog/Button1");
			Assert.True(GameFixture.RunUntil(() => StageStarted(me), 600));
			GameServer.Account.Card card = me.Cards[me.Cards.Count - 1];
			Assert.Equal("1002", card.MstId);
			Assert.Equal(card.Id.ToString(), me.Decks[0][0]);
			Assert.Equal(1, GameContext.instance.mPlayerData.TutorialIndex);
			Assert.Contains(GameContext.instance.mCardData, c => c.mCardID == 1002);
		}

		// a restart at the saved step (the second stage): no second choice, the stage's own guide words tapped through,
		// the stage shot to its end, the step saved with updateTutorial/, then the main screen with the how-to over it
		[Fact]
		public void TheTutorialStageResumesAtTheSavedStepPlaysToItsEndAndTheMainScreenOpens()
		{
			GameServer.Account me = mFixture.NewPlayer("Stager");
			me.TutorialIndex = 2;
			mFixture.Restart();
			mFixture.Boot();
			mFixture.Tap("Boot/titleRoot/TitleButton");
			Assert.True(GameFixture.RunUntil(() => StageStarted(me)));
			Assert.Null(UnityEngine.Object.FindObjectOfType<TutorialCharSelScript>());
			int frame = 0;
			string states = "";
			Assert.True(GameFixture.RunUntil(() => {
				PlayMakerFSM game = GameObject.Find("BB/mGameScreen")?.GetComponent<PlayMakerFSM>();
				TutorialGameScript tutorial = UnityEngine.Object.FindObjectOfType<TutorialGameScript>();
				string state = tutorial == null ? "" : tutorial.GetComponent<PlayMakerFSM>().ActiveStateName;
				if (!states.EndsWith(" " + state))
				{
					states += " " + state;
				}
				if (++frame % 20 != 0)
				{
					return false;
				}
				// the guide's words wait for a tap on the screen-wide button; else a shot while the stage takes them
				if (tutorial != null && tutorial.mBGCollisionObj.activeInHierarchy)
				{
					UICamera.Click(tutorial.mBGCollisionObj);
				}
				else if (game != null && (game.ActiveStateName == "VsEnemy" || game.ActiveStateName == "BossLastAttack"))
				{
					mFixture.Host.Touch(320, 300);
				}
				if (GameFixture.Shown("BB/mGameScreen/QuestResultPrefab(Clone)/mButtonObj"))
				{
					mFixture.Host.Click("BB/mGameScreen/QuestResultPrefab(Clone)/mButtonObj");
				}
				return mFixture.ReportDone();
			}, 12000), states);
			Assert.Contains(" StateCheck S01_01 S01_02 HowToDefeat SendData01 ", states);
			Assert.Equal(3, me.TutorialIndex);
			Assert.Equal(2, me.TutorialEndIndex);
			Assert.Equal(3, GameContext.instance.mPlayerData.TutorialIndex);
			Assert.NotNull(GameContext.instance.getMainScreenScript().mHowToMngScript);
		}

		[Fact]
		public void TheHowToPointsAtTheNextMenuAndSavesTheStepWhenItIsTapped()
		{
			GameServer.Account me = mFixture.NewPlayer("Guided");
			// the stages are behind the player: the how-to's step
			me.TutorialIndex = 3;
			mFixture.Restart();
			mFixture.Boot();
			mFixture.Tap("Boot/titleRoot/TitleButton");
			Assert.True(GameFixture.RunUntil(mFixture.ReportDone, 6000));
			HowToMngScript howTo = GameContext.instance.getMainScreenScript().mHowToMngScript;
			PlayMakerFSM fsm = howTo.GetComponent<PlayMakerFSM>();
			// the guide's words, then the card menu (its starter and two more cards: the power-up) is pointed at
			Assert.True(GameFixture.RunUntil(() => GameObject.Find("HowToWindow(Clone)") != null));
			PlayerLoop.RunFrames(40);
			UICamera.Click(howTo.mBlackBGHolder);
			Assert.True(GameFixture.RunUntil(() => fsm.ActiveStateName == "PressPowerUp", 10));
			Assert.Equal(3, me.TutorialIndex);
			mFixture.Tap("BB/mMainScreen/Menu/buttonCard");
			Assert.True(GameFixture.RunUntil(() => howTo == null));
			Assert.Equal(4, me.TutorialIndex);
			Assert.Equal(4, GameContext.instance.mPlayerData.TutorialIndex);
		}

		[Fact]
		public void TheSummaryEndsTheTutorial()
		{
			GameServer.Account me = mFixture.NewPlayer("Summary");
			me.TutorialIndex = 6;
			mFixture.Restart();
			mFixture.Boot();
			mFixture.Tap("Boot/titleRoot/TitleButton");
			Assert.True(GameFixture.RunUntil(mFixture.ReportDone, 6000));
			TutorialSummaryScript summary = null;
			Assert.True(GameFixture.RunUntil(() => (summary = UnityEngine.Object.FindObjectOfType<TutorialSummaryScript>()) != null));
			for (int i = 0; i < 3; i++)
			{
				UICamera.Click(summary.transform.Find("Next").gameObject);
			}
			Assert.True(GameFixture.RunUntil(() => me.TutorialEnd == 1));
			Assert.True(GameFixture.RunUntil(() => GameContext.instance.mPlayerData.TutorialEnd));
			Assert.Equal(6, me.TutorialEndIndex);
			// the guide gone, the main screen goes on as for any player
			PlayerLoop.RunFrames(300);
			Assert.Equal("MainScreen", SceneState());
			Assert.True(GameContext.instance.getMainScreenScript().mHowToMngScript == null);
		}
	}
}
