/// <summary>
/// Plain data pair linking a level number to an experience value.
/// </summary>
public class LevelMst
{
	public int mLv;
	public int mExp;
};
