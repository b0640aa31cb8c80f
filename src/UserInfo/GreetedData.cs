/*
 * Holds one received greeting and fills it from a parsed JSON table through QuestJson.Str.
 */
using System;
using System.Collections;

/// <summary>
/// A greeting the player received ("list" entries of the "getMyProfile/" answer).
/// </summary>
public class GreetedData
{
	public string mPublicId = string.Empty;
	public string mUserName = string.Empty;
	public string mUserImage = string.Empty;
	public string mMessage = string.Empty;
	public string mDate = string.Empty;

	public static void SetData(Hashtable rjson, ref GreetedData data)
	{
		// The object is created when data is null, even if rjson is null, so the caller always
		// gets an instance back.
		if (data == null) data = new GreetedData();
		if (rjson == null) return;
		// Each field's current value is passed as the last argument to QuestJson.Str.
		data.mPublicId = QuestJson.Str(rjson, "public_id", data.mPublicId);
		data.mUserName = QuestJson.Str(rjson, "name", data.mUserName);
		data.mUserImage = QuestJson.Str(rjson, "leader_image", data.mUserImage);
		data.mMessage = QuestJson.Str(rjson, "message", data.mMessage);
		data.mDate = QuestJson.Str(rjson, "date", data.mDate);
	}
}
