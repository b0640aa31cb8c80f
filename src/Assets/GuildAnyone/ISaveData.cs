// The game's own interface of local save data that saves and loads itself with a SaveSettingData.
public interface ISaveData
{
	void Save(SaveSettingData setting);

	void Load(SaveSettingData setting);
}
