/*
 * Tweens rotation by interpolating three Euler angles as a plain Vector3 on the Vector3
 * interpolation base, converting the current value with Quaternion.Euler after each base Step. The
 * angles therefore move independently rather than along the shortest arc. OnStart either reads the
 * live angles as the start or snaps the target to the stored start, and OnFinish writes the end
 * angles exactly.
 */
using System;
using UnityEngine;

#pragma warning disable 0618

namespace lemon
{
    /// Изменит вращение объекта с использованием интерполяции, задает углы Эйлера (не рекомендуется)
    [Serializable]
    public class RotationInterpolationEuler : Vector3Interpolation
    {
        private Transform m_target;
        public bool useCurrentValueAsStart;
        public bool isLocal = true;

        // ---------------------------------------------------

        public RotationInterpolationEuler(Transform target, Vector3 end, float time, Ease style) : base(target.localRotation.eulerAngles, end, time, style)
        {
            // The start is the Euler angles of the local rotation, read at construction.
            m_target = target;
        }
        
        // ---------------------------------------------------

        public RotationInterpolationEuler(Transform target, Vector3 start, Vector3 end, float time, Ease style) : base(start, end, time, style)
        {
            m_target = target;
        }

        // ---------------------------------------------------
        
        public void Set(Transform target, Vector3 end, float time, Ease style)
        {
            m_target = target;
            // The space used for the start follows isLocal at the time of this call, so isLocal
            // should be set before calling Set.
            base.Set(isLocal ? target.localRotation.eulerAngles : target.rotation.eulerAngles, end, time, style);
        }

        // ---------------------------------------------------
        
        protected override void OnStart()
        {
            if (useCurrentValueAsStart)
            {
                if (isLocal)
                {
                    // eulerAngles returns each angle in the 0–360 range, so a rotation of -90
                    // reads back as 270. A tween from 270 to 0 on z then turns back through 135
                    // rather than crossing 360.
                    m_start = m_target.localRotation.eulerAngles;
                }
                else
                {
                    m_start = m_target.rotation.eulerAngles;
                }
            }
            else
            {
                if (isLocal)
                {
                    m_target.localRotation = Quaternion.Euler(m_start);
                }
                else
                {
                    m_target.rotation = Quaternion.Euler(m_start);
                }
            }
        }

        // ---------------------------------------------------
        
        protected override void OnFinish()
        {
            base.OnFinish();
            if (isLocal)
            {
                // Uses m_end rather than val, so the final rotation is exactly the end angles.
                m_target.localRotation = Quaternion.Euler(m_end);
            }
            else
            {
                m_target.rotation = Quaternion.Euler(m_end);
            }
        }

        // ---------------------------------------------------

        protected override ActionStatus Step()
        {
            ActionStatus result = base.Step();
            // Applied directly in the space chosen by isLocal.
            if (isLocal)
            {
                m_target.localRotation = Quaternion.Euler(val);
            }
            else
            {
                m_target.rotation = Quaternion.Euler(val);
            }
            return result;
        }

        // ---------------------------------------------------

        public override Action GenerateInverse()
        {
            Ease newStyle = Easings.GetOpposite(m_ease);
            // Swaps start and end with the opposite ease and keeps isLocal.
            RotationInterpolationEuler action = new RotationInterpolationEuler(m_target, m_end, m_start, GetTime(), newStyle);
            action.CopyAttributes(this);
            action.isLocal = isLocal;
            return action;
        }
    }
}
