/*
 * Animates a SphereCollider's radius as an action. The FloatInterpolation base computes the eased
 * val on each Step, and Step and OnFinish copy it to target.radius. GenerateInverse builds the
 * reverse run.
 */
using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Interpolates a sphere collider's radius.
	/// </summary>
	public class SphereColliderRadiusInterpolation : FloatInterpolation
	{
		public SphereCollider target;

		/// <summary>
		/// Takes the start from target.radius when this constructor runs, not when the action
		/// begins, so target cannot be null here.
		/// </summary>
		public SphereColliderRadiusInterpolation(SphereCollider target, float end, float time, Ease style)
			: base(target.radius, end, time, style)
		{
			this.target = target;
		}

		public SphereColliderRadiusInterpolation(SphereCollider target, float start, float end, float time, Ease style)
			: base(start, end, time, style)
		{
			this.target = target;
		}

		protected override void OnFinish()
		{
			base.OnFinish();
			target.radius = val;
		}

		protected override ActionStatus Step()
		{
			ActionStatus status = base.Step();
			target.radius = val;
			return status;
		}

		public override Action GenerateInverse()
		{
			// The inverse keeps the same duration, uses the ease from Easings.GetOpposite and
			// swaps start and end, so running it after this one returns the radius to where this
			// one began.
			Action action = new SphereColliderRadiusInterpolation(target, m_end, m_start, GetTime(), Easings.GetOpposite(m_ease));
			action.CopyAttributes(this);
			return action;
		}
	}
}
