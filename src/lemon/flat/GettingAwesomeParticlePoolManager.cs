/*
 * Pool of GettingAwesomeParticle that calls Init once per created particle and moves returned
 * particles to a fixed position.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace lemon.flat{
public class GettingAwesomeParticlePoolManager : InstancePoolManager<GettingAwesomeParticle> {

	protected override void BeforeDeactivate (GettingAwesomeParticle obj)
	{
		base.BeforeDeactivate (obj);
		obj.transform.position = new Vector3 (1000f, 1500f, 0f);
	}

	protected override void InitObject (GettingAwesomeParticle particle)
	{
		particle.Init();
	}
}
}
