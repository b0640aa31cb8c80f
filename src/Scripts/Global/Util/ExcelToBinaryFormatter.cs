// The game's own base of table rows made from spreadsheets and stored as binary (see BinaryFormatter).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

public abstract class ExcelToBinaryFormatter
{
	public abstract void ReadBin(BinaryReader reader);

	public abstract void WriteBin(BinaryWriter writer);

	public abstract object Clone();

	// The sheet area a row is read from.
	public virtual int getReadStartColumnIndex() { return 0; }
	public virtual int getReadEndColumnIndex() { return 0; }
	public virtual int getReadStartRowIndex() { return 0; }
	public virtual int getReadEndRowIndex() { return 0; }
	public virtual int getEnumNameColumnIndex() { return 0; }
	public virtual int getEnumNumberColumnIndex() { return 0; }

	// Takes one sheet row; false when the row holds no data.
	public virtual bool ConvertExcelToData(int row, List<string> colums)
	{
		return false;
	}

	public static string checkString(string value)
	{
		return value == null ? string.Empty : value.Trim();
	}

	public static byte getByte(string value)
	{
		double d;
		if (double.TryParse(checkString(value), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
		{
			return (byte)Math.Max(0, Math.Min(255, Math.Round(d)));
		}
		return 0;
	}

	public static string getString(string value)
	{
		return checkString(value);
	}

	protected void DebugLog(string message)
	{
		UnityEngine.Debug.Log("[" + GetType().Name + "] " + message);
	}
}
