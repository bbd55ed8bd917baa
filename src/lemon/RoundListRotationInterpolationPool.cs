using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Local rotation interpolations to Euler angles, starting from the target's rotation when
	/// they run.
	/// </summary>
	public class RoundListRotationInterpolationPool : RoundListPool<RotationInterpolation>
	{
		public RoundListRotationInterpolationPool(int size) : base(size, () => new RotationInterpolation()) { }

		public RotationInterpolation GetInstance(Transform target, Vector3 end, float time, Ease style)
		{
			RotationInterpolation interpolation = Next();
			interpolation.Set(target);
			interpolation.Set(end, time, style);
			interpolation.useCurrentValueAsStart = true;
			return interpolation;
		}
	}
}
