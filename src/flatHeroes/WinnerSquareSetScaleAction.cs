using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Interpolates a winner square's scale through WinerSquare.SetScale, starting from the scale
	/// it has when the interpolation starts.
	/// </summary>
	public class WinnerSquareSetScaleAction : FloatInterpolation
	{
		public WinerSquare target;

		public WinnerSquareSetScaleAction(WinerSquare target, float end, float time, Ease style)
			: base(target.GetScale(), end, time, style)
		{
			this.target = target;
		}

		protected override void OnStart()
		{
			m_start = target.GetScale();
			base.OnStart();
		}

		protected override void OnFinish()
		{
			base.OnFinish();
			target.SetScale(val);
		}

		protected override ActionStatus Step()
		{
			ActionStatus status = base.Step();
			target.SetScale(val);
			return status;
		}
	}
}
