/*
 * A bouncing cell enemy that charges at the closest player, splits into two smaller cells when it
 * hits a wall, a platform or another enemy, and explodes once it reaches the last generation.
 * DoUpdate drives a state machine (Appearing, Recovering, Attacking, Exploding, Off) whose timing
 * comes from m_actionAnimation: each state builds a new action list, and the next state starts
 * once that list is no longer active. Children are taken from the BubbleCell instance pool and
 * linked back through m_parent and m_generation. The root dies and is removed only after both
 * children have reached Off, and removing a cell recursively removes its children before returning
 * it to the pool.
 */
using lemon;
using UnityEngine;


namespace flatHeroes
{
    public class BubbleCell : Enemy
    {
        // PROPERTIES
        private float m_travelSpeed = 7.0f;
        /// <summary>
        /// Radius of a generation-0 cell; each generation subtracts m_generationRadiusLoss, so
        /// generation 1 is 0.23 and generation 2 is 0.16.
        /// </summary>
        private float m_defaultRadius = 0.3f;
        private float m_generationRadiusLoss = 0.07f;
        private float m_spawnForce = 4.6f;
        /// <summary>
        /// Length of the wait at the end of the appear animation, before the cell picks a target.
        /// </summary>
        private float m_recoverTime = 0.8f;
        /// <summary>
        /// Duration of the color fade back to the enemy color when the attack starts.
        /// </summary>
        private float m_seekTime = 0.2f;
        private float m_paletteInterpolationTime = 0.4f;

        // ATTRIBUTES
        private int m_wallLayer;
        private int m_platformLayer;
        private int m_playerLayer;

        private Circle m_circle;
        /// <summary>
        /// Filled by the SphereCast in GenerateTravelAction; its normal and collider are read again
        /// when the travel ends, to aim the split and to color the impact particles.
        /// </summary>
        private RaycastHit m_lastRaycastHit;
        private Vector3 m_lastAttackDirection;

        private BubbleCell m_parent;
        /// <summary>
        /// Always two slots; the entries stay null until TriggerExplosion spawns children.
        /// </summary>
        private BubbleCell[] m_children;
        /// <summary>
        /// Zero for a spawned root, parent generation plus one for a child; it scales the radius,
        /// particle size and impact particles, and stops splitting at m_maxGenerations.
        /// </summary>
        private int m_generation;

        private PlayerStats m_currentTarget;

        private Rigidbody m_myRigidbody;
        private SphereCollider m_myCollider;
        public ParticleSystem m_myParticleSystem;

        /// <summary>
        /// Replaced by a new ActionList at each state change, so Pause, Resume and Freeze act only
        /// on the list of the current state.
        /// </summary>
        private ActionList m_actionAnimation = new ActionList();
        /// <summary>
        /// With a limit of 2, one root splits into at most 2 + 4 cells, and the generation-2 cells
        /// explode instead of splitting.
        /// </summary>
        private int m_maxGenerations = 2;

        private Vector3 m_lastPosition;
        /// <summary>
        /// Speed in units per second measured in the previous DoUpdate; it feeds the stretch
        /// effect, the trail emission and the minimum impact speed in OnCollisionEnter.
        /// </summary>
        private float m_lastVelocity;
        private float m_currentStretching;

        /// <summary>
        /// Ring of 12 small circles reused by BubbleEffects for the speed trail.
        /// </summary>
        private Transform[] m_speedCircles;
        private int m_currentCircle;
        private float emitRate = 20;
        private float m_nextEmitTime;

        private SoundLibrary.CallPlaySoundAction m_pangerAttackSoundAction;
        private ShakeCameraAction m_attackCameraShake;

