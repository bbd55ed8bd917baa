/*
 * Tweens only the world y coordinate of a transform on the float interpolation base, rebuilding
 * position from the live x and z after each base Step and in OnFinish. The end-only constructor
 * sets the start flag, so OnStart rereads the world y. GenerateInverse swaps start and end and
 * uses the opposite ease.
 */
using System;
using UnityEngine;

#pragma warning disable 0618

namespace lemon
{
    /// Изменит положение y объекта с использованием интерполяции
    [Serializable]
    public class PositionYInterpolation : FloatInterpolation
    {
        private Transform m_target;
        public bool useLocalValues;
        public bool useCurrentValueAsStart;
        
        // ---------------------------------------------------

        public PositionYInterpolation(Transform target, float end, float time, Ease style) : base(target.position.y, end, time, style)
        {
            m_target = target;
            // The y read at construction does not last: OnStart replaces it with the world y at
            // start.
            useCurrentValueAsStart = true;
        }
        
        // ---------------------------------------------------

        public PositionYInterpolation(Transform target, float start, float end, float time, Ease style) : base(start, end, time, style)
        {
            m_target = target;
        }

        // ---------------------------------------------------

        protected override void OnStart()
        {
            if (useCurrentValueAsStart)
            {
                m_start = m_target.position.y;
            }
            base.OnStart();
        }
        
        // ---------------------------------------------------

        protected override void OnFinish()
        {
            base.OnFinish();
            m_target.position = new Vector3(m_target.position.x, val, m_target.position.z);
        }

        // ---------------------------------------------------

        protected override ActionStatus Step()
        {
            var status = base.Step();
            // x and z are read back from the target each step, so only y is driven.
            m_target.position = new Vector3(m_target.position.x, val, m_target.position.z);
            return status;
        }

        // ---------------------------------------------------

        public override Action GenerateInverse()
        {
            Ease newStyle = Easings.GetOpposite(m_ease);
            // Built with the five-argument constructor, so the inverse does not reread its start.
            Action action = new PositionYInterpolation(m_target, m_end, m_start, GetTime(), newStyle);
            action.CopyAttributes(this);
            return action;
        }
    }
}
