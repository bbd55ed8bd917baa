using UnityEngine;

namespace lemon
{
	public static class ColorExtensions
	{
		/// <summary>
		/// The same color with its alpha replaced.
		/// </summary>
		public static Color CopyWithAlpha(this Color color, float alpha)
		{
			return new Color(color.r, color.g, color.b, alpha);
		}

		/// <summary>
		/// True when both colors have the same red, green and blue; alpha is ignored.
		/// </summary>
		public static bool ItsSameOpaque(this Color color, Color other)
		{
			return Mathf.Approximately(color.r, other.r) && Mathf.Approximately(color.g, other.g) && Mathf.Approximately(color.b, other.b);
		}
	}
}
