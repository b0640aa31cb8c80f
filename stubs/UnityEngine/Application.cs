// Stand-in for UnityEngine: Application
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string sPersistent;

		public static void LoadLevel(string name)
		{
			PlayerLoop.LoadLevel(name);
		}

		public static string loadedLevelName
		{
			get { return PlayerLoop.LoadedLevelName; }
		}

		public static bool isLoadingLevel
		{
			get { return PlayerLoop.PendingLevel != null; }
		}

		/// <summary>
		/// Sends OnApplicationQuit once and only sets a flag; the process keeps running, where a
		/// Unity player exits.
		/// </summary>
		public static void Quit()
		{
			if (PlayerLoop.QuitRequested)
			{
				return;
			}
			foreach (GameObject go in PlayerLoop.AllObjects())
			{
				foreach (Component c in go.mComponents.ToArray())
				{
					if (c is MonoBehaviour && !c.mDestroyed)
					{
						Messages.CallLifecycle(c, "OnApplicationQuit");
					}
				}
			}
			PlayerLoop.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
		}

		public static string persistentDataPath
		{
			get
			{
				// the device's folder: a new GAME_DATA_PATH is a new device
				if (sPersistent == null || sPersistent != (Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? sPersistent))
				{
					string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
					if (string.IsNullOrEmpty(path))
					{
						path = Path.Combine(Path.GetTempPath(), "game_data");
					}
					Directory.CreateDirectory(path);
					sPersistent = path;
				}
				return sPersistent;
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				string path = Path.Combine(persistentDataPath, "Cache");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(dataPath, "StreamingAssets"); }
		}

		/// <summary>
		/// Always Android, whatever the host, unlike Unity, which reports the running platform.
		/// </summary>
		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isMobilePlatform
		{
			get { return true; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static bool runInBackground { get; set; }

		public static string version
		{
			get { return "1.0.0"; }
		}

		public static string unityVersion
		{
			get { return "4.6.9f1"; }
		}

		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}
	}
}
