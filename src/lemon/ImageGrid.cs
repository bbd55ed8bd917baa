/*
 * Lays TextureFrames out left to right in rows under this object, wrapping to a new row once
 * widthLimit is reached. It also builds a staggered fade-in show and a hide for them. The path
 * overload creates the frames and delegates. widthLimit and spaceBetweenImages must be set before
 * Init, because layout happens there.
 */
using UnityEngine;
using System.Collections.Generic;

namespace lemon
{
	namespace graphic
	{
		public class ImageGrid : LemonObject 
		{
			private List<TextureFrame> m_imageFrames;

			public float widthLimit = 0;
			public float heightLimit = 0;
			public float spaceBetweenImages = 0.06f;
			public float showDelayFactor = 0.1f;

			//-------------//

			public enum Anchor
			{
				UpperCenter,
			}

			//-------------//

			public static ImageGrid GenerateGameObject()
			{
				GameObject gameObject = new GameObject();
				ImageGrid result = gameObject.AddComponent<ImageGrid>();
				return result;
			}
			
			//-------------//

			public void Init(List<string> textureFilePaths)
			{
				// Generate ImageFrames.
				List<TextureFrame> imageFrames = new List<TextureFrame>(textureFilePaths.Count);
				for (int i = 0; i < textureFilePaths.Count; ++i)
				{
					TextureFrame imageFrame = TextureFrame.GenerateGameObject(textureFilePaths[i]);
					imageFrames.Add(imageFrame);
				}

				Init(imageFrames);
			} 

			//-------------//

			public void Init(List<TextureFrame> imageFrames)
			{
				name = "image grid";

				m_imageFrames = imageFrames;

				Vector3 actualPoint = new Vector3(0, -0.5f, 0);

				// Anim shenanigans.
				float delay = 0;

				for (int i = 0; i < imageFrames.Count; ++i)
				{
					TextureFrame imageFrame = m_imageFrames[i];

					imageFrame.transform.SetParentAndReset(this.transform);
					// Frames are one unit high and aspectRatio wide, and each is centered by
					// adding half its width. With aspect 1.5 and spacing 0.06, the first center is
					// at x 0.75 and the next frame starts at 1.56.
					imageFrame.transform.localPosition = actualPoint + Vector3.right * imageFrame.aspectRatio * 0.5f;
					actualPoint += new Vector3 (imageFrame.aspectRatio + spaceBetweenImages, 0);

					// Width limit
					if (widthLimit > 0f && actualPoint.x >= widthLimit)
					{
						actualPoint = new Vector3(0, actualPoint.y - 1f - spaceBetweenImages, 0);
					}

					// Generate move and fade in anims
					imageFrame.GenerateFadeMovementShow3(0.4f, 0.4f, Ease.OutQuad, Ease.OutQuad, Vector3.up * 0.1f);
					imageFrame.color = new Color (1, 1, 1, 0);

					m_show.AddWithDelay(imageFrame.Show(), delay);

					m_hide.Add(imageFrame.Hide());

					// The spacing doubles as the show delay step, giving starts at 0, 0.06 and
					// 0.12 s.
					delay += spaceBetweenImages;

				}

			}

			//-------------//

			public override void SetColor(Color color)
			{
				base.SetColor(color);
			}
		}	
	}
}
