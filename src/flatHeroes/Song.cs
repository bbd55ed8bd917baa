/*
 * Defines an abstract song, whose playback and looping are supplied by subclasses over a list of
 * SoundSource2d, and SongLayer, a Sound that fades a single source in or out. SongLayer builds its
 * fade actions once in the constructor. Activate and Deactivate then retarget those same actions
 * at the given source and its filters, fill a parallel list with the fades that apply, and run it.
 * Deactivate runs that list followed by a mute step. Both stop any running fade first, so only one
 * fade set per layer is ever in flight.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes {
    [System.Serializable]
    public abstract class Song {
        public string name = "unnamed song";
        public float pitchFollowFactor = 8;

        [System.Serializable]
        public class SpectrumScale {
            public float a;
            public float b;
            public float c;
            public float d;
        }
        public SpectrumScale spectrumScale;

        /// <summary>
        /// Supplied by the owner through SetAudioSources; GetNumRequiredSources tells the owner how
        /// many to provide.
        /// </summary>
        protected List<SoundSource2d> m_sources;


        float m_pitch;
        float m_volume;
        bool m_isPlaying;
        bool m_loop;

        public int numRepetitionTimes;
        
        public abstract int GetNumRequiredSources();
        public void SetAudioSources( List<SoundSource2d> sources ) {
            m_sources = sources;
        }

        public abstract void Play();
        public abstract void Pause();
        public abstract void Stop();
        public abstract bool IsPlaying();

        /// <summary>
        /// The setter goes through the virtual SetPitch, so subclasses can push the value to their
        /// sources; the getter returns the stored value.
        /// </summary>
        public float pitch {
            get {
                return m_pitch;
            }
            set {
                SetPitch( value );
            }
        }

        public float volume {
            get {
                return m_volume;
            }
            set {
                SetVolume( value );
            }
        }

        public bool isPlaying {
            get {
                return IsPlaying();
            }
        }

        /// <summary>
        /// Stores the flag and then forwards it to the subclass through the abstract SetLoop.
        /// </summary>
        public bool loop {
            get {
                return m_loop;
            }
            set {
                m_loop = value;
                SetLoop( m_loop );

            }
        }

        public virtual void SetPitch( float pitch ) {
            m_pitch = pitch;
        }

        public virtual void SetVolume( float volume ) {
            m_volume = volume;
        }

        public abstract void SetLoop( bool loop );

        /// <summary>
        /// Empty by default; subclasses fill samples if they support spectrum data.
        /// </summary>
        public virtual void GetSpectrumData( float[] samples, int channel, FFTWindow window ) {

        }
    }


    [System.Serializable]
    public class SongLayer : Sound
    {
        public enum Type
        {
            Intro0,
            Count
        }
        public string name = string.Empty;
        public AudioClip clip;

        public bool active;
        public int minNumRepetitions;

        SoundSource2d m_source;

        /// <summary>
        /// Parallel list refilled by each Activate and Deactivate call with the fades that apply at
        /// that time.
        /// </summary>
        ActionParallelList fadeAction;
        /// <summary>
        /// Sequence of the parallel fades followed by the mute step, used only when fading out.
        /// </summary>
        ActionList fadeActionAndMute;

        VolumeInterpolation m_fadeVolumeAction;
        SoundMuteAction m_muteAction;

        ActionList m_fadeDistorsionAndActivate;
        AudioDistorsionLevelInterpolation m_fadeDistorsionAction;
        ActivateAudioDistorsionAction m_activateDistorsionAction;

        ActionList m_fadeLowPassCutoffAndActivate;
        AudioLowPassFilterCutOffInterpolation m_fadeLowPassFrequencyAction;
        ActivateLowPassFilterAction m_activateLowPassAction;

        ActionList m_fadeHighPassCutoffAndActivate;
        AudioHighPassFilterCutOffInterpolation m_fadeHighPassFrequencyAction;
        ActivateHighPassFilterAction m_activateHighPassAction;

        public SongLayer()
        {
            fadeInVolume = true;
            fadeOutVolume = true;

            // Placeholder targets; the real source and filters are assigned on each Activate or
            // Deactivate. Starting from the current value lets a fade-out begin from wherever a
            // fade-in left the volume.
            m_fadeVolumeAction = new VolumeInterpolation( (AudioSource)null, 0, 0, Ease.Linear );
            m_fadeVolumeAction.useCurrentValueAsStart = true;
            m_muteAction = new SoundMuteAction( null, true );

            m_fadeDistorsionAndActivate = new ActionList();
            m_fadeDistorsionAction = new AudioDistorsionLevelInterpolation( (AudioDistortionFilter)null, 0, 0, Ease.Linear );
            m_activateDistorsionAction = new ActivateAudioDistorsionAction( null, true );
            // Each filter fade is followed by an action that enables or disables the filter once
            // the fade ends.
            m_fadeDistorsionAndActivate.Add( m_fadeDistorsionAction );
            m_fadeDistorsionAndActivate.Add( m_activateDistorsionAction );

            m_fadeLowPassCutoffAndActivate = new ActionList();
            m_fadeLowPassFrequencyAction = new AudioLowPassFilterCutOffInterpolation( (AudioLowPassFilter)null, 0, 0, Ease.Linear );
            m_activateLowPassAction = new ActivateLowPassFilterAction( null, true );
            m_fadeLowPassCutoffAndActivate.Add( m_fadeLowPassFrequencyAction );
            m_fadeLowPassCutoffAndActivate.Add( m_activateLowPassAction );

            m_fadeHighPassCutoffAndActivate = new ActionList();
            m_fadeHighPassFrequencyAction = new AudioHighPassFilterCutOffInterpolation( (AudioHighPassFilter)null, 0, 0, Ease.Linear );
            m_activateHighPassAction = new ActivateHighPassFilterAction( null, true );
            m_fadeHighPassCutoffAndActivate.Add( m_fadeHighPassFrequencyAction );
            m_fadeHighPassCutoffAndActivate.Add( m_activateHighPassAction );

            fadeAction = new ActionParallelList();
            fadeActionAndMute = new ActionList();
            fadeActionAndMute.Add( fadeAction );
            fadeActionAndMute.Add( m_muteAction );
        }

        public AudioClip GetClip()
        {
            return clip;
        }

        public void Activate( Song song, SoundSource2d soundSource, bool avoidFadeIn )
        {
            // Exits if the layer is already active and a fade-in is wanted, or if the source has
            // no clip. With avoidFadeIn, an active layer still re-applies its levels.
            if( (active && !avoidFadeIn) || soundSource.source.clip == null )
            {
                return;
            }

            m_source = soundSource;
            AudioSource source = soundSource.source;
            // Enables the filters this layer's settings use before they are read and written
            // below.
            m_source.ActivateRequiedFilters( distorsionEffectEnabled, lowPassEffectEnable, highPassEffectEnable );
            AudioDistortionFilter df = m_source.distorsionFilter;
            AudioLowPassFilter lpf = m_source.lowPassFilter;
            AudioHighPassFilter hpf = m_source.highPassFilter;

            active = true;
            source.mute = false;

            // Stops any in-progress fade-in or fade-out before the shared actions are retargeted
            // and reused.
            fadeActionAndMute.Stop();
            fadeAction.Stop();
            fadeAction.Clear();

            // Target volume is the song volume times the layer volume; for example, 0.8 × 0.5 =
            // 0.4. This and the filter settings below are applied at once and are the final values
            // when no fade runs.
            float startVol = song.volume * volume;
            source.volume = startVol;
            df.distortionLevel = distortionLevel;
            lpf.cutoffFrequency = lowPassCutoffFrequency;
            hpf.cutoffFrequency = highPassCutoffFrequency;

            if( source.clip != null && !avoidFadeIn )
            {
                float remainingTime = source.clip.length;

                if( fadeInVolume )
                {
                    // A fade cannot last longer than the clip; for example, a 3 s clip with a 5 s
                    // fade time fades over 3 s.
                    float fadeTime = Mathf.Min(remainingTime, fadeInVolumeTime);

                    // Starts below the target and rises back to it; for example, 0.4 × 0.25 starts
                    // at 0.1 and fades to 0.4.
                    source.volume *= fadeInVolumeFactor;

                    m_fadeVolumeAction.target = source;
                    m_fadeVolumeAction.end = startVol;
                    m_fadeVolumeAction.time = fadeTime;
                    m_fadeVolumeAction.ease = fadeInVolumeStyle;

                    fadeAction.Add( m_fadeVolumeAction );
                }

                if( distorsionEffectEnabled && fadeInDistorsion && initialDistorsonLevel != distortionLevel )
                {
                    float fadeTime = Mathf.Min(remainingTime, fadeInDistorsonTime);

                    df.distortionLevel = initialDistorsonLevel;

                    m_fadeDistorsionAction.target = df;
                    m_fadeDistorsionAction.end = distortionLevel;
                    m_fadeDistorsionAction.time = fadeTime;
                    m_fadeDistorsionAction.ease = fadeInDistorsonStyle;

                    // After the fade, the filter stays on only when the target distortion level is
                    // nonzero.
                    m_activateDistorsionAction.activate = !(distortionLevel == 0);

                    fadeAction.Add( m_fadeDistorsionAndActivate );
                }

                if( lowPassEffectEnable && fadeInLowPassEffect && lowPassCutoffFrequency != startLowPassEffectLevel )
                {
                    float fadeTime = Mathf.Min(remainingTime, fadeInLowPassEffectTime);

                    lpf.cutoffFrequency = startLowPassEffectLevel;

                    m_fadeLowPassFrequencyAction.target = lpf;
                    m_fadeLowPassFrequencyAction.end = lowPassCutoffFrequency;
                    m_fadeLowPassFrequencyAction.time = fadeTime;
                    m_fadeLowPassFrequencyAction.ease = fadeInLowPassEffectStyle;

                    // A target cutoff of 0 turns the low-pass filter off after the fade.
                    m_activateLowPassAction.activate = !(lowPassCutoffFrequency == 0);

                    fadeAction.Add( m_fadeLowPassCutoffAndActivate );
                }

                
                if( highPassEffectEnable && fadeInHighPassEffect && highPassCutoffFrequency != startHighPassEffectLevel )
                {
                    float fadeTime = Mathf.Min(remainingTime, fadeInHighPassEffectTime);

                    hpf.cutoffFrequency = startHighPassEffectLevel;

                    m_fadeHighPassFrequencyAction.target = hpf;
                    m_fadeHighPassFrequencyAction.end = highPassCutoffFrequency;
                    m_fadeHighPassFrequencyAction.time = fadeTime;
                    m_fadeHighPassFrequencyAction.ease = fadeInHighPassEffectStyle;

                    // A target cutoff of exactly 22000 Hz turns the high-pass filter off after the
                    // fade.
                    m_activateHighPassAction.activate = !(highPassCutoffFrequency == 22000);

                    fadeAction.Add( m_fadeHighPassCutoffAndActivate );
                }

                // Runs only the parallel fades, without the mute step; if no fade was added, the
                // immediate values set above stand.
                if( fadeAction.Count() != 0 )
                {
                    fadeAction.Execute();
                }
            }
        }

        public void Deactivate( SoundSource2d soundSource, bool avoidFadeOut )
        {
            // Exits if the layer is already inactive, unless the caller forces the deactivation
            // with avoidFadeOut.
            if( !active && !avoidFadeOut )
            {
                return;
            }

            active = false;
            AudioSource source = soundSource.source;
            AudioDistortionFilter df = soundSource.distorsionFilter;
            AudioLowPassFilter lpf = soundSource.lowPassFilter;
            AudioHighPassFilter hpf = soundSource.highPassFilter;
            m_muteAction.source = source;

            fadeActionAndMute.Stop();
            fadeAction.Stop();
            fadeAction.Clear();

            if( source.clip != null && !avoidFadeOut )
            {
                // Fades are capped by the time left in the clip; for example, 7 s into a 10 s clip
                // leaves 3 s.
                float remainingTime = source.clip.length - source.time;

                if( fadeOutVolume && fadeOutVolumeFactor != 1 )
                {
                    float fadeTime = Mathf.Min( remainingTime, fadeOutVolumeTime );

                    // If a fade-in is still running, source.volume is a mid-fade value, so the
                    // fade-in's target volume is used as the base instead.
                    float vol = volume * source.volume;

                    if( m_fadeVolumeAction.isActive )
                    {
                        vol = m_fadeVolumeAction.end * volume;
                    }

                    m_fadeVolumeAction.target = source;
                    // Fades toward the base volume scaled by the fade-out factor; the check above
                    // skips this when the factor is 1, which would leave the volume unchanged.
                    m_fadeVolumeAction.end = vol * fadeOutVolumeFactor;
                    m_fadeVolumeAction.time = fadeTime;
                    m_fadeVolumeAction.ease = fadeOutVolumeStyle;
                    // The mute action points at this same source, so the mute step affects the
                    // source set here.
                    m_muteAction.source = source;

                    fadeAction.Add( m_fadeVolumeAction );
                }

                if( distorsionEffectEnabled && fadeOutDistorson && df.distortionLevel != fadeOutDistorsionLevel )
                {
                    float fadeTime = Mathf.Min( remainingTime, fadeOutDistorsonTime );

                    m_fadeDistorsionAction.target = df;
                    m_fadeDistorsionAction.end = fadeOutDistorsionLevel;
                    m_fadeDistorsionAction.time = fadeTime;
                    m_fadeDistorsionAction.ease = fadeOutDistorsonStyle;

                    fadeAction.Add( m_fadeDistorsionAction );
                }

                if( lowPassEffectEnable && fadeInLowPassEffect && lpf.cutoffFrequency != endLowPassEffectLevel )
                {
                    float fadeTime = Mathf.Min( remainingTime, fadeOutLowPassEffectTime );

                    m_fadeLowPassFrequencyAction.target = lpf;
                    m_fadeLowPassFrequencyAction.end = endLowPassEffectLevel;
                    m_fadeLowPassFrequencyAction.time = fadeTime;
                    m_fadeLowPassFrequencyAction.ease = fadeOutLowPassEffectStyle;

                    fadeAction.Add( m_fadeLowPassFrequencyAction );
                }
                
                if( highPassEffectEnable && fadeInHighPassEffect && hpf.cutoffFrequency != endHighPassEffectCutoff )
                {
                    float fadeTime = Mathf.Min( remainingTime, fadeOutHighPassEffectTime );

                    m_fadeHighPassFrequencyAction.target = hpf;
                    m_fadeHighPassFrequencyAction.end = endHighPassEffectCutoff;
                    m_fadeHighPassFrequencyAction.time = fadeTime;
                    m_fadeHighPassFrequencyAction.ease = fadeOutHighPassEffectStyle;

                    fadeAction.Add( m_fadeHighPassFrequencyAction );
                }
            }

            // The mute step runs only after every parallel fade has finished. With no fade to run,
            // including every avoidFadeOut call, the source is muted at once.
            if( fadeAction.Count() != 0 )
            {
                fadeActionAndMute.Execute();
            }
            else
            {
                source.mute = true;
            }
        }
    }
}
