/*
 * Drives a player's ring-shaped attack indicator, made of a procedural ring mesh plus a secondary
 * circle parented to the player. Init must run first: it builds the interpolations and the
 * secondary circle, creates the mesh, then calls Restart. TriggerAttack starts the growth, and
 * while attacking, Update briefly multiplies time, feeds the interpolated radii into
 * UpdateVertices, and later eases the radii toward fixed rest sizes. Restart and OnPlayerDeath
 * return everything to the idle, zero-radius state. Freeze and UnFreeze pause and resume the three
 * interpolations.
 */
using UnityEngine;
using System;
using lemon;
using Object = UnityEngine.Object;

namespace flatHeroes{
public class AttackCircleFake : MonoBehaviour{


	/// <summary>
	/// Each segment is a quad of 4 vertices, and the vertex array holds numSegments + 1 such
	/// groups.
	/// </summary>
	int numSegments = 36;
	public int numDashes = 6;
	public float percentageSpace = .45f;
	private Mesh m_mesh;
	public float outsideRadius;
	public float insideRadius;
	public float growTime = .3f;
	public float recoverTime = .2f;
	public float cooldown = .8f;
	public float extraRepelTime = .1f;
	public float repelingForce = 10f;
	public float growLimit = 3.5f;
	public float expansionFactor = 2.6f;
	public float delayFactor = .04f;
	public bool holdAttack = false;

	public float timeAttacking;
	/// <summary>
	/// Read-only view of m_coolDownTimer. Restart sets it to 0, and Update sets it to cooldown once
	/// the scale growth has stopped.
	/// </summary>
	public float remainingCooldown{
		get{
			return m_coolDownTimer;
		}
	}
	private float m_coolDownTimer;

	Ease explosionInterpolation = Ease.Explosion;
	Ease explosionInInterpolation = Ease.Explosion;

	bool justFinish = false;

	public float timeStampOfLastRepel{get;private set;}


	float m_inactiveScale;

	ScaleInterpolation m_scaleInterpolation;

	public FloatInterpolation m_circleInterpolationOutside{get;private set;}
	public FloatInterpolation m_circleInterpolationInside{get;private set;}
	public DelayedAction m_secondaryCircleAction;


	ActionList m_gamepadLightInterpolation;
	GamepadLightInterpolation m_gamepadLightInterpolationIn;
	GamepadLightInterpolation m_gamepadLightInterpolationOut;

	GamePadVibrateAction	m_repelVibrate;
	GamePadVibrateAction	m_repelVibrateOther;

	public float		attackDelay =	0f;
	private float		m_attackDelay =	10000000f;

	bool m_attacking;
	lemon.flat.QuadRoundedCornersContour m_recoverAttackCountour;
	Circle m_secondaryCircle;
	Renderer mainRenderer;
	
	/// <summary>
	/// m_inactiveScale is the player's x scale, which TriggerAttack and Restart reset this object
	/// to.
	/// </summary>
	public void Init(Transform player){

		justFinish = false;

		m_inactiveScale = player.localScale.x;

		// The end radius is growLimit × 0.5 × 0.32. With growLimit 3.5 this gives 0.56 for both
		// rings.
		float shaderMultiplier = .32f;

		m_scaleInterpolation = new ScaleInterpolation(transform,new Vector3(growLimit,growLimit,growLimit), growTime,explosionInterpolation);

		//outside circle
		m_circleInterpolationOutside = new FloatInterpolation(0,growLimit*.5f*shaderMultiplier,growTime,explosionInterpolation);

		//inside circle
		m_circleInterpolationInside = new FloatInterpolation(0,growLimit*.5f*shaderMultiplier,growTime*expansionFactor,explosionInInterpolation);
		// The inner ring lasts growTime × expansionFactor (0.3 × 2.6 = 0.78 s) and starts 0.3 ×
		// 0.04 = 0.012 s late, so it trails the outer edge.
		m_circleInterpolationInside.SetDelay(growTime*delayFactor);

		Shader transparentDiffuse = Shader.Find("Transparent/Diffuse");

		m_secondaryCircle = Circle.GenerateGameObject();
		m_secondaryCircle.name = "attack secondary circle";

		m_secondaryCircle.numSegments = 32;
		m_secondaryCircle.inRadius = 0;
		m_secondaryCircle.outRadius = 0;
		m_secondaryCircle.Init();
		
		m_secondaryCircle.material.shader = transparentDiffuse;
		
		// Parented at the player's origin so the secondary circle stays centred on the player.
		m_secondaryCircle.transform.parent = player.transform;
		m_secondaryCircle.transform.localPosition = Vector3.zero;
		


		// Starts as a zero-size expand on a growTime × 0.5 = 0.15 s delay. TriggerAttack swaps in
		// the real expansion.
		m_secondaryCircleAction = new DelayedAction(m_secondaryCircle.Expand(0,0,0,0,0,0,0,	Ease.Linear,
																					 Ease.Linear),
													growTime*.5f);
		
		outsideRadius = .001f;

		// The mesh must exist before Restart, because Restart writes vertices through
		// UpdateVertices.
		InitMesh();
		Restart();

		timeStampOfLastRepel = -1;
	}


