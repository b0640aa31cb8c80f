// The game's own bit-flag test on enums.
using System;

namespace Util
{
	public static class EnumBit
	{
		public static bool FlagCheck<T>(T value, T flag) where T : struct, Enum
		{
			long v = Convert.ToInt64(value);
			long f = Convert.ToInt64(flag);
			return (v & f) != 0;
		}
	}
}
