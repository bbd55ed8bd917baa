using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Interpolates the cutoff frequency of a high pass filter, from the value it has when the interpolation starts, so the filter
	/// can be set after construction.
	/// </summary>
	public class AudioHighPassFilterCutOffInterpolation : FloatInterpolation
	{
		public AudioHighPassFilter target;

		public AudioHighPassFilterCutOffInterpolation(AudioHighPassFilter target, float end, float time, Ease style)
			: base(0f, end, time, style)
		{
			this.target = target;
		}

		protected override void OnStart()
		{
			m_start = target.cutoffFrequency;
			base.OnStart();
		}

		protected override void OnFinish()
		{
			base.OnFinish();
			target.cutoffFrequency = val;
		}

		protected override ActionStatus Step()
		{
			ActionStatus status = base.Step();
			target.cutoffFrequency = val;
			return status;
		}
	}
}
