/*
 * Describes a rectangle by four local corner points, by default a unit square centred on the
 * origin, and turns it into a contour. GenerateVertices maps the corners into world space and
 * passes the edges to the base segment helpers in the order left-up, right-up, right-down,
 * left-down. Assigning quadVertices or calling SetSize marks the shape for rebuilding.
 */
using UnityEngine;

namespace lemon.flat
{
	[System.Serializable]
	public class QuadContour : Contour
	{
		/// <summary>
		/// Indices into m_quadVertices; the order must match the constructor and SetSize.
		/// </summary>
		public enum Vertex
		{
			LeftUp,
			RightUp,
			LeftDown,
			RightDown
		}
		private Vector3[] m_quadVertices = new Vector3[4];
		public Vector3[] quadVertices
		{
			get{ return m_quadVertices; }
			set
			{
				m_quadVertices = value;
				m_needToUpdate = true;
			}
		}

		public QuadContour()
		{
			numShapeVertices = 4;
			m_needToUpdate = true;
			float width = 0.5f;
			float height = 0.5f;
			m_quadVertices[ 0 ] = new Vector3( -width, height );
			m_quadVertices[ 1 ] = new Vector3( width, height );
			m_quadVertices[ 2 ] = new Vector3( -width, -height );
			m_quadVertices[ 3 ] = new Vector3( width, -height );
		}

		public void SetSize( float width, float height )
		{
			m_needToUpdate = true;
			float hW = 0.5f * width;
			float hH = 0.5f * height;
			// These points pass through TransformPoint in GenerateVertices.
			m_quadVertices[ 0 ] = new Vector3( -hW, hH );
			m_quadVertices[ 1 ] = new Vector3( hW, hH );
			m_quadVertices[ 2 ] = new Vector3( -hW, -hH );
			m_quadVertices[ 3 ] = new Vector3( hW, -hH );
		}

		public override void GenerateVertices( int numVertices )
		{
			// A rebuild is skipped only when the count is unchanged, nothing is marked for update
			// and the transform has not changed; a new count reallocates the vertex array first.
			if( numRequestedVertices == numVertices )
			{
				if( ! m_needToUpdate && ! transform.hasChanged )
				{

					return;

				}
			}
			else
			{
				numRequestedVertices = numVertices;
				m_vertices = new Vector3[ numRequestedVertices ];
			}

			base.GenerateVertices( numVertices );
			Vector3 leftUp = transform.TransformPoint( m_quadVertices[ (int)Vertex.LeftUp ] );
			Vector3 rightUp = transform.TransformPoint( m_quadVertices[ (int)Vertex.RightUp ] );
			Vector3 leftDown = transform.TransformPoint( m_quadVertices[ (int)Vertex.LeftDown ] );
			Vector3 rightDown = transform.TransformPoint( m_quadVertices[ (int)Vertex.RightDown ] );


			SetFirstVertex( leftUp );
			AddUniformSegment( leftUp, rightUp );
			AddUniformSegment( rightUp, rightDown );
			AddUniformSegment( rightDown, leftDown );
			AddLastUniformSegment( leftDown );
		}
	}
}
