/*
 * Seven modifier kinds; Count, valued 7, gives their number.
 */
using UnityEngine;

namespace flatHeroes
{
	public enum ModifierType
	{
		IncreaseSpeed,
		SlowMo,
		SwitchGravity,
		NoGravity,
		ExtremeBouncing,
		Peace,
		Freeze,
		Count
	}
}
