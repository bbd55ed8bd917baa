/*
 * Pools RescuePlayerPulse instances, also while in edit mode, with no behaviour of its own.
 */
using UnityEngine;

using lemon;


[ExecuteInEditMode]
public class RescuePlayerPulsePoolManager : InstancePoolManager<RescuePlayerPulse> 
{
}
