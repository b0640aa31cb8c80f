// The game's own value that eases towards a target each update.
using System;

namespace Util
{
	public class LerpUtil
	{
		public float val = 0.0f;
		public float to = 0.0f;
		public float per = 0.0f;
		private const float RATE = 0.1f;

		// Moves val a step towards to; true once it is there.
		public bool update()
		{
			float diff = to - val;
			if (Math.Abs(diff) <= 0.01f)
			{
				val = to;
				per = 0.0f;
				return true;
			}
			float step = diff * RATE;
			val += step;
			per = Math.Min(1.0f, Math.Abs(step) / Math.Max(1.0f, Math.Abs(to)));
			return false;
		}
	}
}
