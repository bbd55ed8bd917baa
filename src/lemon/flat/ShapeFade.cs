/*
 * Makes a shape whose outer contours trail a separate reference object. GenerateGameObject builds
 * the mesh object plus a reference carrying an ElasticContraint aimed back at it. Each Update
 * places the outer contours at the reference's offset from the shape and marks the mesh dirty when
 * the reference has moved.
 */
using UnityEngine;

namespace lemon.flat
{
	public class ShapeFade : Shape
	{
		public Transform fadeReference { get; private set; }
		public ElasticContraint elasticConstraint;

		public Vector3 previousFadePosition = Vector3.zero;

		public static ShapeFade GenerateGameObject()
		{
			GameObject going = new GameObject();
			going.AddComponent<MeshFilter> ();
			going.AddComponent<MeshRenderer> ();
			ShapeFade shape = going.AddComponent<ShapeFade> ();

			GameObject goingReference = new GameObject ("Fade Shape Movement reference");
			shape.fadeReference = goingReference.transform;

			shape.elasticConstraint = goingReference.AddComponent<ElasticContraint> ();
			shape.elasticConstraint.reference = going.transform;
			return shape;
		}

		public void SetFadeColor()
		{
			useContoursColor = true;
			customMaterial = false;
			if (outContourA != null)
				outContourA.color = new Color (1f,1f,1f,0f);
			if (inContourA != null)
				inContourA.color = Color.white;
		}

		void Update()
		{
			Vector3 delta = fadeReference.position - previousFadePosition;
			// Setting up contours position
			if (outContourA != null)
				outContourA.transform.position = -transform.position + fadeReference.position;
			if (outContourB != null)
				outContourB.transform.position = -transform.position + fadeReference.position;
			if (delta.sqrMagnitude != 0)
				hasToUpdateVertices = true;
			previousFadePosition = fadeReference.position;
		}
	}
}
