using UnityEngine;

namespace lemon.graphic
{
	/// <summary>
	/// A texture frame showing what a camera renders: the camera draws into this frame's render
	/// texture instead of the screen.
	/// </summary>
	public class CameraOutputFrame : TextureFrame
	{
		public RenderTexture renderTexture { get; private set; }
		Camera m_camera;

		public static CameraOutputFrame GenerateGameObject(Camera camera, int width, int height)
		{
			return GenerateGameObject(camera, width, height, 24, RenderTextureFormat.Default, RenderTextureReadWrite.Default);
		}

		public static CameraOutputFrame GenerateGameObject(Camera camera, int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			CameraOutputFrame frame = new GameObject("CameraOutputFrame").AddComponent<CameraOutputFrame>();
			frame.renderTexture = new RenderTexture(width, height, depth, format, readWrite);
			frame.Init(frame.renderTexture, width, height, ScaleMode.FixedHeight);
			frame.SetCamera(camera);
			return frame;
		}

		/// <summary>
		/// Sends the camera's output to this frame; a previous camera goes back to the screen.
		/// </summary>
		public void SetCamera(Camera camera)
		{
			if (m_camera != null && m_camera != camera && m_camera.targetTexture == renderTexture)
				m_camera.targetTexture = null;
			m_camera = camera;
			m_camera.targetTexture = renderTexture;
		}
	}
}
