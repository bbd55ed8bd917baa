using UnityEngine;

namespace lemon
{
	/// <summary>
	/// What this build is, taken once at start-up.
	/// </summary>
	public class BuildSettings
	{
		public static BuildSettings main { get; private set; }

		public readonly RuntimePlatform platform;
		public readonly bool debugBuild;

		private BuildSettings()
		{
			platform = Application.platform;
			debugBuild = Debug.isDebugBuild;
		}

		public static void Create()
		{
			if (main == null)
				main = new BuildSettings();
		}
	}
}
