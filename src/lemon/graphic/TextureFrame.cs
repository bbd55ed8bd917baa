using UnityEngine;

namespace lemon.graphic
{
	public class TextureFrame : LemonObject
	{
		/// <summary>
		/// Frame content's scale mode. Define how the content will be scaled in the frame,
		/// preserving its aspect.
		/// </summary>
		public enum ScaleMode
		{
			/// <summary>
			/// The height will be fixed. The frame width will be based in the width/height of the content.
			/// </summary>
			FixedHeight,
			/// <summary>
			/// The widht will be fixed. The frame height will be based in the width/height of the content.
			/// </summary>
			FixedWidht,
			/// <summary>
			/// The frame's smaller size will be fixed. The other size will be based in the content's aspect.
			/// </summary>
			SmallerAsReference
		}

		
		public Material m_material;

		private Texture m_texture;
		protected GameObject m_quadGameObject;

		private ScaleMode m_scaleMode = ScaleMode.SmallerAsReference;

		/// <summary>
		/// Width over height, for example 1920x1080 gives about 1.78. Throws if no texture is set,
		/// and a zero-height texture gives infinity.
		/// </summary>
		public float aspectRatio { get { return (float)m_texture.width / m_texture.height; } }
		public float inverseAspectRatio { get { return 1f / aspectRatio; } }

		///////////////////////////////////////////////////////////////////////////
		// Properties
		
		public Texture texture
		{
			get
			{
				return m_texture;
			}
			set
			{
				SetTexture(value);
			}
		}

		public GameObject quadObject
		{
			get
			{
				return m_quadGameObject;
			}
		}


		///////////////////////////////////////////////////////////////////////////
		//		FACTORY

		/// <summary>
		/// Creates a TextureFrame object to hold the texture of the <code>textureResourceName</code>.
		/// If the texture could not be found. It will returns null and sent a debug error.
		/// </summary>
		/// <returns>The TextureFram object</returns>
		/// <param name="textureResourceName">Texture resource name.</param>
		public static TextureFrame GenerateGameObject(string textureResourceName)
		{
			
			// This string overload defaults to FixedHeight, unlike the Texture overloads, which
			// default to SmallerAsReference.
			return GenerateGameObject(textureResourceName, ScaleMode.FixedHeight);
		}

		/// <summary>
		/// The same as the other GenerateGameObject, but permit specifies the scaleMode of the frame.
		/// </summary>
		/// <returns>The game object.</returns>
		/// <param name="textureResourceName">Texture resource name.</param>
		/// <param name="scaleMode">Scale mode.</param>
		public static TextureFrame GenerateGameObject(string textureResourceName, ScaleMode scaleMode)
		{
			// Texture2D is loaded from a Resources folder. A missing path logs an error and
			// returns null, so callers must check the result.
			Texture source = Resources.Load(textureResourceName, typeof(Texture2D)) as Texture2D;
			if(source == null)
			{
				Debug.LogError("Trying to create a TextureFrame an invalid texture path: " + textureResourceName);
				return null;
			}
			return GenerateGameObject(source, scaleMode);
		}
		
		/// <summary>
		/// Generates a TextureFrame game object to hold the specified texture.
		/// </summary>
		/// <returns>The game object.</returns>
		/// <param name="source">
		/// Texture the TextureFrame instance should hold.</param>
		public static TextureFrame GenerateGameObject(Texture source)
		{
			return GenerateGameObject(source, ScaleMode.SmallerAsReference);
		}
		
		/// <summary>
		/// Generates a TextureFrame game object to hold the specified texture.
		/// </summary>
		/// <returns>The game object.</returns>
		/// <param name="source">Texture.</param>
		/// <param name="scaleMode">
		/// The scale mode of the quad frame that can fix width, fix height or based 
		/// of smaller width or height keeping the aspect ratio.</param>
		public static TextureFrame GenerateGameObject(Texture source, ScaleMode scaleMode)
		{
			return GenerateGameObject(source, source.width, source.height, scaleMode);
		}
		
