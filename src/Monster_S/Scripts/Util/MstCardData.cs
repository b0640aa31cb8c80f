/// <summary>
/// Card master values the gacha commercial reads.
/// </summary>
public class MstCardData
{
	/// <summary>
	/// The card's type ("attribute" of the character data): passion, cool (royal), sweet.
	/// </summary>
	public enum CardType
	{
		LEFT = 1,
		RIGHT = 2,
		MIDDLE = 3,
	}
}
