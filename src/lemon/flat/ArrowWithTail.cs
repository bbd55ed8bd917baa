/*
 * Builds an arrow from a triangle head and a quad tail; the tail grows upward on show and
 * collapses on hide. GenerateGameObject creates both children and calls Init. Init reads the
 * public size and timing fields once to lay out the parts and fill the inherited m_show and m_hide
 * lists, so editing those fields later does not change the built actions.
 */
using UnityEngine;
using lemon;

namespace lemon.flat{
	public class ArrowWithTail : LemonObject {
		
		public float headPercentSize = 0.34f;
		public float lineThickness = 0.12f;
		public float headOpertureAngle = 1.6f;
		public float showTime = 0.2f;
		public float hideTime = 0.2f;

		
		public Triangle m_head;
		public Quadrilateral m_tail;
		
		public static ArrowWithTail GenerateGameObject(){
			GameObject go = new GameObject();
			go.name = "Arrow With Tail";
			Object.Destroy(go.GetComponent<Collider>());
			ArrowWithTail arrow = go.AddComponent<ArrowWithTail>();
			arrow.m_head = Triangle.GenerateGameObject();
			arrow.m_head.transform.SetParentAndReset(go.transform);
			
			arrow.m_tail = Quadrilateral.GenerateGameObject();
			arrow.m_tail.transform.SetParentAndReset(go.transform);
			
			arrow.Init();
			
			return arrow;
		}
		
		public void Init(){
			float headSize = headPercentSize;
			m_head.transform.localPosition = Vector3.zero;
			m_head.downPos = headPercentSize;
			m_head.topPos = headPercentSize;
			m_head.overture = headOpertureAngle;
			
			// With the defaults, the tail is shaped from 0.06 and 0.33 and centred at y -0.17, and
			// its zero Y scale keeps it hidden until the show grows it. The head's show target,
			// 1-0.34-0.5 = 0.16, equals that centre plus 0.33.
			m_tail.SetShapeQuad(lineThickness*0.5f,(1-headSize)*0.5f);
			m_tail.transform.localPosition = new Vector3(0,(1-headSize)*0.5f-0.5f,0);
			m_tail.transform.localScale = new Vector3(1,0,1);
			
			PositionInterpolation headMovement = new PositionInterpolation(m_head.transform,new Vector3(0,1- headSize - 0.5f,0),showTime,Ease.OutQuad);
			// Starting from the current value lets show and hide interrupt each other without
			// snapping back to a fixed start.
			headMovement.useCurrentValueAsStart = true;
			ScaleInterpolation tailMovement = new ScaleInterpolation(m_tail.transform,Vector3.one,showTime*0.8f,Ease.OutQuad);
			tailMovement.useCurrentValueAsStart = true;

			m_show.Add(m_head.MoveDown(0,showTime*0.5f,Ease.OutQuad));
			m_show.Add(headMovement);
			// The tail's 0.2 s delay equals the head movement's default showTime; the growth
			// itself takes 0.16 s.
			m_show.AddWithDelay(tailMovement,0.2f);
			
			PositionInterpolation headMovement2 = new PositionInterpolation(m_head.transform,new Vector3(0,0,0),hideTime,Ease.OutQuad);
			headMovement2.useCurrentValueAsStart = true;
			ScaleInterpolation tailMovement2 = new ScaleInterpolation(m_tail.transform,new Vector3(1,0,1),hideTime*0.8f,Ease.OutQuad);
			tailMovement2.useCurrentValueAsStart = true;
			// Hide reverses show: the head's down edge returns to headPercentSize, the head goes
			// back to the origin, and the tail's Y scale falls to 0 in 0.16 s.
			m_hide.Add(new Triangle.InterpolateEdgeAction(m_head,Vertical.Down,headPercentSize,hideTime,Ease.OutQuad));
			m_hide.Add(headMovement2);
			m_hide.Add(tailMovement2);

		}
		
		public override void SetColor(Color color){
			m_tail.color = color;
			m_head.color = color;
			base.SetColor(color);
		}
	}
}
