/*
 * Runs a three-hit boss that sits beyond the right edge of the play area, breaks in through a
 * wall, and fires bullet volleys and bombs. Init builds every visual and physics piece once, Reset
 * restores them between spawns, and DoUpdate drives a small state machine from eState. BombHit is
 * the damage path: each hit above the last strips one outer shield and slides the boss closer,
 * while the last hit opens the shield so that Die can succeed for a limited time. Every animation
 * shares m_actionAnimation, and the state machine advances only when that list is no longer
 * active.
 */
using lemon;
using lemon.flat;
using UnityEngine;
using System.Collections.Generic;

namespace flatHeroes 
{
    /// <summary>
    /// Shared layout: m_size 15 is the outer edge of the inner shield ring, the core reaches 14,
    /// and the two outer rings span 15.1–15.6 and 15.7–16.2.
    /// </summary>
    public class BomberBoss : EnemyBoss {
        /// <summary>
        /// Each of these small actions calls back into its owner once and returns Stopped, so they
        /// can be placed inside timed action lists to fire a boss method at a chosen moment.
        /// </summary>
        protected class SpawnBulletAction : lemon.Action {
            private BomberBoss m_owner;
            private Vector3 m_position;
            public SpawnBulletAction(BomberBoss owner, Vector3 position) {
                m_owner = owner;
                m_position = position;
            }
            protected override ActionStatus Step() {
                m_owner.SpawnBullet(m_position);
                return ActionStatus.Stopped;
            }
        }
        /// <summary>
        /// SpawnPulseAction: the one-argument form keeps force 1 and platform throwing on, which
        /// matches the parameterless SpawnPulse.
        /// </summary>
        protected class SpawnPulseAction : lemon.Action {
            private BomberBoss m_owner;
            private float m_forceMultiplier = 1.0f;
            private bool m_throwAtPlatforms = true;
            public SpawnPulseAction(BomberBoss owner) {
                m_owner = owner;
            }
            public SpawnPulseAction(BomberBoss owner, float forceMultiplier, bool throwAtPlatforms) {
                m_owner = owner;
                m_forceMultiplier = forceMultiplier;
                m_throwAtPlatforms = throwAtPlatforms;
            }
            protected override ActionStatus Step() {
                m_owner.SpawnPulse(m_forceMultiplier, m_throwAtPlatforms);
                return ActionStatus.Stopped;
            }
        }
        /// <summary>
        /// Lets the death animation call the base Die at a set delay instead of at once.
        /// </summary>
        protected class ActuallyDieAction : lemon.Action {
            private BomberBoss m_owner;
            public ActuallyDieAction(BomberBoss owner) {
                m_owner = owner;
            }
            protected override ActionStatus Step() {
                m_owner.ActuallyDie();
                return ActionStatus.Stopped;
            }
        }

        /// <summary>
        /// Init leads to Appearing, and Appearing leads to Bombing. A non-final bomb hit goes to
        /// OutterShieldBreaking and then back to Bombing. The final hit goes to BrokenShield, which
        /// returns to Bombing once the shield has re-formed. Dying is entered only from
        /// BrokenShield.
        /// </summary>
        enum eState {
            Init,
            Bombing,
            Appearing,
            OutterShieldBreaking,
            BrokenShield,
            Dying
        }

        /// <summary>
        /// Count is not a formation; it is the exclusive upper bound used to pick one at random.
        /// </summary>
        enum BulletFormations {
            UpDown,
            DownUp,
            Together,
            Count
        }

        /// <summary>
        /// Sets both the hit count and the outer shield count (m_maxHitPoints - 1), so changing it
        /// changes how many shield rings Init builds.
        /// </summary>
        private int m_maxHitPoints = 3;
        private int m_currentHitPoints;

        private float m_size = 15;

        /// <summary>
        /// The core disc; Init turns it into a filled disc (inRadius 0) of outer radius m_size -
        /// m_shieldThickness = 14.
        /// </summary>
        public Circle c_circle;

        /// <summary>
        /// m_circleShield and m_breakableShield are two arcs of the same ring (radii 14–15) whose
        /// space values add up to a full turn, so together they close the ring.
        /// </summary>
        protected Circle m_circleShield;
        TriangleSplitter m_circleShieldSplitter;
        protected Circle[] m_outterShields;
        protected TriangleSplitter[] m_outterShieldSplitters;
        protected TriangleSplitter[] m_innerCircleSplitters;
        /// <summary>
        /// 20 concentric pieces filling the core, each with its own splitter, used only for the
        /// death shatter.
        /// </summary>
        protected CirclePieced m_innerCirclePieced;
        protected Circle m_breakableShield;
        /// <summary>
        /// The breakable arc cut into physics pieces; it stays hidden with colliders off until the
        /// final hit throws the pieces out.
        /// </summary>
        public CirclePieced m_shieldPieced;
        /// <summary>
        /// One entry per shield piece rigidbody, in the same order Init found them, so the death
        /// and merge timelines can switch shattering per piece.
        /// </summary>
        protected List<ShatterOnCollision> m_shatterOnCollisionShield;
        protected BomberBossShieldKillPlayer m_shieldKillPlayer;
        /// <summary>
        /// Holds the current appear, shield-break or death sequence; DoUpdate polls isActive on it
        /// to leave the Appearing, OutterShieldBreaking, BrokenShield and Dying states.
        /// </summary>
        ActionList m_actionAnimation = new ActionList();

        /// <summary>
        /// Always set from Reset, DoUpdate and BombHit.
        /// </summary>
        private eState m_state;
        private float m_bombForce = 7.0f;
        private float m_outterShieldsThickness = 0.5f;
        private float m_outterShieldsSpacing = 0.1f;
        private int m_innerCircleNumRings = 20;
        private float m_shieldAngle = 25;
        private float m_shieldThickness = 1f;
        /// <summary>
        /// Seconds spent in Bombing since the last bomb or hit; once past 3.5 the next free slot
        /// throws a bomb instead of bullets.
        /// </summary>
        private float m_timer = 0;
        private float m_bulletInitSpeed = 10;

        /// <summary>
        /// The current bullet or bomb cooldown sequence; while it is active ProcessBombing queues
        /// nothing new.
        /// </summary>
        private ActionList m_spawnBulletsAction = new ActionList();

        /// <summary>
        /// An invisible wall shape plus its Voronoi chunks; m_breakWall reveals the chunks, blows
        /// them away and hides them again.
        /// </summary>
        lemon.flat.Shape m_fakeWall;
        MeshSplitter m_breakableWall;
        ActionList m_breakWall;

        /// <summary>
        /// Static, so it is shared by every instance; ActuallyDie dispatches it.
        /// </summary>
        public static lemon.Event onBeaten = new lemon.Event();

