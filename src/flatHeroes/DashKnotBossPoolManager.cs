/*
 * Pools DashKnotBoss objects: Update first calls RemoveInstancesToRemove, then DoUpdate on each
 * active one; activation calls Reset, and deactivation moves the object to (1000, 1000, 0).
 */
using lemon;
using UnityEngine;

namespace flatHeroes{
public class DashKnotBossPoolManager : InstancePoolManager<DashKnotBoss>
{
	protected override void BeforeDeactivate(DashKnotBoss obj){
		base.BeforeDeactivate(obj);
		
		obj.transform.position = new Vector3(1000f, 1000f, 0);
	}
	
	public void Update (){
		RemoveInstancesToRemove();
		
		for (int i = 0; i < m_instancesActive.Count; i++){
			m_instancesActive[i].DoUpdate();
		}
	}
	
	protected override void BeforeActivate (DashKnotBoss obj){
		obj.Reset();
	}
}
}
