/*
 * Parallel action that, on start, gives each splitter piece a delayed push away from the origin, a
 * delayed spin about z and a delayed shrink to 0.01 scale. Delays grow with a piece's index
 * distance from the piece nearest the origin, so pieces break off in a wave. Set can change the
 * settings before start.
 */
using UnityEngine;

namespace lemon
{
	public class TrailTailExplosion : ActionParallelList {

		private TriangleSplitter m_splitter;
		private Vector3 m_origin;
		private float m_power;
		private float m_expansionTime;
		private Ease m_expansionEase;
		private float m_scaleMinTime;
		private float m_scaleMaxTime;
		private Ease m_scaleEase;

		public TrailTailExplosion(TriangleSplitter splitter, Vector3 origin, float power, float expansionTime, Ease expansionEase, float scaleMinTime, float scaleMaxTime, Ease scaleEase)
		{
			m_splitter = splitter;
			Set(origin, power, expansionTime, expansionEase, scaleMinTime, scaleMaxTime, scaleEase);
		}

		public void Set(Vector3 origin, float power, float expansionSpeed, Ease expansionEase, float scaleMinTime, float scaleMaxTime, Ease scaleEase)
		{
			m_origin = origin;
			m_power = power;
			m_expansionTime = expansionSpeed;
			m_expansionEase = expansionEase;
			m_scaleMinTime = scaleMinTime;
			m_scaleMaxTime = scaleMaxTime;
			m_scaleEase = scaleEase;
		}

		protected override void OnStart()
		{
			// The local power of 0.5 is the random jitter range; m_power sets the speed.
			float power = 0.5f;

			// Find the piece closest to the origin
			int closestPieceIx = -1;
			float minSqrMag = float.PositiveInfinity;
			for (int p = 0; p < m_splitter.numPieces; ++p)
			{
				float curSqrMag = (m_splitter.pieces[p].transform.position - m_origin).sqrMagnitude;;
				
				if (curSqrMag < minSqrMag)
				{
					closestPieceIx = p;
					minSqrMag = curSqrMag;
				}
			}

			// Velocity
			for (int p = 0; p < m_splitter.numPieces; ++p)
			{
				Vector3 dir = m_splitter.pieces[p].transform.position - m_origin;
				dir.Normalize();
				// Jitter of up to 0.5 either way per axis is added after normalizing, so both
				// direction and length vary per piece.
				dir += new Vector3(Random.Range(-power, power), Random.Range(-power, power), Random.Range(-power, power));

				// The offset counts indices, not distance. With 11 pieces and piece 5 closest,
				// piece 0 has offset 5, so its ease input is 5 / 10 * m_expansionTime.
				float pieceOffset = Mathf.Abs(p - closestPieceIx);

				Rigidbody rb = m_splitter.pieces[p].GetComponent<Rigidbody>();

				// Velocity
				SetVelocityAction setVelocity = new SetVelocityAction(rb, dir * m_power);
				
				// Angular velocity
				SetAngularVelocityAction setAngularVelocity = new SetAngularVelocityAction(
					rb, new Vector3(0, 0, Random.Range(-power, power) * dir.sqrMagnitude * m_power * m_power));
				
				// Delay
				float delay = Easings.InterpolateEase(m_expansionEase, pieceOffset / (m_splitter.numPieces - 1) * m_expansionTime);

				// Velocity is dir * m_power. Spin speed scales with dir's squared length and with
				// m_power squared.
				Add(new DelayedAction(setVelocity, delay));
				Add(new DelayedAction(setAngularVelocity, delay));
			}

			// Scales
			for (int p = 0; p < m_splitter.numPieces; ++p)
			{
				float pieceOffset = Mathf.Abs(p - closestPieceIx);

				// Each piece shrinks over a random time between the min and max, starting after
				// the same delay as its push.
				ScaleInterpolation scaleAnim = new ScaleInterpolation(
					m_splitter.pieces[p].transform, Vector3.one * 0.01f, Random.Range(m_scaleMinTime, m_scaleMaxTime), m_scaleEase);

				float delay = Easings.InterpolateEase(m_expansionEase, pieceOffset / (m_splitter.numPieces - 1) * m_expansionTime);

				Add(new DelayedAction(scaleAnim, delay));
			}
			
			base.OnStart();
		}
	}
}
