/*
 * Builds one flat mesh of seven vertices shaped as an upward arrow, and rebuilds those vertices
 * whenever height, topPos or downPos is set. Until GenerateObject attaches the mesh, the setters
 * only store their values.
 */
using UnityEngine;

namespace lemon.flat.ui
{
	/// <summary>
	/// Upward arrow in one mesh: a triangular head of the given height sitting on topPos, and a
	/// shaft from downPos up to topPos.
	/// </summary>
	public class Arrow : LemonObject
	{
		float m_height = 0.5f;
		float m_topPos = 0f;
		float m_downPos = -0.5f;
		public float shaftWidthFactor = 0.4f;
		Mesh m_mesh;

		public float height { get { return m_height; } set { m_height = value; UpdateVertices(); } }
		public float topPos { get { return m_topPos; } set { m_topPos = value; UpdateVertices(); } }
		public float downPos { get { return m_downPos; } set { m_downPos = value; UpdateVertices(); } }

		public static Arrow GenerateObject()
		{
			GameObject go = new GameObject("Arrow");
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			Arrow arrow = go.AddComponent<Arrow>();
			arrow.m_mesh = go.GetComponent<MeshFilter>().mesh;
			arrow.m_mesh.Clear();
			arrow.UpdateVertices();
			// Triangle 0-1-2 is the head; 3-4-5 and 3-5-6 split the shaft rectangle.
			arrow.m_mesh.triangles = new int[] { 0, 1, 2, 3, 4, 5, 3, 5, 6 };
			return arrow;
		}

		void UpdateVertices()
		{
			if (m_mesh == null)
				return;
			// The head's half-width equals its height. With the defaults (height 0.5, factor 0.4),
			// the tip is at 0.5, the head base spans -0.5..0.5 at y 0, and the shaft is 0.2 wide
			// down to -0.5.
			float half = m_height;
			float shaft = m_height * shaftWidthFactor * 0.5f;
			m_mesh.vertices = new Vector3[]
			{
				new Vector3(0, m_topPos + m_height, 0), new Vector3(half, m_topPos, 0), new Vector3(-half, m_topPos, 0),
				new Vector3(-shaft, m_topPos, 0), new Vector3(shaft, m_topPos, 0), new Vector3(shaft, m_downPos, 0), new Vector3(-shaft, m_downPos, 0)
			};
			m_mesh.RecalculateNormals();
			m_mesh.RecalculateBounds();
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			GetComponent<Renderer>().material.color = color;
		}
	}
}
