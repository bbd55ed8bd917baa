using UnityEngine;
using System;
using System.Collections.Generic;

namespace lemon
{
	/// <summary>
	/// A smooth curve through its points: cubic Bezier segments whose handles follow the
	/// neighbouring points (Catmull-Rom tangents); a point with noTangent makes a corner.
	/// GetPositionAt takes 0..1 along the curve's length.
	/// </summary>
	[Serializable]
	public class BezierSpline
	{
		[Serializable]
		public class BezierPoint
		{
			public Vector3 position;
			public bool noTangent;
			/// <summary>
			/// Direction and speed of the curve through the point; UpdateTangents sets it.
			/// </summary>
			public Vector3 tangent;

			public BezierPoint(Vector3 position)
			{
				this.position = position;
			}
		}

		private const int SAMPLES_PER_SEGMENT = 16;

		public List<BezierPoint> m_points = new List<BezierPoint>();

		[NonSerialized]
		private float[] m_distances;
		[NonSerialized]
		private List<BezierPoint> m_distancesPoints;

		public BezierPoint AddPoint(Vector3 position)
		{
			BezierPoint point = new BezierPoint(position);
			m_points.Add(point);
			UpdateTangents();
			return point;
		}

		public List<BezierPoint> GetBezierPoints()
		{
			return m_points;
		}

		public void UpdateTangents()
		{
			int n = m_points.Count;
			for (int i = 0; i < n; ++i)
			{
				Vector3 previous = m_points[Mathf.Max(0, i - 1)].position;
				Vector3 next = m_points[Mathf.Min(n - 1, i + 1)].position;
				// End points use the one-sided difference, inner points half the central one.
				m_points[i].tangent = (i == 0 || i == n - 1) ? next - previous : (next - previous) * 0.5f;
			}
			m_distances = null;
		}

		/// <summary>
		/// Cumulative length at each point, measured on the curve.
		/// </summary>
		public void ComputeSplineDistances()
		{
			int n = m_points.Count;
			m_distances = new float[Mathf.Max(n, 1)];
			m_distancesPoints = m_points;
			for (int i = 1; i < n; ++i)
			{
				float length = 0f;
				Vector3 last = m_points[i - 1].position;
				for (int s = 1; s <= SAMPLES_PER_SEGMENT; ++s)
				{
					Vector3 p = GetSegmentPosition(i - 1, (float)s / SAMPLES_PER_SEGMENT);
					length += (p - last).magnitude;
					last = p;
				}
				m_distances[i] = m_distances[i - 1] + length;
			}
		}

		public float GetTotalDistance()
		{
			EnsureDistances();
			return m_distances[m_distances.Length - 1];
		}

		/// <summary>
		/// The point at fraction t (clamped to 0..1) of the curve's length.
		/// </summary>
		public Vector3 GetPositionAt(float t)
		{
			int n = m_points.Count;
			if (n == 0)
				return Vector3.zero;
			if (n == 1)
				return m_points[0].position;
			EnsureDistances();
			float total = m_distances[n - 1];
			if (total <= 0f)
				return m_points[0].position;
			float d = Mathf.Clamp01(t) * total;
			int segment = 0;
			while (segment < n - 2 && m_distances[segment + 1] < d)
				++segment;
			float length = m_distances[segment + 1] - m_distances[segment];
			float u = length > 0f ? (d - m_distances[segment]) / length : 0f;
			return GetSegmentPosition(segment, u);
		}

		private void EnsureDistances()
		{
			if (m_distances == null || m_distancesPoints != m_points || m_distances.Length != Mathf.Max(m_points.Count, 1))
				ComputeSplineDistances();
		}

		private Vector3 GetSegmentPosition(int segment, float u)
		{
			BezierPoint a = m_points[segment];
			BezierPoint b = m_points[segment + 1];
			Vector3 c1 = a.noTangent ? a.position : a.position + a.tangent / 3f;
			Vector3 c2 = b.noTangent ? b.position : b.position - b.tangent / 3f;
			float v = 1f - u;
			return v * v * v * a.position + 3f * v * v * u * c1 + 3f * v * u * u * c2 + u * u * u * b.position;
		}
	}
}
