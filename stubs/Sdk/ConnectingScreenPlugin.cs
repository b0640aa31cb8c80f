// Stand-in for the native connecting-indicator plugin: keeps whether the native indicator is up
public static class ConnectingScreenPlugin
{
	static bool sShowing;

	public static bool IsShowing
	{
		get { return sShowing; }
	}

	// sets the native indicator up hidden, as the app starts
	public static void Init()
	{
		sShowing = false;
	}
}