        /// <summary>
        /// Builds all child objects once. Reset later only re-tints, rebuilds and re-hides them, so
        /// anything created here must also be restored there.
        /// </summary>
        public override void Init()
        {
            base.Init();

            c_circle.numSegments = 128;
            c_circle.inRadius = 0;
            c_circle.outRadius = m_size - m_shieldThickness;
            c_circle.space = 0f;
            c_circle.THISISFUCKINGJOSE2 = true;
            c_circle.Init();

            //POOL - DISABLED
            GameObject deleteMeLater = new GameObject();
            // The new GameObject is bare, so this GetComponent finds no collider; the object only
            // hosts the CirclePieced.
            Destroy(deleteMeLater.GetComponent<Collider>());
            m_innerCirclePieced = deleteMeLater.AddComponent<CirclePieced>();
            m_innerCirclePieced.name = "BomberBossInnerCirclePieced";
            m_innerCirclePieced.transform.parent = transform;
            // With 128 core segments this gives floor(89.6) = 89 segments for the pieced copy.
            m_innerCirclePieced.numSegments = Mathf.FloorToInt(c_circle.numSegments*0.7f);
            m_innerCirclePieced.inRadius = c_circle.inRadius;
            m_innerCirclePieced.outRadius = c_circle.outRadius;
            m_innerCirclePieced.space = c_circle.space;
            // Splits the pieced copy into m_innerCircleNumRings (20) ring pieces; each ring is
            // read back with GetPiece(i, 0).
            m_innerCirclePieced.Init(m_innerCircleNumRings);
            m_innerCirclePieced.color = StyleManager.currentPalette.special;
            m_innerCirclePieced.activateRenderers = true;
            m_innerCirclePieced.transform.ResetLocal();
            m_innerCirclePieced.Reconstruct();
            m_innerCircleSplitters = new TriangleSplitter[m_innerCircleNumRings];
            for (int i = 0; i < m_innerCircleSplitters.Length; i++) {
                m_innerCirclePieced.UpdateCircles(i); // For proper inRadius and outRadius setting

                Circle circle = m_innerCirclePieced.GetPiece(i, 0);

                if (i <= c_circle.numSegments*0.8f) { // Make circles at the edges less round
                    // Scales the segment count by 0.8 + 0.2/128*0.8*i, which is 0.8 for ring 0 and
                    // about 0.824 for ring 19.
                    circle.numSegments = Mathf.FloorToInt(circle.numSegments * (0.8f + 0.2f / c_circle.numSegments * 0.8f * i));
                }

                circle.UpdateVertices();
                m_innerCircleSplitters[i] = circle.gameObject.AddComponent<TriangleSplitter>();
                int centralSplits = 0;
                // Only the last two rings (18 and 19 of 20) get one central split.
                if (i > m_innerCircleSplitters.Length - 3) {
                    centralSplits = 1;
                }
                m_innerCircleSplitters[i].colorType = Palette.ColorType.Attack;
                m_innerCircleSplitters[i].Init(circle.gameObject, centralSplits, 2);
                // The chunks are parented under each ring and kept inactive until DoDieAnimation
                // switches them on.
                m_innerCircleSplitters[i].parent.transform.parent = circle.transform;
                m_innerCircleSplitters[i].parent.SetActive(false);
            }
            // The ring renderers were on only while the splitters copied them; the core is drawn
            // by c_circle until death.
            m_innerCirclePieced.activateRenderers = false;

            // Two outer shields for the default 3 hit points. BombHit breaks index 1 first (at 3
            // HP), then index 0 (at 2 HP).
            m_outterShields = new Circle[m_maxHitPoints - 1];
            m_outterShieldSplitters = new TriangleSplitter[m_maxHitPoints - 1];
            for (int i = 0; i < m_maxHitPoints - 1; i++)
            {
                m_outterShields[i] = Instantiate(Resources.Load("circle", typeof(lemon.Circle)), transform.position, Quaternion.identity) as Circle;
                m_outterShields[i].name = "BomberBossCircleOutterShield";
                m_outterShields[i].transform.position = transform.position;
                m_outterShields[i].transform.parent = transform;
                // Ring i starts just past m_size: i=0 gives 15 + 0 + 0.1 = 15.1 to 15.6, and i=1
                // gives 15 + 0.6 + 0.1 = 15.7 to 16.2.
                m_outterShields[i].inRadius = m_size + (m_outterShieldsThickness + m_outterShieldsSpacing)*i + m_outterShieldsSpacing;
                m_outterShields[i].outRadius = m_outterShields[i].inRadius + m_outterShieldsThickness;
                m_outterShields[i].space = 4.6f;
                m_outterShields[i].angleOffset = -0.7f;
                // Integer division: 128 / 3 = 42 segments.
                m_outterShields[i].numSegments = c_circle.numSegments/3;
                m_outterShields[i].THISISFUCKINGJOSE2 = true;
                m_outterShields[i].Init();

                m_outterShieldSplitters[i] = m_outterShields[i].gameObject.AddComponent<TriangleSplitter>();
                m_outterShieldSplitters[i].colorType = Palette.ColorType.Attack;
                m_outterShieldSplitters[i].Init(m_outterShields[i].gameObject, 1, 2);
                m_outterShieldSplitters[i].parent.transform.parent = m_outterShields[i].transform;
                m_outterShieldSplitters[i].parent.SetActive(false);
            }

            // This is the arc that stays in place; the 25-degree breakable arc created below fills
            // the rest of the ring.
            m_circleShield = Instantiate(Resources.Load("circle", typeof(Circle)), transform.position, Quaternion.identity) as Circle;
            m_circleShield.name = "BomberBossCircleShield";
            m_circleShield.transform.position = transform.position;
            m_circleShield.transform.parent = transform;
            m_circleShield.inRadius = m_size - m_shieldThickness;
            m_circleShield.outRadius = m_size;
            // Shield angles are kept in degrees and converted to radians here.
            m_circleShield.space = Mathf.Deg2Rad*m_shieldAngle;
            m_circleShield.numSegments = c_circle.numSegments;
            m_circleShield.THISISFUCKINGJOSE2 = true;
            m_circleShield.Init();
            m_circleShield.gameObject.layer = gameObject.layer; // For 3D collisions
            
            m_circleShieldSplitter = m_circleShield.gameObject.AddComponent<TriangleSplitter>();
            m_circleShieldSplitter.colorType = Palette.ColorType.Attack;
            m_circleShieldSplitter.Init(m_circleShield.gameObject, 1, 2);
            m_circleShieldSplitter.parent.transform.parent = m_circleShield.transform;
            m_circleShieldSplitter.parent.SetActive(false);

            // The trigger covers the full shield radius of 15. BomberBossShieldKillPlayer receives
            // the same 25-degree angle and is only switched on while the shield is open.
            SphereCollider sphereCollider = m_circleShield.gameObject.AddComponent<SphereCollider>();
            sphereCollider.radius = m_size;
            sphereCollider.isTrigger = true;
            m_shieldKillPlayer = sphereCollider.gameObject.AddComponent<BomberBossShieldKillPlayer>();
            m_shieldKillPlayer.shieldAngle = m_shieldAngle;

            // The 25-degree section that breaks off on the final hit.
            m_breakableShield = Instantiate(Resources.Load("circle", typeof(Circle)), transform.position, Quaternion.identity) as Circle;
            m_breakableShield.name = "BomberBossShield";
            m_breakableShield.transform.position = transform.position;
            m_breakableShield.transform.parent = transform;
            m_breakableShield.inRadius = m_size - m_shieldThickness;
            m_breakableShield.outRadius = m_size;
            // 360 - 25 = 335 degrees in radians, the complement of m_circleShield's space.
            m_breakableShield.space = Mathf.Deg2Rad*(360-m_shieldAngle);
            // floor(128 * 25/335) = floor(9.55) = 9 segments, roughly keeping the same segment
            // density as the full ring.
            m_breakableShield.numSegments = Mathf.FloorToInt(c_circle.numSegments*(m_shieldAngle/(360-m_shieldAngle)));
            m_breakableShield.THISISFUCKINGJOSE2 = true;
            m_breakableShield.Init();

            //POOL - DISABLED
            deleteMeLater = new GameObject();
            Destroy(deleteMeLater.GetComponent<Collider>());
            m_shieldPieced = deleteMeLater.AddComponent<CirclePieced>();
            m_shieldPieced.name = "BomberBossShieldPieced";
            m_shieldPieced.transform.parent = m_breakableShield.transform;
            m_shieldPieced.numSegments = m_breakableShield.numSegments;
            m_shieldPieced.inRadius = m_breakableShield.inRadius;
            m_shieldPieced.outRadius = m_breakableShield.outRadius;
            m_shieldPieced.space = m_breakableShield.space;
            // Three rings across the shield thickness, each cut at 8 evenly spaced angles.
            m_shieldPieced.Init(3);
            int numCuts = 8;
            for (int i = 0; i < numCuts; i++) {
                // Cut i sits at 25*i/7 degrees (0, about 3.57, ... 25), so each ring becomes 7
                // pieces.
                m_shieldPieced.AddCut(0, Mathf.Deg2Rad*m_shieldAngle*i/(numCuts-1));
                m_shieldPieced.AddCut(1, Mathf.Deg2Rad*m_shieldAngle*i/(numCuts-1));
                m_shieldPieced.AddCut(2, Mathf.Deg2Rad*m_shieldAngle*i/(numCuts-1));
            }
            m_shieldPieced.UpdateCircles(0); // To set inRadius and outRadius appropiately
            m_shieldPieced.UpdateCircles(1);
            m_shieldPieced.UpdateCircles(2);
            // Colliders and rigidbodies are created now but left disabled and hidden until BombHit
            // opens the shield.
            m_shieldPieced.CreateCollidersParallel().Execute();
            m_shieldPieced.AddRigidBodies();
            m_shieldPieced.color = color;
            m_shieldPieced.activateRenderers = false;
            m_shieldPieced.ActivateColliders(false);
            m_shieldPieced.transform.ResetLocal();
            m_shieldPieced.Reconstruct();
            
            m_shatterOnCollisionShield = new List<ShatterOnCollision>();
            // The true argument includes inactive children, so every piece is configured even
            // while hidden.
            Rigidbody[] rigybodies = m_shieldPieced.GetComponentsInChildren<Rigidbody>(true);
            foreach (Rigidbody rb in rigybodies) {
                float distance2 = (rb.transform.position - transform.position).sqrMagnitude;
                rb.mass = 20;
                // Drag falls off steeply with the squared distance: a piece 14.5 units from the
                // boss has distance2 ≈ 210, so (315/210)^6 ≈ 11.4, and with a random factor of
                // about 0.85 and the 0.03 scale the drag is about 0.29.
                rb.drag = Mathf.Pow(315f/distance2, 6) * Random.Range(0.8f, 0.9f) * 0.03f;
                rb.angularDrag = 1;
                ShatterOnCollision soc = rb.gameObject.AddComponent<ShatterOnCollision>();
                // Shattering is off now; it is enabled only in DoDieAnimation so pieces break on
                // impact only after the boss dies.
                soc.Init(5f, 0, 2);
                soc.shatteringActive = false;
                m_shatterOnCollisionShield.Add(soc);
            }

            InitBreakableWall();
        }

