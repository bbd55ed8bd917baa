/*
 * Turns an explosion into an expanding wave. When started, it stops every piece. It then schedules
 * each piece's outward velocity and spin after a delay equal to the piece's distance from the
 * origin divided by the expansion speed, and runs those delayed children in parallel.
 */
using UnityEngine;

namespace lemon
{
    public class ChunksImplodeAction : ActionParallelList
    {
	    public ChunksImplodeAction(lemon.MeshSplitter splitter, Vector3 origin, float power, float expansionSpeed)
	    {
		    m_splitter = splitter;
		    Set(origin, power, expansionSpeed);
	    }
	
	    public void Set(Vector3 origin, float power, float expansionSpeed)
	    {
		    m_origin = origin;
		    m_power = power;
		    m_expansionSpeed = expansionSpeed;
	    }

        protected override void OnStart()
        {
            float randomRange = 0.5f;

            // All pieces are stilled first so that none drifts before its delayed launch.
            for(int i = 0; i < m_splitter.numPieces; ++i)
            {
                Rigidbody rb = m_splitter.pieces[i].GetComponent<Rigidbody>();
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
            }

            for (int i = 0; i < m_splitter.numPieces; ++i)
            {
                Vector3 direction = m_splitter.pieces[i].transform.position - m_origin;
                // Distance is taken before normalizing. A jitter of ±0.5 per axis then bends each
                // launch direction.
                float distance = direction.magnitude;
                direction.Normalize();
                direction = direction + new Vector3(Random.Range(-randomRange, randomRange), Random.Range(-randomRange, randomRange), Random.Range(-randomRange, randomRange));

                Rigidbody body = m_splitter.pieces[i].GetComponent<Rigidbody>();
                SetVelocityAction setVelocity = new SetVelocityAction(body, direction * m_power);
                SetAngularVelocityAction setAngularVelocity = new SetAngularVelocityAction(body, new Vector3(0, 0, Random.Range(-randomRange, randomRange) * direction.sqrMagnitude * m_power * m_power));

                // For example, a piece 3 units out with an expansion speed of 6 starts moving
                // after 0.5 s.
                float time = distance / m_expansionSpeed;

                Add(new DelayedAction(setVelocity, time));
                Add(new DelayedAction(setAngularVelocity, time));
            }
            // Called after the children are added, so the parallel list starts them too.
            base.OnStart();
        }

        private lemon.MeshSplitter m_splitter;
        private Vector3 m_origin;
        private float m_power;
        private float m_expansionSpeed;
    }
}
