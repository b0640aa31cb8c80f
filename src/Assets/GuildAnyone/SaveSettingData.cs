// The game's own Easy Save settings of one save file: its name, the ES2 settings and the tag paths inside it.
public class SaveSettingData
{
	public string fileName;
	public ES2Settings settings = new ES2Settings();

	public SaveSettingData(string fileName)
	{
		this.fileName = fileName;
	}

	// The ES2 path of one value of the data inside the file: "file?tag=Type_name".
	public string GetSaveTagName(ISaveData data, string name)
	{
		// Data of type Foo with name "hp" in file "save" gives "save?tag=Foo_hp". The same type
		// and name in one file share a tag.
		return fileName + "?tag=" + data.GetType().Name + "_" + name;
	}
}
