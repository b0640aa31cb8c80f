/*
 * Loads the app's text tables. Each group name maps to an asset bundle at
 * TextDatabase/<name>.unity3d holding <name>.bytes, whose records are decoded into TextDBData and
 * indexed by key. LoadStart must be called once to begin loading, then LoadWait each frame until
 * it returns true, after which Ready is true and lookups can run. Lookups return copies, so
 * callers cannot change the stored entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TextDB
{
	private bool loadEnd = false;

	private Dictionary<string, TextGroup> mGroupDB = new Dictionary<string, TextGroup>();
	public Dictionary<string, TextGroup> DB { get { return mGroupDB; } }

	/// <summary>
	/// Set TextGroupName before LoadStart; LoadWait indexes the groups by this list, so changing it
	/// afterwards can name a group that was never added.
	/// </summary>
	private string[] textGroupFiles = new string[]{
		"COMMON",
		"TITLE",
	};
	public string[] TextGroupName
	{
		get { return textGroupFiles; }
		set { textGroupFiles = value; }
	}

	public int GetCountByGroupe(string groupName)
	{
		if (mGroupDB.ContainsKey(groupName))
		{
			TextGroup group = mGroupDB[groupName];
			if (group != null)
			{
				return group.mDb.Count;
			}
		}
		return 0;
	}

	public bool Ready()
	{
		return loadEnd;
	}

	/// <summary>
	/// Gives the position in the configured name list, not in the loaded data; with the default
	/// list, "TITLE" gives 1 and an unknown name gives -1.
	/// </summary>
	public int GroupIndex(string groupName)
	{
		int cnt = textGroupFiles.Length;
		for (int i = 0; i < cnt; i++)
		{
			if (textGroupFiles[i].Equals(groupName))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns a copy of the group's keys, or null for an unknown group.
	/// </summary>
	public string[] TextKeys(string groupName)
	{
		if (DB.ContainsKey(groupName))
		{
			TextGroup group = DB[groupName];
			string[] ary = new string[group.mDb.Keys.Count];
			group.mDb.Keys.CopyTo(ary, 0);
			return ary;
		}
		return null;
	}

	public int TextKeyIndex(string groupName, string key)
	{
		if (DB.ContainsKey(groupName))
		{
			TextGroup group = DB[groupName];
			int index = 0;
			foreach (string item in group.mDb.Keys)
			{
				if (item.Equals(key))
				{
					return index;

				}
				index++;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns a clone. A missing key in a known group logs an error and an unknown group does not;
	/// both return an empty TextDBData rather than null.
	/// </summary>
	public TextDBData GetTextData(string groupName, string key)
	{
		if (DB.ContainsKey(groupName))
		{
			TextGroup group = DB[groupName];
			if (group.mDb.ContainsKey(key))
			{
				return group.mDb[key].Clone() as TextDBData;
			}

			Debug.LogError("not found:" + groupName + ":" + key);

		}
		TextDBData ret = new TextDBData();
		return ret;
	}

	public void LoadStart()
	{
		foreach (string groupName in textGroupFiles)
		{
			TextGroup g = new TextGroup();
			g.groupName = groupName;
			g.loading.url = "TextDatabase/" + g.groupName + ".unity3d";
			g.loading.assetName = g.groupName + ".bytes";

			// If the bundle yields the asset at once, the group is built and released here;
			// otherwise it stays pending for LoadWait.
			TextAsset ta = AssetBundleManager.LoadStart<TextAsset>(g.loading);
			if (ta != null)
			{
				if (CreateTextDB(ta, ref g))
				{
					AssetBundleManager.Release(g.loading);
				}
			}
			// Add throws for a name that is already present, so LoadStart runs only once per
			// instance and the list must not repeat a name.
			mGroupDB.Add(g.groupName, g);
		}
		loadEnd = false;
	}

	public bool LoadWait()
	{
		int loadCount = 0;
		foreach (string groupName in textGroupFiles)
		{
			TextGroup g = mGroupDB[groupName];
			// A group counts as done when it already has entries, when its asset has just been
			// read, or when its load failed; a failed group stays empty, so LoadWait still
			// finishes.
			if (g.mDb.Count > 0)
			{
				loadCount++;
				continue;
			}
			else if (AssetBundleManager.IsLoaded(g.loading))
			{
				TextAsset ta = AssetBundleManager.GetObject<TextAsset>(g.loading);
				if (ta != null)
				{
					if (CreateTextDB(ta, ref g))
					{
					}
					loadCount++;
					AssetBundleManager.Release(g.loading);
				}
			}
			else if (g.loading.isError)
			{
				AssetBundleManager.Release(g.loading);
				loadCount++;
				continue;
			}
		}
		if (loadCount == textGroupFiles.Length)
		{
			Debug.Log("Text End");
			loadEnd = true;
			return true;
		}

		return false;
	}

	public void Update()
	{
	}

    private bool CreateTextDB(TextAsset ta, ref TextGroup g)
	{
		TextDBData[] array = BinaryFormatter.ReadBins<TextDBData>(ta);
		if (array != null)
		{
			foreach (TextDBData d in array)
            {
                // The first record for a key is kept; later duplicates are logged and dropped.
                if (!g.mDb.ContainsKey(d.Keys))
				{
					g.mDb.Add(d.Keys, d);
				}
				else
				{
					Debug.LogError(d.Keys + "is same key already exists");
				}
			}
			Debug.Log(ta.name + " is end");
			return true;
		}
		return false;
	}

	public class TextGroup
	{
		public string groupName;
		public Dictionary<string, TextDBData> mDb = new Dictionary<string, TextDBData>();
		public AssetBundleManager.AssetBundleLoading loading = new AssetBundleManager.AssetBundleLoading();
	}
}

public class TextDBData : ExcelToBinaryFormatter
{
	private string key = string.Empty;
	private string text = string.Empty;
	private string usedParams = null;
	private string[] usedParamArray = null;

	public TextDBData()
	{
	}

	public bool HasParameter
	{
		get
		{
			if (usedParamArray != null)
			{
				return true;
			}
			return false;
		}
	}

	public string[] Parameter
	{
		get
		{
			return usedParamArray;
		}
	}

	public string Keys
	{
		get
		{
			return key;
		}
	}

	public string Texts
	{
		get
		{
			return text.Clone() as string;
		}
	}

	public override void ReadBin(System.IO.BinaryReader reader)
	{
		// Reads three strings in a fixed order, which WriteBin mirrors; a non-empty parameter list
		// such as "name,count" becomes { "name", "count" }.
		key = BinaryFormatter.checkString(reader.ReadString());
		text = BinaryFormatter.checkString(reader.ReadString());

		usedParams = BinaryFormatter.checkString(reader.ReadString());
		if (usedParams != string.Empty)
		{
			usedParamArray = usedParams.Split(',');
			usedParams = string.Empty;
		}
	}

	public override void WriteBin(System.IO.BinaryWriter writer)
	{
		writer.Write(key);
		writer.Write(text);
		writer.Write(usedParams);
	}

	public override object Clone()
	{
		return new TextDBData() { key = key, text = text, usedParams = usedParams, usedParamArray = usedParamArray == null ? null : (string[])usedParamArray.Clone() };
	}
}
