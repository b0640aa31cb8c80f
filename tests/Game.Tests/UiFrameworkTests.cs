/*
 * Tests of the UI framework as the screens use it: host paths that pick a row by index, the order
 * of a dialog's callbacks, the panel holder's jumps and back step, and a component that follows
 * its object's FSM by state-named methods. xUnit builds the class anew for each test, so the
 * constructor's NewDevice call runs before each one. The first test plays through the game's menus
 * on the shared fixture; the others build their objects directly and drive them with PlayerLoop
 * frames.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class UiFrameworkTests
	{
		readonly GameFixture mFixture;

		public UiFrameworkTests(GameFixture fixture)
		{
			mFixture = fixture;
			fixture.NewDevice();
		}

		[Fact]
		public void AHostPathWithAnIndexTapsTheNthOfTheRows()
		{
			mFixture.NewPlayer("RowHelper");
			mFixture.BootToMain("RowPicker");
			mFixture.Tap("BB/mMainScreen/Menu/buttonQuest");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestStagePrefab(Clone)#0");
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/SelectQuestAreaPrefab(Clone)#0");
			// "#1" picks the second row of that name under the path, counting from zero, as "#0"
			// picked the first in the taps above.
			string second = "BB/mMainScreen/PanelHolderPrefab(Clone)/_QuestAreaSelect/SelectFriendPanelPrefab(Clone)#1";
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(second), 300));
			// Without the index the path finds the first row; the two rows' helpers must differ,
			// or the tap below could not show which row was hit.
			string first = GameHost.Commands.Find(second.Replace("#1", "")).GetComponent<PanelButtonFriendSelectScript>().mQuestHelperPlayerData.PublicId;
			string chosen = GameHost.Commands.Find(second).GetComponent<PanelButtonFriendSelectScript>().mQuestHelperPlayerData.PublicId;
			Assert.NotEqual(first, chosen);
			// The host's listing names each row with its index, as the paths here use it.
			Assert.Contains("SelectFriendPanelPrefab(Clone)#1", GameHost.Commands.Show());

			mFixture.Tap(second);
			Assert.Equal(chosen, GameContext.instance.getQuestHelperPlayerId());
		}

		[Fact]
		public void DialogButtonThenClosedThenNextAfterAClick()
		{
			List<string> order = new List<string>();
			CommonDialog dialog = CommonDialog.GetInstance();
			// as the quest and boot screens do: the button sets what runs once the dialog is closed
			dialog.SetButton0_CallBack(() =>
			{
				order.Add("button0");
				CommonDialog.GetInstance().SetNextCallBack(() => order.Add("next"));
				return -1;
			});
			dialog.SetButton1_CallBack(() => { order.Add("button1"); return -1; });
			dialog.SetClosedCallBack(() => order.Add("closed"));
			dialog.Show(CommonDialog.TYPE.RETRY);
			PlayerLoop.RunFrames(1);
			Assert.True(dialog.IsShow());
			Assert.Equal("Could not reach the server.\nRetry, or restart the game?", dialog.contensLabel.text);
			Assert.Equal("Retry", dialog.transform.Find("Button0/Label").GetComponent<UILabel>().text);

			// One click runs the button's callback, then the closed callback, then the next one,
			// in that order.
			Assert.True(UICamera.Click(dialog.transform.Find("Button0").gameObject));
			Assert.Equal(new[] { "button0", "closed", "next" }, order);
			Assert.False(CommonDialog.IsExecDialog());
			Assert.False(dialog.transform.Find("Button1").gameObject.activeSelf);
		}

		[Fact]
		public void JumpPanelShowsThePanelOfTheStatAndDropsThePreviousOne()
		{
			// The holder's panels are looked up under "Panel/" plus the stat's name.
			PlayerLoop.RegisterPrefab("Panel/" + PanelState._Stat._Shop, () => new GameObject("ShopPanel"));
			PlayerLoop.RegisterPrefab("Panel/" + PanelState._Stat._Card, () => new GameObject("CardPanel"));
			PanelHolderScript holder = new GameObject("PanelHolder").AddComponent<PanelHolderScript>();

			Assert.True(holder.jumpPanel(PanelState._Stat._Shop));
			Assert.True(holder.jumpPanel(PanelState._Stat._Card));
			// Unity destroys objects at the end of a frame, so one frame must pass before the
			// dropped panel is gone.
			PlayerLoop.RunFrames(1);
			Assert.Null(holder.transform.Find("_Shop"));
			Assert.True(holder.transform.Find("_Card").gameObject.activeInHierarchy);
			Assert.Equal(PanelState._Stat._Card, holder.getCurrentState());

			// back: the previous panel is made again, the current one goes
			holder.pressRevButton();
			PlayerLoop.RunFrames(1);
			Assert.Null(holder.transform.Find("_Card"));
			Assert.NotNull(holder.transform.Find("_Shop"));
			Assert.Equal(PanelState._Stat._Shop, holder.getCurrentState());
		}

		// a screen driven by its FSM: Idle waits one update, Run one more, End has no methods
		class Sequence : PlayMakerCustom.ActionBase
		{
			public List<string> mLog = new List<string>();

			/// <summary>
			/// Each method is found by its name, the state's name with "_Enter", "_Update" or
			/// "_Exit".
			/// </summary>
			void Idle_Enter() { mLog.Add("Idle_Enter"); }
			/// <summary>
			/// send fires the event at the object's FSM; the NEXT transition moves it from Idle to
			/// Run.
			/// </summary>
			void Idle_Update() { mLog.Add("Idle_Update"); send("NEXT"); }
			void Idle_Exit() { mLog.Add("Idle_Exit"); }
			void Run_Enter() { mLog.Add("Run_Enter"); }
			void Run_Update() { mLog.Add("Run_Update"); send("DONE"); }
			void Run_Exit() { mLog.Add("Run_Exit"); }
		}

		[Fact]
		public void ActionBaseOwnerFollowsItsFsm()
		{
			GameObject go = new GameObject("Sequence");
			PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
			fsm.Fsm.AddTransition("Idle", "NEXT", "Run");
			fsm.Fsm.AddTransition("Run", "DONE", "End");
			Sequence seq = go.AddComponent<Sequence>();

			// Three frames take it through both transitions; End has no methods, so nothing is
			// logged after Run_Exit.
			PlayerLoop.RunFrames(3);
			Assert.Equal(new[] { "Idle_Enter", "Idle_Update", "Idle_Exit", "Run_Enter", "Run_Update", "Run_Exit" }, seq.mLog);
			Assert.Equal("End", fsm.ActiveStateName);
			Assert.Same(fsm.Fsm, seq.Fsm);
		}
	}
}
