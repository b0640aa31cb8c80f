namespace Album
{
	/// <summary>
	/// The album's sort direction (the order of the sort dialog's tabs: high first, low first).
	/// </summary>
	public enum SortOrder
	{
		DESCENDING = 0,
		ASCENDING = 1,
	}
}
