/*
 * Tweens a transform's position between two points, in local or world space, on the Vector3
 * interpolation base. After each base Step, and again in OnFinish, the base's current value is
 * written to localPosition or position, as useLocalValues selects. When the start flag is set,
 * OnStart first replaces the start with the live position. GenerateInverse swaps start and end and
 * uses the opposite ease.
 */
using System;
using UnityEngine;

#pragma warning disable 0618

namespace lemon
{
    /// Изменит положение объекта с использованием интерполяции
    [Serializable]
    public class PositionInterpolation : Vector3Interpolation
    {
        /// <summary>
        /// The parameterless constructor leaves this null, so one of the Set overloads must assign
        /// it before the action starts; every write goes through it.
        /// </summary>
        public Transform target;
        public bool useLocalValues;
        public bool useCurrentValueAsStart;

        // ---------------------------------------------------

        public PositionInterpolation() : base(Vector3.zero, Vector3.zero, 0f, Ease.Linear) { }

        // ---------------------------------------------------

        public PositionInterpolation(Transform target, Vector3 start, Vector3 end, float time, Ease style = Ease.Linear) : base(start, end, time, style)
        {
            useLocalValues = true;
            this.target = target;
        }

        // ---------------------------------------------------

        public PositionInterpolation(Transform target, Vector3 end, float time, Ease style = Ease.Linear) : base(target.position, end, time, style)
        {
            // The start passed to the base is the world position at construction. With this flag
            // left false, that value is used as it is.
            useCurrentValueAsStart = false;
            useLocalValues = true;
            this.target = target;
        }

        // ---------------------------------------------------

        public virtual void Set(Transform target, Vector3 start, Vector3 end, float time, Ease style)
        {
            this.target = target;
            // Writes the base's public start, end, time and ease fields directly; useLocalValues
            // and the start flag keep their current values.
            this.start = start;
            this.end = end;
            this.time = time;
            this.ease = style;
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
            // With the flag set, the start is reread here from localPosition or position, matching
            // the space the steps write to. Without it, the start given at construction or by Set
            // stands.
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
            // base.Step runs first, so val holds this step's value before it is written.
            var status = base.Step();
            if (useLocalValues)
            {
                target.localPosition = val;
            }
            else
            {
                target.position = val;
            }
            return status;
        }

        // ---------------------------------------------------

        public override Action GenerateInverse()
        {
            Ease newStyle = Easings.GetOpposite(m_ease);
            // The inverse is built with the five-argument constructor, which defaults to local
            // space. useLocalValues is then copied after CopyAttributes, so the inverse moves in
            // the same space as this one.
            PositionInterpolation action = new PositionInterpolation(target, m_end, m_start, GetTime(), newStyle);
            action.CopyAttributes(this);
            action.useLocalValues = useLocalValues;
            return action;
        }
    }
}
