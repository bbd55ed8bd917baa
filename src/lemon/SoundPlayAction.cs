using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Starts an audio source playing in one step.
	/// </summary>
	public class SoundPlayAction : Action
	{
		public AudioSource source;

		public SoundPlayAction(AudioSource source)
		{
			this.source = source;
		}

		protected override ActionStatus Step()
		{
			source.Play();
			return ActionStatus.Stopped;
		}
	}
}
