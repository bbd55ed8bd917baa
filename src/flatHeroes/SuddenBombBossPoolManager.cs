/*
 * Pools SuddenBombBoss objects; each new instance starts its ParallelLoad coroutine, returned ones
 * are parked at (1000, 1000, 0) under the pool, reused ones are reset, and Update steps the active
 * ones.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
    public class SuddenBombBossPoolManager : InstancePoolManager<SuddenBombBoss>
    {
        protected override void BeforeDeactivate(SuddenBombBoss obj)
        {
            base.BeforeDeactivate(obj);
            obj.gameObject.transform.position = new Vector3(1000, 1000, 0);
            obj.gameObject.transform.parent = this.transform;
        }

        protected override void InitObject(SuddenBombBoss newObject)
        {
            base.InitObject(newObject);
            // The coroutine runs on this pool's component, so loading spreads over frames and
            // depends on the pool staying active.
            this.StartCoroutine(newObject.ParallelLoad());
        }

        public void Update()
        {
            // Called before the loop so the loop walks the list after removals.
            RemoveInstancesToRemove();
        
	        for (int i = 0; i < m_instancesActive.Count; i++)
                m_instancesActive[i].DoUpdate();
        }
        
        protected override void BeforeActivate(SuddenBombBoss obj)
        {
            obj.Reset();
        }
    }
}
