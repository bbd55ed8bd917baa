/*
 * Produces the outline of a triangle whose corners are circular arcs. For each corner, in the
 * order top, right, left, it finds the arc tangent to both adjoining sides and samples
 * numSegmentsPerCorner + 1 points on it. The points go to the Contour base one segment at a time,
 * so each straight side is the segment from one arc's last point to the next arc's first point.
 * Every setter reports to SetNeedToUpdate whether its value changed, and GenerateVertices skips
 * the work when nothing did.
 */
using UnityEngine;

namespace lemon.flat
{
	/// <summary>
	/// Triangle contour through topPos, rightPos and leftPos (clockwise) whose corners are arcs of
	/// cornerRadius. space (radians, clockwise from the top around the centroid) cuts a gap that
	/// collapses onto the centroid.
	/// </summary>
	[System.Serializable]
	public class TriangleRoundedCornersContour : Contour
	{
		/// <summary>
		/// The default corners form an equilateral triangle with circumradius 0.5, centred on the
		/// origin (0.433 ≈ 0.5 · sin 60°).
		/// </summary>
		Vector3[] m_pos = new Vector3[] { new Vector3(0, 0.5f, 0), new Vector3(0.433f, -0.25f, 0), new Vector3(-0.433f, -0.25f, 0) };
		float[] m_radius = new float[] { 0.05f, 0.05f, 0.05f };
		int m_numSegments = 8;
		float m_space;

		public TriangleRoundedCornersContour() : base()
		{
			// Each corner gives segments + 1 points, so the default 8 segments give 27 points.
			numShapeVertices = (m_numSegments + 1) * 3;
		}

		public Vector3 topPos { get { return m_pos[0]; } set { SetPos(0, value); } }
		public Vector3 rightPos { get { return m_pos[1]; } set { SetPos(1, value); } }
		public Vector3 leftPos { get { return m_pos[2]; } set { SetPos(2, value); } }

		void SetPos(int i, Vector3 value)
		{
			SetNeedToUpdate(m_pos[i] != value);
			m_pos[i] = value;
		}

		public float cornerRadius
		{
			// Reads only corner 0; the setter sets all three.
			get { return m_radius[0]; }
			set { for (int i = 0; i < 3; ++i) SetCornerRadius(i, value); }
		}

		public float GetCornerRadius(int corner) { return m_radius[corner]; }

		public void SetCornerRadius(int corner, float radius)
		{
			SetNeedToUpdate(m_radius[corner] != radius);
			m_radius[corner] = radius;
		}

		public int numSegmentsPerCorner
		{
			get { return m_numSegments; }
			set
			{
				SetNeedToUpdate(m_numSegments != value);
				m_numSegments = value;
				numShapeVertices = (m_numSegments + 1) * 3;
			}
		}

		public float space
		{
			get { return m_space; }
			set { SetNeedToUpdate(m_space != value); m_space = value; }
		}

		Vector3 Point(Vector3 p, Vector3 centroid)
		{
			if (m_space != 0f)
			{
				Vector3 d = p - centroid;
				// Atan2(x, y) measures the angle clockwise from +y, and the wrap below keeps it in
				// the range 0 to 2π.
				float angle = Mathf.Atan2(d.x, d.y);
				if (angle < 0f)
					angle += Mathf.PI * 2f;
				// For example, space π/2 collapses the quarter running from the top toward the
				// right. A negative space acts like its absolute value.
				if (angle < Mathf.Abs(m_space))
					p = centroid;
			}
			// The result is in world space, through the contour's transform.
			return transform.TransformPoint(p);
		}

		public override void GenerateVertices(int numVertices)
		{
			// Regeneration is skipped when the count, the update flag and the transform are all
			// unchanged.
			if (numRequestedVertices == numVertices && !m_needToUpdate && !transform.hasChanged)
				return;
			// The array is reallocated only when the requested count changes or no array exists
			// yet.
			if (numRequestedVertices != numVertices || m_vertices == null)
			{
				numRequestedVertices = numVertices;
				m_vertices = new Vector3[numVertices];
			}
			base.GenerateVertices(numVertices);

			Vector3 centroid = (m_pos[0] + m_pos[1] + m_pos[2]) / 3f;
			bool first = true;
			Vector3 previous = Vector3.zero;
			for (int c = 0; c < 3; ++c)
			{
				Vector3 p = m_pos[c];
				// d1 points to the previous corner and d2 to the next one, wrapping with % 3.
				Vector3 d1 = (m_pos[(c + 2) % 3] - p).normalized;
				Vector3 d2 = (m_pos[(c + 1) % 3] - p).normalized;
				// half is half the interior angle. Clamping the dot product keeps Acos defined
				// when rounding pushes it past ±1.
				float half = Mathf.Acos(Mathf.Clamp(Vector3.Dot(d1, d2), -1f, 1f)) * 0.5f;
				float r = m_radius[c];
				// Tangent points lie r/tan(half) from the corner along each side, and the arc
				// centre lies r/sin(half) along the bisector. For the default 60° corners with r =
				// 0.05, that is about 0.087 and 0.1. A corner angle near zero sets both to 0 so
				// nothing is divided by almost zero.
				float tangent = half > 0.0001f ? r / Mathf.Tan(half) : 0f;
				Vector3 center = p + (d1 + d2).normalized * (half > 0.0001f ? r / Mathf.Sin(half) : 0f);
				Vector3 a = p + d1 * tangent - center;
				Vector3 b = p + d2 * tangent - center;
				float angleA = Mathf.Atan2(a.y, a.x);
				float delta = Mathf.Atan2(b.y, b.x) - angleA;
				// Wrapping delta into -π..π makes the arc take the short way round between the two
				// tangent points.
				if (delta > Mathf.PI) delta -= Mathf.PI * 2f;
				if (delta < -Mathf.PI) delta += Mathf.PI * 2f;
				for (int i = 0; i <= m_numSegments; ++i)
				{
					// Max(1, …) prevents division by zero. With zero segments, each corner gives
					// only its first tangent point.
					float angle = angleA + delta * i / Mathf.Max(1, m_numSegments);
					Vector3 point = Point(center + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * r, centroid);
					if (first)
						SetFirstVertex(point);
					else
						AddUniformSegment(previous, point);
					first = false;
					previous = point;
				}
			}
			AddLastUniformSegment(previous);
		}
	}
}
