using UnityEngine;

namespace lemon.flat
{
	/// <summary>
	/// Basic implementation of Contour that forms a Quad.
	/// </summary>
	[System.Serializable]
	public class QuadrilateralContour : Contour
	{
		[SerializeField]
		private float m_size = 1.0f;

		[SerializeField]
		private float m_rectangleFactor = 1.0f;

		public QuadrilateralContour()
			: base()
		{
			numShapeVertices = 4;
		}

		/// <summary>
		/// Gets or sets the size of the quad.
		/// </summary>
		/// <value>The size of the square.</value>
		public float size
		{
			get
			{
				return m_size;
			}
			set
			{
				// The quad is always square; rectangleFactor does not enter vertex generation.
				SetNeedToUpdate(m_size != value);
				m_size = value;
			}
		}

		/// <summary>
		/// Gets or sets the rectangle factor.
		/// </summary>
		/// <value>The rectangle factor.</value>
		public float rectangleFactor
		{
			get
			{
				return m_rectangleFactor;
			}
			set
			{
				SetNeedToUpdate(m_rectangleFactor != value);
				m_rectangleFactor = value;
			}
		}

		/// <summary>
		/// Generates the contour vertices:
		/// </summary>
		/// <param name="numVertices">Number of vertices.</param>
		public override void GenerateVertices(int numVertices)
		{
			// Same caching rule as the rounded contour: reallocate on a count change, otherwise
			// skip unless dirty or the transform moved.
			if (numRequestedVertices != numVertices)
			{
				numRequestedVertices = numVertices;
				m_vertices = new Vector3[numRequestedVertices];
			}
			else
			{
				if (!m_needToUpdate && !transform.hasChanged)
				{//in case that was not modify
					return;
				}
			}

			base.GenerateVertices(numVertices);

			float halfSize = size * 0.5f;

			//Get the corners:
			Vector3 topLeft = transform.TransformPoint(new Vector3(-halfSize, halfSize));
			Vector3 topRight = transform.TransformPoint(new Vector3(halfSize, halfSize));
			Vector3 downLeft = transform.TransformPoint(new Vector3(-halfSize, -halfSize));
			Vector3 downRight = transform.TransformPoint(new Vector3(halfSize, -halfSize));

			SetFirstVertex(topLeft);

			// Corners are walked clockwise from top-left, and AddLastUniformSegment closes the
			// contour back to it.
			AddUniformSegment(topLeft, topRight);

			AddUniformSegment(topRight, downRight);

			AddUniformSegment(downRight, downLeft);

			AddLastUniformSegment(downLeft);
		}
	}
}
