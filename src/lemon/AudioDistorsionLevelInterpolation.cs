using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Interpolates the distortion level of an audio distortion filter, from the value it has when the interpolation starts, so the filter
	/// can be set after construction.
	/// </summary>
	public class AudioDistorsionLevelInterpolation : FloatInterpolation
	{
		public AudioDistortionFilter target;

		public AudioDistorsionLevelInterpolation(AudioDistortionFilter target, float end, float time, Ease style)
			: base(0f, end, time, style)
		{
			this.target = target;
		}

		protected override void OnStart()
		{
			m_start = target.distortionLevel;
			base.OnStart();
		}

		protected override void OnFinish()
		{
			base.OnFinish();
			target.distortionLevel = val;
		}

		protected override ActionStatus Step()
		{
			ActionStatus status = base.Step();
			target.distortionLevel = val;
			return status;
		}
	}
}
