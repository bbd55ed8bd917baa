/*
 * Draws a space-bar symbol: a long bottom bar with a short upright at each end. GenerateGameObject
 * only adds the component, so Init must be called before SetColor or ActivateRenderer, which loop
 * over m_renderers. Init builds the bar and the uprights at zero size and fills the show list,
 * where the bar widens and then the uprights rise. It also fills the hide list, where the uprights
 * drop and then the bar narrows, and it sets the color to cyan.
 */
using UnityEngine;
namespace lemon.flat{
	public class SpaceKeySymbol : LemonObject {
		Renderer[] m_renderers;
		GameObject mainLine;
		PivotedObject leftLine;
		PivotedObject rightLine;
		public float showAnimationTime = 0.4f;
		public float hideAnimationTime = 0.4f;

		float thickness = 0.18f;
		/// <summary>
		/// This is the bar's full x scale. The quad is 1 unit wide, so at full scale it spans x
		/// -3.5 to 3.5.
		/// </summary>
		float mainLineSize = 7;
		public static SpaceKeySymbol GenerateGameObject() {
			GameObject obj = new GameObject();
			SpaceKeySymbol graphic = obj.AddComponent<SpaceKeySymbol>();
			GameObject.Destroy(obj.GetComponent<Collider>());
			return graphic;
		}
		
		public void Init() {
			name = "Space Key Symbol";
			m_renderers = new Renderer[3];

			float halfThickness = thickness * 0.5f;
			
			mainLine = GameObject.CreatePrimitive(PrimitiveType.Quad);
			GameObject.Destroy(mainLine.GetComponent<Collider>());
			
			m_renderers[0] = mainLine.GetComponent<Renderer>();
			m_renderers[0].material.shader = ShaderUtils.transparentDiffuse;

			mainLine.transform.SetParentAndReset(transform);
			mainLine.transform.localScale = new Vector3(0,thickness,1);
			// A y of -0.5 plus half the 0.18 thickness puts the bar's bottom edge at -0.5, and x
			// scale 0 keeps the bar hidden until show.
			mainLine.transform.localPosition = new Vector3(0,-0.5f+halfThickness,0);

			Vector3 subVector = new Vector3(thickness,1-thickness,1);
			Vector3 pivot = new Vector3(0,0.5f-thickness,0);
			
			leftLine = PivotedObject.GenerateGameObjectQuad(subVector, pivot);
			leftLine.transform.SetParentAndReset(transform);
			// An x of -3.5+0.09 = -3.41 puts the 0.18-wide upright flush with the bar's left end;
			// the right upright mirrors it at 3.41.
			leftLine.transform.localPosition = new Vector3(-mainLineSize*0.5f+halfThickness,-0.5f+thickness+halfThickness,0);
			// The uprights start at y scale 0 and rise to 1 in the show list.
			leftLine.transform.localScale = new Vector3(1,0,1);
			GameObject.Destroy(leftLine.GetComponent<Collider>());
			
			m_renderers[1] = leftLine.target.GetComponent<Renderer>();
			m_renderers[1].material.shader = ShaderUtils.transparentDiffuse;

			rightLine = PivotedObject.GenerateGameObjectQuad(subVector,pivot);
			rightLine.transform.SetParentAndReset(transform);
			rightLine.transform.localPosition = new Vector3(mainLineSize*0.5f-halfThickness,-0.5f+thickness+halfThickness,0);
			rightLine.transform.localScale = new Vector3(1,0,1);
			GameObject.Destroy(rightLine.GetComponent<Collider>());
			
			m_renderers[2] = rightLine.target.GetComponent<Renderer>();
			m_renderers[2].material.shader = ShaderUtils.transparentDiffuse;

			ActionParallelList mm0 = new ActionParallelList();

			// This step resets alpha to 1 on all three materials before the scale steps in m_show.
			mm0.Add(new SetMaterialColorAlphaAction(m_renderers[0].material,1));
			mm0.Add(new SetMaterialColorAlphaAction(m_renderers[1].material,1));
			mm0.Add(new SetMaterialColorAlphaAction(m_renderers[2].material,1));

			ActionParallelList show = new ActionParallelList();
			
			// With the default 0.4, the bar widens over 0.32 s and both uprights rise from 0.28 s
			// to 0.40 s, overlapping the end of the bar's growth.
			show.Add(new ScaleInterpolation(mainLine.transform,new Vector3(0,thickness,1),new Vector3(mainLineSize,thickness,1),showAnimationTime*0.8f,Ease.OutSin)); 
			show.AddWithDelay( new ScaleInterpolation(leftLine.transform,new Vector3(1,0,1),new Vector3(1,1,1),showAnimationTime*0.3f,Ease.OutSin),showAnimationTime*0.7f); 
			show.AddWithDelay( new ScaleInterpolation(rightLine.transform,new Vector3(1,0,1),new Vector3(1,1,1),showAnimationTime*0.3f,Ease.OutSin),showAnimationTime*0.7f); 

			m_show.Add(mm0);
			m_show.Add(show);

			ActionParallelList hide = new ActionParallelList();
			
			// With the default times, the uprights drop over 0.12 s and the bar narrows from 0.08
			// s to 0.40 s. The durations are read here, so later changes to the time fields do not
			// reach these steps.
			hide.Add(new ScaleInterpolation(leftLine.transform,new Vector3(1,1,1),new Vector3(1,0,1),showAnimationTime*0.3f,Ease.OutSin)) ;
			hide.Add(new ScaleInterpolation(rightLine.transform,new Vector3(1,1,1),new Vector3(1,0,1),showAnimationTime*0.3f,Ease.OutSin));
			hide.AddWithDelay(new ScaleInterpolation(mainLine.transform,new Vector3(mainLineSize,thickness,1),new Vector3(0,thickness,1),hideAnimationTime*0.8f,Ease.OutSin),hideAnimationTime*0.2f);
			m_hide.Add(hide);

			// This needs m_renderers filled, because the overridden SetColor colors each entry.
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
		/// The three renderers belong to the child bar and uprights, so they are toggled here
		/// before the base call.
		/// </summary>
		public override void ActivateRenderer(bool active) {
			for(int i = 0; i < m_renderers.Length; i++) {
				m_renderers[i].enabled = active;
			}
			base.ActivateRenderer(active);
		}
	}

}
