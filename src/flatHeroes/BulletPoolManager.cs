/*
 * Before a pooled Bullet is deactivated, runs the base step, then parks it at (1000, 1000, 0).
 */
using UnityEngine;

namespace flatHeroes
{
    public class BulletPoolManager : InstancePoolManager<Bullet>
    {
        protected override void BeforeDeactivate(Bullet obj)
        {
            base.BeforeDeactivate(obj);
            obj.transform.position = new Vector3(1000, 1000, 0);
        }
    }
}
