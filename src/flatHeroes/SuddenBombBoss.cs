/*
 * A boss enemy that repeatedly drops mini bombs on the nearest living player and then detonates a
 * large circular explosion at that player's position. After each detonation there is a short
 * window in which a player's attack counts as a hit. ParallelLoad builds the explosion circle, a
 * breakable ring of pieces and the reusable hit and final-hit action chains, spread across several
 * frames; the Exploding branch of DoUpdate and the hit handling both use what it creates. DoUpdate
 * runs a small state machine, and Die decides whether a hit removes a hit point or kills the boss.
 * The number of hits already taken (m_maxHintPoints - m_currentHintPoints) acts as a level that
 * shortens intervals and windows and adds bombs.
 */
using System.Collections;
using UnityEngine;
using lemon;

namespace flatHeroes
{
    public class SuddenBombBoss : EnemyBoss
    {
        private enum eState
        {
            Init,
            SpawningMiniBombs,
            Exploding,
            Dying
        }

        /// <summary>
        /// Dispatched once from Die, when the final hit kills the boss.
        /// </summary>
        public static Event onBeaten = new Event();

        private PlayerStats m_currentTarget;
        /// <summary>
        /// Hits needed to beat the boss. Each call to TriggerLoseHitPoint lowers
        /// m_currentHintPoints, and the difference between the two fields is the difficulty level
        /// used in the timing and bomb-count formulas.
        /// </summary>
        private int m_maxHintPoints = 3;
        private int m_currentHintPoints;
        private float m_reactionTime = 0.45f;
        private float m_explosionTime = 0.1f;
        /// <summary>
        /// Length of the attackable window is base plus per-level times hits taken: 0.4 s with no
        /// hits, 0.3 s after one hit and 0.2 s after two.
        /// </summary>
        private float m_attackWindowTimeBase = 0.4f;
        private float m_attackWindowTimePerLevel = -0.1f;
        private float m_shrinkDownTime = 0.25f;
        private float m_changeColourTime = 0.25f;
        /// <summary>
        /// Ring count for the breakable circle. Ring 0 gets no cuts; rings 1 and up are cut into
        /// pieces in ParallelLoad.
        /// </summary>
        private int m_numPiecedRings = 8;
        public Circle c_circle;
        private float m_explosionSize = 7f;
        private float m_circleThickness = 0.1f;
        /// <summary>
        /// Created empty and configured on every explosion in TriggerExplosion. While running, its
        /// current value sets the sphere collider radius and marks the damaging phase in
        /// OnTriggerStay.
        /// </summary>
        private FloatInterpolation m_explosionScaleInterpolation = new FloatInterpolation(0, 0, 0, Ease.Linear);
        private FloatInterpolation m_shrinkScaleInterpolation = new FloatInterpolation(0, 0, 0, Ease.Linear);
        /// <summary>
        /// Die only accepts a hit while this wait is running. It starts m_explosionTime after the
        /// detonation and lasts the attack window plus the shrink time.
        /// </summary>
        private WaitAction m_attackableWindow = new WaitAction(0);
        private Circle m_explosionCircle;
        public CirclePieced m_circlePieced;
        private bool m_loadComplete = false;
        private SphereCollider c_sphereCollider;
        private Vector3 m_restructPosition;
        /// <summary>
        /// Bombs per round are the flat amount plus two per hit taken: 3, then 5, then 7.
        /// </summary>
        private int m_miniBombsFlatAmount = 3;
        private int m_extraMiniBombsPerLevel  = 2;
        private int m_currentSpawnedMiniBombs;
        /// <summary>
        /// Interval between bombs is 0.8 s minus 0.2 s per hit taken: 0.8, then 0.6, then 0.4 s.
        /// </summary>
        private float m_timeBetweenMiniBombsFlatAmount = 0.8f;
        private float m_timeBetweenMiniBombsMultiplier = -0.2f;
        private float m_currentMiniBombTimer;
        /// <summary>
        /// Per-explosion sequence of warning fill, explosion and colour restore. It is rebuilt each
        /// detonation and stopped when the boss is hit, so later steps don't run over the hit
        /// reaction.
        /// </summary>
        private ActionList m_actionAnimation = new ActionList();
        /// <summary>
        /// Parallel group of timed explosion steps. It is cleared and refilled on each detonation.
        /// </summary>
        private ActionParallelList m_explosionAnimation = new ActionParallelList();
        private ActionList m_normalHitSlowMo;
        private ActionList m_finalHitSlowMo;
        /// <summary>
        /// Pulls the scattered pieces back together. Its offset is set to m_restructPosition on
        /// every hit.
        /// </summary>
        private ReconstructByAttraction m_reconstructInterpolation;
        /// <summary>
        /// Moves the boss to its reassembly spot at the end of a non-final hit. Its position is
        /// overwritten before each use.
        /// </summary>
        private SetPositionAction m_setRestructPosition;
        private ActionList m_takeHitAction;
        private ActionList m_takeFinalHitAction;
        /// <summary>
        /// Radius and force of the push applied to the broken pieces, away from the player who
        /// landed the hit.
        /// </summary>
        public float hitPlayerexplosionRadius = 5f;
        public float hitPlayerexplosionForce = 25f;

