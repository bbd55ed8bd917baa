// Stand-in for csDelaunay's LineSegment: the segment between two points.
using UnityEngine;

namespace csDelaunay
{
	public class LineSegment
	{
		public Vector2 p0, p1;

		public LineSegment(Vector2 p0, Vector2 p1)
		{
			this.p0 = p0; this.p1 = p1;
		}
	}
}
