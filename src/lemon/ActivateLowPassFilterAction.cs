using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Enables or disables a low pass filter in one step.
	/// </summary>
	public class ActivateLowPassFilterAction : Action
	{
		public AudioLowPassFilter target;
		public bool activate;

		public ActivateLowPassFilterAction(AudioLowPassFilter target, bool activate)
		{
			this.target = target;
			this.activate = activate;
		}

		protected override ActionStatus Step()
		{
			// Song builds these with no filter and sets only the flag, so a missing filter is skipped.
			if (target != null)
			{
				target.enabled = activate;
			}
			return ActionStatus.Stopped;
		}
	}
}
