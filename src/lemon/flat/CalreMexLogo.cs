using UnityEngine;

namespace lemon.flat
{
	/// <summary>
	/// Blank badge standing in for the studio logo shown at start-up, whose art is not in the
	/// project.
	/// </summary>
	public class CalreMexLogo : LogoPlaceholder
	{
		public enum Version { v0, v1 }

		public Version version;

		public static CalreMexLogo GenerateGameObject(Version version)
		{
			CalreMexLogo logo = new GameObject("CalreMexLogo").AddComponent<CalreMexLogo>();
			logo.version = version;
			logo.Build("CalreMexLogo", 0f, Color.white);
			return logo;
		}
	}
}
