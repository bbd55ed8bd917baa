/*
 * Pools Shooter objects: returned ones are reparented under the pool and moved to (1000, 1000, 0),
 * reused ones are reset, and Update steps each active one every frame.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
    public class ShooterPoolManager : InstancePoolManager<Shooter>
    {
        protected override void BeforeDeactivate(Shooter obj)
        {
            base.BeforeDeactivate(obj);
            obj.gameObject.transform.parent    = this.transform;
            obj.gameObject.transform.position = new Vector3(1000, 1000, 0);
        }

        public void Update()
        {
            // Called before the loop so the loop walks the list after removals.
            RemoveInstancesToRemove();
        
	        for (int i = 0; i < m_instancesActive.Count; i++)
                m_instancesActive[i].DoUpdate();
        }
        
        protected override void BeforeActivate(Shooter obj)
        {
            obj.Reset();
        }
    }
}
