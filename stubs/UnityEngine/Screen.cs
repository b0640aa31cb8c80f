// Stand-in for UnityEngine: Screen (a 640x1136 portrait phone)
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 640;

		public static int height { get; private set; } = 1136;

		public static float dpi
		{
			get { return 326f; }
		}

		public static bool fullScreen { get; set; } = true;

		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;

		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static bool autorotateToPortrait { get; set; } = true;

		public static bool autorotateToPortraitUpsideDown { get; set; }

		public static bool autorotateToLandscapeLeft { get; set; }

		public static bool autorotateToLandscapeRight { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// Width and height change at once; Unity switches resolution only once the current
			// frame ends.
			Screen.width = width;
			Screen.height = height;
			Screen.fullScreen = fullscreen;
		}
	}
}
