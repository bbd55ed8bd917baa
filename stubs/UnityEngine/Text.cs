// Stand-in for Unity's TextMesh, Font, TextAnchor, TextAlignment: text state kept, nothing drawn.
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }

	public sealed class Font : Object
	{
		public Material material;
		public Font() { name = ""; material = new Material((Shader)null) { name = "Font Material" }; }
		public Font(string name) : this() { this.name = name; }
	}

	[RequireComponent(typeof(MeshRenderer))]
	public sealed class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;
		public Font font;
		public bool richText = true;

		// No glyphs exist here: the text's box is estimated from its lines, with a glyph advance of half the line height.
		internal Bounds LocalBounds()
		{
			string s = text ?? "";
			if (richText) s = Regex.Replace(s, "<[^>]*>", "");
			string[] lines = s.Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
			float lineHeight = (fontSize > 0 ? fontSize : 13) * 0.1f;
			float w = longest * lineHeight * 0.5f, h = lineHeight * lines.Length;
			int col = (int)anchor % 3, row = (int)anchor / 3;
			return new Bounds(new Vector3(w * (0.5f - col * 0.5f), h * (row * 0.5f - 0.5f), 0f), new Vector3(w, h, 0f));
		}
	}
}
