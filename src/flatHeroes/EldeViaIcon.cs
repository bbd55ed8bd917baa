using UnityEngine;
using lemon.flat;

namespace flatHeroes
{
	/// <summary>
	/// Blank badge standing in for this logo, whose art is not in the project.
	/// </summary>
	public class EldeViaIcon : LogoPlaceholder
	{
		public enum Version { v0, v1 }

		public Version version;

		public static EldeViaIcon GenerateGameObject(Version version)
		{
			EldeViaIcon icon = new GameObject("EldeViaIcon").AddComponent<EldeViaIcon>();
			icon.version = version;
			icon.Build("EldeViaIcon", 0.5f, new Color(0.2f, 0.6f, 0.9f));
			return icon;
		}
	}
}
