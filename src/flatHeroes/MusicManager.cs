using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Plays the game music: one song at a time from SongsLibrary, taken in playList order (or the
	/// library order when the list is empty), with the user volume, a game volume that fades, a
	/// pitch that follows the time scale, and layers switched by the screens or, during play, by
	/// gamePlayExperience. Get() returns the instance set in Awake.
	/// </summary>
	public class MusicManager : MonoBehaviour
	{
		public string[] playList = new string[0];
		public int numSources = 4;

		/// <summary>
		/// How far the current match has gone, 0 to 1. Outside solo mode, layer i of n sounds once
		/// it reaches i / n.
		/// </summary>
		public static float gamePlayExperience;
		public static Song currentSong { get; private set; }

		public float userVolume = 0.35f;
		public float gameVolume = 1.0f;
		public float pitchFactor = 1.0f;
		public bool followTimeScale = true;

		private List<SoundSource2d> m_sources = new List<SoundSource2d>();
		private int m_playListIndex = -1;
		private int m_numRepetitions;
		private bool m_paused;
		private bool m_wasPlaying;
		private bool m_soloLayers = true;
		private bool[] m_layerMask = new bool[0];
		private bool[] m_appliedMask = new bool[0];
		private MusicGameVolumeInterpolation m_volumeInterpolation;
		private GameExperienceInterpolarion m_experienceInterpolation;
		private ActionList m_nextSmooth;

		private static MusicManager ms_instance;

		public static MusicManager Get() { return ms_instance; }

		void Awake()
		{
			ms_instance = this;
			m_volumeInterpolation = new MusicGameVolumeInterpolation(gameVolume, 0.1f, Ease.Linear);
			m_experienceInterpolation = new GameExperienceInterpolarion(0, 0.1f, Ease.Linear);
			m_nextSmooth = new ActionList();
			m_nextSmooth.timeMode = TimeMode.Real;
		}

		public void Init()
		{
			while (m_sources.Count < numSources)
				m_sources.Add(new SoundSource2d(transform, "Music Source " + m_sources.Count));
		}

		public bool loop
		{
			get { return currentSong != null && currentSong.loop; }
			set { if (currentSong != null) currentSong.loop = value; }
		}

		/// <summary>
		/// The first num sources, growing the pool when a song needs more.
		/// </summary>
		public List<SoundSource2d> GetAudioSources(int num)
		{
			numSources = Mathf.Max(numSources, num);
			Init();
			return m_sources.GetRange(0, num);
		}

		/// <summary>
		/// Resumes a paused song, restarts a finished one, or starts the first of the list.
		/// </summary>
		public void Play()
		{
			if (currentSong == null)
			{
				Next();
			}
			else if (m_paused)
			{
				m_paused = false;
				LayeredSong layered = currentSong as LayeredSong;
				if (layered != null)
					layered.Resume();
				else
					currentSong.Play();
			}
			else if (!currentSong.isPlaying)
			{
				currentSong.Play();
			}
		}

		public void Pause()
		{
			if (currentSong == null)
				return;
			m_paused = true;
			currentSong.Pause();
		}

		public void PlaySong(string songName)
		{
			Song song = SongsLibrary.Get() != null ? SongsLibrary.Get().GetSong(songName) : null;
			if (song == null)
			{
				Debug.LogWarning("Song not found: " + songName);
				return;
			}
			PlaySong(song);
		}

		void PlaySong(Song song)
		{
			if (currentSong != null)
				currentSong.Stop();
			song.SetAudioSources(GetAudioSources(song.GetNumRequiredSources()));
			song.volume = userVolume * gameVolume;
			song.pitch = GetTargetPitch();
			currentSong = song;
			m_paused = false;
			m_wasPlaying = false;
			m_numRepetitions = 0;
			song.Play();
			m_appliedMask = new bool[0];
		}

		/// <summary>
		/// Plays the song after the current one in the list; with no list, the next of the library.
		/// </summary>
		public void Next()
		{
			int count = playList.Length > 0 ? playList.Length : (SongsLibrary.Get() != null ? SongsLibrary.Get().GetNumSongs() : 0);
			if (count == 0)
				return;
			m_playListIndex = (m_playListIndex + 1) % count;
			if (playList.Length > 0)
				PlaySong(playList[m_playListIndex]);
			else
				PlaySong(SongsLibrary.Get().GetSong(m_playListIndex));
		}

		/// <summary>
		/// Fades the game volume out in time, changes song, and fades back to the volume it had.
		/// </summary>
		public void NextSmooth(float time)
		{
			m_nextSmooth.Stop();
			m_nextSmooth.Clear();
			m_nextSmooth.Add(new MusicGameVolumeInterpolation(0, time, Ease.InQuad));
			m_nextSmooth.Add(new DelegateAction(Next));
			m_nextSmooth.Add(new MusicGameVolumeInterpolation(gameVolume, time, Ease.OutQuad));
			m_nextSmooth.Execute();
		}

		public bool IsCurrentSongInAnyList()
		{
			if (currentSong == null)
				return false;
			if (playList.Length == 0)
				return SongsLibrary.Get() != null && SongsLibrary.Get().DoesSongExists(currentSong.name);
			return System.Array.IndexOf(playList, currentSong.name) >= 0;
		}

		public void SetGameVolume(float volume, float time)
		{
			SetGameVolume(volume, time, Ease.Linear);
		}

		public void SetGameVolume(float volume, float time, Ease ease)
		{
			m_volumeInterpolation.Stop();
			m_volumeInterpolation.Set(volume, time, ease);
			m_volumeInterpolation.Execute();
		}

		public void SetGameExperience(float experience, float time)
		{
			SetGameExperience(experience, time, Ease.Linear);
		}

		public void SetGameExperience(float experience, float time, Ease ease)
		{
			m_experienceInterpolation.Stop();
			m_experienceInterpolation.Set(experience, time, ease);
			m_experienceInterpolation.Execute();
		}

		/// <summary>
		/// Turns the layer on and lets gamePlayExperience add the layers above it.
		/// </summary>
		public void ActivateSongLayer(SongLayer.Type layer)
		{
			m_soloLayers = false;
			SetMask(new SongLayer.Type[] { layer });
		}

		public void ActivateSongLayerSolo(SongLayer.Type layer)
		{
			ActivateSongLayersSolo(new SongLayer.Type[] { layer });
		}

		/// <summary>
		/// Only the given layers sound, whatever gamePlayExperience is.
		/// </summary>
		public void ActivateSongLayersSolo(SongLayer.Type[] layers)
		{
			m_soloLayers = true;
			SetMask(layers);
		}

		void SetMask(SongLayer.Type[] layers)
		{
			m_layerMask = new bool[(int)SongLayer.Type.Count];
			for (int i = 0; i < layers.Length; ++i)
				m_layerMask[(int)layers[i]] = true;
			m_appliedMask = new bool[0];
		}

		public void SetDarkAudioEnabled(bool enabled)
		{
			DarkAudio darkAudio = GetComponent<DarkAudio>();
			if (darkAudio == null)
				return;
			darkAudio.SetDarkAudio(enabled);
			if (darkAudio.reverbFilter != null)
				darkAudio.reverbFilter.enabled = enabled;
			if (darkAudio.echoFilter != null)
				darkAudio.echoFilter.enabled = enabled;
		}

		float GetTargetPitch()
		{
			return pitchFactor * (followTimeScale ? Time.timeScale : 1.0f);
		}

		void Update()
		{
			if (currentSong == null)
				return;
			// Set only on change, so layer fades running on the sources are not overwritten.
			float volume = userVolume * gameVolume;
			if (currentSong.volume != volume)
				currentSong.volume = volume;
			currentSong.pitch = Mathf.Lerp(currentSong.pitch, GetTargetPitch(), Mathf.Clamp01(currentSong.pitchFollowFactor * Time.unscaledDeltaTime));
			UpdateLayers();
			bool playing = currentSong.isPlaying;
			// Only a song that was heard to play counts as ended; a song without sound does not
			// make the list spin.
			if (!m_paused && m_wasPlaying && !playing)
			{
				m_wasPlaying = false;
				// A song that ended plays numRepetitionTimes more times, then the next one follows.
				if (m_numRepetitions < currentSong.numRepetitionTimes)
				{
					m_numRepetitions++;
					currentSong.Play();
				}
				else
				{
					Next();
				}
			}
			m_wasPlaying |= playing;
		}

		void UpdateLayers()
		{
			LayeredSong layered = currentSong as LayeredSong;
			if (layered == null)
				return;
			int numLayers = layered.GetNumRequiredSources();
			bool[] mask = new bool[numLayers];
			for (int i = 0; i < numLayers; ++i)
			{
				bool chosen = i < m_layerMask.Length && m_layerMask[i];
				mask[i] = chosen || (!m_soloLayers && i > 0 && gamePlayExperience >= (float)i / numLayers);
			}
			if (System.Linq.Enumerable.SequenceEqual(mask, m_appliedMask))
				return;
			m_appliedMask = mask;
			layered.SetActiveLayers(mask);
		}

		/// <summary>
		/// Resumes the music that a boss intro paused.
		/// </summary>
		public class ResumeMusicAction : Action
		{
			protected override ActionStatus Step()
			{
				MusicManager.Get().Play();
				return ActionStatus.Stopped;
			}
		}

		/// <summary>
		/// Fades the game volume from its value at start to end.
		/// </summary>
		public class MusicGameVolumeInterpolation : FloatInterpolation
		{
			public MusicGameVolumeInterpolation(float end, float time, Ease style) : base(0, end, time, style) { }

			protected override void OnStart()
			{
				m_start = MusicManager.Get().gameVolume;
				base.OnStart();
			}

			protected override ActionStatus Step()
			{
				ActionStatus status = base.Step();
				MusicManager.Get().gameVolume = val;
				return status;
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				MusicManager.Get().gameVolume = end;
			}
		}

		/// <summary>
		/// Moves the pitch factor from its value at start to end.
		/// </summary>
		public class MusicGamePitchFactorInterpolation : FloatInterpolation
		{
			public MusicGamePitchFactorInterpolation(float end, float time, Ease style) : base(0, end, time, style) { }

			protected override void OnStart()
			{
				m_start = MusicManager.Get().pitchFactor;
				base.OnStart();
			}

			protected override ActionStatus Step()
			{
				ActionStatus status = base.Step();
				MusicManager.Get().pitchFactor = val;
				return status;
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				MusicManager.Get().pitchFactor = end;
			}
		}

		/// <summary>
		/// Moves gamePlayExperience from its value at start to end.
		/// </summary>
		public class GameExperienceInterpolarion : FloatInterpolation
		{
			public GameExperienceInterpolarion(float end, float time, Ease style) : base(0, end, time, style) { }

			protected override void OnStart()
			{
				m_start = MusicManager.gamePlayExperience;
				base.OnStart();
			}

			protected override ActionStatus Step()
			{
				ActionStatus status = base.Step();
				MusicManager.gamePlayExperience = val;
				return status;
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				MusicManager.gamePlayExperience = end;
			}
		}
	}
}
