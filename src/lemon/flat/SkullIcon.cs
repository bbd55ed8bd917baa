/*
 * Draws a skull from a Quadrilateral head turned into a diamond and a small CrossIcon below it,
 * and chains their animations. Init builds both children and then calls InitAnimations. Show
 * scales the head up and starts the cross 0.1 s later; hide runs the head's reverse and then the
 * cross.
 */
using UnityEngine;
namespace lemon.flat{
	public class SkullIcon : LemonObject {
		Quadrilateral m_squareHead;
		CrossIcon m_cross;
		public float startAnimationTime = 0.3f;
		public float exitAnimationTime = 0.4f;
		public float scaleSize = 0.36f;
		public float croosWidth = 0.6f;
		public float crossLenght = 8;

		public static SkullIcon GenerateGameObject() {
			GameObject obj = new GameObject();
			GameObject.Destroy(obj.GetComponent<Collider>());
			obj.AddComponent<MeshFilter>();
			
			
			obj.AddComponent<MeshRenderer>();
			SkullIcon icon = obj.AddComponent<SkullIcon>();
			icon.Init();
			return icon;
		}
		
		public void Init() {
			name = "Skull Icon";
			
			m_squareHead = Quadrilateral.GenerateGameObject();
			m_squareHead.name = "Square Head";
			m_squareHead.transform.parent = transform;
			m_squareHead.transform.localPosition = Vector3.up*0.15f;
			// The head starts at zero scale, and show grows it from its current scale to
			// scaleSize.
			m_squareHead.transform.localScale = Vector3.zero;
			m_squareHead.transform.Rotate(Vector3.forward*45);

			// The cross is 0.6 long and 0.05 wide, with arms at plus and minus 60 degrees, placed
			// 0.3 below the centre.
			m_cross = CrossIcon.GenerateObject(0.6f,0.05f,60);
			m_cross.name = "Cross";
			m_cross.transform.parent = transform;
			m_cross.transform.localPosition = Vector3.down*0.3f;

			
			InitAnimations();


		}

		public void InitAnimations() {
			
			ScaleInterpolation si = new ScaleInterpolation(m_squareHead.transform,scaleSize,0.3f,Ease.OutSin);
			si.useCurrentValueAsStart = true;
			m_show.Add(si);
			m_show.Add(new DelayedAction(m_cross.Show(),0.1f));

			// The hide step is generated from si, so it mirrors the head's show scaling.
			m_hide.Add(si.GenerateInverse());
			m_hide.Add(m_cross.Hide());
		}

		public void SetPosition2D(float x, float y) {
			transform.position = CameraUtils.main.ScreenToWorldPoint(new Vector3(x,y,2));
		}

		public override void SetColor(Color color) {
			base.SetColor(color);
			// Colors go through the children's color members rather than through renderers.
			m_squareHead.color = color;
			m_cross.color = color;
		}
	}

}
