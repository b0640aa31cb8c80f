// The target slots of the shooting stage by colour: TargetHolderScript counts them by enemy slot, and the tutorial's one enemy stands in the first
public static class eTargetColor
{
	public const int BLUE = 0;
}
