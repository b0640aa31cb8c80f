namespace Album
{
	/// <summary>
	/// What the album's list is sorted by (the order of the sort dialog's buttons).
	/// </summary>
	public enum SortKey
	{
		NUMBER = 0,
		RARITY = 1,
		ATTRIBUTE = 2,
	}
}
