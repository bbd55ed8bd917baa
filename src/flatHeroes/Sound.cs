using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Shared settings of a played sound: its volume and how volume and the optional distortion,
	/// low pass and high pass filters fade in when it starts and fade out when it ends.
	/// </summary>
	[System.Serializable]
	public class Sound
	{
		public float volume = 1.0f;

		[Header("Volume fades")]
		public bool fadeInVolume;
		public float fadeInVolumeTime = 0.5f;
		/// <summary>
		/// The fade in starts at volume times this factor.
		/// </summary>
		public float fadeInVolumeFactor = 0.0f;
		public Ease fadeInVolumeStyle = Ease.Linear;
		public bool fadeOutVolume;
		public float fadeOutVolumeTime = 0.5f;
		/// <summary>
		/// The fade out ends at the current volume times this factor.
		/// </summary>
		public float fadeOutVolumeFactor = 0.0f;
		public Ease fadeOutVolumeStyle = Ease.Linear;

		[Header("Distortion")]
		public bool distorsionEffectEnabled;
		public float distortionLevel = 0.0f;
		public bool fadeInDistorsion;
		public float initialDistorsonLevel = 0.0f;
		public float fadeInDistorsonTime = 0.5f;
		public Ease fadeInDistorsonStyle = Ease.Linear;
		public bool fadeOutDistorson;
		public float fadeOutDistorsionLevel = 0.0f;
		public float fadeOutDistorsonTime = 0.5f;
		public Ease fadeOutDistorsonStyle = Ease.Linear;

		[Header("Low pass")]
		public bool lowPassEffectEnable;
		public float lowPassCutoffFrequency = 22000.0f;
		public bool fadeInLowPassEffect;
		public float startLowPassEffectLevel = 22000.0f;
		public float fadeInLowPassEffectTime = 0.5f;
		public Ease fadeInLowPassEffectStyle = Ease.Linear;
		public float endLowPassEffectLevel = 22000.0f;
		public float fadeOutLowPassEffectTime = 0.5f;
		public Ease fadeOutLowPassEffectStyle = Ease.Linear;

		[Header("High pass")]
		public bool highPassEffectEnable;
		/// <summary>
		/// 22000 Hz counts as open: the filter is switched off when a fade ends there.
		/// </summary>
		public float highPassCutoffFrequency = 22000.0f;
		public bool fadeInHighPassEffect;
		public float startHighPassEffectLevel = 22000.0f;
		public float fadeInHighPassEffectTime = 0.5f;
		public Ease fadeInHighPassEffectStyle = Ease.Linear;
		public float endHighPassEffectCutoff = 22000.0f;
		public float fadeOutHighPassEffectTime = 0.5f;
		public Ease fadeOutHighPassEffectStyle = Ease.Linear;
	}
}
