// Stand-in for uGIF's GIFEncoder: collects the frames between Start and Finish, then writes one animated GIF
// to the stream with ImageSharp's GIF encoder.
using System;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.PixelFormats;
using UnityEngine;

namespace uGIF
{
	public class GIFEncoder
	{
		public bool useGlobalColorTable = false;
		// -1 plays once, 0 loops forever, n loops n times.
		public int repeat = -1;
		public float FPS = 15f;
		// Pixels of this colour become transparent; null keeps every pixel opaque.
		public Color32? transparent = null;
		// GIF disposal method 0-3; -1 picks 2 with a transparent colour, otherwise 0.
		public int dispose = -1;
		// uGIF's quantizer sample factor (1 is best); ImageSharp's quantizer always reads every pixel.
		public int quality = 10;

		Stream m_stream;
		Image<Rgba32> m_gif;

		public void Start(Stream os)
		{
			m_stream = os;
			m_gif?.Dispose();
			m_gif = null;
		}

		public void AddFrame(Image image)
		{
			Rgba32[] data = new Rgba32[image.pixels.Length];
			for (int i = 0; i < data.Length; i++)
			{
				Color32 c = image.pixels[i];
				bool clear = transparent.HasValue && c.r == transparent.Value.r && c.g == transparent.Value.g && c.b == transparent.Value.b;
				data[i] = new Rgba32(c.r, c.g, c.b, clear ? (byte)0 : (byte)255);
			}
			ImageFrame<Rgba32> frame;
			if (m_gif == null)
			{
				m_gif = SixLabors.ImageSharp.Image.LoadPixelData(data, image.width, image.height);
				frame = m_gif.Frames.RootFrame;
			}
			else
			{
				using (Image<Rgba32> single = SixLabors.ImageSharp.Image.LoadPixelData(data, image.width, image.height))
					frame = m_gif.Frames.AddFrame(single.Frames.RootFrame);
			}
			GifFrameMetadata meta = frame.Metadata.GetGifMetadata();
			meta.FrameDelay = (int)Math.Round(100f / FPS);
			meta.DisposalMethod = (GifDisposalMethod)(dispose >= 0 ? dispose : transparent.HasValue ? 2 : 0);
		}

		public void Finish()
		{
			if (m_gif != null)
			{
				GifMetadata meta = m_gif.Metadata.GetGifMetadata();
				meta.RepeatCount = (ushort)(repeat < 0 ? 1 : repeat);
				meta.ColorTableMode = useGlobalColorTable ? GifColorTableMode.Global : GifColorTableMode.Local;
				m_gif.SaveAsGif(m_stream, new GifEncoder { ColorTableMode = meta.ColorTableMode });
				m_gif.Dispose();
				m_gif = null;
			}
			m_stream.Flush();
		}
	}
}
