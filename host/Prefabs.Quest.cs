// The start: the quest screens' prefabs (helper rows, the qualify dialog, the stamina panel, the opening and the result parts) as the scene files hold them
using System;
using HutongGames.PlayMaker;
using UnityEngine;

namespace GameHost
{
	public static partial class Prefabs
	{
		static partial void RegisterQuest()
		{
			Add<PanelFriendSelectScript>("Panel/_QuestFriendSelect");
			PlayerLoop.RegisterPrefab("Panel/SelectFriendPanelPrefab", HelperRow);
			Add<QuestQualifyDialogControl>("Panel/QuestQualifyDialogPanel");
			Add<StaminaRecoverPanelControllScript>("Panel/StaminaRecoverPanel");
			PlayerLoop.RegisterPrefab("QuestResult/QuestResultPrefab", () => WithFsm<QuestResultScript>("QuestResultPrefab", Fsms.QuestResult));
			PlayerLoop.RegisterPrefab("QuestResult/ResultDispPrefab", () => WithFsm<ResultDispScript>("ResultDispPrefab", Fsms.ResultDisp));
			PlayerLoop.RegisterPrefab("QuestResult/EventResultPrefab", () => WithFsm<EventResultScript>("EventResultPrefab", Fsms.EventResult));
			PlayerLoop.RegisterPrefab("QuestResult/BattleEventResultPrefab", () => WithFsm<BattleEventResultScript>("BattleEventResultPrefab", Fsms.BattleEventResult));
			Add<NewComerScript>("QuestResult/NewComerDispPrefab");
			Add<NewChallengerDispScript>("QuestResult/NewChallengerPrefab");
		}

		// a helper's row: the row script, its press-or-hold button and the box its height is read from
		static GameObject HelperRow()
		{
			GameObject go = new GameObject("SelectFriendPanelPrefab");
			go.AddComponent<BoxCollider>().size = new Vector3(600f, 120f, 1f);
			go.AddComponent<UIButtonMessage_PressHoldOrClick>();
			go.AddComponent<PanelButtonFriendSelectScript>();
			return go;
		}

		// a PlayMaker-driven prefab: its FSM table first, then the script whose state methods it runs
		static GameObject WithFsm<T>(string name, Action<Fsm> table) where T : Component
		{
			GameObject go = new GameObject(name);
			PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
			if (table != null)
			{
				table(fsm.Fsm);
			}
			go.AddComponent<T>();
			return go;
		}
	}
}
