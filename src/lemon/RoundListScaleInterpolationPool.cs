using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Scale interpolations that start from the target's scale when they run.
	/// </summary>
	public class RoundListScaleInterpolationPool : RoundListPool<ScaleInterpolation>
	{
		public RoundListScaleInterpolationPool(int size) : base(size, () => new ScaleInterpolation(null, 1f, 1f, 0f, Ease.Linear)) { }

		public ScaleInterpolation GetInstance(Transform target, Vector3 end, float time, Ease style)
		{
			ScaleInterpolation interpolation = Next();
			interpolation.target = target;
			interpolation.Set(target, end, time, style);
			interpolation.useCurrentValueAsStart = true;
			return interpolation;
		}
	}
}
