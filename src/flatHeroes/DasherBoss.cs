/*
 * Runs a boss enemy that dashes from wall to wall, using a per-frame state machine in DoUpdate.
 * Init builds the visuals once: an elastic body circle, a split-able death circle, partial-ring
 * shields, three explosion shapes and a pool of twenty particle circles. Reset restores hit points
 * and the shield layout. While seeking, ProcessSeeking chooses a direction and queues wait, dash,
 * wait on m_attackAction. DashToDirection casts for a wall, aims the reused m_dashMovement at it
 * and schedules sound, camera shake, particles and a bounce. A strong dash ends in
 * TriggerLoseHitPoint, which drops a shield or plays the death, all through the shared
 * m_actionAnimation.
 */
namespace flatHeroes
{
    using lemon;
    using lemon.flat;
    using UnityEngine;

    /// <summary>
    /// Hit points fall only through TriggerLoseHitPoint, reached at the end of a strong dash. The
    /// Die override below never kills the boss, so ordinary player attacks only repel.
    /// </summary>
    public class DasherBoss : EnemyBoss
    {
        /// <summary>
        /// One-shot action that calls one of the boss's particle emitters. DashToDirection rewrites
        /// the public fields of a single shared instance before each dash, so the emitter uses
        /// whatever values the latest DashToDirection call stored.
        /// </summary>
        private class CallEmitHitParticlesAction : Action
        {
            public DasherBoss dasher;
            public Vector3 hitPosition;
            public Vector3 hitDirection;
            public Vector3 hitNormal;
            /// <summary>
            /// The constructor does not set this flag, so it stays false until DashToDirection
            /// assigns it.
            /// </summary>
            public bool finalHit;

            public CallEmitHitParticlesAction(DasherBoss dasher, Vector3 hitPosition, Vector3 hitDirection, Vector3 hitNormal)
            {
                this.dasher = dasher;
                this.hitPosition = hitPosition;
                this.hitDirection = hitDirection;
                this.hitNormal = hitNormal;
            }

            /// <summary>
            /// Returns Stopped on its first step, so the emit happens once at the moment the
            /// scheduler reaches this action.
            /// </summary>
            protected override ActionStatus Step()
            {
                if (this.finalHit)
                {
                    this.dasher.EmitFinalHitParticles(hitPosition, hitDirection, hitNormal);
                } else
                {
                    this.dasher.EmitHitParticles(hitPosition, hitDirection, hitNormal);
                }
                return ActionStatus.Stopped;
            }
        }

        /// <summary>
        /// Captures the boss, the targeted player and the dash direction when ProcessSeeking queues
        /// a strong dash. It runs after the dash in m_attackAction, so the hit point is lost only
        /// once the dash sequence reaches it.
        /// </summary>
        private class TriggerLoseHitPointAction : Action
        {
            private DasherBoss m_dasherBoss;
            private PlayerStats m_playerKiller;
            private Vector3 m_dashDirection;

            public TriggerLoseHitPointAction(DasherBoss dasherBoss, PlayerStats playerKiller, Vector3 dashDirection)
            {
                m_dasherBoss = dasherBoss;
                m_playerKiller = playerKiller;
                m_dashDirection = dashDirection;
            }

            protected override ActionStatus Step()
            {
                m_dasherBoss.TriggerLoseHitPoint(m_playerKiller, m_dashDirection);
                return ActionStatus.Stopped;
            }
        }

