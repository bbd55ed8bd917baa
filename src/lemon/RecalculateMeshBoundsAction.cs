/*
 * Recomputes a mesh's bounds from its vertices with Mesh.RecalculateBounds in a single Step, then
 * reports Stopped.
 */
using UnityEngine;

namespace lemon
{
    /// Пересчитает границы меша
    public class RecalculateMeshBoundsAction : Action
    {
        public Mesh target;

        public RecalculateMeshBoundsAction(Mesh target)
        {
            this.target = target;
        }

        protected override ActionStatus Step()
        {
            target.RecalculateBounds();
            return ActionStatus.Stopped;
        }
    }
}
