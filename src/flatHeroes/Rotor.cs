/*
 * A small hexagon that grows out of its platform, orbits the platform centre, and kills a player
 * it touches through an injection before exploding. An outside caller ticks DoUpdate, which walks
 * through Init, Appearing, Rotating and Dying. OnTriggerStay moves Rotating to Injection, and
 * OnInjectionEnd leads into Die.
 */
using UnityEngine;
using lemon;


namespace flatHeroes
{
    public class Rotor : EnemyOnPlatform
    {
        enum eRotorState
        {
            Init,
            Appearing,
            Rotating,
            Injection,
            Dying
        }

        public Circle c_circle;
        public float angularVelocity = 10;
        public float distanceToPlatform = 0.1f;
        public float rotorScale = 0.15f;
        public float injectionTime = 0.05f;

        eRotorState m_currentState;
        ActionParallelList m_appearAnimation = new ActionParallelList();
        ActionParallelList m_dyingAnimation = new ActionParallelList();

        public override void Init()
        {
            c_circle.numSegments = 6;
            c_circle.inRadius = 0;
            c_circle.outRadius = rotorScale * 2;
            c_circle.Init();

            InitEnemyExplosion (0);

            base.Init();
        }

        public override void Reset()
        {
            // Collapsed to radius 0 so the appear animation grows it from nothing.
            c_circle.inRadius = 0;
            c_circle.outRadius = 0;
            c_circle.Init();

            m_currentState = eRotorState.Init;

            if (m_appearAnimation != null)
            {
                m_appearAnimation.Stop();
            }

            GetComponent<Renderer>().enabled = true;

            base.Reset();
        }

        protected override Action GetAppearSoundAction ()
        {
            return Action.dummy;
        }

        public void DoUpdate ()
        {
            BasicUpdate ();

            if (m_hideAction.IsActive())
            {
                return;
            }

            switch (m_currentState)
            {
                case eRotorState.Init:

                    // Half the platform's larger scale axis plus the gap; for example scale (2,
                    // 0.5) gives 1 + 0.1 = 1.1 above the centre along the platform's up axis.
                    float platformScale = 0.5f * Mathf.Max (m_myPlatform.transform.localScale.x, m_myPlatform.transform.localScale.y);
                    Vector3 targetPos = m_myPlatform.transform.position + m_myPlatform.transform.up * (platformScale + distanceToPlatform);

                    m_appearAnimation.Clear();
                    // The circle grows to radius 0.3 while moving out from the platform centre,
                    // both over 0.3 s, with the move in world space.
                    m_appearAnimation.Add(c_circle.Expand(0, rotorScale * 2, 0.3f, 0, 0, Ease.Explosion));

                    PositionInterpolation moveToTargetPos = new PositionInterpolation(transform, m_myPlatform.transform.position, targetPos, 0.3f, Ease.Explosion);
                    moveToTargetPos.SetLocal(false);
                    m_appearAnimation.Add(moveToTargetPos);

                    m_appearAnimation.Execute();

                    m_currentState = eRotorState.Appearing;
                    break;
                case eRotorState.Appearing:

                    if (!m_appearAnimation.IsActive())
                    {
                        m_currentState = eRotorState.Rotating;
                    }
                    break;
                case eRotorState.Rotating:

                    // Orbits the platform centre around Z in degrees per second: at 10, a full
                    // turn takes 36 s.
                    transform.RotateAround (m_myPlatform.transform.position, Vector3.forward, angularVelocity * Time.deltaTime);
                    break;
                case eRotorState.Dying:
                    if (!m_dyingAnimation.IsActive())
                    {
                        Remove();
                    }
                    break;
            }
        }

        void OnTriggerStay(Collider collider)
        {
            // Only a rotating rotor injects, and leaving Rotating stops any further triggers.
            if (m_currentState == eRotorState.Rotating && collider.CompareTag(PlayerStats.playerTag))
            {
                PlayerStats target = collider.GetComponent(typeof(PlayerStats)) as PlayerStats;

                StartInjection(target, injectionTime);
                m_currentState = eRotorState.Injection;
            }
        }

        protected override void OnInjectionEnd (PlayerStats playerKilled)
        {
            Die(playerKilled, -1, DieCause.Unknown);
        }

        public override void Die(PlayerStats player, int attackID, DieCause dieCause)
        {
            if (m_hideAction.IsActive())
            {
                return;
            }

            // base.Die runs on every call past the hide check, but the dying animation is built
            // only the first time.
            base.Die(player, -1, DieCause.Unknown);

            if (m_currentState != eRotorState.Dying)
            {
                m_currentState = eRotorState.Dying;

                m_dyingAnimation.Clear();
                // The renderer is hidden while the explosion plays; DoUpdate removes the rotor
                // when both are done.
                m_dyingAnimation.Add(new ActivateRenderer(GetComponent<Renderer>(), false));
                m_dyingAnimation.Add(EnemyExplosionAction(transform.position, 3f));
                m_dyingAnimation.Execute();
            }
        }

        public override void Remove()
        {
            base.Remove();
            // The base Remove runs before the instance goes back to the pool.
            InstancePoolManager<Rotor>.Get().AddInstanceToPool (this);
        }
    }
}