        /// <summary>
        /// Static, so one event serves every DasherBoss. It is dispatched when the last hit point
        /// is lost.
        /// </summary>
        public static Event onBeaten = new Event();
        /// <summary>
        /// Everything here is created once. Reset only repositions, recolours and reconstructs
        /// these objects, and base.Init runs after all of them exist.
        /// </summary>
        public override void Init()
        {
            // The body's tail follows its head by Lerp with factor 12 and zero inertia, giving a
            // trailing stretch while dashing.
            m_circle = CircleElastic.GenerateGameObject();
            m_circle.numSegments = 128;
            m_circle.headRadiousOut = m_defaultRadius;
            m_circle.headRadiousIn = 0.1f;

            m_circle.tailRadiousOut = 0.1f;
            m_circle.tailRadiousIn = 0.08f;
            m_circle.Init();
            m_circle.tailRefenrece.mode = ElasticContraint.Mode.Lerp;
            m_circle.tailRefenrece.followFactor = 12f;
            m_circle.tailRefenrece.intertiaFactor = 0f;
            m_circle.transform.parent = transform;
            m_circle.transform.ResetLocal();

            // The 8-segment death circle and its splitter stay hidden until the last hit point is
            // lost. TriggerLoseHitPoint then shows the splitter's chunks and explodes them.
            m_circleDie = Circle.GenerateGameObject();
            m_circleDie.numSegments = 8;
            m_circleDie.outRadius = m_defaultRadius;
            m_circleDie.inRadius = 0.1f;
            m_circleDie.Init();
            m_circleDie.transform.parent = transform;
            m_circleDie.transform.ResetLocal();

            m_circleDieSplitter = m_circleDie.gameObject.AddComponent<TriangleSplitter>();
            m_circleDieSplitter.Init(m_circleDie.gameObject, 0, 2);
            // The splitter's chunk parent hangs under the boss and starts inactive. Reset calls
            // Reconstruct to put the chunks back after an explosion.
            m_circleDieSplitter.parent.transform.parent = transform;
            m_circleDieSplitter.parent.SetActive(false);
            m_circleDie.gameObject.SetActive(false);

            // Layer indices become bit masks with 1 << layer. m_enemyLayer ORs two enemy layers,
            // so casts with ~m_enemyLayer ignore both.
            m_wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
            m_platformLayer = 1 << LayerMask.NameToLayer("PlatformLayer");
            m_enemyLayer = 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("EnemyCollidesWithEnemies");
            m_playerLayer = 1 << LayerMask.NameToLayer("Player");

            // Starts as a zero-delay wrapper around a dummy action. ProcessSeeking clears it and
            // adds to it, and PrepareAttack swaps its inner action.
            m_attackAction = new DelayedAction(Action.dummy, 0f);
            // A single interpolation serves every dash. useCurrentValueAsStart makes each dash
            // begin wherever the boss is when it runs, and SetLocal(false) keeps the target in
            // world space.
            m_dashMovement = new PositionInterpolation(transform, Vector3.zero, 0f, Ease.Linear);
            m_dashMovement.useCurrentValueAsStart = true;
            m_dashMovement.SetLocal(false);
            m_callEmitParticles = new CallEmitHitParticlesAction(this, Vector3.zero, Vector3.zero, Vector3.zero);

            // The array sizes below come from this value of 3: three explosion shapes and two
            // shields. Reset may raise m_maxHitPoints to 4 later, but these arrays keep their
            // sizes.
            m_maxHitPoints = 3;
            numExplosionContours = m_maxHitPoints;
            m_circleContourIn = new CircleContour[numExplosionContours];
            m_circleContourOut = new CircleContour[numExplosionContours];
            m_squareContourIn = new QuadrilateralContour[numExplosionContours];
            m_squareContourOut = new QuadrilateralContour[numExplosionContours];
            m_circleToSquare = new lemon.flat.Shape[numExplosionContours];
            m_explosionEffect = new ActionParallelList();
            m_explosionEffect.name = "Dasher Boss Explosion Effect";

            float explosionDuration = 0.2f;
            float explosionFallenDuration = 0.015f;
            var diffuseShader = ShaderUtils.transparentDiffuse;
            // Both arrays have three entries and are indexed by i, so numExplosionContours must
            // not exceed three.
            var startScales = new [] { 2.3f, 1.1f, 0.5f};
            var endScales = new [] { 2.4f, 1.2f, 0.6f};
            // Each explosion shape blends from small circle contours to contours of radius 0.25 *
            // 4.8 = 1.2 while its alpha fades to 0 over 0.2 s.
            for (int i = 0; i < numExplosionContours; i ++)
            {
                m_circleContourIn[i] = new CircleContour();
                m_circleContourIn[i].Init();
                m_circleContourIn[i].numSegments = 32;
                m_circleContourIn[i].radious = 0.4f;
                m_circleContourIn[i].transform.Rotate(Vector3.forward * 45f);
                m_circleContourIn[i].transform.localScale = Vector3.one * startScales[i];

                m_circleContourOut[i] = new CircleContour();
                m_circleContourOut[i].Init();
                m_circleContourOut[i].numSegments = 32;
                m_circleContourOut[i].radious = 0.8f;
                m_circleContourOut[i].transform.Rotate(Vector3.forward * 45f);
                m_circleContourOut[i].transform.localScale = Vector3.one * endScales[i];

                CircleContour inSquareContour = new CircleContour();
                inSquareContour.Init();
                inSquareContour.numSegments = 32;
                inSquareContour.radious = m_defaultRadius * 4.8f;
                inSquareContour.transform.Rotate(Vector3.forward * 45f);
                inSquareContour.transform.localScale = Vector3.one * startScales[i];

                CircleContour outSquareContour = new CircleContour();
                outSquareContour.Init();
                outSquareContour.numSegments = 32;
                outSquareContour.radious = m_defaultRadius * 4.8f;
                outSquareContour.transform.Rotate(Vector3.forward * 45f);
                outSquareContour.transform.localScale = Vector3.one * startScales[i];

                m_circleToSquare[i] = Shape.GenerateGameObject();
                m_circleToSquare[i].name = "explosion shape";
                m_circleToSquare[i].SetOutContours(m_circleContourOut[i], outSquareContour);
                m_circleToSquare[i].SetInContours(m_circleContourIn[i], inSquareContour);
                m_circleToSquare[i].gameObject.SetActive(false);
                m_circleToSquare[i].SetColor(StyleManager.currentPalette.enemy);

                // Staggers the shapes by 45 degrees each: 0, 45 and 90 degrees.
                m_circleToSquare[i].transform.Rotate(Vector3.forward * 45f * (float)i);
                m_circleToSquare[i].GetComponent<Renderer>().material.shader = diffuseShader;

                var explosionAction = new ActionParallelList();
                explosionAction.Add(m_circleToSquare[i].GenerateBlendInterpolation(1f, explosionDuration, Ease.Explosion));
                explosionAction.Add(new ColorAlphaMaterialInterpolation(m_circleToSquare[i].GetComponent<Renderer>().material, 0f, explosionDuration, Ease.Explosion));

                // Random start delay in [0, 0.015 * i], so shape 0 starts at once and shape 2
                // starts up to 0.03 s later.
                m_explosionEffect.AddWithDelay(explosionAction, Random.Range(0f, explosionFallenDuration * i));
            }
            // One shield per hit point beyond the last, which gives two shields here.
            m_outterShields = new Circle[m_maxHitPoints - 1];
            m_outterShieldSplitters = new TriangleSplitter[m_maxHitPoints - 1];

            for (int i = 0; i < m_outterShields.Length; i ++)
            {
                m_outterShields[i] = Instantiate(Resources.Load("circle", typeof(Circle)), transform.position, Quaternion.identity) as Circle;
                m_outterShields[i].name = "BomberBossCircleOutterShield";
                m_outterShields[i].transform.position = transform.position;
                m_outterShields[i].transform.parent = transform;
                // Same formula as GetShieldInRadius with maximum spacing. With head 0.25,
                // thickness 0.02 and spacing 0.03, shield 0 spans 0.28–0.30 and shield 1 spans
                // 0.33–0.35.
                m_outterShields[i].inRadius = m_circle.headRadiousOut + (m_outterShieldsThickness + m_maxOutterShieldsSpacing) * i + m_maxOutterShieldsSpacing;
                m_outterShields[i].outRadius = m_outterShields[i].inRadius + m_outterShieldsThickness;
                // Interpolates the space value from PI to 0.8 PI over the shield index: shield 0
                // gets PI and shield 1 gets 0.9 PI. The appear animations later tween to these
                // same targets.
                m_outterShields[i].space = Mathf.Lerp(Mathf.PI, Mathf.PI * 0.8f, (float)i / (float)m_outterShields.Length);
                m_outterShields[i].angleOffset = i * 0.2f;
                m_outterShields[i].numSegments = 16;
                m_outterShields[i].THISISFUCKINGJOSE2 = true;
                m_outterShields[i].Init();
                m_outterShieldSplitters[i] = m_outterShields[i].gameObject.AddComponent<TriangleSplitter>();
                m_outterShieldSplitters[i].Init(m_outterShields[i].gameObject, 0, 2);
                m_outterShieldSplitters[i].parent.transform.parent = m_outterShields[i].transform;
                m_outterShieldSplitters[i].parent.SetActive(false);
            }

            m_intertiaDirection = new Vector3[m_outterShields.Length];
            for (int i = 0; i < m_intertiaDirection.Length; i ++)
            {
                m_intertiaDirection[i] = Vector3.up;
            }

            //circle particles speed

            int numSpeedCircles = 20;
            // Pool shared by the dash trail and both hit-particle emitters. GetCircle hands the
            // circles out round-robin, so with more than twenty particles alive at once a circle
            // still animating is taken again.
            m_speedCircles = new Transform[numSpeedCircles];
            Circle circlePrefab = GamePrefabs.Get().circlePrefab;
            PhysicMaterial mat = new PhysicMaterial();
            mat.bounciness = 0.2f;
            mat.bounceCombine = PhysicMaterialCombine.Minimum;
            for (int i = 0; i < numSpeedCircles; i ++)
            {
                Circle speedCircle = (Circle)Instantiate(circlePrefab);
                // Each circle starts inactive. The emitters activate it, and the last step of its
                // scale sequence deactivates it again.
                speedCircle.name = "Dasher Particles " + i;
                speedCircle.numSegments = 16;
                speedCircle.outRadius = 1f;
                speedCircle.inRadius = 0f;
                speedCircle.InitGeometryMode(GeneratedGeometryObject.Type.ParticleEnemyCircles);
                speedCircle.gameObject.SetActive(false);
                m_speedCircles[i] = speedCircle.transform;
            }

            // Default jump data before any dash: origin at the spawn point, direction down, normal
            // up and distance 1. With these values the first EmitSide gets distanceScale = 1 / 1.4
            // ≈ 0.71.
            m_circle.tailRefenrece.Reset();
            m_lastJumpOrigin = transform.position;
            m_lastJumpDirection = -transform.up;
            m_lastJumpNormal = transform.up;
            m_lastJumpDistance = 1f;

            base.Init();
        }

        /// <summary>
        /// Returns a pooled boss to its starting state. Red mode gets 4 hit points and normal mode
        /// gets 3.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            if (redMode)
            {
                m_maxHitPoints = 4;
            } else
            {
                m_maxHitPoints = 3;
            }

            // Back to Init with a kinematic rigidbody. DoUpdate's Init case turns physics back on
            // on the next update.
            m_state = State.Init;
            GetComponent<Collider>().enabled = true;
            GetComponent<Rigidbody>().isKinematic = true;
            m_currentTarget = null;
            targetRadiousTimer = 0f;
            m_stateAccumTime = 0f;
            // Undoes any enlarged radius left by a strong dash on every SphereCollider on the
            // object.
            SphereCollider[] cols = GetComponents<SphereCollider>();
            for (int i = 0; i < cols.Length; i ++)
            {
                cols[i].radius = m_defaultRadius;
            }
            m_currentHitPoints = m_maxHitPoints;
            color = StyleManager.currentPalette.enemy;
            m_lastJumpOrigin = transform.position;
            m_lastJumpDirection = -transform.up;
            m_lastJumpNormal = transform.up;
            m_lastJumpDistance = 1f;

