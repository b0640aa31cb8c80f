// The game's own clock as the report data reads it: the same server-adjusted time as DOCMTimeUtil.
using System;

public static class TORMEREXTimeUtil
{
	public static DateTime getLocalNow()
	{
		return DOCMTimeUtil.getLocalNow();
	}
}
