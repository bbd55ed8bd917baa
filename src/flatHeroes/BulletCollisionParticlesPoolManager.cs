/*
 * Before pooled BulletCollisionParticles are deactivated, runs the base step, then parks each at
 * (1000, 1000, 0).
 */
using UnityEngine;

namespace flatHeroes
{	
    public class BulletCollisionParticlesPoolManager : InstancePoolManager<BulletCollisionParticles>
    {
        protected override void BeforeDeactivate(BulletCollisionParticles obj)
        {
            base.BeforeDeactivate(obj);
            obj.transform.position = new Vector3(1000, 1000, 0);
        }
    }
}
