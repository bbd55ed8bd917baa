/*
 * Pool of PlayerCollisionParticles that moves each one to a fixed position before it is
 * deactivated.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes{
public class PlayerCollisionParticlesPoolManager : InstancePoolManager<PlayerCollisionParticles> {

	protected override void BeforeDeactivate (PlayerCollisionParticles obj)
	{
		base.BeforeDeactivate (obj);
		obj.transform.position = new Vector3 (1000f, 1000f, 0f);
	}
}
}
