using System;
using System.Collections;
using System.Globalization;

/// <summary>
/// Reads the values of a decoded JSON object (strings, doubles, bools) as the quest data holders need them.
/// </summary>
public static class QuestJson
{
	public static int Int(Hashtable h, string key, int fallback)
	{
		if (h == null || !h.ContainsKey(key) || h[key] == null) return fallback;
		object v = h[key];
		if (v is bool) return (bool)v ? 1 : 0;
		double d;
		if (double.TryParse(Convert.ToString(v, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out d)) return (int)d;
		return fallback;
	}

	public static string Str(Hashtable h, string key, string fallback)
	{
		if (h == null || !h.ContainsKey(key) || h[key] == null) return fallback;
		return Convert.ToString(h[key], CultureInfo.InvariantCulture);
	}

	public static bool Bool(Hashtable h, string key, bool fallback)
	{
		if (h == null || !h.ContainsKey(key) || h[key] == null) return fallback;
		object v = h[key];
		if (v is bool) return (bool)v;
		string s = Convert.ToString(v, CultureInfo.InvariantCulture);
		if (string.Equals(s, "true", StringComparison.OrdinalIgnoreCase)) return true;
		return Int(h, key, 0) != 0;
	}

	/// <summary>
	/// A list of strings, or one string split on new lines.
	/// </summary>
	public static string[] Lines(Hashtable h, string key, string[] fallback)
	{
		if (h == null || !h.ContainsKey(key) || h[key] == null) return fallback;
		ArrayList list = h[key] as ArrayList;
		if (list != null)
		{
			string[] result = new string[list.Count];
			for (int i = 0; i < list.Count; i++) result[i] = Convert.ToString(list[i], CultureInfo.InvariantCulture);
			return result;
		}
		return Convert.ToString(h[key], CultureInfo.InvariantCulture).Split('\n');
	}
}