            if (m_circle != null)
            {
                m_circle.gameObject.SetActive(true);
                m_circle.color = StyleManager.currentPalette.enemy;
            }

            // Reconstruct reassembles the death chunks scattered by the previous death so they can
            // explode again.
            if (m_circleDie != null)
            {
                m_circleDie.gameObject.SetActive(false);
                m_circleDie.color = StyleManager.currentPalette.enemy;
                m_circleDie.outRadius = m_defaultRadius;
                m_circleDie.inRadius = 0.1f;
                m_circleDieSplitter.Reconstruct();
                m_circleDieSplitter.parent.SetActive(false);
            }

            if (m_outterShields != null)
            {
                // The loop bound uses m_outterShields.Length, the number of shields built in Init.
                for (int i = 0; i < m_outterShields.Length; i ++)
                {
                    Vector3 outDirection = Vector3.Lerp(m_lastJumpDirection, Vector3.Cross(m_lastJumpDirection, Vector3.forward), (Mathf.PI * 2f - m_outterShields[i].space) / Mathf.PI);
                    Quaternion rot = Quaternion.LookRotation(Vector3.forward, outDirection.normalized);
                    m_outterShields[i].transform.rotation = rot;
                    // Restores the resting radii, which the speed-dependent spacing in
                    // UpdateShieldsAndEmitter may have shrunk.
                    m_outterShields[i].inRadius = m_circle.headRadiousOut + (m_outterShieldsThickness + m_maxOutterShieldsSpacing) * i + m_maxOutterShieldsSpacing;
                    m_outterShields[i].outRadius = m_outterShields[i].inRadius + m_outterShieldsThickness;
                    m_outterShields[i].color = StyleManager.currentPalette.enemy;
                    m_outterShields[i].GetComponent<Renderer>().enabled = true;
                    // TriggerLoseHitPoint detaches a dropped shield from the boss, so it is
                    // parented back here and centred.
                    m_outterShields[i].transform.parent = transform;
                    m_outterShields[i].transform.localPosition = Vector3.zero;
                    m_outterShields[i].transform.localRotation = Quaternion.identity;
                    // Puts the shield's chunks back together and hides them until the shield is
                    // dropped again.
                    m_outterShieldSplitters[i].Reconstruct();
                    m_outterShieldSplitters[i].parent.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Re-arms the three explosion shapes before m_explosionEffect runs again. It shows them
        /// with blend 0 at the boss's position and shrinks their inner and outer contours to 0.25
        /// scale.
        /// </summary>
        private void ShuffleExplosionAction()
        {
            for (int i = 0; i < numExplosionContours; i ++)
            {
                m_circleToSquare[i].gameObject.SetActive(true);
                m_circleToSquare[i].blend = 0f;
                m_circleToSquare[i].color = StyleManager.currentPalette.enemy;
                m_circleToSquare[i].transform.position = transform.position;
                m_circleContourIn[i].transform.localScale = Vector3.one * 0.25f;
                m_circleContourOut[i].transform.localScale = Vector3.one * 0.25f;
            }
        }

        /// <summary>
        /// Derives velocity from the position change since the last call. m_lastPosition is updated
        /// before the early return, so the next frame measures from the current spot even when
        /// nothing else runs.
        /// </summary>
        private void UpdateShieldsAndEmitter()
        {
            Vector3 direction = transform.position - m_lastPosition;
            m_lastPosition = transform.position;

            float speedModule = direction.magnitude / Time.deltaTime;
            // Below 0.001 units per second the boss counts as still. Shields keep their
            // orientation and no trail is emitted.
            if (speedModule < 0.001f)
            {
                return;
            }

            // Trail circles appear only above 2.4 units per second, only while the dash
            // interpolation is active, and at most emitRate (20) per second, one every 0.05 s.
            if (speedModule > 2.4f && Time.time > m_nextEmitTime && m_dashMovement.isActive)
            {
                // Offset equals five frames of the current movement.
                Vector3 offset = direction * 5f;

                Vector3 prePos = transform.position;

                float preDist = Vector3.Distance(m_dashMovement.end, prePos);
                float futureDist = Vector3.Distance(prePos + offset, prePos);
                // futureDist is just the offset's length, so a circle is emitted only while the
                // dash end is farther away than the offset. At 0.1 units per frame, emission stops
                // within 0.5 units of the target.
                if (preDist > futureDist)
                {
                    Transform circle = GetCircle();
                    circle.GetComponent<Renderer>().material.color = StyleManager.currentPalette.enemy;
                    circle.gameObject.SetActive(true);
                    circle.localScale = Vector3.zero;
                    float maxRadius = m_defaultRadius * 1f;
                    // Scatters the circle within ±0.125 units (half of m_defaultRadius) in x and y
                    // around the boss.
                    circle.transform.position = prePos + new Vector3(Random.Range(0f, maxRadius) - maxRadius * 0.5f, Random.Range(0f, maxRadius) - maxRadius * 0.5f, 0f);
                    float duration = 0.5f;
                    // Grows from 0 to a random 0.07–0.11 scale over 0.2 s, shrinks back over 0.3
                    // s, then deactivates. The 5-frame offset move runs alongside for the full 0.5
                    // s.
                    ActionList scaleInterpolation = new ActionList();
                    Vector3 maxScale = Vector3.one * Random.Range(0.07f, 0.11f);
                    scaleInterpolation.Add(new ScaleInterpolation(circle.transform, Vector3.zero, maxScale, duration * 0.4f, Ease.OutQuad));
                    scaleInterpolation.Add(new ScaleInterpolation(circle.transform, maxScale, Vector3.zero, duration * 0.6f, Ease.OutQuad));
                    scaleInterpolation.Add(new ActivateGameObject(circle.gameObject, false));
                    ActionParallelList finalInterpolation = new ActionParallelList();
                    finalInterpolation.Add(new PositionInterpolationRelative(circle.transform, offset, duration, Ease.Explosion));
                    finalInterpolation.Add(scaleInterpolation);
                    finalInterpolation.Execute();
                }
                m_nextEmitTime = Time.time + 1f / emitRate;
            }

            Vector3 dir = direction.normalized;

            // Shields close in as speed rises. Spacing is Lerp(0.03, 0.008, clamp01(speed * 0.1)),
            // which gives 0.019 at 5 units per second and 0.008 at 10 or more.
            float shieldSpacing = Mathf.Lerp(m_maxOutterShieldsSpacing, m_minOutterShieldsSpacing, Mathf.Clamp01(speedModule * 0.1f));

            // Counts the shields still attached. With max 3, hit points 3, 2, 1 give 2, 1, 0
            // shields; with max 4, hit points 4, 3, 2 give 2, 1, 0. Only the low indices that are
            // still attached are updated.
            int shields = m_currentHitPoints - (m_maxHitPoints - 1) + 1;
            for (int i = 0; i < shields; i ++)
            {
                // Slerps the shield's up vector toward the movement direction, working on a frame
                // turned 90 degrees and then turned back.
                m_outterShields[i].transform.Rotate(Vector3.forward * 90f);
                // The rate falls with the index: the inner shield turns at 10 per second and the
                // outer one at 7. At 60 fps that is 0.167 and 0.117 of the remaining angle each
                // frame.
                Vector3 outDirection = Vector3.Slerp(m_outterShields[i].transform.up, dir, Time.deltaTime * (10f - i * 3f));
                Quaternion rot = Quaternion.LookRotation(Vector3.forward, outDirection.normalized);
                m_outterShields[i].transform.rotation = rot;
                m_outterShields[i].transform.Rotate(Vector3.back * 90f);

                m_outterShields[i].inRadius = GetShieldInRadius(i, shieldSpacing);
                m_outterShields[i].outRadius = m_outterShields[i].inRadius + m_outterShieldsThickness;
            }
        }

        /// <summary>
        /// Sprays particles both ways along the wall surface, using the two in-plane perpendiculars
        /// of the hit normal.
        /// </summary>
        private void EmitHitParticles(Vector3 hitPosition, Vector3 hitDirection, Vector3 hitNormal)
        {
            Vector3 zAxis = Vector3.forward;
            Vector3 leftDirection = Vector3.Cross(hitNormal, zAxis);
            EmitSide(hitPosition, hitDirection, hitNormal, leftDirection);

            Vector3 rightDirection = Vector3.Cross(zAxis, hitNormal);
            EmitSide(hitPosition, hitDirection, hitNormal, rightDirection);
        }

        /// <summary>
        /// sinus is the dot of the reversed dash direction with this side. It sets the particle
        /// count and speed for that side of the impact.
        /// </summary>
        private void EmitSide(Vector3 hitPosition, Vector3 hitDirection, Vector3 hitNormal, Vector3 sideDirection)
        {
            // Scales particle size and life by the last dash length: 1.4 units gives 1, clamped to
            // 0.5–1.2.
            float distanceScale = Mathf.Clamp(m_lastJumpDistance / 1.4f, 0.5f, 1.2f);
            float sinus = Vector3.Dot(-hitDirection, sideDirection);
            float radiousEmit = m_defaultRadius * 0.1f;
            // A side facing back along the approach gets more particles but zero speed, and the
            // other side gets one moving particle. For example, sinus 0.5 gives (int)2.5 = 2 still
            // particles, and sinus -0.5 gives 1 particle at speed 0.9.
            int numParticles = (int)Mathf.Lerp(1f, 4f, Mathf.Max(sinus, 0f));
            float speed = Mathf.Max(-sinus, 0f) * 1.8f;
            for (int i = 0; i < numParticles; i ++)
            {
                // Tilts each particle off the wall by |sinus| times a random 0.3–0.8 of the
                // normal.
                Vector3 eachDirection = sideDirection + hitNormal * Mathf.Abs(sinus) * Random.Range(0.3f, 0.8f);
                eachDirection.Normalize();
                Vector3 eachOffset = eachDirection * Random.Range(0.6f, 1.2f) * speed;

                Transform circle = GetCircle();
                circle.GetComponent<Renderer>().material.color = StyleManager.currentPalette.enemy;
                circle.gameObject.SetActive(true);
                circle.localScale = Vector3.zero;
                circle.transform.position = hitPosition + eachDirection * Random.Range(0f, radiousEmit);
                float duration = Random.Range(0.26f, 0.38f) * distanceScale;
                ActionList scaleInterpolation = new ActionList();
                Vector3 maxScale = Vector3.one * Random.Range(0.04f, 0.08f) * distanceScale;
                // Grows over 40% and shrinks over 60% of a 0.26–0.38 s life (scaled), then
                // deactivates, moving by eachOffset in parallel.
                scaleInterpolation.Add(new ScaleInterpolation(circle.transform, Vector3.zero, maxScale, duration * 0.4f, Ease.OutQuad));
                scaleInterpolation.Add(new ScaleInterpolation(circle.transform, maxScale, Vector3.zero, duration * 0.6f, Ease.OutQuad));
                scaleInterpolation.Add(new ActivateGameObject(circle.gameObject, false));
                ActionParallelList finalInterpolation = new ActionParallelList();
                finalInterpolation.Add(new PositionInterpolationRelative(circle.transform, eachOffset, duration, Ease.Explosion));
                finalInterpolation.Add(scaleInterpolation);
                finalInterpolation.Execute();
            }
        }

        /// <summary>
        /// Larger burst for the final hit. It fans Random.Range(8, 13), so 8 to 12, particles from
        /// the left to the right direction, both tilted 0.3–0.5 toward the normal.
        /// </summary>
        private void EmitFinalHitParticles(Vector3 hitPosition, Vector3 hitDirection, Vector3 hitNormal)
        {
            Vector3 zAxis = Vector3.forward;
            Vector3 leftDirection = Vector3.Cross(hitNormal, zAxis) + hitNormal * Random.Range(0.3f, 0.5f);
            leftDirection.Normalize();
            Vector3 rightDirection = Vector3.Cross(zAxis, hitNormal) + hitNormal * Random.Range(0.3f, 0.5f);
            rightDirection.Normalize();
            float distanceScale = 1.8f;
            float radiousEmit = m_defaultRadius * 0.2f;
            int numParticles = Random.Range(8, 13);

            Vector3 last = leftDirection;
            for (int i = 0; i < numParticles; i ++)
            {
                // t = (i + 1) / n, so the first particle is already one step from the left edge
                // and the last lies exactly on the right edge.
                Vector3 eachDirection = Vector3.Lerp(leftDirection, rightDirection, (float)(i + 1) / (float)numParticles);
                eachDirection.Normalize();
                // Picks a random point between the previous and current fan directions, so spacing
                // jitters while the fan order is kept.
                Vector3 average = Vector3.Lerp(last, eachDirection, Random.Range(0.2f, 0.8f));
                average.Normalize();
                last = eachDirection;

                float speed = Random.Range(0.4f, 2.5f);
                Vector3 eachOffset = average * speed;

                Transform circle = GetCircle();
                circle.GetComponent<Renderer>().material.color = StyleManager.currentPalette.enemy;
                circle.gameObject.SetActive(true);
                circle.localScale = Vector3.zero;
                circle.transform.position = hitPosition + average * Random.Range(0f, radiousEmit);
                float duration = Random.Range(0.3f, 0.8f) * distanceScale;
                ActionList scaleInterpolation = new ActionList();
                Vector3 maxScale = Vector3.one * Random.Range(0.04f, 0.08f) * distanceScale;
                // Scale in over 15%, hold for 20%, shrink over 120% of the duration. The circle
                // stays visible for 1.55 times its move time.
                scaleInterpolation.Add(new ScaleInterpolation(circle.transform, Vector3.zero, maxScale, duration * 0.15f, Ease.OutQuad));
                scaleInterpolation.Add(new WaitAction(duration * 0.2f));
                scaleInterpolation.Add(new ScaleInterpolation(circle.transform, maxScale, Vector3.zero, duration * 1.2f, Ease.OutQuad));
                scaleInterpolation.Add(new ActivateGameObject(circle.gameObject, false));
                ActionParallelList finalInterpolation = new ActionParallelList();
                finalInterpolation.Add(new PositionInterpolationRelative(circle.transform, eachOffset, duration, Ease.Explosion));
                finalInterpolation.Add(scaleInterpolation);
                finalInterpolation.Execute();
            }
        }

        /// <summary>
        /// Inner radius of shield i for a given gap. With spacing 0.03, shield 0 gives 0.25 + 0.03
        /// = 0.28 and shield 1 gives 0.25 + 0.05 + 0.03 = 0.33.
        /// </summary>
        private float GetShieldInRadius(int shieldIndex, float shieldSpacing)
        {
            return m_circle.headRadiousOut + (m_outterShieldsThickness + shieldSpacing) * shieldIndex + shieldSpacing;
        }

        /// <summary>
        /// The modulo runs before the read, so the index is always in range. After returning index
        /// 19 the counter holds 20, and the next call wraps to 0.
        /// </summary>
        private Transform GetCircle()
        {
            m_currentCircle %= m_speedCircles.Length;
            return m_speedCircles[m_currentCircle ++];
        }

        /// <summary>
        /// Replaces the base appear sound with a no-op action.
        /// </summary>
        protected override Action GetAppearSoundAction()
        {
            return Action.dummy;
        }

        public override bool OnSpawn(float spawnedWithDelay)
        {
            return base.OnSpawn(spawnedWithDelay);
        }

        /// <summary>
        /// Driven from outside rather than by a Unity message. BasicUpdate runs every frame once
        /// initialized. While enemies are hiding, the state logic and m_stateAccumTime both pause.
        /// </summary>
        public void DoUpdate()
        {
            if (!initialized)
                return;
            BasicUpdate();

            if (EnemyManager.HideAllAction.s_areEnemiesHiding)
                return;
            switch (m_state)
            {
                // Runs for one update: turns physics on, resets the tail, seeds m_lastPosition,
                // then picks the long introduction or the short appear animation.
                case State.Init:
                    GetComponent<Rigidbody>().isKinematic = false;
                    m_circle.tailRefenrece.Reset();
                    m_lastPosition = transform.position;
                    if (m_enemyManager.IsFirstTimeWePlayThisStage())
                    {
                        DoIntroductionAnimation();
                    } else
                    {
                        DoAppearAnimation();
                    }
                    m_state = State.Appearing;
                    break;

                case State.Appearing:
                    // Seeking starts only after the appear or introduction sequence on
                    // m_actionAnimation has finished.
                    if (!m_actionAnimation.isActive)
                        SetState(State.Seeking);
                    break;

                case State.Seeking:
                    UpdateShieldsAndEmitter();
                    ProcessSeeking();
                    break;

                case State.PreparingAttack:
                    UpdateShieldsAndEmitter();
                    PrepareAttack();
                    break;

                case State.Attacking:
                    UpdateShieldsAndEmitter();
                    // When the queued dash finishes, control returns to PrepareAttack.
                    if (!m_attackAction.isActive)
                        SetState(State.PreparingAttack);
                    break;

                case State.Dying:
                    // Waits for the death animation queued by TriggerLoseHitPoint before returning
                    // to the pool.
                    if (!m_actionAnimation.isActive)
                    {
                        Remove();
                    }
                    break;
            }
            m_stateAccumTime += Time.deltaTime;
        }

        /// <summary>
        /// Body scales from 0 to 1 over 0.5 s, then the shields open in parallel. Each shield's
        /// space goes from 2 PI to its target over 0.2 s, and it turns from facing down to facing
        /// left, starting 0.2 s per index later. With two shields the sequence lasts 0.9 s.
        /// </summary>
        private void DoAppearAnimation()
        {
            m_actionAnimation.Stop();
            m_actionAnimation.Clear();
            m_actionAnimation.Add(new ScaleInterpolation(m_circle.transform, Vector3.zero, Vector3.one, 0.5f, Ease.OutBack));

            ActionParallelList parallelList = new ActionParallelList();
            for (int i = 0; i < m_outterShields.Length; i++)
            {
                m_outterShields[i].space = Mathf.PI * 2f;
                m_outterShields[i].inRadius = GetShieldInRadius(i, m_maxOutterShieldsSpacing);
                m_outterShields[i].outRadius = m_outterShields[i].inRadius + m_outterShieldsThickness;

                var circle = m_outterShields[i];
                float targetSpace = Mathf.Lerp(Mathf.PI, Mathf.PI * 0.8f, (float)i / (float)m_outterShields.Length);
                parallelList.AddWithDelay(
                    new Circle.SpaceInterpolation(
                        circle,
                        Mathf.PI * 2f,
                        targetSpace,
                        0.2f,
                        Ease.OutSin),
                    i * 0.2f);

                var initRot = Quaternion.LookRotation(Vector3.forward, -Vector3.up);
                var finalRot = Quaternion.LookRotation(Vector3.forward, -Vector3.right);
                parallelList.AddWithDelay(new RotationInterpolation(circle.transform, initRot, finalRot, 0.2f, Ease.OutSin), i * 0.2f);
            }
            m_actionAnimation.Add(parallelList);
            m_actionAnimation.Execute();
        }

        /// <summary>
        /// Slower first-play version. The body is zeroed first so it stays invisible during the 1 s
        /// wait. It then grows over 1 s, the shields open over 0.6 s with the same stagger, music
        /// resumes, and a 0.7 s pause follows: 3.5 s in total.
        /// </summary>
        private void DoIntroductionAnimation()
        {
            m_actionAnimation.Stop();
            m_actionAnimation.Clear();
            m_circle.transform.localScale = Vector3.zero;
            m_actionAnimation.Add(new WaitAction(1f));
            m_actionAnimation.Add(new ScaleInterpolation(m_circle.transform, Vector3.zero, Vector3.one, 1f, Ease.OutBack));

            ActionParallelList parallelList = new ActionParallelList();
            for (int i = 0; i < m_outterShields.Length; i ++)
            {
                m_outterShields[i].space = Mathf.PI * 2f;
                m_outterShields[i].inRadius = GetShieldInRadius(i, m_maxOutterShieldsSpacing);
                m_outterShields[i].outRadius = m_outterShields[i].inRadius + m_outterShieldsThickness;

                var circle = m_outterShields[i];
                float targetSpace = Mathf.Lerp(Mathf.PI, Mathf.PI * 0.8f, (float)i / (float)m_outterShields.Length);
                parallelList.AddWithDelay(
                    new Circle.SpaceInterpolation(
                        circle,
                        Mathf.PI * 2f,
                        targetSpace,
                        0.6f,
                        Ease.OutSin),
                    i * 0.2f);

                var initRot = Quaternion.LookRotation(Vector3.forward, -Vector3.up);
                var finalRot = Quaternion.LookRotation(Vector3.forward, -Vector3.right);
                parallelList.AddWithDelay(new RotationInterpolation(circle.transform, initRot, finalRot, 0.6f, Ease.OutSin), i * 0.2f);
            }
            m_actionAnimation.Add(parallelList);
            m_actionAnimation.Add(new MusicManager.ResumeMusicAction());
            m_actionAnimation.Add(new WaitAction(0.7f));
            m_actionAnimation.Execute();
        }

        /// <summary>
        /// Every state change restarts m_stateAccumTime. Entering Seeking also clears the dash
        /// combo and the count that gates strong dashes.
        /// </summary>
        private void SetState(State state)
        {
            m_state = state;
            switch (m_state)
            {
                case State.Init:
                    break;
                case State.Appearing:
                    break;
                case State.Seeking:
                    targetRadiousTimer = 0f;
                    dashCombo = 0;
                    m_attackCounter = 0;
                    break;
                case State.PreparingAttack:
                    break;
                case State.Attacking:
                    break;
                case State.Dying:
                    break;
            }
            m_stateAccumTime = 0f;
        }

        /// <summary>
        /// Stops the body, then sphere-casts toward the target while ignoring players and enemies.
        /// The dash goes to the first other surface in that direction, over dashTime.
        /// </summary>
        private void PrepareAttack()
        {
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            if (CanISeePlayer())
            {
                RaycastHit hit = new RaycastHit();
                Vector3 dir = m_currentTarget.transform.position - transform.position;
                dir.Normalize();
                Physics.SphereCast(transform.position, 0.1f, dir, out hit, Mathf.Infinity, ~(m_playerLayer | m_enemyLayer));

                m_dashMovement.Set(hit.point, dashTime, Ease.Explosion);

                // The fourth prepared dash of a combo (dashCombo 3) adds a scale interpolation
                // after the movement.
                if (dashCombo == 3)
                {
                    ActionList extraBoost = new ActionList();
                    extraBoost.Add(m_dashMovement);
                    extraBoost.Add(new ScaleInterpolation(transform, 2f, 0.2f, Ease.Explosion));
                    m_attackAction.SetAction(extraBoost);
                } else
                {
                    m_attackAction.SetAction(m_dashMovement);
                }
                // The multiplication compounds, so each prepared dash scales the wrapper's current
                // delay by 0.9 again.
                m_attackAction.delayTime *= attackWaitTimeFactor;
                m_attackAction.Execute();
                dashCombo ++;
                SetState(State.Attacking);
            } else
            {
                // Without a clear line to the target, control falls back to Seeking, which resets
                // the combo.
                SetState(State.Seeking);
            }
        }

        /// <summary>
        /// Picks the closest living player when the target is missing or dead. It queues nothing
        /// while an animation or an earlier attack is still running.
        /// </summary>
        private void ProcessSeeking()
        {
            if (m_currentTarget == null || !m_currentTarget.IsAlive())
            {
                m_currentTarget = FindClosestPlayer();
            }

            if (m_actionAnimation.isActive || m_attackAction.isActive || m_currentTarget == null)
            {
                return;
            }


            bool strongAttack = false;
            Vector3 dir = m_currentTarget.transform.position - transform.position;
            dir.Normalize();
            // When the player lies within about 60 degrees of the last dash, or the boss is within
            // 1 unit of where that dash began, the boss skims along the last wall instead. For a
            // normal of (0,1,0), the cross product is (-1,0,0), flipped to (1,0,0) after a
            // rightward dash, then (1,0.5,0) normalized to (0.894,0.447,0).
            if (Vector3.Dot(dir, m_lastJumpDirection) > 0.5f || (transform.position - m_lastJumpOrigin).sqrMagnitude < 1f)
            {
                dir = Vector3.Cross(Vector3.forward, m_lastJumpNormal);
                if (Vector3.Dot(dir, m_lastJumpDirection) < 0f)
                {
                    dir = -dir;
                }
                dir += m_lastJumpNormal * 0.5f;
                dir.Normalize();
            } else
            {
                RaycastHit hit = new RaycastHit();
                // Casts the body's own radius toward the player, ignoring enemies, to see what the
                // dash would hit first.
                if (Physics.SphereCast(transform.position, m_defaultRadius, dir, out hit, Mathf.Infinity, ~m_enemyLayer))
                {
                    if (hit.collider.CompareTag(Platform.platformTag))
                    {
                        var platform = hit.collider.gameObject.GetComponent<Platform>();
                        Transform trans = platform.transform;
                        // The platform's ends lie half its x scale along its right axis. The dash
                        // aims two collider radii beyond the nearer end to clear the edge.
                        Vector3 left = trans.position + trans.right * trans.localScale.x / 2f;
                        Vector3 right = trans.position - trans.right * trans.localScale.x / 2f;

                        var col = GetComponent<SphereCollider>();
                        float radi = col.radius;

                        if ((hit.point - left).sqrMagnitude < (hit.point - right).sqrMagnitude)
                        {
                            Vector3 reBouncyTarget = left + trans.right * radi * 2f;
                            dir = reBouncyTarget - transform.position;
                        } else
                        {
                            Vector3 reBouncyTarget = right - trans.right * radi * 2f;
                            dir = reBouncyTarget - transform.position;
                        }
                    } else if (hit.collider.CompareTag(PlayerStats.playerTag) && m_attackCounter > 7)
                    {
                        strongAttack = true;
                    }
                }
            }

            // Discards the previous wait/dash/wait sequence before building the new one.
            m_attackAction.Clear();
            if (strongAttack)
            {
                // The strong dash widens the collider to 1.5 × 0.25 = 0.375. DashToDirection reads
                // this radius for its cast and stop point, and TriggerLoseHitPoint restores it.
                float radiusReduction = m_defaultRadius * 1.5f;
                GetComponent<SphereCollider>().radius = radiusReduction;
                m_attackCounter = 0;
            } else
            {
                GetComponent<SphereCollider>().radius = m_defaultRadius;
            }
            // Fewer hit points give shorter pauses. At 3 hit points waitTime is 0.55 s, split as
            // 0.44 s before the dash and 0.11 s after.
            float waitTime = 0.25f + 0.1f * m_currentHitPoints;
            m_attackAction.Add(new WaitAction(waitTime * 0.8f));
            m_attackAction.Add(DashToDirection(dir, strongAttack));
            if (strongAttack)
            {
                // Each strong dash ends with the boss itself losing a hit point.
                m_attackAction.Add(new TriggerLoseHitPointAction(this, m_currentTarget, dir));
            }
            m_attackAction.Add(new WaitAction(waitTime * 0.2f));
            m_attackAction.Execute();
            m_attackCounter ++;
        }

        /// <summary>
        /// Builds one dash as a parallel list and updates the last-jump data that steering and
        /// particles read later.
        /// </summary>
        private Action DashToDirection(Vector3 direction, bool isStrong)
        {
            direction = new Vector3(direction.x, direction.y, 0f);
            direction.Normalize();

            ActionParallelList dashMove = new ActionParallelList();
            float radious = GetComponent<SphereCollider>().radius;
            RaycastHit hit = new RaycastHit();

            // Casts 1.1 radii wide from half a radius behind, against walls and platforms only. If
            // nothing is found, it casts toward the world origin, then ray-casts from one unit
            // along that way. If every cast misses, hit keeps its default zero values.
            if (Physics.SphereCast(transform.position - direction * radious * 0.5f, radious * 1.1f, direction, out hit, Mathf.Infinity, m_wallLayer | m_platformLayer))
            {
            } else
            {
                Vector3 insideDir = -transform.position.normalized;
                if (Physics.SphereCast(transform.position + insideDir * radious * 0.5f, radious * 1.1f, insideDir, out hit, Mathf.Infinity, m_wallLayer | m_platformLayer))
                {
                } else
                {
                    Physics.Raycast(transform.position + insideDir, insideDir, out hit, Mathf.Infinity, m_wallLayer | m_platformLayer);
                }
            }

            // Time grows with distance and hit points: 0.06 s per unit at 3 hit points, so 0.3 s
            // for a 5-unit dash, and 0.04 s per unit at 1 hit point.
            float jumpTime = (0.03f + 0.01f * m_currentHitPoints) * hit.distance;

            m_lastJumpDirection = direction;
            m_lastJumpOrigin = transform.position;
            m_lastJumpNormal = hit.normal;
            // Backs the stop point off the wall by the radius, along the mean of the reversed
            // direction and the normal. In a head-on hit these match, so the centre stops one
            // radius short.
            Vector3 targetPoint = hit.point + Vector3.Lerp(-direction, hit.normal, 0.5f) * radious;
            Vector3 posRotateDirection = (targetPoint - transform.position).normalized;
            m_lastJumpDistance = Vector3.Distance(transform.position, targetPoint);
            // Only a strong dash taken at one hit point or less is final.
            bool finalHit = m_currentHitPoints <= 1 && isStrong;

            m_callEmitParticles.hitNormal = m_lastJumpNormal;
            m_callEmitParticles.hitPosition = hit.point;
            m_callEmitParticles.hitDirection = posRotateDirection;
            m_callEmitParticles.finalHit = finalHit;

            // InSin accelerates toward the wall, so contact comes at full speed.
            m_dashMovement.Set(targetPoint, jumpTime, Ease.InSin);
            dashMove.Add(m_dashMovement);
            dashMove.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.DasherDash, gameObject));

            // Shake starts at 95% of the dash time and particles at 99.9%, just before arrival.
            dashMove.AddWithDelay(new ShakeCameraAction(0.2f, 8f, 0.08f), jumpTime * 0.95f);
            dashMove.AddWithDelay(new ScenarioArea.ShakeRotationCameraByHit(hit.point, 0.2f, 24f, 1.2f), jumpTime * 0.95f);
            dashMove.AddWithDelay(m_callEmitParticles, jumpTime * 0.999f);

            // Every dash except the final strong one bounces. Two AddVelocityAction steps of the
            // reflected direction times 5 are scheduled at arrival. The impact sound and chunk
            // push come 0.05 s earlier.
            if (!isStrong || m_currentHitPoints > 1)
            {
                float secondJumpTime = 5f;
                //small bounce
                Vector3 nextBounce = Vector3.Reflect(direction, hit.normal).normalized;

                dashMove.AddWithDelay(new AddVelocityAction(GetComponent<Rigidbody>(), nextBounce * secondJumpTime), jumpTime);
                dashMove.AddWithDelay(new AddVelocityAction(GetComponent<Rigidbody>(), nextBounce * secondJumpTime), jumpTime);

                ActionParallelList impactList = new ActionParallelList();
                impactList.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.DasherHitWall, gameObject));
                impactList.Add(new PlayerChunkExplosionReaction(hit.point, 1.6f, m_defaultRadius * 6f));
                dashMove.AddWithDelay(impactList, jumpTime - 0.05f);
            }

