/*
 * Drives a mesh shape that blends between an initial and a final outer contour, each paired with
 * an inner contour. GenerateGameObject adds the mesh components and the two rounded-corner
 * contours. SetArrowMode shapes the contours as a short box and a full arrow, collapses the object
 * to zero Y scale and adds show and hide actions to the inherited lists. Show scales the object
 * back to full height, blends to the final contours and slides it in along showDirection; hide
 * reverses the scale and the blend.
 */
using UnityEngine;
using lemon;

namespace lemon.flat{
	public class GenericShape : Shape {
		public float showTime = 0.4f;
		public float hideTime = 0.2f;

		public GenericShapeRoundedCornersContour initialShape;
		public GenericShapeRoundedCornersContour finalShape;
		
		public static GenericShape GenerateGameObject(){
			GameObject go = new GameObject("GenericShape");
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			GenericShape gs = go.AddComponent<GenericShape>();
			gs.initialShape = new GenericShapeRoundedCornersContour();
			gs.finalShape = new GenericShapeRoundedCornersContour();	
			gs.SetOutContours(gs.initialShape,gs.finalShape);
			
			return gs;
		}
		
		public void SetArrowMode(float width, float height, float cornerRadius, float arrowHeight,int numSegmentsPerCorner){
			SetArrowMode(width,height,cornerRadius,arrowHeight,numSegmentsPerCorner,Vector3.up);
		}

		public void SetArrowMode(float width, float height, float cornerRadius, float arrowHeight,int numSegmentsPerCorner,Vector3 showDirection){
			initialShape.numSegmentsPerCorner = numSegmentsPerCorner;
			// The start contour has half the height and no arrow point; the final one has the full
			// height and arrowHeight.
			initialShape.SetArrow(width,height*0.5f,0,cornerRadius);
			finalShape.numSegmentsPerCorner = numSegmentsPerCorner;
			finalShape.SetArrow(width,height,arrowHeight,cornerRadius);
			
			CircleContour inContour = new CircleContour();
			inContour.radious = 0;
			// Inner contours have zero radius. Their segment count is 6, plus numSegmentsPerCorner
			// when corners are rounded: cornerRadius 0.1 with 4 segments per corner gives 10, and
			// cornerRadius 0 gives 6.
			inContour.numSegments = 6 + Utils.BoolToInt(cornerRadius>0)*numSegmentsPerCorner;
			CircleContour finalInContour = new CircleContour();
			finalInContour.radious = 0;
			finalInContour.numSegments = 6 + Utils.BoolToInt(cornerRadius>0)*numSegmentsPerCorner;
			
			
			// Only the final inner contour moves, up by arrowHeight.
			finalInContour.transform.localPosition = new Vector3(0,arrowHeight,0);
			
			SetInContours(inContour,finalInContour);
			
			// With the default showTime of 0.4, the height returns in 0.12 s while the blend takes
			// the full 0.4 s.
			ScaleYInterpolation scaleY = new ScaleYInterpolation(transform,1f,showTime*0.3f,Ease.OutQuad);
			scaleY.useCurrentValueAsStart = true;	
			m_show.Add(scaleY);
			m_show.Add(new InterpolateBlend(this,1,showTime,Ease.OutBackLight));
			
			// With showDirection up and height 2, the object first jumps 1.2 down, then moves 1.2
			// back up with overshoot, ending where it stood.
			Vector3 positionSeparation = showDirection*0.6f*height;
			
			m_show.Add(new SetPositionRelativeAction(transform,-positionSeparation));
			m_show.Add(new PositionInterpolationRelative(transform,positionSeparation,showTime,Ease.OutBack));
			
			ScaleYInterpolation scaleYHide = new ScaleYInterpolation(transform,0,hideTime,Ease.OutQuad);
			scaleYHide.useCurrentValueAsStart = true;	
			
			m_hide.Add(scaleYHide);
			m_hide.Add(new InterpolateBlend(this,0,hideTime,Ease.OutBackLight));
			// Applied last so the shape starts flat and only appears once the show scale action
			// runs.
			transform.localScale = new Vector3(1,0,1);
		}
	}
}
