/*
 * Plays sound effects from SoundLibrary on audio sources it requests from the library, and wraps
 * playback, volume tweens and clip loading as lemon Actions. Each component takes a sequential
 * instance index in Awake and passes it when requesting sources, and the first to wake becomes
 * main. PlaySound looks up the effect's settings, throttles repeats within the effect's time
 * window, scales volume by the effect, this player and the shared main volume, then starts the
 * clip and may schedule a stop and a fade-out. When an effect is missing, throttled or no source
 * is returned, callers get the library's dummy source instead.
 */
using UnityEngine;
using lemon;


namespace flatHeroes
{
    public class SoundEffectPlayer : MonoBehaviour
    {
        /// <summary>
        /// Starts its sound on the first Step and keeps running until that source stops playing.
        /// </summary>
        public class PlaySoundAction : Action
        {
            public SoundLibrary.EffectList effect;

            private SoundEffectPlayer soundEffectPlayer;

            public float startTime;
            public float endTime = -1.0f;
            public GameObject objectReference;
            public Vector3 positionEmitted = Vector3.zero;

            private AudioSource m_source;


            public PlaySoundAction(SoundEffectPlayer soundEffectPlayer, SoundLibrary.EffectList effect)
            {
                this.effect = effect;

                this.soundEffectPlayer = soundEffectPlayer;
            }

            public PlaySoundAction(SoundEffectPlayer soundEffectPlayer, SoundLibrary.EffectList effect, GameObject objectReference)
            {
                this.effect = effect;

                this.soundEffectPlayer = soundEffectPlayer;

                this.objectReference = objectReference;
            }
            
            public PlaySoundAction(SoundEffectPlayer soundEffectPlayer, SoundLibrary.EffectList effect, float startTime, float endTime)
            {
                this.effect = effect;

                this.soundEffectPlayer = soundEffectPlayer;

                this.startTime = startTime;
                this.endTime = endTime;
            }

            protected override void OnStart()
            {
                // Cleared on each start so a rerun plays the sound again instead of watching the
                // old source.
                m_source = null;
            }

            protected override ActionStatus Step()
            {
                if (m_source == null)
                {
                    // Passes this action's startTime, endTime, objectReference and
                    // positionEmitted, without looping.
                    m_source = soundEffectPlayer.PlaySound(effect, startTime, endTime, objectReference, positionEmitted);
                }

                return m_source.isPlaying ? ActionStatus.Running : ActionStatus.Stopped;
			}

			/// <summary>
			/// Seeking consumes no time and reports the action stopped, so a seek never replays the
			/// sound.
			/// </summary>
			public override ActionStatus Seek (float time, out float timeTaken)
			{
				timeTaken = 0;
				return ActionStatus.Stopped;
            }
        }

        /// <summary>
        /// Tweens a SoundEffectPlayer's volume, writing the interpolated value on each step and the
        /// exact end value on finish.
        /// </summary>
        public class PlayerVolumeInterpolation : FloatInterpolation
        {
            public SoundEffectPlayer target;
            public bool useCurrentValueAsStart;

            /// <summary>
            /// The 0 passed to the base is replaced by the target's current volume when OnStart
            /// runs.
            /// </summary>
            public PlayerVolumeInterpolation(SoundEffectPlayer target, float end, float time, Ease style)
                : base(0, end, time, style)
            {
                useCurrentValueAsStart = true;

                this.target = target;

                this.target = target;
            }
            
            public PlayerVolumeInterpolation(SoundEffectPlayer target, float start, float end, float time, Ease style)
                : base(start, end, time, style)
            {
                useCurrentValueAsStart = false;

                this.target = target;

                this.target = target;
            }
            
            protected override void OnStart()
            {
                if (useCurrentValueAsStart)
                {
                    // Read at start rather than at construction, so the tween begins from whatever
                    // volume the player has when the action runs.
                    m_start = target.volume;
                }

                base.OnStart();
            }
            
            protected override void OnFinish()
            {
                base.OnFinish();
                
                target.volume = end;
            }
            
            protected override ActionStatus Step()
            {
                ActionStatus status = base.Step();

                target.volume = val;
                
                return status;
            }
            
            /// <summary>
            /// Reverses the tween with start and end swapped and the opposite easing; m_start is
            /// taken as it stands at the call, so for the current-value constructor it holds the
            /// target's volume only after OnStart has run.
            /// </summary>
            public override Action GenerateInverse()
            {
                Ease styleInv = Easings.GetOpposite(m_ease);

                Action inverse = new SoundEffectPlayer.PlayerVolumeInterpolation(target, m_end, m_start, GetTime(), styleInv);

                inverse.CopyAttributes(this);

                return inverse;
            }
        }

        public class LoadSoundAction : Action
        {
            public SoundLibrary.EffectList effect;
            
