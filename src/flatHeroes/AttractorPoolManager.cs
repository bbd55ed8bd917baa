/*
 * Pools Attractor instances. Each Update flushes pending removals before calling DoUpdate on every
 * active attractor, activation calls Reset, and deactivation parks the object at a fixed position
 * under the pool.
 */
using UnityEngine;

namespace flatHeroes
{
	public class AttractorPoolManager : InstancePoolManager<Attractor> 
	{

		#region Instance Management
		protected override void BeforeDeactivate(Attractor obj)
		{ 
			base.BeforeDeactivate(obj);
			obj.transform.position = new Vector3(1000, 1000, 0);
	        obj.transform.parent = transform;
		}
		#endregion

		#region Loop
		public void Update()
		{
			RemoveInstancesToRemove();
			
			for(int i = 0; i < m_instancesActive.Count; i++)
			{				
				m_instancesActive[i].DoUpdate();	
			}
		}
		#endregion

	    protected override void BeforeActivate(Attractor obj)
		{
			obj.Reset();
		}
	}
}
