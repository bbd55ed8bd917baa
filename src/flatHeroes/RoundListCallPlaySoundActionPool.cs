/*
 * Hands out reused sound actions from a RoundListPool instead of allocating a new one for each
 * sound.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	public class RoundListCallPlaySoundActionPool : RoundListPool<SoundLibrary.CallPlaySoundAction>
	{
		/// <summary>
		/// The factory builds blank actions, and GetInstance fills them in.
		/// </summary>
		public RoundListCallPlaySoundActionPool(int size) : base(size, () => new SoundLibrary.CallPlaySoundAction(null, default(SoundLibrary.EffectList))) { }

		public SoundLibrary.CallPlaySoundAction GetInstance(SoundEffectPlayer soundEffectPlayer, SoundLibrary.EffectList effect, GameObject objectReference)
		{
			// The instance may still hold a previous sound's settings, so every field, times
			// included, is set again.
			SoundLibrary.CallPlaySoundAction action = Next();
			action.soundEffectPlayer = soundEffectPlayer;
			action.effect = effect;
			action.objectReference = objectReference;
			action.startTime = 0f;
			action.endTime = -1f;
			return action;
		}
	}
}
