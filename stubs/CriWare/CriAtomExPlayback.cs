// Stand-in for CRI ADX2: CriAtomExPlayback (a handle on one started sound)
public struct CriAtomExPlayback
{
	internal readonly uint mId;

	internal CriAtomExPlayback(uint id)
	{
		mId = id;
	}

	public uint id
	{
		get { return mId; }
	}
}
