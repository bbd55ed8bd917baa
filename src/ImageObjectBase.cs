/*
 * Base for image objects: it stores textures in m_images and calls the OnImageSet hook from both
 * setters so subclasses can refresh their rendering. Init sets up a fade-and-drop show animation
 * and a white color.
 */
using lemon;
using UnityEngine;

public class ImageObjectBase : LemonObject
{
	public float fps = 0;
	
	protected Texture2D[] m_images = new Texture2D[1];

	public Texture2D image
	{
		get
		{
			return m_images[0];
		}
		set
		{
			if (m_images == null || m_images.Length != 1)
			{
				m_images = new Texture2D[1];
			}
			
			m_images[0] = value;
			
			OnImageSet();
		}
	}

	public Texture2D[] imageCollection
	{
		get
		{
			return m_images;
		}
		set
		{
			m_images = value;
			
			OnImageSet();
		}
	}

	public float alpha
	{
		set
		{
			color = new Color(color.r, color.g, color.b, value);
		}
	}
	
	protected virtual void Init()
    {
        GenerateFadeMovementShow(0.2f, 0.2f, Ease.InQuad, Ease.InQuad, Vector3.down * 0.08f);
        SetColor(Color.white);
    }
	
	protected virtual void OnImageSet()
	{
		
	}
}
