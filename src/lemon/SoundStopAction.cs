using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Stops an audio source once the given time has passed since the action started.
	/// </summary>
	public class SoundStopAction : Action
	{
		public AudioSource source;
		public float stopTime;

		public SoundStopAction(AudioSource source, float stopTime)
		{
			this.source = source;
			this.stopTime = stopTime;
		}

		protected override ActionStatus Step()
		{
			if (GetActiveTime() < stopTime)
			{
				return ActionStatus.Started;
			}
			// The source may have been destroyed with its object meanwhile.
			if (source != null)
			{
				source.Stop();
			}
			return ActionStatus.Stopped;
		}
	}
}
