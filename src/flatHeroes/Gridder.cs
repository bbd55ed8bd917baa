/*
 * A pooled enemy that spawns snapped to a 0.15-unit grid and chases the nearest player in straight
 * horizontal or vertical hops, stretching its quad while moving. DoUpdate runs a state machine
 * paced by m_actionAnimation: Off starts the appear action, Appearing hands over to Chasing, and
 * each chase step queues a wait, a turn and a combined grow, move and shrink. Hops get faster and
 * pauses shorter as level time nears lifeTime; after that the gridder rests a second and dies. A
 * player who touches it is hit unless attacking, which kills the gridder, and Remove follows its
 * explosion.
 */
using System.Collections.Generic;
using UnityEngine;
using lemon;

namespace flatHeroes {
    public class Gridder : Enemy {

        Quadrilateral m_quad;
        PlayerStats m_currentTarget;
        float m_defaultLength = 0.45f;
        float m_defaultWidth = 0.06f;

        /// <summary>
        /// Level time in seconds over which speed and wait time ramp; once it passes, no new hops
        /// are planned. Shared by all gridders.
        /// </summary>
        static float lifeTime = 12f;

        State m_state;

        ActionList m_actionAnimation = new ActionList();

        /// <summary>
        /// These hold bit masks (1 &lt;&lt; layer), not layer indices, so they can be OR-ed for
        /// casts.
        /// </summary>
        int m_wallLayer;
        int m_platformLayer;
        int m_playerLayer;
        float m_raycastDistance = 0.15f;
        float m_speedInit = 2f;
        float m_speedEnd = 6f;
        float m_scaleUpTime = 0.5f;
        float m_scaleDownTime = 0.3f;
        float m_waitTimeBetweenTurnsInit = 1.2f;
        float m_waitTimeBetweenTurnsEnd = 0.1f;
        /// <summary>
        /// Grid cell size; positions are snapped down to multiples of it.
        /// </summary>
        float m_gridSize = 0.15f;

        enum State {
            Appearing, Chasing, Firing, Resting, Dying, Off
        }

        public Gridder() {
        }

        /// <summary>
        /// InitEnemyExplosion runs while the quad has its full moving length. The quad is then
        /// shrunk to a square of the default width, its resting shape.
        /// </summary>
        public override void Init() {
            m_playerLayer = 1 << LayerMask.NameToLayer("Player");
            m_wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
            m_platformLayer = 1 << LayerMask.NameToLayer("PlatformLayer");
            transform.localScale = Vector3.one;

            m_quad = gameObject.AddComponent<Quadrilateral>();
            m_quad.Init();
            m_quad.SetShapeSquare();
            m_quad.transform.localScale = new Vector3(m_defaultWidth, m_defaultLength, 1f);
            InitEnemyExplosion(0);
            m_quad.transform.localScale = new Vector3(m_defaultWidth, m_defaultWidth, 1f);
            base.Init();
        }

        public override bool OnSpawn(float spawnedWithDelay) {

            // Jitters the spawn point by up to three cells (±0.45 units) on each axis, then snaps
            // it to the grid.
            transform.position = GenerateGridPosition(transform.position + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * m_gridSize*3f);

            return base.OnSpawn(spawnedWithDelay);
        }

        #region overrides

        /// <summary>
        /// Restores the square shape, renderer and collider that Die turns off. State Off makes the
        /// next DoUpdate start the appear animation.
        /// </summary>
        public override void Reset() {
            base.Reset();
            m_actionAnimation.Stop();
            if (m_quad != null) {
                m_quad.transform.localScale = new Vector3(m_defaultWidth, m_defaultWidth, 1f);
            }
            GetComponent<Renderer>().enabled = true;
            GetComponent<Collider>().enabled = true;
            m_state = State.Off;
        }

        /// <summary>
        /// No sound action is returned because DoUpdate plays the appear sound itself on leaving
        /// Off.
        /// </summary>
        protected override Action GetAppearSoundAction() {
            return Action.dummy;
        }

