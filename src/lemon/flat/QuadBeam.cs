/*
 * Builds a flat grid mesh over the unit square and bends it sideways, row by row, so the quad can
 * wave like a beam. Init must run first. It fills m_baseVertices, the rest pose. m_vertices is a
 * scratch copy that SetSineFrameWithNoise rebuilds from the rest pose on every call and then
 * pushes to the mesh. AddOffset moves the rest pose itself. Each spark property caches its value
 * and pushes it to the renderer's material, and SparkleDistanceInterpolation animates one of them.
 */
using UnityEngine;

namespace lemon.flat
{
	/// <summary>
	/// Unit quad split into a grid along its length (y) so it can wave like a beam; the spark
	/// settings go to the beam material.
	/// </summary>
	public class QuadBeam : LemonObject
	{
		Mesh m_mesh;
		Vector3[] m_baseVertices;
		Vector3[] m_vertices;
		int m_rows;
		int m_columns;
		float m_sparkDensity;
		float m_sparksExtension;
		float m_sparkSize;
		float m_sparkDistance;
		Color m_sparkBackgroundColor = Color.black;

		public static QuadBeam GenerateGameObject()
		{
			// This only instantiates the prefab; Init must still be called before the mesh can be
			// bent.
			return Instantiate(flatHeroes.GamePrefabs.Get().quadBeam);
		}

		/// <summary>
		/// Builds a grid of lengthSegments x widthSegments quads over the unit square.
		/// </summary>
		public void Init(int lengthSegments, int widthSegments)
		{
			// Rows and columns count vertices, which is one more than the segment count. For
			// example, lengthSegments 2 and widthSegments 1 give 3 rows by 2 columns, 6 vertices.
			m_rows = lengthSegments + 1;
			m_columns = widthSegments + 1;
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter == null)
				filter = gameObject.AddComponent<MeshFilter>();
			if (GetComponent<Renderer>() == null)
				gameObject.AddComponent<MeshRenderer>();
			// MeshFilter.mesh returns this object's own mesh instance, and Clear empties it before
			// the new grid is written.
			m_mesh = filter.mesh;
			m_mesh.Clear();
			m_baseVertices = new Vector3[m_rows * m_columns];
			m_vertices = new Vector3[m_baseVertices.Length];
			Vector2[] uvs = new Vector2[m_baseVertices.Length];
			for (int r = 0; r < m_rows; ++r)
			{
				for (int c = 0; c < m_columns; ++c)
				{
					// UVs run 0 to 1 across the width (x) and along the length (y). The vertices
					// use the same values shifted by -0.5, so the grid is centred on the pivot.
					Vector2 uv = new Vector2((float)c / widthSegments, (float)r / lengthSegments);
					uvs[r * m_columns + c] = uv;
					m_baseVertices[r * m_columns + c] = new Vector3(uv.x - 0.5f, uv.y - 0.5f, 0f);
				}
			}
			// Each cell needs two triangles, or six indices. The 2-cell example above needs 12.
			int[] triangles = new int[lengthSegments * widthSegments * 6];
			int t = 0;
			for (int r = 0; r < lengthSegments; ++r)
			{
				for (int c = 0; c < widthSegments; ++c)
				{
					// i is the cell's bottom-left vertex, i + m_columns is the vertex above it,
					// and i + 1 is the vertex to its right.
					int i = r * m_columns + c;
					triangles[t++] = i; triangles[t++] = i + m_columns; triangles[t++] = i + 1;
					triangles[t++] = i + 1; triangles[t++] = i + m_columns; triangles[t++] = i + m_columns + 1;
				}
			}
			// The mesh starts in the rest pose, unbent.
			m_baseVertices.CopyTo(m_vertices, 0);
			m_mesh.vertices = m_vertices;
			m_mesh.uv = uvs;
			m_mesh.triangles = triangles;
			m_mesh.RecalculateNormals();
			m_mesh.RecalculateBounds();
		}