        /// <summary>
        /// These action objects are created once and refilled each attack or explosion, instead of
        /// allocating new ones.
        /// </summary>
        private ActionParallelList m_travelAction = new ActionParallelList();
        private SetVelocityAction m_setVelocityA = new SetVelocityAction(null, Vector3.zero);
        private SetVelocityAction m_setVelocityB = new SetVelocityAction(null, Vector3.zero);
        private DelayedAction m_spawnChildDelayedActionA = new DelayedAction();
        private DelayedAction m_spawnChildDelayedActionB = new DelayedAction();
        private WaitAction m_afterBounceWaitAction;
        private ScaleInterpolation m_disappearScaleInterpolation;
        private Circle.ExpandCircleAction m_explodeCircle;

        private enum State
        {
            Appearing,
            Recovering,
            Attacking,
            Exploding,
            Off,
        }

        /// <summary>
        /// Stays Off until Reset moves the cell to Appearing.
        /// </summary>
        private State m_currentState = State.Off;

        // METHODS
        public override void Init()
        {
            // Layer indices are turned into single-bit masks here so they can be combined with |.
            m_playerLayer = 1 << LayerMask.NameToLayer("Player");
            m_wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
            m_platformLayer = 1 << LayerMask.NameToLayer("PlatformLayer");
            m_children = new BubbleCell[2];
            m_children[0] = null;
            m_children[1] = null;

            m_circle = Circle.GenerateGameObject();
            m_circle.Init();
            m_circle.name = "bubbleCell";
            m_circle.transform.parent = transform;
            m_circle.transform.localPosition = Vector3.zero;
            m_circle.transform.localRotation = Quaternion.identity;

            // At 20 emissions per second and a 0.5 s lifetime, about ten trail circles are alive
            // at once, so a ring of 12 is enough.
            int maxCircles = 12;
            m_speedCircles = new Transform[maxCircles];
            Circle circlePrefab = GamePrefabs.Get().circlePrefab;

            for (int i = 0; i < maxCircles; ++i)
            {
                Circle myCircle = Instantiate(circlePrefab);
                myCircle.name = "BubleCell " + i;
                myCircle.numSegments = 16;
                myCircle.outRadius = 1.0f;
                myCircle.inRadius = 0.0f;
                // The trail circles are instantiated without a parent and kept inactive until
                // GetCircle hands them out.
                myCircle.InitGeometryMode(GeneratedGeometryObject.Type.ParticleEnemyCircles);
                myCircle.gameObject.SetActive(false);
                m_speedCircles[i] = myCircle.transform;
            }

            m_pangerAttackSoundAction = new SoundLibrary.CallPlaySoundAction(m_gameManagersSet.soundEffectPlayer, SoundLibrary.EffectList.DasherDash, gameObject);
            m_afterBounceWaitAction = new WaitAction(0.0f);
            // The shake strength is computed from m_generation when Init runs and is not
            // recomputed when the cell is later spawned as a child.
            m_attackCameraShake = new ShakeCameraAction(0.3f, 1.0f, (float)(m_maxGenerations - m_generation + 1) * 0.05f);

            // Hiding this enemy also stops its animation list.
            m_hideAction.Add(new StopAction(m_actionAnimation));
            m_disappearScaleInterpolation = new ScaleInterpolation(m_circle.transform, Vector3.zero, 0.05f, Ease.Explosion);
            m_explodeCircle = new Circle.ExpandCircleAction(m_circle, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, Ease.Explosion);

            // base.Init runs last, after the circle and actions it may rely on exist.
            base.Init();
        }

        void InitCircle()
        {
            // Rebuilds the circle geometry at the default radius; the Appearing state later
            // shrinks outRadius for children.
            m_circle.numSegments = 32;
            m_circle.outRadius = m_defaultRadius;
            m_circle.inRadius = 0.0f;
            m_circle.space = 0.0f;
            m_circle.Init();
            m_circle.transform.localScale = Vector3.one * 0.01f;
        }

        protected override Action GetAppearSoundAction()
        {
            return new SoundLibrary.PlaySoundAction(SoundLibrary.EffectList.GhostExplode, gameObject);
        }

