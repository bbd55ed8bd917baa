/*
 * Collects GameObjects and destroys all of them in a single step.
 */
using UnityEngine;

using System.Collections.Generic;

namespace lemon
{
	public class DestroyBunchOfGameObjects : Action {

        private List<GameObject> m_objects;

        public DestroyBunchOfGameObjects()
        {
            m_objects = new List<GameObject>();
        }

        public void Add(GameObject objectToDestroy)
        {
            m_objects.Add(objectToDestroy);
        }

		/// <summary>
		/// Destroys every collected object and returns Stopped at once. OnFinish empties the list,
		/// so objects must be added again before another run.
		/// </summary>
		protected override ActionStatus Step ()
		{
            for(int i = 0; i < m_objects.Count; i++)
            {
                GameObject.Destroy(m_objects[i]);
            }

			return ActionStatus.Stopped;
		}

        protected override void OnFinish()
        {
            m_objects.Clear();
        }
	}

}
