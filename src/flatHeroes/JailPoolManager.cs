/*
 * Pools Jail objects: Update calls RemoveInstancesToRemove, then DoUpdate on each active one;
 * activation calls Reset, and deactivation parks the object at (1000, 1000, 0) under this pool's
 * transform.
 */
using UnityEngine;

namespace flatHeroes{	
	public class JailPoolManager : InstancePoolManager<Jail>
	{
		protected override void BeforeDeactivate(Jail obj){
			base.BeforeDeactivate(obj);

			obj.transform.position = new Vector3(1000f, 1000f, 0);
			obj.transform.parent = transform;
		}

		public void Update (){
			RemoveInstancesToRemove();
			
			for (int i = 0; i < m_instancesActive.Count; i++){
				m_instancesActive[i].DoUpdate();
			}
		}
		
		protected override void BeforeActivate (Jail obj){
			obj.Reset();
		}
	}
}
