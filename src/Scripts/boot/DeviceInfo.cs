// The game's own device description sent with the boot requests.
using System;

public static class DeviceInfo
{
	public static string DeviceString
	{
		get { return "dotnet " + Environment.Version + " / " + Environment.OSVersion.VersionString; }
	}
}
