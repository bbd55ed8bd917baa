using System;

using UnityEngine;

namespace lemon
{
	/// <summary>
	/// A flat rect with disposable vertices, can be a square, a rhomboid or a triangle.
	/// Using two triangles, any rect can fit.
	/// </summary>
	public class Quadrilateral : LemonObject
	{
		/// <summary>
		/// Animates the triangle's top and bottom positions from their start values to their
		/// targets while overture and limit stay fixed.
		/// </summary>
		public class SimulateTriangle : FloatInterpolation
		{
			Quadrilateral m_target;
			public float overture;
			float topPosStart;
			float downPosStart;
			float topPos;
			float downPos;
			float limit;

			public SimulateTriangle(Quadrilateral target, float overture, float topPosStart, float downPosStart, float topPos, float downPos, float limit, float time, Ease style)
				: base(0.0f, 1.0f, time, style)
			{
				m_target = target;
				this.overture = overture;
				this.topPosStart = topPosStart;
				this.downPosStart = downPosStart;
				this.topPos = topPos;
				this.downPos = downPos;
				this.limit = limit;
			}

			protected override void OnStart()
			{
				// Applies the start shape before the first Step so the first frame is not drawn
				// with stale vertices.
				m_target.SetShapeTriangle(overture, topPosStart, downPosStart, limit);
				base.OnStart();

				// simulate normal interpolation.
				val = 0.0f;
			}

			protected override void OnFinish()
			{
				m_target.SetShapeTriangle(overture, topPos, downPos, limit);
			}

			protected override ActionStatus Step()
			{
				// val runs from 0 to 1 because the base interpolation is built over 0..1, so it
				// serves directly as the Lerp factor.
				float topValue = Mathf.Lerp(topPosStart, topPos, val);
				float downValue = Mathf.Lerp(downPosStart, downPos, val);

				m_target.SetShapeTriangle(overture, topValue, downValue, limit);

				return base.Step();
			}
		}

		/// <summary>
		/// The mesh.
		/// </summary>
		private Mesh m_mesh;

		/// <summary>
		/// The m_vertices.
		/// </summary>
		public Vector3[] m_vertices;

		/// <summary>
		/// Determines if the your mesh was initialized.
		/// </summary>
		bool m_initialized;

		/// <summary>
		/// Initialize a new instance of the <see cref="lemon.Quadrilateral"/> class.
		/// </summary>
		public Quadrilateral()
			: base()
		{
			// Set the 4 vertices
			m_vertices = new Vector3[]
			{  
				new Vector3(-0.5f, +0.5f, 0f),
				new Vector3(-0.5f, -0.5f, 0f),
				new Vector3(+0.5f, +0.5f, 0f),
				new Vector3(+0.5f, -0.5f, 0f)
			};
		}

		/// <summary>
		/// Gets or sets the vertices. The better way
		/// </summary>
		/// <value>The vertices.</value>
		public Vector3[] vertices
		{
			get
			{
				return m_vertices;
			}
			set
			{
				m_vertices = value;
				// m_mesh is null until InitMesh has run, so this setter must not be used before
				// Awake or Init.
				m_mesh.vertices = m_vertices;
			}
		}

		/// <summary>
		/// Generates a game object with <see cref="lemon.Quadrilateral"/> component.
		/// </summary>
		/// <returns>The game object.</returns>
		public static Quadrilateral GenerateGameObject()
		{
			return Instantiate(flatHeroes.GamePrefabs.Get().quadrilateral);
		}

		/// <summary>
		/// Awake method Called when the quadrilateral component is instantiated at runtime in the level
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			Init();
		}

		public virtual void Init()
		{
			InitMesh();
		}

		/// <summary>
		/// Method to init the mesh of the quadrilateral.
		/// If the mesh is already initiate, it does not enter.
		/// </summary>
		void InitMesh()
		{
			if (m_initialized)
			{
				return;
			}

			m_initialized = true;

			//ensure to have a MeshFilter component
			MeshFilter meshFilter = GetComponent(typeof(MeshFilter)) as MeshFilter;

			if (meshFilter == null)
			{
				meshFilter = gameObject.AddComponent<MeshFilter>();
			}

			//init mesh
			m_mesh = meshFilter.mesh;
			m_mesh.Clear();

			m_mesh.vertices = m_vertices;
			// Both triangles wind 2-1-0 and 2-3-1 over that vertex order.
			m_mesh.triangles = new int[] { 2, 1, 0, 2, 3, 1 };

			Vector2[] uvMap = new Vector2[m_mesh.vertices.Length];

			for (int ii = 0; ii < uvMap.Length; ii++)
			{
				// u spans 0..1 across the default width, and v spans 0..1 across the default
				// height.
				uvMap[ii] = new Vector2(m_vertices[ii].x + 0.5f, m_vertices[ii].y + 0.5f);
			}

			m_mesh.uv = uvMap;

			m_mesh.RecalculateBounds();
			m_mesh.RecalculateNormals();
		}

