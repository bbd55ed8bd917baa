/*
 * Draws its current texture through ImageUtils.GUIDrawImage on every OnGUI call, passing along the
 * x scale and color. It picks the animation frame from real time the same way the 3D quad does.
 */
using lemon;
using UnityEngine;

public class ImageObjectGUI : ImageObjectBase
{
	public static ImageObjectGUI GenerateObject()
	{
		GameObject go = new GameObject();
        go.name = "ImageObjectGUI";
		GameObject.Destroy(go.GetComponent<Collider>());
        go.transform.localScale = Vector3.one * 0.02f;
        go.transform.localPosition = Vector3.zero;
		ImageObjectGUI result = go.AddComponent<ImageObjectGUI>();

        result.Init();
		
		return result;
	}
	
	public static ImageObjectGUI GenerateObject(Texture2D image)
	{
		ImageObjectGUI result = GenerateObject();
		result.image = image;
		return result;
	}
	
	private void OnGUI()
	{
		if (m_images != null)
		{
			int numImages = m_images.Length;
			
			// Animation
			int currentFrame = 0;
			if(numImages > 1 && fps > 0)
			{
				float totalAnimTime = (numImages - 1) / fps;
				float normalizedTime = Mathf.Repeat(Time.realtimeSinceStartup, totalAnimTime) / totalAnimTime;
				currentFrame = Mathf.RoundToInt(normalizedTime * (numImages - 1));
			}
			
			// World position is shifted by 0.5 and y is flipped. World (0, 0) maps to (0.5, 0.5),
			// and world y 0.2 maps to 0.3.
			Vector2 offsetNParentedPosition = new Vector2(transform.position.x + 0.5f,  1 - (transform.position.y + 0.5f));
			
			ImageUtils.GUIDrawImage(m_images[currentFrame], offsetNParentedPosition, transform.localScale.x, color);
		}
	}
}
