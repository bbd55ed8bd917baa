/*
 * Pools TriBeamer objects: returned ones are moved to (1000, 1000, 0) and reparented under the
 * pool, reused ones are reset, and Update steps every active beamer once per frame.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
    public class TriBeamerPoolManager : InstancePoolManager<TriBeamer>
    {
        protected override void BeforeDeactivate(TriBeamer obj)
        {
            base.BeforeDeactivate(obj);
            obj.gameObject.transform.position = new Vector3(1000, 1000, 0);
            obj.gameObject.transform.parent   = this.transform;
        }

        public void Update()
        {
            // Called before the loop so the loop walks the list after removals.
            RemoveInstancesToRemove();
        
	        for (int i = 0; i < m_instancesActive.Count; i++)
                m_instancesActive[i].DoUpdate();
        }
        
        protected override void BeforeActivate(TriBeamer obj)
        {
            obj.Reset();
        }
    }
}
