/*
 * Holds one loader setting, a read limit, a retry count and a URL, which ConvertExcelToData fills
 * from a spreadsheet row and WriteBin and ReadBin store and restore.
 */
using UnityEngine;
using System.IO;

[JsonRoot("abd")]
public class AssetBundleData : ExcelToBinaryFormatter
{
	[JsonField("rd", typeof(byte))]
	public int readMax = (int)3;
	[JsonField("rt", typeof(byte))]
	public byte retry = (byte)1;
	[JsonField("ru", typeof(string))]
	public string readUrl = string.Empty;

	public AssetBundleData()
		: base()
	{
	}

	/// <summary>
	/// Reads back in the order and widths WriteBin writes: two bytes, then a string.
	/// </summary>
	override public void ReadBin(BinaryReader reader)
	{
		this.readMax = reader.ReadByte();
		this.retry = reader.ReadByte();
		this.readUrl = checkString(reader.ReadString());
	}

	override public void WriteBin(BinaryWriter writer)
	{
		// readMax is narrowed to a byte, so only values 0–255 come back unchanged.
		writer.Write((byte)this.readMax);
		writer.Write((byte)this.retry);
		writer.Write((string)this.readUrl);

	}

	override public object Clone()
	{
		return new AssetBundleData() { readMax = this.readMax, retry = this.retry, readUrl = this.readUrl };
	}

	override public int getReadStartColumnIndex()
	{
		return 1;
	}

	override public int getReadEndColumnIndex()
	{
		return 4;
	}

	override public int getReadStartRowIndex()
	{
		return 2;
	}

	override public int getReadEndRowIndex()
	{
		return 3;
	}

	override public bool ConvertExcelToData(int row, System.Collections.Generic.List<string> colums)
	{
		string key = checkString(colums[1]);
		// A row whose column 1 is blank is rejected with false, and the same column then supplies
		// readMax.
		if (key == string.Empty)
			return false;

		this.readMax = getByte(colums[1]);
		this.retry = getByte(colums[2]);
		this.readUrl = getString(colums[3]);
		return true;
	}
}
