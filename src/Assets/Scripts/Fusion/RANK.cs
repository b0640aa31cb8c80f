namespace _Card
{
	/// <summary>
	/// Card rank, on the same scale as CardParam.RARITY.
	/// </summary>
	public enum RANK
	{
		N = (int)CardParam.RARITY.RARITY_N,
		R = (int)CardParam.RARITY.RARITY_R,
		SR = (int)CardParam.RARITY.RARITY_SR,
		UR = (int)CardParam.RARITY.RARITY_UR,
	}
}
