// The game's own reader of ExcelToBinaryFormatter tables: a row count (Int32), then each row as its ReadBin reads it.
using System;
using System.IO;
using UnityEngine;

public static class BinaryFormatter
{
	public static string checkString(string value)
	{
		return ExcelToBinaryFormatter.checkString(value);
	}

	// The rows of the table in the TextAsset's bytes; null when there is no asset.
	public static T[] ReadBins<T>(TextAsset asset) where T : ExcelToBinaryFormatter, new()
	{
		if (asset == null || asset.bytes == null)
		{
			return null;
		}
		return ReadBins<T>(asset.bytes);
	}

	// The rows of the table at a Resources path; the file's own name ("Stage/TargetData_Q0001A0001_00.bytes") is taken without its extension.
	public static T[] ReadBins<T>(string path) where T : ExcelToBinaryFormatter, new()
	{
		TextAsset asset = Resources.Load(Path.ChangeExtension(path, null)) as TextAsset;
		if (asset == null)
		{
			throw new FileNotFoundException("table not found", path);
		}
		return ReadBins<T>(asset);
	}

	private static T[] ReadBins<T>(byte[] bytes) where T : ExcelToBinaryFormatter, new()
	{
		using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes), System.Text.Encoding.UTF8))
		{
			int count = reader.ReadInt32();
			if (count < 0)
			{
				throw new InvalidDataException("bad row count");
			}
			T[] rows = new T[count];
			for (int i = 0; i < count; i++)
			{
				rows[i] = new T();
				rows[i].ReadBin(reader);
			}
			return rows;
		}
	}
}
