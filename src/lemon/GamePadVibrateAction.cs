/*
 * Drives gamepad rumble from a float interpolation. GamePadVibrateAction sends the current value
 * to one rotor of one pad on every step and sets that rotor to 0 when it finishes or is stopped.
 * VibrateAllGamePads rebuilds four such children, for pad indices 0 to 3, on each start. Both set
 * timeMode to TimeMode.Real.
 */
using UnityEngine;

namespace lemon
{
    public class GamePadVibrateAction : FloatInterpolation
    {
        private int m_gamePadIndex;
        private VibrateRotor m_rotor;

        public GamePadVibrateAction(int gamepadIndex, VibrateRotor rotor, float start, float end, float time, Ease style = Ease.Linear) : base(start, end, time, style)
        {
            m_gamePadIndex = gamepadIndex;
            m_rotor = rotor;

            timeMode = TimeMode.Real;
        }

        public void SetGamePadIndex(int index)
        {
            m_gamePadIndex = index;
        }

        public void SetRotor(VibrateRotor rotor)
        {
            m_rotor = rotor;
        }

        protected override void OnFinish()
        {
            GamePad.Vibrate(m_gamePadIndex, m_rotor, 0);
        }

        protected override void OnStop()
        {
            OnFinish();
        }

        protected override ActionStatus Step()
        {
            // base.Step advances val first, so the pad receives this update's value.
            ActionStatus ret = base.Step();

            GamePad.Vibrate(m_gamePadIndex, m_rotor, val);

            return ret;
        }

        /// <summary>
        /// The inverse is only a wait of the same length, so a reversed sequence keeps the timing
        /// but plays no rumble.
        /// </summary>
        public override Action GenerateInverse()
        {
            return new WaitAction(GetTime());
        }

        public override ActionStatus Seek(float seekTime, out float timeTaken)
        {
            bool previusPaused = m_status == ActionStatus.Paused;
            timeTaken = 0f;

            // A seek to zero or before changes only the status and keeps the pause if there was
            // one. The accumulated time and the pad are left untouched.
            if (seekTime <= 0f)
            {
                m_statusPreviusPaused = ActionStatus.Stopped;
                m_status = previusPaused ? ActionStatus.Paused : ActionStatus.Stopped;

                return m_status;
            }

            float ttime = GetTime(); ;
            // Mathf.Min clamps the seek to the full duration, so only a seek at or beyond it
            // makes the status Stopped.
            timeTaken = Mathf.Min(seekTime, ttime);

            m_acccumTime = timeTaken;

            ActionStatus statusPreviusPaused = ActionStatus.Started;
            // For a duration of 2, a seek of 1 leaves the action Started and a seek of 3 marks it
            // Stopped.
            if (m_acccumTime >= ttime || m_acccumTime == 0)
            {
                statusPreviusPaused = ActionStatus.Stopped;
            }

            m_statusPreviusPaused = statusPreviusPaused;

            // While the action is paused, m_status stays Paused and only m_statusPreviusPaused
            // takes the new status.
            if (m_status != ActionStatus.Paused)
            {
                m_status = statusPreviusPaused;
            }

            if (previusPaused)
            {
                Pause();
            }

            return m_status;
        }
    }


    public class VibrateAllGamePads : ActionParallelList
    {
        public VibrateRotor rotor;
        public float start;
        public float end;
        public float time;
        public Ease style;


        public VibrateAllGamePads(VibrateRotor rotor, float start, float end, float time, Ease style)
        {
            this.rotor = rotor;
            this.start = start;
            this.end = end;
            this.time = time;
            this.style = style;

            timeMode = TimeMode.Real;
        }

        /// <summary>
        /// Clearing first keeps repeated starts from piling up children. Each start uses the
        /// current rotor, start, end, time and style fields.
        /// </summary>
        protected override void OnStart()
        {
            Clear();

            for(int i = 0; i < 4; i++)
            {
                Add(new GamePadVibrateAction(i, rotor, start, end, time, style));
            }

            base.OnStart();
        }
    }
}