            public LoadSoundAction(SoundLibrary.EffectList effect)
            {
                this.effect = effect;
            }
            
            protected override ActionStatus Step()
            {
                // Loading happens within this single step, and the action stops at once.
                SoundEffectPlayer.LoadSound(effect);

                return ActionStatus.Stopped;
            }
        }
        
        public class UnloadSoundAction : Action
        {
            public SoundLibrary.EffectList effect;
            
            public UnloadSoundAction(SoundLibrary.EffectList effect)
            {
                this.effect = effect;
            }
            
            protected override ActionStatus Step()
            {
                SoundEffectPlayer.UnloadSound(effect);

                return ActionStatus.Stopped;
            }
        }

        public SoundLibrary.EffectList justOneSound = SoundLibrary.EffectList.None;
        
        public bool stop = false;

        /// <summary>
        /// Shared counter handing each component its own index in Awake; the indices go to
        /// SoundLibrary when requesting sources.
        /// </summary>
        private static int m_instancesCount = 0;

        private int m_instancesIndex;

        public float m_volume = 1.0f;

        /// <summary>
        /// Static and shared by all players, so changing it scales every later PlaySound.
        /// </summary>
        public static float m_mainVolume = 1.0f;

        public static SoundEffectPlayer main { get; private set; }

        public float volume
        {
            get { return m_volume; }
            set { m_volume = value; }
        }

        public static float mainVolume
        {
            get { return m_mainVolume; }
            set { m_mainVolume = value; }
        }

        public static SoundEffectPlayer GenerateGameobject()
        {
            GameObject go = new GameObject("Sound Effect Player");

            SoundEffectPlayer sfx = go.AddComponent<SoundEffectPlayer>();

            return sfx;
        }

        void Awake()
        {
            if (main == null)
            {
                main = this;
            }

            // Every instance takes an index, including those that do not become main.
            m_instancesIndex = m_instancesCount++;
        }

        /// <summary>
        /// Loads the effect clip's audio data ahead of playback; UnloadSound releases it the same
        /// way.
        /// </summary>
        public static void LoadSound(SoundLibrary.EffectList effect)
        {
            SoundLibrary soundLibrary = SoundLibrary.Get();
            SoundEffect soundEffect = soundLibrary.GetSoundEffect(effect);

            AudioClip clip = soundEffect.GetClip();
            clip.LoadAudioData();
        }

        public static void UnloadSound(SoundLibrary.EffectList effect)
        {
            SoundLibrary soundLibrary = SoundLibrary.Get();
            SoundEffect soundEffect = soundLibrary.GetSoundEffect(effect);

            AudioClip clip = soundEffect.GetClip();
            clip.UnloadAudioData();
        }

	    /// <summary>
	    /// Each overload forwards to the full PlaySound with start time 0, an end time of -1 that
	    /// schedules no stop, and no looping unless given.
	    /// </summary>
	    public AudioSource PlaySound(SoundLibrary.EffectList effect)
        {
            return PlaySound(effect, 0, -1, null, Vector3.zero, false);
        }
	
	    public AudioSource PlaySound(SoundLibrary.EffectList effect, GameObject objectReference)
        {
            return PlaySound(effect, 0f, -1, objectReference, Vector3.zero, false);
        }

	    public AudioSource PlaySound(SoundLibrary.EffectList effect, Vector3 position)
        {
            return PlaySound(effect, 0f, -1, null, position, false);
        }
	
	    public AudioSource PlaySound(SoundLibrary.EffectList effect, bool looped)
        {
            return PlaySound(effect, 0f, -1, null, Vector3.zero, looped);
        }
	
	    public AudioSource PlaySound(SoundLibrary.EffectList effect, GameObject objectReference, bool looped)
        {
            return PlaySound(effect, 0f, -1, objectReference, Vector3.zero, looped);
        }

	    public AudioSource PlaySound(SoundLibrary.EffectList effect, Vector3 position, bool looped)
        {
            return PlaySound(effect, 0f, -1, null, position, looped);
        }

	    public AudioSource PlaySound(SoundLibrary.EffectList effect, float startTime, float endTime, GameObject objectReference, Vector3 position)
        {
            return PlaySound(effect, startTime, endTime, objectReference, position, false);
        }

