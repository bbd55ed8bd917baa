// Stand-in for Unity's audio: AudioClip, AudioSource and the filters keep their state; no sound is made.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public int channels { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		// A placeholder clip (no audio files exist): 1 s of stereo 44.1 kHz unless told otherwise.
		AudioClip() : this("") { }
		internal AudioClip(string name, float seconds = 1f, int frequency = 44100, int channels = 2)
		{
			this.name = name;
			this.frequency = frequency;
			this.channels = channels;
			samples = Mathf.RoundToInt(seconds * frequency);
		}

		// Unity's way to make a clip in code: a blank one of that many samples.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip(name, (float)lengthSamples / frequency, frequency, channels);
		}

		public bool LoadAudioData() { return true; }
		public bool UnloadAudioData() { return true; }
	}

	public sealed class AudioSource : Behaviour
	{
		bool m_playing, m_paused, m_wasActive;
		float m_start, m_offset;

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public float panStereo;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public int priority = 128;

		float Position { get { return m_offset + (m_playing && !m_paused ? (Time.unscaledTime - m_start) * pitch : 0f); } }

		// Plays through the clip's length at the source's pitch, measured in real time.
		public bool isPlaying
		{
			get
			{
				if (m_playing && (clip == null || (!loop && Position >= clip.length))) { m_playing = m_paused = false; m_offset = 0f; }
				return m_playing && !m_paused;
			}
		}

		public float time
		{
			get { float p = Mathf.Max(0f, Position); return clip == null || clip.length <= 0f ? 0f : loop ? p % clip.length : Mathf.Min(p, clip.length); }
			set { m_offset = value; m_start = Time.unscaledTime; }
		}

		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay)
		{
			if (clip == null) return;
			m_playing = true; m_paused = false;
			m_offset = -delay * pitch;
			m_start = Time.unscaledTime;
		}
		public void Stop() { m_playing = m_paused = false; m_offset = 0f; }
		public void Pause() { if (m_playing && !m_paused) { m_offset = Position; m_paused = true; } }
		public void UnPause() { if (m_paused) { m_paused = false; m_start = Time.unscaledTime; } }

		// Nothing is mixed, so the spectrum is silence.
		public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { System.Array.Clear(samples, 0, samples.Length); }

		internal override void RefreshActive()
		{
			base.RefreshActive();
			bool active = isActiveAndEnabled;
			if (active && !m_wasActive && playOnAwake) Play();
			else if (!active && m_wasActive) Stop();
			m_wasActive = active;
		}
	}

	public sealed class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000f;
	}

	public sealed class AudioHighPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000f;
	}

	public sealed class AudioDistortionFilter : Behaviour
	{
		public float distortionLevel = 0.5f;
	}

	public sealed class AudioEchoFilter : Behaviour { }
	public sealed class AudioReverbFilter : Behaviour { }
}
