/*
 * Pools PlatformTrap objects with no per-frame update: activation calls Reset, and deactivation
 * re-parents the object under this pool, then moves it to (1000, 1000, 0).
 */
using UnityEngine;

namespace flatHeroes{
	public class PlatformTrapPoolManager : InstancePoolManager<PlatformTrap>{
		protected override void BeforeDeactivate(PlatformTrap obj){
			base.BeforeDeactivate(obj);
			
			obj.transform.parent = transform;
			obj.transform.position = new Vector3(1000f, 1000f, 0);
		}
		protected override void BeforeActivate (PlatformTrap obj){
			obj.Reset();
		}
	}
}
