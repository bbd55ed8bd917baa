/*
 * Builds and animates a single-triangle mesh with its apex at (0, topPos), its base at downPos,
 * and a base width derived from overture and the height. Actions and callers write the public edge
 * fields, and Update rebuilds the vertices when they differ from the previous frame's values.
 * Init, which Awake runs, must come before MoveTop, MoveDown or the vertices setter, since those
 * use the mesh and interpolations it creates.
 */
using lemon;
using UnityEngine;
using flatHeroes;

namespace lemon
{
	public class Triangle : LemonObject
	{
		public Renderer renderer;

		public float topPos = 0.1f;
		public float downPos = -0.1f;
		public float overture = 90f;
		/// <summary>
		/// Starts at PI rather than the default overture, so the first Update sees a difference and
		/// rebuilds.
		/// </summary>
		float m_previousOverture = Mathf.PI;
		float m_previousTopPos = 0.1f;
		float m_previousDownPos = -0.1f;
		Mesh m_mesh;
		Vector3[] m_vertices;
		InterpolateEdgeAction m_topPositionInterpolation;
		InterpolateEdgeAction m_downPositionInterpolation;

		public Vector3[] vertices
		{
			get
			{
				return m_vertices;
			}
			set
			{
				m_vertices = value;
				m_mesh.vertices = m_vertices;
			}
		}

		public void Awake()
		{
			Init ();
		}

		public virtual void Init()
		{
			InitMesh ();
			InitAnimations ();
		}
		public static Triangle GenerateGameObject()
		{
			return Instantiate(GamePrefabs.Get().triangle);
		}

		void InitMesh()
		{
			renderer = GetComponent<Renderer> ();
			m_mesh = (GetComponent (typeof(MeshFilter)) as MeshFilter).mesh;
			m_mesh.Clear ();
			m_vertices = new Vector3[3];
			// Vertices are filled before the index list is assigned, because the mesh rejects
			// indices past its current vertex count.
			UpdateVertices ();
			// Right, left, apex: clockwise to a camera looking along +z, which is the winding
			// Unity draws as the front face.
			m_mesh.triangles = new int[]{ 
				2, 1, 0
			};

			// Create the Vector2 array for the uvs of the vertices
			Vector2[] uvs = new Vector2[m_mesh.vertices.Length];
			for (int i = 0; i < uvs.Length; i++)
				uvs [i] = new Vector2(m_vertices[i].x + 0.5f, m_vertices[i].y);
			m_mesh.uv = uvs;

			m_mesh.RecalculateBounds ();
			m_mesh.RecalculateNormals ();
		}

		void InitAnimations()
		{
			// Created once and reused: MoveTop and MoveDown re-arm these same objects, so a new
			// move replaces the pending one instead of adding another.
			m_topPositionInterpolation = new InterpolateEdgeAction(this, Vertical.Top, 0f, 0.5f, 0.5f, Ease.OutSin);
			m_downPositionInterpolation = new InterpolateEdgeAction(this, Vertical.Down, 0f, 0.5f, 0.5f, Ease.OutSin);
		}
		public Action MoveTop(float goal, float time, Ease style = Ease.Linear)
		{
			m_topPositionInterpolation.Set (topPos, goal, time, style);
			return m_topPositionInterpolation;
		}

		public Action MoveDown(float goal, float time, Ease style)
		{
			m_downPositionInterpolation.Set (downPos, goal, time, style);
			return m_downPositionInterpolation;
		}

		public void UpdateVertices()
		{			
			// This is the half-width of the base. With overture 90, topPos 0.1 and downPos -0.1,
			// Atan(45) ≈ 1.549 times 0.2 gives about 0.31.
			float displacement = Mathf.Atan(overture*0.5f)*(topPos-downPos);

			m_vertices[0] = new Vector3(0f, topPos, 0f);
			m_vertices[1] = new Vector3(-displacement, downPos, 0f);
			m_vertices[2] = new Vector3(displacement, downPos, 0f);
			m_mesh.vertices = m_vertices;
		}

		void Update()
		{
			// Edge or overture changes made by an action or in the inspector are picked up here
			// once per frame.
			if (m_previousOverture != overture ||  m_previousDownPos != downPos
				|| topPos != m_previousTopPos)
				UpdateVertices ();
			
			m_previousDownPos = downPos;
			m_previousTopPos = topPos;
			m_previousOverture = overture;
		}

		public override void SetColor(Color color)
		{
			renderer.material.color = color;
		}

		public class SetEdgeAction : Action
		{
			private Triangle m_target;
			private Vertical m_vertical;
			private float m_val;

			public SetEdgeAction(Triangle target, Vertical vertical, float val)
			{
				m_target = target;
				m_vertical = vertical;
				m_val = val;
			}

			protected override ActionStatus Step()
			{
				if (m_vertical == Vertical.Down)
					m_target.downPos = m_val;
				else
					m_target.topPos = m_val;
				// Writes the edge once and reports Stopped, so it finishes in a single step.
				return ActionStatus.Stopped;
			}
		}

		public class InterpolateEdgeAction : FloatInterpolation
		{
			private Triangle m_target;
			private Vertical m_vertical;
			private bool m_takeCurrentValueAsStart;

			public InterpolateEdgeAction(Triangle target, Vertical vertical, float end, float time, Ease style)
				: base(0, end, time, style)
			{
				// The start is unknown here; OnStart reads the edge's current height when the
				// action begins.
				m_takeCurrentValueAsStart = true;
				m_target = target;
				m_vertical = vertical;
			}

			public InterpolateEdgeAction(Triangle target, Vertical vertical, float start, float end, float time, Ease style = Ease.Linear)
				:base(start, end, time, style)
			{
				m_takeCurrentValueAsStart = false;
				m_target = target;
				m_vertical = vertical;
			}

			protected override void OnStart()
			{
				if (m_takeCurrentValueAsStart)
				{
					m_start = m_vertical == Vertical.Down ? m_target.downPos : m_target.topPos;
				}
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				if (m_vertical == Vertical.Down)
					m_target.downPos = val;
				else
					m_target.topPos = val;
			}

			protected override ActionStatus Step()
			{
				// The base step advances val first, then the edge is updated so Update sees the
				// new height.
				ActionStatus ret = base.Step();
				if (m_vertical == Vertical.Down)
					m_target.downPos = val;
				else
					m_target.topPos = val;
				return ret;
			}
		}
	}
}
