using System;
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

		[Fact]
		public void Explore()
		{
			GameServer.Account player = mFixture.BootToMain("Quester");
			var err = new System.IO.StreamWriter("/tmp/b7/err.txt") { AutoFlush = true };
			Console.SetError(err);
			mFixture.Tap("BB/mMainScreen/Menu/Quest");
			PlayerLoop.RunFrames(30);
			System.IO.File.WriteAllText("/tmp/b7/show1.txt", GameHost.Commands.Show());
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/Q0001");
			PlayerLoop.RunFrames(30);
			System.IO.File.WriteAllText("/tmp/b7/show2.txt", GameHost.Commands.Show());
			mFixture.Tap("BB/mMainScreen/mUIGrid_bis/A0001");
			PlayerLoop.RunFrames(60);
			System.IO.File.WriteAllText("/tmp/b7/show3.txt", GameHost.Commands.Show());
			mFixture.Tap("BB/mMainScreen/PanelHolderPrefab(Clone)/_QuestAreaSelect/SelectFriendPanelPrefab(Clone)");
			PlayerLoop.RunFrames(60);
			System.IO.File.WriteAllText("/tmp/b7/show4.txt", GameHost.Commands.Show());
			mFixture.Tap("BB/mMainScreen/PanelHolderPrefab(Clone)/_QuestFriendSelect/QuestDeckSelectControl/DecideButton");
			PlayerLoop.RunFrames(60);
			System.IO.File.WriteAllText("/tmp/b7/show5.txt", GameHost.Commands.Show());
			mFixture.Tap("GameContext/mDefaultScreen/TipsBGPrefab(Clone)");
			PlayerLoop.RunFrames(200);
			System.IO.File.WriteAllText("/tmp/b7/show6.txt", GameHost.Commands.Show());
			foreach (var c in UnityEngine.Object.FindObjectsOfType<LauncherScript>()) { string path = c.name; for (var t = c.transform.parent; t != null; t = t.parent) path = t.name + "/" + path; err.WriteLine("LAUNCHER " + path + " " + (c.mGuideLine == null)); }
			foreach (var c in UnityEngine.Object.FindObjectsOfType<GameControllerScript>()) { string path = c.name; for (var t = c.transform.parent; t != null; t = t.parent) path = t.name + "/" + path; err.WriteLine("GAME " + path); }
			foreach (var pin in UnityEngine.Object.FindObjectsOfType<TargetObjScript>()) err.WriteLine("PIN " + pin.name + " " + pin.transform.position + " dmg " + pin.mDamagePoint + " enemy " + pin.mEnemyIndex);
			mFixture.Host.Click("BB/mGameScreen/ShotButton");
			for (int f = 0; f < 12; f++) { foreach (var b in UnityEngine.Object.FindObjectsOfType<PlayerShotScript>()) err.WriteLine("BALL " + b.transform.position + " " + b.rigidbody.velocity); PlayerLoop.RunFrames(5); }
			var gfsm = GameObject.Find("BB").transform.Find("mGameScreen").GetComponent<PlayMakerFSM>();
			string last = "";
			for (int f = 0; f < 4000; f++) { if (gfsm.Fsm.ActiveStateName != last) { last = gfsm.Fsm.ActiveStateName; err.WriteLine("STATE " + f + " " + last + " step " + GameContext.instance.getStepIDNum()); } if ((last == "VsEnemy" || last == "BossLastAttack") && f % 20 == 0) mFixture.Host.Click("BB/mGameScreen/ShotButton"); else PlayerLoop.RunFrames(1); }
			for (int i = 0; i < 0; i++)
			{
				mFixture.Host.Click("BB/mGameScreen/ShotButton");
				PlayerLoop.RunFrames(60);
				err.WriteLine("SHOT " + i + " " + GameObject.Find("BB").transform.Find("mGameScreen").GetComponent<PlayMakerFSM>().Fsm.ActiveStateName + " score " + GameContext.instance.mPlayerStat._score + " step " + GameContext.instance.getStepIDNum() + " life " + GameContext.instance.mPlayerStat.Life + " scene " + GameObject.Find("BB").GetComponent<PlayMakerFSM>().Fsm.ActiveStateName);
			}
			System.IO.File.WriteAllText("/tmp/b7/show7.txt", GameHost.Commands.Show());
			err.WriteLine("GAMEFSM " + GameObject.Find("BB").transform.Find("mGameScreen").GetComponent<PlayMakerFSM>().Fsm.ActiveStateName);
			err.WriteLine("FSM " + GameObject.Find("BB").GetComponent<PlayMakerFSM>().Fsm.ActiveStateName);
		}
	}
}
