// Stand-in for UnityEngine.Screen, Resolution, FullScreenMode and Cursor: a fixed-size screen that keeps
// the resolution and cursor settings it is given.
namespace UnityEngine
{
	public enum FullScreenMode
	{
		ExclusiveFullScreen,
		FullScreenWindow,
		MaximizedWindow,
		Windowed
	}

	public struct Resolution
	{
		public int width { get; set; }

		public int height { get; set; }

		public int refreshRate { get; set; }

		public override string ToString()
		{
			return width + " x " + height + " @ " + refreshRate + "Hz";
		}
	}

	public static class Screen
	{
		static Resolution current = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

		public static int width
		{
			get { return current.width; }
		}

		public static int height
		{
			get { return current.height; }
		}

		public static Resolution currentResolution
		{
			get { return current; }
		}

		/// <summary>
		/// Always the same three 60 Hz sizes, whatever the display; Unity lists the modes the
		/// monitor supports.
		/// </summary>
		public static Resolution[] resolutions
		{
			get
			{
				return new[]
				{
					new Resolution { width = 1280, height = 720, refreshRate = 60 },
					new Resolution { width = 1600, height = 900, refreshRate = 60 },
					new Resolution { width = 1920, height = 1080, refreshRate = 60 }
				};
			}
		}

		public static bool fullScreen { get; set; } = true;

		public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, current.refreshRate);
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, preferredRefreshRate);
		}

		public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
		{
			SetResolution(width, height, fullscreenMode, current.refreshRate);
		}

		/// <summary>
		/// The new size and mode take effect at once here, while Unity applies a resolution switch
		/// when the current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
		{
			current = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : current.refreshRate };
			fullScreenMode = fullscreenMode;
			fullScreen = fullscreenMode != FullScreenMode.Windowed;
		}
	}

	public enum CursorLockMode
	{
		None,
		Locked,
		Confined
	}

	public enum CursorMode
	{
		Auto,
		ForceSoftware
	}

	public static class Cursor
	{
		public static CursorLockMode lockState { get; set; }

		public static bool visible { get; set; } = true;

		/// <summary>
		/// Empty body, so the cursor image never changes here, unlike Unity, which shows the given
		/// texture.
		/// </summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
		}
	}
}
