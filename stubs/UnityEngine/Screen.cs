// Stand-in for the engine's UnityEngine.Screen: a phone, 1080x1920 in portrait at 400 dpi; turning it swaps width and height.
namespace UnityEngine
{
	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		static int s_Width = 1080, s_Height = 1920;
		static ScreenOrientation s_Orientation = ScreenOrientation.Portrait;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		/// <summary>
		/// Unity's Screen.dpi is read-only; this stub lets it be set, starting at 400.
		/// </summary>
		public static float dpi { get; set; } = 400f;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		/// <summary>
		/// The refresh rate is fixed at 60 in this stub, unlike Unity, which reports the display's
		/// own rate.
		/// </summary>
		public static Resolution currentResolution { get { return new Resolution { width = s_Width, height = s_Height, refreshRate = 60 }; } }
		public static Resolution[] resolutions { get { return new[] { currentResolution }; } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Width = width; s_Height = height; fullScreen = fullscreen;
		}

		static bool Portrait(ScreenOrientation o) { return o == ScreenOrientation.Portrait || o == ScreenOrientation.PortraitUpsideDown; }
		static bool Allowed(ScreenOrientation o)
		{
			switch (o)
			{
				case ScreenOrientation.Portrait: return autorotateToPortrait;
				case ScreenOrientation.PortraitUpsideDown: return autorotateToPortraitUpsideDown;
				case ScreenOrientation.LandscapeLeft: return autorotateToLandscapeLeft;
				default: return autorotateToLandscapeRight;
			}
		}

		// Reads the orientation the screen is in; AutoRotation keeps it, or turns to the first allowed one.
		public static ScreenOrientation orientation
		{
			get { return s_Orientation; }
			set
			{
				if (value == ScreenOrientation.AutoRotation)
				{
					if (Allowed(s_Orientation)) return;
					for (var o = ScreenOrientation.Portrait; o <= ScreenOrientation.LandscapeRight; o++) if (Allowed(o)) { value = o; break; }
					if (value == ScreenOrientation.AutoRotation) return;
				}
				if (Portrait(value) != Portrait(s_Orientation)) { int w = s_Width; s_Width = s_Height; s_Height = w; }
				s_Orientation = value;
			}
		}
	}
}
