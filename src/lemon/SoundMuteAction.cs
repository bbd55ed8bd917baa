using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Mutes or unmutes an audio source in one step.
	/// </summary>
	public class SoundMuteAction : Action
	{
		public AudioSource source;
		public bool mute;

		public SoundMuteAction(AudioSource source, bool mute)
		{
			this.source = source;
			this.mute = mute;
		}

		protected override ActionStatus Step()
		{
			// Song builds this with no source and points it at one only when fading out.
			if (source != null)
			{
				source.mute = mute;
			}
			return ActionStatus.Stopped;
		}
	}
}
