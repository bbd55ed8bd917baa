using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Enables or disables a high pass filter in one step.
	/// </summary>
	public class ActivateHighPassFilterAction : Action
	{
		public AudioHighPassFilter target;
		public bool activate;

		public ActivateHighPassFilterAction(AudioHighPassFilter target, bool activate)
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