        private eState m_state;

        public override void Init()
        {
            // The warning ring starts as a solid disc of radius explosion size plus thickness
            // (7.1). Reset later reshapes it into a thin ring between 7 and 7.1 with a full 2π
            // span.
            c_circle.numSegments = 128;
            c_circle.transform.Rotate(Vector3.forward * 30f);
            c_circle.inRadius = 0f;
            c_circle.outRadius = m_explosionSize + m_circleThickness;
            c_circle.space = 0f;
            c_circle.Init();

            base.Init();            
        }

        /// <summary>
        /// Coroutine. Each yield return null spreads the heavy setup over separate frames. Objects
        /// that already exist are reused, so a pooled boss run through it again skips most of the
        /// work.
        /// </summary>
        public IEnumerator ParallelLoad()
        {
            m_loadComplete = true;
            c_sphereCollider = GetComponent(typeof(SphereCollider)) as SphereCollider;

            // The explosion circle is loaded from the "circle" resource only on the first load. It
            // is parented to the boss and shares the boss's material, so colour changes on the
            // shared material reach both.
            if (m_explosionCircle == null)
            {
                m_explosionCircle = Instantiate(Resources.Load("circle", typeof(Circle)), transform.position, Quaternion.identity) as Circle;
            }
            m_explosionCircle.transform.position = transform.position;
            m_explosionCircle.transform.parent = transform;
            m_explosionCircle.GetComponent<Renderer>().material = GetComponent<Renderer>().material;
            m_explosionCircle.space = 0f;
            m_explosionCircle.numSegments = 128;
            m_explosionCircle.Init();

            yield return null;

            // The breakable ring is built only when the field is still empty, either from a
            // previous load or from a value assigned to the public field.
            if (m_circlePieced == null)
            {
                m_circlePieced = CirclePieced.GenerateGameObject(m_numPiecedRings);
                m_circlePieced.name = "pieced";
                m_circlePieced.transform.parent = transform;
                m_circlePieced.transform.Rotate(Vector3.forward * 30f);
                m_circlePieced.inRadius = 0f;
                m_circlePieced.outRadius = 1f;
                m_circlePieced.numSegments = 42;
                m_circlePieced.color = color;
                // The pieces stay invisible and without collision until a hit reveals them in
                // TriggerLoseHitPoint or Kill.
                m_circlePieced.activateRenderers = false;
                m_circlePieced.ActivateColliders(false);

                yield return null;

                m_circlePieced.UpdateCircles(0);

                // Ring i is cut into (i + 1) / 2 + 2 pieces with integer division: rings 1 and 2
                // get 3, ring 3 gets 4, ring 7 gets 6. Cuts are evenly spaced at 2π / numCuts,
                // each pushed forward by a random jitter of up to 20% of a segment. One cut is
                // made per frame.
                for (int i = 1; i < m_numPiecedRings; i++)
                {
                    int numCuts = (i + 1) / 2 + 2;
                    float segmentSize = Mathf.PI * 2 / numCuts;

                    for (int e = 0; e < numCuts; e++)
                    {
                        m_circlePieced.AddCut(i, e * segmentSize + UnityEngine.Random.Range(0, segmentSize * 0.2f), false);
                        yield return null;
                    }

                    m_circlePieced.UpdateCircles(i);
                    yield return null;
                }

                {
                    // Collider generation is itself a multi-frame action. The coroutine polls it
                    // each frame and only continues once it has finished, because rigidbodies and
                    // layers are applied to the result next.
                    Action genearateColliders = m_circlePieced.CreateCollidersParallel();
                    genearateColliders.Execute();

                    while (genearateColliders.isActive)
                    {
                        yield return null;
                    }
                }                
                m_circlePieced.AddRigidBodies();

                yield return null;

                m_circlePieced.SetLayerName("BulletIgnoreCollisionNoPlatforms");

                yield return null;

                m_circlePieced.GeneratePiecesTriangleSpliters(0, 0.3f, 0.2f, new ShakeCameraAction(0.2f, 10f, 0.05f));
                yield return null;
            }

            // The hit action chains are built once, guarded by m_takeHitAction, and reused on
            // every later hit and pool reuse.
            if (m_takeHitAction == null)
            {
                // Normal hit: time is scaled to 0.015 for a 0.06 s wait, then restored, followed
                // by a further 0.15 s pause.
                m_normalHitSlowMo = new ActionList();
                m_normalHitSlowMo.Add(new MultiplyTimeAction(this, 0.015f));
                m_normalHitSlowMo.Add(new WaitAction(0.06f));
                m_normalHitSlowMo.Add(new FinishTimeMultiplierAction(this));
                m_normalHitSlowMo.Add(new WaitAction(0.15f));

                // Final hit: time is scaled to 0.13 for a 0.5 s wait, restored, then the camera
                // shakes.
                m_finalHitSlowMo = new ActionList();
                m_finalHitSlowMo.Add(new MultiplyTimeAction(this, 0.13f));
                m_finalHitSlowMo.Add(new WaitAction(0.5f));
                m_finalHitSlowMo.Add(new FinishTimeMultiplierAction(this));
                m_finalHitSlowMo.Add(new ShakeCameraAction(0.2f, 10f, 0.5f));

                m_reconstructInterpolation = m_circlePieced.GenerateReconstructByAttraction(128f);
                // Reassembly runs in parallel with switching the pieces' colliders off, so the
                // returning pieces don't collide.
                ActionParallelList reconstruct = new ActionParallelList();
                reconstruct.Add(new DelegateActionBool(m_circlePieced.ActivateColliders, false));
                reconstruct.Add(m_reconstructInterpolation);

                SetRandomZRotationAction randomRotation = new SetRandomZRotationAction(transform, false);
                SetRandomZRotationAction randomRotationExplosion = new SetRandomZRotationAction(m_explosionCircle.transform, false);
                m_setRestructPosition = new SetPositionAction(transform, Vector3.zero, false);
                // Once the pieces have come back, these steps run together: hide the pieces, move
                // the boss to its new spot, re-enable the boss and explosion circle components,
                // give both a random Z rotation, and run a cut interpolation over 0.2 s on both
                // circles.
                ActionParallelList hideAction = new ActionParallelList();
                hideAction.Add(new DelegateActionBool(m_circlePieced.ActivateRenderer, false));
                hideAction.Add(m_setRestructPosition);
                hideAction.Add(new ActivateComponents(gameObject, true, 1, false));
                hideAction.Add(new ActivateComponents(m_explosionCircle.gameObject, true, 1, false));
                hideAction.Add(randomRotation);
                hideAction.Add(randomRotationExplosion);
                hideAction.Add(new Circle.CutInterpolarion(c_circle, -1, 0.2f, Ease.InQuad));
                hideAction.Add(new Circle.CutInterpolarion(m_explosionCircle, -1, 0.2f, Ease.InQuad));

                yield return null;

                m_takeHitAction = new ActionList();
                // Slow motion on a normal hit only plays in live play. During a replay it plays
                // only under the TrailerBigger setting, and then against Trailer.slowMoDummy
                // without a restore step. Otherwise the hit goes straight to reassembly.
                if (replayableEnemy == null || !replayableEnemy.IsReplaying())
                {
                    m_takeHitAction.Add(m_normalHitSlowMo);
                }
                else
                {
                    if (TestSettings.Get().initialState == TestSettings.InitialState.TrailerBigger)
                    {
                        var normalHitSlowMo = new ActionList();
                        normalHitSlowMo.Add(new MultiplyTimeAction(Trailer.slowMoDummy, 0.012f));
                        normalHitSlowMo.Add(new WaitAction(0.06f));
                        normalHitSlowMo.Add(new WaitAction(0.15f));
                        m_takeHitAction.Add(normalHitSlowMo);
                    }
                    
                }                
                m_takeHitAction.Add(reconstruct);
                m_takeHitAction.Add(hideAction);

                yield return null;

                // Final hit: slow motion, the split-triangle action and a shake delayed by 1.2 s
                // all run in parallel. When that finishes, the boss is returned to the instance
                // pool.
                ActionParallelList replaceForSplitedTriangesAndSlowMo = new ActionParallelList();
                replaceForSplitedTriangesAndSlowMo.Add(m_finalHitSlowMo);
                replaceForSplitedTriangesAndSlowMo.Add(m_circlePieced.splitTriangles);
                replaceForSplitedTriangesAndSlowMo.Add(new DelayedAction(new ShakeCameraAction(0.2f, 10f, 0.05f), 1.2f));

                m_takeFinalHitAction = new ActionList();
                m_takeFinalHitAction.Add(replaceForSplitedTriangesAndSlowMo);
                m_takeFinalHitAction.Add(InstancePoolManager<SuddenBombBoss>.Get().GenerateAddInstanceToPoolAction(this));
            }
        }