        private void InitBreakableWall() {
            QuadRoundedCornersContour q = new QuadRoundedCornersContour();
            q.width = 0.1f;
            q.height = 20;
            q.cornerRadius = 0f;
            q.cornerTopRightRadius = StyleManager.scenarioRoundness;
            q.numSegmentsPerCorner = 6;
            m_fakeWall = lemon.flat.Shape.GenerateGameObject();
            m_fakeWall.SetOutContour(q);
            m_fakeWall.UpdateVertices();
            m_fakeWall.name = "Breakable wall (bomber boss)";
            VoronoiSplitter v = m_fakeWall.gameObject.AddComponent<VoronoiSplitter>();
            // The wall is pre-split into Voronoi chunks now so that breaking it later only needs
            // the chunks activated.
            v.Init(m_fakeWall.gameObject, 50, 0, lemon.VoronoiSplitter.PointsComposition.linear, 6);
            m_breakableWall = v;
            m_breakableWall.parent.transform.parent = m_fakeWall.transform;
            // Parented to the enemy manager, not to the boss, so it stays put when the boss moves
            // or is pooled.
            m_fakeWall.transform.parent = m_enemyManager.transform;
            // Placed at the right edge of the arena, slightly behind the play plane (z 0.3).
            m_fakeWall.transform.position = new Vector3(10f, 0.05f, 0.3f);

            // Reusable sequence: show the chunks, blast them from a point 20 units to the right
            // with force 300 while shrinking them, then hide the chunks again.
            m_breakWall = new ActionList();
            ChunksExplodeOriginAction chunksAction = new ChunksExplodeOriginAction(m_breakableWall, Vector3.right*20, 300);
            chunksAction.randomSizes = true;
            ActionParallelList pl = new ActionParallelList();
            pl.Add(chunksAction);
            // The shrink starts 0.01 s after the blast.
            pl.AddWithDelay(m_breakableWall.GenerateScaleInterpolation(new Vector3(0.1f, 0.1f, 1), 0f, 0f, 0.5f, 0.6f, Ease.InCubic), 0.01f);
            ActionParallelList mainPl = new ActionParallelList();
            mainPl.Add(new ActivateGameObject(m_breakableWall.parent, true));
            mainPl.Add(pl);
            m_breakWall.Add(mainPl);
            m_breakWall.Add(new ActivateGameObject(m_breakableWall.parent, false));
            // Chunks stay hidden until m_breakWall runs.
            m_breakableWall.parent.SetActive(false);

            // The wall shape itself is never drawn; the real scenario wall is hidden by the appear
            // animations at the moment the chunks burst.
            m_fakeWall.GetComponent<Renderer>().enabled = false;
        }

        /// <summary>
        /// Restores every piece built in Init to its unbroken state so a pooled boss can fight
        /// again. Null checks allow it to run before Init has created the parts.
        /// </summary>
        override public void Reset() {

            base.Reset();

            m_state = eState.Init;
            c_circle.inRadius = 0;
            c_circle.outRadius = m_size - m_shieldThickness;
            c_circle.Init();

            // The boss's own renderer and collider are switched back on here.
            GetComponent<Renderer>().enabled = true;
            GetComponent<Collider>().enabled = true;

            // Stops any animation left over from a previous fight so DoUpdate's isActive checks
            // start clean.
            m_actionAnimation.Stop();

            if (m_breakableShield != null) {
                m_breakableShield.GetComponent<Renderer>().enabled = true;
            }
            if (m_innerCirclePieced != null) {
                m_innerCirclePieced.Reconstruct();
                m_innerCirclePieced.activateRenderers = false;
                for (int i = 0; i < m_innerCircleSplitters.Length; i++) {
                    m_innerCircleSplitters[i].Reconstruct();
                    m_innerCircleSplitters[i].parent.SetActive(false);
                }
            }
            // Shield pieces get back their mass 20, lose gravity and motion, and are re-merged and
            // hidden, undoing DoDieAnimation's changes.
            if (m_shieldPieced != null) {
                for (int i = 0; i < m_shatterOnCollisionShield.Count; i++) {
                    m_shatterOnCollisionShield[i].Reset(true);
                    m_shatterOnCollisionShield[i].shatteringActive = false;
                }
                Rigidbody[] rigybodies = m_shieldPieced.GetComponentsInChildren<Rigidbody>(true);
                foreach (Rigidbody rb in rigybodies) {
                    rb.mass = 20;
                    rb.useGravity = false;
                    rb.velocity = Vector3.zero;
                    rb.angularVelocity = Vector3.zero;
                }
                m_shieldPieced.Reconstruct();
                m_shieldPieced.gameObject.SetActive(true);
                m_shieldPieced.ActivateColliders(false);
                m_shieldPieced.activateRenderers = false;
            }

            // Full-health contact radius: 15 + 0.5*2 + 0.1 = 16.1. TriggerLoseHitPoint shrinks it
            // after each hit.
            GetComponent<SphereCollider>().radius = m_size + m_outterShieldsThickness*2 + m_outterShieldsSpacing;

            // Full health also makes the Init state choose between the intro and the plain appear
            // animation.
            m_currentHitPoints = m_maxHitPoints;
            m_timer = 0;

            c_circle.color = StyleManager.currentPalette.attack;
            if (m_circleShield != null) {
                m_circleShield.transform.ResetLocal();
                m_circleShield.color = StyleManager.currentPalette.attack;
                m_circleShield.GetComponent<Renderer>().enabled = true;
                m_circleShieldSplitter.Reconstruct();
                m_circleShieldSplitter.parent.SetActive(false);
            }
            if (m_outterShields != null)
            {
                // Restores the two outer shields created by Init for the default three hit points,
                // using the same radius formula as Init.
                for (int i = 0; i < 2; ++i)
                {
                    m_outterShields[i].inRadius = m_size + (m_outterShieldsThickness + m_outterShieldsSpacing)*i + m_outterShieldsSpacing;
                    m_outterShields[i].outRadius = m_outterShields[i].inRadius + m_outterShieldsThickness;
                    m_outterShields[i].color = StyleManager.currentPalette.attack;
                    m_outterShields[i].GetComponent<Renderer>().enabled = true;

                    m_outterShieldSplitters[i].Reconstruct();
                    m_outterShieldSplitters[i].parent.SetActive(false);
                }
            }
            if (m_breakableShield != null) {
                m_breakableShield.color = StyleManager.currentPalette.attack;
            }
            if (m_breakableWall != null) {
                m_breakableWall.Reconstruct();
            }

            // Cancels any pending volley or bomb cooldown.
            m_spawnBulletsAction.Stop();
        }

