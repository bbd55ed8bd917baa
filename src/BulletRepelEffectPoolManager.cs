/*
 * Pools WaveExpansionEffect objects. InitObject makes each one grow from size zero to expandSize
 * over expandTime, then appends a RecycleAction to its expand sequence. After a 2 second delay,
 * that action hands the object back through AddInstanceToPool and returns Stopped, so it runs a
 * single time.
 */
using UnityEngine;
using lemon;

public class BulletRepelEffectPoolManager : InstancePoolManager<WaveExpansionEffect> 
{
    string m_prefabName = "circleExpansion";
    public float expandSize = 0.6f;
    public float expandTime = 0.2f;

    protected override void InitObject(WaveExpansionEffect newObject)
    {
		newObject.initialSize = 0;
		newObject.expandSize = expandSize;
		newObject.expandTime = expandTime;
        newObject.Init(m_prefabName);

        ActionParallelList expand = newObject.Expand(Vector3.zero) as ActionParallelList;

        RecycleAction recycle = new RecycleAction(newObject, this);
        recycle.SetDelay(2f);
        expand.Add(recycle);
    }

    public class RecycleAction : Action
    {
        BulletRepelEffectPoolManager m_pool;
        WaveExpansionEffect m_obj;
        public RecycleAction(WaveExpansionEffect obj, BulletRepelEffectPoolManager pool)
        {
            m_pool = pool;
            m_obj = obj;
        }

        protected override ActionStatus Step()
        {
            m_pool.AddInstanceToPool(m_obj);
            return ActionStatus.Stopped;
        }
    }
}
