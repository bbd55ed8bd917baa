using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// The caller sets owner, position, direction and delay on the instance.
	/// </summary>
	public class RoundListSpawnMiniArrowActionPool : RoundListPool<CeilingBall.SpawnMiniArrowAction>
	{
		public RoundListSpawnMiniArrowActionPool(int size) : base(size, () => new CeilingBall.SpawnMiniArrowAction(null, Vector3.zero, Vector3.zero, 0f)) { }

		public CeilingBall.SpawnMiniArrowAction GetInstance()
		{
			return Next();
		}
	}
}