        public void DoUpdate() {
            if (!initialized) {
                return;
            }
            BasicUpdate();
            bool isReplaying = replayableEnemy != null ? replayableEnemy.IsReplaying() : false;
            if (m_hideAction.IsActive()) {
                return;
            }
            if (m_fronzen) {
                return;
            }

            switch (m_state) {
                // Off lasts one frame: it builds and starts the appear sequence and moves straight
                // to Appearing.
                case State.Off:
                m_actionAnimation.Stop();
                m_actionAnimation.Clear();
                ActionParallelList appearActionList = new ActionParallelList();
                appearActionList.Add(GetAnticipationAction());
                m_actionAnimation.Add(appearActionList);
                ActionParallelList soundList = new ActionParallelList();
                m_actionAnimation.Add(soundList);
                m_actionAnimation.Execute();
                m_state = State.Appearing;
                m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.MinigunAppear, gameObject);

                break;
                case State.Appearing:
                if (!m_actionAnimation.isActive) {
                    StartChasing();
                }
                break;
                case State.Chasing:

                // Chasing ends only between hops, once level time has passed lifeTime. The
                // one-second wait then leads to Die from Resting.
                if (!m_actionAnimation.isActive && Game.coopWaves.currentLevelTime > lifeTime) {
                    m_state = State.Resting;
                    m_actionAnimation.Clear();
                    m_actionAnimation.Add(new WaitAction(1f));
                    m_actionAnimation.Execute();
                } else {
                    ProcessChasing();
                }
                break;
                case State.Firing:
                if (!m_actionAnimation.isActive) {
                    Die(null, -1, Enemy.DieCause.Unknown);
                }
                break;
                case State.Resting:
                if (!m_actionAnimation.isActive) {
                    Die(null, -1, Enemy.DieCause.Unknown);
                }
                break;
                case State.Dying:
                // Waits for the explosion action from Die before returning to the pool.
                if (!m_actionAnimation.IsActive()) {
                    Remove();
                }
                break;
            }
        }

        void StartChasing() {
            m_state = State.Chasing;
        }

        /// <summary>
        /// Plans one hop per call, and only after the previous hop's animation has finished.
        /// </summary>
        void ProcessChasing() {
            if (replayableEnemy != null) {
                            if (replayableEnemy.IsReplaying()) {
                                return;
                            }
            }
            if (m_actionAnimation.isActive) {
                return;
            }

            m_currentTarget = FindClosestPlayer();

            if (m_currentTarget == null) {
                return;
            }
            Vector3 directionToPlayer = m_currentTarget.transform.position - transform.position;

            // Pushing each component 0.3 further from zero keeps its sign and stops either vector
            // from being zero. After normalising, each becomes a hop of about 1.5 units (0.15 ×
            // 10, ±10%).
            Vector3 xVector = Vector3.right * (directionToPlayer.x + Mathf.Sign(directionToPlayer.x) * 0.3f);
            Vector3 yVector = Vector3.up * (directionToPlayer.y + Mathf.Sign(directionToPlayer.y) * 0.3f);

            xVector = xVector.normalized * m_gridSize * Random.Range(0.9f, 1.1f) * 10f;
            yVector = yVector.normalized * m_gridSize * Random.Range(0.9f, 1.1f) * 10f;

            Vector3 newPosition = transform.position;
            // Tries the axis where the player is farther first. A hop shorter than about 0.71
            // units (0.5 squared) counts as blocked, and the other axis is tried.
            if (Mathf.Abs(directionToPlayer.x) > Mathf.Abs(directionToPlayer.y)) {

                newPosition = FindNextPositionOnAxis(xVector, yVector, false);
                if ((transform.position - newPosition).sqrMagnitude < 0.5f) {
                    newPosition = FindNextPositionOnAxis(yVector, xVector, false);
                }
            } else {
                newPosition = FindNextPositionOnAxis(yVector, xVector, false);
                if ((transform.position - newPosition).sqrMagnitude < 0.5f) {
                    newPosition = FindNextPositionOnAxis(xVector, yVector, false);
                }
            }
            // When both axes are blocked, the gridder backs away along one axis picked at random.
            if ((transform.position - newPosition).sqrMagnitude < 0.5f) {
                if (Random.value > 0.5f) {
                    newPosition = FindNextPositionOnAxis(-yVector, xVector, true);
                } else {
                    newPosition = FindNextPositionOnAxis(-xVector, yVector, true);
                }
            }
            Vector3 translation = newPosition - transform.position;
            m_actionAnimation.Clear();
            // Runs in order: the wait, an instant turn toward the hop, then the parallel grow,
            // move and shrink.
            m_actionAnimation.Add(new WaitAction(WaitTimeBetweenTurns()));
            m_actionAnimation.Add(new SetRotationAction(transform, Quaternion.LookRotation(Vector3.forward, translation.normalized), true));
            ActionParallelList growAndMove = new ActionParallelList();
            float currentSpeed = CurrentSpeed();
            // Move time is 1 / speed. At speed 2 a hop takes 0.5 s, growing for 0.25 s, with the
            // 0.15 s shrink starting at 0.35 s; at speed 6 it takes about 0.17 s.
            float totalTime = (1f / (currentSpeed));
            ScaleInterpolation scaleUpAction = new ScaleInterpolation(m_quad.transform, new Vector3(m_defaultWidth, m_defaultLength, 1f), m_scaleUpTime/currentSpeed, Ease.InOutSin);
            scaleUpAction.useCurrentValueAsStart = true;
            growAndMove.Add(scaleUpAction);
            growAndMove.Add(new PositionInterpolation(transform, GenerateGridPosition(transform.position + translation), totalTime, Ease.InSin));
            ScaleInterpolation scaleDownAction = new ScaleInterpolation(m_quad.transform, new Vector3(m_defaultWidth, m_defaultWidth, 1f), m_scaleDownTime / currentSpeed, Ease.InOutSin);
            scaleDownAction.useCurrentValueAsStart = true;
            growAndMove.AddWithDelay(scaleDownAction, totalTime - m_scaleDownTime / currentSpeed);
            // The camera shake fires when the hop lands.
            growAndMove.AddWithDelay(new ShakeCameraAction(0.05f, 5f, 0.04f), totalTime);
            m_actionAnimation.Add(growAndMove);
            m_actionAnimation.Execute();
        }

