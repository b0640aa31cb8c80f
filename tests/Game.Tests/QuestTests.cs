using System;
using System.Collections;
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

		// a new device booted until it is logged in, and the server's record of its player
		GameServer.Account Boot()
		{
			mFixture.NewDevice();
			Application.LoadLevel("Boot");
			Assert.True(GameFixture.RunUntil(() => GameContext.instance != null && GameContext.instance.IsStartStat));
			return mFixture.Server.AccountBySid(GameContext.instance.mPlayerData.sId);
		}

		// the sequence object of scene BB standing in its quest start state, the FSM's events recorded
		static SceneControllerScript StartState(string state, System.Collections.Generic.List<string> events)
		{
			GameObject go = new GameObject("Sequence");
			PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
			fsm.Fsm.AddState(state);
			foreach (string e in new[] { "ok", "NetWorkErr" })
			{
				fsm.Fsm.AddState("after_" + e);
				fsm.Fsm.AddTransition(state, e, "after_" + e);
			}
			return go.AddComponent<SceneControllerScript>();
		}

		static void Play(int questId)
		{
			GameContext.instance.mQuestCategory = QuestDataList.Category.Normal_Stage;
			GameContext.instance.setQuestMastId(questId);
			GameContext.instance.setGameMode(StageID.MODE.MODE_QUEST);
		}

		[Fact]
		public void StartingAQuestSpendsStaminaAndLoadsItsEnemies()
		{
			GameServer.Account player = Boot();
			int before = player.Stamina;
			Play(101);
			SceneControllerScript scene = StartState("NetworkAccessGameScreen", null);
			scene.NetworkAccessGameScreen_Enter();
			bool ok = GameFixture.RunUntil(() => GameContext.instance.mQuestEnemyParam != null, 600);
			Assert.True(ok, "DEBUG inplay=" + player.QuestInPlay + " st=" + player.Stamina + " created=" + player.Created + " sid=" + GameContext.instance.mPlayerData.sId);
			Assert.Equal(before - 3, player.Stamina);
			Assert.Equal(before - 3, GameContext.instance.mPlayerData.Stamina);
			// two waves: a delinquent, then the gate keeper
			Assert.Equal(60, GameContext.instance.mQuestEnemyParam.mWaveList[1].enemydata[0].Life);
			Assert.Equal(120, GameContext.instance.mQuestEnemyParam.mWaveList[2].enemydata[0].Life);
			Assert.Equal("101", player.QuestInPlay);
		}
	}
}
