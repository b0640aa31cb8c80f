// Keys of what the game keeps in PlayerPrefs: the save points of an interrupted battle ("ResumeData")
public class PlayerPrefsKey
{
	public enum SceneID
	{
		_NO_DATA = 0,
		/// <summary>
		/// QUEST_NONE shares the value 0 with _NO_DATA, so the two compare equal and cannot both be
		/// switch cases.
		/// </summary>
		QUEST_NONE = _NO_DATA,
		_POINT00 = 1,
		_POINT02 = 3,
		_POINT03 = 4,
		_POINT05 = 6,
	}
}
