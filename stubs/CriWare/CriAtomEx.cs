// Stand-in for CRI ADX2: CriAtomEx (formats and resume modes)
public static class CriAtomEx
{
	public enum Format : uint
	{
		ADX = 0x00000001,
		HCA = 0x00000003,
		HCA_MX = 0x00000004,
		WAVE = 0x00000005,
	}

	public enum ResumeMode
	{
		AllPlayback = 0,
		PausedPlayback = 1,
		PreparedPlayback = 2,
	}
}
