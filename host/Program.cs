// The start: builds the game's scenes on the engine stand-in, loads "Boot" and runs frames as standard input commands
using System;
using UnityEngine;

namespace GameHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Scenes.Register();
			// --url ADDRESS: the app opened from a link
			int url = Array.IndexOf(args, "--url");
			if (url >= 0 && url + 1 < args.Length)
			{
				Commands.LaunchUrl(args[url + 1]);
			}
			Application.LoadLevel("Boot");
			PlayerLoop.RunFrames(1);
			Commands commands = new Commands(Console.Out);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (!commands.Run(line))
				{
					break;
				}
			}
			return 0;
		}
	}
}
