/*
 * Pools Stretcher objects: returned ones are moved to (1000, 1000, 0) and reparented under the
 * pool, reused ones are reset, and Update steps each active one every frame.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
    public class StretcherPoolManager : InstancePoolManager<Stretcher>
    {
        protected override void BeforeDeactivate(Stretcher obj)
        {
            base.BeforeDeactivate(obj);
            obj.gameObject.transform.position = new Vector3(1000, 1000, 0);
            obj.gameObject.transform.parent = this.transform;
        }

        public void Update()
        {
            // Called before the loop so the loop walks the list after removals.
            RemoveInstancesToRemove();
        
	        for (int i = 0; i < m_instancesActive.Count; i++)
                m_instancesActive[i].DoUpdate();
        }
        
        protected override void BeforeActivate(Stretcher obj)
        {
            obj.Reset();
        }
    }
}
