// Keys of what the game keeps in PlayerPrefs: the save points of an interrupted battle ("ResumeData")
public class PlayerPrefsKey
{
	public enum SceneID
	{
		_NO_DATA = -1,
		QUEST_NONE = 0,
		_POINT00 = 1,
		_POINT02 = 3,
		_POINT03 = 4,
		_POINT05 = 6,
	}
}
