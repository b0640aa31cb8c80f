using System;
using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class CardTests
	{
		readonly GameFixture mFixture;

		public CardTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		[Fact]
		public void Probe()
		{
			mFixture.NewDevice();
			Application.LoadLevel("Boot");
			bool ok = GameFixture.RunUntil(() => GameContext.Exists() && GameContext.instance.IsStartStat && GameContext.instance.mCardData != null && PlayerLoop.LoadedLevelName == "BB", 5000);
			GameFixture.RunUntil(() => GameContext.instance.mCardData != null && GameContext.instance.mCardData.Length > 0, 2000);
			Console.Error.WriteLine("PROBE cards=" + (GameContext.instance.mCardData == null ? -1 : GameContext.instance.mCardData.Length) + " name=" + GameContext.instance.mPlayerData.Name);
			Application.LoadLevel("BB");
			PlayerLoop.RunFrames(200);
			var ms = GameContext.instance.getMainScreenScript();
			Console.Error.WriteLine("PROBE ms=" + (ms != null) + " holder=" + (ms != null && ms.mPanelHolderScript != null) + " stat=" + (ms != null && ms.mPanelHolderScript != null ? ms.mPanelHolderScript.getCurrentState().ToString() : ""));
			Console.Error.WriteLine("PROBE ok=" + ok + " level=" + PlayerLoop.LoadedLevelName + " start=" + (GameContext.Exists() && GameContext.instance.IsStartStat));
		}
	}
}
