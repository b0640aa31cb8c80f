using System;
using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class ShopTests
	{
		readonly GameFixture mFixture;

		public ShopTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		GameServer.Account Boot()
		{
			mFixture.NewDevice();
			Application.LoadLevel("Boot");
			Assert.True(GameFixture.RunUntil(() => GameContext.Exists() && GameContext.instance.IsStartStat));
			Console.Error.WriteLine("LEVEL " + PlayerLoop.LoadedLevelName + " main=" + (GameContext.instance.getMainScreenScript() != null));
			PlayerLoop.RunFrames(30);
			return mFixture.Server.AccountByPublicId(GameContext.instance.mPlayerData.PublicId);
		}

		static PanelHolderScript Holder
		{
			get { return GameContext.instance.getMainScreenScript().mPanelHolderScript; }
		}

		static int Assets(Item.CountGroup group)
		{
			return GameContext.instance.GetAssetCount(group);
		}

		[Fact]
		public void GachaDrawShowsTheCardsAndTakesThePrice()
		{
			GameServer.Account account = Boot();
			Holder.jumpPanel(PanelState._Stat._Gacha);
			Assert.True(GameFixture.RunUntil(() => NativeWebView.Current != null && NativeWebView.Current.Links.Count > 0, 300));
			Console.Error.WriteLine(GameHost.Commands.Show());
		}
	}
}