        /// <summary>
        /// Parks the boss 1000 units to the right so it stays out of view until the appear
        /// animation slides it in.
        /// </summary>
        public override bool OnSpawn(float spawnedWithDelay) {
            transform.position = Vector3.right * 1000;

            return base.OnSpawn(spawnedWithDelay);
        }

        /// <summary>
        /// Returns the dummy action, so no sound plays through this hook; the appear animations
        /// play their own sound.
        /// </summary>
        protected override Action GetAppearSoundAction() {
            return lemon.Action.dummy;
        }

        private void GetReadyForNextHitPoint() {
            m_state = eState.Init;
        }

        /// <summary>
        /// Per-frame driver for the boss. It does nothing before initialization, and while enemies
        /// are hiding it runs only BasicUpdate.
        /// </summary>
        public void DoUpdate() {
            if (!initialized) return;

            BasicUpdate();

            if (EnemyManager.HideAllAction.s_areEnemiesHiding) return;

            switch (m_state) {
                case eState.Init:
                    // The long introduction plays only at full health on the first play of the
                    // stage; any other entry uses the short appear.
                    if (m_currentHitPoints == m_maxHitPoints && m_enemyManager.IsFirstTimeWePlayThisStage()) {
                        DoIntroductionAnimation();
                    } else {
                        DoAppearAnimation();
                    }
                    // Both animations start m_actionAnimation, so Appearing waits for it to finish
                    // before bombing begins.
                    m_state = eState.Appearing;
                    break;
                case eState.Appearing:
                    if (!m_actionAnimation.isActive) {
                        m_state = eState.Bombing;
                    }
                    break;
                case eState.OutterShieldBreaking:
                    if (!m_actionAnimation.isActive) {
                        m_state = eState.Bombing;
                    }
                    break;
                // After the merge timeline started in BombHit ends, the shield pieces are stopped,
                // re-merged and hidden again, and the shield returns to its unrotated pose.
                case eState.BrokenShield:
                    if (!m_actionAnimation.isActive) {
                        // Mass 50 here, heavier than the 20 set by Init and Reset.
                        Rigidbody[] rbs = m_shieldPieced.GetComponentsInChildren<Rigidbody>(true);
                        foreach (Rigidbody rb in rbs) {
                            rb.mass = 50;
                            rb.velocity = Vector3.zero;
                            rb.angularVelocity = Vector3.zero;
                        }
                        m_circleShield.transform.localRotation = Quaternion.identity;
                        m_shieldKillPlayer.currentlyActive = false;
                        m_shieldPieced.Reconstruct();
                        m_shieldPieced.ActivateColliders(false);
                        m_shieldPieced.activateRenderers = false;
                        // The hidden pieced object stays active, with renderers and colliders off,
                        // so the next final hit can reuse it.
                        m_shieldPieced.gameObject.SetActive(true);
                        m_state = eState.Bombing;
                        m_timer = 0f;
                        m_spawnBulletsAction.Stop();
                        m_spawnBulletsAction.Clear();
                        // Gives players 2 seconds before the next volley or bomb.
                        m_spawnBulletsAction.Add(new WaitAction(2.0f));
                        m_spawnBulletsAction.Execute();
                    }
                    break;
                case eState.Bombing:
                    ProcessBombing();
                    break;
                case eState.Dying:
                    if (!m_actionAnimation.isActive) {
                        this.Remove();
                    }
                    break;
            }
        }

        /// <summary>
        /// Alternates between volleys and bombs. Each volley or bomb sets m_spawnBulletsAction, and
        /// nothing new starts until it finishes. The timer keeps counting through volleys, so a
        /// bomb comes at the first free moment after 3.5 s.
        /// </summary>
        private void ProcessBombing() {
            m_timer += Time.deltaTime;
            if (!m_spawnBulletsAction.isActive) {
                if (m_timer > 3.5f) {
                    SpawnBomb();
                    m_timer = 0;
                } else {
                    SpawnBullets();
                }
            }
        }

        /// <summary>
        /// Plain pulse: force multiplier 1, thrown at platforms.
        /// </summary>
        private void SpawnPulse() {
            SpawnPulse(1f, true);
        }

        /// <summary>
        /// Vibrates all active controllers and takes a BomberBossWavePulse from the pool, placed at
        /// the boss.
        /// </summary>
        private void SpawnPulse(float forceMultiplier, bool throwAtPlatforms) {
            new VibrateAllActivePlayersController(VibrateRotor.Strong, 1f, 0.2f, 0.2f, Ease.Linear).Execute();

            BomberBossWavePulse pulse = InstancePoolManager<BomberBossWavePulse>.Get().GetInstance();
            pulse.HasSpawnedForEnemyManager(m_gameManagersSet);
            // The 0.01 forward offset puts the pulse slightly behind the boss along z.
            pulse.transform.position = transform.position + Vector3.forward * 0.01f;
            pulse.transform.rotation = Quaternion.identity;
            pulse.SetForceMultiplier(forceMultiplier);
            pulse.throwAtPlatforms = throwAtPlatforms;
            pulse.radiusOffset = 0.0f;
            pulse.expandTimeMultiplier = 1.0f;
            pulse.SetOwner(this);
        }