		/// <summary>
		/// Moves every vertex, e.g. Vector3.up puts the beam's base at the pivot.
		/// </summary>
		public void AddOffset(Vector3 offset)
		{
			for (int i = 0; i < m_baseVertices.Length; ++i)
				m_baseVertices[i] += offset * 0.5f;
			// Rebuilds the mesh from the new rest pose with no wave, which drops any bend applied
			// earlier.
			SetSineFrame(0, 0, 0);
		}

		public void SetSineFrame(float phase, float amplitude, float frequency)
		{
			SetSineFrameWithNoise(phase, amplitude, frequency, 0, 0, 0);
		}

		/// <summary>
		/// Bends the beam sideways along its length: a sine wave plus a second, noise-like wave.
		/// </summary>
		public void SetSineFrameWithNoise(float phase, float amplitude, float frequency, float noisePhase, float noiseAmplitude, float noiseFrequency)
		{
			for (int r = 0; r < m_rows; ++r)
			{
				// y is the row's position along the beam: 0 at the first row and 1 at the last.
				float y = (float)r / (m_rows - 1);
				// PerlinNoise returns roughly 0 to 1, remapped here to roughly -1 to 1. Sampling
				// at a fixed second coordinate makes it one-dimensional noise along the beam,
				// scrolled by noisePhase.
				float noise = Mathf.PerlinNoise(noisePhase + y * noiseFrequency, 0.5f) * 2f - 1f;
				// Every vertex in a row moves by the same dx, so the beam bends without changing
				// its width. For example, amplitude 0.1, frequency 2π and phase 0 shift the row at
				// y = 0.25 by 0.1.
				float dx = amplitude * Mathf.Sin(phase + y * frequency) + noiseAmplitude * noise;
				for (int c = 0; c < m_columns; ++c)
				{
					int i = r * m_columns + c;
					m_vertices[i] = m_baseVertices[i] + Vector3.right * dx;
				}
			}
			m_mesh.vertices = m_vertices;
			// Bounds are recomputed because the bend widens the mesh. Normals keep the values Init
			// gave them, since every vertex stays in the z = 0 plane.
			m_mesh.RecalculateBounds();
		}

		void SetMaterialFloat(string property, float value)
		{
			// Renderer.material gives this renderer its own material instance, so the value does
			// not reach other beams that share the prefab's material.
			GetComponent<Renderer>().material.SetFloat(property, value);
		}

		/// <summary>
		/// The getters return the cached field, not a value read back from the material.
		/// </summary>
		public float sparkDensity { get { return m_sparkDensity; } set { m_sparkDensity = value; SetMaterialFloat("_SparkDensity", value); } }
		public float sparksExtension { get { return m_sparksExtension; } set { m_sparksExtension = value; SetMaterialFloat("_SparksExtension", value); } }
		public float sparkSize { get { return m_sparkSize; } set { m_sparkSize = value; SetMaterialFloat("_SparkSize", value); } }
		public float sparkDistance { get { return m_sparkDistance; } set { m_sparkDistance = value; SetMaterialFloat("_SparkDistance", value); } }

		public Color sparkBackgroundColor
		{
			get { return m_sparkBackgroundColor; }
			set { m_sparkBackgroundColor = value; GetComponent<Renderer>().material.SetColor("_SparkBackgroundColor", value); }
		}

		public class SparkleDistanceInterpolation : FloatInterpolation
		{
			QuadBeam m_target;

			public SparkleDistanceInterpolation(QuadBeam target, float start, float end, float time, Ease ease) : base(start, end, time, ease)
			{
				m_target = target;
			}

			protected override ActionStatus Step()
			{
				ActionStatus status = base.Step();
				// Goes through the sparkDistance property, so each step also updates the material.
				m_target.sparkDistance = val;
				return status;
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				// Finishing sets exactly m_end, whatever val the last step left.
				m_target.sparkDistance = m_end;
			}
		}
	}
}
