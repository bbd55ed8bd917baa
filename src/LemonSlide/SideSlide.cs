/*
 * Builds a translucent side panel that hangs in front of a camera and slides in from the left edge
 * of its view. GenerateGameObject creates the component and runs Init, which makes the background
 * quad and registers empty show and hide lists. SetCamera must follow: it sizes the quad to a
 * share of the view width, places the panel and fills those lists with matching moves.
 */
using UnityEngine;
using lemon;
using lemon.graphic;
using Rewired;

namespace LemonSlide
{
	public class SideSlide : LemonObject
	{
		private GameObject m_background;
		
		public Color defaultTextColor = Color.white;
		public Color defaultBackgroundColor = new Color(0f, 0f, 0f, 0.48f);
		
		private const float deafaultZPosition = 3f;
		
		public SideSlide()
		{
		}

		
		private Camera m_camera;
		
		private ActionParallelList m_showAnimation;
		private ActionParallelList m_hideAnimation;
		
		private float m_backgroundWidth = 0.3f;
		
		///////////////////////////////////////////////////////////////////////////////////
		
		public static SideSlide GenerateGameObject()
		{
			SideSlide sidebar = GameObjectUtils.GenerateObjectWithComponent<SideSlide>("SideSlide");
			sidebar.Init();
			return sidebar;
		}

		virtual public void Init ()
		{
			Shader partShader = Shader.Find ("Particles/Alpha Blended");

			m_background = GameObject.CreatePrimitive (PrimitiveType.Quad);
			Destroy (m_background.GetComponent<Collider> ());
			m_background.name = "background";
			m_background.transform.parent = transform;
			m_background.transform.ResetLocal ();
			// Pushed half a unit forward so that, with the panel at local z 3, the quad lies 3.5
			// in front of the camera, the same value SetCamera passes to GetAreaSize2 when sizing
			// it.
			m_background.transform.localPosition = Vector3.forward * 0.5f;
			m_background.GetComponent<Renderer> ().material = new Material (partShader);
			m_background.GetComponent<Renderer> ().material.SetColor ("_TintColor", defaultBackgroundColor);
			
			///
			
			m_showAnimation = new ActionParallelList();
			m_show.Add (m_showAnimation);
			
			m_hideAnimation = new ActionParallelList();
			m_hide.Add (m_hideAnimation);
		}
		

		
		public void SetCamera(Camera camera)
		{
			SetCamera (camera, 0f);
		}
		
		public void SetCamera(Camera camera, float offsetX)
		{
			m_camera = camera;
			
			transform.parent = camera.transform;
			transform.ResetLocal ();
			
			Vector2 cameraSize = CameraUtils.GetAreaSize2 (camera, 3.5f);
			
			m_background.transform.localScale = new Vector3 (cameraSize.x * m_backgroundWidth, cameraSize.y, 1f);
			
			// Example with a view width of 10: the panel is 3 wide, so when active its centre sits
			// at -3.5 and its left edge meets the view edge at -5; otherwise it sits at -6.5, just
			// outside. The show move of +3 and hide move of -3 switch between the two.
			if(lemonActive)
			{
				transform.localPosition = new Vector3 ((-cameraSize.x + cameraSize.x * m_backgroundWidth) * .5f + offsetX, 0f, deafaultZPosition);
			}
			else
			{
				transform.localPosition = new Vector3 ((-cameraSize.x - cameraSize.x * m_backgroundWidth) * .5f + offsetX, 0f, deafaultZPosition);
			}
			
			// Cleared first so calling SetCamera again replaces the moves instead of stacking
			// another.
			m_showAnimation.Clear();
			m_showAnimation.Add( new PositionInterpolationRelative(transform, Vector3.right * cameraSize.x * m_backgroundWidth, 0.2f, Ease.OutQuad));
			
			m_hideAnimation.Clear();
			m_hideAnimation.Add( new PositionInterpolationRelative(transform, Vector3.left * cameraSize.x * m_backgroundWidth, 0.2f, Ease.OutQuad));
		}
		
		public TextObject CreateText(string name, FontType font)
		{
			TextObject text = TextObject.GenerateObject(font);
			text.name = name;
			text.text = name;
			text.textMesh.fontSize = 32;
			text.textMesh.alignment = TextAlignment.Center;
			text.textMesh.anchor = TextAnchor.MiddleLeft;
			text.SetOpaqueColor(defaultTextColor);
			text.transform.parent = transform;
			text.transform.localScale = Vector3.one * 0.08f;
			text.transform.localPosition = Vector3.zero;
			text.transform.localRotation = Quaternion.identity;
			
			return text;
		}
	}
}
