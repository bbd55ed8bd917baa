/*
 * Pool of CircleElastic: each new circle is configured once at creation, and returned circles move
 * to a fixed position.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace lemon.flat{
public class ElasticCirclePoolManager : InstancePoolManager<CircleElastic> {

	protected override void BeforeDeactivate (CircleElastic obj)
	{
		base.BeforeDeactivate (obj);
		obj.transform.position = new Vector3 (1000f, -2000f, 0f);
	}

	protected override void InitObject (CircleElastic newObject)
	{
		newObject.numSegments = 32;
		newObject.headRadiousOut = 1f;
		newObject.headRadiousIn = 0f;
		newObject.tailRadiousOut = 1.3f;
		newObject.tailRadiousIn = 0f;
		// Shape values are set before Init, and tail settings after it.
		newObject.Init();
		newObject.tailRefenrece.mode = ElasticContraint.Mode.Lerp;
		newObject.tailRefenrece.followFactor = 14f;
	}
}
}
