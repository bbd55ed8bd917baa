/*
 * Pools Circle instances, also while in edit mode; Init only calls the base.
 */
using UnityEngine;

using lemon;

[ExecuteInEditMode]
public class CirclePoolManager : InstancePoolManager<Circle> 
{
	protected override void Init(){
		base.Init();
	}
}