        /// <summary>
        /// Restores the state of a fresh round, for both first use and pool reuse.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            m_state = eState.Init;
            // The collider and the load-created objects are null-checked because Reset can run
            // before ParallelLoad has assigned them.
            if (c_sphereCollider != null)
            {
                c_sphereCollider.radius = 0f;
            }

            if (m_explosionScaleInterpolation != null)
            {
                m_explosionScaleInterpolation.Stop();
            }
            if (m_attackableWindow != null)
            {
                m_attackableWindow.Stop();
            }
            if (m_shrinkScaleInterpolation != null)
            {
                m_shrinkScaleInterpolation.Stop();
            }

            if (m_circlePieced != null)
            {
                // Broken pieces from an earlier fight are reassembled and hidden again, with
                // collision off.
                m_circlePieced.Reconstruct();
                m_circlePieced.gameObject.SetActive(true);
                m_circlePieced.ActivateColliders(false);
                m_circlePieced.activateRenderers = false;
            }
            if (m_explosionCircle != null)
            {
                m_explosionCircle.Expand().Stop();
                m_explosionCircle.inRadius = 0f;
                m_explosionCircle.outRadius = 1f;
                m_explosionCircle.cutAlpha = 1f;
                // The explosion circle shrinks to a near-zero scale. TriggerExplosion grows it
                // back to the explosion size.
                m_explosionCircle.transform.localScale = Vector3.one * 0.001f;
                m_explosionCircle.GetComponent<Renderer>().enabled = true;
            }

