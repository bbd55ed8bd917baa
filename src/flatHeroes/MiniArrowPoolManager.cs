/*
 * Pools MiniArrow objects; each frame every active arrow gets DoUpdate with four times the frame's
 * delta time, and one arrow in four is told to skip graphics, with the skipped set rotating by
 * frame.
 */
using UnityEngine;

namespace flatHeroes{
	public class MiniArrowPoolManager : InstancePoolManager<MiniArrow>
	{
		protected override void BeforeDeactivate(MiniArrow obj){
			base.BeforeDeactivate(obj);
			
			obj.transform.position = new Vector3(1000f, 1000f, 0);
			obj.transform.parent = transform;
			}

		public void Update (){
			RemoveInstancesToRemove();
			int tOptimization = 4;
			int tStart = Time.frameCount % tOptimization;
			bool tUpdateGraphics = true;
			for (int i = 0; i < m_instancesActive.Count; i++){
				// With frame 5, tStart is 1, so i = 3, 7, 11… get false; over four frames each
				// arrow skips graphics once.
				tUpdateGraphics = ((i + tStart) % tOptimization == 0)? false : true;
				m_instancesActive[i].DoUpdate(tUpdateGraphics, Time.deltaTime * tOptimization);
			}
		}
		
		protected override void BeforeActivate (MiniArrow obj){
			obj.Reset();
		}
	}
}
