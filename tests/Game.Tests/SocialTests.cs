using System;
using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class SocialTests
	{
		readonly GameFixture mFixture;

		public SocialTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		[Fact]
		public void Explore()
		{
			mFixture.NewDevice();
			Application.LoadLevel("Boot");
			Assert.True(GameFixture.RunUntil(() => GameContext.instance != null && GameContext.instance.IsStartStat));
			System.IO.File.AppendAllText("/tmp/a12/out.txt", "\n" + "LEVEL " + PlayerLoop.LoadedLevelName + " main=" + (GameContext.instance.getMainScreenScript() != null) + " pid=" + GameContext.instance.mPlayerData.PublicId + " name=" + GameContext.instance.mPlayerData.Name);
			PlayerLoop.RunFrames(100);
			new GameHost.Commands(Console.Out).Click("Boot/titleRoot/TitleButton");
			PlayerLoop.RunFrames(300);
			System.IO.File.AppendAllText("/tmp/a12/out.txt", "\n" + "LEVEL " + PlayerLoop.LoadedLevelName + " main=" + (GameContext.instance.getMainScreenScript() != null));
			System.IO.File.AppendAllText("/tmp/a12/out.txt", "\n" + GameHost.Commands.Show());
		}
	}
}
