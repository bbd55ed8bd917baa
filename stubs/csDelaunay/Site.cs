// Stand-in for csDelaunay's Site: one input point of the diagram with its cell and the edges bordering it.
using System.Collections.Generic;
using UnityEngine;

namespace csDelaunay
{
	public class Site
	{
		public int SiteIndex;
		public List<Edge> Edges = new List<Edge>();
		internal List<Vector2> m_region;

		internal Site(int index, List<Vector2> region)
		{
			SiteIndex = index;
			m_region = region;
		}

		// The cell's corners in order, cut to clippingBounds.
		public List<Vector2> Region(Rectf clippingBounds)
		{
			List<Vector2> region = new List<Vector2>(m_region);
			List<int> sides = new List<int>(new int[region.Count]);
			Voronoi.ClipToRect(region, sides, clippingBounds);
			return region;
		}
	}
}
