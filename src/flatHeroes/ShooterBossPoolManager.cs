/*
 * Pools ShooterBoss objects: returned ones are moved to (1000, 1000, 0) without changing parent,
 * reused ones are reset, and Update steps every active boss once per frame.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
    public class ShooterBossPoolManager : InstancePoolManager<ShooterBoss>
    {
        protected override void BeforeDeactivate(ShooterBoss obj)
        {
            base.BeforeDeactivate(obj);
            obj.gameObject.transform.position = new Vector3(1000, 1000, 0);
        }

        public void Update()
        {
            // Called before the loop so the loop walks the list after removals.
            RemoveInstancesToRemove();
        
	        for (int i = 0; i < m_instancesActive.Count; i++)
                m_instancesActive[i].DoUpdate();
        }
        
        protected override void BeforeActivate(ShooterBoss obj)
        {
            obj.Reset();
        }
    }
}
