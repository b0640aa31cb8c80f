namespace Item
{
	/// <summary>
	/// The group an item is counted under ("count_group" of the item master).
	/// </summary>
	public enum CountGroup
	{
		NONE = 0,
		GOLD_SKULL = 1,
		GOLD_SKULL_PIECE = 2,
		STAMINA_CURE = 5003,
		STAMINA_CURE_MINI = 5005,
		BATTLE_TICKET = 5,
		BATTLE_POINT = 6,
		BATTLE_MEDAL_GOLD = 7,
		BATTLE_MEDAL_SILVER = 8,
		FELLOW_BOX_EXTENSION = 9,
		// the item list's names of the same groups
		ITEM_STAMINA_CURE = STAMINA_CURE,
		ITEM_STAMINA_CURE_MINI = STAMINA_CURE_MINI,
		ITEM_PIECE = GOLD_SKULL_PIECE,
		ITEM_PROGRESS = FELLOW_BOX_EXTENSION,
		PIECE_REWARD_QUEST = 14,
		PIECE_LEGEND_QUEST = 15,
	}
}
