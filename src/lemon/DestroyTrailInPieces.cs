/*
 * Action list that, when started, hides the trail's renderer and adds three steps: activate the
 * splitter's parent, explode its pieces, then deactivate the parent.
 */
using UnityEngine;

namespace lemon
{
	public class DestroyTrailInPieces : ActionList
	{
		private TrailTail m_trailTail;
		private Vector3 m_splitPoint;
		private float m_destroyPower;
		private float m_destroyTime;

		private TriangleSplitter m_triangleSplitter;

		public DestroyTrailInPieces(
			TriangleSplitter triangleSplitter, TrailTail trailTail, Vector3 splitPoint, float destroyPower, float destroyTime)
		{
			m_triangleSplitter = triangleSplitter;
			m_trailTail = trailTail;
			m_splitPoint = splitPoint;
			m_destroyPower = destroyPower;
			m_destroyTime = destroyTime;
		}

		protected override void OnStart()
		{
			// The explosion is built at start rather than in the constructor, so piece positions
			// are read when the action runs. Each piece's scale-down time is drawn between 1 and
			// 1.5 s.
			TrailTailExplosion explosion = new TrailTailExplosion(m_triangleSplitter, m_splitPoint, m_destroyPower, m_destroyTime, 
			                                                      Ease.OutSin, 1, 1.5f, Ease.InCubic);
			
			Add(new ActivateGameObject(m_triangleSplitter.parent, true));
			Add(explosion);
			Add(new ActivateGameObject(m_triangleSplitter.parent, false));

			// Disable renderer
			m_trailTail.trailObj.GetComponent<Renderer>().enabled = false;

			base.OnStart();
		}
	}
}
