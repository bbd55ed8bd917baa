/*
 * Pools FollowerTrailWeakPoint objects: each frame Update calls RemoveInstancesToRemove, then
 * DoUpdate on every active one in list order; activation calls Reset, and deactivation moves the
 * object to the fixed point (1000, 1000, 0).
 */
using lemon;
using UnityEngine;

namespace flatHeroes{
public class FollowerTrailWeakPointPoolManager : InstancePoolManager<FollowerTrailWeakPoint>
{
    protected override void BeforeDeactivate(FollowerTrailWeakPoint obj)
    {
        base.BeforeDeactivate(obj);

        obj.transform.position = new Vector3(1000f, 1000f, 0);
    }

    public void Update()
    {
        RemoveInstancesToRemove();

        for (int i = 0; i < m_instancesActive.Count; i++)
        {
            m_instancesActive[i].DoUpdate();
        }
    }

    protected override void BeforeActivate(FollowerTrailWeakPoint obj)
    {
        obj.Reset();
    }
}
}
