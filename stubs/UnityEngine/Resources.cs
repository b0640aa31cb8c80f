// Stand-in for UnityEngine: Resources (registered prefabs, then text files from src/Resources, then blank art)
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] kTextExtensions = { ".txt", ".bytes", ".json", ".xml", ".csv", ".html", ".htm", ".yaml" };
		static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static string sRoot;

		// the folder holding the game's resource files: env GAME_RESOURCES, else src/Resources above the working or program folder
		internal static string Root
		{
			get
			{
				if (sRoot != null)
				{
					return sRoot;
				}
				string env = Environment.GetEnvironmentVariable("GAME_RESOURCES");
				if (!string.IsNullOrEmpty(env) && Directory.Exists(env))
				{
					sRoot = env;
					return sRoot;
				}
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				{
					for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					{
						string candidate = Path.Combine(d.FullName, "src", "Resources");
						if (Directory.Exists(candidate))
						{
							sRoot = candidate;
							return sRoot;
						}
					}
				}
				sRoot = "";
				return sRoot;
			}
		}

		static TextAsset LoadText(string path)
		{
			if (Root.Length == 0)
			{
				return null;
			}
			foreach (string ext in kTextExtensions)
			{
				string file = Path.Combine(Root, path.Replace('\\', '/').TrimStart('/') + ext);
				if (File.Exists(file))
				{
					return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
				}
			}
			return null;
		}

		static Object LoadAny(string path, Type type)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			GameObject prefab = PlayerLoop.LoadPrefab(path);
			if ((object)prefab != null)
			{
				if (type == null || type.IsInstanceOfType(prefab))
				{
					return prefab;
				}
				if (typeof(Component).IsAssignableFrom(type))
				{
					return prefab.GetComponent(type);
				}
			}
			Object cached;
			if (sCache.TryGetValue(path, out cached) && Object.IsAlive(cached) && (type == null || type.IsInstanceOfType(cached)))
			{
				return cached;
			}
			if (type == null || type.IsAssignableFrom(typeof(TextAsset)))
			{
				TextAsset text = LoadText(path);
				if ((object)text != null)
				{
					sCache[path] = text;
					return text;
				}
			}
			// Any path not found otherwise yields a blank 2x2 texture here, where Unity returns
			// null for a missing asset.
			if (type == null || type.IsAssignableFrom(typeof(Texture2D)))
			{
				Texture2D art = new Texture2D(2, 2);
				art.name = Path.GetFileName(path);
				sCache[path] = art;
				return art;
			}
			return null;
		}

		public static Object Load(string path)
		{
			return LoadAny(path, null);
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			return LoadAny(path, systemTypeInstance);
		}

		public static T Load<T>(string path) where T : Object
		{
			return LoadAny(path, typeof(T)) as T;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Frees nothing and hands back a fresh operation; Unity unloads assets no longer
			// referenced.
			return new AsyncOperation();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			// Only drops matching cache entries; the object itself is not destroyed or emptied.
			foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(sCache))
			{
				if (ReferenceEquals(pair.Value, assetToUnload))
				{
					sCache.Remove(pair.Key);
				}
			}
		}
	}
}