            // A strong dash adds a bigger chunk reaction 0.05 s before arrival, bracketed by
            // SetMinTimeAction and FinishMinTimeAction. The final hit uses strength 8, radius 4.5
            // and a player push of 16, with the finish after 0.2 s. Other strong dashes use
            // strength 6 and radius 3.5, with the finish after 0.1 s.
            if (isStrong)
            {
                ActionParallelList minChunkAction = new ActionParallelList();
                minChunkAction.Add(new SetMinTimeAction(this, 0.05f));

                if (finalHit)
                {
                    minChunkAction.Add(new PlayerChunkExplosionReaction(hit.point, 8f, m_defaultRadius * 18f));
                    minChunkAction.Add(new PushAwayPlayers(PlayerManager.main, hit.point, 16f, m_defaultRadius * 18f));
                    minChunkAction.AddWithDelay(new FinishMinTimeAction(this), 0.2f);
                } else
                {
                    minChunkAction.Add(new PlayerChunkExplosionReaction(hit.point, 6f, m_defaultRadius * 14f));
                    minChunkAction.AddWithDelay(new FinishMinTimeAction(this), 0.1f);
                }

                dashMove.AddWithDelay(new ExecuteAction(minChunkAction), jumpTime - 0.05f);
            }

            return dashMove;
        }

        /// <summary>
        /// For unit vectors, returns the signed sine of the turn from current to target, taken as
        /// the z of their cross product. Near-parallel vectors give 0, and near-opposite ones give
        /// 1 to force a turn. Right to up, for example, gives 1.
        /// </summary>
        private float GetRotDir(Vector3 currentDir, Vector3 targetDir)
        {
            Vector3 cross = Vector3.Cross(currentDir, targetDir);
            float res = Vector3.Dot(cross, Vector3.forward);
            if (Mathf.Abs(res) > 0.1f)
            {
                return res;
            }
            if (Vector3.Dot(currentDir, targetDir) < 0f)
            {
                //differentvector, point back
                return 1f;
            }
            return 0f;
        }

        /// <summary>
        /// Casts a thin sphere (0.1) from just ahead of the boss, ignoring enemies. It is true only
        /// when the first thing hit carries the player tag. m_currentTarget must not be null.
        /// </summary>
        private bool CanISeePlayer()
        {
            RaycastHit hit = new RaycastHit();
            Vector3 dir = m_currentTarget.transform.position - transform.position;
            dir.Normalize();
            if (
                Physics.SphereCast(
                    transform.position + dir * 0.1f,
                    0.1f,
                    dir,
                    out hit,
                    Mathf.Infinity,
                    ~m_enemyLayer))
            {
                return hit.collider.CompareTag(PlayerStats.playerTag);
            }
            return false;
        }

        /// <summary>
        /// Stops and clears m_actionAnimation first, so any running animation is cut short by the
        /// damage or death sequence.
        /// </summary>
        private void TriggerLoseHitPoint(PlayerStats playerKiller, Vector3 dashDirection)
        {
            ActionParallelList dieList = new ActionParallelList();
            m_actionAnimation.Stop();
            m_actionAnimation.Clear();

            if (m_currentHitPoints <= 1)
            {
                // Reflects the dash off the last wall. The chunk explosion origin sits one unit
                // opposite that bounce direction from the body.
                Vector3 finalDashDirection = Vector3.Reflect(dashDirection, m_lastJumpNormal).normalized;
                ChunksExplodeOriginAction exploAction = new ChunksExplodeOriginAction(m_circleDieSplitter, transform.position - finalDashDirection, 8f);
                ActionParallelList fullDieActions = new ActionParallelList();
                fullDieActions.Add(m_circleDieSplitter.GenerateScaleInterpolation(new Vector3(0.1f, 0.1f, 1f), 0.5f, 0.7f, 1f, 1.5f, Ease.InCubic));
                fullDieActions.Add(exploAction);

                ActionList everything = new ActionList();
                everything.Add(new ActivateGameObject(m_circleDieSplitter.parent, true));
                everything.Add(fullDieActions);
                everything.Add(new ActivateGameObject(m_circleDieSplitter.parent, false));

                // Hides the body, then shows the death chunks, shrinks and scatters them, and
                // hides them again, in that order.
                m_actionAnimation.Add(new ActivateGameObject(m_circle.gameObject, false));
                m_actionAnimation.Add(everything);

                m_actionAnimation.Execute();

                m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.DasherDie, gameObject);
                // The base Die is called directly because this class's Die override does not kill.
                base.Die(playerKiller, -1, DieCause.Unknown);
                onBeaten.Dispatch();
                // Dying hands removal to DoUpdate, which calls Remove once this sequence finishes.
                m_state = State.Dying;
            } else
            {
                // The shield dropped is at index m_currentHitPoints - (m_maxHitPoints - 1). With
                // max 3, losing the hit at 3 points drops shield 1 and at 2 points drops shield 0,
                // so the outermost one goes first and matches the count used in
                // UpdateShieldsAndEmitter.
                // In red mode (max 4) the two shields are gone by then, so the hit at 2 points has
                // no shield to drop.
                int shieldIndex = m_currentHitPoints - (m_maxHitPoints - 1);
                if (shieldIndex >= 0)
                {
                    Circle outterShield = m_outterShields[shieldIndex];
                    outterShield.transform.parent = null;
                    TriangleSplitter shieldSplitter = m_outterShieldSplitters[shieldIndex];

                    // Shield chunks gather toward a point one unit ahead along the dash while
                    // shrinking.
                    ChunksImplodeAction splitAction = new ChunksImplodeAction(shieldSplitter, transform.position + dashDirection, 20f, 30f);
                    ActionParallelList shieldAllActions = new ActionParallelList();
                    shieldAllActions.Add(splitAction);
                    shieldAllActions.Add(shieldSplitter.GenerateScaleInterpolation(new Vector3(0.1f, 0.1f, 1f), 0.1f, 0.2f, 0.4f, 0.6f, Ease.InCubic));

                    ActionList everything = new ActionList();
                    everything.Add(new ActivateGameObject(shieldSplitter.parent, true));
                    // The intact ring's renderer is turned off while its chunk copy animates.
                    // Reset turns it back on.
                    everything.Add(new ActivateRenderer(outterShield.GetComponent<Renderer>(), false));
                    everything.Add(shieldAllActions);
                    everything.Add(new ActivateGameObject(shieldSplitter.parent, false));

                    m_actionAnimation.Add(everything);
                }

                m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.DasherDamage, gameObject);
                Hit(0.32f, playerKiller, DieCause.Unknown);
                m_currentHitPoints--;
                // Drops the enlarged strong-dash radius back to the default.
                GetComponent<SphereCollider>().radius = m_defaultRadius;

                // The same m_explosionEffect instance is reused on every hit, after the shapes are
                // re-armed.
                ShuffleExplosionAction();
                dieList.Add(m_explosionEffect);
                dieList.Execute();

                m_actionAnimation.Execute();
            }
        }

        /// <summary>
        /// Wraps the base hide action in a parallel list without adding anything else.
        /// </summary>
        protected override Action SetupHideAction()
        {
            var actionList = new ActionParallelList();
            actionList.Add(base.SetupHideAction());
            return actionList;
        }

        /// <summary>
        /// Does not call base, so player attacks never kill the boss. An attacking player is only
        /// bounced away. player must not be null.
        /// </summary>
        public override void Die(PlayerStats player, int attackID, DieCause dieCause)
        {
            //ignore players normal process of dying
            if (player.c_attackCircle.IsAttacking())
            {
                player.c_attackCircle.Repel(transform.position, 1f, 0.4f);
            }
        }

        /// <summary>
        /// Contacts during Init and Appearing are ignored. Touching a player who is not attacking
        /// hurts that player.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            if (m_state == State.Init || m_state == State.Appearing)
                return;

            if (collision.collider.CompareTag(PlayerStats.playerTag))
            {
                PlayerStats player = collision.collider.GetComponent(typeof(PlayerStats)) as PlayerStats;
                if (!player.c_attackCircle.IsAttacking())
                {
                    player.Hit(PlayerStats.KillCause.Enemy);
                }
            }
            
            bool isWall = collision.collider.CompareTag(Wall.wallTag);
            bool isPlatform = collision.collider.CompareTag(Platform.platformTag);
            if (isWall || isPlatform)
            {
                // Collision particles spawn 0.05 units off the first contact, along its normal, in
                // the colour of the surface hit.
                if (collision.contacts.Length > 0)
                {
                    CollisionParticles particles = InstancePoolManager<CollisionParticles>.Get().GetInstance();
                    particles.Setup(collision.contacts[0].point + collision.contacts[0].normal * 0.05f, collision.contacts[0].normal, Game.Get().GetScenarioArea().GetScenarioElementColor(collision.collider));
                }

                if (isPlatform)
                {
                    // A hit platform gets 3 units per second added to its velocity, pointing from
                    // the boss to the platform's centre.
                    Vector3 dir = collision.collider.transform.position - transform.position;
                    collision.collider.GetComponent<Rigidbody>().velocity += dir.normalized * 3f;
                }
            }
        }

        /// <summary>
        /// m_circle stays null until Init creates it, hence the check.
        /// </summary>
        public override void SetColor(Color color)
        {
            base.SetColor(color);
            if (m_circle != null)
            {
                m_circle.color = color;
            }
        }

        /// <summary>
        /// Stops any running animation and returns the boss to its pool. Reset restores it before
        /// it is used again.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            m_actionAnimation.Stop();
            InstancePoolManager<DasherBoss>.Get().AddInstanceToPool(this);
        }
        /// <summary>
        /// Set to 3 or 4 by Reset, while the shield and explosion arrays keep the sizes Init gave
        /// them.
        /// </summary>
        private int m_maxHitPoints;
        private int m_currentHitPoints;

        private PlayerStats m_currentTarget;
        private float m_dynamicTargettingTimer = 0f;
        private Vector3 m_lastPosition = Vector3.zero;
        private Vector3[] m_intertiaDirection;
        /// <summary>
        /// Base size for the collider, the body's head radius, particle spread and impact radii.
        /// </summary>
        private float m_defaultRadius = 0.25f;
        private float m_stateAccumTime = 0f;
        public float targetRadiousTimer = 0f;
        
        public float acceleration = 35f;

        public float angularAcceleration = 200f;

        public float angularAccelerationAvoidance = 500f;

        public float repellingForce = 50f;

        public float targetRadiousSqrt = 0.5f;

        public float targetTime = 0.3f;

        /// <summary>
        /// Counts dashes prepared by PrepareAttack since Seeking was last entered. A value of 3
        /// adds the extra scale step.
        /// </summary>
        int dashCombo = 0;
        public float dashTime = 0.32f;

        /// <summary>
        /// Compounding factor applied to m_attackAction's delay in PrepareAttack.
        /// </summary>
        private float attackWaitTimeFactor = 0.9f;

        /// <summary>
        /// Holds the current wait/dash/wait sequence. While it is active, ProcessSeeking queues
        /// nothing new.
        /// </summary>
        private DelayedAction m_attackAction;
        /// <summary>
        /// The dash interpolation shared by ProcessSeeking and PrepareAttack. The trail emitter
        /// reads its end point and active flag.
        /// </summary>
        private PositionInterpolation m_dashMovement;
        private CallEmitHitParticlesAction m_callEmitParticles;
        public CircleElastic m_circle;
        public Circle m_circleDie;
        private TriangleSplitter m_circleDieSplitter;
        private int numExplosionContours;
        private CircleContour[] m_circleContourIn;
        private CircleContour[] m_circleContourOut;
        private QuadrilateralContour[] m_squareContourIn;
        private QuadrilateralContour[] m_squareContourOut;
        private Shape[] m_circleToSquare;
        private ActionParallelList m_explosionEffect;
        private int m_wallLayer;
        private int m_platformLayer;
        private int m_enemyLayer;
        private int m_playerLayer;
        /// <summary>
        /// Dashes queued since Seeking was entered or since the last strong dash. Above 7, a direct
        /// line to the player makes the next dash strong.
        /// </summary>
        private int m_attackCounter;

        private Circle[] m_outterShields;
        private TriangleSplitter[] m_outterShieldSplitters;
        /// <summary>
        /// Shield ring thickness. Spacing runs between min and max as speed changes, and each ring
        /// sits one thickness plus one spacing beyond the previous.
        /// </summary>
        private float m_outterShieldsThickness = 0.02f;
        private float m_minOutterShieldsSpacing = 0.008f;
        private float m_maxOutterShieldsSpacing = 0.03f;
        /// <summary>
        /// Written by DashToDirection. ProcessSeeking reads these to steer along the last wall, and
        /// EmitSide reads the distance to size particles.
        /// </summary>
        private Vector3 m_lastJumpDirection;
        private Vector3 m_lastJumpOrigin;
        private Vector3 m_lastJumpNormal;
        private float m_lastJumpDistance;

        public float emitCircleSafeRadius = 0.8f;

        private Transform[] m_speedCircles;
        private int m_currentCircle = 0;
        /// <summary>
        /// Trail circles per second while dashing fast, so one every 0.05 s at most.
        /// </summary>
        private float emitRate = 20f;
        public float velocityFactor = 16f;
        private float m_nextEmitTime = 0f;
        public float particlesDrag = 1.4f;

        enum State
        {
            Init,
            Appearing,
            Seeking,
            PreparingAttack,
            Attacking,
            Weak,
            Dying
        }

        private State m_state;

        /// <summary>
        /// Shared sequence for appear, introduction, damage and death. Each user stops and clears
        /// it before adding its own steps.
        /// </summary>
        private ActionList m_actionAnimation = new ActionList();
    }
}
