using UnityEngine;

namespace lemon.flat
{
	/// <summary>
	/// Triangle with rounded corners, optionally a ring. Set the public fields, then call Init.
	/// </summary>
	public class RoundedTriangle : Shape
	{
		public Vector3[] m_outPos = new Vector3[] { new Vector3(0, 0.5f, 0), new Vector3(0.433f, -0.25f, 0), new Vector3(-0.433f, -0.25f, 0) };
		public float[] m_outCornerRadius = new float[] { 0.05f, 0.05f, 0.05f };
		/// <summary>Inner corners for the hole; when null they are the outer ones scaled by 0.8.</summary>
		public Vector3[] m_inPos;
		public float[] m_inCornerRadius;
		public bool hasHole;
		public float space;
		public int numSegmentsPerCorner = 8;
		TriangleRoundedCornersContour m_outContour;
		TriangleRoundedCornersContour m_inContour;

		public static RoundedTriangle GenerateGameObject()
		{
			GameObject go = new GameObject("RoundedTriangle");
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			return go.AddComponent<RoundedTriangle>();
		}

		void Setup(TriangleRoundedCornersContour contour, Vector3[] pos, float[] radius)
		{
			contour.numSegmentsPerCorner = numSegmentsPerCorner;
			contour.topPos = pos[0];
			contour.rightPos = pos[1];
			contour.leftPos = pos[2];
			for (int i = 0; i < 3; ++i)
				contour.SetCornerRadius(i, radius[i]);
			contour.space = space;
		}

		/// <summary>
		/// Applies the fields to the contours and rebuilds the mesh.
		/// </summary>
		public void Init()
		{
			if (m_outContour == null)
				m_outContour = new TriangleRoundedCornersContour();
			Setup(m_outContour, m_outPos, m_outCornerRadius);
			SetOutContour(m_outContour);
			if (hasHole)
			{
				if (m_inContour == null)
					m_inContour = new TriangleRoundedCornersContour();
				Vector3[] inPos = m_inPos;
				if (inPos == null)
					inPos = new Vector3[] { m_outPos[0] * 0.8f, m_outPos[1] * 0.8f, m_outPos[2] * 0.8f };
				Setup(m_inContour, inPos, m_inCornerRadius != null ? m_inCornerRadius : m_outCornerRadius);
				SetInContours(m_inContour, null);
			}
			else if (inContourA != null)
			{
				SetInContours(null, null);
			}
			UpdateVertices();
		}
	}
}
