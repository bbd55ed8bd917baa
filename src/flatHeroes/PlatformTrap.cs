/*
 * A platform hazard that sits on one side of its platform, kills any player staying in its
 * trigger, and slides to the opposite side each time AttackCircle.onTrigger fires. OnSpawn picks
 * the side and copies the platform's rotation and scale, SwapSide animates the move, and Die and
 * Remove return it to the pool.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
    public class PlatformTrap : EnemyOnPlatform
    {
        public float distanceFromPlatform = 0.5f;
        /// <summary>
        /// Side as +1 or -1 along the platform's up axis; Reset leaves it alone, so it carries over
        /// between spawns.
        /// </summary>
        int m_currentSide = 1;
        PositionInterpolation m_swapSideAction;

        public override void Init()
        {
            base.Init();

            AttackCircle.onTrigger.Subscribe(SwapSide);

            // One interpolation reused for every swap, with new endpoints set each time.
            m_swapSideAction = new PositionInterpolation(transform, Vector3.zero, 0, Ease.Linear);
        }

        public override void Reset()
        {
        }

        public override bool OnSpawn(float spawnedWithDelay)
        {
            if (base.OnSpawn(spawnedWithDelay))
            {
                // Half the time the side flips relative to the previous spawn.
                if (UnityEngine.Random.value > 0.5f)
                {
                    m_currentSide = -m_currentSide;
                }

                transform.position = m_myPlatform.transform.position + m_myPlatform.transform.up * distanceFromPlatform * m_currentSide;
                transform.rotation = m_myPlatform.transform.rotation;
                transform.localScale = m_myPlatform.transform.localScale;
                return true;
            }

            return false;
        }

        protected override Action GetAppearSoundAction ()
        {
            return Action.dummy;
        }

        void OnTriggerStay(Collider collider)
        {
            if (collider.CompareTag(PlayerStats.playerTag))
            {
                PlayerStats target = collider.GetComponent(typeof(PlayerStats)) as PlayerStats;

                target.c_dieAndRespawn.Die(target, PlayerStats.KillCause.Attack);
            }
        }

        void SwapSide(lemon.Event caller)
        {
            m_swapSideAction.Stop();
            m_currentSide = -m_currentSide;

            Vector3 targetPosition = m_myPlatform.transform.position + m_myPlatform.transform.up * distanceFromPlatform * m_currentSide;
            // Stopping first lets a new trigger restart from the current position; both ends sit
            // 0.01 along Z and the move takes 0.1 s in world space.
            m_swapSideAction.Set(transform.position + Vector3.forward * 0.01f, targetPosition + Vector3.forward * 0.01f, 0.1f, Ease.Linear);
            m_swapSideAction.SetLocal(false);
            m_swapSideAction.Execute();
        }

        public override void Die(PlayerStats player, int attackID, DieCause dieCause)
        {
            if (m_hideAction.IsActive())
            {
                return;
            }

            // The base receives attack ID -1 and DieCause.Unknown whatever was passed in.
            base.Die(player, -1, DieCause.Unknown);

            Remove();
        }

        public override void Remove()
        {
            if (m_swapSideAction != null)
            {
                m_swapSideAction.Stop();
            }

            InstancePoolManager<PlatformTrap>.Get().AddInstanceToPool (this);
        }
    }
}
