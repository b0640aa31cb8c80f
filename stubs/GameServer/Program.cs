// Stand-in for the game server: the console program. Usage: GameServer [PORT] [--maintenance] [--game-version V] [--exit-on-stdin-close]
using System;
using System.Globalization;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public const int DEFAULT_PORT = 18080;

		public static int Main(string[] args)
		{
			int port = DEFAULT_PORT;
			bool maintenance = false;
			bool stdinExit = false;
			string version = null;
			for (int i = 0; i < args.Length; i++)
			{
				string arg = args[i];
				int n;
				if (arg == "--game-version" && i + 1 < args.Length)
				{
					version = args[++i];
				}
				else if (arg == "--maintenance")
				{
					maintenance = true;
				}
				else if (arg == "--exit-on-stdin-close")
				{
					stdinExit = true;
				}
				else if (int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) && n > 0 && n < 65536)
				{
					port = n;
				}
				else
				{
					Console.Error.WriteLine("usage: GameServer [PORT] [--maintenance] [--game-version V] [--exit-on-stdin-close]");
					return 2;
				}
			}
			Master master = Master.Load(Master.FindFile());
			GameServer server = new GameServer(master, port);
			server.Maintenance = maintenance;
			if (version != null)
			{
				server.GameVersion = version;
			}
			server.Start();
			Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/" + (maintenance ? " (maintenance)" : string.Empty));
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				stop.Set();
			};
			if (stdinExit)
			{
				Thread watch = new Thread(() =>
				{
					while (Console.In.ReadLine() != null)
					{
					}
					stop.Set();
				});
				watch.IsBackground = true;
				watch.Start();
			}
			stop.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
