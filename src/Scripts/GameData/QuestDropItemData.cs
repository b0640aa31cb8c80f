/*
 * Reads a quest's "drop_item" list into an array of drop entries, one per list element and in the
 * same order; isValid separates real drops from empty ones.
 */
using System;
using System.Collections;

/// <summary>
/// An item a quest can drop ("drop_item" list; the last entry is the boss's drop).
/// </summary>
[Serializable]
public class QuestDropItemData
{
	public int AssetTypeID;
	public int AssetID;
	public string Image = string.Empty;
	public bool IsHave;
	public _Card.CardParam.RARITY Rarity = _Card.CardParam.RARITY.RARITY_INVALID;

	public bool isValid { get { return AssetTypeID != (int)Item.AssetTypeID.NONE; } }

	public static QuestDropItemData[] ConvertFromJson(Hashtable rjson)
	{
		if (rjson == null) return null;
		ArrayList list = rjson["drop_item"] as ArrayList;
		// Returns null, not an empty array, when either the table or the list is missing.
		if (list == null) return null;
		QuestDropItemData[] result = new QuestDropItemData[list.Count];
		for (int i = 0; i < list.Count; i++)
		{
			QuestDropItemData data = new QuestDropItemData();
			// An element that is not a table still gets an entry, with AssetTypeID 0. Its isValid
			// is false, and indexes stay aligned with the list.
			Hashtable h = list[i] as Hashtable;
			if (h != null)
			{
				data.AssetTypeID = QuestJson.Int(h, "asset_type_id", 0);
				data.AssetID = QuestJson.Int(h, "asset_id", 0);
				data.Image = QuestJson.Str(h, "image", string.Empty);
				data.IsHave = QuestJson.Bool(h, "is_have", false);
				data.Rarity = (_Card.CardParam.RARITY)QuestJson.Int(h, "rarity", (int)_Card.CardParam.RARITY.RARITY_INVALID);
			}
			result[i] = data;
		}
		return result;
	}
}
