using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Interpolates a box collider's size. The pivot says which point of the box stays in place:
	/// Center keeps the centre, MidBot keeps the middle of the bottom face so the box grows up.
	/// </summary>
	public class BoxColliderSizeInterpolation : Vector3Interpolation
	{
		public enum ScalePivot
		{
			Center,
			MidBot
		}

		public BoxCollider target;
		public ScalePivot scalePivot;

		Vector3 m_bottom;

		public BoxColliderSizeInterpolation(BoxCollider target, Vector3 start, Vector3 end, float time, Ease style, ScalePivot scalePivot)
			: base(start, end, time, style)
		{
			this.target = target;
			this.scalePivot = scalePivot;
		}

		protected override void OnStart()
		{
			// The fixed point is taken from the box as it is when the interpolation starts.
			m_bottom = target.center - Vector3.up * (target.size.y * 0.5f);
		}

		void Apply()
		{
			target.size = val;
			if (scalePivot == ScalePivot.MidBot)
			{
				target.center = m_bottom + Vector3.up * (val.y * 0.5f);
			}
		}

		protected override void OnFinish()
		{
			base.OnFinish();
			Apply();
		}

		protected override ActionStatus Step()
		{
			ActionStatus status = base.Step();
			Apply();
			return status;
		}
	}
}
