/*
 * Pools anticipation circles and, when geometry shaders are available, draws every active one
 * through one shared mesh rather than through each circle's own renderer. Init builds a single
 * GameObject whose MeshFilter uses the GeometryMeshData mesh. Each Update first flushes pending
 * removals. It then packs each active circle's x and y position, with its animation value as z,
 * into that mesh and uploads it. The renderer is shown only while instances are active, and
 * deactivated circles are parked at a fixed position under the pool.
 */
using UnityEngine;
using lemon.graphic;

namespace flatHeroes
{
	public class AnticipationCirclePoolManager : InstancePoolManager<AnticipationCircle> 
	{
	    private GeometryMeshData m_anticipationCircleDrawData;
		private GameObject m_anticipationCirclesObject;
		private Renderer m_anticipationCirclesRenderer;

		#region Init
		protected override void Init()
		{
			base.Init();
			
			if(GeneratedGeometriesManager.geometryShadersAvailable)
			{
				m_anticipationCircleDrawData = new GeometryMeshData(lemon.GeneratedGeometryObject.Type.AnticipationCircles, 200);
			
				m_anticipationCirclesObject = new GameObject("Anticipation Circles Object");
				
				MeshFilter meshFilter = m_anticipationCirclesObject.AddComponent<MeshFilter>();
				m_anticipationCirclesRenderer = m_anticipationCirclesObject.AddComponent<MeshRenderer>();
				m_anticipationCirclesRenderer.material = new Material(ShaderUtilsFlatHeroes.anticipationCircles);
				meshFilter.mesh = m_anticipationCircleDrawData.mesh;
			}
		}
		#endregion

		#region Instance Management
		protected override void BeforeDeactivate(AnticipationCircle obj)
		{
			base.BeforeDeactivate(obj);
			// Parking at (1000, 1000, 0) and reparenting under the pool keeps inactive circles
			// grouped here until they are handed out again.
			obj.transform.position = new Vector3(1000, 1000, 0);
	        obj.transform.parent = transform;
		}
		#endregion
		
		#region Loop
		public void Update()
		{
			RemoveInstancesToRemove();

			if(GeneratedGeometriesManager.geometryShadersAvailable)
			{
				int numInstances = m_instancesActive.Count;
				float value;
			
				for(int i = 0; i < numInstances; i++)
				{
					AnticipationCircle circle = m_instancesActive[i];
					Vector3 position = circle.transform.position;
					
					// A circle whose GetAnimationValue returns false adds no point this frame, yet
					// it still counts in numInstances for the renderer toggle below.
					if(circle.GetAnimationValue(out value))
					{
				    	m_anticipationCircleDrawData.AddPositionValue(new Vector3(position.x, position.y, value));
					}
				}
			
	            m_anticipationCircleDrawData.UploadMeshData();	

				if(numInstances == 0)
				{
					if(m_anticipationCirclesRenderer.enabled)
					{
						m_anticipationCirclesRenderer.enabled = false;
					}
				}
				else
				{
					if(!m_anticipationCirclesRenderer.enabled)
					{
				    	m_anticipationCirclesRenderer.enabled = true;
					}
				}
			}
		}
		#endregion
		
		protected override void BeforeActivate(AnticipationCircle obj)
		{
		}
		
	}
}
