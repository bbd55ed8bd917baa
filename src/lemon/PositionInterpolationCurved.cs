/*
 * Moves a transform from start to end along an arc. The straight-line value from the Vector3
 * interpolation base is pushed sideways, perpendicular to both the travel direction and
 * curveNormal, by an amount that rises from zero to a peak midway and falls back. OnStart settles
 * the start and caches the travel direction, which Step needs, so OnStart must run before the
 * first Step. The inverse is a straight PositionInterpolation.
 */
using System;
using UnityEngine;

#pragma warning disable 0618

namespace lemon
{
    /// Изменит положение объекта с использованием интерполяции по дуге
    [Serializable]
    public class PositionInterpolationCurved : Vector3Interpolation
    {
        public Transform target;
        public float curveStrength;
        public Vector3 curveNormal;
        public bool useLocalValues;
        public bool useCurrentValueAsStart;
        /// <summary>
        /// End minus start, cached in OnStart, so the sideways offset scales with the travel
        /// distance.
        /// </summary>
        private Vector3 m_direction;

        // ---------------------------------------------------

        public PositionInterpolationCurved(Transform target, Vector3 start, Vector3 end, float time, Ease style, float curveStrength, Vector3 curveNormal) : base(start, end, time, style)
        {
            useLocalValues = true;
            this.target = target;
            this.curveStrength = curveStrength;
            this.curveNormal = curveNormal;
        }

        // ---------------------------------------------------

        public PositionInterpolationCurved(Transform target, Vector3 end, float time, Ease style, float curveStrength, Vector3 curveNormal) : base(target.localPosition, end, time, style)
        {
            // The start passed to the base is the local position at construction, matching the
            // local-space default set below. With the flag false, that value is used as it is.
            useCurrentValueAsStart = false;
            useLocalValues = true;
            this.target = target;
            this.curveStrength = curveStrength;
            this.curveNormal = curveNormal;
        }

        // ---------------------------------------------------
        
        public virtual void Set(Transform target)
        {
            this.target = target;
        }

        // ---------------------------------------------------

        public void SetLocal(bool local)
        {
            useLocalValues = local;
        }

        // ---------------------------------------------------

        protected override void OnStart()
        {
            if (useCurrentValueAsStart)
            {
                if (useLocalValues)
                {
                    m_start = target.localPosition;
                }
                else
                {
                    m_start = target.position;
                }
            }
            // Computed after the start is final. When start equals end the vector is zero, its
            // normalized form is zero, and no arc is added.
            m_direction = m_end - m_start;
        }

        // ---------------------------------------------------

        protected override void OnFinish()
        {
            base.OnFinish();
            if (useLocalValues)
            {
                target.localPosition = val;
            }
            else
            {
                target.position = val;
            }
        }

        // ---------------------------------------------------

        protected override ActionStatus Step()
        {
            ActionStatus result = base.Step();
            Vector3 currentVal = val;
            // The sideways axis. For example, travel (10,0,0) with curveNormal (0,1,0) gives
            // (0,0,1).
            Vector3 cross = Vector3.Cross(m_direction.normalized, curveNormal);
            // The ease argument is 1-|2t-1|, with t=m_acccumTime/time; it is 0 at t=0, 1 at t=0.5
            // and 0 at t=1. With the example above and curveStrength 0.2, the midpoint offset is
            // (0,0,1)*10*0.2 times the eased value at 1.
            currentVal += cross * m_direction.magnitude * curveStrength * Easings.InterpolateEase(ease, 1f - Mathf.Abs(2.0f * (m_acccumTime / time) - 1.0f));
            if (useLocalValues)
            {
                target.localPosition = currentVal;
            }
            else
            {
                target.position = currentVal;
            }
            return result;
        }

        // ---------------------------------------------------

        public override Action GenerateInverse()
        {
            Ease newStyle = Easings.GetOpposite(m_ease);
            // The inverse is a straight line: it swaps start and end but adds no arc.
            PositionInterpolation action = new PositionInterpolation(target, m_end, m_start, GetTime(), newStyle);
            action.CopyAttributes(this);
            action.useLocalValues = useLocalValues;
            return action;
        }
    }
}
