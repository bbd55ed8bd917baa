/*
 * Draws a rectangle as a four-vertex mesh whose corners come from the four edge fields, which hold
 * local coordinates. A change reaches the mesh only through SetEdge or UpdateVertices, so setting
 * the fields directly must be followed by an UpdateVertices call. MoveEdgeInterpolation and
 * SetEdgeAction wrap SetEdge as an animated action and a one-step action.
 */
using UnityEngine;

namespace lemon.flat
{
	/// <summary>
	/// Axis-aligned rectangle given by the local coordinates of its four edges; edges can be set
	/// and animated one at a time.
	/// </summary>
	public class Rectangle : LemonObject
	{
		public float leftPos = -0.5f;
		public float rightPos = 0.5f;
		public float topPos = 0.5f;
		public float downPos = -0.5f;
		Mesh m_mesh;
		Vector3[] m_vertices = new Vector3[4];

		public static Rectangle GenerateObject()
		{
			GameObject go = new GameObject("Rectangle");
			// The MeshFilter is added before Init because Init reads it.
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			Rectangle rectangle = go.AddComponent<Rectangle>();
			rectangle.Init();
			return rectangle;
		}

		public void Init()
		{
			// m_mesh doubles as the initialized flag. It is set before UpdateVertices runs, so the
			// Init call inside UpdateVertices returns at once instead of recursing.
			if (m_mesh != null)
				return;
			m_mesh = GetComponent<MeshFilter>().mesh;
			m_mesh.Clear();
			UpdateVertices();
			// Vertices go top-left, top-right, bottom-right, bottom-left. Both triangles wind
			// clockwise as seen from -z, which is the side the back-pointing normals face.
			m_mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
			m_mesh.uv = new Vector2[] { new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0) };
			m_mesh.normals = new Vector3[] { Vector3.back, Vector3.back, Vector3.back, Vector3.back };
		}

		public void UpdateVertices()
		{
			// Makes sure the mesh exists when UpdateVertices is called before Init.
			Init();
			m_vertices[0] = new Vector3(leftPos, topPos, 0);
			m_vertices[1] = new Vector3(rightPos, topPos, 0);
			m_vertices[2] = new Vector3(rightPos, downPos, 0);
			m_vertices[3] = new Vector3(leftPos, downPos, 0);
			m_mesh.vertices = m_vertices;
			// Bounds follow the new corners so that culling matches the resized rectangle.
			m_mesh.RecalculateBounds();
		}

		public float GetEdge(Direction edge)
		{
			switch (edge)
			{
				case Direction.North: return topPos;
				case Direction.South: return downPos;
				case Direction.West: return leftPos;
				// Any direction other than North, South and West reads the right edge; SetEdge
				// writes it the same way.
				default: return rightPos;
			}
		}

		public void SetEdge(Direction edge, float value)
		{
			switch (edge)
			{
				case Direction.North: topPos = value; break;
				case Direction.South: downPos = value; break;
				case Direction.West: leftPos = value; break;
				default: rightPos = value; break;
			}
			// Example: SetEdge(North, 2) with the bottom at -0.5 makes the rectangle 2.5 tall.
			UpdateVertices();
		}

		public Action GenerateMoveEdge(Direction edge, float end, float time, Ease ease)
		{
			return new MoveEdgeInterpolation(this, edge, end, time, ease);
		}

		public Action MoveDown(float end, float time, Ease ease)
		{
			return GenerateMoveEdge(Direction.South, end, time, ease);
		}

		public class MoveEdgeInterpolation : FloatInterpolation
		{
			Rectangle m_target;
			Direction m_edge;

			/// <summary>
			/// The base start is the edge at construction, but OnStart replaces it, so the move
			/// always begins from wherever the edge is when the action starts.
			/// </summary>
			public MoveEdgeInterpolation(Rectangle target, Direction edge, float end, float time, Ease ease) : base(target.GetEdge(edge), end, time, ease)
			{
				m_target = target;
				m_edge = edge;
			}

			protected override void OnStart()
			{
				m_start = m_target.GetEdge(m_edge);
				base.OnStart();
			}

			protected override ActionStatus Step()
			{
				ActionStatus status = base.Step();
				// Writing through SetEdge rebuilds the mesh on every step.
				m_target.SetEdge(m_edge, val);
				return status;
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				// Ends exactly on m_end.
				m_target.SetEdge(m_edge, m_end);
			}
		}

		public class SetEdgeAction : Action
		{
			Rectangle m_target;
			Direction m_edge;
			float m_value;

			public SetEdgeAction(Rectangle target, Direction edge, float value)
			{
				m_target = target;
				m_edge = edge;
				m_value = value;
			}

			public void Set(float value)
			{
				// This changes only the value a later Step writes; a Step that has already run is
				// not redone.
				m_value = value;
			}

			protected override ActionStatus Step()
			{
				m_target.SetEdge(m_edge, m_value);
				return ActionStatus.Stopped;
			}
		}
	}
}
