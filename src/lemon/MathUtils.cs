using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Vector and segment geometry helpers.
	/// </summary>
	public static class MathUtils
	{
		/// <summary>
		/// The vector without its component along axis (axis need not be normalized).
		/// </summary>
		public static Vector3 RemoveAxisFromVector(Vector3 vector, Vector3 axis)
		{
			float sqr = Vector3.Dot(axis, axis);
			if (sqr < 1e-12f)
				return vector;
			return vector - axis * (Vector3.Dot(vector, axis) / sqr);
		}

		/// <summary>
		/// Distance from point to the closest point of the segment p1-p2.
		/// </summary>
		public static float DistanceSegmentPoint(Vector3 p1, Vector3 p2, Vector3 point)
		{
			Vector3 segment = p2 - p1;
			float sqr = Vector3.Dot(segment, segment);
			float t = sqr < 1e-12f ? 0f : Mathf.Clamp01(Vector3.Dot(point - p1, segment) / sqr);
			return (point - (p1 + segment * t)).magnitude;
		}

		/// <summary>
		/// Angle in degrees from a to b, positive when counter-clockwise seen along -normal.
		/// </summary>
		public static float AngleSigned(Vector3 a, Vector3 b, Vector3 normal)
		{
			return Mathf.Atan2(Vector3.Dot(normal, Vector3.Cross(a, b)), Vector3.Dot(a, b)) * Mathf.Rad2Deg;
		}

		/// <summary>
		/// Positive when point is left of the line a-b, negative when right, 0 on it.
		/// </summary>
		public static float IsPointLeftOfLine(Vector2 point, Vector2 a, Vector2 b)
		{
			return (b.x - a.x) * (point.y - a.y) - (b.y - a.y) * (point.x - a.x);
		}

		/// <summary>
		/// Whether segments a1-a2 and b1-b2 cross, and where.
		/// </summary>
		public static bool LineIntersection(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, out Vector2 intersection)
		{
			intersection = Vector2.zero;
			Vector2 r = a2 - a1;
			Vector2 s = b2 - b1;
			float denominator = r.x * s.y - r.y * s.x;
			if (Mathf.Abs(denominator) < 1e-12f)
				return false;
			Vector2 d = b1 - a1;
			float t = (d.x * s.y - d.y * s.x) / denominator;
			float u = (d.x * r.y - d.y * r.x) / denominator;
			if (t < 0f || t > 1f || u < 0f || u > 1f)
				return false;
			intersection = a1 + r * t;
			return true;
		}
	}
}
