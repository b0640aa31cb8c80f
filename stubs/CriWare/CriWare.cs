// Stand-in for CRIWARE: the CriWare static class (paths)
using UnityEngine;

public static class CriWare
{
	public static string streamingAssetsPath
	{
		get { return Application.streamingAssetsPath; }
	}
}
