// The game's own store of downloaded master data: version -> encrypted JSON text, in a file under the persistent data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class MasterSaveData
{
	/// <summary>
	/// Kept in step with the file only through Load and Save. Load replaces the contents with the
	/// file's, and Save writes every entry back, so entries added here directly reach the disk on
	/// the next Save.
	/// </summary>
	public Dictionary<int, string> masterData = new Dictionary<int, string>();

	private string mName;

	public MasterSaveData(string name)
	{
		mName = name;
	}

	private string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, mName + ".master"); }
	}

	public void Load()
	{
		masterData.Clear();
		// With no file, the map stays empty.
		if (!File.Exists(FilePath))
		{
			return;
		}
		using (BinaryReader reader = new BinaryReader(File.OpenRead(FilePath), Encoding.UTF8))
		{
			// The layout read here is the one Save writes: an Int32 count, then, for each entry,
			// an Int32 version and a length-prefixed UTF-8 string.
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				int version = reader.ReadInt32();
				masterData[version] = reader.ReadString();
			}
		}
	}

	public void Save(int version, string data)
	{
		masterData[version] = data;
		Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
		// File.Create truncates the file, so each Save rewrites the whole map; a null text is
		// written as an empty string and loads back empty.
		using (BinaryWriter writer = new BinaryWriter(File.Create(FilePath), Encoding.UTF8))
		{
			writer.Write(masterData.Count);
			foreach (KeyValuePair<int, string> pair in masterData)
			{
				writer.Write(pair.Key);
				writer.Write(pair.Value ?? string.Empty);
			}
		}
	}

	public void Delete()
	{
		masterData.Clear();
		if (File.Exists(FilePath))
		{
			File.Delete(FilePath);
		}
	}
}