        /// <summary>
        /// Finishes once Time.time wraps past a multiple of 0.5 s, detected by the value modulo 0.5
        /// dropping below the previous frame's. For example, it reads 0.2 at 3.2 s and 0.01 at 3.51
        /// s, then stops.
        /// </summary>
        class WaitUntilSync : Action {
            float m_previousTimeLeftForTurn;
            float m_syncStep = 0.5f;
            protected override void OnStart() {
                m_previousTimeLeftForTurn = Mathf.Repeat(Time.time, CurrentSyncStep());
                base.OnStart();
            }
            protected override ActionStatus Step() {
                float currentTimeLeftForTurn = Mathf.Repeat(Time.time, CurrentSyncStep());
                if (currentTimeLeftForTurn < m_previousTimeLeftForTurn) {
                    return ActionStatus.Stopped;
                }
                m_previousTimeLeftForTurn = currentTimeLeftForTurn;
                return ActionStatus.Started;
            }

            float CurrentSyncStep() {
                return m_syncStep;
            }

        }

        /// <summary>
        /// Snaps down toward negative infinity, since Mathf.Repeat is never negative. For example,
        /// x = -0.2 gives Repeat 0.1 and snaps to -0.3. The z value is left unchanged.
        /// </summary>
        Vector3 GenerateGridPosition(Vector3 position) {
            float xMod = Mathf.Repeat(position.x, m_gridSize);
            float yMod = Mathf.Repeat(position.y, m_gridSize);
            return position - new Vector3(xMod, yMod);
        }

