/*
 * Drives high-definition rumble from four float interpolations: low and high amplitude, and low
 * and high frequency. GamePadVibrateHDAction runs the four as children of a parallel list. After
 * each step advances them, it sends their values to one pad and device, and it sends zeros when it
 * finishes or is stopped. VibrateHDAllGamePads builds one such child for each pad index 0 to 3 on
 * every start.
 */
using UnityEngine;


namespace lemon
{
    /// <summary>
    /// Runs a high-definition rumble on all four pad slots; each slot runs a copy of the same four
    /// interpolations.
    /// </summary>
    public class VibrateHDAllGamePads : ActionParallelList
    {

        /// <summary>
        /// These originals are not run here; OnStart only clones them.
        /// </summary>
        public VibrateDeviceHD m_vibrateDevice;

        public FloatInterpolation m_lowAmplitude;
        public FloatInterpolation m_lowFrequency;
        public FloatInterpolation m_highAmplitude;
        public FloatInterpolation m_highFrequency;

        public VibrateHDAllGamePads(VibrateDeviceHD vibrateDeviceHD,
                                    FloatInterpolation lowAmplitude, FloatInterpolation lowFrequency, FloatInterpolation highAmplitude, FloatInterpolation highFrequency)
        {
            m_vibrateDevice = vibrateDeviceHD;

            m_lowAmplitude = lowAmplitude;
            m_lowFrequency = lowFrequency;
            m_highAmplitude = highAmplitude;
            m_highFrequency = highFrequency;

            timeMode = TimeMode.Real;
        }

        protected override void OnStart()
        {
            // Clear drops the children from an earlier start, so each run has exactly four.
            Clear();

            // Each pad gets its own copy of the curves, since a child list steps its curves on every update.
            for (int i = 0; i < 4; i++)
            {
                Add(new GamePadVibrateHDAction(i, m_vibrateDevice, (FloatInterpolation)m_lowAmplitude.Clone(), (FloatInterpolation)m_lowFrequency.Clone(),
                    (FloatInterpolation)m_highAmplitude.Clone(), (FloatInterpolation)m_highFrequency.Clone()));
            }

            // The base start runs after the new children are in place.
            base.OnStart();
        }
    }

    public class GamePadVibrateHDAction : ActionParallelList
    {
        private int m_gamePadIndex;

        public VibrateDeviceHD m_vibrateDevice;

        public FloatInterpolation m_lowAmplitude;
        public FloatInterpolation m_lowFrequency;
        public FloatInterpolation m_highAmplitude;
        public FloatInterpolation m_highFrequency;

        /// <summary>
        /// When true, each value sent is scaled by its own random factor between 0.9 and 1.1.
        /// </summary>
        public bool randomise = true;

        public GamePadVibrateHDAction(int gamepadIndex, VibrateDeviceHD vibrateDeviceHD , 
                                        FloatInterpolation lowAmplitude , FloatInterpolation lowFrequency , FloatInterpolation highAmplitude , FloatInterpolation highFrequency)
        {
            m_gamePadIndex = gamepadIndex;
            m_vibrateDevice = vibrateDeviceHD;

            timeMode = TimeMode.Real;

            m_lowAmplitude = lowAmplitude;
            m_lowFrequency = lowFrequency;
            m_highAmplitude = highAmplitude;
            m_highFrequency = highFrequency;

            // The curves become children here, so the parallel list advances them, and the val
            // reads in Step see the current values.
            Add(m_lowAmplitude);
            Add(m_lowFrequency);
            Add(m_highAmplitude);
            Add(m_highFrequency);
        }

        public void SetGamePadIndex(int index)
        {
            m_gamePadIndex = index;
        }

        public void SetVibrateDevice(VibrateDeviceHD vibrateDeviceHD)
        {
            m_vibrateDevice = vibrateDeviceHD;
        }

        /// <summary>
        /// Sends zeros for all four values so the pad goes quiet. OnStop reuses this.
        /// </summary>
        protected override void OnFinish()
        {
            GamePad.VibrateHD(m_gamePadIndex, m_vibrateDevice, 0, 0, 0, 0);
        }

        protected override void OnStop()
        {
            OnFinish();
        }

        protected override ActionStatus Step()
        {
            ActionStatus ret = base.Step();

            // Each value gets a fresh random factor on every update. A low amplitude of 0.5 is
            // sent as something between 0.45 and 0.55.
            if (randomise)
            {
                GamePad.VibrateHD(m_gamePadIndex, m_vibrateDevice, m_lowAmplitude.val * Random.Range(0.9f, 1.1f),
                                                                   m_lowFrequency.val * Random.Range(0.9f, 1.1f),
                                                                   m_highAmplitude.val * Random.Range(0.9f, 1.1f),
                                                                   m_highFrequency.val * Random.Range(0.9f, 1.1f));
            }
            else
            {
                GamePad.VibrateHD(m_gamePadIndex, m_vibrateDevice, m_lowAmplitude.val, m_lowFrequency.val, m_highAmplitude.val, m_highFrequency.val);
            }
            
            return ret;
        }
    }
}
