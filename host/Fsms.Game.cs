// The start: the FSM tables of the game screen and of the result screens, taken from their state methods and the events they send
using HutongGames.PlayMaker;

namespace GameHost
{
	public static partial class Fsms
	{
		// a state's action that makes a prefab under the FSM's object on entering (what a CreateObject action of the scene does)
		public class MakePrefab : FsmStateAction
		{
			public string Path;

			public override void OnEnter()
			{
				UnityEngine.GameObject prefab = UnityEngine.Resources.Load(Path) as UnityEngine.GameObject;
				if (prefab != null)
				{
					UnityEngine.GameObject go = UnityEngine.Object.Instantiate(prefab) as UnityEngine.GameObject;
					go.transform.parent = Owner.transform;
				}
			}
		}

		// the result prefab of the game's mode: the quest's, or the VS battle's
		public class MakeResult : MakePrefab
		{
			public override void OnEnter()
			{
				Path = GameContext.instance.getGameMode() == StageID.MODE.MODE_VS_BATTLE ? "QuestResult/VSResultPrefab" : "QuestResult/QuestResultPrefab";
				base.OnEnter();
			}
		}

		// the event result prefab in place of the quest result: BattleEventResult for a VS event's squads, EventResult for the Bakusou quest
		public class MakeEventResult : MakePrefab
		{
			public override void OnEnter()
			{
				UnityEngine.Transform quest = Owner.transform.Find("QuestResultPrefab(Clone)");
				if (quest != null)
				{
					UnityEngine.Object.Destroy(quest.gameObject);
				}
				BattleEndData battle = GameContext.instance.mBattleEndData;
				Path = battle != null && battle.bestSquadsResult != null ? "QuestResult/BattleEventResultPrefab" : "QuestResult/EventResultPrefab";
				base.OnEnter();
			}
		}

		// the exp, bond and rank-up result of a quest played past the tutorial, in place of the results before it
		// (the tutorial's stage and the VS battle go on without it here)
		public class MakeResultDisp : MakePrefab
		{
			public override void OnEnter()
			{
				if (GameContext.instance.getGameMode() == StageID.MODE.MODE_VS_BATTLE || !GameContext.instance.mPlayerData.TutorialEnd)
				{
					Fsm.Event("ok");
					return;
				}
				RemovePrefabs.Remove(Owner.transform, "QuestResultPrefab", "EventResultPrefab", "BattleEventResultPrefab");
				Path = "QuestResult/ResultDispPrefab";
				base.OnEnter();
			}
		}

		// the results a game's states make under the game screen
		static readonly string[] RESULTS = { "QuestResultPrefab", "VSResultPrefab", "EventResultPrefab", "BattleEventResultPrefab", "ResultDispPrefab" };

		// a state's action that removes the prefabs the FSM's states made under its object (what a DestroyObject action of the scene does)
		public class RemovePrefabs : FsmStateAction
		{
			public string[] Names;

			public override void OnEnter()
			{
				Remove(Owner.transform, Names);
			}

			public static void Remove(UnityEngine.Transform owner, params string[] names)
			{
				foreach (string name in names)
				{
					UnityEngine.Transform made = owner.Find(name + "(Clone)");
					if (made != null)
					{
						UnityEngine.Object.Destroy(made.gameObject);
					}
				}
			}
		}

		// a state that plays its animation for a while, then sends "ok" (what a Wait action of the scene does)
		public class Wait : FsmStateAction
		{
			public float Seconds;
			float mLeft;

			public override void OnEnter()
			{
				mLeft = Seconds;
			}

			public override void OnUpdate()
			{
				mLeft -= UnityEngine.Time.deltaTime;
				if (mLeft <= 0f)
				{
					Fsm.Event("ok");
				}
			}
		}

		// a state that goes on by the game's mode (MODE_QUEST or MODE_VSBATTLE), as GameMode_Start02 does
		public class ModeBranch : FsmStateAction
		{
			public override void OnEnter()
			{
				Fsm.Event(GameContext.instance.getGameModeString());
			}
		}

