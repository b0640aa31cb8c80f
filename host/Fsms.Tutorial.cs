// The start: the PlayMaker FSM tables of the tutorial (the tutorial manager, the scripted stage, the how-to overlay), taken from their state methods and the events they send
using System;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

namespace GameHost
{
	public static partial class Fsms
	{
		// an action that sends an event once its test holds (what a compare action of the scene does)
		public class When : FsmStateAction
		{
			public Func<bool> Test;
			public string Event = "ok";

			public override void OnEnter()
			{
				OnUpdate();
			}

			public override void OnUpdate()
			{
				if (Test())
				{
					Fsm.Event(Event);
				}
			}
		}

		// an action that runs a step on entering its state (what a call-method action of the scene does)
		public class Do : FsmStateAction
		{
			public Action Work;

			public override void OnEnter()
			{
				Work();
			}
		}

		// a state showing the guide's words until the screen is tapped (the game's own window and input-wait actions)
		static void Message(Fsm fsm, string state, string text, string next)
		{
			Table(fsm, state + " ok " + next);
			fsm.GetState(state).AddAction(new HowToPlayWindowScript { mMessage = text });
			fsm.GetState(state).AddAction(new HowToPlayInputWait());
		}

		// the tutorial manager (Tutorial/TutorialMngPrefab): the starter choice on the first step, then the tutorial's stages
		public static void TutorialMng(Fsm fsm)
		{
			UnityEngine.GameObject charSel = fsm.GameObject.transform.Find("CharSel").gameObject;
			Table(fsm, @"
				Check CharSel CharSel
				Check Stage Stage
				CharSel ok Stage
				Stage");
			fsm.GetState("Check").AddAction(new When { Test = () => GameContext.instance.mPlayerData.TutorialIndex == 0, Event = "CharSel" });
			fsm.GetState("Check").AddAction(new When { Test = () => GameContext.instance.mPlayerData.TutorialIndex != 0, Event = "Stage" });
			fsm.GetState("CharSel").AddAction(new ActivateGameObject { gameObject = charSel, resetOnExit = false });
			fsm.GetState("CharSel").AddAction(new When { Test = () => charSel.GetComponent<TutorialCharSelScript>().isEnd() });
			fsm.GetState("Stage").AddAction(new Do { Work = () => {
				// the tutorial's stage is the first quest, played with the tutorial's script over it
				GameContext.instance.mQuestCategory = QuestDataList.Category.Normal_Stage;
				GameContext.instance.setQuestMastId(101);
				GameContext.instance.setStageID("Q0001");
				GameContext.instance.setAreaID("A0001");
				GameContext.instance.setStepID("00");
				GameContext.instance.setGameMode(StageID.MODE.MODE_QUEST);
				GameContext.instance.mOpeningPrefab = string.Empty;
				GameContext.instance.SetUserDeck(false);
				GameContext.instance.sceneControllerScript.sendOkMessage("Game");
				UnityEngine.Object.Destroy(fsm.GameObject);
			} });
		}

		// TutorialGameScript (Tutorial/TutorialGamePrefab under the game screen): the guide's words over the stage in play,
		// the step saved when the enemies are beaten, then the game screen let go after its result
		public static void TutorialGame(Fsm fsm)
		{
			Table(fsm, @"
				Init ok StartWait
				StartWait ok StateCheck
				StateCheck Scene00 S00_01
				StateCheck Scene01 S01_01
				StateCheck Scene02 S02_01
				StateCheck Scene03 S03_01
				HowToDefeat ok SendData01
				SendData01 ok DefeatWait
				DefeatWait ok ResultDispWait
				ResultDispWait ok EndWait
				EndWait ok Close
				Close");
			Message(fsm, "S00_01", "T01_01_01", "S00_02");
			Message(fsm, "S00_02", "T01_01_02", "S00_03");
			Message(fsm, "S00_03", "T01_01_03", "HowToDefeat");
			Message(fsm, "S01_01", "T01_01_04", "S01_02");
			Message(fsm, "S01_02", "T01_01_05", "HowToDefeat");
			Message(fsm, "S02_01", "T01_01_06", "HowToDefeat");
			Message(fsm, "S03_01", "T01_01_07", "HowToDefeat");
		}

		// HowToMngScript (Tutorial/HowToMngPrefab over the main screen): SceneCheck picks what the step guides (a member for the deck, the
		// power-up, the quest, the summary); each guide points at what to tap next and waits for the screen it opens. A step's guide ends
		// with the step saved and SceneCheck again in the same run; the quest's guide ends when the quest starts (its stage saves the step)
		public static void HowToMng(Fsm fsm)
		{
			// it waits for the main screen to show (the scene's Init looks for its menu bar)
			Table(fsm, @"
				Ready ok SceneCheck
				SceneCheck sceneGacha G_01
				SceneCheck sceneMember M_01
				SceneCheck scenePowerUp P_01
				SceneCheck sceneQuest Q_01
				SceneCheck summary summaryDisp
				SceneCheck end Close
				PressGachaMenu ok WaitPressGacha
				WaitPressGacha ok SendData
				PressMember ok PressSelecter
				PressSelecter ok PressSelecterM1
				PressSelecterM1 ok waitM1
				waitM1 ok SendData
				PressPowerUp ok PressSelecterPowerUp
				PressSelecterPowerUp ok PressSelecterPowerUpTgt
				PressSelecterPowerUpTgt ok PressSelecterPowerUpBox
				PressSelecterPowerUpBox ok PressSelecterPowerUpChara
				PressSelecterPowerUpChara ok PressSelecterPowerUpDecide
				PressSelecterPowerUpDecide ok PressSelecterPowerUpStart
				PressSelecterPowerUpStart ok PressSelecterPowerUpEndWait
				PressSelecterPowerUpEndWait ok PowerUpEndWait
				PressQuest ok PressQuestSelecter
				PressQuestSelecter ok AttrCircle
				PressStageSelecter ok PressStageSelecterWait
				PressHelperSelecter ok PressDecide
				PressDecide ok Close
				summaryDisp ok allClose
				allClose ok SendData
				SendData ok SceneCheck
				Close");
			fsm.GetState("Ready").AddAction(new When { Test = () => GameContext.instance.getMainScreenScript().gameObject.activeInHierarchy });
			// the tutorial over (the summary's step saved): nothing more to guide
			fsm.GetState("SceneCheck").AddAction(new When { Test = () => GameContext.instance.mPlayerData.TutorialEnd, Event = "end" });
			Message(fsm, "G_01", "H01_05_01", "PressGachaMenu");
			Message(fsm, "M_01", "H01_02_01", "PressMember");
			Message(fsm, "P_01", "H01_03_01", "PressPowerUp");
			Message(fsm, "PowerUpEndWait", "H01_03_02", "CircleQuest");
			Message(fsm, "CircleQuest", "H01_03_03", "SendData");
			Message(fsm, "Q_01", "H01_04_01", "PressQuest");
			Message(fsm, "AttrCircle", "H01_04_02", "PressStageSelecter");
			Message(fsm, "PressStageSelecterWait", "H01_04_03", "PressHelperSelecter");
		}
	}
}
