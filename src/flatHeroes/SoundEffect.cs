using UnityEngine;

namespace flatHeroes
{
	/// <summary>
	/// One entry of SoundLibrary: the clips it picks from, how it plays and how repeated plays
	/// inside a short window are limited.
	/// </summary>
	[System.Serializable]
	public class SoundEffect : Sound
	{
		public enum TimeWindowMode { PlayAlways, AvoidPlay, AvoidPlayAfterX }
		public enum PitchModifier { None, basedOnSpeed }

		public AudioClip[] soundList;

		public float pitch = 1.0f;
		public int priority = 128;
		public float pan = 0.0f;
		public float startTime = 0.0f;
		public float delay = 0.0f;
		public bool affectedByTimeScale = true;

		[Header("Time window")]
		public TimeWindowMode timeWindowMode = TimeWindowMode.PlayAlways;
		public float windowTime = 0.0f;
		public int maxNumPlaysCombo = 1;

		[Header("Pitch by speed")]
		public PitchModifier pitchModifier = PitchModifier.None;
		public float minPitch = 0.8f;
		public float maxPitch = 1.2f;
		public float speedForMaxPitch = 10.0f;

		[System.NonSerialized] public float lastPlayedTime = float.NegativeInfinity;
		[System.NonSerialized] public int comboCount;
		[System.NonSerialized] public GameObject referenceObject;
		[System.NonSerialized] public Vector3 positionEmitted;

		/// <summary>
		/// A random clip of the list; null when the list is empty.
		/// </summary>
		public AudioClip GetClip()
		{
			if (soundList == null || soundList.Length == 0)
				return null;
			return soundList[Random.Range(0, soundList.Length)];
		}

		/// <summary>
		/// Length in seconds of the first clip; 0 without clips.
		/// </summary>
		public float lenght
		{
			get { return soundList != null && soundList.Length > 0 && soundList[0] != null ? soundList[0].length : 0.0f; }
		}

		/// <summary>
		/// Pitch grows linearly with the impact speed, from minPitch at rest to maxPitch at
		/// speedForMaxPitch or more.
		/// </summary>
		public float GetPitchBasedOnVelocity(Vector3 velocity)
		{
			return Mathf.Lerp(minPitch, maxPitch, velocity.magnitude / speedForMaxPitch);
		}
	}
}
