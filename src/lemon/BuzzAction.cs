/*
 * Shakes a Transform back and forth along a direction as a sine wave whose amplitude shrinks from
 * range to zero over time. OnStart records the starting world or local position and each Step
 * offsets from it. OnFinish and OnStop both put the target back there, so a finished or stopped
 * shake leaves no offset behind.
 */
using UnityEngine;

namespace lemon
{

    public class BuzzAction : Action
    {
        public Transform target;
        private Vector3 m_initialPosition;

        public int numWaves;

        // This vector is what explains the movement
        public Vector3 direction;

        // maximum maximum escaped from the original position
        public float range;

        /// <summary>
        /// the time of the movement
        /// </summary>
        public float time;

        // This ease function is used to the range from the «maximum escaped» setted as parameter (this.range) to the original position value.
        // (this motion will start from this.range and will end to 0)
        public Ease rangeFallDown;

        public bool useLocalPosition;

        /// <summary>
        /// This overload leaves useLocalPosition false, so the target moves in world space.
        /// </summary>
        public BuzzAction(Transform target, float time, int numWaves, Vector3 direction, float range, Ease rangeFallDown)
        {
            this.target = target;

            this.time = time;
            this.range = range;

            this.numWaves = numWaves;
            this.direction = direction;

            this.rangeFallDown = rangeFallDown;
        }

        public BuzzAction(Transform target, float time, int numWaves, Vector3 direction, float range, Ease rangeFallDown, bool useLocalPosition)
        {
            this.target = target;

            this.time = time;
            this.range = range;

            this.numWaves = numWaves;
            this.direction = direction;

            this.rangeFallDown = rangeFallDown;

            if (useLocalPosition)
            {
                this.useLocalPosition = true;
            }
        }

        /// <summary>
        /// Changes the shake without touching the ease or the space. Step reads these fields on
        /// every update, so a change made mid-run applies from the next update.
        /// </summary>
        public void Set(float time, int numWaves, Vector3 direction, float range)
        {
            this.time = time;
            this.range = range;

            this.numWaves = numWaves;
            this.direction = direction;
        }

        protected override void OnStart()
        {
            if (useLocalPosition)
            {
                m_initialPosition = target.localPosition;
            }
            else
            {
                m_initialPosition = target.position;   
            }
        }

        protected override void OnFinish()
        {
            if (useLocalPosition)
            {
                target.localPosition = m_initialPosition;
            }
            else
            {
                target.position = m_initialPosition;
            }
        }

        protected override void OnStop()
        {
            if (useLocalPosition)
            {
                target.localPosition = m_initialPosition;
            }
            else
            {
                target.position = m_initialPosition;
            }

            base.OnStop();
        }

        protected override ActionStatus Step()
        {
            // t is the fraction of time elapsed, clamped to 0..1 so the ease input stays in range
            // when the last step overshoots time.
            float t = Mathf.Clamp01(m_acccumTime / time);

            // The ease is fed 1 - t, so it is sampled from 1 at the start down to 0 at the end.
            // The amplitude is range times that sample.
            float rrange = range * Easings.InterpolateEase(rangeFallDown, 1 - t);

            // numWaves full sine periods fit into time. With time 1 and numWaves 4, the offset
            // crosses zero every 0.125 of accumulated time.
            float position = Mathf.Sin(m_acccumTime * numWaves * 2 * Mathf.PI / (time));

            if (useLocalPosition)
            {
                target.localPosition = m_initialPosition + direction * position * rrange;
            }
            else
            {
                target.position = m_initialPosition + direction * position * rrange;   
            }

            // Stops on the first step whose accumulated time has reached time.
            return (m_acccumTime >= time) ? ActionStatus.Stopped : ActionStatus.Started;
        }
    }

}
