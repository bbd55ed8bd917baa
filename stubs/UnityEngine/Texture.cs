// Stand-in for Unity's Texture, Texture2D, RenderTexture, MovieTexture and Sprite: sizes and pixels kept, nothing uploaded.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		Color32[] m_pixels;
		public TextureFormat format { get; private set; }

		// Resources' blank placeholder for a missing image.
		Texture2D() : this(1, 1) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			name = "";
			this.format = format;
			Resize(width, height);
		}

		public bool Resize(int width, int height)
		{
			base.width = width; base.height = height;
			m_pixels = new Color32[width * height];
			if (format == TextureFormat.RGB24) for (int i = 0; i < m_pixels.Length; i++) m_pixels[i].a = 255;
			return true;
		}

		public void SetPixel(int x, int y, Color c)
		{
			if (x < 0 || y < 0 || x >= width || y >= height) return;
			Color32 p = c;
			if (format == TextureFormat.RGB24) p.a = 255;
			m_pixels[y * width + x] = p;
		}
		public Color32[] GetPixels32() { return (Color32[])m_pixels.Clone(); }

		// Uploads the pixels to the GPU in Unity; there is none here, the pixels are already current.
		public void Apply() { }

		// Reads from the active RenderTexture (or the screen); nothing is ever drawn, so the region comes back blank.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int w = Mathf.RoundToInt(source.width), h = Mathf.RoundToInt(source.height);
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++) SetPixel(destX + x, destY + y, Color.clear);
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTextureFormat format;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default)
		{
			name = "";
			base.width = width; base.height = height;
			this.format = format;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1)
		{
			return new RenderTexture(width, height, depthBuffer, format);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (active == temp) active = null;
		}
	}

	// A movie is state only: once played it runs for its duration (its audio track's length, or the 1 s of a placeholder).
	public class MovieTexture : Texture
	{
		bool m_playing;
		float m_started, m_elapsed;
		public bool loop;
		public AudioClip audioClip;
		public float duration { get { return audioClip != null ? audioClip.length : 1f; } }
		public bool isPlaying
		{
			get
			{
				if (m_playing && !loop && Now() >= duration) { m_playing = false; m_elapsed = 0f; }
				return m_playing;
			}
		}
		float Now() { return m_playing ? m_elapsed + Time.unscaledTime - m_started : m_elapsed; }
		public void Play() { if (!isPlaying) { m_started = Time.unscaledTime; m_playing = true; } }
		public void Pause() { m_elapsed = Now(); m_playing = false; }
		public void Stop() { m_playing = false; m_elapsed = 0f; }
	}

	public class Sprite : Object { }
}
