/*
 * Pool of LongPlatform. On return it reparents each platform under the pool and restores the
 * prefab's scale and rotation; on hand-out it resets the two-sided mesh and the transform.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes{
public class LongPlatformPoolManager : InstancePoolManager<LongPlatform> {

	protected override void BeforeDeactivate (LongPlatform obj)
	{
		base.BeforeDeactivate (obj);
		obj.transform.parent = transform;
		obj.transform.localScale = m_prefab.transform.localScale;
		obj.transform.rotation = m_prefab.transform.rotation;

		obj.transform.position = new Vector3(1000, 1000, 0);
	}

	protected override void BeforeActivate(LongPlatform obj)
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
		// The prefab's scale and rotation are set after Reset so they override it.
		obj.transform.Reset();
		obj.transform.localScale = m_prefab.transform.localScale;
		obj.transform.rotation = m_prefab.transform.rotation;
	}
}
}
