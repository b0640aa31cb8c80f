using System;
using System.Linq;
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

		/// <summary>
		/// This throws if no "BB" object is loaded, since GameObject.Find then returns null.
		/// </summary>
		static string SceneState()
		{
			return GameObject.Find("BB").GetComponent<PlayMakerFSM>().ActiveStateName;
		}

		// the tutorial's stage has been asked of the server: the scene has left its tutorial state for the game screen
		bool StageStarted(GameServer.Account me)
		{
			// Both must hold: the quest "101" on the server alone, or a state other than Tutorial
			// alone, can be true too early.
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
				// Both buttons are clicked every round, with 30 frames between rounds.
				UICamera.Click(mng.transform.Find("ButtonMap").gameObject);
				UICamera.Click(mng.transform.Find("ButtonBG").gameObject);
				PlayerLoop.RunFrames(30);
				return false;
			}));
			PlayerLoop.RunFrames(60);
			Assert.Equal("Hanako", sel.mCharacter[1].mLabelName.text);
			// each starter's one attribute has its mark
			Assert.Equal("characterselect_sasori", sel.mCharacter[2].mSpriteAttr.spriteName);
			UICamera.Click(mng.transform.Find("ButtonR").gameObject);
			PlayerLoop.RunFrames(2);
			// After one press right, the second of three starters is shown.
			Assert.Equal("2 / 3", sel.mLabel.text);
			UICamera.Click(mng.transform.Find("ButtonOK").gameObject);
			mFixture.Tap("CommonDialog/Button1");
			Assert.True(GameFixture.RunUntil(() => StageStarted(me), 600));
			// The starter is the last card added to the account.
			GameServer.Account.Card card = me.Cards[me.Cards.Count - 1];
			Assert.Equal("1002", card.MstId);
			// Deck slots hold card ids as strings, and "0" is an empty slot.
			Assert.Equal(card.Id.ToString(), me.Decks[0][0]);
			// the first deck is the starter and one other: the guide's steps start from a deck of two
			Assert.NotEqual("0", me.Decks[0][1]);
			Assert.Equal("0", me.Decks[0][2]);
			Assert.Equal(1, GameContext.instance.mPlayerData.TutorialIndex);
			Assert.Contains(GameContext.instance.mCardData, c => c.mCardID == 1002);
		}

		// a restart at the saved step (the second stage): no second choice, the stage's own guide words tapped through,
		// the stage shot to its end, the step saved with updateTutorial/, then the main screen with the how-to over it
		[Fact]
		public void TheTutorialStageResumesAtTheSavedStepPlaysToItsEndAndTheMainScreenOpens()
		{
			GameServer.Account me = mFixture.NewPlayer("Stager");
			// The step is set on the server before the restart, so the boot resumes at step 2.
			me.TutorialIndex = 2;
			mFixture.Restart();
			mFixture.Boot();
			mFixture.Tap("Boot/titleRoot/TitleButton");
			Assert.True(GameFixture.RunUntil(() => StageStarted(me)));
			Assert.Null(UnityEngine.Object.FindObjectOfType<TutorialCharSelScript>());
			bool ownController;
			string states = PlayStages(mFixture.ReportDone, out ownController);
			Assert.Contains(" StateCheck S01_01 S01_02 HowToDefeat SendData01 ", states);
			Assert.False(ownController);
			Assert.Equal(3, me.TutorialIndex);
			// The stage ended at step 2, and the next step is 3.
			Assert.Equal(2, me.TutorialEndIndex);
			Assert.Equal(3, GameContext.instance.mPlayerData.TutorialIndex);
			Assert.NotNull(GameContext.instance.getMainScreenScript().mHowToMngScript);
		}

		// the tutorial's stages as a player plays them until done: the guide's words tapped, a shot while the stage takes them, the
		// results closed; the states the stage's script went through
		string PlayStages(Func<bool> done, out bool ownController)
		{
			// states gets a name only when it differs from the last one written. While no tutorial
			// script exists, the empty state adds a single trailing space. That is why the
			// expected runs can end in "SendData01 ".
			int frame = 0;
			string states = "";
			bool own = false;
			Assert.True(GameFixture.RunUntil(() => {
				PlayMakerFSM game = GameObject.Find("BB/mGameScreen")?.GetComponent<PlayMakerFSM>();
				TutorialGameScript tutorial = UnityEngine.Object.FindObjectOfType<TutorialGameScript>();
				string state = tutorial == null ? "" : tutorial.GetComponent<PlayMakerFSM>().ActiveStateName;
				// the stage's script works the scene's game screen, with no controller of its own
				own |= tutorial != null && tutorial.GetComponentsInChildren<GameControllerScript>(true).Length > 0;
				if (!states.EndsWith(" " + state))
				{
					states += " " + state;
				}
				// States are logged every frame, but the test acts only every 20th frame.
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
					// A touch at screen point 320,300 is the shot, given only while the game
					// screen is in VsEnemy or BossLastAttack.
					mFixture.Host.Touch(320, 300);
				}
				// Any result or tips screen shown in this round is clicked through.
				foreach (string button in new[] { "BB/mGameScreen/QuestResultPrefab(Clone)/mButtonObj", "GameContext/mDefaultScreen/TipsBGPrefab(Clone)",
					"BB/mGameScreen/ResultDispPrefab(Clone)/mButtonTrns" })
				{
					if (GameFixture.Shown(button))
					{
						mFixture.Host.Click(button);
					}
				}
				return done();
			}, 12000), states);
			ownController = own;
			return states;
		}

		const string Holder_ = "BB/mMainScreen/PanelHolderPrefab(Clone)/";

		// the same device started again, through the login report into the main screen with the guide over it
		HowToMngScript GuideAfterRestart()
		{
			mFixture.Restart();
			mFixture.Boot();
			mFixture.Tap("Boot/titleRoot/TitleButton");
			Assert.True(GameFixture.RunUntil(mFixture.ReportDone, 6000));
			return GameContext.instance.getMainScreenScript().mHowToMngScript;
		}

		// the guide's words shown: a tap on the screen goes on
		void TapWords(HowToMngScript howTo, string words)
		{
			UILabel label = null;
			// The label's text carries the "[000000]" prefix before the words. The result here is
			// not asserted; the Assert.Equal below reports the last text seen.
			GameFixture.RunUntil(() => (label = GameObject.Find("HowToWindow(Clone)/mLabel")?.GetComponent<UILabel>()) != null && label.text == "[000000]" + words, 600);
			Assert.Equal("[000000]" + words, label?.text);
			PlayerLoop.RunFrames(40);
			UICamera.Click(howTo.mHolderObj);
		}

		// step 3 with one member in the deck and one more card: the guide has the second member put in, saves the step,
		// and goes on in the same run
		[Fact]
		public void TheGuideHasTheDeckFilledSavesTheStepAndGoesOn()
		{
			GameServer.Account me = mFixture.NewPlayer("Guided");
			// This is step 3 with the stage at step 2 and the gacha done. Card 1003 is removed and
			// slots 1 and 2 are emptied. The second member is kept in second so it can be put
			// back.
			me.TutorialIndex = 3;
			me.TutorialEndIndex = 2;
			me.TutorialGachaEnd = 1;
			me.Cards.RemoveAll(c => c.MstId == "1003");
			string second = me.Decks[0][1];
			me.Decks[0][1] = "0";
			me.Decks[0][2] = "0";
			HowToMngScript howTo = GuideAfterRestart();
			PlayMakerFSM fsm = howTo.GetComponent<PlayMakerFSM>();
			TapWords(howTo, "Your deck needs a second member. Tap Card, then Deck, then the empty place.");
			// The limit is short because PressMember has to follow the words at once.
			Assert.True(GameFixture.RunUntil(() => fsm.ActiveStateName == "PressMember", 10));
			mFixture.Tap("BB/mMainScreen/Menu/buttonCard");
			mFixture.Tap(Holder_ + "_Card/Menu/DeckButton");
			mFixture.Tap(Holder_ + "_MemberSelect/mDeckPanelOriginal/Member1/ChangeButton");
			Assert.True(GameFixture.RunUntil(() => fsm.ActiveStateName == "waitM1", 300));
			// The step is still 3 while the guide waits, and is saved only once the member is in.
			Assert.Equal(3, me.TutorialIndex);
			Fusion.CharaPanelController card = null;
			// This is the active panel whose card has the unique id held in second.
			Assert.True(GameFixture.RunUntil(() => (card = UnityEngine.Object.FindObjectsOfType<Fusion.CharaPanelController>().FirstOrDefault(p => p.GetCardData() != null && p.GetCardData().mUniqueID == second && p.gameObject.activeInHierarchy)) != null, 300));
			UICamera.Click(card.GetComponentInChildren<UIButtonMessage_PressHoldOrClick>().gameObject);
			// the member in, the step is saved, and the guide goes on in the same run from its check of what to guide next
			Assert.True(GameFixture.RunUntil(() => me.TutorialIndex == 4, 600));
			Assert.Equal(second, me.Decks[0][1]);
			// the server's answer reaches the game a few frames after the server has saved the step
			Assert.True(GameFixture.RunUntil(() => GameContext.instance.mPlayerData.TutorialIndex == 4, 60));
			Assert.True(GameFixture.RunUntil(() => GameObject.Find("HowToWindow(Clone)") != null));
			// This compares with != null, so a destroyed guide counts as gone.
			Assert.True(howTo != null);
		}

		// steps 3 to 6 in one run, from a deck of two and the stages' drops: the power-up (the base, every other card as material,
		// the fusion), the quest (the tutorial's chapter and quest, a helper, played with the guide's words), the last stage, the summary
		[Fact]
		public void ANewPlayerGoesThroughStepsThreeToSixInOneRun()
		{
			GameServer.Account me = mFixture.NewPlayer("Learner");
			me.TutorialIndex = 3;
			me.TutorialEndIndex = 2;
			// Slot 2 is emptied. The two 1002 cards and 1000 money stand for the stages' drops and
			// pay that the fusion uses.
			me.Decks[0][2] = "0";
			// the two stages' drops and pay
			me.AddCard("1002", mFixture.Server.Master);
			me.AddCard("1002", mFixture.Server.Master);
			mFixture.Server.AddMoney(me, 1000);
			HowToMngScript howTo = GuideAfterRestart();
			PlayMakerFSM fsm = howTo.GetComponent<PlayMakerFSM>();
			TapWords(howTo, "Cards you do not use can make your partner stronger. Tap Card, then Power Up.");
			mFixture.Tap("BB/mMainScreen/Menu/buttonCard");
			mFixture.Tap(Holder_ + "_Card/Menu/PowerUpButton");
			Assert.True(GameFixture.RunUntil(() => fsm.ActiveStateName == "PressSelecterPowerUpTgt", 300));
			// The base is the deck's leader.
			CardTests.Pick(me.Decks[0][0], GameHost.Commands.Find(Holder_ + "CardHolder/Tab01/CharaSelector(Clone)").transform);
			string top = Holder_ + "CardHolder/Tab01/InnerHolder00/Tab/";
			mFixture.Tap(top + "mMaterialCharBox/CharaPanel(Clone)#0/mUIBM");
			string materials = Holder_ + "CardHolder/Tab01/InnerHolder01/Tab/FusionMaterialSelectPrefab(Clone)/";
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(materials + "DecideButton"), 300));
			// The materials are every card outside the deck, listed in full before any is picked.
			foreach (GameServer.Account.Card card in me.Cards.Where(c => !me.InDeck(c.Id.ToString())).ToList())
			{
				CardTests.Pick(card.Id.ToString(), GameHost.Commands.Find(materials).transform);
			}
			mFixture.Tap(materials + "DecideButton");
			mFixture.Tap(top + "FusionTopPrefab(Clone)/FusionButton");
			mFixture.Tap("CommonDialog/Button1");
			TapWords(howTo, "Your partner got stronger! The more you fuse, the higher the level.");
			// After the fusion only the deck's two cards remain.
			Assert.Equal(2, me.Cards.Count);
			TapWords(howTo, "Next, a quest. It waits under Quest.");
			// the power-up's step saved, the guide goes on to the quest
			TapWords(howTo, "Let us go on a quest. Tap Quest.");
			Assert.Equal(4, me.TutorialIndex);
			mFixture.Tap("BB/mMainScreen/Menu/buttonQuest");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestStagePrefab(Clone)#0");
			TapWords(howTo, "Enemies have attributes too. The mark shows which of them your leader beats.");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestAreaPrefab(Clone)#0");
			TapWords(howTo, "Pick a helper: the leader of their deck fights with you.");
			mFixture.Tap(Holder_ + "_QuestAreaSelect/SelectFriendPanelPrefab(Clone)");
			mFixture.Tap(Holder_ + "_QuestFriendSelect/QuestDeckSelectControl/DecideButton");
			mFixture.Tap("GameContext/mDefaultScreen/TipsBGPrefab(Clone)");
			Assert.True(GameFixture.RunUntil(() => me.QuestInPlay == "9002", 600));
			// the quest and the last stage, then the summary over the main screen
			TutorialSummaryScript summary = null;
			bool ownController;
			string states = PlayStages(() => ReportDoneOrSummary(ref summary), out ownController);
			Assert.Contains(" S02_01 HowToDefeat SendData01 ", states);
			Assert.Contains(" S03_01 HowToDefeat SendData01 ", states);
			for (int i = 0; i < 3; i++)
			{
				UICamera.Click(summary.transform.Find("Next").gameObject);
			}
			Assert.True(GameFixture.RunUntil(() => me.TutorialEnd == 1));
			// This is Unity's destroyed check: the guide object is gone once the tutorial ends.
			Assert.True(GameFixture.RunUntil(() => howTo == null));
			Assert.Equal("MainScreen", SceneState());
			// nothing of the power-up stays on under my page
			Assert.False(GameFixture.Shown(Holder_ + "CardHolder"));
		}

		/// <summary>
		/// ReportDone is called for what it does, and its result is dropped. Only the summary ends
		/// the wait.
		/// </summary>
		bool ReportDoneOrSummary(ref TutorialSummaryScript summary)
		{
			mFixture.ReportDone();
			summary = UnityEngine.Object.FindObjectOfType<TutorialSummaryScript>();
			return summary != null;
		}

		[Fact]
		public void TheSummaryEndsTheTutorial()
		{
			GameServer.Account me = mFixture.NewPlayer("Summary");
			me.TutorialIndex = 6;
			// Exp 40 is the input for the level and remaining-exp check below.
			me.Exp = 40;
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
			// the level and the exp still to go, as the server counts them: a level row's exp is where that level ends
			int lv = mFixture.Server.Master.LevelForExp(me.Exp);
			System.Collections.Hashtable row = mFixture.Server.Master.List("user_lv_mst").Cast<System.Collections.Hashtable>().First(r => r["lv"].ToString() == lv.ToString());
			Assert.Equal(lv.ToString(), GameObject.Find("BB/mMainScreen/mLvLabel").GetComponent<UILabel>().text);
			int remaining = int.Parse(row["exp"].ToString()) - me.Exp;
			Assert.True(remaining > 0);
			Assert.Equal("あと " + remaining, GameObject.Find("BB/mMainScreen/mLvRemainLabel").GetComponent<UILabel>().text);
		}
	}
}
