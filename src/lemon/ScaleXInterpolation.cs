/*
 * Tweens only the x component of localScale on the float interpolation base, keeping the live y
 * and z on every write. OnStart optionally rereads the current x, then writes the start x at once,
 * so the target is at the start before the first Step. OnFinish writes the end x exactly.
 */
using System;
using UnityEngine;

#pragma warning disable 0618

namespace lemon
{
    /// Изменит масштаб x объекта с использованием интерполяции
    [Serializable]
    public class ScaleXInterpolation : FloatInterpolation
    {
        private Transform m_target;
        public bool useCurrentValueAsStart;

        // ---------------------------------------------------

        public ScaleXInterpolation(Transform target, float end, float time, Ease style) : base(target.localScale.x, end, time, style)
        {
            m_target = target;
            // The end-only constructor rereads x at start. The start-and-end constructor clears
            // the flag, so the given start is used.
            useCurrentValueAsStart = true;
        }

        // ---------------------------------------------------
        
        public ScaleXInterpolation(Transform target, float start, float end, float time, Ease style) : base(start, end, time, style)
        {
            m_target = target;
            useCurrentValueAsStart = false;
        }

        // ---------------------------------------------------
        
        public void Set(Transform target, float end, float time, Ease style)
        {
            m_target = target;
            // Passes end, time and ease to the inherited three-argument Set; only m_target is
            // assigned here.
            Set(end, time, style);
        }

        // ---------------------------------------------------

        protected override void OnStart()
        {
            if (useCurrentValueAsStart)
            {
                m_start = m_target.localScale.x;
            }
            // Applies the start immediately. For example, with start 0.5 and current scale
            // (1,2,3), the target becomes (0.5,2,3) before the first Step.
            m_target.localScale = new Vector3(m_start, m_target.localScale.y, m_target.localScale.z);
        }

        // ---------------------------------------------------
        
        protected override void OnFinish()
        {
            base.OnFinish();
            m_target.localScale = new Vector3(m_end, m_target.localScale.y, m_target.localScale.z);
        }


        // ---------------------------------------------------

        protected override ActionStatus Step()
        {
            ActionStatus result = base.Step();
            m_target.localScale = new Vector3(val, m_target.localScale.y, m_target.localScale.z);
            return result;
        }

        // ---------------------------------------------------

        public override Action GenerateInverse()
        {
            Ease newStyle = Easings.GetOpposite(m_ease);
            ScaleXInterpolation action = new ScaleXInterpolation(m_target, m_end, m_start, GetTime(), newStyle);
            // Copied before CopyAttributes, so the inverse also rereads its start when the
            // original did.
            action.useCurrentValueAsStart = useCurrentValueAsStart;
            action.CopyAttributes(this);
            return action;
        }
    }
}
