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
			Server.Start();
		}

		static string FindResources()
		{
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
