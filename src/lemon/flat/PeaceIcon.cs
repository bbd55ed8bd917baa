/*
 * Draws a peace sign from a ring and three bar quads, animating the bars from zero scale and the
 * ring through its space value. GenerateGameObject calls Init, which builds each part, stores its
 * renderer in m_renderers and adds its steps to m_show and m_hide. The first show step, mm0, snaps
 * the three bars to zero scale, so every show starts from nothing. SetColor and ActivateRenderer
 * then apply to all four renderers.
 */
using UnityEngine;
namespace lemon.flat{
	public class PeaceIcon : LemonObject {
		Renderer[] m_renderers;
		public float showAnimationTime = 1;
		public float hideAnimationTime = 1;
		float thickness = 0.018f;
		public static PeaceIcon GenerateGameObject() {
			GameObject obj = new GameObject();
			PeaceIcon icon = obj.AddComponent<PeaceIcon>();
			icon.Init();
			GameObject.Destroy(obj.GetComponent<Collider>());
			return icon;
		}
		
		public void Init() {
			this.name = "peace symbol";
			// The four slots hold the main branch, left branch, right branch and ring, filled in
			// that order through i.
			m_renderers = new Renderer[4];
			int i = 0;
			

			// mm0 goes into m_show before it is filled. Because it is the same object, it holds
			// the three SetScaleAction steps added below by the time show runs, and it stays the
			// first step.
			var mm0 =new ActionParallelList();
			m_show.Add(mm0);
			
			float angle = 50;
			Vector3 ss = new Vector3(0,thickness,1);
			
			// The bar is scaled to length 1, the ring's diameter at outRadius 0.5, turned 90
			// degrees so it runs vertically, and placed at y -0.5, the ring's bottom.
			var piv = PrimitiveUtils.GeneratePivoted(PrimitiveType.Quad,Vector3.right*0.5f);
			piv.gameObject.name = "main branch";
			piv.transform.ResetLocal();
			piv.transform.parent = transform;
			piv.transform.localScale = ss;
			piv.transform.localPosition = Vector3.down*0.5f;
			piv.transform.Rotate(Vector3.forward*90);
			// i++ stores and then advances, so i-1 is the renderer just stored.
			m_renderers[i++] = piv.transform.GetComponentInChildren<Renderer>();
			m_renderers[i-1].material.shader = ShaderUtils.diffuse;
			// This ScaleInterpolation gives only the end scale; mm0 has set the bar to zero scale
			// just before it.
			m_show.Add(new ScaleInterpolation(piv.transform,new Vector3(1,thickness,1),showAnimationTime, Ease.OutQuad));
			m_hide.Add(new ScaleInterpolation(piv.transform,new Vector3(1,thickness,1),new Vector3(0,thickness,1),hideAnimationTime,Ease.OutQuad));
			mm0.Add(new SetScaleAction(piv.transform,Vector3.zero));
			
	
			
			piv = PrimitiveUtils.GeneratePivoted(PrimitiveType.Quad,Vector3.right*0.5f);
			piv.gameObject.name = "left branch";
			piv.transform.ResetLocal();
			piv.transform.parent = transform;
			piv.transform.localScale = ss;
			piv.transform.localPosition = Vector3.zero;
			// With angle 50, the side branches point at 230 and -50 degrees, each 50 degrees below
			// the horizontal, one on each side. Their show length of 0.5 matches the ring's radius
			// from the centre.
			piv.transform.Rotate(Vector3.forward*(angle+180));
			m_renderers[i++] = piv.transform.GetComponentInChildren<Renderer>();
			m_renderers[i-1].material.shader = ShaderUtils.diffuse;
			// With the default 1 s, each side branch grows from 0.3 s to 0.8 s; hide shrinks it
			// back to ss, x scale 0, over 0.3 s.
			m_show.Add(new DelayedAction(new ScaleInterpolation(piv.transform,new Vector3(0.5f,thickness,1),showAnimationTime*0.5f, Ease.OutQuad),showAnimationTime*0.3f));
			m_hide.Add(new ScaleInterpolation(piv.transform,new Vector3(0.5f,thickness,1),ss,hideAnimationTime*0.3f,Ease.OutQuad));
			mm0.Add(new SetScaleAction(piv.transform,Vector3.zero));
			
			
			
			piv = PrimitiveUtils.GeneratePivoted(PrimitiveType.Quad,Vector3.right*0.5f);
			piv.gameObject.name = "right branch";
			piv.transform.ResetLocal();
			piv.transform.parent = transform;
			piv.transform.localScale = ss;
			piv.transform.localPosition = Vector3.zero;
			piv.transform.Rotate(Vector3.forward*(-angle));
			m_renderers[i++] = piv.transform.GetComponentInChildren<Renderer>();
			m_renderers[i-1].material.shader = ShaderUtils.diffuse;
			m_show.Add(new DelayedAction(new ScaleInterpolation(piv.transform,new Vector3(0.5f,thickness,1),showAnimationTime*0.5f, Ease.OutQuad),showAnimationTime*0.3f));
			m_hide.Add(new ScaleInterpolation(piv.transform,new Vector3(0.5f,thickness,1),ss,hideAnimationTime*0.3f,Ease.OutQuad));
			mm0.Add(new SetScaleAction(piv.transform,Vector3.zero));
			

			
			
			var circle = Circle.GenerateGameObject();
			// numSegments is set before Init is called on the circle.
			circle.numSegments = 90;
			circle.Init();
			circle.gameObject.name = "circle";
			circle.transform.ResetLocal();
			circle.transform.parent = transform;
			circle.transform.Rotate(Vector3.forward*180);
			// space starts at 2π. Show drives it to 0 over showAnimationTime, and hide takes it
			// from 0 back to 2π over 0.9 of hideAnimationTime.
			circle.space = Mathf.PI*2;
			circle.outRadius = 0.5f;
			// An inRadius of 0.482 leaves a ring 0.018 wide, equal to the bar thickness.
			circle.inRadius = 0.5f-thickness;
			// The ring's renderer is on the circle object itself, unlike the branches, whose
			// renderer is found on a child.
			m_renderers[i++] = circle.GetComponent<Renderer>();
			m_show.Add(new Circle.SpaceInterpolation(circle,0,showAnimationTime,Ease.OutSin));
			m_hide.Add(new Circle.SpaceInterpolation(circle,0,Mathf.PI*2,hideAnimationTime*0.9f,Ease.OutSin));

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
		public override void ActivateRenderer(bool active) {
			for(int i = 0; i < m_renderers.Length; i++) {
				m_renderers[i].enabled = active;
			}
			base.ActivateRenderer(active);
		}
	}

}
