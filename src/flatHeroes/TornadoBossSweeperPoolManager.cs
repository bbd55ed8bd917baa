/*
 * Pools TornadoBossSweeper objects: returned ones are moved to (1000, 1000, 0) with their parent
 * unchanged, reused ones are reset, and Update steps each active sweeper every frame.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
    public class TornadoBossSweeperPoolManager : InstancePoolManager<TornadoBossSweeper>
    {
        protected override void BeforeDeactivate(TornadoBossSweeper obj)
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
        
        protected override void BeforeActivate(TornadoBossSweeper obj)
        {
            obj.Reset();
        }
    }
}
