/*
 * Pools KillPlayerCapsuleTrigger objects, moving each deactivated one to (1000, 1000, 0); this
 * pool has no per-frame update.
 */
using UnityEngine;

namespace flatHeroes{
	public class KillPlayerCapsuleTriggerPoolManager : InstancePoolManager<KillPlayerCapsuleTrigger>
	{
		protected override void BeforeDeactivate(KillPlayerCapsuleTrigger obj){
			base.BeforeDeactivate(obj);
			obj.transform.position = new Vector3(1000f, 1000f, 0);
		}
	}
}
