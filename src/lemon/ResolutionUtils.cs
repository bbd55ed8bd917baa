using System.Collections.Generic;
using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Picks screen resolutions for the options menu.
	/// </summary>
	public static class ResolutionUtils
	{
		/// <summary>
		/// The screen's resolutions whose aspect ratio is within tolerance of width/height; with
		/// uniqueSizes, one entry per size (the first refresh rate found).
		/// </summary>
		public static List<Resolution> GetSimilarAspectResolutions(int width, int height, bool uniqueSizes, float tolerance)
		{
			float aspect = (float)width / height;
			List<Resolution> result = new List<Resolution>();
			Resolution[] all = Screen.resolutions;
			for (int i = 0; i < all.Length; ++i)
			{
				Resolution r = all[i];
				if (Mathf.Abs((float)r.width / r.height - aspect) > tolerance)
					continue;
				if (uniqueSizes && result.Exists(x => x.width == r.width && x.height == r.height))
					continue;
				result.Add(r);
			}
			return result;
		}

		/// <summary>
		/// Index of the largest resolution, -1 for an empty list.
		/// </summary>
		public static int GetHighestResolution(List<Resolution> resolutions)
		{
			int best = -1;
			for (int i = 0; i < resolutions.Count; ++i)
			{
				if (best == -1 || resolutions[i].width * resolutions[i].height > resolutions[best].width * resolutions[best].height)
					best = i;
			}
			return best;
		}
	}
}
