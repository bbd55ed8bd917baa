/*
 * Hands out ShakeCameraAction instances from a RoundListPool, overwriting duration, speed and
 * range on each one.
 */
namespace lemon
{
	public class RoundListShakeCameraActionPool : RoundListPool<ShakeCameraAction>
	{
		public RoundListShakeCameraActionPool(int size) : base(size, () => new ShakeCameraAction(0f, 0f, 0f)) { }

		public ShakeCameraAction GetInstance(float duration, float speed, float range)
		{
			ShakeCameraAction shake = Next();
			shake.duration = duration;
			shake.speed = speed;
			shake.range = range;
			return shake;
		}
	}
}
