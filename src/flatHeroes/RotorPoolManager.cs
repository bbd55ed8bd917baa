/*
 * Pools Rotor objects: Update calls RemoveInstancesToRemove, then DoUpdate on each active one;
 * activation calls Reset, and deactivation re-parents the object under this pool, then parks it at
 * (1000, 1000, 0).
 */
using UnityEngine;

namespace flatHeroes{
	public class RotorPoolManager : InstancePoolManager<Rotor>
	{
		protected override void BeforeDeactivate(Rotor obj){
			base.BeforeDeactivate(obj);
			
			obj.transform.parent = transform;
			obj.transform.position = new Vector3(1000f, 1000f, 0);
		}

		public void Update (){
			RemoveInstancesToRemove();
			
			for (int i = 0; i < m_instancesActive.Count; i++){
				m_instancesActive[i].DoUpdate();
			}
		}
		
		protected override void BeforeActivate (Rotor obj){
			obj.Reset();
		}
	}
}