        /// <summary>
        /// A hop shorter than about 0.45 units (0.2 squared) returns the current position, which
        /// the caller treats as blocked.
        /// </summary>
        Vector3 FindNextPositionOnAxis(Vector3 axisVector, Vector3 secondAxis, bool findFirstEntry) {
            if (axisVector.sqrMagnitude < 0.2f) {
                return transform.position;
            }
            float axisMagnitude = axisVector.magnitude;
            float secondAxisMagnitude = secondAxis.magnitude;
            Vector3 normalizedAxis = axisVector / axisMagnitude;


            RaycastHit raycastHit;
            // Casts a 0.1-radius sphere from 0.1 behind, reaching 1.2 times the hop, against walls
            // and platforms. On a hit the hop stops 0.225 units (1.5 cells) short of the hit,
            // capped at the hop length. For example, a 1.5 hop hitting at 1.0 moves 0.775 and is
            // accepted; hitting at 0.8 gives 0.575, which the caller treats as blocked.
            if (Physics.SphereCast(transform.position - normalizedAxis * 0.1f, 0.1f, normalizedAxis, out raycastHit, axisMagnitude * 1.2f, m_wallLayer | m_platformLayer)) {
                return transform.position + normalizedAxis * Mathf.Min(raycastHit.distance - m_gridSize * 1.5f, axisMagnitude);
            } else {
                return transform.position + axisVector;
            }
        }

        /// <summary>
        /// Hops are planned only while level time is at most lifeTime, so the eased ratio stays
        /// within 0 to 1.
        /// </summary>
        float CurrentSpeed() {
            return Mathf.Lerp(m_speedInit, m_speedEnd, Easings.OutSin(Game.coopWaves.currentLevelTime / lifeTime));
        }

        /// <summary>
        /// Wait shrinks from 1.2 s to 0.1 s on the same curve as the speed.
        /// </summary>
        float WaitTimeBetweenTurns() {
            return Mathf.Lerp(m_waitTimeBetweenTurnsInit, m_waitTimeBetweenTurnsEnd, Easings.OutSin(Game.coopWaves.currentLevelTime / lifeTime));
        }
        /// <summary>
        /// Contact counts only once chasing has begun. An attacking player kills the gridder;
        /// otherwise a living player is hit.
        /// </summary>
        private void OnTriggerStay(Collider other) {
            if (replayableEnemy != null) {
                if (replayableEnemy.IsReplaying()) {
                    return;
                }
            }
            if (m_state != State.Chasing && m_state != State.Firing && m_state != State.Resting) {
                return;
            }
            if (other.CompareTag(PlayerStats.playerTag)) {
                PlayerStats player = other.GetComponent(typeof(PlayerStats)) as PlayerStats;

                if (player.IsAlive()) {
                    if (player.c_attackCircle.IsAttacking()) {
                        Die(player, -1, Enemy.DieCause.PlayerAttack);
                    } else {
                        player.Hit(PlayerStats.KillCause.Enemy);
                    }
                }
            }
        }

        /// <summary>
        /// Ignored while hiding and outside the chasing, firing and resting states, which also
        /// stops repeat calls. When a player caused the death, the explosion starts at the player's
        /// position with multiplier 10 and the player's velocity. Otherwise it starts 0.2 units
        /// along the gridder's up with multiplier 2.
        /// </summary>
        public override void Die(PlayerStats player, int attackID, Enemy.DieCause dieCause) {
            if (m_hideAction.IsActive()) {
                return;
            }
            if (m_state != State.Chasing && m_state != State.Firing && m_state != State.Resting) {
                return;
            }
            Vector3 position = transform.position + transform.up * 0.2f;
            Vector3 playerVelocity = Vector3.zero;
            float multiplier = 2f;
            if (player != null) {
                playerVelocity = player.GetComponent<Rigidbody>().velocity;
                position = player.transform.position;
                multiplier = 10f;
            }
            m_actionAnimation.Clear();
            m_actionAnimation.Add(EnemyExplosionAction(position, multiplier, playerVelocity));
            m_actionAnimation.Execute();
            GetComponent<Renderer>().enabled = false;
            GetComponent<Collider>().enabled = false;

            // The base always receives attack ID -1 and DieCause.Unknown.
            base.Die(player, -1, Enemy.DieCause.Unknown);
            m_state = State.Dying;
        }

        /// <summary>
        /// Only the quad's colour is set; the base method is not called.
        /// </summary>
        public override void SetColor(Color color) {
            if (m_quad != null) {
                m_quad.color = color;
            }
        }

        /// <summary>
        /// After base cleanup the instance goes back to the Gridder pool.
        /// </summary>
        public override void Remove() {
            base.Remove();
            InstancePoolManager<Gridder>.Get().AddInstanceToPool(this);
        }
        #endregion
    }
}
