using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Keeps a position interpolation's end on a transform (plus an offset) while that
	/// interpolation runs, so a moving target is followed. It stops once the interpolation has
	/// finished. Run it in parallel with the interpolation.
	/// </summary>
	public class SetEndPositionFromTransform : Action
	{
		public PositionInterpolation interpolation;
		public Transform target;
		public bool useLocal;
		public Vector3 offset;

		public SetEndPositionFromTransform(PositionInterpolation interpolation, Transform target)
		{
			this.interpolation = interpolation;
			this.target = target;
			useLocal = true;
		}

		void Apply()
		{
			interpolation.end = (useLocal ? target.localPosition : target.position) + offset;
		}

		protected override void OnStart()
		{
			Apply();
		}

		protected override ActionStatus Step()
		{
			Apply();
			return interpolation.isActive ? ActionStatus.Started : ActionStatus.Stopped;
		}
	}
}
