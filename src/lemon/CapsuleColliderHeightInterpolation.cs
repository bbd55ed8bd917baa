using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Interpolates a capsule collider's height from the height it has when it starts. The pivot
	/// says which point stays in place along the capsule's axis: Center, or Bot (the lower end) so
	/// the capsule shrinks towards its base.
	/// </summary>
	public class CapsuleColliderHeightInterpolation : FloatInterpolation
	{
		public enum ScalePivot
		{
			Center,
			Bot
		}

		public CapsuleCollider target;
		public ScalePivot scalePivot;

		Vector3 m_bottom;
		Vector3 m_axis;

		public CapsuleColliderHeightInterpolation(CapsuleCollider target, float end, float time)
			: base(0f, end, time, Ease.Linear)
		{
			this.target = target;
			scalePivot = ScalePivot.Center;
		}

		protected override void OnStart()
		{
			m_start = target.height;
			// direction 0, 1 and 2 are the x, y and z axes.
			m_axis = target.direction == 0 ? Vector3.right : (target.direction == 1 ? Vector3.up : Vector3.forward);
			m_bottom = target.center - m_axis * (target.height * 0.5f);
			base.OnStart();
		}

		void Apply()
		{
			target.height = val;
			if (scalePivot == ScalePivot.Bot)
			{
				target.center = m_bottom + m_axis * (val * 0.5f);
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