        /// <summary>
        /// Throws one pooled bomb from the right side of the arena, starts the cooldown before the
        /// next attack, and records the spawn with the replay manager. Nothing spawns while a
        /// replay is playing.
        /// </summary>
        private void SpawnBomb() {
            if (replayableEnemy != null && replayableEnemy.IsReplaying()) return;
            

            // Half the scenario width; positions below are fractions of it.
            float x = Game.Get().GetScenarioArea().GetWidth() * 0.5f;
            BomberBossBomb bomb = InstancePoolManager<BomberBossBomb>.Get().GetInstance();
            bomb.HasSpawnedForEnemyManager(m_gameManagersSet);
            // Starts at 90% of the half-width to the right, with a random height in the upper 60%
            // of the half-width.
            bomb.transform.position = new Vector3(x*0.9f, Random.Range(0, 0.6f)*x, 0);
            bomb.transform.rotation = Quaternion.identity;
            // Aimed left and upward: x in -0.7..-0.85 and y in 0.2..0.5, times force 7, plus a
            // random spin of up to 3 rad/s about z.
            bomb.GetComponent<Rigidbody>().velocity = new Vector3(-Random.Range(0.7f, 0.85f), Random.Range(0.2f, 0.5f))*m_bombForce;
            bomb.GetComponent<Rigidbody>().angularVelocity = Vector3.forward*Random.Range(-3f,3f);
            bomb.SetOwner(this);

            // Fewer hit points mean a shorter wait after the bomb: 3 HP gives 1.7 s, 2 HP gives
            // 1.3 s, 1 HP gives 0.9 s.
            float delay = 0.5f+m_currentHitPoints*0.4f;
            m_spawnBulletsAction.Stop();
            m_spawnBulletsAction.Clear();
            m_spawnBulletsAction.Add(new WaitAction(delay));
            m_spawnBulletsAction.Execute();

            ReplayableEnemyManager replayableEnemyManager = m_enemyManager.gameObject.GetComponent<ReplayableEnemyManager>();
            replayableEnemyManager.RegisterEnemySpawned(bomb, Enemy.Type.SUB_BomberBossBomb, bomb.transform.position, bomb.transform.up);
        }

        /// <summary>
        /// Returns the x position where a circle of the given radius crosses the arena's right edge
        /// x = d exactly at y = ±d. The code computes x = r - sqrt(r² - d²) and e = r - x = sqrt(r²
        /// - d²), so the result is d + sqrt(r² - d²). It requires radius &gt;= d; otherwise the
        /// square root gets a negative argument and the result is NaN.
        /// </summary>
        private Vector3 GetPositionForSize(float radius) {
            float d = Game.Get().GetScenarioArea().GetWidth()*0.5f;
            float a = 2 * radius;   // shield radius
            float x = ((a - Mathf.Sqrt(a*a - 4*d*d)) / 2.0f);
            float e = radius - x;
            return Vector3.right * (d + e);
        }

        /// <summary>
        /// Replaces m_spawnBulletsAction with one random volley, scaled by missing health and red
        /// mode, then starts it. Nothing spawns while a replay is playing.
        /// </summary>
        private void SpawnBullets() {
            if (replayableEnemy != null && replayableEnemy.IsReplaying()) return;
            

            float x = Game.Get().GetScenarioArea().GetWidth() * 0.5f;
            m_spawnBulletsAction.Stop();
            m_spawnBulletsAction.Clear();

            // Picks one of the three formations with equal odds.
            BulletFormations formation = (BulletFormations) Random.Range(0, (int) BulletFormations.Count);
            // More bullets as health drops: 1.2 at 3 HP, 1.6 at 2 HP, 2.0 at 1 HP, times 1.5 in
            // red mode.
            float numberMultiplier = 2.4f - 0.4f*m_currentHitPoints;

            // The spacing scale is equal to the hit points, so gaps between shots shrink as the
            // boss weakens, and shrink further (×0.7) in red mode.
            float timeOffset = m_currentHitPoints*1.0f;
            if (redMode) {
				numberMultiplier *= 1.5f;
                timeOffset *= 0.7f;
			}

            switch (formation) {
                case BulletFormations.DownUp:
                    // At 3 HP this is ceil(3..5 × 1.2) = 4 to 6 shots. Every formation has at
                    // least 3 shots, so the division by numShots - 1 below never divides by zero.
                    int numShots1 = Mathf.CeilToInt(Random.Range(3f,5f) * numberMultiplier);
                    for (int i = 0; i < numShots1; i++) {
                        // Spreads the shots evenly from 0 to 1 with ±0.05 jitter.
                        float randomOffset = (float) i / (float) (numShots1-1) + Random.Range(-0.05f, 0.05f);
                        // Maps that 0..1 value onto heights from -0.8 to +0.8 of the half-width,
                        // bottom first, at 90% of the half-width to the right.
                        Vector3 position1 = new Vector3(x*0.9f, (randomOffset - 0.5f) * 1.6f * x, 0f);
                        m_spawnBulletsAction.Add(new SpawnBulletAction(this, position1));
                        m_spawnBulletsAction.Add(new WaitAction(0.1f * timeOffset));
                    }
                    // A short tail pause, scaled by timeOffset, before the fixed 0.3 s wait.
                    m_spawnBulletsAction.Add(new WaitAction(timeOffset * 0.2f));
                    break;

                case BulletFormations.UpDown:
                    int numShots2 = Mathf.CeilToInt(Random.Range(3f,5f) * numberMultiplier);
                    for (int i = 0; i < numShots2; i++) {
                        float randomOffset = (float) i / (float) (numShots2-1) + Random.Range(-0.05f, 0.05f);
                        // Same as DownUp with the height negated, so shots go from top to bottom.
                        Vector3 position1 = new Vector3(x*0.9f, -(randomOffset - 0.5f) * 1.6f * x, 0f);
                        m_spawnBulletsAction.Add(new SpawnBulletAction(this, position1));
                        m_spawnBulletsAction.Add(new WaitAction(0.1f * timeOffset));
                    }
                    m_spawnBulletsAction.Add(new WaitAction(timeOffset * 0.2f));
                    break;

                // All shots fire in the same frame through a parallel list, then a wait of 0.07 s
                // per shot, scaled by timeOffset.
                case BulletFormations.Together:
                    ActionParallelList paralelList = new ActionParallelList();
                    // Fewer shots than the sequential formations (2..4 base) since they all come
                    // at once.
                    int numShots3 = Mathf.CeilToInt(Random.Range(2f,4f) * numberMultiplier);
                    for (int i = 0; i < numShots3; i++) {
                        float randomOffset = (float) i / (float) (numShots3-1) + Random.Range(-0.05f, 0.05f);
                        Vector3 position1 = new Vector3(x*0.9f, -(randomOffset - 0.5f) * 1.6f * x, 0f);
                        paralelList.Add(new SpawnBulletAction(this, position1));
                    }
                    m_spawnBulletsAction.Add(paralelList);
                    m_spawnBulletsAction.Add(new WaitAction(numShots3 * 0.07f * timeOffset));
                    break;
            }
            m_spawnBulletsAction.Add(new WaitAction(0.3f));
            m_spawnBulletsAction.Execute();
        }

        /// <summary>
        /// Takes a pooled bullet, places it and records the spawn for replay.
        /// </summary>
        private void SpawnBullet(Vector3 position) {
            if (EnemyManager.HideAllAction.s_areEnemiesHiding) return;
            

            BomberBossBullet bullet = InstancePoolManager<BomberBossBullet>.Get().GetInstance();
            bullet.HasSpawnedForEnemyManager(m_gameManagersSet);
            bullet.transform.position = position;
            bullet.transform.rotation = Quaternion.identity;
            // Bullets fly at speed 10 straight away from the boss centre; since the boss sits to
            // the right of the spawn column, they head mostly leftward.
            bullet.GetComponent<Rigidbody>().velocity = (position - transform.position).normalized*m_bulletInitSpeed;
            ReplayableEnemyManager replayableEnemyManager = m_enemyManager.gameObject.GetComponent<ReplayableEnemyManager>();
            replayableEnemyManager.RegisterEnemySpawned(bullet, Enemy.Type.SUB_BomberBossBullet, bullet.transform.position, bullet.transform.up);
        }

