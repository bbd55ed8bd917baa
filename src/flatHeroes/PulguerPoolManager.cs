/*
 * Pools Pulguer objects with no per-frame update: activation calls Reset, and deactivation
 * re-parents under this pool, then moves the object to (1000, 1000, 0).
 */
using UnityEngine;

namespace flatHeroes{
	public class PulguerPoolManager : InstancePoolManager<Pulguer>{
		protected override void BeforeDeactivate(Pulguer obj){
			base.BeforeDeactivate(obj);
			
			obj.transform.parent = transform;
			obj.transform.position = new Vector3(1000f, 1000f, 0);
		}
		protected override void BeforeActivate (Pulguer obj){
			obj.Reset();
		}
	}
}
