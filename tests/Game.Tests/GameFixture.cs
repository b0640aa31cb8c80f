using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// one game server stand-in for the whole run, on the port the "ni" resource names; the tests run one after another
	public class GameFixture : IDisposable
	{
		public GameServer.GameServer Server;

		public GameFixture()
		{
			Environment.SetEnvironmentVariable("GAME_RESOURCES", FindResources());
			GameServer.Master master = GameServer.Master.Load(GameServer.Master.FindFile());
			Server = new GameServer.GameServer(master, 18080);
			// another run may hold the port for a while
			for (int tries = 0; ; tries++)
			{
				try
				{
					Server.Start();
					break;
				}
				catch (System.Net.HttpListenerException) when (tries < 120)
				{
					System.Threading.Thread.Sleep(5000);
				}
			}
		}

		static string FindResources()
		{
			string given = Environment.GetEnvironmentVariable("GAME_RESOURCES");
			if (!string.IsNullOrEmpty(given) && Directory.Exists(given))
			{
				return given;
			}
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			{
				string path = Path.Combine(d.FullName, "src", "Resources");
				if (Directory.Exists(path))
				{
					return path;
				}
			}
			throw new DirectoryNotFoundException("src/Resources");
		}

		// a new device: no saved data, no objects, the host's scenes and prefabs registered
		public void NewDevice()
		{
			PlayerLoop.Reset();
			string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(data);
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
			GameHost.Scenes.Register();
		}

		// the same device started again: its saved data stays
		public void Restart()
		{
			PlayerLoop.Reset();
			GameHost.Scenes.Register();
		}

		public static bool RunUntil(Func<bool> condition, int frames = 3000)
		{
			return PlayerLoop.RunUntil(condition, frames);
		}

		public readonly GameHost.Commands Host = new GameHost.Commands(TextWriter.Null);

		public static bool Shown(string path)
		{
			return GameHost.Commands.Find(path) != null;
		}

		// a tap on the object at the path, once it is there
		public void Tap(string path)
		{
			Assert.True(RunUntil(() => Shown(path), 600), "not shown: " + path);
			Assert.True(Host.Click(path), "not clickable: " + path);
		}

		// the Boot scene up to the title
		public void Boot()
		{
			Application.LoadLevel("Boot");
			Assert.True(RunUntil(() => Shown("Boot/titleRoot/TitleButton")), "no title");
			// the title state follows the title's showing by a frame
			PlayerLoop.RunFrames(5);
		}

		// a new player: the terms accepted, a name entered, into the BB scene
		public GameServer.Account NewPlayer(string name)
		{
			NewDevice();
			Boot();
			Tap("Boot/titleRoot/TitleButton");
			Tap("CommonDialog/Button1");
			Assert.True(RunUntil(() => Shown("Boot/mInputNamePanel/mInput")));
			PlayerLoop.RunFrames(3);
			Host.Type("Boot/mInputNamePanel/mInput", name);
			Tap("Boot/mInputNamePanel/HomeButton");
			Tap("PullDownDialog/Item2");
			Tap("Boot/mInputNamePanel/OkButton");
			Tap("CommonDialog/Button1");
			Tap("CommonDialog/Button0");
			Assert.True(RunUntil(() => PlayerLoop.LoadedLevelName == "BB"), "no BB");
			return Server.Accounts.FindLast(a => a.Name == name);
		}

		// a player past the tutorial, started again, through the login report into the main screen's my page
		public GameServer.Account BootToMain(string name = "Tester", Action<GameServer.Account> setUp = null)
		{
			GameServer.Account account = NewPlayer(name);
			account.TutorialEnd = 1;
			account.TutorialIndex = 6;
			setUp?.Invoke(account);
			Restart();
			Boot();
			Tap("Boot/titleRoot/TitleButton");
			mBonusTaken = false;
			Assert.True(RunUntil(ReportDone, 6000), "no main screen");
			PlayerLoop.RunFrames(10);
			return account;
		}

		private bool mBonusTaken;

		// the report's pages are read and closed (a bonus taken) until my page shows
		public bool ReportDone()
		{
			NativeWebView page = NativeWebView.Current;
			if (page != null && !page.IsLoading && Shown("CommonWebDialog/CloseButton"))
			{
				Host.Click("CommonWebDialog/CloseButton");
				return false;
			}
			int take = page == null || page.IsLoading ? -1 : page.Links.FindIndex(l => l.text == "Receive");
			if (take >= 0 && !mBonusTaken)
			{
				mBonusTaken = true;
				page.Follow(take);
				return false;
			}
			if (page != null && !page.IsLoading && page.Links.Exists(l => l.href == "game:windowClose"))
			{
				page.Follow(page.Links.FindIndex(l => l.href == "game:windowClose"));
				return false;
			}
			return Shown("BB/mMainScreen/PanelHolderPrefab(Clone)/_MyPage");
		}

		public void Dispose()
		{
			Server.Stop();
		}
	}

	[CollectionDefinition("Game")]
	public class GameCollection : ICollectionFixture<GameFixture>
	{
	}
}
