/*
 * A contour with no shape vertices whose GenerateVertices fills every requested vertex with the
 * origin, rebuilding only when the requested count changes.
 */
using UnityEngine;

namespace lemon.flat
{
	public class PointContour : Contour
	{
		public PointContour()
		{
			numShapeVertices = 0;
		}

		public override void GenerateVertices( int numVertices )
		{
			if( numRequestedVertices == numVertices )
			{
				return;
			}
			numRequestedVertices = numVertices;
			base.GenerateVertices( numVertices );

			m_vertices = new Vector3[ numVertices ];
			for( int i = 0; i < numVertices; ++i )
			{
				m_vertices[ i ] = Vector3.zero;
			}
		}
	}
}