        /// <summary>
        /// Reports one third of the boss's health as damage, then shrinks the contact sphere to the
        /// shield that is still standing.
        /// </summary>
        protected void TriggerLoseHitPoint(PlayerStats playerKiller) {
            if (EnemyManager.HideAllAction.s_areEnemiesHiding) return;
            
            Hit(1f/m_maxHitPoints, playerKiller, Enemy.DieCause.Unknown);

            m_currentHitPoints--;
            // At 2 HP the radius becomes 15.5, inside the remaining outer ring (15.1–15.6); at 1
            // HP it becomes 14, the core edge.
            if (m_currentHitPoints == 2) {
                GetComponent<SphereCollider>().radius = m_size + m_outterShieldsThickness; 
            } else {
                GetComponent<SphereCollider>().radius = m_size - m_shieldThickness; 
            }
        }

        /// <summary>
        /// Bomb impact handler. Every hit fires a pulse, resets the bomb timer and cancels the
        /// current volley. Above 1 HP it strips the outer shield; at 1 HP it opens the inner shield
        /// so the core can be killed. It is ignored while dying or while enemies are hiding.
        /// </summary>
        public void BombHit(Vector3 hitPoint) {
            if (EnemyManager.HideAllAction.s_areEnemiesHiding) return;
            if (m_state == eState.Dying) return;
            
            float maxYCoord = 4.5f; 
            // Hit heights are clamped to ±4.5 so the implosion and shield orientation stay near
            // the arena middle.
            hitPoint = new Vector3(hitPoint.x, Mathf.Clamp(hitPoint.y, -maxYCoord, maxYCoord), hitPoint.z);

            m_timer = 0;

            SpawnPulse();
            m_spawnBulletsAction.Stop();
            if (m_currentHitPoints > 1) {
                // Index = HP - 2: at 3 HP the outermost ring (index 1) breaks, at 2 HP the inner
                // one (index 0).
                Circle outterShield = m_outterShields[m_currentHitPoints - (m_maxHitPoints-1)];
                TriangleSplitter outterShieldSplitter = m_outterShieldSplitters[m_currentHitPoints - (m_maxHitPoints-1)];
                // Chunks implode toward a point 10% of the way from the hit point to the boss
                // centre.
                ChunksImplodeAction chunksAction = new ChunksImplodeAction(outterShieldSplitter, Vector3.Lerp(hitPoint, transform.position, 0.1f), 10, 30);
                ActionParallelList paralelAction2 = new ActionParallelList();
                paralelAction2.Add(chunksAction);
                // First the chunks are shown and the intact ring's renderer is hidden, then they
                // implode and shrink together, and finally the chunks are hidden.
                paralelAction2.Add(outterShieldSplitter.GenerateScaleInterpolation(new Vector3(0.1f, 0.1f, 1), 0.5f, 0.7f, 1f, 1.5f, Ease.InCubic));
                ActionList actionList = new ActionList();
                actionList.Add(new ActivateGameObject(outterShieldSplitter.parent, true));
                actionList.Add(new ActivateRenderer(outterShield.GetComponent<Renderer>(), false));
                actionList.Add(paralelAction2);
                actionList.Add(new ActivateGameObject(outterShieldSplitter.parent, false));

                ActionParallelList paralelAction1 = new ActionParallelList();
                // The boss then slides so its new outermost edge meets the arena border: 15.6
                // after losing the outer ring at 3 HP, 15 (the inner shield edge) after the ring
                // at 2 HP.
                float radius = m_size;
                if (m_currentHitPoints == 3 ) {
                    radius = m_size + m_outterShieldsSpacing + m_outterShieldsThickness;
                }
                float duration = 0.2f;
                // A smaller radius gives a smaller sqrt(r² - d²), so the boss moves left, deeper
                // into the arena, with each hit.
                paralelAction1.Add(new PositionInterpolation(transform, GetPositionForSize(radius), duration, Ease.InBack));
                paralelAction1.Add(new DelayedAction(new ShakeCameraAction(0.2f, 20, 0.1f), duration));
                paralelAction1.AddWithDelay(new ExecuteAction(new SoundEffectPlayer.PlaySoundAction(m_gameManagersSet.soundEffectPlayer, SoundLibrary.EffectList.DasherDash, gameObject)), duration);

                // Queued on m_actionAnimation so OutterShieldBreaking lasts until both the break
                // and the slide finish.
                m_actionAnimation.Stop();
                m_actionAnimation.Clear();
                m_actionAnimation.Add(actionList);
                m_actionAnimation.Add(paralelAction1);
                m_actionAnimation.Execute();

                // Runs on its own, not on m_actionAnimation: a camera shake plus a min-time window
                // from 0.1 s to 0.4 s, skipped in the TrailerBigger test state.
                ActionParallelList pl = new ActionParallelList();
                pl.Add(new DelayedAction(new ShakeCameraAction(0.2f, 20, 0.1f), 0.1f));
                if (TestSettings.Get().initialState != TestSettings.InitialState.TrailerBigger) {
                    pl.Add(new DelayedAction(new SetMinTimeAction(this, 0.2f), 0.1f));
                    pl.Add(new DelayedAction(new FinishMinTimeAction(this), 0.4f));
                }
                pl.Execute();

                // Called after the index above is taken, because it decrements m_currentHitPoints.
                TriggerLoseHitPoint(null);
                m_state = eState.OutterShieldBreaking;
            } else {
                // Final hit: the breakable arc is swapped for its physics pieces and thrown out,
                // leaving a gap through which Die can succeed until the shield merges back.
                m_state = eState.BrokenShield;
                // Only enabled while the gap is open; the BrokenShield and Dying paths turn it off
                // again.
                m_shieldKillPlayer.currentlyActive = true;
                Vector3 pointDelta = (hitPoint - transform.position);
                // Points the shield's local up axis at the hit, then turns it by half the shield
                // angle; the breakable arc is turned a full angle back from there, so the two sit
                // at +12.5 and -12.5 degrees around the hit direction.
                m_circleShield.transform.rotation = Quaternion.LookRotation(Vector3.forward, pointDelta.normalized);
                m_circleShield.transform.Rotate(0, 0, m_shieldAngle*0.5f);
                m_breakableShield.transform.rotation = m_circleShield.transform.rotation;
                m_breakableShield.transform.Rotate(0, 0, -m_shieldAngle);

                float areaWidth = Game.Get().GetScenarioArea().GetWidth()*0.5f; 
                // Pieces are pushed from the hit point toward a spot at 80% of the half-width on
                // the left side, at speed 1.5 with a 0.9..1 random factor, each spinning up to 360
                // about z.
                Vector3 attachedPoint = Vector3.left * areaWidth*0.8f;
                Vector3 hitDirection = (attachedPoint - hitPoint);
                m_shieldPieced.ActivateColliders(true);

                m_shieldPieced.activateRenderers = true;
                m_breakableShield.GetComponent<Renderer>().enabled = false;
                
                float shieldForce = 1.5f;
                Rigidbody[] rigidbodies = m_shieldPieced.GetComponentsInChildren<Rigidbody>(true);
                foreach (Rigidbody rb in rigidbodies) {
                    rb.velocity = hitDirection.normalized*shieldForce*Random.Range(0.9f,1f);
                    rb.angularVelocity = Vector3.forward*Random.Range(-360f, 360f);
                }
                m_shieldPieced.color = StyleManager.currentPalette.attack;

                // At 0.8 s the pieces fade to the enemy colour and the core to the special colour
                // over 1 s.
                ActionParallelList pl = new ActionParallelList();
                pl.Add(new DelayedAction(new LemonObject.ColorObjectInterpolation(m_shieldPieced, StyleManager.currentPalette.enemy, 1, Ease.InOutSin), 0.8f));
                pl.Add(new DelayedAction(new LemonObject.ColorObjectInterpolation(c_circle, StyleManager.currentPalette.special, 1, Ease.InOutSin), 0.8f));

                ActionParallelList pl2 = new ActionParallelList();
                pl2.Add(new ShakeCameraAction(0.2f, 20, 0.1f));
                pl2.Add(new SetMinTimeAction(this, 0.2f));
                pl2.AddWithDelay(new FinishMinTimeAction(this), 0.5f);
                pl2.Execute();

                // pl3 starts after pl in the list. Twelve seconds in, shattering is switched off
                // and the pieces merge back over 0.6 s. Colours return to attack from 12.1 s, and
                // a pulse and shake mark the merge at 12.6 s, after which DoUpdate closes the
                // shield.
                float timeUntilMerge = 12.0f;
                float timeToMerge = 0.6f;
                float allWaitsBeforeDying = timeUntilMerge+timeToMerge;
                ActionParallelList pl3 = new ActionParallelList();
                for (int i = 0; i < m_shatterOnCollisionShield.Count; i++) {
                    pl3.AddWithDelay(new ShatterOnCollision.SetShatteringActive(m_shatterOnCollisionShield[i], false), timeUntilMerge);
                }
                pl3.AddWithDelay(m_shieldPieced.GenerateReconstructInterpolation(timeToMerge, 0, 0, Ease.InBackLight), timeUntilMerge);
                pl3.AddWithDelay(new LemonObject.ColorObjectInterpolation(m_shieldPieced, StyleManager.currentPalette.attack, 0.5f, Ease.InOutSin), allWaitsBeforeDying - 0.5f);
                pl3.AddWithDelay(new LemonObject.ColorObjectInterpolation(c_circle, StyleManager.currentPalette.attack, 0.5f, Ease.InOutSin), allWaitsBeforeDying - 0.5f);
                pl3.AddWithDelay(new SpawnPulseAction(this), allWaitsBeforeDying);
                pl3.AddWithDelay(new ShakeCameraAction(0.25f, 20, 0.1f), allWaitsBeforeDying);

                m_actionAnimation.Stop();
                m_actionAnimation.Clear();
                m_actionAnimation.Add(pl);
                m_actionAnimation.Add(pl3);
                m_actionAnimation.Execute();
            }
        }

