// The game's own clock: the device's time moved by the offset to the server's clock.
using System;

public static class DOCMTimeUtil
{
	private static TimeSpan sOffset = TimeSpan.Zero;

	// serverTime: the server's clock as Unix seconds (UTC); 0 leaves the device's clock as it is.
	public static void setServerTime(long serverTime)
	{
		if (serverTime <= 0)
		{
			sOffset = TimeSpan.Zero;
			return;
		}
		sOffset = DateTimeOffset.FromUnixTimeSeconds(serverTime).UtcDateTime - DateTime.UtcNow;
	}

	public static DateTime UTCNow()
	{
		return DateTime.UtcNow + sOffset;
	}

	// the game's local time is Japan's, as the server writes its dates
	public static DateTime getLocalNow()
	{
		return UTCNow().AddHours(9);
	}
}
