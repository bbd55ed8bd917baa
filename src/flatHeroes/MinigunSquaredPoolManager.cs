/*
 * Pools MinigunSquared objects and, where geometry shaders are available, batches the positions of
 * their visible sub-squares into one shared mesh. Init builds that mesh, its object and its
 * renderer once. Update runs removals and each instance's DoUpdate, then fills the mesh from the
 * sub-squares, uploads it, and shows the renderer only while instances are active.
 */
using lemon;
using lemon.graphic;
using UnityEngine;



namespace flatHeroes{
 public class MinigunSquaredPoolManager : InstancePoolManager<MinigunSquared>
{
	/// <summary>
	/// These three stay null when geometry shaders are unavailable; Update tests the same flag
	/// before touching them.
	/// </summary>
	GeometryMeshData m_minigunDrawData;
	GameObject m_quadsObject;
	Renderer m_minigunQuadRenderer;

	protected override void Init (){
		base.Init ();

		if (GeneratedGeometriesManager.geometryShadersAvailable){
			m_minigunDrawData = new GeometryMeshData(GeneratedGeometryObject.Type.MiniMeteorBody, 200);

			m_quadsObject = new GameObject("Minigun Quad Object");
			MeshFilter life_bar_filter2 = m_quadsObject.AddComponent<MeshFilter>();
			m_minigunQuadRenderer = m_quadsObject.AddComponent<MeshRenderer>();
			m_minigunQuadRenderer.material = new Material(ShaderUtilsFlatHeroes.geometryQuad);

			life_bar_filter2.mesh = m_minigunDrawData.mesh;
		}
	}

	protected override void BeforeDeactivate(MinigunSquared obj){
		base.BeforeDeactivate(obj);
		
		obj.transform.position = new Vector3(1000f, 1000f, 0);
		obj.transform.parent = this.transform;
	}
	
	public void Update (){
		RemoveInstancesToRemove();

		// Count is read once, after removals, and reused by both the update loop and the gathering
		// loop.
		int tNum = m_instancesActive.Count;
		for (int i = 0; i < tNum; i ++){
			m_instancesActive[i].DoUpdate();
		}

		if (GeneratedGeometriesManager.geometryShadersAvailable){
			int tNumToRender;
			// Only sub-squares whose IsVisible returns true add a position, so hidden ones add
			// nothing to the mesh.
			for (int i = 0; i < tNum; i ++){
				MinigunSubSquare[] tToRender = m_instancesActive[i].GetSubSquaresToRender(out tNumToRender);
				for (int j = 0; j < tNumToRender; j ++){
					MinigunSubSquare tCurrent = tToRender[j];
					if (tCurrent.IsVisible()){
						m_minigunDrawData.AddPositionValue(tCurrent.transform.position);
					}
				}
			}
			// Upload runs every frame, even with no active instances, before the renderer is
			// toggled.
			m_minigunDrawData.UploadMeshData();

			// The renderer is switched only when its state must change, off at zero instances and
			// on otherwise.
			if (tNum == 0){
				if (m_minigunQuadRenderer.enabled){
					m_minigunQuadRenderer.enabled = false;
				}
			}
			else{
				if (!m_minigunQuadRenderer.enabled){
					m_minigunQuadRenderer.enabled = true;
				}
			}
		}
	}
	
	protected override void BeforeActivate (MinigunSquared obj){
		obj.Reset();
	}
}
}