        /// <summary>
        /// Runs from DoDieAnimation's timeline. It goes straight to the base Die, bypassing this
        /// class's override and its state check, then dispatches onBeaten.
        /// </summary>
        private void ActuallyDie() {
            base.Die(null, -1, Enemy.DieCause.Unknown);
            onBeaten.Dispatch();
        }

        /// <summary>
        /// External kills only count while the shield is open; in every other state the call is
        /// ignored.
        /// </summary>
        public override void Die(PlayerStats player, int attackID, Enemy.DieCause dieCause) {
            if (EnemyManager.HideAllAction.s_areEnemiesHiding) return;
            

            if (m_state != eState.BrokenShield) return;

            // Starts the death animation and enters Dying; DoUpdate removes the boss once
            // m_actionAnimation ends.
            if (m_currentHitPoints <= 1) {
                DoDieAnimation(player);
                m_state = eState.Dying;
            }
        }

        public override void SetColor(Color color) {
            base.SetColor(color);
        }

        /// <summary>
        /// Stops the animation and returns the boss to its instance pool for reuse.
        /// </summary>
        public override void Remove() {
            base.Remove();
            m_actionAnimation.Stop();
            InstancePoolManager<BomberBoss>.Get().AddInstanceToPool(this);
        }

        /// <summary>
        /// Returned hide sequence: it cancels pending volleys and animations, then slides the boss
        /// from wherever it is to 100 units right of its entry spot over 0.5 s.
        /// </summary>
        protected override Action SetupHideAction() {
            ActionParallelList apl = new ActionParallelList();

            // 15 + 0.6 + 0.1 + 0.5 = 16.2, the outer edge of the outermost shield, the same radius
            // the appear animations use.
            float radius = m_size + (m_outterShieldsThickness + m_outterShieldsSpacing) + m_outterShieldsSpacing + m_outterShieldsThickness;
            Vector3 desiredPosition = GetPositionForSize(radius) + Vector3.right * 100;
            PositionInterpolation apo = new PositionInterpolation(transform, desiredPosition, 0.5f, Ease.InSin);
            apo.useCurrentValueAsStart = true;
            apl.Add(apo);

            ActionList al = new ActionList();
            al.Add(new StopAction(m_spawnBulletsAction));
            al.Add(new StopAction(m_actionAnimation));
            al.Add(apl);
            
            return al;
        }

