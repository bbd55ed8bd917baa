using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Immediate-mode (OnGUI) image drawing.
	/// </summary>
	public static class ImageUtils
	{
		/// <summary>
		/// Draws the image centred on a screen point given as 0..1 from the top-left corner, tinted
		/// by color. At scale 0.02 (the image objects' default) it has its own pixel size.
		/// </summary>
		public static void GUIDrawImage(Texture2D image, Vector2 normalizedPosition, float scale, Color color)
		{
			if (image == null)
				return;
			float width = image.width * scale * 50f;
			float height = image.height * scale * 50f;
			Rect rect = new Rect(normalizedPosition.x * Screen.width - width * 0.5f, normalizedPosition.y * Screen.height - height * 0.5f, width, height);
			Color previous = GUI.color;
			GUI.color = color;
			GUI.DrawTexture(rect, image);
			GUI.color = previous;
		}
	}
}
