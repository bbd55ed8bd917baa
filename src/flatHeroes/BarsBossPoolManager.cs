/*
 * Pools BarsBoss objects: each frame Update calls RemoveInstancesToRemove, then DoUpdate on every
 * active one; activation calls Reset, and deactivation parks the object at (1000, 1000, 0).
 */
using lemon;
using UnityEngine;

namespace flatHeroes{
public class BarsBossPoolManager : InstancePoolManager<BarsBoss>
{
	protected override void BeforeDeactivate(BarsBoss obj){
		base.BeforeDeactivate(obj);
		
		obj.transform.position = new Vector3(1000f, 1000f, 0);
	}
	
	public void Update (){
		RemoveInstancesToRemove();
		
		for (int i = 0; i < m_instancesActive.Count; i++){
			m_instancesActive[i].DoUpdate();
		}
	}
	
	protected override void BeforeActivate (BarsBoss obj){
		obj.Reset();
	}
}
}