            // The warning ring becomes a thin band from 7 to 7.1. AutoFill in TriggerExplosion
            // fills it during the reaction time.
            c_circle.inRadius = m_explosionSize;
            c_circle.outRadius = m_explosionSize + m_circleThickness;
            c_circle.space = 2f * Mathf.PI;
            c_circle.cutAlpha = 1f;
            c_circle.Init();

            this.GetComponent<Renderer>().enabled = true;
            this.GetComponent<Collider>().enabled = true;

            // Hit points restart at 3, or at 1 under trailerStageHowTo, so that mode is beaten in
            // a single hit.
            m_currentHintPoints = m_maxHintPoints;
            if (TestSettings.Get().trailerStageHowTo)
            {
                m_currentHintPoints = 1;
            }
            m_currentSpawnedMiniBombs = 0;
            m_currentMiniBombTimer = 0f;
        }

        protected override Action GetAppearSoundAction()
        {
            return Action.dummy;
        }

        /// <summary>
        /// Same reset as Reset but between rounds of one fight. Hit points are kept and the pieces
        /// are only hidden, not reassembled.
        /// </summary>
        private void GetReadyForNextHitPoint()
        {
            m_state = eState.Init;
            if (c_sphereCollider != null)
            {
                c_sphereCollider.radius = 0f;
            }
            if (m_explosionScaleInterpolation != null)
            {
                m_explosionScaleInterpolation.Stop();
            }
            if (m_attackableWindow != null)
            {
                m_attackableWindow.Stop();
            }
            if (m_shrinkScaleInterpolation != null)
            {
                m_shrinkScaleInterpolation.Stop();
            }
            if (m_explosionCircle != null)
            {
                m_explosionCircle.Expand().Stop();
                m_explosionCircle.inRadius = 0f;
                m_explosionCircle.outRadius = 1f;
                m_explosionCircle.cutAlpha = 1f;
                m_explosionCircle.transform.localScale = Vector3.one * 0.001f;
                m_explosionCircle.GetComponent<Renderer>().enabled = true;
            }

            if (m_circlePieced != null)
            {
                m_circlePieced.activateRenderers = false;
            }
            
            c_circle.inRadius = m_explosionSize;
            c_circle.outRadius = m_explosionSize + m_circleThickness;
            c_circle.cutAlpha = 1f;
            c_circle.space = 2f * Mathf.PI;
            c_circle.Init();

            this.GetComponent<Renderer>().enabled = true;
            this.GetComponent<Collider>().enabled = true;

            m_currentSpawnedMiniBombs = 0;
            m_currentMiniBombTimer = 0f;
            // The colour goes back to the palette's enemy colour here because a hit stops
            // m_actionAnimation before toNormalColour can run, which can leave the special colour
            // in place.
            color = m_enemyManager.palette.enemy;
        }

