/*
 * Extends the position tween with drift from the target's Rigidbody. Each step adds velocity times
 * delta time into an accumulated offset. That offset, weighted by the ease of the remaining time
 * fraction, is added on top of the eased position. Set looks up the Rigidbody and Step reads its
 * velocity, so the target is expected to carry one.
 */
using System;
using UnityEngine;

#pragma warning disable 0618

namespace lemon
{
    /// Изменит положение объекта с использованием интерполяции, учитывая положение Rigid body
    [Serializable]
    public class PositionInterpolationInnertia : PositionInterpolation
    {
        private Vector3 m_offset;
        private Rigidbody m_rigidBody;

        // ---------------------------------------------------

        public PositionInterpolationInnertia(Transform target, Vector3 start, Vector3 end, float time, Ease style) : base(target, start, end, time, style)
        {
            // Called again so that the override fetches the Rigidbody; the base constructor only
            // stores the target.
            Set (target);
        }

        // ---------------------------------------------------
        
        public PositionInterpolationInnertia(Transform target, Vector3 end, float time, Ease style) : base (target, end, time, style)
        {
            Set (target);
        }

        // ---------------------------------------------------
        
        public override void Set (Transform target)
        {
            m_rigidBody = target.GetComponent<Rigidbody> ();
            base.Set (target);
        }

        // ---------------------------------------------------
        
        protected override void OnStart ()
        {
            // The drift is reset at each start, so an offset from an earlier run does not carry
            // over.
            m_offset = Vector3.zero;
            base.OnStart ();
        }

        // ---------------------------------------------------

        protected override ActionStatus Step ()
        {
            m_offset += m_rigidBody.velocity * m_deltaTime;
            // The fraction of time elapsed, read before base.Step runs; the weight below uses 1-x.
            float x = GetActiveTime () * m_inverseTime;
            float offsetEase = Easings.InterpolateEase (m_ease, 1.0f - x);
            ActionStatus result = base.Step ();
            if (useLocalValues) {
                // For example, velocity (0,0,2) and delta time 0.1 add (0,0,0.2) to the offset per
                // step, which is then scaled by offsetEase.
                target.localPosition = val + m_offset * offsetEase;
            } else {
                target.position = val + m_offset * offsetEase;
            }
            return result;
        }

        // ---------------------------------------------------
        
        public override Action GenerateInverse ()
        {
            Ease newStyle = Easings.GetOpposite (m_ease);
            PositionInterpolationInnertia action = new PositionInterpolationInnertia (target, m_end, m_start, GetTime (), newStyle);
            action.CopyAttributes (this);
            action.useLocalValues = useLocalValues;
            return action;
        }
    }

}