        /// <summary>
        /// Long first-time entrance. After 4 s of waiting the boss slides in from 100 units right
        /// over 0.5 s, pulses at 1.5 force without throwing at platforms, and then waits 1.5 s.
        /// </summary>
        private void DoIntroductionAnimation() {
            Wall wall = m_gameManagersSet.scenarioArea.GetWall(1);
            // The chunks take the colour of scenario wall 1 so the break looks like that wall
            // shattering.
            m_breakableWall.color = StyleManager.currentPalette.GetColor(wall.colorType);

            m_actionAnimation.Stop();
            m_actionAnimation.Clear();

            float radius = m_size + (m_outterShieldsThickness + m_outterShieldsSpacing) + m_outterShieldsSpacing + m_outterShieldsThickness;

            Vector3 location = GetPositionForSize(radius);
            Vector3 debugStartPosition = location + (Vector3.right) * 100;

            // The wall timeline below runs separately, so its delays are offset by this same 4 s
            // wait to line up with the slide.
            float initialwait = 4;
            new MusicManager.ResumeMusicAction().Execute();
            m_actionAnimation.Add(new WaitAction(initialwait));
            ActionParallelList pl = new ActionParallelList();
            // The sound plays 0.4 s into the 0.5 s slide.
            pl.Add(new PositionInterpolation(transform, debugStartPosition, location, 0.5f, Ease.InSin));
            pl.AddWithDelay(new ExecuteAction(new SoundEffectPlayer.PlaySoundAction(m_gameManagersSet.soundEffectPlayer, SoundLibrary.EffectList.TargeterExplode, gameObject)), 0.4f);
            m_actionAnimation.Add(pl);
            m_actionAnimation.Add(new SpawnPulseAction(this, 1.5f, false));
            m_actionAnimation.Add(new WaitAction(1.5f));


            m_actionAnimation.Execute();

            // About 0.49 s after the slide starts, just before it ends, the chunks burst and the
            // real wall stops rendering, with a short min-time window from 0.47 s to 0.55 s and a
            // strong shake and vibration at 0.5 s.
            ActionParallelList wallBreakParallel = new ActionParallelList();
            wallBreakParallel.AddWithDelay(m_breakWall, initialwait+0.492f);
            wallBreakParallel.AddWithDelay(new DelegateAction(wall.DeactivateRender), initialwait+0.492f);
            wallBreakParallel.AddWithDelay(new SetMinTimeAction(m_breakableWall, 0.02f), initialwait + 0.47f);
            wallBreakParallel.AddWithDelay(new FinishMinTimeAction(m_breakableWall), initialwait+0.55f);
            wallBreakParallel.AddWithDelay(new ShakeCameraAction(0.5f, 50, 0.3f), initialwait+0.5f);
            wallBreakParallel.AddWithDelay(new VibrateAllActivePlayersController(VibrateRotor.Strong, 1f, 1f, 0.5f, Ease.Linear), initialwait+0.5f);
            wallBreakParallel.Execute();
        }
        /// <summary>
        /// Short entrance used after the first play or when not at full health: no wait and no
        /// pulse, the same 0.5 s slide, and the same wall break with a longer min-time window and
        /// lighter shake and vibration.
        /// </summary>
        private void DoAppearAnimation() {
            Wall wall = m_gameManagersSet.scenarioArea.GetWall(1);
            m_breakableWall.color = StyleManager.currentPalette.GetColor(wall.colorType);

            m_actionAnimation.Stop();
            m_actionAnimation.Clear();

            float radius = m_size + (m_outterShieldsThickness + m_outterShieldsSpacing) + m_outterShieldsSpacing + m_outterShieldsThickness;

            Vector3 location = GetPositionForSize(radius);
            Vector3 debugStartPosition = location + (Vector3.right) * 100;

            m_actionAnimation.Add(new MusicManager.ResumeMusicAction());
            m_actionAnimation.Add(new PositionInterpolation(transform, debugStartPosition, location, 0.5f, Ease.InSin));
            m_actionAnimation.Add(new ExecuteAction(new SoundEffectPlayer.PlaySoundAction(m_gameManagersSet.soundEffectPlayer, SoundLibrary.EffectList.TargeterExplode, gameObject)));
            m_actionAnimation.Execute();

            ActionParallelList wallBreakParallel = new ActionParallelList();
            wallBreakParallel.AddWithDelay(m_breakWall, 0.492f);
            wallBreakParallel.AddWithDelay(new DelegateAction(wall.DeactivateRender), 0.492f);
            wallBreakParallel.AddWithDelay(new SetMinTimeAction(m_breakableWall, 0.2f), 0.47f);
            wallBreakParallel.AddWithDelay(new FinishMinTimeAction(m_breakableWall), 0.55f);
            wallBreakParallel.AddWithDelay(new ShakeCameraAction(0.5f, 20, 0.2f), 0.5f);
            wallBreakParallel.AddWithDelay(new VibrateAllActivePlayersController(VibrateRotor.Strong, 0.3f, 0.3f, 0.2f, Ease.Linear), 0.5f);
            wallBreakParallel.Execute();
        }
        
        /// <summary>
        /// Death sequence: the opened shield pieces fall with gravity and shatter on impact, the
        /// core rings and shield implode toward the killer, and the base death fires at 0.6 s.
        /// </summary>
        private void DoDieAnimation(PlayerStats playerKiller) {
            m_shieldKillPlayer.currentlyActive = false;
            SpawnPulse();

            // Light (0.5) falling pieces with an extra 5..10 downward speed.
            Rigidbody[] rigybodies = m_shieldPieced.GetComponentsInChildren<Rigidbody>(true);
            foreach (Rigidbody rb in rigybodies) {
                rb.useGravity = true;
                rb.velocity += Vector3.down * Random.Range(5f, 10f);
                rb.mass = 0.5f;
            }
            for (int i = 0; i < m_shatterOnCollisionShield.Count; i++) {
                m_shatterOnCollisionShield[i].shatteringActive = true;
            }
            

            m_actionAnimation.Stop();
            m_actionAnimation.Clear();

            ActionParallelList paral = new ActionParallelList();
            // Rings shrink from the outermost inward: with 20 rings, ring 19 starts at 0.5 s and
            // ring 0 at 2.4 s. The implosions use a 0.01 s step and target the killer's position.
            for (int i = 0; i < m_innerCircleSplitters.Length; i++) {
                ActionParallelList pl = new ActionParallelList();
                pl.AddWithDelay(m_innerCircleSplitters[i].GenerateScaleInterpolation(new Vector3(0.01f, 0.01f, 1), 0.2f,0.3f, 0.5f, 0.7f, Ease.InCubic), (m_innerCircleSplitters.Length-(i)-1)*0.1f+0.5f);
                pl.AddWithDelay(new ChunksImplodeAction(m_innerCircleSplitters[i], playerKiller.transform.position, 5, 20), (m_innerCircleSplitters.Length-(i)-1)*0.01f);

                ActionList al = new ActionList();
                al.Add(new ActivateGameObject(m_innerCircleSplitters[i].parent, true));
                // Each ring's list hides the core renderer as its chunks appear, so the rings
                // replace the solid disc.
                al.Add(new ActivateRenderer(c_circle.GetComponent<Renderer>(), false));
                al.Add(pl);
                al.Add(new ActivateGameObject(m_innerCircleSplitters[i].parent, false));
                paral.Add(al);
            }
            // The fixed shield arc implodes toward a point 10% of the way from the killer to the
            // boss centre.
            ChunksImplodeAction chunksAction = new ChunksImplodeAction(m_circleShieldSplitter, Vector3.Lerp(playerKiller.transform.position, transform.position, 0.1f), 7, 30);
            ActionParallelList paralelAction2 = new ActionParallelList();
            paralelAction2.Add(chunksAction);
            paralelAction2.Add(m_circleShieldSplitter.GenerateScaleInterpolation(new Vector3(0.1f, 0.1f, 1), 0.5f, 0.7f, 0.2f, 0.5f, Ease.InCubic));
            ActionList al2 = new ActionList();

            al2.Add(new ActivateGameObject(m_circleShieldSplitter.parent, true));
            al2.Add(new ActivateRenderer(m_circleShield.GetComponent<Renderer>(), false));
            al2.Add(paralelAction2);
            al2.Add(new ActivateGameObject(m_circleShieldSplitter.parent, false));
            paral.Add(al2);

            ActionParallelList paral2 = new ActionParallelList();
            // The 4 s wait keeps m_actionAnimation active, so Dying holds for at least 4 s before
            // Remove, even though the base death fires at 0.6 s.
            paral2.AddWithDelay(new ActuallyDieAction(this), 0.6f);
            paral2.Add(new WaitAction(4f)); // Total allowed number of actions? Have to fix this way
            paral2.Add(paral);
            paral2.Add(new ShakeCameraAction(0.15f, 50, 0.2f));
            m_actionAnimation.Add(paral2);
            m_actionAnimation.Execute();

            // Runs outside m_actionAnimation: a min-time window from 0 to 0.35 s and a second
            // shake.
            ActionParallelList evenMoreParal = new ActionParallelList();
            evenMoreParal.Add(new SetMinTimeAction(this, 0.15f));
            evenMoreParal.AddWithDelay(new FinishMinTimeAction(this), 0.35f);
            evenMoreParal.Add(new WaitAction(2f));
            evenMoreParal.Add(new ShakeCameraAction(0.15f, 50, 0.2f));
            evenMoreParal.Execute();
        }

        /// <summary>
        /// Contact with the boss hits a living player, except while the shield is open or the boss
        /// is dying.
        /// </summary>
        private void OnCollisionEnter(Collision collision) {
            if (m_state == eState.BrokenShield || m_state == eState.Dying) { 
                return;
            }

            if (collision.collider.CompareTag(PlayerStats.playerTag)) {
                PlayerStats playerStats = collision.collider.GetComponent<PlayerStats>();
                if (playerStats.IsAlive()) {
                    playerStats.Hit(PlayerStats.KillCause.Enemy);
                }
            }
        }
    }
}
