// Stand-in for UnityEngine.Screen: the device screen (640x960).
namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>
		/// Fixed here; Unity reports the device's actual screen size.
		/// </summary>
		public static int width { get; } = 640;
		public static int height { get; } = 960;
		public static int sleepTimeout { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static ScreenOrientation orientation { get; set; }
	}
}