		// a resumed stage goes to the enemies' resume ("ResumeCheck"), a new one on ("ok")
		public class ResumeBranch : FsmStateAction
		{
			public override void OnEnter()
			{
				Fsm.Event(GameContext.instance.mIsResume ? "ResumeCheck" : "ok");
			}
		}

		// the enemy's fall: a boss stays down for the last attack, the others are beaten out
		public class EnemyFallWait : Wait
		{
			public override void OnUpdate()
			{
				GameControllerScript game = Owner.GetComponent<GameControllerScript>();
				if (game != null && game.mIsBoss)
				{
					Fsm.Event("BOSS");
					return;
				}
				base.OnUpdate();
			}
		}

		// the fallen front card blown away (the enemies' BossDefeat, as the scene's call action makes it), until it has left its place for the next card
		public class FallenOut : FsmStateAction
		{
			public override void OnEnter()
			{
				Owner.GetComponent<GameControllerScript>().getEnemyControllerScript().BossDefeat();
			}

			public override void OnUpdate()
			{
				if (Owner.GetComponent<GameControllerScript>().getEnemyControllerScript().isDeadWait())
				{
					Fsm.Event("ok");
				}
			}
		}

		// GameControllerScript on mGameScreen: opening, walk to the enemy, the shooting loop (VsEnemy), fever, boss and last shot,
		// then the clear or the game over, the end on the server (ClearNetworkAccess) and the result prefab, which sends "ok"/"event"/"TRUE" back
		static partial void GameController(Fsm fsm)
		{
			Table(fsm, @"
				InitStat ok isTutorial
				isTutorial Yes MakeTutorial
				isTutorial No InitScreen
				MakeTutorial ok InitScreen
				InitScreen ok GameMode_Start
				GameMode_Start MODE_QUEST LoadOpening
				GameMode_Start MODE_VSBATTLE VSTitle
				VSTitle ok isTutorial02
				LoadOpening Yes Title
				LoadOpening No isTutorial02
				Title ok isTutorial02
				Title end isTutorial02
				isTutorial02 Yes BGMTutorial
				isTutorial02 No BGMStart
				BGMTutorial ok Start
				BGMStart ok Start
				Start ok StatusRefrection
				Start ResumeCheck ResumePoint
				ResumePoint ok Walk
				ResumePoint FALSE ResumePointAlert
				ResumePointAlert ok Walk
				EnemyResumePoint ok ResumePointDamageCheck
				EnemyResumePoint IsBoss ResumePointDamageCheck
				ResumePointDamageCheck Yes ResumePointDamageCheckWait
				ResumePointDamageCheck No MakeTarget
				ResumePointDamageCheckWait Yes BossLastAttack
				ResumePointDamageCheckWait TURN_CHANGE AttackPowerDisp01
				StatusRefrection ok Walk
				Walk ok Encount
				Walk FAILED WalkErr
				WalkErr ok Walk
				Encount ok GameMode_Start02
				GameMode_Start02 MODE_QUEST BossCheckBefore
				GameMode_Start02 MODE_VSBATTLE VsStart
				VsStart ok VsResumeCheck
				VsResumeCheck ok MakeTarget
				VsResumeCheck ResumeCheck EnemyResumePoint
				BossCheckBefore TRUE BossEncount
				BossCheckBefore FALSE MakeTarget
				BossCheckBefore ResumeCheck EnemyResumePoint
				BossEncount ok BossTargetLoad
				BossTargetLoad ok BossBGMStart
				BossBGMStart ok MakeTarget
				MakeTarget ok StateSave
				MakeTarget BOSS_LASTATTACK BossLastAttack
				StateSave ok CriticalInfo
				CriticalInfo ok VsEnemy
				VsEnemy ok EnemyFall
				VsEnemy FEVER_START FeverStartEffect
				VsEnemy ALLTARGET_DESTROY FullComboReady
				VsEnemy VSTIME_OUT GameMode_Clear
				VsEnemy TURN_CHANGE AttackPowerDisp01
				VsEnemy RETIRE Retire
				FeverStartEffect ok WaitFeverStartEffect
				WaitFeverStartEffect ok FeverSlot
				FeverSlot ok VsEnemy
				FullComboReady ok FullComboAction
				FullComboAction ok MakeTarget
				AttackPowerDisp01 ok isCritical
				isCritical TRUE Warning
				isCritical FALSE EnemyAttackAnimation
				Warning ok EnemyAttackAnimation
				EnemyAttackAnimation ok Damage
				Damage ok LifeCheck
				LifeCheck TRUE GameMode_Dead
				LifeCheck FALSE TurnAdd
				TurnAdd ok MakeTarget
				EnemyFall ok BeatOut
				EnemyFall BOSS AddScore
				BeatOut ok AddScore
				AddScore ok ItemDropCheck
				ItemDropCheck TRUE ItemDrop
				ItemDropCheck FALSE EnemyAllDead
				ItemDrop ok EnemyAllDead
				EnemyAllDead Yes AllDeadMode
				AllDeadMode MODE_QUEST BossCheck
				AllDeadMode MODE_VSBATTLE StageClearCheck
				EnemyAllDead No FallenOut
				FallenOut ok PositionChange
				PositionChange ok MakeTarget
				BossCheck TRUE BossLastAttack
				BossCheck FALSE DeadWait
				BossCheck LastBattleTrough StageClearCheck
				DeadWait ok StageClearCheck
				BossLastAttack SUCCESS StageClearCheck
				BossLastAttack FAILED BossFailed
				BossFailed ok BossFailedNext
				BossFailedNext ok StageClearCheck
				StageClearCheck TRUE StageClear
				StageClearCheck FALSE Walk
				StageClear MODE_QUEST VictoryDisp
				StageClear MODE_VSBATTLE VSWinDisp
				VictoryDisp ok GameMode_Clear
				VSWinDisp ok GameMode_Clear
				GameMode_Dead MODE_QUEST ContinueCheck
				GameMode_Dead MODE_VSBATTLE VSLose
				VSLose ok ClearNetworkAccess
				ContinueCheck Yes CanContinue
				ContinueCheck No NotContinueWait
				CanContinue Yes ConfirmContinue
				CanContinue No Shop
				ConfirmContinue Yes ContinueAccess
				ConfirmContinue No RetireConfirm
				Shop Yes Buy
				Shop No RetireConfirm
				Buy ok CanContinue
				ContinueAccess TRUE ContinueStart
				ContinueAccess FALSE ContinueErr
				ContinueErr ok ContinueCheck
				ContinueStart ok TurnAdd
				RetireConfirm Yes Retire
				NotContinueWait ok Retire
				Retire ok GameMode_Clear
				GameMode_Clear MODE_QUEST ClearNetworkAccess
				GameMode_Clear MODE_VSBATTLE ClearNetworkAccess
				GameMode_Clear Retire ClearNetworkAccess
				ClearNetworkAccess SUCCESS Result
				ClearNetworkAccess FAILED FailedRetryDisp
				FailedRetryDisp Yes ClearNetworkAccess
				Result ok ResultDisp
				Result event EventResult
				EventResult ok ResultDisp
				Result TRUE CloseCheck
				ResultDisp ok CloseCheck
				ResultDisp TRUE CloseCheck
				CloseCheck ok close
				CloseCheck Tutorial TutorialEndWait
				TutorialEndWait ok TutorialClose
				TutorialClose ok close");
			// the pause menu's give up, from any state in which the stage lets the player pause
			fsm.AddGlobalTransition("RETIRE", "Retire");
			// a new game starts without the last game's results, which would start again in its mode
			fsm.GetState("InitStat").AddAction(new RemovePrefabs { Names = RESULTS });
			// the result prefab is made when the stage has ended on the server
			fsm.GetState("Result").AddAction(new MakeResult());
			// an event stage's points after the quest result: the Bakusou result, or the VS event's
			fsm.GetState("EventResult").AddAction(new MakeEventResult());
			// the exp, bond and rank-up result in place of the results before it
			fsm.GetState("ResultDisp").AddAction(new MakeResultDisp());
			// the screen closed: its results go with it, so the next stage starts without them
			fsm.GetState("close").AddAction(new RemovePrefabs { Names = RESULTS });
			// the animations the scene times: the enemy falling, the boss entering, the enemy's attack and the damage taken, a drop, the warning, the titles
			foreach (string state in new[] { "BossEncount", "EnemyAttackAnimation", "Damage", "ItemDrop", "Warning", "Title", "VSTitle", "BossFailed", "BossFailedNext" })
			{
				fsm.GetState(state).AddAction(new Wait { Seconds = 0.5f });
			}
			// a VS squad beaten is the win: no boss's last shot
			fsm.GetState("AllDeadMode").AddAction(new ModeBranch());
			// a resumed fight's squad as it was saved: the fallen cards stay down
			fsm.GetState("VsResumeCheck").AddAction(new ResumeBranch());
			fsm.GetState("EnemyFall").AddAction(new EnemyFallWait { Seconds = 0.5f });
			// a squad's next card comes forward once the fallen one is out
			fsm.GetState("FallenOut").AddAction(new FallenOut());
		}

		// QuestResultScript (the quest/VS result prefab): the result, money and the items won one by one, new cards shown, then exit
		public static void QuestResult(Fsm fsm)
		{
			Table(fsm, @"
				Init ok GameMode
				GameMode MODE_QUEST Disp_Quest
				GameMode MODE_VSBATTLE Disp_VSBattle
				Disp_Quest ok DispResult
				Disp_VSBattle yes Disp_RankUp
				Disp_VSBattle no DispResult
				Disp_RankUp ok DispResult
				DispResult ok DispZeni
				DispZeni ok ItemCheck
				ItemCheck yes ItemDisp
				ItemCheck no ButtonWait
				ItemDisp ok AssetType
				ItemDisp end ButtonWait
				AssetType CARD ItemCardDisp
				AssetType CARD_DATA ItemCardDisp
				AssetType PAID AnotherItemDisp
				AssetType STATUS AnotherItemDisp
				AssetType ITEM AnotherItemDisp
				AssetType TICKET AnotherItemDisp
				AssetType EVENT_ITEM AnotherItemDisp
				AssetType ok AnotherItemDisp
				ItemCardDisp ok ItemOpen
				AnotherItemDisp ok ItemOpen
				ItemOpen ok Next
				Next ok ItemDisp
				ButtonWait ok IsNewCard
				IsNewCard ok exit
				IsNewCard yes NewCardLoad
				IsNewCard no NextNewCard
				IsNewCard ITEM NextNewCard
				NewCardLoad ok NewCardDisp
				NewCardDisp ok NextNewCard
				NextNewCard ok IsNewCard");
		}

		// ResultDispScript (the exp/bond/rank-up result): scene00 counts up, scene02 the rank up, then the new challenger or the guest and exit
		public static void ResultDisp(Fsm fsm)
		{
			Table(fsm, @"
				Init ok NetworkAccess
				NetworkAccess TRUE scene00
				NetworkAccess FALSE ErrDIsp
				ErrDIsp ok Exit
				scene00 yes scene02
				scene00 end IsEncountBattle
				scene02 ok IsEncountBattle
				IsEncountBattle TRUE EncountDisp
				IsEncountBattle FALSE IsGuestDataDisp
				EncountDisp ok Exit
				IsGuestDataDisp TRUE GuestDataDisp
				IsGuestDataDisp FALSE Exit
				GuestDataDisp ok Exit");
			// the new challenger's cut-in plays for a while
			fsm.GetState("EncountDisp").AddAction(new Wait { Seconds = 2f });
		}

		// EventResultScript and BattleEventResultScript: the points counted up, the distance to each reward, each reached one got, then the OK button
		public static void EventResult(Fsm fsm)
		{
			Table(fsm, @"
				DispState ok DispDistance
				DispDistance ok ItemCheck
				ItemCheck getItem GetItem
				ItemCheck no ButtonWait
				GetItem ok DispEnd
				DispEnd no DispDistance
				DispEnd ok ButtonWait");
		}

		public static void BattleEventResult(Fsm fsm)
		{
			EventResult(fsm);
		}
	}
}
