/*
 * Pool of Platform that restores prefab transform values both on return and on hand-out. Each
 * hand-out gets a fresh DynamicJoint: the old one is destroyed before deactivation and a new one
 * is added after activation.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes{
public class PlatformPoolManager : InstancePoolManager<Platform> {

	protected override void BeforeDeactivate(Platform obj) 
	{
		base.BeforeDeactivate (obj);
		obj.transform.parent = this.transform;
		obj.transform.localScale = m_prefab.transform.localScale;
		obj.transform.rotation = m_prefab.transform.rotation;
		
		obj.transform.position = new Vector3(1000, 1000, 0);

		DynamicJoint joint = obj.gameObject.GetComponent<DynamicJoint>();
		DestroyImmediate(joint);
	}

	protected override void BeforeActivate( Platform obj )
	{
		/*TWO SIDED*/
		if(obj.twoSidedMesh != null)
		{
			obj.twoSidedMesh.transform.ResetLocal();
			obj.twoSidedMesh.ResetTransform();
			obj.twoSidedMesh.SetFrontTransparent();
			obj.twoSidedMesh.SetRearTransparentNow();
			obj.twoSidedMesh.Awake();
		}
		obj.transform.Reset();
		obj.transform.localScale = m_prefab.transform.localScale;
		obj.transform.rotation = m_prefab.transform.rotation;
		// This runs after the platform's own rotation is restored.
		if (obj.twoSidedMesh != null)
		{
			obj.twoSidedMesh.transform.rotation = Quaternion.identity;
		}
	}

	protected override void AfterActivate (Platform obj)
	{
		base.AfterActivate(obj);
		// Added once the object is active, after all reset steps.
		obj.gameObject.AddComponent<DynamicJoint>();
	}
}
}
