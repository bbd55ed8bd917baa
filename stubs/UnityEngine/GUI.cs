// Stand-in for Unity's GUI, GUITexture, TextEditor and Animator: state kept, nothing drawn or animated.
using System.Collections.Generic;

namespace UnityEngine
{
	// Immediate-mode drawing: the tint is kept, a texture draw is a no-op as nothing is drawn here.
	public static class GUI
	{
		public static Color color = Color.white;
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public sealed class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
	}

	// A process-wide clipboard stands in for the system one.
	public class TextEditor
	{
		static string s_clipboard = "";
		public string text = "";
		public void Copy() { s_clipboard = text; }
		public void Paste() { text += s_clipboard; }
	}

	// Animation clips don't exist here: the parameters are kept for whoever reads them back.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
		public void SetBool(string name, bool value) { m_bools[name] = value; }
	}
}
