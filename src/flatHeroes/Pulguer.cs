/*
 * A chasing enemy that sticks to the first player it bumps into, pulses ever faster and kills that
 * player after explodeTime seconds. If the player dies or attacks first, it is fired away as a
 * bullet and pooled when that bullet hits anything not tagged Player. FixedUpdate drives the state
 * machine in DoUpdate, and OnCollisionEnter performs the Chasing-to-Attached and bullet-impact
 * transitions. Die is empty, so outside calls to it have no effect.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
    public class Pulguer : Enemy
    {
        /// <summary>
        /// -1 means not yet recorded; the first Reset stores the current X scale and later resets
        /// restore it.
        /// </summary>
        float m_defaultScale = -1;
        private enum ePulguerState
        {
            Chasing,
            Attached,
            BulletForm,
            BulletAttached,
        }

        ePulguerState m_currentState;
        PlayerStats m_currentTarget;
        /// <summary>
        /// Seconds attached; drives the kill deadline and the pulse speed.
        /// </summary>
        float m_attachedTimer;
        ActionList m_pulseAction;

        public float jumpForce = 5f;
        public float movementSpeed = 1f;
        public float explodeTime = 2f;
        public float speedAsBullet = 7f;

        public override void Init()
        {
        }

        public override void Reset()
        {
            if (m_defaultScale < 0)
                m_defaultScale = transform.localScale.x;

            if (m_pulseAction != null)
            {
                m_pulseAction.Stop();
            }

            GetComponent<Rigidbody>().isKinematic = false;
            GetComponent<Collider>().enabled = true;

            transform.localScale = Vector3.one * m_defaultScale;
            m_currentState = ePulguerState.Chasing;
            m_attachedTimer = 0.0f;
        }

        void DoUpdate()
        {
            switch (m_currentState)
            {
                case ePulguerState.Chasing:
                    {
                        // A missing or dead target triggers a new search for the closest player.
                        if (m_currentTarget == null || !m_currentTarget.IsAlive())
                        {
                            m_currentTarget = FindClosestPlayer();
                        }

                        if (m_currentTarget != null)
                        {
                            Vector3 diff = m_currentTarget.transform.position - transform.position;

                            // Acceleration grows with distance: 4 units away at speed 1 with a
                            // 0.02 s step adds 0.08 units/s, and the clamp then caps speed at
                            // movementSpeed.
                            GetComponent<Rigidbody>().velocity +=  diff * movementSpeed * Time.deltaTime;
                            GetComponent<Rigidbody>().velocity = Vector3.ClampMagnitude(GetComponent<Rigidbody>().velocity, movementSpeed);
                        }
                        break;
                    }
                case ePulguerState.Attached:
                    {
                        m_attachedTimer += Time.deltaTime;
                        // Once past the deadline, each update while still attached asks the
                        // target's DieAndRespawn to kill it.
                        if (m_attachedTimer >= explodeTime && m_currentTarget != null)
                        {
                            PlayerStats target = m_currentTarget.GetComponent(typeof(PlayerStats)) as PlayerStats;
                            if (target != null)
                            {
                                DieAndRespawn dieAndRespawnPlayerScript =
                                    m_currentTarget.GetComponent(typeof(DieAndRespawn)) as DieAndRespawn;

                                dieAndRespawnPlayerScript.Die(target, PlayerStats.KillCause.Attack);
                            }
                        }
                        // Pulse playback speed goes from 1 to 4 times as the eased ratio of timer
                        // to explodeTime goes from 0 to 1.
                        m_pulseAction.timeFactor = Mathf.Lerp(1f, 4f, Easings.InterpolateEase(Ease.InSin, m_attachedTimer / explodeTime));

                        // A dead or attacking player knocks it loose: it is unparented and becomes
                        // a dynamic body moving straight away from the player at speedAsBullet.
                        if (!m_currentTarget.IsAlive() || m_currentTarget.c_attackCircle.IsAttacking())
                        {
                            Vector3 backward = transform.position - m_currentTarget.transform.position;

                            m_currentState = ePulguerState.BulletForm;
                            transform.parent = null;
                            GetComponent<Collider>().enabled = true;
                            GetComponent<Rigidbody>().isKinematic = false;
                            GetComponent<Rigidbody>().velocity = backward.normalized*speedAsBullet;
                        }
                        break;
                    }
            }
        }

        protected override Action GetAppearSoundAction ()
        {
            return Action.dummy;
        }

        void FixedUpdate()
        {
            DoUpdate();
        }

        void OnCollisionEnter(Collision collision)
        {
            if (collision.contacts.Length > 0)
            {
                switch (m_currentState)
                {
                    case ePulguerState.Chasing:
                        if (collision.collider.CompareTag(PlayerStats.playerTag))
                        {
                            m_currentTarget = collision.collider.GetComponent(typeof(PlayerStats)) as PlayerStats;
                            m_currentState = ePulguerState.Attached;
                            GetComponent<Rigidbody>().velocity = Vector3.zero;
                            // It snaps to the contact point and parents to the player, so it rides
                            // along while physics and its collider are off.
                            transform.position = collision.contacts[0].point;
                            transform.parent = m_currentTarget.transform;
                            GetComponent<Rigidbody>().isKinematic = true;
                            GetComponent<Collider>().enabled = false;

                            // Looping pulse between the current scale and 1.5 times it, 0.2 s each
                            // way.
                            m_pulseAction = new ActionList();
                            float currentScale = transform.localScale.x;
                            float extremeScale = 1.5f * currentScale;
                            m_pulseAction.Add(new ScaleInterpolation(transform, Vector3.one * currentScale, Vector3.one * extremeScale, 0.2f, Ease.Explosion));
                            m_pulseAction.Add(new ScaleInterpolation(transform, Vector3.one * extremeScale, Vector3.one * currentScale, 0.2f, Ease.InSin));
                            m_pulseAction.SetLooped(true);
                            m_pulseAction.Execute();
                        }

                        break;
                    case ePulguerState.BulletForm:
                        // Player bodies are ignored in bullet form; any other hit ends it.
                        if (collision.collider.tag != "Player")
                        {
                            GetComponent<Rigidbody>().isKinematic = true;
                            GetComponent<Collider>().enabled = false;
                            m_currentState = ePulguerState.BulletAttached;

                            base.Die(m_currentTarget, -1, DieCause.Unknown);
                            Remove();
                        }
                        break;
                }
            }
        }

        public override void Die(PlayerStats player, int attackID, DieCause dieCause)
        {
        }

        /// <summary>
        /// Pooling happens without calling the base Remove.
        /// </summary>
        public override void Remove()
        {
            InstancePoolManager<Pulguer>.Get().AddInstanceToPool (this);
        }

        /// <summary>
        /// Stops the pulse so a destroyed object does not keep an action running.
        /// </summary>
        void OnDestroy()
        {
            if (m_pulseAction != null)
            {
                m_pulseAction.Stop();
            }
        }
    }
}