        public override void Reset()
        {
            base.Reset();
            m_myRigidbody = GetComponent<Rigidbody>();
            m_myCollider = GetComponent<SphereCollider>();
            m_myParticleSystem.Stop();
            m_lastVelocity = 0.0f;
            m_currentStretching = 0.0f;
            if (m_circle != null)
            {
                m_children[0] = null;
                m_children[1] = null;
                InitCircle();
                SetColor(m_enemyManager.palette.enemy);
                // The collider starts slightly smaller than the drawn circle.
                GetComponent<SphereCollider>().radius = m_circle.outRadius * 0.95f;

            }
            m_myRigidbody.useGravity = false;
            m_myRigidbody.velocity = Vector3.zero;
            m_myRigidbody.angularVelocity = Vector3.zero;
            m_myCollider.enabled = true;
            m_currentState = State.Appearing;
            if (m_circle != null)
            {
                // The appear animation scales the circle up from zero, overriding the 0.01 set by
                // InitCircle.
                m_circle.transform.localScale = Vector3.zero;
            }
            m_actionAnimation.Stop();
        }

        public override void Freeze()
        {
            m_actionAnimation.Stop();
            base.Freeze();
        }

        public override bool OnSpawn(float spawnedWithDelay)
        {
            m_parent = null;
            m_generation = 0;
            // Starting m_lastPosition at the spawn point keeps the first DoUpdate from measuring a
            // large jump from an earlier position.
            m_lastPosition = transform.position;
            return base.OnSpawn(spawnedWithDelay);
        }

        void SpawnedAsSubEnemy(BubbleCell parent)
        {
            m_parent = parent;
            m_generation = m_parent.m_generation + 1;
        }

