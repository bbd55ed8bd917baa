using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Owns the texture a cutscene is filmed into; CutsceneActions built on it point their camera
	/// at output, and the caller shows output on a plane.
	/// </summary>
	public class CutsceneManager
	{
		public RenderTexture output { get; private set; }

		public CutsceneManager(int width, int height)
		{
			output = new RenderTexture(width, height, 24);
			output.name = "cutscene output " + width + "x" + height;
		}
	}
}
