// Stand-in for Unity's engine API (not the engine): the screen and cursor settings, held as plain values (no display here).
namespace UnityEngine
{
	public partial struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
	}

	public enum FullScreenMode
	{
		FullScreenWindow = 1,
		Windowed = 3
	}

	public static partial class Screen
	{
		static readonly Resolution display = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

		public static int width { get; private set; } = display.width;
		public static int height { get; private set; } = display.height;
		public static Resolution currentResolution => display;
		public static Resolution[] resolutions => new[] { display };
		public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
		public static bool fullScreen { get => fullScreenMode != FullScreenMode.Windowed; set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; }

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0) =>
			SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, preferredRefreshRate);

		/// <summary>
		/// The preferredRefreshRate argument is ignored, and width and height change at once,
		/// whereas Unity applies a resolution switch only when the current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreenMode = fullscreenMode;
		}
	}

	public enum CursorLockMode
	{
		Confined = 2
	}

	public static partial class Cursor
	{
		public static CursorLockMode lockState { get; set; }
		public static bool visible { get; set; } = true;
	}
}
