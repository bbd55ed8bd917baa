// Stand-in for csDelaunay's Voronoi: each site's cell is the rectangle cut by the half-planes nearer to it
// than to every other site; Lloyd relaxation moves the sites to their cells' centroids and rebuilds.
using System.Collections.Generic;
using UnityEngine;

namespace csDelaunay
{
	public class Voronoi
	{
		const int k_rectSide = -1;
		Dictionary<Vector2, Site> m_sitesIndexedByLocation;

		public Dictionary<Vector2, Site> SitesIndexedByLocation { get { return m_sitesIndexedByLocation; } }

		public Voronoi(List<Vector2> points, Rectf plotBounds, int lloydIterations)
		{
			List<Vector2> sites = new List<Vector2>(points);
			List<int>[] sides;
			List<Vector2>[] cells = Build(sites, plotBounds, out sides);
			for (int it = 0; it < lloydIterations; it++)
			{
				for (int i = 0; i < sites.Count; i++)
					sites[i] = Centroid(cells[i], sites[i]);
				cells = Build(sites, plotBounds, out sides);
			}

			m_sitesIndexedByLocation = new Dictionary<Vector2, Site>();
			Site[] result = new Site[sites.Count];
			for (int i = 0; i < sites.Count; i++)
				m_sitesIndexedByLocation[sites[i]] = result[i] = new Site(i, cells[i]);
			// A border between cells i and j is one Edge shared by both sites.
			Dictionary<long, Edge> edges = new Dictionary<long, Edge>();
			for (int i = 0; i < sites.Count; i++)
			{
				List<Vector2> cell = cells[i];
				for (int k = 0; k < cell.Count; k++)
				{
					int j = sides[i][k];
					Vector2 a = cell[k], b = cell[(k + 1) % cell.Count];
					if (j == k_rectSide || (b - a).sqrMagnitude < 1e-12f) continue;
					long key = (long)Mathf.Min(i, j) * sites.Count + Mathf.Max(i, j);
					Edge edge;
					if (!edges.TryGetValue(key, out edge))
						edges[key] = edge = new Edge(a, b);
					result[i].Edges.Add(edge);
				}
			}
		}

		// Cells of every site; sides[i][k] names the site across the side from corner k to k+1, or k_rectSide.
		static List<Vector2>[] Build(List<Vector2> sites, Rectf bounds, out List<int>[] sides)
		{
			List<Vector2>[] cells = new List<Vector2>[sites.Count];
			sides = new List<int>[sites.Count];
			for (int i = 0; i < sites.Count; i++)
			{
				List<Vector2> cell = new List<Vector2> {
					new Vector2(bounds.x, bounds.y), new Vector2(bounds.x + bounds.width, bounds.y),
					new Vector2(bounds.x + bounds.width, bounds.y + bounds.height), new Vector2(bounds.x, bounds.y + bounds.height) };
				List<int> cellSides = new List<int> { k_rectSide, k_rectSide, k_rectSide, k_rectSide };
				Vector2 s = sites[i];
				for (int j = 0; j < sites.Count && cell.Count > 0; j++)
				{
					Vector2 t = sites[j];
					if (j == i || t == s) continue;
					// Points nearer to s than to t: dot(p, t - s) <= (|t|² - |s|²) / 2.
					Clip(cell, cellSides, t - s, (t.sqrMagnitude - s.sqrMagnitude) * 0.5f, j);
				}
				cells[i] = cell;
				sides[i] = cellSides;
			}
			return cells;
		}

		internal static void ClipToRect(List<Vector2> poly, List<int> sides, Rectf r)
		{
			Clip(poly, sides, Vector2.left, -r.x, k_rectSide);
			Clip(poly, sides, Vector2.right, r.x + r.width, k_rectSide);
			Clip(poly, sides, Vector2.down, -r.y, k_rectSide);
			Clip(poly, sides, Vector2.up, r.y + r.height, k_rectSide);
		}

		// Keeps the part of the convex polygon where dot(p, n) <= d; the new side along the line is labelled side.
		static void Clip(List<Vector2> poly, List<int> sides, Vector2 n, float d, int side)
		{
			List<Vector2> outPoly = new List<Vector2>(poly.Count + 1);
			List<int> outSides = new List<int>(poly.Count + 1);
			float eps = 1e-6f * Mathf.Max(1f, Mathf.Abs(d));
			for (int k = 0; k < poly.Count; k++)
			{
				Vector2 a = poly[k], b = poly[(k + 1) % poly.Count];
				float da = Vector2.Dot(a, n) - d, db = Vector2.Dot(b, n) - d;
				bool aIn = da <= eps, bIn = db <= eps;
				if (aIn)
				{
					outPoly.Add(a); outSides.Add(sides[k]);
				}
				if (aIn != bIn)
				{
					Vector2 cross = a + (b - a) * (da / (da - db));
					outPoly.Add(cross); outSides.Add(aIn ? side : sides[k]);
				}
			}
			poly.Clear(); poly.AddRange(outPoly);
			sides.Clear(); sides.AddRange(outSides);
		}

		// Area centroid of the polygon; fallback when it has no area.
		static Vector2 Centroid(List<Vector2> poly, Vector2 fallback)
		{
			float area = 0f, cx = 0f, cy = 0f;
			for (int k = 0; k < poly.Count; k++)
			{
				Vector2 a = poly[k], b = poly[(k + 1) % poly.Count];
				float c = a.x * b.y - b.x * a.y;
				area += c; cx += (a.x + b.x) * c; cy += (a.y + b.y) * c;
			}
			if (Mathf.Abs(area) < 1e-12f) return fallback;
			return new Vector2(cx / (3f * area), cy / (3f * area));
		}
	}
}
