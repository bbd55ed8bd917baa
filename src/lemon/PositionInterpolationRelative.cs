using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Moves the target by an offset over time. Only the change since the last step is added each
	/// step, so the move is relative to wherever the target is and other motion is kept. The
	/// interpolated value runs from zero to the offset (end).
	/// </summary>
	public class PositionInterpolationRelative : Vector3Interpolation
	{
		public Transform target;
		public bool useLocalValues;

		Vector3 m_applied;

		public PositionInterpolationRelative(Transform target, Vector3 offset, float time, Ease style)
			: base(Vector3.zero, offset, time, style)
		{
			this.target = target;
			useLocalValues = true;
		}

		protected override void OnStart()
		{
			m_applied = Vector3.zero;
		}

		void Apply()
		{
			Vector3 delta = val - m_applied;
			m_applied = val;
			if (useLocalValues)
			{
				target.localPosition += delta;
			}
			else
			{
				target.position += delta;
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

		public override Action GenerateInverse()
		{
			PositionInterpolationRelative action = new PositionInterpolationRelative(target, -m_end, GetTime(), Easings.GetOpposite(m_ease));
			action.useLocalValues = useLocalValues;
			action.CopyAttributes(this);
			return action;
		}
	}
}
