// Stand-in for UnityEngine: Random
namespace UnityEngine
{
	public sealed class Random
	{
		private static int mSeed = System.Environment.TickCount;
		/// <summary>
		/// Draws come from System.Random, so a given seed yields other numbers here than the same
		/// seed gives in Unity.
		/// </summary>
		private static System.Random mRandom = new System.Random(mSeed);

		public static int seed
		{
			get { return mSeed; }
			set
			{
				mSeed = value;
				mRandom = new System.Random(value);
			}
		}

		public static void InitState(int seed)
		{
			Random.seed = seed;
		}

		// in [0, 1], both ends included
		public static float value
		{
			get { return (float)(mRandom.Next(0, 16777217) / 16777216.0); }
		}

		// min inclusive, max exclusive; max <= min gives min
		public static int Range(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			return mRandom.Next(min, max);
		}

		// both ends included
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = mRandom.NextDouble() * System.Math.PI * 2.0;
				double radius = System.Math.Sqrt(mRandom.NextDouble());
				return new Vector2((float)(System.Math.Cos(angle) * radius), (float)(System.Math.Sin(angle) * radius));
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				double z = mRandom.NextDouble() * 2.0 - 1.0;
				double angle = mRandom.NextDouble() * System.Math.PI * 2.0;
				double r = System.Math.Sqrt(1.0 - z * z);
				return new Vector3((float)(r * System.Math.Cos(angle)), (float)(r * System.Math.Sin(angle)), (float)z);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * (float)System.Math.Pow(mRandom.NextDouble(), 1.0 / 3.0); }
		}

		public static Quaternion rotation
		{
			get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); }
		}
	}
}
