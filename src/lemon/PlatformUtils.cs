using UnityEngine;

namespace lemon
{
	/// <summary>
	/// What kind of machine the game runs on.
	/// </summary>
	public static class PlatformUtils
	{
		public static bool IsDesktopPlatform()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.LinuxPlayer:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Set by the build's platform define.
		/// </summary>
		public static bool isNintendoSwitch
		{
			get
			{
#if UNITY_SWITCH
				return true;
#else
				return false;
#endif
			}
		}
	}
}
