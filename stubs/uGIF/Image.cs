// Stand-in for uGIF's Image: a copy of a texture's pixels, rows bottom-up as Unity keeps them until Flip.
using UnityEngine;

namespace uGIF
{
	public class Image
	{
		public int width;
		public int height;
		public Color32[] pixels;

		public Image(Texture2D texture)
		{
			width = texture.width;
			height = texture.height;
			pixels = texture.GetPixels32();
		}

		// Mirrors the rows top to bottom, turning Unity's bottom-up rows into the top-down rows of a GIF.
		public void Flip()
		{
			for (int y = 0; y < height / 2; y++)
			{
				int a = y * width, b = (height - 1 - y) * width;
				for (int x = 0; x < width; x++)
				{
					Color32 swap = pixels[a + x];
					pixels[a + x] = pixels[b + x];
					pixels[b + x] = swap;
				}
			}
		}
	}
}
