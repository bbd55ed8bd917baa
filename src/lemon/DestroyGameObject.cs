/*
 * Destroys one GameObject, given to the constructor or to Set, on its first step and returns
 * Stopped right away.
 */
using UnityEngine;

namespace lemon
{
	public class DestroyGameObject : Action {

        private GameObject m_target;

        public DestroyGameObject(GameObject target)
        {
            Set(target);
        }

        public void Set(GameObject target)
        {
            m_target = target;
        }
		
		protected override ActionStatus Step ()
		{
            GameObject.Destroy(m_target);

			return ActionStatus.Stopped;
		}
	}

}