        public void DoUpdate()
        {
            if (!initialized)
            {
                return;
            }

            BasicUpdate();

            // While enemies are hidden, the state machine is frozen but BasicUpdate still runs.
            if (EnemyManager.HideAllAction.s_areEnemiesHiding)
            {
                return;
            }

            switch (m_state)
            {
                case eState.Init:
                    // Init lasts a single frame: music resumes and bomb spawning starts on the
                    // next update.
                    new MusicManager.ResumeMusicAction().Execute();
                    m_state = eState.SpawningMiniBombs;
                    break;
                case eState.SpawningMiniBombs:
                    ProcessSpawningMiniBombs();
                    break;
                case eState.Exploding:
                    // The trigger radius follows the explosion from 0 to 7 over 0.1 s, then the
                    // shrink from 7 to 0 over 0.25 s. This makes the damage area match the drawn
                    // circle.
                    if (m_explosionScaleInterpolation.IsActive())
                    {
                        c_sphereCollider.radius = m_explosionScaleInterpolation.val;
                    }
                    else if (m_shrinkScaleInterpolation.IsActive())
                    {
                        c_sphereCollider.radius = m_shrinkScaleInterpolation.val;
                    }
                    else if (!m_actionAnimation.IsActive() && !m_takeHitAction.IsActive())
                    {
                        m_currentTarget = null;
                        GetReadyForNextHitPoint();
                        m_state = eState.SpawningMiniBombs;
                    }
                    break;
                case eState.Dying:
                    break;
            }
        }

        private void OnTriggerStay(Collider collider)
        {
            // Players are damaged only while the explosion is still expanding. Touching the boss
            // during the attack window or the shrink does no harm.
            if (m_explosionScaleInterpolation.isActive && collider.CompareTag(PlayerStats.playerTag))
            {
                PlayerStats playerStats = collider.GetComponent(typeof(PlayerStats)) as PlayerStats;
                if (playerStats.IsAlive())
                {
                    playerStats.Hit(PlayerStats.KillCause.Attack);
                    new PlayerChunkExplosionReaction(playerStats, transform.position, 10, m_explosionSize).Execute();
                }
            }
        }

        private void ProcessSpawningMiniBombs()
        {
            if (replayableEnemy != null && replayableEnemy.IsReplaying())
            {
                return; // Ignore if we're just showing the player a replay
            }

            // If the current target has died, the boss retargets, restarts the bomb count and sets
            // the timer to -0.5, which adds half a second before the next bomb.
            if (m_currentTarget != null && !m_currentTarget.IsAlive())
            {
                m_currentTarget = FindClosestPlayer();
                m_currentMiniBombTimer = -0.5f;
                m_currentSpawnedMiniBombs = 0;
            }

            m_currentMiniBombTimer += Time.deltaTime;
            // Example: after one hit, the interval is 0.8 + (-0.2 × 1) = 0.6 s.
            float timeBetweenMiniBombs = m_timeBetweenMiniBombsFlatAmount + (m_timeBetweenMiniBombsMultiplier * (m_maxHintPoints - m_currentHintPoints));
            if (m_currentMiniBombTimer >= timeBetweenMiniBombs)
            {
                m_currentMiniBombTimer = 0f;

                // With no hits taken, bombs fall at 0.8, 1.6 and 2.4 s. At 3.2 s the count has
                // reached 3, so the explosion fires instead.
                int maxPlayers = m_miniBombsFlatAmount + (m_extraMiniBombsPerLevel * (m_maxHintPoints - m_currentHintPoints));
                if (m_currentSpawnedMiniBombs >= maxPlayers)
                {
                    // If no player can be found, nothing happens and the timer has already
                    // restarted, so the explosion is retried after the next interval.
                    TriggerExplosion();
                }
                else
                {
                    SpawnMiniBomb();
                    m_currentSpawnedMiniBombs++;
                }
            }
        }

