/*
 * Tweens only the x coordinate of a transform's position on the float interpolation base, keeping
 * y and z as they are at each write. After each base Step and in OnFinish, x is replaced in
 * localPosition or position, as useLocalValues selects. When the start flag is set, OnStart first
 * reads the live x from that same space. GenerateInverse swaps start and end, uses the opposite
 * ease and carries the space flag over.
 */
using System;
using UnityEngine;

#pragma warning disable 0618

namespace lemon
{
    /// Изменит положение x объекта с использованием интерполяции
    [Serializable]
    public class PositionXInterpolation : FloatInterpolation
    {
        private Transform m_target;
        public bool useCurrentValueAsStart;
        public bool useLocalValues;
        
        // ---------------------------------------------------

        public PositionXInterpolation(Transform target, float end, float time, Ease style) : base(target.position.x, end, time, style)
        {
            // The start is the world x at construction, and both flags stay false. The tween
            // therefore runs in world space from that value unless the flags are changed.
            m_target = target;
        }
        
        // ---------------------------------------------------

        public PositionXInterpolation(Transform target, float start, float end, float time, Ease style) : base(start, end, time, style)
        {
            m_target = target;
        }

        // ---------------------------------------------------

        protected override void OnStart()
        {
            if (useCurrentValueAsStart)
            {
                if (useLocalValues)
                {
                    m_start = m_target.localPosition.x;
                }
                else
                {
                    m_start = m_target.position.x;
                }
            }
            base.OnStart();
        }
        
        // ---------------------------------------------------

        protected override void OnFinish()
        {
            base.OnFinish();
            if (useLocalValues)
            {
                // y and z are reread from the target on each write, so changes other code makes to
                // them survive.
                m_target.localPosition = new Vector3(val, m_target.localPosition.y, m_target.localPosition.z);
            }
            else
            {
                m_target.position = new Vector3(val, m_target.position.y, m_target.position.z);
            }
        }

        // ---------------------------------------------------

        protected override ActionStatus Step()
        {
            var status = base.Step();
            if (useLocalValues)
            {
                m_target.localPosition = new Vector3(val, m_target.localPosition.y, m_target.localPosition.z);
            }
            else
            {
                m_target.position = new Vector3(val, m_target.position.y, m_target.position.z);
            }
            return status;
        }

        // ---------------------------------------------------

        public override Action GenerateInverse()
        {
            Ease newStyle = Easings.GetOpposite(m_ease);
            // The five-argument constructor leaves the start flag cleared, so the inverse plays
            // from this end back to this start.
            PositionXInterpolation action = new PositionXInterpolation(m_target, m_end, m_start, GetTime(), newStyle);
            action.CopyAttributes(this);
            action.useLocalValues = useLocalValues;
            return action;
        }
    }
}
