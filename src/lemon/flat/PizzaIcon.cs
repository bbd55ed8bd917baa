/*
 * Draws a pizza icon: a ring border, pepperoni circles placed by hand or generated in rings, and
 * four slice lines through the centre. GenerateGameObject only adds the component. Init must be
 * called before SetColor, since it creates every child and the lists SetColor walks. Init adds the
 * border action and each pepperoni's delayed pop-in to the inherited m_show list. The slice lines
 * wait for whoever runs the action from GetSliceAction, and SetPosition2D places the icon under a
 * screen point.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace lemon.flat{
	public class PizzaIcon : LemonObject {

		List<Circle> m_pepperoniSlides;
		Circle m_border;

		/// <summary>
		/// Read in Init to set the border's inner radius, so 0.06 gives a ring from 0.94 to 1.
		/// </summary>
		public float borderThickNess = 0.06f;

		List<PivotedObject> m_slidesLines;

		/// <summary>
		/// Chooses between ring generation from numPeperonniRows and the fixed hand-placed layout.
		/// Both use random delays, so show timing differs on each Init.
		/// </summary>
		public bool generateRandomPeporni = false;

		public int numPeperonniRows = 4;

		public float minPeperoniRadious = 0.04f;
		public float maxPeperoniRadious = 0.1f;

		ActionList m_sliceAction;


		public static PizzaIcon GenerateGameObject(){
			GameObject go = new GameObject("Pizza Icon");
			Object.Destroy(go.GetComponent<Collider>());
			PizzaIcon pizza = go.AddComponent<PizzaIcon>();
		
			return pizza;
		}

		public void Init(){
			

			m_border = Circle.GenerateGameObject();
			m_border.name = "border";
			m_border.outRadius = 1f;
			m_border.inRadius = 1f-borderThickNess;
			m_border.numSegments = 256;
			m_border.space = 2*Mathf.PI;
			m_border.transform.SetParentAndReset(transform);
			m_border.Init();

			// Interpolates the border's space value toward 0 over 0.4 s; it was set to a full 2π
			// just above.
			Circle.SpaceInterpolation borderAction = new Circle.SpaceInterpolation(m_border,0,0.4f,Ease.OutCirc);
			m_show.Add(borderAction);


			// Upper bound, in seconds, of each pepperoni's random start delay.
			float peperonyDelay = 0.8f;

			m_pepperoniSlides = new List<Circle>();
			if(generateRandomPeporni){
				float currentRowRadious = 0f;
				// With the default four rows, the rows sit at radii 0, 0.25, 0.5 and 0.75.
				float rowRadiousSeparation = 1f/numPeperonniRows;
				float minRowRadiousSeparation = 0.5f;

				for(int i=0;i<numPeperonniRows;i++){
					// Slides per row is the circumference divided by 0.5, truncated. Radius 0
					// gives 0 and the inner loop never runs; 0.25 gives 3, 0.5 gives 6 and 0.75
					// gives 9, so 18 slides in all.
					int numSlidesPerRow = (int)((2f*Mathf.PI*currentRowRadious)/minRowRadiousSeparation);
					
					float angleSeparation = 2f*Mathf.PI/numSlidesPerRow;
					float currentAngle = 0f;
						for(int s=0;s<numSlidesPerRow ;s++){
						float slideRadious = Random.Range(minPeperoniRadious,maxPeperoniRadious);
						// Only positive when a slide's radius exceeds 0.5. With the default radii
						// of 0.04 to 0.1 it is 0, so every slide sits exactly on its row radius.
						float maxAddedRadious = Mathf.Max(0,slideRadious-minRowRadiousSeparation);
						float radious = currentRowRadious + Random.Range(0,maxAddedRadious);
						// Sin for x and Cos for y measure the angle clockwise from +Y, so angle 0
						// is straight up. The random addition jitters each slide within its own
						// angular gap.
						float angleAddition = Random.Range(0,angleSeparation);
						Vector3 slidePosition = new Vector3(Mathf.Sin(currentAngle+angleAddition)*radious,Mathf.Cos(currentAngle+angleAddition)*radious,0);
						currentAngle += angleSeparation;
						
						float delay = Random.Range(0f,peperonyDelay);
						GeneratePeperoniSlide(slidePosition,slideRadious,delay);
					}
					
					currentRowRadious+=rowRadiousSeparation;
				}
			}else{
				// Hand-placed layout: positions and radii are fixed, and only the pop-in delays
				// are random.
				GeneratePeperoniSlide(new Vector3(0.2280000f,0.6920000f,0),0.09354993f  ,Random.Range(0f,peperonyDelay));
				GeneratePeperoniSlide(new Vector3(0.3120000f,0.4500000f,0),0.04764206f  ,Random.Range(0f,peperonyDelay));
				GeneratePeperoniSlide(new Vector3(0.1010000f,0.3020000f,0),0.06552703f  ,Random.Range(0f,peperonyDelay));
				GeneratePeperoniSlide(new Vector3(0.6580000f,0.3880000f,0),0.08825064f  ,Random.Range(0f,peperonyDelay));
				GeneratePeperoniSlide(new Vector3(0.4860000f,0.1470000f,0),0.07939553f  ,Random.Range(0f,peperonyDelay));
				GeneratePeperoniSlide(new Vector3(0.2260000f,0.1000000f,0),0.04202776f  ,Random.Range(0f,peperonyDelay));
				GeneratePeperoniSlide(new Vector3(0.7030000f,-0.2260000f,0),0.04400494f  ,Random.Range(0f,peperonyDelay));
				GeneratePeperoniSlide(new Vector3(0.5260000f,-0.3670000f,0),0.06574755f  ,Random.Range(0f,peperonyDelay));
				GeneratePeperoniSlide(new Vector3(0.4030000f,-0.0890000f,0),0.09253911f  ,Random.Range(0f,peperonyDelay));
				GeneratePeperoniSlide(new Vector3(0.3730000f,-0.6660000f,0),0.05822522f  ,Random.Range(0f,peperonyDelay));
				GeneratePeperoniSlide(new Vector3(0.2178995f,-0.4500220f,0),0.09253911f  ,Random.Range(0f,peperonyDelay));
				GeneratePeperoniSlide(new Vector3(-0.1080000f,-0.3800000f,0),0.05764206f  ,Random.Range(0f,peperonyDelay));
				GeneratePeperoniSlide(new Vector3(-0.2780000f,-0.5130000f,0),0.04764206f  ,Random.Range(0f,peperonyDelay));
				GeneratePeperoniSlide(new Vector3(-0.1340000f,-0.7540000f,0),0.08545247f  ,Random.Range(0f,peperonyDelay));
				GeneratePeperoniSlide(new Vector3(-0.7207102f,-0.2075497f,0),0.08383264f   ,Random.Range(0f,peperonyDelay));
				GeneratePeperoniSlide(new Vector3(-0.4580000f,-0.2690000f,0),0.09253911f  ,Random.Range(0f,peperonyDelay));
				GeneratePeperoniSlide(new Vector3(-0.2258058f,-0.1072928f,0),0.06969255f  ,Random.Range(0f,peperonyDelay));

				GeneratePeperoniSlide(new Vector3(-0.6540000f,0.4400000f,0),0.06523475f  ,Random.Range(0f,peperonyDelay));

				GeneratePeperoniSlide(new Vector3(-0.4671720f,0.1781863f,0),0.07495514f  ,Random.Range(0f,peperonyDelay));
				GeneratePeperoniSlide(new Vector3(-0.3630000f,0.6520000f,0),0.09558002f  ,Random.Range(0f,peperonyDelay));
				GeneratePeperoniSlide(new Vector3(-0.2120000f,0.3640000f,0),0.08219028f  ,Random.Range(0f,peperonyDelay));
				GeneratePeperoniSlide(new Vector3(-0.09552389f,0.7438920f,0),0.04385515f  ,Random.Range(0f,peperonyDelay));
			}


			float sliceThickness = 0.015f;
			Ease sliceEase = Ease.InQuad;
			// Every slice line starts with zero Y scale, so it stays invisible until the slice
			// action stretches it.
			Vector3 scaleFactor = new Vector3(1,0,1);
			m_slidesLines = new List<PivotedObject>();
			// Each line starts on or near the border circle and is rotated so its local +Y points
			// through the centre. The line at (0,-1) is unrotated and points up; (1,0) turned 90°
			// points left; (0.7,-0.7) turned 45° and (0.7,0.7) turned 135° point inward on the
			// diagonals.
			PivotedObject line1 = PivotedObject.GenerateGameObjectQuad(new Vector3(sliceThickness,1,1),new Vector3(0f,0.5f,0));
			line1.transform.SetParentAndReset(transform);
			line1.transform.localPosition = new Vector3(0,-1,0);
			line1.transform.localScale = scaleFactor;
			m_slidesLines.Add(line1);

			PivotedObject line2 = PivotedObject.GenerateGameObjectQuad(new Vector3(sliceThickness,1,1),new Vector3(0f,0.5f,0));
			line2.transform.SetParentAndReset(transform);
			line2.transform.localPosition = new Vector3(1,0,0);
			line2.transform.Rotate(Vector3.forward*90f);
			line2.transform.localScale = scaleFactor;
			m_slidesLines.Add(line2);

			PivotedObject line3 = PivotedObject.GenerateGameObjectQuad(new Vector3(sliceThickness,1,1),new Vector3(0,0.5f,0));
			line3.transform.SetParentAndReset(transform);
			line3.transform.localPosition = new Vector3(0.7f,-0.7f,0);
			line3.transform.Rotate(Vector3.forward*45f);
			line3.transform.localScale = scaleFactor;
			m_slidesLines.Add(line3);

			PivotedObject line4 = PivotedObject.GenerateGameObjectQuad(new Vector3(sliceThickness,1,1),new Vector3(0f,0.5f,0));
			line4.transform.SetParentAndReset(transform);
			line4.transform.localPosition = new Vector3(0.7f,0.7f,0);
			line4.transform.Rotate(Vector3.forward*135f);
			line4.transform.localScale = scaleFactor;
			m_slidesLines.Add(line4);
			
			// Kept apart from m_show; it only runs when the caller runs the action returned by
			// GetSliceAction.
			m_sliceAction = new ActionList();
			m_sliceAction.Add(new ScaleYInterpolation(line1.transform,2,0.4f,sliceEase));
			m_sliceAction.Add(new ScaleYInterpolation(line2.transform,2,0.4f,sliceEase));
			// The diagonal starts lie about 0.99 from the centre (0.7·√2), and their target scale
			// is 1.94 rather than 2.
			m_sliceAction.Add(new ScaleYInterpolation(line3.transform,1.94f,0.4f,sliceEase));
			m_sliceAction.Add(new ScaleYInterpolation(line4.transform,1.94f,0.4f,sliceEase));

	}

	/// <summary>
	/// Creates one filled circle with inner radius 0, parents it and records it for SetColor. It
	/// then adds the circle's pop-in to m_show after the given delay.
	/// </summary>
	private Circle GeneratePeperoniSlide(Vector3 position, float radius, float delay ){
			Circle peperoniSlide = Circle.GenerateGameObject();
			peperoniSlide.name = "peperoni";
			peperoniSlide.outRadius = radius;
			peperoniSlide.inRadius = 0;
			peperoniSlide.numSegments = 64;
			peperoniSlide.transform.SetParentAndReset(transform);
			peperoniSlide.Init();
			m_pepperoniSlides.Add(peperoniSlide);


			peperoniSlide.transform.localPosition = position;
			// Zero scale hides the circle until its grow action runs. That action also activates
			// the GameObject and scales it from 0 to 1 over 0.7 s with overshoot.
			peperoniSlide.transform.localScale = Vector3.zero;
			
			ActionParallelList slideGrow = new ActionParallelList();
			slideGrow.Add(new ActivateGameObject(peperoniSlide.gameObject,true));
			slideGrow.Add(new ScaleInterpolation(peperoniSlide.transform,0,1f,0.7f,Ease.OutBack));
			m_show.AddWithDelay(slideGrow,delay);

			return peperoniSlide;

	}

	public void SetPosition2D(float x, float y){ 
		// Converts screen pixel coordinates to a world point 2 units in front of Camera.main and
		// moves the icon there.
		transform.position = Camera.main.ScreenToWorldPoint(new Vector3(x,y,2));
	}

	public Action GetSliceAction(){
		return m_sliceAction;
	}
	
	/// <summary>
	/// Needs Init to have run, since it colours the border, every recorded pepperoni and every
	/// slice line.
	/// </summary>
	public override void SetColor(Color color){
		base.SetColor(color);
		m_border.color = color;
		for(int i=0;i<m_pepperoniSlides.Count;i++){
			m_pepperoniSlides[i].color = color;
		}
		for(int i=0;i<m_slidesLines.Count;i++){
			m_slidesLines[i].color = color;
		}
	}
}

}
