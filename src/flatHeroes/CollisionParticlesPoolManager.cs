/*
 * Before pooled CollisionParticles are deactivated, runs the base step, then parks each at (1000,
 * 1000, 0).
 */
using UnityEngine;

namespace flatHeroes
{
	public class CollisionParticlesPoolManager : InstancePoolManager<CollisionParticles>
	{		
		protected override void BeforeDeactivate(CollisionParticles obj)
		{
            base.BeforeDeactivate(obj);
			obj.transform.position = new Vector3(1000, 1000, 0);
		}
	}
}
