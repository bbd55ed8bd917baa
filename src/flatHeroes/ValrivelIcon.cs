using UnityEngine;
using lemon.flat;

namespace flatHeroes
{
	/// <summary>
	/// Blank badge standing in for this logo, whose art is not in the project.
	/// </summary>
	public class ValrivelIcon : LogoPlaceholder
	{
		public enum Version { v0, v1 }

		public Version version;

		public static ValrivelIcon GenerateGameObject(Version version)
		{
			ValrivelIcon icon = new GameObject("ValrivelIcon").AddComponent<ValrivelIcon>();
			icon.version = version;
			icon.Build("ValrivelIcon", 0.25f, new Color(0.9f, 0.5f, 0.2f));
			return icon;
		}
	}
}
