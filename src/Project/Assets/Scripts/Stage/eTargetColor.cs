// The colours of the shooting stage's targets
public enum eTargetColor
{
	RED,
	BLUE,
	YELLOW,
	GREEN,
}
