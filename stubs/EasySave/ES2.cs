// Stand-in for Easy Save 2: ES2 (values kept for real, as JSON tags in files under the data path)
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using MoodkieSecurity;
using UnityEngine;

// An identifier is "path" or "path?tag=name". Each file is a JSON object of tag to value; an
// encrypted value is kept as {"$aes": Base64} made with AESEncryptor and the settings' password.
public static class ES2
{
	const string EncryptedKey = "$aes";

	static readonly Dictionary<string, string> sMemory = new Dictionary<string, string>();

	public static void Save<T>(T data, string identifier, ES2Settings settings = null)
	{
		Location loc = Locate(identifier, settings);
		JsonObject file = ReadFile(loc) ?? new JsonObject();
		JsonNode value = ES2Serializer.ToNode(data, typeof(T));
		if (loc.Settings.encrypt)
		{
			string json = value == null ? "null" : value.ToJsonString();
			value = new JsonObject { [EncryptedKey] = new AESEncryptor(loc.Settings.encryptionPassword).Encrypt(json) };
		}
		file[loc.Tag ?? string.Empty] = value;
		WriteFile(loc, file);
	}

	public static T Load<T>(string identifier, ES2Settings settings = null)
	{
		return (T)ES2Serializer.FromNode(ReadTag(identifier, settings), typeof(T));
	}

	public static T[] LoadArray<T>(string identifier, ES2Settings settings = null)
	{
		return (T[])ES2Serializer.FromNode(ReadTag(identifier, settings), typeof(T[]));
	}

	public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string identifier, ES2Settings settings = null)
	{
		return (Dictionary<TKey, TValue>)ES2Serializer.FromNode(ReadTag(identifier, settings), typeof(Dictionary<TKey, TValue>));
	}

	public static bool Exists(string identifier, ES2Settings settings = null)
	{
		Location loc = Locate(identifier, settings);
		JsonObject file = ReadFile(loc);
		if (file == null)
		{
			return false;
		}
		return loc.Tag == null || file.ContainsKey(loc.Tag);
	}

	public static void Delete(string identifier, ES2Settings settings = null)
	{
		Location loc = Locate(identifier, settings);
		if (loc.Tag == null)
		{
			DeleteFile(loc);
			return;
		}
		JsonObject file = ReadFile(loc);
		if (file != null && file.Remove(loc.Tag))
		{
			WriteFile(loc, file);
		}
	}

	static JsonNode ReadTag(string identifier, ES2Settings settings)
	{
		Location loc = Locate(identifier, settings);
		JsonObject file = ReadFile(loc);
		if (file == null)
		{
			throw new FileNotFoundException("ES2: no file at " + loc.Path);
		}
		string tag = loc.Tag ?? string.Empty;
		JsonNode value;
		if (!file.TryGetPropertyValue(tag, out value))
		{
			throw new KeyNotFoundException("ES2: no tag '" + tag + "' in " + loc.Path);
		}
		JsonObject obj = value as JsonObject;
		if (obj != null && obj.Count == 1 && obj.ContainsKey(EncryptedKey))
		{
			string json = new AESEncryptor(loc.Settings.encryptionPassword).Decrypt((string)obj[EncryptedKey]);
			value = JsonNode.Parse(json);
		}
		return value;
	}

	struct Location
	{
		public string Path;
		public string Tag;
		public ES2Settings Settings;
	}

	static Location Locate(string identifier, ES2Settings settings)
	{
		if (string.IsNullOrEmpty(identifier))
		{
			throw new ArgumentException("ES2: an identifier is needed", "identifier");
		}
		Location loc = new Location();
		loc.Settings = settings ?? new ES2Settings();
		string path = identifier;
		int q = identifier.IndexOf('?');
		if (q >= 0)
		{
			path = identifier.Substring(0, q);
			foreach (string part in identifier.Substring(q + 1).Split('&'))
			{
				int eq = part.IndexOf('=');
				string key = eq < 0 ? part : part.Substring(0, eq);
				string val = eq < 0 ? string.Empty : Uri.UnescapeDataString(part.Substring(eq + 1));
				if (key == "tag")
				{
					loc.Tag = val;
				}
				else if (key == "encrypt")
				{
					loc.Settings = loc.Settings.Clone();
					loc.Settings.encrypt = val == "true";
				}
				else if (key == "password")
				{
					loc.Settings = loc.Settings.Clone();
					loc.Settings.encryptionPassword = val;
				}
			}
		}
		if (loc.Settings.saveLocation == ES2Settings.SaveLocation.File && !System.IO.Path.IsPathRooted(path))
		{
			string folder = ES2GlobalSettings.defaultPcDataPath;
			if (string.IsNullOrEmpty(folder))
			{
				folder = Application.persistentDataPath;
			}
			path = System.IO.Path.Combine(folder, path);
		}
		loc.Path = path;
		return loc;
	}

	static JsonObject ReadFile(Location loc)
	{
		string text = null;
		switch (loc.Settings.saveLocation)
		{
		case ES2Settings.SaveLocation.File:
			if (File.Exists(loc.Path))
			{
				text = File.ReadAllText(loc.Path);
			}
			break;
		case ES2Settings.SaveLocation.PlayerPrefs:
			if (PlayerPrefs.HasKey(loc.Path))
			{
				text = PlayerPrefs.GetString(loc.Path);
			}
			break;
		default:
			sMemory.TryGetValue(loc.Path, out text);
			break;
		}
		if (string.IsNullOrEmpty(text))
		{
			return null;
		}
		// Files written by Easy Save 2 itself are binary, so this JSON parse fails on them. Stored
		// JSON that is not an object reads as no file at all.
		return JsonNode.Parse(text) as JsonObject;
	}

	static void WriteFile(Location loc, JsonObject file)
	{
		string text = file.ToJsonString();
		switch (loc.Settings.saveLocation)
		{
		case ES2Settings.SaveLocation.File:
			string dir = System.IO.Path.GetDirectoryName(loc.Path);
			if (!string.IsNullOrEmpty(dir))
			{
				Directory.CreateDirectory(dir);
			}
			File.WriteAllText(loc.Path, text);
			break;
		case ES2Settings.SaveLocation.PlayerPrefs:
			PlayerPrefs.SetString(loc.Path, text);
			PlayerPrefs.Save();
			break;
		default:
			sMemory[loc.Path] = text;
			break;
		}
	}

	static void DeleteFile(Location loc)
	{
		switch (loc.Settings.saveLocation)
		{
		case ES2Settings.SaveLocation.File:
			if (File.Exists(loc.Path))
			{
				File.Delete(loc.Path);
			}
			break;
		case ES2Settings.SaveLocation.PlayerPrefs:
			PlayerPrefs.DeleteKey(loc.Path);
			PlayerPrefs.Save();
			break;
		default:
			sMemory.Remove(loc.Path);
			break;
		}
	}
}
