/*
 * Before pooled AttackRepelParticles are deactivated, runs the base step, then parks each at
 * (1000, 1000, 0).
 */
using UnityEngine;

namespace flatHeroes
{	
    public class AttackRepelParticlesPoolManager : InstancePoolManager<AttackRepelParticles>
    {
        protected override void BeforeDeactivate(AttackRepelParticles obj)
        {
            base.BeforeDeactivate(obj);
            obj.transform.position = new Vector3(1000, 1000, 0);
        }
    }
}
