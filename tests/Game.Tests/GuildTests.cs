using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class GuildTests
	{
		readonly GameFixture mFixture;

		public GuildTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		[Fact]
		public void Probe()
		{
			mFixture.NewDevice();
			PlayerLoop.LoadLevel("Boot");
			Assert.True(GameFixture.RunUntil(() => GameContext.Exists() && GameContext.instance.IsStartStat));
			Console.Error.WriteLine("PROBE main=" + (GameContext.instance.getMainScreen() != null) + " mainPanel=" + (GameContext.instance.mMainPanel != null) + " pid=" + GameContext.instance.mPlayerData.PublicId);
			PlayerLoop.RunFrames(200);
			Console.Error.WriteLine("PROBE level=" + PlayerLoop.LoadedLevelName + " dialog=" + CommonDialog.GetInstance().getID());
		}
	}
}
