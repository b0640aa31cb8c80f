/*
 * Holds one album bonus entry read from server JSON, where each field is mapped to a JSON key by
 * its JsonField attribute; SetData fills an existing instance from a decoded Hashtable through
 * JsonConverter.
 */
using System.Collections;
using UnityEngine;

namespace Album {
public class BonusTypeData
{
	[JsonField("album_bonus_mst_id", typeof(int))]
	public int mAlbumBonusMstID;

	[JsonField("bonus_type_name", typeof(string))]
	public string mName;
	[JsonField("current_num", typeof(int))]
	public int mCurrentNum;
	[JsonField("next_num", typeof(int))]
	public int mNextNum;
	[JsonField("asset_count_str", typeof(string))]
	public string mAssetCount;
	[JsonField("asset_name", typeof(string))]
	public string mAssetName;
	[JsonField("receivable_bonus", typeof(bool))]
	public bool mReceivableBonus;

	public static void SetData(Hashtable jsonHash, ref BonusTypeData itemData)
	{
		JsonConverter.FromJson<BonusTypeData>(jsonHash, ref itemData);
	}
}
}
