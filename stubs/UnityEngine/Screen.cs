// Stand-in for Unity's Screen and Resolution: a window size the host may set (default 1920x1080); nothing is shown.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen
	{
		static readonly int[,] s_modes = { { 1024, 768 }, { 1280, 720 }, { 1280, 800 }, { 1366, 768 }, { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 }, { 1920, 1200 }, { 2560, 1440 }, { 3840, 2160 } };

		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static bool fullScreen { get; set; } = true;
		public static float dpi { get; set; } = 96f;
		public static Resolution currentResolution { get; set; } = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

		// The display modes up to the desktop resolution, smallest first, as Unity lists them.
		public static Resolution[] resolutions
		{
			get
			{
				System.Collections.Generic.List<Resolution> list = new System.Collections.Generic.List<Resolution>();
				for (int i = 0; i < s_modes.GetLength(0); i++)
					if (s_modes[i, 0] <= currentResolution.width && s_modes[i, 1] <= currentResolution.height)
						list.Add(new Resolution { width = s_modes[i, 0], height = s_modes[i, 1], refreshRate = currentResolution.refreshRate });
				return list.ToArray();
			}
		}

		public static void SetResolution(int w, int h, bool full) { SetResolution(w, h, full, 0); }
		public static void SetResolution(int w, int h, bool full, int preferredRefreshRate)
		{
			width = w; height = h; fullScreen = full;
		}
	}
}
