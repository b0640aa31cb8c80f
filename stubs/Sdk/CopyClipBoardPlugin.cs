// Stand-in for the native clipboard plugin: the clipboard is kept in memory
public static class CopyClipBoardPlugin
{
	static string sText = string.Empty;

	public static string Text
	{
		get { return sText; }
	}

	public static bool SetClipBoard(string text)
	{
		if (text == null)
		{
			return false;
		}
		sText = text;
		return true;
	}
}
