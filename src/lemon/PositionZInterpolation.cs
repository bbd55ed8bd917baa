/*
 * Tweens only the world z coordinate of a transform on the float interpolation base, keeping the
 * live x and y when position is rebuilt after each base Step and in OnFinish. If
 * useCurrentValueAsStart is set, OnStart reads the world z as the start. GenerateInverse swaps
 * start and end and uses the opposite ease.
 */
using System;
using UnityEngine;

#pragma warning disable 0618

namespace lemon
{
    /// Изменит положение z объекта с использованием интерполяции
    [Serializable]
    public class PositionZInterpolation : FloatInterpolation
    {
        private Transform m_target;
        public bool useLocalValues;
        public bool useCurrentValueAsStart;
        
        // ---------------------------------------------------

        public PositionZInterpolation(Transform target, float end, float time, Ease style) : base(target.position.z, end, time, style)
        {
            // The start is the world z at construction. The start flag stays false, so this value
            // is used unless the flag is set.
            m_target = target;
            useLocalValues = true;
        }
        
        // ---------------------------------------------------

        public PositionZInterpolation(Transform target, float start, float end, float time, Ease style) : base(start, end, time, style)
        {
            m_target = target;
        }
        
        // ---------------------------------------------------

        protected override void OnStart()
        {
            if (useCurrentValueAsStart)
            {
                // Read before base.OnStart, so base.OnStart already runs with the live value.
                m_start = m_target.position.z;
            }
            base.OnStart();
        }

        // ---------------------------------------------------
        
        protected override void OnFinish()
        {
            base.OnFinish();
            m_target.position = new Vector3(m_target.position.x, m_target.position.y, val);
        }

        // ---------------------------------------------------

        protected override ActionStatus Step()
        {
            var status = base.Step();
            m_target.position = new Vector3(m_target.position.x, m_target.position.y, val);
            return status;
        }

        // ---------------------------------------------------

        public override Action GenerateInverse()
        {
            Ease newStyle = Easings.GetOpposite(m_ease);
            // The inverse goes from this end back to this start, with its start flag cleared.
            Action action = new PositionZInterpolation(m_target, m_end, m_start, GetTime(), newStyle);
            action.CopyAttributes(this);
            return action;
        }
    }
}
