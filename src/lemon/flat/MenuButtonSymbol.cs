/*
 * Draws a three-line menu symbol whose lines grow out from zero width on show and flatten to zero
 * height on hide. GenerateGameObject only adds the component, so the caller must call Init. Init
 * builds the lines, fills m_renderers and the show and hide lists, and sets the color to cyan.
 * SetColor and ActivateRenderer loop over m_renderers, so calling either before Init throws
 * NullReferenceException.
 */
using UnityEngine;
namespace lemon.flat{
	public class MenuButtonSymbol : LemonObject {
		Renderer[] m_renderers;
		PivotedObject topLine;
		PivotedObject middleLine;
		PivotedObject bottomLine;
		public float showAnimationTime = 0.3f;
		public float hideAnimationTime = 0.3f;

		/// <summary>
		/// With height 0.74 and thickness 0.12, the line centres sit at y 0.31, 0 and -0.31, so the
		/// outer edges of the top and bottom lines reach plus and minus 0.37.
		/// </summary>
		float height = 0.74f;
		float thickness = 0.12f;
		public static MenuButtonSymbol GenerateGameObject() {
			GameObject obj = new GameObject();
			MenuButtonSymbol graphic = obj.AddComponent<MenuButtonSymbol>();
			return graphic;
		}
		
		public void Init() {
			name = "Menu Symbol";
			m_renderers = new Renderer[3];

			float halfThickness = thickness *0.5f;
			float halfheight = height *0.5f;
			Vector3 size = new Vector3(1,thickness,1);

			Vector3 pivot = new Vector3(0.5f,0,0);
			// The lines start at x scale 0, so they show nothing until the show list scales them
			// to 1.
			Vector3 initScale = new Vector3(0,1,1);
			
			topLine = PivotedObject.GenerateGameObjectQuad(size,pivot);
			topLine.transform.SetParentAndReset(transform);
			topLine.transform.localPosition =  
			 new Vector3(-0.5f,halfheight-halfThickness,0);
			topLine.transform.localScale = initScale ;
			GameObject.Destroy(topLine.GetComponent<Collider>());

			// The renderer lives on the PivotedObject's target, not on the pivot object, so each
			// lookup goes through target.
			m_renderers[0] = topLine.target.GetComponent<Renderer>();
			m_renderers[0].material.shader = ShaderUtils.transparentDiffuse;

			middleLine = PivotedObject.GenerateGameObjectQuad(size,pivot);
			middleLine.transform.SetParentAndReset(transform);
			middleLine.transform.localPosition =  new Vector3(-0.5f,0,0);
			middleLine.transform.localScale = initScale;
			GameObject.Destroy(middleLine.GetComponent<Collider>());

			m_renderers[1] = middleLine.target.GetComponent<Renderer>() ;
			m_renderers[1].material.shader = ShaderUtils.transparentDiffuse;

			bottomLine = PivotedObject.GenerateGameObjectQuad(size,pivot);
			bottomLine.transform.SetParentAndReset(transform);
			bottomLine.transform.localPosition =  new Vector3(-0.5f,-halfheight+halfThickness,0);
			bottomLine.transform.localScale = initScale;
			GameObject.Destroy(bottomLine.GetComponent<Collider>());

			m_renderers[2] = bottomLine.target.GetComponent<Renderer>();
			m_renderers[2].material.shader = ShaderUtils.transparentDiffuse;

			// This step resets alpha to 1 on all three materials ahead of the scale animations in
			// m_show.
			ActionParallelList mm0 = new ActionParallelList();

			mm0.Add(new SetMaterialColorAlphaAction(m_renderers[0].material,1));
			mm0.Add(new SetMaterialColorAlphaAction(m_renderers[1].material,1));
			mm0.Add(new SetMaterialColorAlphaAction(m_renderers[2].material,1));

			ActionParallelList show = new ActionParallelList();
			
			// With the default 0.3, the top line grows over 0.24 s, the middle from 0.15 to 0.33 s
			// and the bottom from 0.3 to 0.48 s. The times are read now, so changing
			// showAnimationTime after Init does not change them.
			show.Add(new ScaleInterpolation(topLine.transform,new Vector3(0,1,1),new Vector3(1,1,1),showAnimationTime*0.8f,Ease.OutQuad)); 
			show.AddWithDelay( new ScaleInterpolation(middleLine.transform,new Vector3(0,1,1),new Vector3(1,1,1),showAnimationTime*0.6f,Ease.OutQuad),showAnimationTime*0.5f); 
			show.AddWithDelay( new ScaleInterpolation(bottomLine.transform,new Vector3(0,1,1),new Vector3(1,1,1),showAnimationTime*0.6f,Ease.OutQuad),showAnimationTime); 

			m_show.Add(mm0);
			m_show.Add(show);

			ActionParallelList hide = new ActionParallelList();
			 
			// Hide squashes the y scale to 0 rather than x, and the explicit (0,1,1) start in show
			// restores both axes on the next show. With the defaults, the top takes 0.24 s and the
			// others 0.09 s.
			hide.Add(new ScaleInterpolation(topLine.transform,new Vector3(1,1,1),new Vector3(1,0,1),hideAnimationTime*0.8f,Ease.OutSin));
			hide.Add(new ScaleInterpolation(middleLine.transform,new Vector3(1,1,1),new Vector3(1,0,1),showAnimationTime*0.3f,Ease.OutSin)) ;
			hide.Add(new ScaleInterpolation(bottomLine.transform,new Vector3(1,1,1),new Vector3(1,0,1),showAnimationTime*0.3f,Ease.OutSin));


			m_hide.Add(hide);

			// This runs the overridden SetColor, which needs the m_renderers entries filled above.
			SetColor(Color.cyan);
		}
		
		public void SetPosition2D(float x, float y) {
			transform.position = CameraUtils.main.ScreenToWorldPoint(new Vector3(x,y,2));
		}

		public override void SetColor(Color color) {
			base.SetColor(color);
			for(int i = 0; i < m_renderers.Length; i++) {
				m_renderers[i].material.color = color;
			}
		}

		/// <summary>
		/// The three line renderers sit on child objects, so they are toggled here before the base
		/// call.
		/// </summary>
		public override void ActivateRenderer(bool active) {
			for(int i = 0; i < m_renderers.Length; i++) {
				m_renderers[i].enabled = active;
			}
			base.ActivateRenderer(active);
		}
	}

}
