// The game's own logger: hands on to the engine's Debug.
public static class AppDebug
{
	public static void Log(object message)
	{
		UnityEngine.Debug.Log(message);
	}

	public static void LogWarning(object message)
	{
		UnityEngine.Debug.LogWarning(message);
	}

	public static void LogError(object message)
	{
		UnityEngine.Debug.LogError(message);
	}
}
