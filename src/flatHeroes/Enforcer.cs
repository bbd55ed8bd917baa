/*
 * An enemy that appears after an anticipation phase, keeps turning toward a chosen player, and
 * dashes in a straight line toward a wall or platform once that player starts attacking. Along the
 * dash it hurts players and destroys other non-Enforcer enemies it sweeps through, then kills
 * itself when the dash ends. DoUpdate drives a state machine through Anticipation, Appearing,
 * Seeking, Enforcing, Dying and Off. Init builds the reusable attack sequence once, Reset returns
 * an instance to Anticipation for reuse, and Remove hands it back to InstancePoolManager. When
 * geometry shaders are available, the mesh renderer is hidden and AddGeometry submits position and
 * rotation each frame instead.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using lemon;
using lemon.graphic;


namespace flatHeroes
{
    public class Enforcer : Enemy
    {
        public lemon.TrailTail m_trailTail;
        public lemon.Triangle c_triangle;
        /// <summary>
        /// Re-picked when null, dead, or after the retarget timer passes 0.5 seconds.
        /// </summary>
        PlayerStats m_currentTarget;
        float m_dynamicTargettingTimer;
        /// <summary>
        /// Each holds a single-bit mask built with 1 &lt;&lt; layer, so they can be OR-ed together
        /// as raycast layer masks.
        /// </summary>
        int m_wallLayer, m_platformLayer, m_playerLayer;
        int m_enemiesCollideWithEnemiesLayer;
        int m_enemiesLayer;
        /// <summary>
        /// A sequence of wait, dash, impact particles and wait, built in Init; in Enforcing its end
        /// makes the Enforcer kill itself.
        /// </summary>
        lemon.ActionList m_attackAction;
        lemon.PositionInterpolation m_attackPositionInterpolation;
        CollisionParticles.SetupAction m_attackParticlesAction;
        SoundLibrary.CallPlaySoundAction m_crashSoundAction;
        lemon.FloatInterpolation m_geometryAppearAction;

        float m_preAttackTime =  0.05f;
        /// <summary>
        /// Appear progress from 0 to 1, packed into the z value sent to the geometry shader in
        /// AddGeometry.
        /// </summary>
        float currentApearState;//a shader helper

        /// <summary>
        /// Dash speed in units per second, used to turn wall distance into dash duration.
        /// </summary>
        float m_speed = 30;

        Rigidbody m_myRigidbody;

        /// <summary>
        /// Position at the end of the previous Enforcing frame; CastRays sweeps from here to the
        /// current position.
        /// </summary>
        Vector3 m_lastPos;

        ActionParallelList m_dyingAction = new ActionParallelList();
        ActionParallelList m_appearAction = new ActionParallelList();

        enum State
        {
            Anticipation,
            Appearing,
            Seeking,
            Enforcing,
            Dying,
            Off
        };
        State m_state;

        public override void Init()
        {

                // The triangle is initialised at full height, then collapsed to topPos 0 further
                // down so the anticipation phase can grow it back with MoveTop.
                c_triangle.topPos = 2;
                c_triangle.downPos = 0;
                c_triangle.overture = Mathf.PI / 4;
                c_triangle.Init();
            if (lemon.graphic.GeneratedGeometriesManager.geometryShadersAvailable)
            {
                c_triangle.GetComponent<Renderer>().enabled = false;
            }
            m_wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
            m_platformLayer = 1 << LayerMask.NameToLayer("PlatformLayer");
            m_playerLayer = 1 << LayerMask.NameToLayer("Player");
            m_enemiesCollideWithEnemiesLayer = 1 << LayerMask.NameToLayer("EnemyCollidesWithEnemies");
            m_enemiesLayer = 1 << LayerMask.NameToLayer("Enemy");

            InitEnemyExplosion(1);

            c_triangle.topPos = 0;
            c_triangle.UpdateVertices();

            m_crashSoundAction = new SoundLibrary.CallPlaySoundAction(m_gameManagersSet.soundEffectPlayer,
                SoundLibrary.EffectList.MissileCrash, gameObject);

            m_trailTail.geometryObject = GeneratedGeometryObject.Type.EnforcerTrails;
            m_trailTail.useGeometryShaders = true;
            m_geometryAppearAction = new FloatInterpolation(0, 1, 0.2f, Ease.OutQuad);

            m_attackAction = new ActionList();
            // Created with duration 0 and the Init position; TriggerAttack supplies the real end
            // point and duration before each run.
            m_attackPositionInterpolation = new PositionInterpolation(transform, transform.position, 0, Ease.InSin);
            m_attackPositionInterpolation.useCurrentValueAsStart = true;
            m_attackParticlesAction = new CollisionParticles.SetupAction(transform.position, transform.up, 2, Color.white);

            // Order matters: the dash only starts after the pre-attack wait, and the particles
            // fire when the dash ends.
            m_attackAction.Add(new WaitAction(m_preAttackTime));
            m_attackAction.Add(m_attackPositionInterpolation);
            m_attackAction.Add(m_attackParticlesAction);
            m_attackAction.Add(new WaitAction(0.3f));

            base.Init();
        }

        public override void Reset()
        {
            base.Reset();
            m_dynamicTargettingTimer = 0;
            // Cached here because Die uses it to zero the velocities.
            m_myRigidbody = GetComponent<Rigidbody>();
            transform.localScale = Vector3.one * 0.1689f;
            GetComponent<Renderer>().enabled = !lemon.graphic.GeneratedGeometriesManager.geometryShadersAvailable;

            m_state = State.Anticipation;

            m_myRigidbody.velocity = Vector3.zero;
            m_myRigidbody.angularVelocity = Vector3.zero;

            m_trailTail.ClearTrail();
            m_trailTail.StopEmitting();

            currentApearState = 0f;
            // The triangle is then forced back to topPos 0 so a pooled instance starts collapsed
            // again.
            c_triangle.MoveTop(1.5f, 0.2f, Ease.InOutSin).Stop();
            c_triangle.topPos = 0;
            c_triangle.UpdateVertices();

            // Leftover sequences from a previous life are stopped so they cannot finish and change
            // state after reuse.
            m_dyingAction.Stop();
            m_appearAction.Stop();

            // Re-enabled because Die turns the collider off.
            GetComponent<Collider>().enabled = true;
        }

        public override bool OnSpawn(float spawnedWithDelay)
        {
            m_trailTail.trailAnchorParent = transform.parent;
            m_trailTail.ClearTrail();
            m_trailTail.StopEmitting();
            return base.OnSpawn(spawnedWithDelay);
        }

        protected override lemon.Action GetAppearSoundAction()
        {
            return new SoundLibrary.PlaySoundAction(SoundLibrary.EffectList.MissileAppear, gameObject);
        }

        public void DoUpdate()
        {
            if (!initialized) return;
            BasicUpdate();
            // BasicUpdate still runs while hidden or frozen, but the state machine is paused.
            if (m_hideAction.IsActive() || m_fronzen) return;

            switch (m_state)
            {
                // Lasts one frame: the grow and fade-in steps are delayed by the anticipation
                // duration, so they start after the anticipation action.
                case State.Anticipation:
                    m_appearAction.Stop();
                    m_appearAction.Clear();
                    m_appearAction.Add(GetAnticipationAction());
                    m_appearAction.AddWithDelay(c_triangle.MoveTop(1.5f, 0.2f, Ease.OutSin), AnticipationCircle.anticipationDuration);
                    m_appearAction.AddWithDelay(m_geometryAppearAction, AnticipationCircle.anticipationDuration);
                    m_appearAction.Execute();
                    m_state = State.Appearing;
                    break;
                case State.Appearing:

                    // Once every appear step has finished, the appear value is pinned at 1 and the
                    // trail is shown.
                    if (!m_appearAction.isActive)
                    {
                        currentApearState = 1f;
                        m_state = State.Seeking;
                        m_trailTail.ShowTrailTail().Execute();
                    }

                    AddGeometry();

                    break;
                case State.Seeking:

                    ProcessSeeking();

                    AddGeometry();

                    break;
                case State.Enforcing:

                    AddGeometry();

                    // A null player sends Die to its dieImpact fields or its default explosion,
                    // since no player credit is given.
                    if (!m_attackAction.IsActive())
                    {
                        Die(null, -1, DieCause.Unknown);//Suicide
                    }

                    break;
                case State.Dying:
                    if (!m_dyingAction.IsActive())
                    {
                        Remove();
                    }
                    break;
            }

            // Runs after the switch, so on the frame TriggerAttack switches state the sweep has
            // zero length because m_lastPos was just set.
            if (m_state == State.Enforcing)
            {

                // Sweeping the whole segment moved this frame catches colliders the fast dash
                // would otherwise step over.
                var moveVector = transform.position - m_lastPos;
                var dist = moveVector.magnitude;

                CastRays(moveVector, dist);

                m_lastPos = transform.position;
            }
        }

        private void AddGeometry()
        {
            if(lemon.graphic.GeneratedGeometriesManager.geometryShadersAvailable){
                lemon.graphic.GeometryMeshData gmd = lemon.graphic.GeneratedGeometriesManager.Get().GetMeshData(GeneratedGeometryObject.Type.EnforcerHead);
                float apearState = currentApearState;
                if(m_geometryAppearAction.isActive) apearState = m_geometryAppearAction.val;
                m_trailTail.geometryObject = (apearState > 0) ? (GeneratedGeometryObject.Type.EnforcerTrails) : (GeneratedGeometryObject.Type.EnforcerTrails);
                
                // The integer part holds the rotation in hundredths of a radian, the fraction the
                // appear value scaled below 0.0313; for example 90 degrees gives 157 and appear
                // 0.5 adds about 0.0156, giving 157.0156.
                float z = Mathf.Round(100f*(transform.eulerAngles.z * Mathf.Deg2Rad)) + apearState * 0.999f * 0.03125f;
                gmd.AddPositionAndRotationZ(transform.position, z );
            }
        }

        /// <summary>
        /// Process the targeting behavior
        /// </summary>
        void ProcessSeeking()
        {
            // During replay the recorded movement is left alone, so no retargeting or attack
            // happens.
            if(replayableEnemy != null && replayableEnemy.IsReplaying()) return;

            if (m_currentTarget == null || !m_currentTarget.IsAlive() || m_dynamicTargettingTimer > 0.5f)
            {
                m_dynamicTargettingTimer = 0;
                m_currentTarget = FindClosestPlayer();
            }

            m_dynamicTargettingTimer += Time.deltaTime;

            if (m_currentTarget != null)
            {
                RaycastHit hitInfo;

                Vector3 directionToTarget = m_currentTarget.transform.position - transform.position;
                directionToTarget.Normalize();
                // LookRotation with forward on Z aims the local up axis at the target in the XY
                // plane; the dash and enemy impacts later use transform.up.
                transform.rotation = Quaternion.LookRotation(Vector3.forward, directionToTarget);

                if (m_currentTarget.c_attackCircle.IsAttacking())
                {
                    TriggerAttack();
                }
            }
        }

        /// <summary>
        /// Start the enforcing
        /// </summary>
        void TriggerAttack()
        {
            // m_lastPos is set before the null check, so it is current even when no attack starts.
            if (m_state != State.Seeking) return;
            m_lastPos = transform.position;

            if (m_currentTarget == null) return;

            Vector3 directionToTarget = m_currentTarget.transform.position - transform.position;
            directionToTarget.Normalize();

            RaycastHit hitInfo;

            // The ray starts 0.1 units ahead and only hits walls and platforms; the dash stops 0.2
            // units short of the hit, e.g. a wall 12 units away gives 12 / 30 = 0.4 seconds.
            if (Physics.Raycast(transform.position + directionToTarget * 0.1f, directionToTarget, out hitInfo, Mathf.Infinity, m_wallLayer | m_platformLayer))
            {
                float attackTime = hitInfo.distance / m_speed;

                m_attackPositionInterpolation.Set(hitInfo.point - directionToTarget * 0.2f, attackTime, Ease.InSin);

                Color myColor = m_gameManagersSet.scenarioArea.GetScenarioElementColor(hitInfo.collider);
                m_attackParticlesAction.Set(hitInfo.point, hitInfo.normal, 2, myColor);
            }

            // Runs even when the ray hits nothing, reusing the end point and duration set for the
            // previous dash.
            m_attackAction.Execute();

            m_state = State.Enforcing;
        }

        void CastRays(Vector3 rayDir, float distance)
        {
            if(replayableEnemy != null && replayableEnemy.IsReplaying()) return;

            // Every hit along the segment is handled, so one dash can affect several players and
            // enemies.
            RaycastHit[] hits = Physics.RaycastAll(m_lastPos, rayDir, distance, m_playerLayer | m_enemiesCollideWithEnemiesLayer | m_enemiesLayer);

            for (int i = 0; i < hits.Length; ++i)
            {
                ProcessCollision(hits[i].collider, hits[i].point);
            }
        }

        void ProcessCollision(Collider collider, Vector3 collisionPoint)
        {
            // The hit player also becomes the current target; if it is attacking, the Enforcer
            // dies credited to it, otherwise the player is hit.
            if (collider.CompareTag(PlayerStats.playerTag))
            {
                m_currentTarget = collider.GetComponent<PlayerStats>();
                if (m_currentTarget.IsAlive())
                {
                    if (m_currentTarget.c_attackCircle.IsAttacking())
                    {
                        Die(m_currentTarget, -1, DieCause.PlayerAttack);
                    }
                    else
                    {
                        m_currentTarget.Hit(PlayerStats.KillCause.Enemy);
                    }
                }
            }
            else if (collider.CompareTag(enemyTag))
            {
                Enemy enemy = collider.GetComponent<Enemy>();
                if (enemy != null)
                {
                    // Other Enforcers are ignored; any other enemy is killed with an impact along
                    // the dash direction at power 8.
                    Enforcer enforcer = enemy.GetComponent<Enforcer>();
                    if (enforcer == null)
                    {
                        enemy.dieImpact = transform.up;
                        enemy.dieImpactOrigin = transform.position;
                        enemy.dieImpactPower = 8;
                        enemy.Die(null, -1, DieCause.Unknown);
                    }
                }
            }
        }

        protected override lemon.Action SetupHideAction()
        {
            ActionParallelList hideFork = new ActionParallelList();
            hideFork.Add(base.SetupHideAction());
            hideFork.Add(m_trailTail.GenerateHideTrailTail(0.3f));

            // If the dying sequence is still running, a dummy action is used instead of the base
            // hide and trail hide run in parallel.
            IsActionActiveConditional toRet = new IsActionActiveConditional(m_dyingAction, lemon.Action.dummy, hideFork);

            return toRet;
        }

        public override void Die(PlayerStats player, int attackID, DieCause dieCause)
        {
            if(m_hideAction.IsActive()) return;
            // Repeat calls while dying or removed do nothing.
            if(m_state == State.Dying || m_state == State.Off) return;

            if(replayableEnemy == null || !replayableEnemy.IsReplaying())
            {
                // Outside replay, it cannot be killed during anticipation or appearing unless the
                // spawners are blocked.
                if(m_state == State.Appearing || m_state == State.Anticipation)
                {
                    if(!m_enemyManager.areSpawnersBlocked)
                        return;
                }
            }

            // The base class always receives DieCause.Unknown, whatever cause was passed in.
            base.Die(player, attackID, DieCause.Unknown);

            m_myRigidbody.velocity = Vector3.zero;
            m_myRigidbody.angularVelocity = Vector3.zero;

            // Explosion defaults to pushing backward at power 2; a killing player gives its
            // velocity and position at power 15; otherwise nonzero impact fields set by another
            // attacker are used.
            Vector3 targ = transform.position;
            Vector3 dir = -transform.up;
            float power = 2;
            if (player != null)
            {
                dir = player.GetComponent<Rigidbody>().velocity;
                targ = player.transform.position;
                power = 15;
            }
            else if (dieImpact.sqrMagnitude > 0.000001f || dieImpactOrigin.sqrMagnitude > 0.000001f)
            {
                dir = dieImpact;
                targ = dieImpactOrigin;
                power = dieImpactPower;
            }

            // Sound, reverse trail hide and explosion run in parallel; the Dying state waits for
            // all of them before calling Remove.
            m_dyingAction.Stop();
            m_dyingAction.Clear();
            m_dyingAction.Add(m_crashSoundAction);

            m_dyingAction.Add(m_trailTail.GenerateInverseHideTrailTail(0.5f));
            m_dyingAction.Add(EnemyExplosionAction(targ, power, dir));

            m_dyingAction.Execute();

            m_state = State.Dying;

            // Hidden and made non-collidable at once so it cannot be hit again while the dying
            // sequence plays.
            GetComponent<Renderer>().enabled = false;
            GetComponent<Collider>().enabled = false;
        }

        public override float GetAwesomeScore()
        {
            // A dashing Enforcer is worth ten times the normal score.
            if (m_state == State.Enforcing)
            {
                return 2f;
            }

            return 0.2f;
        }

        public override void SetColor(Color color)
        {
            base.SetColor(color);
            c_triangle.color = color;
            m_trailTail.SetMaterialColor(color);
        }

        public override void Remove()
        {
			// The Off check stops the instance from being added to the pool twice.
			if (m_state != State.Off) {
				base.Remove ();
				InstancePoolManager<Enforcer>.Get ().AddInstanceToPool (this);
				m_state = State.Off;
			}
        }

        public override void RegisterToPalleteChange()
        {
            // Both the body and trail renderers are registered so palette swaps recolour them.
            EnemyManager.enemiesSwapperBunch.Add(GetComponent<Renderer>());
            EnemyManager.enemiesSwapperBunch.Add(m_trailTail.trailObj.GetComponent<Renderer>());
            base.RegisterToPalleteChange();
        }
    }
}
