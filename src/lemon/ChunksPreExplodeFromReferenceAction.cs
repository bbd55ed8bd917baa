/*
 * In one Step, drives every splitter piece toward the reference transform's current position with
 * the given power and per-piece jitter of ±0.5, then returns Stopped.
 */
using UnityEngine;

namespace lemon
{
    public class ChunksPreExplodeFromReferenceAction : Action
    {
        public ChunksPreExplodeFromReferenceAction(lemon.MeshSplitter splitter, Transform reference, float power)
        {
            m_splitter = splitter;
            this.reference = reference;
            this.power = power;
        }

        protected override ActionStatus Step()
        {
            m_splitter.PreExplodeOrigin(reference.position, power, 0.5f);
            return ActionStatus.Stopped;
        }

        private lemon.MeshSplitter m_splitter;
        public Transform reference;
        public float power;
    }
}
