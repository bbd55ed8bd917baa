/*
 * In one Step, drives every splitter piece toward an origin with ±0.5 jitter. It can then rescale
 * the pieces at random and add an extra velocity that fades with squared distance. The origin is a
 * fixed point or a transform read when Step runs, and the Set overloads re-aim an instance before
 * it runs again.
 */
using UnityEngine;

namespace lemon
{
    public class ChunksPreExplodeOriginAction : Action
    {
        public ChunksPreExplodeOriginAction(lemon.MeshSplitter splitter, Vector3 origin, float power)
        {
            m_splitter = splitter;
            Set(origin, power);
        }

        public ChunksPreExplodeOriginAction(lemon.MeshSplitter splitter, Transform originTransform, float power)
        {
            m_splitter = splitter;
            Set(originTransform, power);
        }

        public ChunksPreExplodeOriginAction(lemon.MeshSplitter splitter, Vector3 origin, float power, Vector3 extraVelocity)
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
            // Once a transform is set, it decides the origin, because the point-only Set overloads
            // leave it in place.
            if (m_originTransform != null)
            {
                m_origin = m_originTransform.transform.position;
            }

            m_splitter.PreExplodeOrigin(m_origin, m_power, 0.5f);

            if (randomSizes)
            {
                for (int i = 0; i < m_splitter.numPieces; ++i)
                {
                    GameObject piece = m_splitter.pieces[i];
                    // Scale is drawn from [0.7, 1], and drag follows it through log10(size + 10) *
                    // 5, from about 5.15 at 0.7 to about 5.21 at 1.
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
                    // dir only sets the falloff. The extra vector keeps its own direction.
                    Vector3 dir = piece.transform.position - m_origin;
                    // This runs after PreExplodeOrigin, so the added velocity stacks on that
                    // result. A piece 3 units away gets a ninth of the vector, and a piece within
                    // 1 unit gets all of it.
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
