/*
 * A hexagonal enemy grows, then releases waves of small arrows and explodes when killed. After
 * Init and each Reset, DoUpdate runs a three-state machine: Init plays the appear animation, Idle
 * repeatedly plays a cached hive-spawning action followed by a long wait, and Dying waits for the
 * explosion before Remove returns the object to its pool. The hive action is a tree of pooled
 * parallel lists whose leaves are delayed SpawnMiniArrowActions; each leaf calls back into
 * SpawnMiniArrow, which records every arrow in m_spawnedMiniArrows. Die kills those arrows and
 * replaces the running animation with the death sound and explosion.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
    public class CeilingBall : Enemy
    {
        /// <summary>
        /// Spawns one mini arrow when started, then grows it to full scale and pushes it away from
        /// the owner's centre after 70% of m_initDelay. Instances are pooled and reused, so the
        /// fields are set just before each start and the children are rebuilt in OnStart.
        /// </summary>
        public class SpawnMiniArrowAction : ActionParallelList
        {
            public CeilingBall m_owner;
            MiniArrow m_spawnedArrow;

            public Vector3 m_position;
            public Vector3 m_direction;
            public float m_initDelay;
            /// <summary>
            /// Makes SetOwner run only on the first Step after each start.
            /// </summary>
            bool m_ownerSet;

            ScaleInterpolation scaleInterpolation;
            AddVelocityAction addVelocityAction;
            DelayedAction scaleDelayed;
            DelayedAction velocityDelayed;

            /// <summary>
            /// The scale and velocity actions are built once with no target; OnStart points them at
            /// each new arrow and sets their delays.
            /// </summary>
            public SpawnMiniArrowAction(CeilingBall owner, Vector3 position, Vector3 direction, float initDelay) : base()
            {
                m_owner = owner;
                m_position = position;
                m_direction = direction;
                m_initDelay = initDelay;

                // Scales from the current size up to MiniArrow.defaultScale over 0.1 seconds,
                // because useCurrentValueAsStart ignores the 1.0 start value.
                scaleInterpolation = new ScaleInterpolation(null, 1.0f, MiniArrow.defaultScale, 0.1f, Ease.OutBackStrong);
                scaleInterpolation.useCurrentValueAsStart = true;
                scaleDelayed = new DelayedAction(scaleInterpolation, 0.0f);

                addVelocityAction = new AddVelocityAction(null, Vector3.zero);
                velocityDelayed = new DelayedAction(addVelocityAction, 0.0f);
            }

            protected override void OnStart()
            {
                m_ownerSet = false;
                m_spawnedArrow = m_owner.SpawnMiniArrow(m_position, m_direction);

                // Clearing first stops a reused instance from collecting the children added on
                // earlier starts; with no arrow (enemies hiding) the list stays empty.
                Clear();
                if (m_spawnedArrow != null)
                {
                    // Starts the arrow at 90% of its full scale so the delayed interpolation gives
                    // a short pop.
                    m_spawnedArrow.transform.localScale = Vector3.one * MiniArrow.defaultScale * 0.9f;

                    Vector3 posDiff = m_position - m_owner.transform.position;

                    scaleInterpolation.target = m_spawnedArrow.transform;
                    scaleDelayed.delayTime = m_initDelay * 0.7f;
                    base.Add(scaleDelayed);

                    addVelocityAction.target = m_spawnedArrow.m_myRigidbody;
                    // The push covers about 1.5 units per second of init delay, for example with
                    // m_initDelay 2.0 the added speed is 0.75 in the direction from the owner's
                    // centre to the spawn point.
                    addVelocityAction.velocity = posDiff.normalized * 1.5f / m_initDelay;
                    velocityDelayed.delayTime = m_initDelay * 0.7f;
                    base.Add(velocityDelayed);
                }
                base.OnStart();
            }

            protected override ActionStatus Step()
            {
                // Sets the owner on the first step, not in OnStart, passing 40% of the init delay
                // to SetOwner.
                if (!m_ownerSet && m_spawnedArrow != null)
                {
                    m_spawnedArrow.SetOwner(m_owner, m_initDelay * 0.4f);
                    m_ownerSet = true;
                }

                return base.Step();
            }
        }


        /// <summary>
        /// The drawn hexagon; its outRadius is also the visible size that the collider radius and
        /// hive layout read.
        /// </summary>
        Circle c_circle;
        float m_defaultScale = 0.3f;

        SphereCollider m_myCollider;
        Renderer m_myRenderer;

        /// <summary>
        /// Init plays the appear animation, Idle spawns arrow waves, Dying waits for the explosion
        /// to end before removal.
        /// </summary>
        enum eState
        {
            Init,
            Idle,
            Dying,
        }
        eState m_state;

        /// <summary>
        /// Holds whatever sequence the current state is running; Die replaces it with a new list.
        /// </summary>
        ActionParallelList m_actionAnimation = new ActionParallelList();

        /// <summary>
        /// Bit masks (1 shifted by the layer index), not layer indices.
        /// </summary>
        int m_wallLayer;
        int m_platformLayer;

        /// <summary>
        /// Built once per life on the first idle pass and replayed each wave, so arrow positions
        /// come from the position and radius at that moment.
        /// </summary>
        Action m_hiveSpawning;
        /// <summary>
        /// Every arrow spawned this life, so Die can kill them all; cleared on Reset and after Die.
        /// </summary>
        List<MiniArrow> m_spawnedMiniArrows = new List<MiniArrow>();
        SoundEffectPlayer.PlaySoundAction m_dieSoundAction;

        ShakeCameraAction m_shakeAction;

        int tesselation = 1;
        float m_miniArrowsSpacing = 0.15f;
        /// <summary>
        /// The delay spread across one wave; SpawnHiveSubTriangle scales it by distance from the
        /// centre.
        /// </summary>
        float m_miniArrowsSpawnTotalDelay = 0.8f;
        float m_miniArrowsDelayBetweenWaves = 9.0f;

        /// <summary>
        /// Leaf directions for the four sub-triangles in local space: two pointing 30 degrees below
        /// horizontal to either side, one down, one up.
        /// </summary>
        Vector3[] localDirections = new Vector3[]{
            new Vector3(0.87f, -0.5f), new Vector3(-0.87f, -0.5f), new Vector3(0.0f, -1.0f), new Vector3(0.0f, 1.0f)
        };
        /// <summary>
        /// One hive setup draws 30 parallel lists (6 outer plus 24 leaves) and 24 delayed and 24
        /// spawn actions, within the 32 these pools are created with.
        /// </summary>
        RoundListActionParallelListPool actionParallelListPool;
        RoundListDelayedActionPool delayedActionPool;
        RoundListSpawnMiniArrowActionPool spawnMiniArrowActionPool;

        public override void Init()
        {
            // Six segments with no inner radius make the circle a filled hexagon.
            m_wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
            m_platformLayer = 1 << LayerMask.NameToLayer("PlatformLayer");

            c_circle = base.gameObject.AddComponent<Circle>();
            c_circle.numSegments = 6;
            c_circle.inRadius = 0.0f;
            c_circle.outRadius = m_defaultScale;
            c_circle.space = 0.0f;
            c_circle.Init();

            m_explosionScaleMinDelay = 0.4f;
            m_explosionScaleMaxDelay = 0.7f;
            m_explosionScaleMinTime = 0.8f;
            m_explosionScaleMinTime = 1.2f;
            InitEnemyExplosion(1);

            //Setup sound effects
            m_dieSoundAction = new SoundEffectPlayer.PlaySoundAction(m_gameManagersSet.soundEffectPlayer, SoundLibrary.EffectList.SnakeHide, gameObject);

            // Camera shake that Die plays.
            m_shakeAction = new ShakeCameraAction(0.2f, 10.0f, 0.1f);

            actionParallelListPool = new RoundListActionParallelListPool(32);
            delayedActionPool = new RoundListDelayedActionPool(32);
            spawnMiniArrowActionPool = new RoundListSpawnMiniArrowActionPool(32);
            base.Init();
        }

        /// <summary>
        /// Returns the enemy to its pre-appearance state: hexagon collapsed to radius zero,
        /// collider off, renderer on, no arrows and no cached hive, so the next DoUpdate starts the
        /// Init animation.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            m_state = eState.Init;

            if (c_circle != null)
            {
                c_circle.inRadius = 0.0f;
                c_circle.outRadius = 0.0f;
                c_circle.space = 0.0f;
                c_circle.Init();
            }

            m_actionAnimation.Stop();
            m_spawnedMiniArrows.Clear();

            m_myCollider = GetComponent<SphereCollider>();
            m_myCollider.enabled = false;

            m_myRenderer = GetComponent<Renderer>();
            m_myRenderer.enabled = true;

            m_hiveSpawning = null;
        }

        /// <summary>
        /// Moves the spawn point off the first platform whose middle half lies within 0.5 units,
        /// then spawns upright.
        /// </summary>
        public override bool OnSpawn(float spawnedWithDelay)
        {
            float myZ = transform.position.z;
            PlatformSave[] platforms = m_gameManagersSet.scenarioArea.c_scenarioPlatforms.GetPlatformList();
            float radius = 0.5f;
            for (int i = 0; i < platforms.Length; i++)
            {
                PlatformSave p = platforms[i];
                // h is the direction along the platform surface, perpendicular to its up vector.
                Vector3 h = Vector3.Cross(Vector3.forward, p.upVector);
                Vector3 p1 = p.position + h * p.length * 0.25f;
                Vector3 p2 = p.position - h * p.length * 0.25f;
                float distFromSegment = MathUtils.DistanceSegmentPoint(p1, p2, transform.position);

                if (distFromSegment < radius)
                {
                    Vector3 dir = transform.position - p.position;
                    float d = Vector3.Dot(dir, p.upVector);
                    // A point nearly on the platform line is pushed sideways along h to 45% of the
                    // length from the centre on its own side; if it sits exactly at the centre the
                    // normalized vector is zero and it lands on the centre.
                    if (Mathf.Abs(d) < 0.1f)
                    {
                        transform.position = p.position + (h * Vector3.Dot(dir, h)).normalized * p.length * 0.45f;
                        transform.position = new Vector3(transform.position.x, transform.position.y, myZ);
                    }
                    else
                    {
                        // Otherwise it is placed 0.5 units from where it was, on whichever side of
                        // the platform it already lay.
                        transform.position = transform.position + (p.upVector * d).normalized * radius;
                    }
                    break;
                }
            }

            transform.rotation = Quaternion.identity;
            return base.OnSpawn(spawnedWithDelay);
        }

        /// <summary>
        /// No appear sound for this enemy.
        /// </summary>
        protected override Action GetAppearSoundAction()
        {
            return Action.dummy;
        }

        public void DoUpdate()
        {
            BasicUpdate();

            // While the hide action runs, the state machine is frozen.
            if (m_hideAction.IsActive())
            {
                return;
            }

            switch (m_state)
            {
                case eState.Init:
                    if (c_circle != null)
                    {
                        color = StyleManager.currentPalette.special;

                        float extraDelay = 0.0f;

                        m_actionAnimation.Clear();

                        m_actionAnimation.Add(GetAnticipationAction());
                        // The hexagon expands from zero to m_defaultScale only after the
                        // anticipation finishes; the WaitAction keeps the list active for the same
                        // time.
                        m_actionAnimation.AddWithDelay(new Circle.ExpandCircleAction(c_circle, 0.0f, 0.0f, 0.0f, m_defaultScale, 0.7f, 1.0f, 0.0f, Ease.OutBack), AnticipationCircle.anticipationDuration + extraDelay);
                        m_actionAnimation.Add(new WaitAction(AnticipationCircle.anticipationDuration + extraDelay));

                        m_actionAnimation.Execute();

                        m_state = eState.Idle;

                        transform.rotation = Quaternion.identity;

                        // A tiny trigger collider while it grows; the Idle branch then tracks the
                        // circle radius each frame while the animation is active.
                        m_myCollider.enabled = true;
                        m_myCollider.isTrigger = true;
                        m_myCollider.radius = 0.01f;
                    }
                    break;

                case eState.Idle:
                    // When the current sequence ends, a new wave starts: hive spawning in parallel
                    // with a 9.8-second wait, so waves begin about 9.8 seconds apart.
                    if (!m_actionAnimation.isActive)
                    {
                        m_actionAnimation.Clear();

                        if (m_hiveSpawning == null)
                        {
                            m_hiveSpawning = SetupHiveSpawning();
                        }
                        m_actionAnimation.Add(m_hiveSpawning);
                        m_actionAnimation.Add(new WaitAction(m_miniArrowsDelayBetweenWaves + m_miniArrowsSpawnTotalDelay));

                        m_actionAnimation.Execute();
                        // From the first wave on the collider becomes solid.
                        m_myCollider.isTrigger = false;
                    }
                    else
                    {
                        m_myCollider.radius = c_circle.outRadius;
                    }
                    break;

                case eState.Dying:
                    // Removal waits for the death sound and explosion list to finish.
                    if (!m_actionAnimation.IsActive())
                    {
                        Remove();
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds six sub-triangle spawners, one per hexagon segment, each placed slightly inside
        /// the rim at angles offset by half a segment and pointing toward the centre.
        /// </summary>
        Action SetupHiveSpawning()
        {
            ActionParallelList apl = new ActionParallelList();
            float r = c_circle.outRadius;
            // 0.577 is about 1/sqrt(3), used as a triangle height factor for radius r.
            float h = r * 0.577f;
            for (int i = 0; i < 6; i++)
            {
                float ang = (i + 0.5f) / 6.0f * Mathf.PI * 2.0f;
                Vector3 pos = transform.position + new Vector3(Mathf.Sin(ang), Mathf.Cos(ang)) * (r - h * 0.25f);
                apl.Add(SpawnHiveSubTriangle(pos, transform.position - pos, r, 1.0f, 1));
            }
            return apl;
        }

        /// <summary>
        /// Recursively splits a triangle into four, each level halving radius and adding 0.3
        /// seconds per child index to the delay; at tesselation 0 it emits one delayed arrow spawn.
        /// From SetupHiveSpawning with tesselation 1, that is 24 arrows per wave.
        /// </summary>
        Action SpawnHiveSubTriangle(Vector3 position, Vector3 direction, float radius, float extraDelay, int tesselation)
        {
            float h = radius * 0.577f;
            // Child offsets in the triangle's local frame, where +y points along direction; the
            // last two share a point but use opposite directions.
            Vector3[] positions = new Vector3[] {
                new Vector3(radius * 0.125f, h * 0.375f),
                new Vector3(-radius * 0.125f, h * 0.375f),
                new Vector3(0.0f, h * 0.75f),
                new Vector3(0.0f, h * 0.75f)};

            Quaternion dirQ = Quaternion.LookRotation(Vector3.forward, direction);

            ActionParallelList corners = actionParallelListPool.GetInstance();
            corners.Clear();

            // v is the squared distance from the centre as a fraction of the squared radius; for
            // the hive layout it falls roughly between 0.18 and 0.43.
            float v = (transform.position - position).sqrMagnitude / (c_circle.outRadius * c_circle.outRadius);
            if (tesselation == 0)
            {
                float randomDelay = UnityEngine.Random.Range(0.5f, 1.5f);
                SpawnMiniArrowAction sp = spawnMiniArrowActionPool.GetInstance();
                sp.m_owner = this;
                sp.m_position = position;
                sp.m_direction = direction;
                // Inner arrows start sooner but get a longer init delay. For v 0.425 and random
                // factor 1.0, the spawn waits 0.34 seconds and m_initDelay is extraDelay plus
                // 0.92.
                sp.m_initDelay = extraDelay + (1.0f - v) * m_miniArrowsSpawnTotalDelay * 2.0f * randomDelay;
                DelayedAction d = delayedActionPool.GetInstance();
                d.SetAction(sp);
                d.delayTime = v * m_miniArrowsSpawnTotalDelay * randomDelay;
                corners.Add(d);
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    corners.Add(SpawnHiveSubTriangle(position + dirQ * positions[i], dirQ * localDirections[i], radius * 0.5f, extraDelay + i * 0.3f, tesselation - 1));
                }
            }
            return corners;
        }

        /// <summary>
        /// Returns null while all enemies are hiding; otherwise takes an arrow from the shared
        /// pool, places it just in front of this enemy in depth, and faces its up axis along
        /// upVector.
        /// </summary>
        MiniArrow SpawnMiniArrow(Vector3 position, Vector3 upVector)
        {
            if (EnemyManager.HideAllAction.s_areEnemiesHiding)
            {
                return null;
            }

            MiniArrow arrow = InstancePoolManager<MiniArrow>.Get().GetInstance();
            arrow.HasSpawnedForEnemyManager(m_gameManagersSet);
            arrow.transform.position = position - Vector3.forward * 0.01f;
            arrow.transform.rotation = Quaternion.LookRotation(Vector3.forward, upVector);
            m_spawnedMiniArrows.Add(arrow);
            return arrow;
        }

        /// <summary>
        /// Ignored while hiding, before Idle, or in the first second alive; always reports
        /// DieCause.Unknown to the base class.
        /// </summary>
        public override void Die(PlayerStats player, int attackID, DieCause dieCause)
        {
            if (m_hideAction.IsActive())
            {
                return;
            }

            if (m_state != eState.Idle || timeAlive < 1.0f)
            {
                return;
            }

            base.Die(player, attackID, DieCause.Unknown);
            Vector3 center = transform.position;
            Vector3 initVelocity = Vector3.zero;
            float speed = 2.0f;
            // A kill by a player moves the explosion centre 10% toward the player, uses a faster
            // burst, and carries 30% of the player's velocity.
            if (player != null)
            {
                initVelocity = player.c_rigidBody.velocity * 0.3f;
                center = Vector3.Lerp(player.transform.position, transform.position, 0.9f);
                speed = 7.0f;
            }

            for (int i = 0; i < m_spawnedMiniArrows.Count; i++)
            {
                m_spawnedMiniArrows[i].DieOrRemove();
            }
            m_spawnedMiniArrows.Clear();

            m_shakeAction.Execute();

            // A fresh list is used so the stopped hive actions are not restarted with the
            // explosion.
            m_actionAnimation.Stop();
            m_actionAnimation = new ActionParallelList();

            m_actionAnimation.Add(m_dieSoundAction);
            m_actionAnimation.Add(EnemyExplosionAction(center, speed, initVelocity));
            m_actionAnimation.Execute();

            m_state = eState.Dying;

            // Hidden and non-colliding at once, while the Dying state waits for the explosion.
            m_myRenderer.enabled = false;
            m_myCollider.enabled = false;
        }

        public bool IsReplaying()
        {
            return replayableEnemy != null && replayableEnemy.IsReplaying();
        }

        /// <summary>
        /// The hexagon always uses the palette's special colour, whatever colour is passed.
        /// </summary>
        public override void SetColor(Color color)
        {
            base.SetColor(color);
            if (c_circle != null)
            {
                c_circle.color = StyleManager.currentPalette.special;
            }
        }

        /// <summary>
        /// Survivors past three seconds give a fixed score of 3.
        /// </summary>
        public override float GetAwesomeScore()
        {
            if (timeAlive > 3.0f)
            {
                return 3.0f;
            }
            else
            {
                return base.GetAwesomeScore();
            }
        }

        /// <summary>
        /// Returns this instance to the CeilingBall pool after the base removal.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            InstancePoolManager<CeilingBall>.Get().AddInstanceToPool(this);
        }
    }
}
