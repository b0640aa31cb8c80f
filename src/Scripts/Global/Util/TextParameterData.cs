/// <summary>
/// Holds one text parameter whose key comes from a spreadsheet row or a binary stream, and whose
/// display value is produced on demand by a caller-supplied delegate. Only the key is stored,
/// serialized or cloned. The value is refreshed only when Update runs the callback with this
/// instance, and it stays as it was when no callback is set.
/// </summary>
public class TextParameterData : ExcelToBinaryFormatter
{
    private ValueCallBack valueCallBackFunction;
    private string paramKey;
    private string valueText;

    public string Keys { get { return paramKey; } }
    public string Value { get { return valueText; } }


    public void Update()
    {
        if (valueCallBackFunction != null)
            valueText = valueCallBackFunction(this);
    }
    public void SetCallBackFunction(ValueCallBack func)
    {
        valueCallBackFunction = func;
    }

    public override void ReadBin(System.IO.BinaryReader reader)
    {
        paramKey = BinaryFormatter.checkString(reader.ReadString());
    }
    public override void WriteBin(System.IO.BinaryWriter writer)
    {
        writer.Write(paramKey);
    }
    public override object Clone()
    {
        // The clone carries only the key, so its callback is unset and its Value is null until a
        // callback is assigned and Update runs.
        return new TextParameterData() { paramKey = paramKey};
    }

    public override int getReadStartColumnIndex() { return 1; }
    public override int getReadEndColumnIndex() { return 2; }
    public override int getReadStartRowIndex() { return 10; }
    public override int getReadEndRowIndex() { return 50; }
    public override int getEnumNameColumnIndex() { return 0; }
    public override int getEnumNumberColumnIndex() { return 0; }

    public override bool ConvertExcelToData(int row, System.Collections.Generic.List<string> colums)
    {
        // A blank second column rejects the row and logs its row number, and paramKey keeps
        // whatever it held before.
        if (colums[1] == null || colums[1] == string.Empty)
        {
            DebugLog(row.ToString() + "is error:");
            return false;
        }

        // Only column 1 is kept, which matches the start column index of 1 reported above.
        paramKey = colums[1];

        return true;
    }

    public delegate string ValueCallBack(TextParameterData thisis);
}
