/*
 * Builds a shape whose outer contour is a circle with a cross as second outer contour and two
 * shrunken circles inside it, and prepares three action sequences that animate it. Init must run
 * before anything else here: it builds the show sequence into the inherited m_show list, plus the
 * convert-to-elastic and bubble sequences that the two getters hand out. Converting blends the
 * shape, then hides its renderer and activates circleElastic in its place. Bubbling stops both
 * other sequences before its own blend. OnEnable puts scale, blend and contours back into their
 * starting state.
 */
using UnityEngine;
using lemon;
using lemon.flat;

public class GettingAwesomeParticle : Shape {
	
	/// <summary>
	/// Stays inactive until the conversion sequence ends, then takes over from this shape's own
	/// renderer.
	/// </summary>
	public CircleElastic
		circleElastic;

	ActionList
		m_convertToElastic;

	ActionParallelList
		m_bubbleIt;

	lemon.flat.CircleContour 
		m_circleContour,
		m_circleContourInA;

	/// <summary>
	/// Must run once before ConvertToElasticAction or BubbleItAction; until then both return null.
	/// </summary>
	public void Init () {

		lemon.flat.CrossContour cross = new lemon.flat.CrossContour ();
		cross.thickness = 0.24f;

		m_circleContourInA = new lemon.flat.CircleContour();
		m_circleContourInA.transform.localScale = Vector3.zero;
		m_circleContourInA.transform.Rotate(Vector3.forward*45f);

		lemon.flat.CircleContour in2 = new lemon.flat.CircleContour ();
		in2.transform.localScale=Vector3.zero;
		in2.transform.Rotate(Vector3.forward*45f);
	
		m_circleContour = new lemon.flat.CircleContour ();
		m_circleContour.numSegments = 16;
		m_circleContour.transform.Rotate(Vector3.forward*45f);
		m_circleContour.transform.localScale = Vector3.one*0.55f;

		SetOutContour (m_circleContour);
		SetOutContourB (cross);
		SetInContours (m_circleContourInA, in2);

		trianglesMode = Shape.TrianglesMode.Strip;
		transform.localScale =Vector3.zero ;

		Vector3 r = Vector3.one*0.18f;
		// Show timing: 0.8 gives 0.48 s for the scale-up, 0.32 s for the rotation and 0.256 s for
		// the blend.
		float animationTime=0.8f;
		float contourTime=animationTime*0.6f;
		float inTime = animationTime*0.4f;

		// All four steps start together once the scale-up ends; the first one restores the outer
		// circle's 0.55 scale, captured here as a copied Vector3.
		ActionParallelList a = new ActionParallelList();
		a.Add(new SetScaleAction(m_circleContour.transform, m_circleContour.transform.localScale));
		a.Add(new SetScaleAction(m_circleContourInA.transform, Vector3.zero));
		a.Add(GenerateBlendInterpolation(0.0001f, 1f, inTime*0.8f,lemon.Ease.OutQuad));
		a.Add(new RotationInterpolation(transform, Vector3.back*90f, Vector3.zero, inTime, lemon.Ease.OutQuad));

		ActionList actionList = new ActionList ();
		actionList.Add(new ScaleInterpolation (transform, Vector3.zero, r,
			                                   contourTime, lemon.Ease.OutBack));
		actionList.Add(a);
		m_show.Add(actionList);

		// Radii are set before circleElastic.Init so they apply to it; the 0.18 scale matches the
		// target scale of the show animation.
		circleElastic.headRadiousIn = 0f;
		circleElastic.tailRadiousIn = 0;
		circleElastic.tailRadiousOut=0.85f;
		circleElastic.Init();
		circleElastic.transform.localScale = Vector3.one*0.18f;
		circleElastic.tailRefenrece.followFactor = 10;
		circleElastic.gameObject.SetActive(false);

		float elasticConvertionTime = 0.08f;
		m_convertToElastic = new ActionList();
		// Uses the 0.18 scale assigned just above; that line must stay first, because the value is
		// copied when this action is built.
		m_convertToElastic.Add(new SetScaleAction(m_circleContour.transform, circleElastic.transform.localScale));
		m_convertToElastic.Add(GenerateBlendInterpolation(0.0001f, elasticConvertionTime,lemon.Ease.OutQuad));
		m_convertToElastic.Add(new DelegateAction(HandleConvertToElastic));

		float bubbleTime = 0.4f;
		m_bubbleIt = new ActionParallelList();
		// Stopping both sequences first keeps an unfinished show or conversion from fighting the
		// bubble's scale and blend.
		m_bubbleIt.Add(new StopAction(m_convertToElastic));
		m_bubbleIt.Add(new StopAction(m_show));
		m_bubbleIt.Add(new SetScaleAction(m_circleContour.transform, Vector3.one*1.6f));
		m_bubbleIt.Add(new SetRotationAction(m_circleContour.transform, Quaternion.identity, true));
		m_bubbleIt.Add(new SetScaleAction(m_circleContourInA.transform, Vector3.one*1.6f));
		m_bubbleIt.Add(new SetRotationAction(m_circleContourInA.transform, Quaternion.identity, true));
		m_bubbleIt.Add(GenerateBlendInterpolation(0.0001f, bubbleTime, Ease.OutCubic));

	
	}

	public Action ConvertToElasticAction(){
		return m_convertToElastic;
	}

	public Action BubbleItAction(){
		return m_bubbleIt;
	}

	/// <summary>
	/// Resets the look on each enable: shape at zero scale, renderer back on, elastic hidden, blend
	/// near zero. The null checks cover an enable that happens before Init has built the contours.
	/// </summary>
	void OnEnable(){
		transform.localScale = Vector3.zero;
		
		GetComponent<Renderer>().enabled = true;
		
		blend=0.0001f;
		circleElastic.gameObject.SetActive(false);
		if(m_circleContour!=null){
			m_circleContour.transform.localScale = Vector3.one*0.55f;
			m_circleContour.transform.Rotate(Vector3.forward*45f);
			m_circleContour.SetNeedToUpdate(true);

		}
		if(m_circleContourInA!=null){
			m_circleContourInA.transform.localScale = Vector3.zero;
			m_circleContourInA.transform.Rotate(Vector3.forward*45f);
			m_circleContourInA.SetNeedToUpdate(true);

		}

	}

	public override void SetColor (Color color){
		base.SetColor(color);
		circleElastic.color  = color;
	}

	
	/// <summary>
	/// The last step of m_convertToElastic: the shape stops rendering and the elastic circle
	/// appears, with its tail reset so it does not trail from an old position.
	/// </summary>
	void HandleConvertToElastic(){
		GetComponent<Renderer>().enabled = false;
		circleElastic.gameObject.SetActive(true);
		circleElastic.tailRefenrece.Reset();

	}
}
