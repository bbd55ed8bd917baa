/*
 * Pool of HarmlessBullet that moves each bullet to a fixed position before deactivating it.
 */
using UnityEngine;

namespace flatHeroes
{
public class HarmlessBulletPoolManager : InstancePoolManager<HarmlessBullet> {

	protected override void BeforeDeactivate (HarmlessBullet obj)
	{
		base.BeforeDeactivate (obj);
		obj.transform.position = new Vector3 (1000f, 1000f, 0f);
	}
}
}
