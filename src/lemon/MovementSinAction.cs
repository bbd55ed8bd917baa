/*
 * Move a Transform along periodic paths. MovementSinAction oscillates one world axis around the
 * coordinate the target had when the action was built. MovementCircleAction moves the target round
 * a circle in the plane perpendicular to an axis, taking the angle from active time, an offset, a
 * lap duration and an ease. Both stop once active time reaches m_time, and the circle's inverse
 * turns the other way.
 */
using UnityEngine;

namespace lemon
{


    public class MovementSinAction : Action
    {
        Transform m_target;

        /// <summary>
        /// Captured in the constructor, not at start, so moving the target before the action runs
        /// does not change the centre of the oscillation.
        /// </summary>
        public float m_originPos;

        public float frequencyFactor;
        public float amplitude;

        public Axis m_axe;

        public float m_time;

        public MovementSinAction(Transform target, Axis axe, float time, float frequencyFactor, float amplitude)
        {
            m_target = target;
            m_time = time;

            m_axe = axe;

            this.frequencyFactor = frequencyFactor;
            this.amplitude = amplitude;

            switch (m_axe)
            {
                case Axis.X:
                    {
                        m_originPos = m_target.position.x;
                        break;
                    }

                case Axis.Y:
                    {
                        m_originPos = m_target.position.y;
                        break;
                    }

                case Axis.Z:
                    {
                        m_originPos = m_target.position.z;
                        break;
                    }
            }
        }

        protected override ActionStatus Step()
        {
            float aTime = GetActiveTime();

            // frequencyFactor is radians per unit of active time. An amplitude of 0.5 swings the
            // coordinate between the origin minus 0.5 and the origin plus 0.5.
            float position = m_originPos + Mathf.Sin(aTime * frequencyFactor) * amplitude;

            switch (m_axe)
            {
                case Axis.X:
                    {
                        // Only the chosen component is replaced. The other two are re-read on each
                        // step, so other movement on them is kept.
                        m_target.position = new Vector3(position, m_target.position.y, m_target.position.z);
                        break;
                    }

                case Axis.Y:
                    {
                        m_target.position = new Vector3(m_target.position.x, position, m_target.position.z);
                        break;
                    }

                case Axis.Z:
                    {
                        m_target.position = new Vector3(m_target.position.x, m_target.position.y, position);
                        break;
                    }
            }

            // Ends on the first step at or after m_time and leaves the target where that step put
            // it, not back at the origin.
            return aTime >= m_time ? ActionStatus.Stopped : ActionStatus.Started;
        }
    }


    public class MovementCircleAction : Action
    {
        Transform m_target;

        public float m_originPosSin;
        public float m_originPosCos;

        public float radious;
        Axis m_axe;

        public float m_time;
        public float roundTime;

        public float timeOffset;

        public Ease style;


        public bool clockWise = true;

        /// <summary>
        /// Nothing here changes this flag, so CalculatePosition writes localPosition.
        /// </summary>
        bool m_localPosition = true;

        public MovementCircleAction(Transform target, Axis axe, float time, float roundTime, float radious)
        {
            m_time = time;
            this.roundTime = roundTime;
            this.radious = radious;

            // Makes the target's current local position the point at angle zero on the circle.
            Set(target, target.transform.localPosition, axe);
        }

        public MovementCircleAction(Transform target, Vector3 startPos, Axis axe, float time, float roundTime, float radious)
        {
            m_time = time;
            this.roundTime = roundTime;
            this.radious = radious;

            Set(target, startPos, axe);
        }

        public void Set(Transform target, Vector3 initialPos, Axis axe)
        {
            m_target = target;

            m_axe = axe;

            // Picks the plane's two coordinates in order: around X the circle uses y and z, around
            // Y it uses x and z, and around Z it uses x and y.
            switch (m_axe)
            {
                case Axis.X:
                    {
                        m_originPosSin = initialPos.y;
                        m_originPosCos = initialPos.z;
                        break;
                    }

                case Axis.Y:
                    {
                        m_originPosSin = initialPos.x;
                        m_originPosCos = initialPos.z;
                        break;
                    }

                case Axis.Z:
                    {
                        m_originPosSin = initialPos.x;
                        m_originPosCos = initialPos.y;
                        break;
                    }
            }

            // Shifts the centre by one radius so that, at angle 0, sin adds 0 and cos adds
            // radious, which puts the target exactly at initialPos.
            m_originPosCos -= radious;
        }

        protected override void OnFinish()
        {
            // Evaluates the angle at m_time rather than at the last active time, so the final
            // position does not depend on frame timing.
            float time = (m_time + timeOffset) / roundTime;
            time = time - (int)time;

            time = Easings.InterpolateEase(style, time);

            time *= Mathf.PI * 2;

            if (!clockWise)
            {
                time = -time;
            }

            CalculatePosition(time);
        }

        protected override ActionStatus Step()
        {
            float aTime = GetActiveTime();

            // Only the fractional part of the laps is kept. With roundTime 2 and active time 5,
            // time is 2.5, which becomes 0.5, half a lap, before the ease.
            float time = (aTime + timeOffset) / roundTime;
            time = time - (int)time;

            time = Easings.InterpolateEase(style, time);

            time *= Mathf.PI * 2;

            if (!clockWise)
            {
                // Going counter-clockwise just negates the angle, which flips only the sign of the
                // sin term.
                time = -time;
            }

            CalculatePosition(time);

            return aTime >= m_time ? ActionStatus.Stopped : ActionStatus.Started;
        }

        protected void CalculatePosition(float alpha)
        {
            float posSin = m_originPosSin + Mathf.Sin(alpha) * radious;
            float posCos = m_originPosCos + Mathf.Cos(alpha) * radious;

            switch (m_axe)
            {
                case Axis.X:
                    {
                        if (m_localPosition)
                        {
                            m_target.localPosition = new Vector3(m_target.localPosition.x, posSin, posCos);
                        }
                        else
                        {
                            m_target.position = new Vector3(m_target.position.x, posSin, posCos);
                        }

                        break;
                    }

                case Axis.Y:
                    {
                        if (m_localPosition)
                        {
                            m_target.localPosition = new Vector3(posSin, m_target.localPosition.y, posCos);
                        }
                        else
                        {
                            m_target.position = new Vector3(posSin, m_target.position.y, posCos);
                        }
                        break;
                    }

                case Axis.Z:
                    {
                        if (m_localPosition)
                        {
                            m_target.localPosition = new Vector3(posSin, posCos, m_target.localPosition.z);
                        }
                        else
                        {
                            m_target.position = new Vector3(posSin, posCos, m_target.position.z);
                        }

                        break;
                    }
            }
        }

        public override Action GenerateInverse()
        {
            // Built with the first constructor, so the inverse's circle starts from the target's
            // local position at the moment the inverse is built.
            MovementCircleAction inverseAction = new MovementCircleAction(m_target, m_axe, m_time, roundTime, radious);
            inverseAction.CopyAttributes(this);

            inverseAction.clockWise = !clockWise;

            return inverseAction;
        }
    }




}
