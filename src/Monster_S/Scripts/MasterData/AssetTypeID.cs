namespace Item
{
	/// <summary>
	/// The kind of a reward or item asset ("asset_type_id" of the item master).
	/// </summary>
	public enum AssetTypeID
	{
		NONE = 0,
		CARD_MASTER = 1,
		CARD_DATA = 2,
		ITEM = 3,
		GACHA_TICKET = 4,
		PAID = 5,
	}
}
