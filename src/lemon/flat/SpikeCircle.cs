/*
 * Generates a ring of numSegments + 1 inner/outer vertex pairs and pushes every second pair
 * outward by spikeSize to form spikes.
 */
using lemon;
using UnityEngine;

namespace lemon.flat
{
	public class SpikeCircle : Circle
	{
		public float spikeSize = 0.2f;


		public override void UpdateVertices()
		{
			Vector3[] vertices = new Vector3[(numSegments + 1) * 2];
			// Spreads the arc left after space. The angle grows before its first use, so with
			// numSegments 4 and space 0 the pairs sit at π/2, π, 3π/2, 2π and 5π/2, the last
			// meeting the first.
			float delta = (Mathf.PI * 2f - Mathf.Abs(space))/ numSegments;
			float angle = space;
			int currVertex = 0;
			bool isSpiked=false;
			for (int i = 0; i < numSegments + 1; ++i)
			{				
				angle += (delta);
				float x = Mathf.Sin (angle+angleOffset);
				float y = Mathf.Cos (angle+angleOffset);
				float finalInRadius = inRadius;
				float finalOutRadius = outRadius;
				if (isSpiked)
				{
					finalInRadius += spikeSize;
					finalOutRadius += spikeSize;
				}	


				vertices[currVertex++] = new Vector3((finalInRadius) * x, elipsoidFactor * finalInRadius * y);
				vertices[currVertex++] = new Vector3((finalOutRadius) * x, elipsoidFactor * finalOutRadius * y);
				isSpiked = !isSpiked;
			}

			m_mesh.vertices = vertices;
		}
	}
}
