// Stand-in for Unity's Mesh: keeps vertex data and index buffers; bounds and normals are computed for real.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];
		Color[] m_colors = new Color[0];
		Vector2[][] m_uvs = { new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0] };
		List<int[]> m_indices = new List<int[]> { new int[0] };
		List<MeshTopology> m_topologies = new List<MeshTopology> { MeshTopology.Triangles };

		public Bounds bounds;
		internal object m_owner;

		public Mesh() { name = ""; }

		internal Mesh Copy()
		{
			Mesh m = new Mesh();
			m.name = name; m.bounds = bounds;
			m.m_vertices = (Vector3[])m_vertices.Clone(); m.m_normals = (Vector3[])m_normals.Clone();
			m.m_colors = (Color[])m_colors.Clone();
			for (int i = 0; i < 4; i++) m.m_uvs[i] = (Vector2[])m_uvs[i].Clone();
			m.m_indices = new List<int[]>(); foreach (int[] a in m_indices) m.m_indices.Add((int[])a.Clone());
			m.m_topologies = new List<MeshTopology>(m_topologies);
			return m;
		}

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		/// <summary>
		/// This stub sets no limit on vertex count, unlike Unity, which rejects more than 65535
		/// vertices while the mesh uses its default 16-bit index format.
		/// </summary>
		public Vector3[] vertices { get { return Copy(m_vertices); } set { m_vertices = Copy(value); } }
		public Vector3[] normals { get { return Copy(m_normals); } set { m_normals = Copy(value); } }
		public Color[] colors { get { return Copy(m_colors); } set { m_colors = Copy(value); } }
		public Color32[] colors32
		{
			get { Color32[] c = new Color32[m_colors.Length]; for (int i = 0; i < c.Length; i++) c[i] = m_colors[i]; return c; }
			set { m_colors = new Color[value == null ? 0 : value.Length]; for (int i = 0; i < m_colors.Length; i++) m_colors[i] = value[i]; }
		}
		public Vector2[] uv { get { return Copy(m_uvs[0]); } set { m_uvs[0] = Copy(value); } }
		public Vector2[] uv2 { get { return Copy(m_uvs[1]); } set { m_uvs[1] = Copy(value); } }
		public Vector2[] uv3 { get { return Copy(m_uvs[2]); } set { m_uvs[2] = Copy(value); } }
		public Vector2[] uv4 { get { return Copy(m_uvs[3]); } set { m_uvs[3] = Copy(value); } }

		/// <summary>
		/// This property is private in this stub, unlike Unity, where scripts can read and set
		/// subMeshCount.
		/// </summary>
		int subMeshCount
		{
			get { return m_indices.Count; }
			set
			{
				while (m_indices.Count > value) { m_indices.RemoveAt(m_indices.Count - 1); m_topologies.RemoveAt(m_topologies.Count - 1); }
				while (m_indices.Count < value) { m_indices.Add(new int[0]); m_topologies.Add(MeshTopology.Triangles); }
			}
		}

		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				for (int i = 0; i < m_indices.Count; i++) if (m_topologies[i] == MeshTopology.Triangles) all.AddRange(m_indices[i]);
				return all.ToArray();
			}
			set { subMeshCount = 1; SetIndices(value, MeshTopology.Triangles, 0, true); }
		}

		public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds)
		{
			// A submesh index past the end grows the list here and fills the gap with empty
			// triangle submeshes, unlike Unity, which reports an error and leaves the mesh
			// unchanged.
			if (submesh >= subMeshCount) subMeshCount = submesh + 1;
			m_indices[submesh] = Copy(indices);
			m_topologies[submesh] = topology;
			if (calculateBounds) RecalculateBounds();
		}
		public MeshTopology GetTopology(int submesh) { return m_topologies[submesh]; }

		public void Clear()
		{
			m_vertices = new Vector3[0]; m_normals = new Vector3[0]; m_colors = new Color[0];
			for (int i = 0; i < 4; i++) m_uvs[i] = new Vector2[0];
			m_indices = new List<int[]> { new int[0] }; m_topologies = new List<MeshTopology> { MeshTopology.Triangles };
			bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		// Hints for GPU upload; there is no GPU here.
		public void MarkDynamic() { }

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 min = m_vertices[0], max = m_vertices[0];
			foreach (Vector3 v in m_vertices)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_vertices.Length];
			for (int s = 0; s < m_indices.Count; s++)
			{
				if (m_topologies[s] != MeshTopology.Triangles) continue;
				int[] t = m_indices[s];
				for (int i = 0; i + 2 < t.Length; i += 3)
				{
					Vector3 a = m_vertices[t[i]], b = m_vertices[t[i + 1]], c = m_vertices[t[i + 2]];
					Vector3 f = Vector3.Cross(b - a, c - a);
					n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
				}
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_normals = n;
		}

		internal static Mesh Primitive(PrimitiveType type)
		{
			Mesh m = new Mesh();
			m.name = type.ToString();
			List<Vector3> v = new List<Vector3>();
			List<Vector2> uv = new List<Vector2>();
			List<int> t = new List<int>();
			System.Action<Vector3, Vector3, Vector3, float> quad = (c, r, u, s) =>
			{
				int b = v.Count;
				v.Add(c - r * s - u * s); v.Add(c + r * s - u * s); v.Add(c - r * s + u * s); v.Add(c + r * s + u * s);
				uv.Add(new Vector2(0, 0)); uv.Add(new Vector2(1, 0)); uv.Add(new Vector2(0, 1)); uv.Add(new Vector2(1, 1));
				t.AddRange(new[] { b, b + 2, b + 1, b + 2, b + 3, b + 1 });
			};
			switch (type)
			{
				case PrimitiveType.Quad: quad(Vector3.zero, Vector3.right, Vector3.up, 0.5f); break;
				// The Plane here is a single quad spanning 10 by 10 units; Unity's Plane covers
				// the same area but is split into 10 by 10 quads.
				case PrimitiveType.Plane: quad(Vector3.zero, Vector3.right, Vector3.back, 5f); break;
				case PrimitiveType.Cube:
					foreach (Vector3 d in new[] { Vector3.forward, Vector3.back, Vector3.up, Vector3.down, Vector3.left, Vector3.right })
					{
						Vector3 r = Mathf.Abs(d.y) > 0.5f ? Vector3.right : Vector3.Cross(Vector3.up, d);
						quad(d * 0.5f, r, Vector3.Cross(d, r), 0.5f);
					}
					break;
				// Capsule and Cylinder also land here, so they get the same coarse 8-ring,
				// 12-segment sphere, unlike Unity, which builds a distinct and finer mesh for
				// each.
				default: // sphere
					const int rings = 8, segs = 12;
					for (int i = 0; i <= rings; i++)
					{
						float lat = Mathf.PI * i / rings, y = Mathf.Cos(lat) * 0.5f, r = Mathf.Sin(lat) * 0.5f;
						for (int j = 0; j <= segs; j++)
						{
							float lon = 2 * Mathf.PI * j / segs;
							v.Add(new Vector3(Mathf.Cos(lon) * r, y, Mathf.Sin(lon) * r));
							uv.Add(new Vector2((float)j / segs, 1f - (float)i / rings));
							if (i < rings && j < segs)
							{
								int a = i * (segs + 1) + j, b = a + segs + 1;
								t.AddRange(new[] { a, a + 1, b, b, a + 1, b + 1 });
							}
						}
					}
					break;
			}
			m.vertices = v.ToArray(); m.uv = uv.ToArray(); m.triangles = t.ToArray();
			m.RecalculateNormals();
			return m;
		}
	}
}
