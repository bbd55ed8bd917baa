/*
 * Tweens a transform's localScale between two vectors on the Vector3 interpolation base, writing
 * the current value after each base Step and in OnFinish. The float constructors build uniform
 * scales. Constructors given no start read localScale at construction, and when the start flag is
 * set, OnStart rereads it. GenerateInverse swaps start and end and uses the opposite ease.
 */
using System;
using UnityEngine;

#pragma warning disable 0618

namespace lemon
{
    /// Изменит масштаб объекта с использованием интерполяции
    [Serializable]
    public class ScaleInterpolation : Vector3Interpolation
    {
        public Transform target;
        public bool useCurrentValueAsStart;

        // ---------------------------------------------------

        public ScaleInterpolation(Transform target, float end, float time, Ease style) : base(target.localScale, Vector3.one * end, time, style)
        {
            // A float end becomes a uniform vector, so end 2 gives (2,2,2). The start is the
            // current localScale, which may be non-uniform.
            this.target = target;
        }

        // ---------------------------------------------------
        
        public ScaleInterpolation(Transform target, float start, float end, float time, Ease style) : base(Vector3.one * start, Vector3.one * end, time, style)
        {
            this.target = target;
        }
        
        // ---------------------------------------------------

        public ScaleInterpolation(Transform target, Vector3 end, float time, Ease style) : base(target.localScale, end, time, style)
        {
            this.target = target;
        }
        
        // ---------------------------------------------------

        public ScaleInterpolation(Transform target, Vector3 start, Vector3 end, float time, Ease style) : base(start, end, time, style)
        {
            this.target = target;
        }
        
        // ---------------------------------------------------

        public void Set(Transform target, Vector3 end, float time, Ease style)
        {
            // The target, start, end, time and ease all change; the start is read from the given
            // transform.
            this.target = target;
            base.Set(target.localScale, end, time, style);
        }
        
        // ---------------------------------------------------

        protected override void OnStart()
        {
            // Without the flag, the start from construction or Set is kept as it is.
            if(useCurrentValueAsStart)
            {
                m_start = target.localScale;
            }
        }

        // ---------------------------------------------------

        protected override void OnFinish()
        {
            base.OnFinish();
            target.localScale = val;
        }

        // ---------------------------------------------------

        protected override ActionStatus Step()
        {
            // base.Step runs first, so val is this step's scale before it is written.
            ActionStatus result = base.Step();
            target.localScale = val;
            return result;
        }

        // ---------------------------------------------------

        public override Action GenerateInverse()
        {
            Ease newStyle = Easings.GetOpposite(m_ease);
            ScaleInterpolation action = new ScaleInterpolation(target, m_end, m_start, GetTime(), newStyle);
            // Copied before CopyAttributes, so the inverse of a live-start tween also rereads its
            // start when it begins.
            action.useCurrentValueAsStart = useCurrentValueAsStart;
            action.CopyAttributes(this);
            return action;
        }
    }
}
