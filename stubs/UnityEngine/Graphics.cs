// Stand-in for Unity's Graphics, GL and Gizmos: there is no GPU or editor view, so draws are dropped; Gizmos keeps its state.
namespace UnityEngine
{
	public static class Graphics
	{
		// Copies source into dest through the material's pass; render textures hold no pixels here, so nothing changes.
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
	}

	public static class GL
	{
		public static void Flush() { }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
