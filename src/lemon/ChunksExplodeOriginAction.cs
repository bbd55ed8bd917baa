/*
 * Launches every splitter piece away from an origin in one Step, then can give the pieces random
 * sizes and add an extra velocity that fades with squared distance. The origin is either a fixed
 * point or a transform read when Step runs. The Set overloads re-aim an instance before it runs
 * again.
 */
using UnityEngine;

namespace lemon
{
    public class ChunksExplodeOriginAction : Action
    {
        public ChunksExplodeOriginAction(lemon.MeshSplitter splitter, Vector3 origin, float power)
        {
            m_splitter = splitter;
            Set(origin, power);
        }
	
	    public ChunksExplodeOriginAction(lemon.MeshSplitter splitter, Transform originTransform, float power)
	    {
		    m_splitter = splitter;
		    Set(originTransform, power);
	    }

        public ChunksExplodeOriginAction(lemon.MeshSplitter splitter, Vector3 origin, float power, Vector3 extraVelocity)
        {
            m_splitter = splitter;
            Set(origin, power, extraVelocity);
        }

	    public void Set(Vector3 origin, float power)
	    {
		    m_extraVelocity = Vector3.zero;
		    m_origin = origin;
		    m_power = power;
	    }
	
	    public void Set(Transform originTransform, float power)
	    {
		    m_extraVelocity = Vector3.zero;
		    m_originTransform = originTransform;
		    m_power = power;
	    }

        public void Set(Vector3 origin, float power, Vector3 extraVelocity)
        {
            m_extraVelocity = extraVelocity;
            m_origin = origin;
            m_power = power;
        }

	    protected override ActionStatus Step()
	    {
	        // Once Set stores a transform, it decides the origin. The point-only Set overloads do
	        // not clear it, so it keeps overriding the stored point.
	        if (m_originTransform != null)
	        {
		        m_origin = m_originTransform.transform.position;
	        }
		
		    m_splitter.ExplodeOrigin(m_origin, m_power);

	        if (randomSizes)
	        {
		        for (int i = 0; i < m_splitter.numPieces; ++i)
		        {
                    GameObject piece = m_splitter.pieces[i];
                    // Size falls in [0.7, 1], so drag stays near 5: 0.7 gives log10(10.7) * 5 ≈
                    // 5.15, and 1 gives log10(11) * 5 ≈ 5.21.
                    float size = Random.Range(0.7f, 1f);
                    piece.transform.localScale = Vector3.one * size;
                    m_splitter.rigidbodies[i].drag = Mathf.Log10(size + 10) * 5;
                }
            }
	        if (m_extraVelocity.sqrMagnitude > 0)
	        {
		        for (int i = 0; i < m_splitter.numPieces; ++i)
		        {
			        GameObject piece = m_splitter.pieces[i];
                    Vector3 dir = piece.transform.position - m_origin;
                    // This runs after ExplodeOrigin so that its velocity is not overwritten. The
                    // divisor is the squared distance with a floor of 1: a piece 2 units away gets
                    // a quarter of the vector, and anything within 1 unit gets all of it.
                    m_splitter.rigidbodies[i].velocity += m_extraVelocity / Mathf.Max(dir.sqrMagnitude, 1);
                }
            }

            return ActionStatus.Stopped;
        }
	
	    private lemon.MeshSplitter m_splitter;
	    private Vector3 m_origin;
	    private Transform m_originTransform;
	    private float m_power;
        private Vector3 m_extraVelocity;

        public bool randomSizes = false;
    }
}