	private void InitMesh(){
		// Get the Mesh from the MeshFilter
		m_mesh = (GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
		m_mesh.Clear();


        //Get the Components
        mainRenderer = GetComponent<Renderer>();

        // Vertices are written before the triangles, so the indices have a vertex array to refer
        // to.
        UpdateVertices(false);
	
		int[] triangles = new int[numSegments*2*3];
		int vertIndex = 0;
		// Each step covers one segment's 4 vertices (inner start, outer start, inner end, outer
		// end). For vertIndex 0 it emits triangles 0,1,2 and 3,2,1, then advances by 4.
		for(int i=0;i<numSegments*2*3; i=i+6){
			triangles[i] = vertIndex;
			triangles[i+1] = vertIndex+1;
			triangles[i+2] = vertIndex+2;
			vertIndex++;
			triangles[i+3] = vertIndex+2;
			triangles[i+4] = vertIndex+1;
			triangles[i+5] = vertIndex;
			vertIndex++;
			vertIndex+=2;
		}
		m_mesh.triangles = triangles;

		int numVertices = m_mesh.vertices.Length;
		Vector2[] uvs = new Vector2[numVertices];
		Vector3[] normals =new Vector3[numVertices];
		for(int i=0;i<numVertices;i++){
			// u is 0 on inner vertices and 1 on outer ones. Integer i/2 gives both vertices of a
			// pair the same v, for example i = 5 gives (1, 2/36).
			uvs[i] = new Vector2(i%2,1f*(i/2)/numSegments);
			normals[i] = new Vector3(0,0,-1);
		}


		m_mesh.uv = uvs;
		m_mesh.normals = normals;

		m_mesh.RecalculateBounds();
	}



	/// <summary>
	/// Rebuilds vertex positions only, keeping the triangle layout from InitMesh. When discontinued
	/// is false the gaps collapse to zero width and the ring is solid.
	/// </summary>
	void UpdateVertices(bool discontinued) {
		// Create the Vector3 vertices
		Vector3[] vertices = new Vector3[(numSegments+1)*4];
		int vertexIndex = 0;

		float space = percentageSpace;
		if(discontinued == false)
			space = 0;

		float currentAngle = 0;

		// With the defaults, segments share 55% of the circle (5.5° each over 36 segments), and
		// the six gaps share 45% (27° each).
		float relativeArea = (1-space)*2*Mathf.PI;
		float spaceArea = space*2*Mathf.PI;

		float deltaAngle = relativeArea/numSegments;
		float deltaSpaceAngle = spaceArea/numDashes;


		float sin,cos;
		// A gap is inserted before every sixth segment, including the first one. If numDashes
		// exceeded numSegments this would be 0 and the modulo would throw.
		int everyThis = numSegments/numDashes;
		for(int i=0;i<=numSegments;i++){

			if(i%everyThis == 0){
				currentAngle+=deltaSpaceAngle;
			}

			sin = Mathf.Sin(currentAngle);
			cos = Mathf.Cos(currentAngle);

			// Angles are measured from +Y with x = sin and y = cos, so increasing angles run
			// clockwise.
			vertices[vertexIndex++] = new Vector3(insideRadius*sin,insideRadius*cos,0f);
			vertices[vertexIndex++] = new Vector3(outsideRadius*sin,outsideRadius*cos,0f);
			
			currentAngle+=deltaAngle;
			sin = Mathf.Sin(currentAngle);
			cos = Mathf.Cos(currentAngle);

			vertices[vertexIndex++] = new Vector3(insideRadius*sin,insideRadius*cos,0f);
			vertices[vertexIndex++] = new Vector3(outsideRadius*sin,outsideRadius*cos,0f);
			
		}

		
		m_mesh.vertices = vertices;
	}


	public void Restart() {
		m_coolDownTimer = 0;
		holdAttack = false;
		m_attacking = false;
		// A restart inside the slow-motion window ends it here, since Update no longer will.
		if(slowMoStarted && !slowMoFinished){
			slowMoFinished = true;
			TimeManager.Get().FinishMultiplier(this);
		}
		transform.localScale = Vector3.one*m_inactiveScale;

		m_scaleInterpolation.Stop();
		m_circleInterpolationOutside.Stop();
		m_circleInterpolationInside.Stop();
		m_secondaryCircleAction.Stop();

		// Built from the secondary circle's current radii and executed straight away, so the
		// circle animates from its present size.
		Circle.ExpandCircleAction shrinkSecondaryCircle = new Circle.ExpandCircleAction(m_secondaryCircle,m_secondaryCircle.inRadius,
															    m_secondaryCircle.outRadius,
																m_secondaryCircle.outRadius,
																m_secondaryCircle.outRadius,
																.05f,1,
																0,
																Ease.InOutSin);
		shrinkSecondaryCircle.Execute();
		
		// Zero radii place every vertex at the centre, hiding the ring until the next attack.
		outsideRadius = 0.00000f;
		insideRadius = 0.0f;
		UpdateVertices(true);

	}

	public void Freeze(){
		m_scaleInterpolation.Pause();
		m_circleInterpolationOutside.Pause();
		m_circleInterpolationInside.Pause();
	}

	public void UnFreeze(){
		m_scaleInterpolation.Resume();
		m_circleInterpolationOutside.Resume();
		m_circleInterpolationInside.Resume();
	}



	/// <summary>
	/// Resets this object to its idle scale before starting growth. The immediate Update applies
	/// the first interpolated scale in this frame.
	/// </summary>
	public void TriggerAttack(){
		timeAttacking = 0;

		m_attacking = true;


		transform.localScale = new Vector3(m_inactiveScale, m_inactiveScale, m_inactiveScale);

		m_scaleInterpolation.Start();
		m_scaleInterpolation.Update();
		m_circleInterpolationInside.Execute();
		m_circleInterpolationOutside.Execute();

		// The secondary circle targets the outer ring's final radius, 0.56 with the defaults, and
		// overshoots to 1.2 × 0.56 = 0.672.
		float size = m_circleInterpolationOutside.end;

		float overshootSize = size*1.2f;


		m_secondaryCircle.UpdateVertices();
		m_secondaryCircleAction.SetAction(
		m_secondaryCircle.Expand(size,size,overshootSize,overshootSize,.2f,1.2f,.2f,Ease.OutBack,Ease.InSin));

		m_secondaryCircleAction.Execute();

	}


	public void OnPlayerDeath(lemon.Event caller){
		Restart();
	}


	bool slowMoStarted;
	bool slowMoFinished = false;
	/// <summary>
	/// m_attacking is cleared only by Restart, so this keeps running after the growth ends.
	/// </summary>
	void Update () {
		if(m_attacking){
			
			timeAttacking+=Time.deltaTime;
			// Past 0.14 s, time is multiplied by 0.02 once, unless the fast-forward factor is 1.8
			// or more. Past 0.21 s the multiplier is released.
			if(timeAttacking > .14f && !slowMoStarted && FastForwardIconManager.Get().timeFactor < 1.8f){
				TimeManager.Get().MultiplyTime(this,.02f);
				slowMoStarted = true;
			}

			if(timeAttacking > .21f && slowMoStarted && !slowMoFinished){
				slowMoFinished = true;
				TimeManager.Get().FinishMultiplier(this);
			}
			m_scaleInterpolation.Update();

			// For the first 0.25 s the radii follow the interpolations. After that they ease
			// toward the rest sizes 0.52 (outer) and 0.276484 (inner), the inner one about four
			// times faster.
			if(timeAttacking <.25f){
				outsideRadius = m_circleInterpolationOutside.val;
				insideRadius = m_circleInterpolationInside.val;
			}else{
				outsideRadius = Mathf.Lerp(outsideRadius,	0.520f,Time.deltaTime*1.01f);
				insideRadius = Mathf.Lerp(insideRadius,		0.276484f,Time.deltaTime*4f);
			}

			// Reapplied every frame after growth ends, so the timer holds at cooldown while
			// holdAttack is false.
			if(m_scaleInterpolation.Status() == ActionStatus.Stopped){
				if(!holdAttack)
					m_coolDownTimer = cooldown;
			}

			m_secondaryCircle.transform.localScale = transform.localScale;

			UpdateVertices(false);
		}
	}



	public void SetColor(Color color){
		mainRenderer.material.color = color;

		// The secondary circle takes the same hue at a fixed 0.15 alpha.
		m_secondaryCircle.color = new Color(color.r,color.g,color.b,.15f);

	}

}
}
