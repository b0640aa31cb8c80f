using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class WebTests
	{
		readonly GameFixture mFixture;

		public WebTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		GameServer.Account Boot()
		{
			mFixture.NewDevice();
			Application.LoadLevel("Boot");
			Assert.True(GameFixture.RunUntil(() => GameContext.instance != null && GameContext.instance.IsStartStat));
			PlayerLoop.RunFrames(100);
			return mFixture.Server.AccountBySid(GameContext.instance.mPlayerData.sId);
		}

		// opens the panel and waits for its page
		static NativeWebView Open(string panel)
		{
			UnityEngine.Object.Instantiate(Resources.Load(panel) as GameObject);
			Assert.True(GameFixture.RunUntil(() => NativeWebView.Current != null && !NativeWebView.Current.IsLoading && NativeWebView.Current.Status == 200, 600));
			return NativeWebView.Current;
		}

		static void Follow(NativeWebView view, string text)
		{
			int n = view.Links.FindIndex(l => l.text.StartsWith(text, StringComparison.Ordinal));
			Assert.True(n >= 0, text);
			view.Follow(n);
			PlayerLoop.RunFrames(2);
		}

		[Fact]
		public void TheOpenEventPageShowsTheTopPlayersProfile()
		{
			GameServer.Account me = Boot();
			me.Name = "Taro";
			me.BattlePoint = 999999;
			NativeWebView view = Open("Panel/Event/EventOpen");
			Assert.Contains("East side showdown", view.Html);
			Follow(view, "1. Taro");
			Assert.True(GameFixture.RunUntil(() => AnyoneProfileFloatPanel.IsShowDialog(), 60));
			Assert.Equal(me.PublicId, AnyoneProfileFloatPanel.GetInstance().transform.Find("PublicId").GetComponent<UILabel>().text);
		}

		[Fact]
		public void ASerialCodeGivesItsPresentOnce()
		{
			GameServer.Account me = Boot();
			NativeWebView view = Open("Panel/Menu/CodeInput");
			string action = System.Net.WebUtility.HtmlDecode(Regex.Match(view.Html, "<form action=\"([^\"]*)\"").Groups[1].Value);
			Func<string, string> send = code => {
				view.Load(action + "?code=" + code);
				Assert.True(GameFixture.RunUntil(() => !view.IsLoading, 600));
				return view.Html;
			};
			Assert.Contains("Received: Gold skull x5", send("welcome2015"));
			Assert.Contains("has already been used", send("WELCOME2015"));
			Assert.Contains("has expired", send("OLDCODE"));
			Assert.Contains("does not exist", send("NOSUCHCODE"));
			GameServer.Account.Present present = Assert.Single(me.Presents, p => p.Message == "Serial code WELCOME2015");
			Assert.Equal(5, present.Count);
		}

		[Fact]
		public void HelpSendsOutsideAddressesToTheBrowser()
		{
			Boot();
			NativeWebView view = Open("Panel/_GuideHelp");
			TextWriter console = Console.Out;
			StringWriter printed = new StringWriter();
			Console.SetOut(printed);
			try
			{
				Follow(view, "Contact support");
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.Contains("OpenURL: https://support.example.com/faq", printed.ToString());
		}
	}
}
