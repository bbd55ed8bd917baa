/*
 * Builds a Unity quad primitive that shows one texture or cycles through several. The factory
 * removes the collider, scales the quad to 0.02, swaps in a transparent shader when alpha is
 * needed, then runs the base Init. Setting image reaches OnImageSet, which puts the first texture
 * on the material.
 */
using lemon;
using UnityEngine;

public class ImageObject3DQuad : ImageObjectBase
{
	private Renderer m_myRenderer;
	private int m_lastSetImage = -1;

	public static ImageObject3DQuad GenerateObject(bool hasAlpha)
	{
		GameObject go = GameObject.CreatePrimitive(PrimitiveType.Quad);
		go.name = "ImageObject3DQuad";
		GameObject.Destroy(go.GetComponent<Collider>());
		go.transform.localScale = Vector3.one * 0.02f;
		go.transform.localPosition = Vector3.zero;
		ImageObject3DQuad result = go.AddComponent<ImageObject3DQuad>();
		result.m_myRenderer = go.GetComponent<MeshRenderer>();
		
		if (hasAlpha)
		{
			result.m_myRenderer.material.shader = ShaderUtils.transparentDiffuse;
		}

        result.Init();
		
		return result;
	}
	
	public static ImageObject3DQuad GenerateObject(Texture2D image, bool hasAlpha)
	{
		ImageObject3DQuad result = GenerateObject(hasAlpha);
		result.image = image;
		return result;
	}
	
	protected override void OnImageSet()
	{
		base.OnImageSet();
		
		m_myRenderer.material.mainTexture = m_images[0];
	}
	
	public override void SetColor (Color color)
	{
		base.SetColor (color);
		
		m_myRenderer.material.color = color;
	}
	
	private void Update()
	{
		int numImages = m_images.Length;
		if(numImages > 1 && fps > 0)
		{
			float totalAnimTime = (numImages - 1) / fps;
			// A loop spans numImages - 1 frame steps. With 5 images at fps 10 the loop lasts 0.4
			// s, and at 0.1 s normalizedTime is 0.25, which gives frame 1.
			float normalizedTime = Mathf.Repeat(Time.realtimeSinceStartup, totalAnimTime) / totalAnimTime;
			int currentFrame = Mathf.RoundToInt(normalizedTime * (numImages - 1));
			
			if (m_lastSetImage != currentFrame)
			{
				m_myRenderer.material.mainTexture = m_images[currentFrame];
				m_lastSetImage = currentFrame;
			}
		}
	}
}
