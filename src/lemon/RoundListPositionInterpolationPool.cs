using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Position interpolations (local space) that start from wherever the target is when they run.
	/// </summary>
	public class RoundListPositionInterpolationPool : RoundListPool<PositionInterpolation>
	{
		public RoundListPositionInterpolationPool(int size) : base(size, () => new PositionInterpolation()) { }

		public PositionInterpolation GetInstance(Transform target, Vector3 end, float time, Ease style)
		{
			PositionInterpolation interpolation = Next();
			interpolation.Set(target, target.localPosition, end, time, style);
			interpolation.useLocalValues = true;
			interpolation.useCurrentValueAsStart = true;
			return interpolation;
		}
	}
}
