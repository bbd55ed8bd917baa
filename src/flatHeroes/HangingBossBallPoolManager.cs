/*
 * Pools HangingBossBall objects: each frame Update calls RemoveInstancesToRemove, then DoUpdate on
 * each active one; activation calls Reset, and deactivation parks the object at (1000, 1000, 0)
 * under this pool's transform.
 */
using lemon;
using UnityEngine;

namespace flatHeroes{
	public class HangingBossBallPoolManager : InstancePoolManager<HangingBossBall>
	{
		protected override void BeforeDeactivate(HangingBossBall obj){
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
		
		protected override void BeforeActivate (HangingBossBall obj){
			obj.Reset();
		}
	}
}
