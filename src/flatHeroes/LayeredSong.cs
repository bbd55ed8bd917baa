using UnityEngine;

namespace flatHeroes
{
	/// <summary>
	/// A song made of layers that play in sync, one source each; layers are switched on and off
	/// by fading rather than by restarting, so they never drift apart.
	/// </summary>
	[System.Serializable]
	public class LayeredSong : Song
	{
		public SongLayer[] layers = new SongLayer[0];

		public override int GetNumRequiredSources()
		{
			return layers.Length;
		}

		/// <summary>
		/// Starts every layer from the beginning; layers marked active sound at once, the rest
		/// play muted.
		/// </summary>
		public override void Play()
		{
			for (int i = 0; i < layers.Length; ++i)
			{
				AudioSource source = m_sources[i].source;
				source.clip = layers[i].GetClip();
				source.loop = loop;
				source.pitch = pitch;
				source.time = 0;
				source.Play();
				bool active = layers[i].active;
				layers[i].active = false;
				if (active)
					layers[i].Activate(this, m_sources[i], true);
				else
					layers[i].Deactivate(m_sources[i], true);
			}
		}

		public void Resume()
		{
			for (int i = 0; i < layers.Length; ++i)
				m_sources[i].source.UnPause();
		}

		public override void Pause()
		{
			for (int i = 0; i < layers.Length; ++i)
				m_sources[i].source.Pause();
		}

		public override void Stop()
		{
			for (int i = 0; i < layers.Length; ++i)
				m_sources[i].source.Stop();
		}

		public override bool IsPlaying()
		{
			if (m_sources == null)
				return false;
			for (int i = 0; i < layers.Length; ++i)
			{
				if (m_sources[i].source.isPlaying)
					return true;
			}
			return false;
		}

		public override void SetLoop(bool loop)
		{
			if (m_sources == null)
				return;
			for (int i = 0; i < layers.Length; ++i)
				m_sources[i].source.loop = loop;
		}

		public override void SetPitch(float pitch)
		{
			base.SetPitch(pitch);
			if (m_sources == null)
				return;
			for (int i = 0; i < layers.Length; ++i)
				m_sources[i].source.pitch = pitch;
		}

		/// <summary>
		/// Active layers follow the song volume at once; fading layers are left to their fades.
		/// </summary>
		public override void SetVolume(float volume)
		{
			base.SetVolume(volume);
			if (m_sources == null)
				return;
			for (int i = 0; i < layers.Length; ++i)
			{
				if (layers[i].active)
					m_sources[i].source.volume = volume * layers[i].volume;
			}
		}

		public override void GetSpectrumData(float[] samples, int channel, FFTWindow window)
		{
			if (m_sources != null && m_sources.Count > 0)
				m_sources[0].source.GetSpectrumData(samples, channel, window);
		}

		/// <summary>
		/// Layer i is on when its entry in the mask is true; missing entries count as off.
		/// </summary>
		public void SetActiveLayers(bool[] mask)
		{
			if (m_sources == null)
				return;
			for (int i = 0; i < layers.Length; ++i)
			{
				if (i < mask.Length && mask[i])
					layers[i].Activate(this, m_sources[i], false);
				else
					layers[i].Deactivate(m_sources[i], false);
			}
		}

		public bool IsLayerActive(int index)
		{
			return index < layers.Length && layers[index].active;
		}
	}
}