		/// <summary>
		/// Generates a TextureFrame gameobject.
		/// </summary>
		/// <returns>The game object.</returns>
		/// <param name="source">Source.</param>
		/// <param name="width">Width of the image source. This param is indifferent because the texture size.</param>
		/// <param name="height">Height of the image source. This param is indifferent because the texture size.</param>
		/// <param name="scaleMode">The scale mode of the quad frame that can fix width, fix height or based 
		/// of smaller width or height keeping the aspect ratio.</param>
		public static TextureFrame GenerateGameObject(Texture source, int width, int height, ScaleMode scaleMode)
		{
			GameObject gameObject = new GameObject ("TextureFrame");
			TextureFrame instance = gameObject.AddComponent<TextureFrame> ();
			instance.Init (source, width, height, scaleMode);
			return instance;
		}

		protected void Init (Texture source, int width, int height, ScaleMode scaleMode)
		{
			m_texture = source;

			m_quadGameObject = GameObject.CreatePrimitive (PrimitiveType.Quad);
			// The collider is removed so the frame quad does not take part in physics or raycasts.
			// Destroy takes effect at the end of the frame.
			Destroy(m_quadGameObject.GetComponent<Collider>());
			m_quadGameObject.name = "quad frame";
			m_quadGameObject.transform.parent = transform;
			
			float xScale = 1f;
			float yScale = 1f;
			
			// Each mode keeps one side at 1 world unit and sets the other from the content aspect.
			// With FixedHeight at 1920x1080 the scale is (1.78, 1). With FixedWidht it is (1,
			// 0.5625).
			switch(scaleMode)
			{
			case ScaleMode.FixedHeight:
				xScale = (float)width / height;
				break;
			case ScaleMode.FixedWidht:
				yScale = (float)height / width;
				break;
			// SmallerAsReference makes the shorter side 1. Landscape 1920x1080 gives (1.78, 1).
			// Portrait 1080x1920 first gives 0.5625 wide, which is below 1, so it becomes (1,
			// 1.78).
			case ScaleMode.SmallerAsReference:
				xScale = (float)width / height;
				if(xScale < yScale)
				{
					yScale /= xScale;
					xScale = 1f;
				}
				break;
			}
			
			m_quadGameObject.transform.localScale = new Vector3(xScale, yScale, 1f);

			Material material = new Material(ShaderUtils.transparentDiffuse);
			m_quadGameObject.GetComponent<Renderer>().material = material;

			// Reading renderer.material returns the instance now on the renderer, and that
			// instance is passed in. SetMaterial then applies the texture and the color, so
			// m_material must be set before SetColor uses it.
			SetMaterial (m_quadGameObject.GetComponent<Renderer>().material);
			this.SetColor(Color.white);

		}

		public void SetTexture(Texture tex)
		{
			m_texture = tex;
			// Assumes m_material is already assigned. Calling SetTexture before Init throws.
			m_material.SetTexture("_MainTex", m_texture);
		}

		public override Material GetMaterial()
		{
			return m_material;
		}

		public void SetShader(Shader shader)
		{
			m_quadGameObject.GetComponent<Renderer>().material.shader = shader;
		}

		public Renderer GetQuadRenderer()
		{
			return m_quadGameObject.GetComponent<Renderer>();
		}

		public override void SetMaterial(Material material)
		{
			m_material = material;
			SetTexture(m_texture);
			// Re-applies the color stored on the LemonObject, so swapping the material does not
			// lose the current tint.
			m_material.color = this.color;
			m_quadGameObject.GetComponent<Renderer>().material = m_material;
		}

		public override void SetColor(Color color)
		{
			base.SetColor (color);
			m_material.color = color;
			// Both m_material and the renderer's material are set, since the renderer's instance
			// may be a copy.
			m_quadGameObject.GetComponent<Renderer>().material.color = color;
		}

		public void CopyTextureAspect()
		{
			// This uses the same smaller-side rule as SmallerAsReference.
			float xScale = (float)m_texture.width / m_texture.height;
			float yScale = 1f;
			if(xScale < yScale)
			{
				yScale /= xScale;
				xScale = 1f;
			}
		}
	}
}
