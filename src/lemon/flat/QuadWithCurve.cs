using UnityEngine;

using lemon;

namespace lemon.flat
{
	/// <summary>
	/// Class for contour in form of two vertical lines with the same height limited by a custom vertical scaled shape.
	/// </summary>
	public class QuadWithCurve : CustomGeometryBase
	{
		/// <summary>
		///<see cref="lemon.flat.LineShape"/> that define upper shape
		/// </summary>
		public LineShape lineShape;
		/// <summary>
		/// Copy lineShape in lower part of contour.
		/// </summary>
		public bool copyShape = false;

		public float m_height = 1;

		public int m_numSegments = 32;

		public QuadWithCurve()
		{
		}

		/// <summary>
		/// Get/Set the height of the quad.
		/// </summary>
		public float height
		{
			get
			{
				return m_height;
			}
			set
			{
				bool heightChanged = m_height != value;

				m_height = value;

				// Passes whether the height actually changed, so an equal value does not force a
				// rebuild.
				RequestUpdateVertices(heightChanged);
			}
		}

		/// <summary>
		/// Get/Set the number of segments that forms the upper and lower boundaries.
		/// </summary>
		public int numSegments
		{
			get
			{
				return m_numSegments;
			}
			set
			{
				m_numSegments = value;

				// Six triangle indices per segment: two triangles for each column of the strip.
				RequestUpdateNumVertices((m_numSegments) * 2 * 3);
			}
		}

		/// <summary>
		/// Static methd to generate a <see cref="lemon.flat.QuadWithCurve"/> instance in a complete new <see cref="UnityEngine.GameObject"/>.
		/// With his own material, etc...
		/// </summary>
		/// <returns>The new quad with a new <see cref="UnityEngine.GameObject"/>.</returns>
		/// <param name="lineShape">A lineShape instance that defines the upper and lower curve..</param>
		public static QuadWithCurve GenerateGameObject(LineShape lineShape)
		{
			GameObject go = new GameObject();

			Object.Destroy(go.GetComponent<Collider>());

			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			QuadWithCurve quad = go.AddComponent<QuadWithCurve>();

			quad.Init(lineShape);

			return quad;
		}

		/// <summary>
		/// Unity method. StartUp the instance.
		/// <para>Call itself only when using runtime instance so it means that it is not **RequireComponent** attached.</para>
		/// </summary>
		public void Start()
		{
			// Passing null keeps any lineShape already assigned, since Init only fills it when
			// unset.
			Init(null);
		}

		/// <summary>
		/// Inits the specified lineShape.
		/// </summary>
		/// <param name="lineShape">LineShape.</param>
		public void Init(LineShape lineShape)
		{
			InitMesh();

			// Overrides the serialized segment count each time Init runs.
			numSegments = 64;

			if (this.lineShape == null)
			{
				this.lineShape = lineShape;
			}

			UpdateGeometry();
		}

		/// <summary>
		/// Updates the vertices of the instance.
		/// </summary>
		protected override void UpdateVerticesInternal()
		{
			bool needProcessAnyway = forceNextVertexUpdate;

			// The force flag is consumed on every call, even when the update is skipped.
			forceNextVertexUpdate = false;
			// if renderer is off there's no need to update it since user can't see it anyway.
			if (!renderer.enabled && needProcessAnyway == false)
			{
				return;
			}

			// One bottom and one top vertex per sample; numSegments segments need numSegments + 1
			// samples across x from 0 to 1.
			int newNumVertex = (numSegments + 1) * 2;

			Vector3[] vertices = new Vector3[newNumVertex];
			Vector3[] normals = new Vector3[newNumVertex];

			float halfH = height * 0.5f;

			//Space for each sgement. Normalized.
			float step = 1.0f / numSegments;

			float x = 0;
			int v = 0;

			// When copyShape is 0 the bottom edge is flat at -halfH; when 1 it follows the same
			// curve as the top.
			float copyShapeFloat = Utils.BoolToFloat(copyShape);

			for (int i = 0; i < numSegments + 1; i++)
			{
				float value = lineShape.EvaluateValue(x);

				// Subtracting 0.5 centers the strip on x = 0, spanning -0.5 to 0.5.
				vertices[v] = new Vector3(x - 0.5f, value * copyShapeFloat - halfH, 0);
				normals[v++] = Vector3.back;

				vertices[v] = new Vector3(x - 0.5f, value + halfH, 0);
				normals[v++] = Vector3.back;

				x += step;
			}

			// Clear before assigning so the new vertex array is not checked against the old
			// triangle indices.
			m_mesh.Clear();
			m_mesh.vertices = vertices;
			m_mesh.normals = normals;
			m_mesh.triangles = m_triangles;
			m_mesh.RecalculateBounds();
		}

		void Update()
		{
			if (updateVerticesOnPreopertyChange)
			{
				UpdateVertices();
			}

			LiquidLine liquidLine = lineShape as LiquidLine;
			if (liquidLine != null)
			{
				liquidLine.Update();
			}
		}
	} // class QuadWithCurve
}
