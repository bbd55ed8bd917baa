/*
 * Tweens a transform's rotation between two quaternions on the quaternion interpolation base,
 * writing the current value to localRotation or rotation after each base Step and in OnFinish.
 * Constructors accept Euler angles or quaternions; the ones given no start take the local rotation
 * at construction. In OnStart, the start flag chooses between reading the live rotation as the
 * start and snapping the target to the stored start. RotationInterpolationTest repeats the same
 * flow with a protected target. RotationInterpolationHingeVector recomputes both ends in OnStart
 * from the target's facing and a given direction.
 */
using System;
using UnityEngine;

#pragma warning disable 0618

namespace lemon
{
    /// Изменит вращение объекта с использованием интерполяции
    [Serializable]
    public class RotationInterpolation : QuaternionInterpolation
    {
        /// <summary>
        /// The parameterless constructor leaves this null, so Set(target) is needed before the
        /// action starts.
        /// </summary>
        public Transform target;
        public bool useCurrentValueAsStart;
        /// <summary>
        /// Defaults to local space; the hinge subclass switches it to world space.
        /// </summary>
        public bool isLocal = true;
        public string gameObjectInfo = "null object";

        // ---------------------------------------------------

        public RotationInterpolation() : base(Quaternion.identity, Quaternion.identity, 0f, Ease.Linear) { }

        // ---------------------------------------------------
        
        public RotationInterpolation(Transform target, Vector3 end, float time, Ease style) : base(target.localRotation, Quaternion.Euler(end), time, style)
        {
            // The Euler end is converted with Quaternion.Euler, and the start is the local
            // rotation read at construction.
            this.target = target;
        }

        // ---------------------------------------------------
        
        public RotationInterpolation(Transform target, Vector3 start, Vector3 end, float time, Ease style) : base(Quaternion.Euler(start), Quaternion.Euler(end), time, style)
        {
            this.target = target;
        }

        // ---------------------------------------------------

        public RotationInterpolation(Transform target, Quaternion start, Quaternion end, float time, Ease style = Ease.Linear) : base(start, end, time, style)
        {
            this.target = target;
        }

        // ---------------------------------------------------
        
        public RotationInterpolation(Transform target, Quaternion end, float time, Ease style) : base(target.localRotation, end, time, style)
        {
            this.target = target;
        }

        // ---------------------------------------------------
        
        public virtual void Set(Transform target)
        {
            this.target = target;
        }
        
        // ---------------------------------------------------

        public void Set(Vector3 end, float time, Ease style)
        {
            if (target == null)
            {
                // Debug.Break pauses the Editor when no target is set, before the start is read
                // from target.localRotation.
                Debug.Break();
            }
            // The start is the target's local rotation at the time of this call.
            base.Set(target.localRotation, Quaternion.Euler(end), time, style);
        }
        
        // ---------------------------------------------------

        public void Set(Vector3 start, Vector3 end, float time, Ease style)
        {
            base.Set(Quaternion.Euler(start), Quaternion.Euler(end), time, style);
        }
        
        // ---------------------------------------------------

        protected override void OnStart()
        {
            // With the flag set, the start is read from the space isLocal selects. Without it, the
            // target is snapped to the stored start here, so the tween begins from that start even
            // if the object has turned since.
            if (useCurrentValueAsStart)
            {
                if (isLocal)
                {
                    m_start = target.localRotation;
                }
                else
                {
                    m_start = target.rotation;
                }
            }
            else
            {
                if (isLocal)
                {
                    target.localRotation = m_start;
                }
                else
                {
                    target.rotation = m_start;
                }
            }
        }
        
        // ---------------------------------------------------

        protected override void OnFinish()
        {
            base.OnFinish();
            if (isLocal)
            {
                target.localRotation = val;
            }
            else
            {
                target.rotation = val;
            }
        }
        
        // ---------------------------------------------------

        protected override ActionStatus Step()
        {
            // base.Step runs first, so val holds this step's rotation before it is written.
            ActionStatus result = base.Step();
            if (isLocal)
            {
                target.localRotation = val;
            }
            else
            {
                target.rotation = val;
            }
            return result;
        }

        // ---------------------------------------------------

        public override Action GenerateInverse()
        {
            Ease newStyle = Easings.GetOpposite(m_ease);
            // Swaps m_end and m_start through the quaternion constructor and uses the opposite
            // ease. isLocal is then copied after CopyAttributes, so the inverse turns in the same
            // space.
            RotationInterpolation action = new RotationInterpolation(target, m_end, m_start, GetTime(), newStyle);
            action.CopyAttributes(this);
            action.isLocal = isLocal;
            return action;
        }
    }

    /// Изменит вращение объекта с использованием интерполяции, временная имплементация
    public class RotationInterpolationTest : QuaternionInterpolation
    {
        /// <summary>
        /// Protected, unlike the public target of RotationInterpolation, so it is set through the
        /// constructors or by subclasses.
        /// </summary>
        protected Transform m_target;
        public bool useCurrentValueAsStart;
        public bool isLocal = true;

        // ---------------------------------------------------

        public RotationInterpolationTest(Transform target, Vector3 end, float time, Ease style) : base(target.localRotation, Quaternion.Euler(end), time, style)
        {
            m_target = target;
        }
        
