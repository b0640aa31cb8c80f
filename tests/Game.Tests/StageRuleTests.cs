using _Card;
using _Member;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class StageRuleTests
	{
		readonly GameFixture mFixture;

		public StageRuleTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		// quest 101 chosen from the main screen and its stage taking shots
		GameControllerScript Stage(string name)
		{
			mFixture.BootToMain(name);
			mFixture.Tap("BB/mMainScreen/Menu/buttonQuest");
			// First stage, first area, then friend, deck and the tips screen, each tap in the
			// order the screens come.
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestStagePrefab(Clone)#0");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestAreaPrefab(Clone)#0");
			mFixture.Tap("BB/mMainScreen/PanelHolderPrefab(Clone)/_QuestAreaSelect/SelectFriendPanelPrefab(Clone)");
			mFixture.Tap("BB/mMainScreen/PanelHolderPrefab(Clone)/_QuestFriendSelect/QuestDeckSelectControl/DecideButton");
			mFixture.Tap("GameContext/mDefaultScreen/TipsBGPrefab(Clone)");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown("BB/mGameScreen"), 600), "no game screen");
			GameControllerScript game = GameHost.Commands.Find("BB/mGameScreen").GetComponent<GameControllerScript>();
			// "VsEnemy" is the state in which the stage takes shots.
			Assert.True(GameFixture.RunUntil(() => game.Fsm.ActiveStateName == "VsEnemy", 600), "no stage");
			return game;
		}

		// the pause button while the stage takes shots: the pause dialog opens and the stage stands still
		[Fact]
		public void ThePauseButtonOpensThePauseDialog()
		{
			Stage("Pauser");
			// The pause is pressed only once shots are allowed.
			Assert.True(GameFixture.RunUntil(() => GameContext.instance.getGameControllerScript().isShootOk, 300));
			mFixture.Tap("BB/mGameScreen/PauseButton");
			Assert.True(GameFixture.RunUntil(() => CommonDialog.Exists() && CommonDialog.GetInstance().IsShow(), 60), "no dialog");
			Assert.Equal(134, CommonDialog.GetInstance().getID());
			// Pausing sets the time scale to 0, so the stage stands still.
			Assert.Equal(0f, Time.timeScale);
		}

		// a deck of one attacker of the given attack and attribute, no skills or bonuses
		static MemberData OneAttacker(int atk, CardParam.ATTR attr)
		{
			MemberData md = GameContext.instance.mMemberData;
			foreach (MemberParam m in md.mMainMember)
			{
				// Every main and sub slot gets an empty card, so only slot 0 attacks.
				m.mCardData = new CardData();
			}
			foreach (MemberParam m in md.mSubMember)
			{
				m.mCardData = new CardData();
			}
			md.mMainMember[0].mCardData = new CardData { mCardID = 1, mOffence = atk, mAttr = attr };
			md.resetParamAll();
			// A turn skill of +0.5 turns 300 into 450 below.
			md._skillCorrectionValueTurn = 0.5f;
			return md;
		}

		// 攻撃力÷10－(防御力)÷20 per member, the attribute rate, the skills' share; full combo and fever by their own factors
		[Fact]
		public void TheDeckHitsForTheWorkedDamageAndEachDamagingHitCountsACombo()
		{
			GameControllerScript game = Stage("Hitter");
			// quest 101's first enemy: a tiger of defence 10 and life 60; the phoenix beats the tiger
			MemberData md = OneAttacker(3000, CardParam.ATTR.ATTR_PHOENIX);
			// Reads the attribute and defence of the stage's current enemy.
			md.setEnemyAttr();
			Assert.Equal(CardParam.ATTR.ATTR_TIGER, md.mEnemyAttr);
			Assert.Equal(10f, md.mDefEnm);
			// (3000 - 10/10) * 2 / 20 = 299.9 -> 300; with the turn skill's +50%: 450
			Assert.Equal(300f, md._atkPoint);
			Assert.Equal(450f, md._dmgHit);
			// full combo: (3000*4 - 10/10) * 2 / 5 = 4799.6 -> 4800
			Assert.Equal(4800f, md._fullComboPoint);
			// in fever only the slot's member hits: (3000 - 10/10) * 2 / 1.3 = 4613.8 -> 4614, *1.5 -> 6921
			GameContext.instance.mPlayerStat._IsFever = true;
			GameContext.instance.mPlayerStat._FeverSlotDecideID = 0;
			md.battlePointCalc();
			Assert.Equal(6921f, md._dmgHit);
			GameContext.instance.mPlayerStat._IsFever = false;
			// Fever off and recomputed, so the pin hit below uses the normal 450.
			md.battlePointCalc();

			// a ball falls on a red pin in front of the enemy: the pin's 10 times the hit goes to the enemy, and the combo counts it
			TargetObjScript pin = null;
			foreach (TargetObjScript t in Object.FindObjectsOfType<TargetObjScript>())
			{
				// The first active pin that deals damage and faces an enemy.
				if (t.gameObject.activeInHierarchy && t.mDamagePoint > 0 && t.mEnemyIndex >= 0)
				{
					pin = t;
					break;
				}
			}
			Assert.NotNull(pin);
			EnemyControllerScript enemies = game.getEnemyControllerScript();
			int combo = game.getCombo();
			game.addDamage(pin.mEnemyIndex, md._dmgHit * pin.mDamagePoint, 1f, pin.transform.position, pin.mPin, ShotParamScript.ShotStat._NORMAL);
			Assert.Equal(combo + 1, game.getCombo());
			// 450 times the pin's 10 is 4500, well over a life of 60.
			Assert.True(enemies.getScript(pin.mEnemyIndex).isDead());
		}

		// a touch on the screen shoots; the gauge fills by the pins' fever power up to full, and a swipe then starts fever
		[Fact]
		public void ATouchShootsAndAFullGaugeWithASwipeStartsFever()
		{
			GameControllerScript game = Stage("Swiper");
			Assert.True(GameFixture.RunUntil(() => game.isShootOk, 300));
			int balls = Object.FindObjectsOfType<PlayerShotScript>().Length;
			mFixture.Host.Touch(320f, 300f);
			// One touch adds exactly one ball.
			Assert.Equal(balls + 1, Object.FindObjectsOfType<PlayerShotScript>().Length);

			PlayerStat stat = GameContext.instance.mPlayerStat;
			stat._feverCount = 0f;
			game.addFever(0.6f);
			// Compared to four places, since the float sum is not exact.
			Assert.Equal(0.6f, stat._feverCount, 4);
			game.addFever(0.6f);
			// 0.6 + 0.6 must stop at 1, a full gauge.
			Assert.Equal(1f, stat._feverCount);
			Assert.False(stat._IsFever);
			// the finger goes down on the full gauge and moves 100 points: fever starts and the stage plays its fever
			Input.SetMouse(new Vector3(320f, 300f, 0f), true);
			PlayerLoop.RunFrames(1);
			Assert.True(UICamera.Press(GameHost.Commands.Find("BB/mGameScreen/mPlayerScript/mGaugeObject")));
			PlayerLoop.RunFrames(1);
			Input.SetMouse(new Vector3(320f, 400f, 0f), true);
			Assert.True(GameFixture.RunUntil(() => game.Fsm.ActiveStateName == "FeverStartEffect", 30), "no fever: " + game.Fsm.ActiveStateName);
			Assert.True(stat._IsFever);
			// The finger is lifted so no press is left held for the next test.
			Input.SetMouse(new Vector3(320f, 400f, 0f), false);
		}
	}
}
