/*
 * Pool of ExplosionParticles that moves each one to a fixed position before deactivating it.
 */
using UnityEngine;

namespace flatHeroes
{
public class ExplosionParticlesPoolManager : InstancePoolManager<ExplosionParticles>
{
	protected override void BeforeDeactivate(ExplosionParticles obj)
	{
		base.BeforeDeactivate(obj);
		obj.transform.position = new Vector3(1000f, 1000f, 0f);
	}
}
}
