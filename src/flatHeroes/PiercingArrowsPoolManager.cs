/*
 * Pools PiercingArrows objects; each frame only a quarter of the active ones update, each with
 * four times the frame's delta time.
 */
using UnityEngine;

namespace flatHeroes{
	public class PiercingArrowsPoolManager : InstancePoolManager<PiercingArrows>
	{
		protected override void BeforeDeactivate(PiercingArrows obj){
			base.BeforeDeactivate(obj);
			
			obj.transform.position = new Vector3(1000f, 1000f, 0);
			obj.transform.parent = transform;
		}

		public void Update (){
			RemoveInstancesToRemove();

			int tOptimization = 4;
			int tStart = Time.frameCount % tOptimization;
			
			// On frame 6, tStart is 2, so i = 2, 6, 10… update; each instance updates once every
			// four frames.
			for (int i = tStart; i < m_instancesActive.Count; i += tOptimization){
				m_instancesActive[i].DoUpdate(Time.deltaTime * tOptimization);
			}
		}
		
		protected override void BeforeActivate (PiercingArrows obj){
			obj.Reset();
		}
	}
}
