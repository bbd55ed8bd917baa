/*
 * Pools BarsBossBar instances. Each Update flushes pending removals before running DoUpdate on
 * every active bar; activation resets a bar, and deactivation moves it to a fixed position without
 * reparenting.
 */
using UnityEngine;
using flatHeroes;
using lemon;

namespace flatHeroes
{
	public class BarsBossBarPoolManager : InstancePoolManager<BarsBossBar> 
	{
	    #region Instance Management
		protected override void BeforeDeactivate(BarsBossBar obj)
		{	
			base.BeforeDeactivate(obj);
			obj.transform.position = new Vector3(1000, 1000, 0);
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

	    protected override void BeforeActivate(BarsBossBar obj)
		{
			obj.Reset();
		}

	}
}
