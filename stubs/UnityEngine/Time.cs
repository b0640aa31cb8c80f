// Stand-in for UnityEngine: Time
namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// Every frame lasts exactly this long in this stub, and deltaTime is this step scaled by
		/// timeScale, whereas Unity measures the real time each frame took.
		/// </summary>
		const float kFrameStep = 1f / 30f;

		internal static float sTime;
		internal static float sFixedTime;
		internal static float sUnscaledTime;
		internal static bool sInFixedStep;
		static int sFrameCount;
		static float sTimeScale = 1f;

		public static float time
		{
			get { return sInFixedStep ? sFixedTime : sTime; }
		}

		public static float deltaTime
		{
			get { return sInFixedStep ? fixedDeltaTime : kFrameStep * sTimeScale; }
		}

		public static float smoothDeltaTime
		{
			get { return deltaTime; }
		}

		public static float timeScale
		{
			get { return sTimeScale; }
			set { sTimeScale = value < 0f ? 0f : value; }
		}

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float maximumDeltaTime { get; set; } = 1f / 3f;

		public static float fixedTime
		{
			get { return sFixedTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return kFrameStep; }
		}

		public static float unscaledTime
		{
			get { return sUnscaledTime; }
		}

		public static float realtimeSinceStartup
		{
			get { return sUnscaledTime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return sTime; }
		}

		public static int frameCount
		{
			get { return sFrameCount; }
		}

		internal static void Advance()
		{
			sFrameCount++;
			sTime += kFrameStep * sTimeScale;
			sUnscaledTime += kFrameStep;
		}

		internal static void ResetClock()
		{
			sTime = 0f;
			sFixedTime = 0f;
			sUnscaledTime = 0f;
			sFrameCount = 0;
			sTimeScale = 1f;
			sInFixedStep = false;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
		}
	}
}