        public AudioSource PlaySound(SoundLibrary.EffectList effect, float startTime, float endTime, GameObject objectReference, Vector3 position, bool looped)
        {
            SoundLibrary soundLibrary = SoundLibrary.Get();

            SoundEffect soundEffect = soundLibrary.GetSoundEffect(effect);

            if (soundEffect == null)
            {
                return soundLibrary.dummySource;
            }

            float volume = 1.0f;

            float pitch = 1.0f;

            float currentTime = Time.time;
            // Calls within windowTime of the previous one count as a combo: with AvoidPlayAfterX
            // and maxNumPlaysCombo 2, a burst of four calls plays the first three (combo 0, 1, 2)
            // and drops the fourth (combo 3).
            if (currentTime - soundEffect.lastPlayedTime <= soundEffect.windowTime)
            {
                // The time is refreshed even when the play is dropped, so a steady stream of calls
                // keeps the window open.
                soundEffect.lastPlayedTime = currentTime;
                soundEffect.comboCount++;

		        switch (soundEffect.timeWindowMode)
                {
                    case SoundEffect.TimeWindowMode.AvoidPlay:
                        return soundLibrary.dummySource;

                    case SoundEffect.TimeWindowMode.AvoidPlayAfterX:

                        if (soundEffect.comboCount > soundEffect.maxNumPlaysCombo)
                        {
                            return soundLibrary.dummySource;
                        }
                        break;
                }
            }
            else
            {
                // A call outside the window resets the combo count.
                soundEffect.comboCount = 0;
            }

	    	soundEffect.lastPlayedTime = currentTime;

            // Stored on the shared SoundEffect, so the latest call's object and position replace
            // earlier ones.
            soundEffect.referenceObject = objectReference;

            soundEffect.positionEmitted = position;

            volume = soundEffect.volume;

            pitch = soundEffect.pitch;

            float finalVol = volume * this.volume * mainVolume;

            // Near-silent sounds are skipped only when the trailer how-to test setting is on.
            if (finalVol <= 0.000001f && TestSettings.Get().trailerStageHowTo)
            {
                return soundLibrary.dummySource;
            }
            
            AudioSource source = null;

            // Sources that ignore time scale come from GetSourceRealTime, which has no looped
            // variant here; the loop flag is still set on that source below.
            if (soundEffect == null || soundEffect.affectedByTimeScale)
            {
                if (looped)
                {
                    // Sources are requested with the effect's own volume and pitch; the final
                    // values are written to the source below.
                    source = soundLibrary.GetSourceLooped(m_instancesIndex, volume, pitch, soundEffect.priority);
                }
                else
                {
                    source = soundLibrary.GetSource(m_instancesIndex, volume, pitch, soundEffect.priority);
                }
            }
            else
            {
                source = soundLibrary.GetSourceRealTime(m_instancesIndex, volume, pitch, soundEffect.priority);
            }

            if (source == null)
            {
                return soundLibrary.dummySource;
            }

            source.clip = soundEffect.GetClip();

            // e.g. effect volume 0.8, player volume 0.5 and main volume 1 give 0.4.
            source.volume = volume * this.volume * mainVolume;
            // Pitch follows the time scale at the moment of playing: pitch 1 at a time scale of
            // 0.5 plays at 0.5.
            source.pitch = pitch * Time.timeScale;
            source.loop = looped;
            source.priority = soundEffect.priority;
            source.panStereo = soundEffect.pan;

            // The later of the effect's and the caller's start time wins.
            startTime = Mathf.Max(soundEffect.startTime, startTime);

            // With no clip the source is returned without playing or scheduling anything.
            if (source.clip != null)
            {
                source.time = startTime;

                if (soundEffect.delay > 0)
                {
                    source.PlayDelayed(soundEffect.delay);
                }
                else
                {
                    source.Play();
                }

                // A stop is scheduled only for an end time inside the clip, and it is given
                // endTime plus the start offset, e.g. end 1.0 and start 0.2 give 1.2.
                if (endTime >= 0 && endTime < source.clip.length)
                {
                    new lemon.SoundStopAction(source, endTime + startTime).Execute();
                }

                if (soundEffect.fadeOutVolume)
                {
                    // The fade is fitted into the played duration: the clip length, capped by
                    // endTime when one is given.
                    float clipTimeDuration = source.clip.length;
                    
                    if (endTime >= 0)
                    {
                        clipTimeDuration = Mathf.Min(clipTimeDuration, endTime);
                    }
                    
                    float volumeFadeTime = Mathf.Min(clipTimeDuration, soundEffect.fadeOutVolumeTime);

                    // The target volume is the already scaled source volume times
                    // fadeOutVolumeFactor.
                    VolumeInterpolation volumeInterpolation = new VolumeInterpolation(source, source.volume * soundEffect.fadeOutVolumeFactor, volumeFadeTime, soundEffect.fadeOutVolumeStyle);

                    // A fade as long as the whole duration starts at once; a shorter one is
                    // delayed so it ends with that duration, e.g. a 3-second clip with a 1-second
                    // fade waits 2 seconds.
                    if (volumeFadeTime == clipTimeDuration)
                    {
                        volumeInterpolation.Execute();
                    }
                    else
                    {
                        new DelayedAction(volumeInterpolation, clipTimeDuration - volumeFadeTime).Execute();
                    }
                }
            }
			
			// Callers such as PlaySoundAction poll this source's isPlaying to learn when the sound
			// ends.
			return source;
        }
    }
}
