/*
 * Component that runs in edit mode but declares no members.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes{
[ExecuteInEditMode]
public class InstancePoolManagerPregenerator : MonoBehaviour {
	
}
}
