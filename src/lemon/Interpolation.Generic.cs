using UnityEngine;

namespace lemon
{
    /// <summary>
    /// Base for actions that move val from m_start to m_end over a time with an ease; subclasses
    /// apply val in Step.
    /// </summary>
    public class Interpolation<T> : Action
    {

        public T val;

        protected T m_start;
        protected T m_end;

        //  1/time because we can't divide a float by a Color, we multiply with the inverse time
        protected float m_inverseTime;

        protected Ease m_ease;

        protected Interpolation(T start, T end, float time, Ease ease)
        {
            Set(start, end, time, ease);
        }

        public T start
        {
            get { return m_start; }
            set { m_start = value; }
        }

        public T end
        {
            get { return m_end; }
            set { m_end = value; }
        }

        public float time
        {
            get
            {
                // Gives the stored duration, e.g. m_inverseTime 4 gives 0.25 seconds.
                return 1f / m_inverseTime;
            }
            set
            {
                SetTime(value);
            }
        }

        public Ease ease
        {
            get { return m_ease; }
            set { m_ease = value; }
        }

        public void Set(T end)
        {
            m_end = end;
        }

        public void Set(T start, T end)
        {
            m_start = start;
            m_end = end;
        }

        public void Set(Ease ease)
        {
            m_ease = ease;
        }

        /// <summary>
        /// Leaves the start and val unchanged and rewinds the elapsed time to zero.
        /// </summary>
        public void Set(T end, float time, Ease ease)
        {
            SetTime(time);

            m_end = end;
            m_ease = ease;

            m_acccumTime = 0;
        }

        public void Set(T start, T end, float time, Ease ease)
        {
            SetTime(time);

            // val is set to start at once so it is valid before the first step.
            val = start;

            m_start = start;
            m_end = end;
            m_ease = ease;

            m_acccumTime = 0;
        }

        //  This  is provided so the user can set the time without explicitly calling Set but can change the time whilst a Interpolation is running
        public void SetTime(float time)
        {
            // A time of zero is not legal, so set it to something small
            if (time == 0f)
            {
                time = 0.01f;
            }

            // Only exactly zero is replaced; a negative time gives a negative inverse.
            m_inverseTime = 1f / time;
        }

        public float GetTime()
        {
            return 1f / m_inverseTime;
        }

        protected override void OnFinish()
        {
            val = m_end;
        }

        public override ActionStatus Seek(float seekTime, out float timeTaken)
        {
            // seekTime is made relative to the action by taking off its delay.
            float tTime = GetTime();
            float delay = GetDelay();
            seekTime -= delay;

            bool resetFlag = seekTime < 0;

            bool previousPaused = Status() == ActionStatus.Paused;

            // Elapsed time after the delay is kept within 0 to the duration, e.g. a duration of 2
            // and a seek of 5 gives 2 and finishes.
            m_acccumTime = Mathf.Clamp(seekTime, 0, tTime) + delay;
            timeTaken = m_acccumTime;

            // At the full duration the end value is applied directly instead of stepping.
            if (m_acccumTime == tTime + delay)
            {
                OnFinish();

                m_status = ActionStatus.Stopped;
            }
            else if (m_acccumTime > delay)
            {
                m_status = Step();
            }

            if (resetFlag)
            {
                //  Reset() is not enough to really reset the action
                Reset();
                m_statusPreviusPaused = ActionStatus.Stopped;
                m_status = ActionStatus.Stopped;

                // After the reset the value goes back to the start and one step applies it to the
                // target.
                val = m_start;
                Step();
            }

            // Pause is done after the status changes so a paused action stays paused after the
            // seek.
            if (previousPaused)
            {
                Pause();
            }

            return m_status;
        }

        /// <summary>
        /// Jumps straight to the end value without stepping.
        /// </summary>
        public override void SetComplete()
        {
            OnFinish();
        }
    }
}
