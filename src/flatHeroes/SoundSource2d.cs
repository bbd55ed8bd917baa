using UnityEngine;

namespace flatHeroes
{
	/// <summary>
	/// A non spatial audio source with its own distortion, low pass and high pass filters, on a
	/// child object of its owner. The filters always exist; only the ones a sound needs are on.
	/// </summary>
	public class SoundSource2d
	{
		public AudioSource source { get; private set; }
		public AudioDistortionFilter distorsionFilter { get; private set; }
		public AudioLowPassFilter lowPassFilter { get; private set; }
		public AudioHighPassFilter highPassFilter { get; private set; }

		public SoundSource2d(Transform parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			source = go.AddComponent<AudioSource>();
			source.playOnAwake = false;
			distorsionFilter = go.AddComponent<AudioDistortionFilter>();
			lowPassFilter = go.AddComponent<AudioLowPassFilter>();
			highPassFilter = go.AddComponent<AudioHighPassFilter>();
			ActivateRequiedFilters(false, false, false);
		}

		public void ActivateRequiedFilters(bool distorsion, bool lowPass, bool highPass)
		{
			distorsionFilter.enabled = distorsion;
			lowPassFilter.enabled = lowPass;
			highPassFilter.enabled = highPass;
		}
	}
}
