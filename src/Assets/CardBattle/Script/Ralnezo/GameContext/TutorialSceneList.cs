using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The tutorial scenes the player has already seen ("tutorial_scene_list" of the user data).
/// </summary>
public class TutorialSceneList
{
	List<int> mSceneList = new List<int>();

	public void FromJson(Hashtable rjson)
	{
		// A missing key keeps the previous list. A key whose value is not an array clears it.
		if (rjson == null || !rjson.ContainsKey("tutorial_scene_list")) return;
		ArrayList list = rjson["tutorial_scene_list"] as ArrayList;
		mSceneList.Clear();
		if (list == null) return;
		foreach (object item in list)
		{
			// Null entries are dropped. Any other entry must convert to an int, or Convert.ToInt32
			// throws partway through the fill.
			if (item == null) continue;
			mSceneList.Add(Convert.ToInt32(item));
		}
	}
}