		/// <summary>
		/// Sets the vertex of the Quadrilateral.
		/// </summary>
		/// <param name="side">Horizontal value.</param>
		/// <param name="vertical">Vertical value.</param>
		/// <param name="value">The new vector of the vertex.</param>
		public void SetVertex(Horizontal side, Vertical vertical, Vector3 value)
		{
			//adjusting angles
			m_vertices[(int)side / 2 + (int)vertical / 2 * 2] = value;

			//updating quadrilateral geometry
			m_mesh.vertices = m_vertices;
			m_mesh.RecalculateBounds();
		}

		/// <summary>
		/// Sets the shape to a triangle.
		/// </summary>
		/// <param name="overture">Overture of the triangle.</param>
		/// <param name="topPos">The top pos.</param>
		/// <param name="downPos">The down pos.</param>
		public void SetShapeTriangle(float overture, float topPos, float downPos, float limit)
		{
			// Half the base is atan(overture / 2) times the height from downPos to topPos;
			// overture 2 and height 1 give atan(1) ≈ 0.785.
			float halfBase = Mathf.Atan(overture / 2) * (topPos - downPos);

			//Set down base of the triangle
			m_vertices[1] = new Vector3(-halfBase, downPos, 0);
			m_vertices[3] = new Vector3(halfBase, downPos, 0);

			//Set up base of the triangle with the limit.
			//If the limit is no needed, all of the vertices piles up, the rect becomes degenerate.
			if (topPos > limit)
			{
				float newHalfBase = Mathf.Atan(overture / 2) * (topPos - limit);

				//Set up base of the triangle
				m_vertices[0] = new Vector3(-newHalfBase, limit, 0);
				m_vertices[2] = new Vector3(newHalfBase, limit, 0);
			}
			else
			{
				m_vertices[0] = new Vector3(0, topPos, 0);
				m_vertices[2] = m_vertices[0];
			}

			//updating quadrilateral geometry
			m_mesh.vertices = m_vertices;
			m_mesh.RecalculateBounds();
		}

		/// <summary>
		/// Sets the shape to a quad.
		/// </summary>
		/// <param name="width">Half width of the quad.</param>
		/// <param name="height">Half height of the quad.</param>
		public void SetShapeQuad(float width, float height)
		{
			//adjusting angles
			m_vertices[0] = new Vector3(-width, +height, 0);
			m_vertices[1] = new Vector3(-width, -height, 0);
			m_vertices[2] = new Vector3(+width, +height, 0);
			m_vertices[3] = new Vector3(+width, -height, 0);

			//updating quadrilateral geometry
			m_mesh.vertices = m_vertices;
			m_mesh.RecalculateBounds();
		}

		/// <summary>
		/// Sets the shape to a square
		/// </summary>
		/// <param name="size">Size of the square.</param>
		public void SetShapeSquare(float size)
		{
			SetShapeQuad(size, size);
		}

		/// <summary>
		/// Public method to set all the vertices to form a square with size of 1.
		/// </summary>
		public void SetShapeSquare()
		{
			SetShapeSquare(0.5f);
			// SetShapeQuad has already recalculated the bounds.
			m_mesh.RecalculateBounds();
		}

		public void AddOffset(Vector3 offset)
		{
			//adjusting angles
			for (int i = 0; i < 4; i++)
			{
				m_vertices[i] += offset;
			}

			//updating quadrilateral geometry
			m_mesh.vertices = m_vertices;
			m_mesh.RecalculateBounds();
		}

		/// <summary>
		/// Sets the shape to a rhomboid.
		/// </summary>
		/// <param name="topSize">Top size of the rhomboid.</param>
		/// <param name="sideSize">Side size of the rhomboid.</param>
		/// <param name="step">Step of the rhomboid.</param>
		public void SetShapeRhomboid(float topSize, float sideSize, float step)
		{
			//adjusting angles
			m_vertices[0] = new Vector3(-sideSize * 0.5f, topSize * 0.5f, 0);
			// The left edge is lowered and the right edge raised by step / 2, which slants both
			// horizontal edges by the same amount.
			m_vertices[1] = new Vector3(-sideSize * 0.5f, -(topSize - step) * 0.5f, 0);
			m_vertices[2] = new Vector3(sideSize * 0.5f, (topSize - step) * 0.5f, 0);
			m_vertices[3] = new Vector3(sideSize * 0.5f, -topSize * 0.5f, 0);

			//updating quadrilateral geometry
			m_mesh.vertices = m_vertices;
			m_mesh.RecalculateBounds();
		}

		/// <summary>
		/// Sets the color of the quadrilateral.
		/// </summary>
		/// <param name="color">The new color of the quadrilateral.</param>
		public override void SetColor(Color color)
		{
			base.SetColor(color);

			GetComponent<Renderer>().material.color = color;
		}
	} // class Quadrilateral
}
