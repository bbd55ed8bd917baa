// Stand-in for Unity's Texture, Texture2D, RenderTexture, MovieTexture and Sprite: sizes and pixels kept, nothing uploaded.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;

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

		// A real PNG of the pixels (8-bit RGB or RGBA, rows stored top-down as PNG wants).
		public byte[] EncodeToPNG()
		{
			bool rgb = format == TextureFormat.RGB24;
			int bpp = rgb ? 3 : 4;
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
				for (int y = height - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					for (int x = 0; x < width; x++)
					{
						Color32 c = m_pixels[y * width + x];
						z.WriteByte(c.r); z.WriteByte(c.g); z.WriteByte(c.b);
						if (!rgb) z.WriteByte(c.a);
					}
				}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, width);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
			header[8] = 8; header[9] = (byte)(rgb ? 2 : 6);
			PngChunk(png, "IHDR", header);
			PngChunk(png, "IDAT", raw.ToArray());
			PngChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void PngChunk(Stream s, string type, byte[] data)
		{
			byte[] buf = new byte[12 + data.Length];
			BinaryPrimitives.WriteInt32BigEndian(buf, data.Length);
			for (int i = 0; i < 4; i++) buf[4 + i] = (byte)type[i];
			data.CopyTo(buf, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= buf[i];
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
			}
			BinaryPrimitives.WriteUInt32BigEndian(buf.AsSpan(8 + data.Length), ~crc);
			s.Write(buf, 0, buf.Length);
		}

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