        // ---------------------------------------------------

        public RotationInterpolationTest(Transform target, Vector3 start, Vector3 end, float time, Ease style) : base(Quaternion.Euler(start), Quaternion.Euler(end), time, style)
        {
            m_target = target;
        }

        // ---------------------------------------------------

        public RotationInterpolationTest(Transform target, Quaternion start, Quaternion end, float time, Ease style) : base(start, end, time, style)
        {
            m_target = target;
        }
        
        // ---------------------------------------------------
        
        public RotationInterpolationTest(Transform target, Quaternion end, float time, Ease style) : base(target.localRotation, end, time, style)
        {
            m_target = target;
        }

        // ---------------------------------------------------
        
        public void Set(Transform target, Vector3 end, float time, Ease style)
        {
            if (target == null)
            {
                Debug.Break();
            }
            // Reads the start from the given transform's local rotation but leaves m_target
            // unchanged, so later steps still drive the transform given at construction.
            base.Set(target.localRotation, Quaternion.Euler(end), time, style);
        }

        // ---------------------------------------------------
        
        public void Set(Vector3 end, float time, Ease style)
        {
            if (m_target == null)
            {
                Debug.Break();
            }
            // The start comes from the stored target's local rotation at the time of this call.
            base.Set(m_target.localRotation, Quaternion.Euler(end), time, style);
        }
        
        // ---------------------------------------------------
        
        public void Set(Vector3 start, Vector3 end, float time, Ease style)
        {
            // Both ends are given as Euler angles and converted, so the target's current rotation
            // plays no part.
            base.Set(Quaternion.Euler(start), Quaternion.Euler(end), time, style);
        }

        // ---------------------------------------------------
        
        protected override void OnStart()
        {
            if (useCurrentValueAsStart)
            {
                if (isLocal)
                {
                    m_start = m_target.localRotation;
                }
                else
                {
                    m_start = m_target.rotation;
                }
            }
            else
            {
                if (isLocal)
                {
                    m_target.localRotation = m_start;
                }
                else
                {
                    m_target.rotation = m_start;
                }
            }
        }
        
        // ---------------------------------------------------

        protected override void OnFinish()
        {
            base.OnFinish();
            if (isLocal)
            {
                m_target.localRotation = val;
            }
            else
            {
                m_target.rotation = val;
            }
        }

        // ---------------------------------------------------

        protected override ActionStatus Step()
        {
            ActionStatus result = base.Step();
            if (isLocal)
            {
                m_target.localRotation = val;
            }
            else
            {
                m_target.rotation = val;
            }
            return result;
        }

        // ---------------------------------------------------

        public override Action GenerateInverse()
        {
            Ease newStyle = Easings.GetOpposite(m_ease);
            // The inverse is a RotationInterpolation, not this class. It holds the same target
            // with start and end swapped and isLocal copied.
            RotationInterpolation action = new RotationInterpolation(m_target, m_end, m_start, GetTime(), newStyle);
            action.CopyAttributes(this);
            action.isLocal = isLocal;
            return action;
        }
    }

    /// Изменит вращение объекта с использованием интерполяции относительно направлений
    public class RotationInterpolationHingeVector : RotationInterpolation
    {
        /// <summary>
        /// The direction the hinge turns toward; it is given at construction and used by OnStart
        /// for both ends.
        /// </summary>
        private Vector3 m_rotationDirection;
        /// <summary>
        /// Captured at construction as the opposite of the target's forward; the end rotation looks
        /// along it.
        /// </summary>
        public Vector3 forwardsVector;

        // ---------------------------------------------------

        public RotationInterpolationHingeVector(Transform target, Vector3 rotationDirection, float time, Ease style)
            : base(target, Quaternion.identity, time, style)
        {
            // The base receives Quaternion.identity as the end and the local rotation as the
            // start, but OnStart overwrites both. World space is used from here on.
            isLocal = false;
            this.target = target;
            forwardsVector = -this.target.forward;
            m_rotationDirection = rotationDirection;
        }

        // ---------------------------------------------------
        
        protected override void OnStart()
        {
            // Picks the side to blend toward by whether the target faces along world +Z, that is,
            // whether its dot with Vector3.forward is above zero. If so, forward is blended a
            // small step toward -rotationDirection; otherwise it is blended toward
            // +rotationDirection. target.up is kept as the up axis.
            if (Vector3.Dot(target.forward, Vector3.forward) > 0.0f)
            {
                m_start = Quaternion.LookRotation(Vector3.Lerp(target.forward, -m_rotationDirection, 0.001f), target.up);
            }
            else
            {
                m_start = Quaternion.LookRotation(Vector3.Lerp(target.forward, m_rotationDirection, 0.001f), target.up);
            }
            // Reflects the current up across the plane whose normal is rotationDirection. For
            // example, up (0,1,0) with direction (0,1,0) gives (0,-1,0), so the end faces along
            // forwardsVector upside down.
            Vector3 inverseRotationDirection = Vector3.Reflect(target.up, m_rotationDirection);
            m_end = Quaternion.LookRotation(forwardsVector, inverseRotationDirection);
        }
    }
}
