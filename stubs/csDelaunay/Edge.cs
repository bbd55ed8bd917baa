// Stand-in for csDelaunay's Edge: the border shared by two neighbouring cells, clipped to the diagram's rectangle.
using System.Collections.Generic;
using UnityEngine;

namespace csDelaunay
{
	public class Edge
	{
		// Null when no part of the border lies inside the rectangle.
		public Dictionary<LR, Vector2> ClippedEnds;

		internal Edge(Vector2 left, Vector2 right)
		{
			ClippedEnds = new Dictionary<LR, Vector2> { { LR.LEFT, left }, { LR.RIGHT, right } };
		}
	}
}
