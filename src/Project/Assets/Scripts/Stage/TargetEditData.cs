/*
 * One target layout record: an integer position, scale, Z angle and tag, read from and written to
 * a binary stream in the same fixed order.
 */
using System.IO;

public class TargetEditData : ExcelToBinaryFormatter
{
	private int x;
	private int y;
	private int s;
	private int rz;
	private string tag;

	public TargetEditData()
	{
	}

	public override void ReadBin(BinaryReader reader)
	{
		// The field order x, y, s, rz, tag must match WriteBin.
		x = reader.ReadInt32();
		y = reader.ReadInt32();
		s = reader.ReadInt32();
		rz = reader.ReadInt32();
		tag = reader.ReadString();
	}

	public override void WriteBin(BinaryWriter writer)
	{
		writer.Write(x);
		writer.Write(y);
		writer.Write(s);
		writer.Write(rz);
		writer.Write(tag);
	}

	public override object Clone()
	{
		return new TargetEditData
		{
			tag = tag,
			x = x,
			y = y,
			s = s,
			rz = rz
		};
	}
	public string TagName
	{
		set { tag = value; }
		get { return tag; }
	}
	/// <summary>
	/// Float setters truncate toward zero into int storage, e.g. 12.7 becomes 12 and -3.9 becomes
	/// -3.
	/// </summary>
	public float X
	{
		set { x = (int)value; }
		get { return x; }
	}
	public float Y
	{
		set { y = (int)value; }
		get { return y; }
	}
	public float AngleZ
	{
		set { rz = (int)value; }
		get { return rz; }
	}
	public float Scale
	{
		set { s = (int)value; }
		get { return s; }
	}
}