        /// <summary>
        /// Must be called once per frame by the owner; nothing runs while the hide action is active
        /// or the enemy is frozen.
        /// </summary>
        public void DoUpdate()
        {
            BasicUpdate();
            if (m_hideAction.IsActive() || m_fronzen)
            {
                return;
            }

            // Per-frame displacement; it gives both the direction of stretching and, divided by
            // deltaTime, the speed.
            Vector3 velocity = transform.position - m_lastPosition;
            m_lastPosition = transform.position;
            // && binds tighter than ||, so the stretch applies while attacking, or while
            // recovering once the recover animation has ended.
            if (m_currentState == State.Attacking || m_currentState == State.Recovering && !m_actionAnimation.isActive)
            {
                float desiredVelocity = 0.0f;
                // Skips the division when deltaTime is about zero, such as a paused frame, which
                // leaves the speed at 0.
                if (Time.deltaTime > 0.00001f)
                {
                    desiredVelocity = velocity.magnitude / Time.deltaTime;
                }

                float delta = desiredVelocity - m_lastVelocity;
                // The stretch eases toward the change in speed, so it grows while the cell speeds
                // up and returns to 0 as the speed levels off or falls, after the clamp.
                m_currentStretching = Mathf.Lerp(m_currentStretching, delta, 5.0f * Time.deltaTime);

                m_currentStretching = Mathf.Clamp(m_currentStretching, 0.0f, 1.0f);

                m_circle.transform.rotation = Quaternion.LookRotation(Vector3.forward, velocity.normalized);
                float stretchingComponent = 1.0f + m_currentStretching;
                // The circle is rotated so its local Y points along the motion, then stretched on
                // Y and narrowed on X; at a stretch of 1 the scale is (0.707, 2, 1).
                float squeezyngComponent = Mathf.Sqrt(1.0f / stretchingComponent);

                m_circle.transform.localScale = new Vector3(squeezyngComponent, stretchingComponent, 1.0f);

                m_lastVelocity = desiredVelocity;
            }

            switch (m_currentState)
            {
                case State.Appearing:
                    {
                        if (m_circle != null)
                        {
                            m_actionAnimation.Stop();
                            m_actionAnimation = new ActionList();
                            // Particle size shrinks with generation: 0.3, 0.2 and 0.1 for
                            // generations 0, 1 and 2.
                            m_myParticleSystem.startSize = (float)(this.m_maxGenerations - m_generation + 1) * 0.1f;

                            // Children skip the anticipation, get the smaller radius and the weak
                            // gravity applied in FixedUpdate, and fade to the special color while
                            // they fly out.
                            if (m_parent != null)
                            {
                                SetColor(m_enemyManager.palette.enemy);
                                m_circle.outRadius = m_defaultRadius - (float)m_generation * m_generationRadiusLoss;
                                m_myRigidbody.useGravity = true;

                                m_actionAnimation.Add(new ScaleInterpolation(m_circle.transform, Vector3.one, 0.1f, Ease.OutBack));
                                m_actionAnimation.Add(new ColorObjectInterpolation(this, m_enemyManager.palette.special, m_paletteInterpolationTime, Ease.OutSin));
                            }
                            else
                            {
                                SetColor(m_enemyManager.palette.special);
                                m_actionAnimation.Add(GetAnticipationAction());
                                m_actionAnimation.Add(new ScaleInterpolation(m_circle.transform, Vector3.one, 0.15f, Ease.OutBack));
                            }
                            m_actionAnimation.Add(new WaitAction(m_recoverTime));
                            m_actionAnimation.Execute();
                            // The collider starts tiny and grows toward the circle radius during
                            // Recovering, so a child that spawns inside another body is not pushed
                            // out at once.
                            m_myCollider.radius = 0.05f;
                            m_myCollider.isTrigger = false;
                            m_currentState = State.Recovering;
                        }
                    }
                    break;

                case State.Recovering:
                    {
                        if (!m_actionAnimation.isActive)
                        {
                            m_myRigidbody.useGravity = false;
                            m_currentTarget = FindClosestPlayer();
                            if (m_currentTarget != null)
                            {
                                Vector3 difference = m_currentTarget.transform.position - transform.position;
                                // The velocity change first cancels the current velocity, then
                                // pushes the cell 3.5 units per second away from the target as a
                                // wind-up before the charge.
                                m_myRigidbody.AddForce(-m_myRigidbody.velocity - difference.normalized * 3.5f, ForceMode.VelocityChange);
                                m_myRigidbody.angularVelocity = Vector3.zero;
                            }
                            else
                            {
                                m_myRigidbody.velocity = Vector3.zero;
                                m_myRigidbody.angularVelocity = Vector3.zero;
                            }
                            m_actionAnimation.Stop();
                            m_actionAnimation = new ActionList();
                            m_actionAnimation.Add(new ColorObjectInterpolation(this, m_enemyManager.palette.enemy, m_seekTime, Ease.OutSin));
                            // GenerateTravelAction aims at the target now, from the cell's
                            // position at the moment this list is built.
                            m_actionAnimation.Add(GenerateTravelAction());
                            m_actionAnimation.Execute();
                            m_currentState = State.Attacking;
                            m_myCollider.radius = m_circle.outRadius;
                            m_myRigidbody.useGravity = false;
                        }
                        else
                        {
                            // Grows the collider toward the drawn radius at a frame-rate
                            // independent rate, never below 0.05.
                            m_myCollider.radius = Mathf.Max(Mathf.Lerp(m_myCollider.radius, m_circle.outRadius, Time.deltaTime * 10.0f), 0.05f);
                        }
                    }
                    break;

                case State.Attacking:
                    {
                        if (m_actionAnimation.isActive)
                        {
                            // m_lastVelocity was just updated in the stretch block above, so the
                            // trail uses this frame's speed.
                            BubbleEffects(velocity, m_lastVelocity);
                        }
                        else
                        {
                            m_circle.transform.localScale = Vector3.one;
                            m_myCollider.radius = m_circle.outRadius;
                            // The travel ended against a wall or platform, so the cell splits off
                            // the surface normal from the last SphereCast.
                            TriggerExplosion(m_lastRaycastHit.normal, m_spawnForce);
                            if (m_lastRaycastHit.collider != null)
                            {
                                Color color = m_gameManagersSet.scenarioArea.GetScenarioElementColor(m_lastRaycastHit.collider);
                                CollisionParticles collisionParticles = InstancePoolManager<CollisionParticles>.Get().GetInstance();
                                // Impact particle size shrinks by 2 per generation: 9, 7 and 5.
                                collisionParticles.Setup(m_lastRaycastHit.point, m_lastRaycastHit.normal, 9.0f - m_generation * 2, color);
                            }
                        }

                    }
                    break;

                case State.Exploding:
                    {
                        if (!m_actionAnimation.isActive)
                        {
                            m_myParticleSystem.Stop();
                            // The cell waits for both children to reach Off, so a root stays
                            // registered while any of its descendants is still active.
                            if ((m_children[0] == null || m_children[0].m_currentState == State.Off) && (m_children[1] == null || m_children[1].m_currentState == State.Off))
                            {
                                // Only the root reports death and removes itself; children just go
                                // Off and are removed by the root's Remove.
                                if (m_parent == null)
                                {
                                    base.Die(null, -1, DieCause.Unknown);
                                    Remove();
                                }
                                m_currentState = State.Off;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Emits trail circles at most 20 times per second while the speed is above 2.5.
        /// </summary>
        void BubbleEffects(Vector3 velocity, float speed)
        {
            if (speed < 0.001f)
            {
                return;
            }
            if (speed > 2.5f && Time.time > m_nextEmitTime)
            {
                Transform circle = GetCircle();
                circle.gameObject.GetComponent<Renderer>().material.color = StyleManager.currentPalette.enemy;
                circle.gameObject.SetActive(true);
                circle.localScale = Vector3.zero;
                float areaSize = m_defaultRadius * 1.2f;
                // Offsets the circle randomly within a square 0.36 units wide centered on the
                // cell.
                circle.transform.position = transform.position + new Vector3(Random.Range(0.0f, areaSize) - areaSize * 0.5f, Random.Range(0.0f, areaSize) - areaSize * 0.5f, 0.0f);

                float time = 0.5f;
                ActionList firstAction = new ActionList();
                Vector3 finalScale = Vector3.one * Random.Range(0.08f, 0.13f);
                // Each trail circle grows over 0.2 s to a random size between 0.08 and 0.13,
                // shrinks over 0.3 s, then is deactivated, while drifting by five times the frame
                // displacement over the same 0.5 s.
                firstAction.Add(new ScaleInterpolation(circle, Vector3.zero, finalScale, time * 0.4f, Ease.OutQuad));
                firstAction.Add(new ScaleInterpolation(circle, finalScale, Vector3.zero, time * 0.6f, Ease.OutQuad));
                firstAction.Add(new ActivateGameObject(circle.gameObject, false));
                ActionParallelList actionList = new ActionParallelList();
                actionList.Add(new PositionInterpolationRelative(circle, velocity * 5.0f, time, Ease.Explosion));
                actionList.Add(firstAction);
                m_nextEmitTime = Time.time + 1.0f / emitRate;
                actionList.Execute();
            }

        }




        void OnCollisionEnter(Collision collision)
        {
            if (m_hideAction.IsActive())
            {
                return;
            }

            // Contacts below 4 units per second are ignored, so a slow cell that is drifting or
            // recovering neither hurts nor breaks anything.
            if (m_lastVelocity < 4.0f)
            {
                return;
            }

            if (m_currentState == State.Attacking)
            {
                if (collision.collider.CompareTag(PlayerStats.playerTag))
                {
                    PlayerStats player = collision.collider.GetComponent(typeof(PlayerStats)) as PlayerStats;
                    // If the player is attacking, the player wins: Die splits this cell and, with
                    // the PlayerAttack cause, repels the attack circle.
                    if (player.c_attackCircle.IsAttacking())
                    {
                        Die(player, -1, DieCause.PlayerAttack);
                    }
                    else if(player.IsAlive())
                    {
                        player.Hit(PlayerStats.KillCause.Enemy);
                        // A chunk explosion reaction is started on the player at the cell
                        // position.
                        new PlayerChunkExplosionReaction(player, transform.position, 10.0f, m_defaultRadius).Execute();                        
                    }
                }
                else if (collision.collider.CompareTag(Enemy.enemyTag))
                {
                    Enemy enemy = collision.collider.GetComponent<Enemy>();
                    if (enemy != null)
                    {
                        BubbleCell otherBubble = enemy.GetComponent<BubbleCell>();
                        if (otherBubble != null)
                        {
                            new ShakeCameraAction(0.3f, 1.0f, 0.2f).Execute();
                            Vector3 difference = (transform.position - otherBubble.transform.position);
                            TriggerExplosion(-difference.normalized, m_spawnForce * 2.0f);
                        }
                        else
                        {
                            new ShakeCameraAction(0.15f, 1.0f, 0.05f).Execute();
                        }
                        // The struck enemy receives the charge direction and force, which a
                        // BubbleCell's Die reads through dieImpact and dieImpactPower.
                        enemy.dieImpactPower = m_spawnForce * 2.0f;
                        enemy.dieImpact = m_lastAttackDirection * 2.0f;
                        enemy.Die(null, -1, DieCause.Enemy);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the index before use, so after the 12th circle the next call returns circle 0
        /// again.
        /// </summary>
        Transform GetCircle()
        {
            m_currentCircle %= m_speedCircles.Length;
            return m_speedCircles[m_currentCircle++];
        }

        void FixedUpdate()
        {
            if (m_myRigidbody.useGravity)
            {
                // Unity already applies full gravity while useGravity is set; removing 0.8 of it
                // here leaves about a fifth of normal gravity on falling children.
                m_myRigidbody.velocity -= Physics.gravity * 0.8f * Time.deltaTime;
            }
        }

        /// <summary>
        /// Returns the shared m_travelAction; during a replay it returns a dummy action instead, so
        /// the charge is not driven from here.
        /// </summary>
        Action GenerateTravelAction()
        {
            if (replayableEnemy != null && replayableEnemy.IsReplaying())
            {
                return Action.dummy;
            }
            m_travelAction.Clear();
            if (m_currentTarget != null)
            {
                Vector3 direction = m_currentTarget.transform.position - transform.position;
                m_lastAttackDirection = direction.normalized;


                // The sphere cast uses half the cell radius and only looks at walls and platforms,
                // so players and enemies on the path do not stop the charge.
                if (Physics.SphereCast(transform.position, m_circle.outRadius * 0.5f, m_lastAttackDirection, out m_lastRaycastHit, 100000.0f, m_wallLayer | m_platformLayer))
                {
                    // The cell stops one radius out from the hit point along the surface normal,
                    // so it rests against the wall instead of inside it.
                    Vector3 target = m_lastRaycastHit.point + m_lastRaycastHit.normal * m_circle.outRadius;
                    // Travel time scales with distance at 7 units per second; a 14 unit cast gives
                    // 2 s, the shakes fire at 1.99 s and the parallel list ends after the 2.05 s
                    // wait.
                    float time = m_lastRaycastHit.distance / m_travelSpeed;

                    PositionInterpolation positionInterpolation = new PositionInterpolation(transform, target, time, Ease.InCirc);
                    positionInterpolation.useCurrentValueAsStart = true;
                    m_travelAction.Add(positionInterpolation);

                    m_travelAction.AddWithDelay(m_attackCameraShake, time - 0.01f);
                    m_travelAction.AddWithDelay(new ScenarioArea.ShakeRotationCameraByHit(m_lastRaycastHit.point, 0.3f, 14.0f, 0.8f), time - 0.01f);

                    m_afterBounceWaitAction.Set(time + 0.05f);
                    m_travelAction.Add(m_afterBounceWaitAction);
                }
            }
            return m_travelAction;
        }

        public override float GetAwesomeScore()
        {
            switch (m_currentState)
            {
                case State.Exploding:
                    {
                        return 7.0f;
                    }
                case State.Attacking:
                    {
                        return 3.00f;
                    }
            }
            return base.GetAwesomeScore();
        }
        /// <summary>
        /// Builds its list in OnStart, so it hides the children present when the hide begins, not
        /// those present when the action was created.
        /// </summary>
        class HideChildren : ActionParallelList
        {
            private BubbleCell m_owner;
            public HideChildren(BubbleCell owner)
            {
                m_owner = owner;
            }

            protected override void OnStart()
            {
                Clear();
                if (m_owner.m_children[0] != null)
                {
                    Add(m_owner.m_children[0].Hide());
                }
                if (m_owner.m_children[1] != null)
                {
                    Add(m_owner.m_children[1].Hide());
                }
                base.OnStart();
            }
        }

        /// <summary>
        /// Hiding a cell also hides its children, in parallel with the base hide.
        /// </summary>
        protected override Action SetupHideAction()
        {
            ActionParallelList actionList = new ActionParallelList();
            actionList.Add(new HideChildren(this));
            actionList.Add(base.SetupHideAction());
            return actionList;
        }

        /// <summary>
        /// Ends the current motion and turns the cell into a split or a final burst, then enters
        /// Exploding; DoUpdate waits for the resulting animation to finish.
        /// </summary>
        void TriggerExplosion(Vector3 normal, float spawnForce)
        {
            // The collider is disabled so an exploding cell cannot trigger further collisions.
            m_myCollider.isTrigger = true;
            m_myCollider.enabled = false;
            m_actionAnimation.Stop();
            m_actionAnimation = new ActionList();
            m_actionAnimation.Add(m_pangerAttackSoundAction);

            if (m_generation < m_maxGenerations)
            {
                // For a floor hit with normal (0,1,0) after a downward charge, the reflection is
                // (0,1,0), the side is (1,0,0), their halfway is (0.5,0.5,0), and reflecting its
                // negation gives (-0.5,0.5,0): one child goes up-right and the other up-left.
                Vector3 reflectDirection = Vector3.Reflect(m_lastAttackDirection, normal);
                Vector3 sideDirection = Vector3.Cross(normal, Vector3.forward);
                Vector3 randomSide = Vector3.Lerp(reflectDirection, sideDirection, 0.5f);
                Vector3 randomOpositeSide = Vector3.Reflect(-randomSide, reflectDirection);


                // The two children reuse this cell's two delayed actions and velocity actions, one
                // pair per child slot.
                m_children[0] = SpawnChild(randomSide.normalized, spawnForce, m_spawnChildDelayedActionA, m_setVelocityA);
                m_children[1] = SpawnChild(randomOpositeSide.normalized, spawnForce, m_spawnChildDelayedActionB, m_setVelocityB);
                m_actionAnimation.Add(m_disappearScaleInterpolation);
            }
            else
            {
                // The last generation does not split; its circle expands to twice its radius over
                // 0.2 s.
                float maxScale = m_circle.outRadius * 2.0f;
                m_explodeCircle.Set(0.0f, m_circle.outRadius, maxScale, maxScale, 0.2f, 1.0f, 0.05f, Ease.Explosion);
                m_actionAnimation.Add(m_explodeCircle);
            }

            m_myRigidbody.velocity = Vector3.zero;
            m_myRigidbody.angularVelocity = Vector3.zero;
            // ExecuteNow starts the list at once, so the sound and the disappear or burst
            // animation begin in this same call.
            m_actionAnimation.ExecuteNow();
            m_currentState = State.Exploding;
        }

        /// <summary>
        /// The child is placed at this cell's position and given its velocity 0.02 s later through
        /// the delayed action; the velocity's z is zeroed to keep it in the XY plane.
        /// </summary>
        BubbleCell SpawnChild(Vector3 direction, float spawnForce, DelayedAction spawnChildDelayedAction, SetVelocityAction setVelocityAction)
        {
            BubbleCell child = InstancePoolManager<BubbleCell>.Get().GetInstance();
            child.transform.position = transform.position;
            child.transform.rotation = Quaternion.LookRotation(Vector3.forward, transform.up);
            child.SpawnedAsSubEnemy(this);
            // Children do not go through OnSpawn here, so they take the managers directly from
            // their parent.
            child.m_gameManagersSet = m_gameManagersSet;
            child.m_enemyManager = m_enemyManager;
            Vector3 velocity = direction * spawnForce;
            velocity.Set(velocity.x, velocity.y, 0.0f);

            setVelocityAction.Set(child.GetComponent<Rigidbody>(), velocity);

            spawnChildDelayedAction.SetAction(setVelocityAction);
            spawnChildDelayedAction.SetDelay(0.02f);
            spawnChildDelayedAction.Execute();
            return child;
        }

        /// <summary>
        /// Only a cell that is attacking or recovering reacts; while appearing, exploding or off,
        /// Die has no effect.
        /// </summary>
        public override void Die(PlayerStats player, int attackID, DieCause dieCause)
        {
            if (m_currentState == State.Attacking || m_currentState == State.Recovering)
            {
                Vector3 normal = Vector3.up;
                float spawnForce = m_spawnForce;
                if (player != null)
                {
                    // A player kill splits the cell away from the player with 1.5 times the normal
                    // force, 6.9.
                    normal = (transform.position - player.transform.position).normalized;
                    spawnForce = m_spawnForce * 1.5f;
                }
                else if (dieImpact.sqrMagnitude > 0.000001f || dieImpactOrigin.sqrMagnitude > 0.000001f)
                {
                    normal = dieImpact;
                    spawnForce = dieImpactPower;
                }

                if (dieCause == DieCause.SuperBomb)
                {
                    // A super bomb forces the last generation, so the cell bursts without spawning
                    // children.
                    m_generation = m_maxGenerations;
                }
                TriggerExplosion(normal, spawnForce);
                if (player != null)
                {
                    if (dieCause == DieCause.PlayerAttack)
                    {
                        player.c_attackCircle.Repel(transform.position);
                    }
                }
            }
        }

        /// <summary>
        /// Pause and Resume affect only the current animation list, not pending child velocity
        /// actions or trail circles.
        /// </summary>
        public void Pause()
        {
            m_actionAnimation.Pause();
        }

        public void Resume()
        {
            m_actionAnimation.Resume();
        }

        public override void SetColor(Color color)
        {
            // Does nothing before Init has created the circle.
            if (m_circle == null)
            {
                return;
            }
            base.SetColor(color);
            m_circle.color = color;
            // Particles use the color moved 20% toward the background color, so they read as
            // fainter than the body.
            Color colorParticles = Color.Lerp(color, StyleManager.Get().GetBackgroundColour(), 0.2f);
            m_myParticleSystem.GetComponent<Renderer>().material.color = colorParticles;
        }

        public override void Remove()
        {
            base.Remove();
            m_myParticleSystem.Stop();
            // Children are removed directly only when no hide is in progress, since the hide
            // action handles them through HideChildren otherwise.
            if (!m_hideAction.isActive)
            {
                if (m_children[0] != null)
                {
                    m_children[0].Remove();
                }
                if (m_children[1] != null)
                {
                    m_children[1].Remove();
                }
            }
            // The cell goes back to the BubbleCell pool that SpawnChild draws from.
            InstancePoolManager<BubbleCell>.Get().AddInstanceToPool(this);
        }
    }
}
