// Stand-in for UnityEngine: PlayerPrefs (kept in a JSON file in Application.persistentDataPath)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object sLock = new object();
		static Dictionary<string, int> sInts;
		static Dictionary<string, float> sFloats;
		static Dictionary<string, string> sStrings;
		static string sLoadedFrom;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static void EnsureLoaded()
		{
			string file = FilePath;
			if (sInts != null && sLoadedFrom == file)
			{
				return;
			}
			sLoadedFrom = file;
			sInts = new Dictionary<string, int>();
			sFloats = new Dictionary<string, float>();
			sStrings = new Dictionary<string, string>();
			if (!File.Exists(file))
			{
				return;
			}
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
				{
					JsonElement root = doc.RootElement;
					JsonElement part;
					if (root.TryGetProperty("ints", out part))
					{
						foreach (JsonProperty p in part.EnumerateObject())
						{
							sInts[p.Name] = p.Value.GetInt32();
						}
					}
					if (root.TryGetProperty("floats", out part))
					{
						foreach (JsonProperty p in part.EnumerateObject())
						{
							sFloats[p.Name] = (float)p.Value.GetDouble();
						}
					}
					if (root.TryGetProperty("strings", out part))
					{
						foreach (JsonProperty p in part.EnumerateObject())
						{
							sStrings[p.Name] = p.Value.GetString();
						}
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: could not read " + file + ": " + e.Message);
			}
		}

		/// <summary>
		/// Every setter and delete calls this, so each change reaches the file at once, whereas
		/// Unity keeps changes in memory until Save or application quit.
		/// </summary>
		static void Write()
		{
			Dictionary<string, object> all = new Dictionary<string, object>();
			all["ints"] = sInts;
			all["floats"] = sFloats;
			all["strings"] = sStrings;
			File.WriteAllText(sLoadedFrom, JsonSerializer.Serialize(all));
		}

		static void Remove(string key)
		{
			sInts.Remove(key);
			sFloats.Remove(key);
			sStrings.Remove(key);
		}

		public static void SetInt(string key, int value)
		{
			lock (sLock)
			{
				EnsureLoaded();
				Remove(key);
				sInts[key] = value;
				Write();
			}
		}

		public static void SetFloat(string key, float value)
		{
			lock (sLock)
			{
				EnsureLoaded();
				Remove(key);
				sFloats[key] = value;
				Write();
			}
		}

		public static void SetString(string key, string value)
		{
			lock (sLock)
			{
				EnsureLoaded();
				Remove(key);
				sStrings[key] = value ?? "";
				Write();
			}
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			lock (sLock)
			{
				EnsureLoaded();
				int v;
				return sInts.TryGetValue(key, out v) ? v : defaultValue;
			}
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			lock (sLock)
			{
				EnsureLoaded();
				float v;
				return sFloats.TryGetValue(key, out v) ? v : defaultValue;
			}
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			lock (sLock)
			{
				EnsureLoaded();
				string v;
				return sStrings.TryGetValue(key, out v) ? v : defaultValue;
			}
		}

		public static bool HasKey(string key)
		{
			lock (sLock)
			{
				EnsureLoaded();
				return sInts.ContainsKey(key) || sFloats.ContainsKey(key) || sStrings.ContainsKey(key);
			}
		}

		public static void DeleteKey(string key)
		{
			lock (sLock)
			{
				EnsureLoaded();
				Remove(key);
				Write();
			}
		}

		public static void DeleteAll()
		{
			lock (sLock)
			{
				EnsureLoaded();
				sInts.Clear();
				sFloats.Clear();
				sStrings.Clear();
				Write();
			}
		}

		public static void Save()
		{
			lock (sLock)
			{
				EnsureLoaded();
				Write();
			}
		}
	}
}
