using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
	/// <summary>
	/// Two back-to-back rounded quad shapes that flip like TwoSidedMeshControl. Side A draws
	/// contour A and side B contour B.
	/// </summary>
	public class TwoSidedRoundedQuadrillateral : TwoSidedMeshControl
	{
		public Shape sideA;
		public Shape sideB;
		public QuadRoundedCornersContour roundedQuadrilateralContourA;
		public QuadRoundedCornersContour roundedQuadrilateralContourB;

		public static TwoSidedRoundedQuadrillateral GenerateGameObject(float cornerRadius, int numSegmentsPerCorner, bool customMaterial)
		{
			TwoSidedRoundedQuadrillateral quad = new GameObject("TwoSidedRoundedQuadrillateral").AddComponent<TwoSidedRoundedQuadrillateral>();
			quad.Build(cornerRadius, numSegmentsPerCorner, customMaterial);
			return quad;
		}

		protected static Shape GenerateSide(string name, Transform parent, bool customMaterial)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			Shape shape = go.AddComponent<Shape>();
			shape.customMaterial = customMaterial;
			go.transform.parent = parent;
			go.transform.ResetLocal();
			return shape;
		}

		protected static QuadRoundedCornersContour GenerateContour(float width, float cornerRadius, int numSegmentsPerCorner)
		{
			QuadRoundedCornersContour contour = new QuadRoundedCornersContour();
			contour.width = width;
			contour.height = width;
			contour.numSegmentsPerCorner = numSegmentsPerCorner;
			contour.cornerRadius = cornerRadius;
			return contour;
		}

		protected void Build(float cornerRadius, int numSegmentsPerCorner, bool customMaterial)
		{
			sideA = GenerateSide("sideA", transform, customMaterial);
			sideB = GenerateSide("sideB", transform, customMaterial);
			// Side B faces the other way, so it shows once the object has turned half a turn.
			sideB.transform.localRotation = Quaternion.LookRotation(Vector3.back);
			roundedQuadrilateralContourA = GenerateContour(1f, cornerRadius, numSegmentsPerCorner);
			roundedQuadrilateralContourB = GenerateContour(1f, cornerRadius, numSegmentsPerCorner);
			sideA.SetOutContour(roundedQuadrilateralContourA);
			sideB.SetOutContour(roundedQuadrilateralContourB);
			renderA = sideA.c_renderer;
			renderB = sideB.c_renderer;
			// Awake ran before the renderers existed; running it again wires the flip actions to them.
			Awake();
		}

		public Shape GetFrontShape()
		{
			return m_activeFaceA ? sideA : sideB;
		}

		public Shape GetRearShape()
		{
			return m_activeFaceA ? sideB : sideA;
		}

		public QuadRoundedCornersContour GetFrontContour()
		{
			return m_activeFaceA ? roundedQuadrilateralContourA : roundedQuadrilateralContourB;
		}

		public QuadRoundedCornersContour GetRearContour()
		{
			return m_activeFaceA ? roundedQuadrilateralContourB : roundedQuadrilateralContourA;
		}
	}
}
