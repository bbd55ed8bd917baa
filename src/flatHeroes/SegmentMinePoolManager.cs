/*
 * Pools SegmentMine objects: returned ones are moved to (1000, 1000, 0) under the pool, reused
 * ones are reset, and Update steps each active one every frame.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
    public class SegmentMinePoolManager : InstancePoolManager<SegmentMine>
    {
        protected override void BeforeDeactivate(SegmentMine obj)
        {
            base.BeforeDeactivate(obj);
            obj.gameObject.transform.position = new Vector3(1000, 1000, 0);
            obj.gameObject.transform.parent = this.transform;
        }

        public void Update()
        {
            // Runs before the loop, so anything it takes out of m_instancesActive is not stepped
            // this frame.
            RemoveInstancesToRemove();
        
	        for (int i = 0; i < m_instancesActive.Count; i++)
                m_instancesActive[i].DoUpdate();
        }
        
        protected override void BeforeActivate(SegmentMine obj)
        {
            obj.Reset();
        }
    }
}