        /// <summary>
        /// The bomb comes from the pool, is reparented to the boss's parent and placed at the given
        /// local position at 0.2 scale. When replay tracking is present, the spawn is recorded.
        /// </summary>
        public void SpawnMiniBomb(Vector3 position)
        {
            SuddenBomb suddenBomb = InstancePoolManager<SuddenBomb>.Get().GetInstance();
            suddenBomb.HasSpawnedForEnemyManager(m_gameManagersSet);
            suddenBomb.transform.parent = transform.parent;
            suddenBomb.transform.localScale = Vector3.one * 0.2f;
            suddenBomb.transform.localPosition = position;
            suddenBomb.transform.rotation = Quaternion.identity;

            if (replayableEnemy != null)
            {
                var replayableSuddenBossBoss = replayableEnemy as ReplayableSuddenBombBoss;
                replayableSuddenBossBoss.RegisterSpawnBomb(position);
            }
        }

        public void TriggerExplosion(Vector3 position)
        {
            // Moving the boss to the target position places the explosion and the warning ring on
            // the player.
            m_state = eState.Exploding;
            transform.localPosition = position;
            color = color;

            if (replayableEnemy != null)
            {
                var replayableSuddenBossBoss = replayableEnemy as ReplayableSuddenBombBoss;
                replayableSuddenBossBoss.RegisterBigExplosion(position);
            }

            m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.SuddenBombExplode, gameObject);

            var normalColor = m_enemyManager.palette.enemy;
            var specialColor = m_enemyManager.palette.special;
            // Under TrailerBigger, both colour endpoints are the enemy colour, so no flash is
            // visible.
            if (TestSettings.Get().initialState == TestSettings.InitialState.TrailerBigger)
                specialColor = m_enemyManager.palette.enemy;
            LemonObject.ColorObjectInterpolation toSpecialColour = new LemonObject.ColorObjectInterpolation(this, normalColor, specialColor, m_changeColourTime, Ease.OutSin);
            LemonObject.ColorObjectInterpolation toNormalColour = new LemonObject.ColorObjectInterpolation(this, specialColor, normalColor, m_changeColourTime, Ease.OutSin);
            
            // These interpolations are only configured here. They start when m_explosionAnimation
            // runs, and DoUpdate and OnTriggerStay read them.
            m_explosionScaleInterpolation.Set(0f, m_explosionSize, m_explosionTime, Ease.Explosion);
            m_shrinkScaleInterpolation.Set(m_explosionSize, 0f, m_shrinkDownTime, Ease.InQuad);
            // Example with no hits: the window is 0.4 + 0.25 = 0.65 s, opening 0.1 s after the
            // detonation. It covers the whole shrink.
            m_attackableWindow.Set(GetAttackWindowTime() + m_shrinkDownTime);

            ActionList activateColliderAction = new ActionList();
            activateColliderAction.Add(new ActivateCollider(gameObject, false, false));
            activateColliderAction.Add(new ActivateCollider(gameObject, true, false));

            m_explosionAnimation.Clear();
            // Timeline from the start of the explosion, with no hits taken. The circle grows over
            // 0.1 s, the attack window and collider toggle start at 0.1 s, the colour flash at
            // 0.12 s, and the boss renderer hides at 0.2 s. The shrink of both the circle and the
            // collider starts at 0.1 + 0.4 = 0.5 s.
            m_explosionAnimation.Add(new DelayedAction(new ActivateRenderer(GetComponent<Renderer>(), false), m_explosionTime * 2f));
            m_explosionAnimation.Add(new ScaleInterpolation(m_explosionCircle.transform, 0f, m_explosionSize, m_explosionTime, Ease.Explosion));
            m_explosionAnimation.Add(m_explosionScaleInterpolation);
            m_explosionAnimation.Add(new DelayedAction(new ScaleInterpolation(m_explosionCircle.transform, m_explosionSize, 0f, m_shrinkDownTime, Ease.InQuad), m_explosionTime + GetAttackWindowTime()));
            m_explosionAnimation.Add(new DelayedAction(m_shrinkScaleInterpolation, m_explosionTime + GetAttackWindowTime()));
            m_explosionAnimation.Add(new DelayedAction(m_attackableWindow, m_explosionTime));
            m_explosionAnimation.Add(new DelayedAction(activateColliderAction, m_explosionTime));
            m_explosionAnimation.Add(new PlayerChunkExplosionReaction(transform.position, 10, 1.5f));

            // During a replay, the camera shakes only when the boss is near the origin (squared
            // distance under 5).
            if (replayableEnemy != null && replayableEnemy.IsReplaying()) // Only show small shake if the player is inside
            {
                if (transform.position.sqrMagnitude < 5)
                {
                    m_explosionAnimation.Add(new ShakeCameraAction(0.2f, 10f, 0.05f));
                }
            }
            else
            {
                m_explosionAnimation.Add(new ShakeCameraAction(0.2f, 10f, 0.05f));
            }
            
