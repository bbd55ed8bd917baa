using UnityEngine;
using lemon.flat;

namespace flatHeroes
{
	/// <summary>
	/// Blank badge standing in for this logo, whose art is not in the project.
	/// </summary>
	public class RalneVioIcon : LogoPlaceholder
	{
		public static RalneVioIcon GenerateGameObject()
		{
			RalneVioIcon icon = new GameObject("RalneVioIcon").AddComponent<RalneVioIcon>();
			icon.Build("RalneVioIcon", 1.0f, new Color(0.5f, 0.8f, 0.3f));
			return icon;
		}
	}
}
