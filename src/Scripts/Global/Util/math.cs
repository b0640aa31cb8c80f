// The game's own maths helpers.
using System;

namespace Util
{
	public static class math
	{
		// Rounds up to the next whole number, with a small tolerance for float error.
		public static int toRoundUp(float value)
		{
			return (int)Math.Ceiling(Math.Round((double)value, 4));
		}
	}
}