            m_explosionAnimation.Add(new DelayedAction(toSpecialColour, m_explosionTime * 1.2f));

            m_actionAnimation.Clear();
            // The warning ring fills over the 0.45 s reaction time before the explosion group
            // starts. After the group finishes, the colour changes back from special to normal.
            m_actionAnimation.Add(c_circle.AutoFill(m_reactionTime));
            m_actionAnimation.Add(m_explosionAnimation);
            m_actionAnimation.Add(toNormalColour);
            m_actionAnimation.Execute();
        }

        private float GetAttackWindowTime()
        {
            // Because the boss dies when a hit lands at one hit point, at most two hits are
            // counted here, so the window never drops below 0.2 s.
            return m_attackWindowTimeBase + m_attackWindowTimePerLevel * (m_maxHintPoints - m_currentHintPoints);
        }

        private void SpawnMiniBomb()
        {
            if (m_currentTarget == null || !m_currentTarget.IsAlive())
            {
                m_currentTarget = FindClosestPlayer();
            }

            if (m_currentTarget != null)
            {
                SpawnMiniBomb(m_currentTarget.transform.position);
            }
        }

        private void TriggerExplosion()
        {
            if (m_currentTarget == null || !m_currentTarget.IsAlive())
            {
                m_currentTarget = FindClosestPlayer();
            }

            if (m_currentTarget != null)
            {
                TriggerExplosion(m_currentTarget.transform.position);
            }
        }

        /// <summary>
        /// Handles a non-final hit. The boss shatters toward the attacker, then reassembles
        /// elsewhere through m_takeHitAction.
        /// </summary>
        private void TriggerLoseHitPoint(PlayerStats playerKiller)
        {
            if (playerKiller == null)
            {
                playerKiller = FindClosestPlayer();
            }
            m_currentHintPoints--;

            Vector3 killerPos = playerKiller.transform.position - transform.position;
            // Turns the boss so its local up axis points at the attacker. The broken pieces then
            // start out facing that direction.
            transform.rotation = Quaternion.LookRotation(Vector3.forward, killerPos.normalized);

            m_explosionCircle.GetComponent<Renderer>().enabled = false;
            this.GetComponent<Renderer>().enabled = false;
            this.GetComponent<Collider>().enabled = false;
            // The pieces take the explosion circle's current scale and position, so the ring
            // appears to break where it was drawn.
            m_circlePieced.transform.localScale = m_explosionCircle.transform.localScale;
            m_circlePieced.transform.position = m_explosionCircle.transform.position;

            m_circlePieced.ActivateColliders(true);
            m_circlePieced.activateRenderers = true;
            m_circlePieced.Reconstruct();
            // The push point lies beyond the player, on the line from the boss through the player,
            // at 7 + 5 × 0.5 = 9.5 units past the player.
            Vector3 explosionPoint = playerKiller.transform.position + (playerKiller.transform.position - transform.position).normalized * (m_explosionSize + hitPlayerexplosionRadius * 0.5f);
            m_circlePieced.AddExplosionForce(explosionPoint, hitPlayerexplosionRadius, hitPlayerexplosionForce);

            // For the howto to show the dummy too.
            if (replayableEnemy != null && replayableEnemy.IsReplaying())
            {
                if (transform.position.sqrMagnitude < 5)
                {
                    new ShakeCameraAction(0.2f, 20f, 0.1f).Execute();
                }
            }
            else
            {
                new ShakeCameraAction(0.2f, 20f, 0.1f).Execute();
            }

            ScenarioArea area = Game.Get().GetScenarioArea();
            Vector3 fromCenter = this.transform.position - area.transform.position;

            // On each axis, the boss moves a quarter of (its distance from the area centre plus
            // the area size) toward the opposite side. Example: width 20 and x offset 6 give (6 +
            // 20) × 0.25 = 6.5 to the left, so the boss ends at -0.5 from the centre.
            float restructPositionX = (Mathf.Abs(fromCenter.x) + area.GetWidth()) * 0.5f * 0.5f * -Mathf.Sign(fromCenter.x);
            float restructPositionY = (Mathf.Abs(fromCenter.y) + area.GetHeight()) * 0.5f * 0.5f * -Mathf.Sign(fromCenter.y);
            m_restructPosition = transform.position + new Vector3(restructPositionX, restructPositionY, 0f);
            m_setRestructPosition.position = m_restructPosition;
            m_reconstructInterpolation.offset = m_restructPosition;

            m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.SuddenBombHit, gameObject);
            // The explosion sequence is stopped so its remaining scale and colour steps don't
            // fight the hit reaction.
            m_actionAnimation.Stop();
            m_takeHitAction.Execute();
        }

        /// <summary>
        /// Same shattering as TriggerLoseHitPoint, but the shake always plays and the final-hit
        /// chain ends with the boss going back to the pool.
        /// </summary>
        private void Kill(PlayerStats playerKiller)
        {
            if (playerKiller == null)
            {
                playerKiller = FindClosestPlayer();
            }
            Vector3 killerPos = playerKiller.transform.position - transform.position;
            transform.rotation = Quaternion.LookRotation(Vector3.forward, killerPos.normalized);

            m_explosionCircle.GetComponent<Renderer>().enabled = false;
            this.GetComponent<Renderer>().enabled = false;
            this.GetComponent<Collider>().enabled = false;
            m_circlePieced.transform.localScale = m_explosionCircle.transform.localScale;
            m_circlePieced.transform.position = m_explosionCircle.transform.position;
            m_circlePieced.ActivateColliders(true);
            m_circlePieced.activateRenderers = true;
            m_circlePieced.Reconstruct();

            Vector3 explosionPoint = playerKiller.transform.position + (playerKiller.transform.position - transform.position).normalized * (m_explosionSize + hitPlayerexplosionRadius * 0.5f);
            m_circlePieced.AddExplosionForce(explosionPoint, hitPlayerexplosionRadius, hitPlayerexplosionForce);

            new ShakeCameraAction(0.2f, 20f, 0.1f).Execute();

            ScenarioArea area = Game.Get().GetScenarioArea();
            Vector3 fromCenter = this.transform.position - area.transform.position;

            float restructPositionX = (Mathf.Abs(fromCenter.x) + area.GetWidth()) * 0.5f * 0.5f * -Mathf.Sign(fromCenter.x);
            float restructPositionY = (Mathf.Abs(fromCenter.y) + area.GetHeight()) * 0.5f * 0.5f * -Mathf.Sign(fromCenter.y);
            m_restructPosition = transform.position + new Vector3(restructPositionX, restructPositionY, 0f);
            m_setRestructPosition.position = m_restructPosition;
            m_reconstructInterpolation.offset = m_restructPosition;

            m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.SuddenBombDie, gameObject);
            m_actionAnimation.Stop();
            m_takeFinalHitAction.Execute();
        }

        public override void Die(PlayerStats player, int attackID, Enemy.DieCause dieCause)
        {
            if (EnemyManager.HideAllAction.s_areEnemiesHiding)
            {
                return;
            }

            bool playingHowTo = replayableEnemy != null && replayableEnemy.IsReplaying();

            // Hits only count during an explosion, and only inside the attackable window. The
            // window check is skipped during a replay.
            if (m_state != eState.Exploding)
            {
                return;
            }

            if (m_attackableWindow.isActive || playingHowTo)
            {
                // Starting from 3 hit points, the first two hits each remove one and deal a third
                // of the base health. The third hit, made at one point, kills the boss.
                if (m_currentHintPoints <= 1)
                {
                    m_actionAnimation.Stop();
                    Kill(player);
                    base.Die(player, -1, Enemy.DieCause.Unknown);
                    // The Dying state has no update logic, so DoUpdate stays idle until the
                    // final-hit chain returns the boss to the pool.
                    m_state = eState.Dying;
                    onBeaten.Dispatch();
                }
                else
                {
                    TriggerLoseHitPoint(player);
                    base.Hit(1f / m_maxHintPoints, player, Enemy.DieCause.Unknown);
                }
            }
        }

        /// <summary>
        /// The explosion circle and pieces are null-checked because colour can be set before
        /// ParallelLoad has created them.
        /// </summary>
        public override void SetColor(Color color)
        {
            base.SetColor(color);
            c_circle.color = color;
            if (m_explosionCircle != null)
            {
                m_explosionCircle.color = color;
            }
            if (m_circlePieced != null)
            {
                m_circlePieced.color = color;
            }
        }

        public override void Remove()
        {
            base.Remove();

            // After the base removal, the instance goes back into the boss pool for reuse. Reset
            // restores it when it is used again.
            InstancePoolManager<SuddenBombBoss>.Get().AddInstanceToPool(this);
        }
    }
}
