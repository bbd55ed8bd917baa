using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Interpolates an audio source's volume. Built without a start, it fades from whatever volume
	/// the source has when the interpolation starts, so the source can be set later.
	/// </summary>
	public class VolumeInterpolation : FloatInterpolation
	{
		public AudioSource target;
		public bool useCurrentValueAsStart;

		public VolumeInterpolation(AudioSource target, float end, float time, Ease style)
			: base(0f, end, time, style)
		{
			this.target = target;
			useCurrentValueAsStart = true;
		}

		protected override void OnStart()
		{
			if (useCurrentValueAsStart)
			{
				m_start = target.volume;
			}
			base.OnStart();
		}

		protected override void OnFinish()
		{
			base.OnFinish();
			target.volume = val;
		}

		protected override ActionStatus Step()
		{
			ActionStatus status = base.Step();
			target.volume = val;
			return status;
		}
	}
}
