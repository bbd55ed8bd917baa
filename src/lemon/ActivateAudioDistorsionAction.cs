using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Enables or disables an audio distortion filter in one step.
	/// </summary>
	public class ActivateAudioDistorsionAction : Action
	{
		public AudioDistortionFilter target;
		public bool activate;

		public ActivateAudioDistorsionAction(AudioDistortionFilter target, bool activate)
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
