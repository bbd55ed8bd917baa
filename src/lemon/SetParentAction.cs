/*
 * Reparents a Transform on its first step and stops. Set changes the parent used, and assigning
 * Transform.parent keeps the object's world position.
 */
using UnityEngine;

namespace lemon
{

    public class SetParentAction : Action
    {
        private Transform m_target;
        private Transform m_parent;

        public SetParentAction(Transform target, Transform parent)
        {
            m_target = target;
            m_parent = parent;
        }

        public void Set(Transform parent)
        {
            m_parent = parent;
        }

        protected override ActionStatus Step()
        {
            m_target.parent = m_parent;
            return ActionStatus.Stopped;
        }
    }

}
