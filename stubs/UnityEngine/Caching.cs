// Stand-in for UnityEngine: Caching (the asset bundle cache, kept in memory)
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Caching
	{
		/// <summary>
		/// Held in memory only, so nothing stays cached across runs, unlike Unity's disk cache.
		/// </summary>
		static readonly HashSet<string> sCached = new HashSet<string>();

		public static bool ready
		{
			get { return true; }
		}

		public static bool enabled { get; set; } = true;

		public static int expirationDelay { get; set; } = 150 * 24 * 60 * 60;

		public static long maximumAvailableDiskSpace { get; set; } = 4L * 1024 * 1024 * 1024;

		public static long spaceOccupied
		{
			get { return 0; }
		}

		internal static void MarkCached(string url, int version)
		{
			lock (sCached)
			{
				sCached.Add(version + "|" + url);
			}
		}

		public static bool IsVersionCached(string url, int version)
		{
			lock (sCached)
			{
				return sCached.Contains(version + "|" + url);
			}
		}

		public static bool CleanCache()
		{
			lock (sCached)
			{
				sCached.Clear();
			}
			return true;
		}
	}
}
