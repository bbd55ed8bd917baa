/*
 * Draws and drives a player's melee attack: a ring mesh that grows around the player, a hitbox
 * that kills, pushes or repels whatever it touches, and the cooldown and recover cues that follow.
 * Init must run first; it builds the interpolations, the recover cue, the secondary circle and the
 * mesh that the other methods then reuse. Each frame, Update reads the attack input and counts
 * down the cooldown and the optional attack delay, then calls TriggerAttack. TriggerAttack starts
 * the scale and radius interpolations, and Update copies their values into the ring vertices until
 * they finish. OnTriggerEnter acts on collisions only while m_attacking is true, so Update's
 * collider toggling and its attacking flag decide when hits count.
 */
using UnityEngine;
using lemon;
using lemon.flat;
using Rewired;


namespace flatHeroes
{
    /// <summary>
    /// Expects a MeshFilter, a Renderer and a Collider on the same GameObject and a PlayerStats on
    /// the parent, since Init and the other methods fetch them with GetComponent without null
    /// checks.
    /// </summary>
    public class AttackCircle : MonoBehaviour
    {

        /// <summary>
        /// Ring resolution: UpdateVertices emits four vertices per segment and InitMesh two
        /// triangles per segment.
        /// </summary>
        private int numSegments = 36;

        private Mesh m_mesh;
        public float outsideRadius;
        public float insideRadius;
        /// <summary>
        /// Must be nonzero and no larger than numSegments, because dashCounter = numSegments /
        /// numDashes is used as a modulo divisor in UpdateVertices.
        /// </summary>
        public int numDashes = 6;
        /// <summary>
        /// Fraction of the full turn left empty as gaps between dashes when the ring is drawn
        /// discontinued; 0 to 1.
        /// </summary>
        public float percentageSpace = 0.45f;


        /// <summary>
        /// While true, the attack does not end after the scale interpolation stops, so the hitbox
        /// stays active.
        /// </summary>
        public bool holdAttack;
        /// <summary>
        /// Reset by TriggerAttack and incremented for each killed player, Enemy or SubEnemy during
        /// the current attack.
        /// </summary>
        public int enemiesKilledDuringLastAttack;

        private PlayerStats m_owner;
        private PlayerController m_playerController;



        public float growTime = 0.1f;
        public float recoverTime = 0.2f;
        public float growLimit = 3.5f;
        public float expansionFactor = 2.6f;
        public float delayFactor = 0.4f;
        private Ease explosionInterpolation = Ease.Explosion;
        private Ease explosionInInterpolation = Ease.Explosion;




        private bool m_frozen;
        private bool m_attacking;
        /// <summary>
        /// When set, the next attack end uses a zero cooldown instead of cooldown; kills and
        /// ResetAttack set it, Update clears it.
        /// </summary>
        private bool m_resetAttack;
        public float timeAttacking;
        public float cooldown = 0.8f;
        private float m_coolDownTimer;
        /// <summary>
        /// False from TriggerAttack until the cooldown runs out with the button released; that
        /// moment plays m_recoverAction once.
        /// </summary>
        private bool m_recovered = true;

        public float extraRepelTime = 0.1f; // It costs a little time to start the attack circle  begining
        /// <summary>
        /// Repel compares this with attackId so only one repel happens per attack.
        /// </summary>
        private int m_lastRepelId;
        /// <summary>
        /// Seconds since the attack ended; the collider stays enabled until it reaches
        /// extraRepelTime.
        /// </summary>
        private float m_repelTimer;
        public float repelingForce = 10f;

        /// <summary>
        /// Marks that the inner radius was still animating after the attack, so Update does its
        /// one-time cleanup when it stops.
        /// </summary>
        private bool justFinish;
        private float m_inactiveScale;
        private ScaleInterpolation m_scaleInterpolation;

        public DelayedAction m_secondaryCircleAction;
        public Circle.ExpandCircleAction m_restartSecondaryCircleAction;

        private ActionList m_gamepadLightInterpolation;
        private GamepadLightInterpolation m_gamepadLightInterpolationIn;
        private GamepadLightInterpolation m_gamepadLightInterpolationOut;

        private GamePadVibrateAction m_repelVibrate;
        private GamePadVibrateAction m_repelVibrateOther;

        private QuadRoundedCornersContour m_recoverAttackCountour;
        private Shape m_recoverAttackCue;
        private ActionParallelList m_recoverAction;
        private ActionParallelList m_stopRecover;
        private Circle m_secondaryCircle;


        /// <summary>
        /// Static, so it is shared by every AttackCircle and dispatched whenever any player
        /// attacks.
        /// </summary>
        public static lemon.Event onTrigger = new lemon.Event();
        public FloatInterpolation m_circleInterpolationOutside { get; private set; }
        public FloatInterpolation m_circleInterpolationInside { get; private set; }
        /// <summary>
        /// Set from the frame count and the player index in TriggerAttack and passed to enemies and
        /// the volleyball as the hit identifier.
        /// </summary>
        public int attackId { get; private set; }

        public float remainingCooldown
        {
            get { return m_coolDownTimer; }
        }
        /// <summary>
        /// Starts at -1 in Init, so Time.time minus it exceeds 0.2 on the first repel and particles
        /// are emitted.
        /// </summary>
        public float timeStampOfLastRepel { get; private set; }

        public float attackDelay = 0f;
        /// <summary>
        /// Countdown to the next TriggerAttack. Update sets it to attackDelay on a press and to 1e9
        /// after firing, so in practice it never reaches zero again without another press.
        /// </summary>
        private float m_attackDelay = 1e7f;

        public CameraManager cameraManager;

        /// <summary>
        /// Must be called before Update or any other method, since they all use the objects created
        /// here.
        /// </summary>
        public void Init(PlayerStats player)
        {
            this.m_owner = player;
            m_frozen = false;
            justFinish = false;

            // The controller is taken from the passed player, and input is registered against this
            // circle so GetAttackDown(this) can query it.
            m_playerController = m_owner.GetComponent(typeof(PlayerController)) as PlayerController;
            m_playerController.RegisterInput(this);

            m_inactiveScale = transform.localScale.x;
            // From here on m_owner is the PlayerStats of this object's parent, and all later code
            // uses that one.
            m_owner = transform.parent.gameObject.GetComponent(typeof(PlayerStats)) as PlayerStats;
            cameraManager = CameraManager.Get();
            float playerSize = m_owner.transform.localScale.x;

            //expand interpolations

            m_scaleInterpolation = new ScaleInterpolation(transform, new Vector3(growLimit, growLimit, growLimit), growTime, explosionInterpolation);
            // Outer radius grows from 0 to growLimit*0.5*playerSize over growTime; with the
            // defaults and a player of scale 1 that is 0 to 1.75 in 0.1 s.
            m_circleInterpolationOutside = new FloatInterpolation(0f, growLimit*0.5f*playerSize, growTime, explosionInterpolation);
            // The inner radius reaches the same end value but takes growTime*expansionFactor (0.26
            // s by default) and starts after growTime*delayFactor (0.04 s). It lags the outer
            // edge, so the ring is wide at first and closes into nothing at about 0.3 s.
            m_circleInterpolationInside = new FloatInterpolation(0f, growLimit*0.5f*playerSize, growTime * expansionFactor, explosionInInterpolation);
            m_circleInterpolationInside.SetDelay(growTime * delayFactor);

            m_repelVibrate = new GamePadVibrateAction(m_owner.GetControllerIndex() - 1, VibrateRotor.Weak, 1f, 0.4f, 0.3f, Ease.OutCirc);
            m_repelVibrateOther = new GamePadVibrateAction(m_owner.GetControllerIndex() - 1, VibrateRotor.Weak, 1f, 0.4f, 0.3f, Ease.OutCirc);


            // One shader lookup shared by the recover cue and the secondary circle.
            Shader shader = Shader.Find("Transparent/Diffuse");

            //COUNTDOWN BACK
            m_recoverAttackCountour = new QuadRoundedCornersContour();
            m_recoverAttackCountour.width = 0.15f;
            m_recoverAttackCountour.height = 0f;
            m_recoverAttackCountour.cornerRadius = 1f;
            m_recoverAttackCountour.numSegmentsPerCorner = 4;

            m_recoverAttackCue = Shape.GenerateGameObject();
            m_recoverAttackCue.SetOutContour(m_recoverAttackCountour);
            m_recoverAttackCue.name = "attack revocer cue";
            m_recoverAttackCue.material.shader = shader;
            m_recoverAttackCue.color = StyleManager.Get().GetAttackColor(m_owner.GetPlayerIndex());
            m_recoverAttackCue.transform.parent = m_owner.transform;
            // Offset slightly along negative Z so the cue does not sit at the same depth as the
            // player's own shape.
            m_recoverAttackCue.transform.localPosition = -Vector3.forward * 0.01f;
            m_recoverAttackCue.transform.localScale = Vector3.one;


            m_recoverAction = new ActionParallelList();
            float t = 0.2f;
            float height = 1f;
            // Over 0.2 s the contour grows from zero to full size, its corners round from 1 to the
            // style's player roundness, and its alpha fades from 0.3 to 0 over 0.24 s. This is the
            // cue that the attack is ready again.
            m_recoverAction.Add(new QuadRoundedCornersContour.HeightInterpolation(m_recoverAttackCountour, 0f, height, t, Ease.OutQuad));
            m_recoverAction.Add(new QuadRoundedCornersContour.WidthInterpolation(m_recoverAttackCountour, 0f, height, t, Ease.OutQuad));
            m_recoverAction.Add(new QuadRoundedCornersContour.CornerRadiusInterpolation(m_recoverAttackCountour, 1f, StyleManager.Get().playerRoundness, t, Ease.OutQuad));
            m_recoverAction.Add(new LemonObject.ColorAlphaObjectInterpolation(m_recoverAttackCue, 0.3f, 0f, t * 1.2f, Ease.InQuintic));


            // Stops the recover animation and fades the cue to zero alpha in 0.05 s; used when an
            // attack starts or the circle is restarted.
            m_stopRecover = new ActionParallelList();
            m_stopRecover.Add(new StopAction(m_recoverAction));
            m_stopRecover.Add(new LemonObject.ColorAlphaObjectInterpolation(m_recoverAttackCue, 0f, 0.05f, Ease.InQuintic));

            m_secondaryCircle = Circle.GenerateGameObject();
            m_secondaryCircle.name = "attack secondary circle";
            m_secondaryCircle.numSegments = 32;
            m_secondaryCircle.inRadius = 0f;
            m_secondaryCircle.outRadius = 0f;
            m_secondaryCircle.Init();
            m_secondaryCircle.material.shader = shader;
            m_secondaryCircle.transform.parent = m_owner.transform;
            m_secondaryCircle.transform.localPosition = Vector3.zero;
            Color attackColor = StyleManager.Get().GetAttackColor(m_owner.GetPlayerIndex());

            // Same hue as the attack color at 0.15 alpha, so the secondary circle reads as a faint
            // halo.
            m_secondaryCircle.color = new Color(attackColor.r, attackColor.g, attackColor.b, 0.15f);

            // The wrapped expand action here only holds the slot. TriggerAttack replaces it with a
            // real expansion, delayed by half of growTime.
            m_secondaryCircleAction = new DelayedAction(m_secondaryCircle.Expand(0f, 0f, 0f, 0f, 0f, 0f, 0f, Ease.Linear, Ease.Linear), growTime * 0.5f);
            // Built from the secondary circle's radii at this moment (both zero); Restart
            // reconfigures it with the current radii before running it.
            m_restartSecondaryCircleAction = new Circle.ExpandCircleAction(m_secondaryCircle, m_secondaryCircle.inRadius, m_secondaryCircle.outRadius, m_secondaryCircle.outRadius, m_secondaryCircle.outRadius, 0.05f, 1f, 0f, Ease.InOutSin);



            m_gamepadLightInterpolationIn = new GamepadLightInterpolation(0, StyleManager.currentPalette.attack, growTime, Ease.Linear);
            m_gamepadLightInterpolationOut = new GamepadLightInterpolation(0, StyleManager.currentPalette.attack, StyleManager.currentPalette.players[m_owner.GetPlayerIndex()], recoverTime, Ease.OutQuad);

            // An ActionList, so the light fades to the attack color first and then back to the
            // player's color.
            m_gamepadLightInterpolation = new ActionList();
            m_gamepadLightInterpolation.Add(m_gamepadLightInterpolationIn);
            m_gamepadLightInterpolation.Add(m_gamepadLightInterpolationOut);


            // On player death, Restart returns the circle to its idle state.
            m_owner.c_dieAndRespawn.playerDie.Subscribe(OnPlayerDeath);

            // A tiny nonzero outer radius so the first mesh built by InitMesh is not fully
            // degenerate.
            outsideRadius = 0.001f;

            InitMesh();

            timeStampOfLastRepel = -1;
            
        }

        /// <summary>
        /// Builds the ring's index, UV and normal buffers once. Later frames only replace vertex
        /// positions through UpdateVertices, which keeps the same vertex count and layout.
        /// </summary>
        private void InitMesh()
        {
            m_mesh = (GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
            m_mesh.Clear();

            GetComponent<Renderer>().material.color = StyleManager.Get().GetAttackColor(m_owner.GetPlayerIndex());

            // Vertices are assigned before the triangles because Unity rejects triangle indices
            // that point past the current vertex array.
            UpdateVertices(false);

            int numTriangles = (numSegments) * 2 * 3;

            int[] triangles = new int[numTriangles];

            int v = 0;
            // Each segment owns four consecutive vertices: inner start b, outer start b+1, inner
            // end b+2, outer end b+3. The two triangles are (b, b+1, b+2) and (b+3, b+2, b+1),
            // then b advances by 4.
            for (int t = 0; t < numSegments * 2 * 3; t += 6)
            {
                triangles[t] = v;
                triangles[t + 1] = v + 1;
                triangles[t + 2] = v + 2;
                v++;
                triangles[t + 3] = v + 2;
                triangles[t + 4] = v + 1;
                triangles[t + 5] = v;
                v++;
                v += 2;
            }


            m_mesh.triangles = triangles;


            int numVertices = m_mesh.vertices.Length;
            Vector2[] uvs = new Vector2[numVertices];
            Vector3[] normals = new Vector3[numVertices];

            for (int i = 0; i < numVertices; i++)
            {
                // Even indices are inner vertices (u = 0) and odd ones outer (u = 1); v rises with
                // the segment index, so vertex 10 gets (0, 5/36).
                uvs[i] = new Vector2(i % 2, (1f * (i / 2)) / numSegments);
                normals[i] = new Vector3(0, 0, -1);
            }

            m_mesh.uv = uvs;
            m_mesh.normals = normals;

            m_mesh.RecalculateBounds();
        }


        /// <summary>
        /// Rebuilds vertex positions from insideRadius and outsideRadius. When discontinued, gaps
        /// are cut between dashes. Defaults: alpha = 360°*0.55/36 = 5.5° per segment and beta =
        /// 360°*0.45/6 = 27° per gap. Each dash of 6 segments spans 33°, and 6*(33+27) = 360. When
        /// not discontinued, p is 0, beta is 0 and the segments form one unbroken ring of 10°
        /// steps.
        /// </summary>
        private void UpdateVertices(bool discontinued)
        {

            Vector3[] vertices = TypeArrayPool<Vector3>.instance.GetArray((numSegments + 1) * 4);

            int v = 0;
            float p = percentageSpace;
            if (!discontinued)
            {
                p = 0f;
            }

            float angle = 0f;
            float alpha = (Mathf.PI * 2 * (1f - p)) / numSegments;
            float beta = (Mathf.PI * 2 * p) / numDashes;


            // Number of segments per dash; 36 / 6 = 6 by default. A new gap is inserted every
            // dashCounter segments, including at i = 0, so the ring starts rotated by one gap.
            int dashCounter = numSegments / numDashes;

            // Each pass writes the inner and outer vertex at the segment's start angle and again
            // at start plus alpha, so segments do not share vertices.
            for (int i = 0; i < numSegments + 1; i++)
            {
                if (i % dashCounter == 0)
                {
                    angle += beta;
                }


                float sin = Mathf.Sin(angle);
                float cos = Mathf.Cos(angle);
                vertices[v++] = new Vector3(insideRadius * sin, insideRadius * cos, 0f);

                vertices[v++] = new Vector3(outsideRadius * sin, outsideRadius * cos, 0f);

                angle += alpha;


                sin = Mathf.Sin(angle);
                cos = Mathf.Cos(angle);
                vertices[v++] = new Vector3(insideRadius * sin, insideRadius * cos, 0f);

                vertices[v++] = new Vector3(outsideRadius * sin, outsideRadius * cos, 0f);

            }

            // Mesh.vertices copies the array into the mesh, which is why the pooled array can be
            // returned right after.
            m_mesh.vertices = vertices;

            TypeArrayPool<Vector3>.instance.ReturnArray(vertices);
        }


        /// <summary>
        /// Returns the circle to its idle state: zero cooldown, collider off, original scale,
        /// interpolations stopped, recover cue hidden, secondary circle collapsing and a
        /// zero-radius dashed mesh.
        /// </summary>
        public void Restart()
        {
            m_coolDownTimer = 0f;
            m_attacking = false;
            holdAttack = false;
            GetComponent<Collider>().enabled = false;
            transform.localScale = Vector3.one * m_inactiveScale;
            m_scaleInterpolation.Stop();
            m_circleInterpolationOutside.Stop();
            m_circleInterpolationInside.Stop();

            m_stopRecover.Execute();
            m_secondaryCircleAction.Stop();
            // Reconfigured with the secondary circle's current radii, which TriggerAttack's
            // expansion changes, before it is run.
            m_restartSecondaryCircleAction.Set(m_secondaryCircle.inRadius, m_secondaryCircle.outRadius, m_secondaryCircle.outRadius, m_secondaryCircle.outRadius, 0.05f, 1f, 0f, Ease.InOutSin);
            m_restartSecondaryCircleAction.Execute();

            outsideRadius = 0f;
            insideRadius = 0f;
            UpdateVertices(true);
        }

        /// <summary>
        /// Update returns early while frozen, so besides pausing the interpolations this also halts
        /// the cooldown, the attack delay and the input reading.
        /// </summary>
        public void Freeze()
        {
            m_frozen = true;
            m_scaleInterpolation.Pause();
            m_circleInterpolationOutside.Pause();
            m_circleInterpolationInside.Pause();
        }
        public void UnFreeze()
        {
            m_frozen = false;
            m_scaleInterpolation.Resume();
            m_circleInterpolationOutside.Resume();
            m_circleInterpolationInside.Resume();
        }

        /// <summary>
        /// Starts one attack. It hides the recover cue, resets the per-attack counters, assigns a
        /// new attackId, starts the scale and both radius interpolations, launches the delayed
        /// secondary-circle expansion, fades the DualShock 4 light when available, and notifies
        /// onTrigger listeners. Update then sees m_attacking and animates the ring.
        /// </summary>
        public void TriggerAttack()
        {

            m_stopRecover.Execute();
            timeAttacking = 0f;

            enemiesKilledDuringLastAttack = 0;

            m_owner.c_replayablePlayer.RegisterAttack();
            // Example: frame 100 and player index 2 give 502. Players with indices 0 to 4
            // attacking on the same frame get distinct ids.
            attackId = Mathf.CeilToInt(Time.frameCount * 5f + m_owner.GetPlayerIndex());

            m_attacking = true;

            SoundEffectPlayer sound = m_owner.playerManager != null ? m_owner.playerManager.gameManagersSet.soundEffectPlayer : SoundEffectPlayer.main;
            sound.PlaySound(SoundLibrary.EffectList.MeleeAttackA, m_owner.gameObject);
            sound.PlaySound(SoundLibrary.EffectList.MeleeAttackB, m_owner.gameObject);
            transform.localScale = new Vector3(m_inactiveScale, m_inactiveScale, m_inactiveScale);
            m_scaleInterpolation.Start();
            // Advanced once right away so the growth starts on the trigger frame itself; after
            // this, Update advances it every frame.
            m_scaleInterpolation.Update();

            
            m_circleInterpolationInside.Execute();
            m_circleInterpolationOutside.Execute();

            // The secondary circle expands from the final outer radius to 1.2 times it, for
            // example from 1.75 to 2.1.
            float outRadius = m_circleInterpolationOutside.end;
            float radiusMagnitude = outRadius * 1.2f;
            m_secondaryCircle.UpdateVertices();
            m_secondaryCircleAction.SetAction(m_secondaryCircle.Expand(outRadius, outRadius, radiusMagnitude, radiusMagnitude, 0.2f, 1.2f, 0.2f, Ease.OutBack, Ease.InSin));
            m_secondaryCircleAction.Execute();

            Rewired.ControllerExtensions.DualShock4Extension gamepad = m_owner.c_playerController.GetDualShockExtension();
            // Light animation only when the controller exposes the DualShock 4 extension; the
            // controller index is refreshed on every trigger.
            if (gamepad != null)
            {
                m_gamepadLightInterpolationIn.controllerIndex = m_owner.GetControllerIndex() - 1;
                m_gamepadLightInterpolationOut.controllerIndex = m_owner.GetControllerIndex() - 1;
                m_gamepadLightInterpolation.Execute();
            }

            m_recovered = false;

            onTrigger.Dispatch();
        }


        public void OnPlayerDeath(lemon.Event caller)
        {
            Restart();
        }


        public bool IsAttacking()
        {
            return m_attacking;
        }

        public void ResetAttack()
        {
            m_resetAttack = true;
        }

        /// <summary>
        /// True only if this circle's scale beats the other's by more than 1; for example 3.5
        /// against 2.0 gives true, but 3.5 against 2.6 gives false.
        /// </summary>
        private bool AreYouGreaterThanThis(AttackCircle other)
        {
            return transform.localScale.x > other.transform.localScale.x + 1f;
        }

        /// <summary>
        /// Only acts while attacking and while the owner is alive; the rest of the time collisions
        /// are ignored even if the collider is enabled.
        /// </summary>
        private void OnTriggerEnter(Collider col)
        {
            if (m_attacking && m_owner.IsAlive())
            {
                if (col.CompareTag(PlayerStats.playerTag))
                {

                    if (col.gameObject == m_owner.gameObject)
                    {
                        return;
                    }

                    PlayerStats victim = col.GetComponent(typeof(PlayerStats)) as PlayerStats;

                    if(!victim.IsAlive())
                    {
                        return;
                    }
                    // The push branch runs when players cannot kill each other, or when the owner
                    // has a team (not -1) and the victim is on the same team.
                    if (!GameMode.current.playersKillPlayers || m_owner.GetTeam() != -1 && victim.GetTeam() == m_owner.GetTeam())
                    {
                        //PUSH VICINITY
                        float pushVicinity = 0.5f;
                        // sqrMagnitude is compared with 0.5, so only players within about 0.71
                        // units are pushed. At distance 0.5 the squared value is 0.25 and the
                        // victim gets a velocity change of (0.5 - 0.25)*10 = 2.5 away from the
                        // circle.
                        Vector3 direction = victim.transform.position - transform.position;
                        float distance = direction.sqrMagnitude;
                        if (distance < pushVicinity)
                        {
                            Rigidbody victimrigidbody = victim.GetComponent<Rigidbody>();

                            float pushForce = pushVicinity - distance;
                            victimrigidbody.AddForce(direction.normalized * pushForce * 10, ForceMode.VelocityChange);
                        }

                    }
                    else
                    {
                        Shield mShield = m_owner.c_shield;
                        Shield eShield = victim.c_shield;

                        AttackCircle eAttackCircle = victim.c_attackCircle;



                        // The victim can be hit when their circle is not attacking or when ours is
                        // larger by more than 1 in scale.
                        if (!eAttackCircle.IsAttacking() || AreYouGreaterThanThis(eAttackCircle) || !victim.IsAlive())
                        {
                            PlayerStats.KillCause cause = PlayerStats.KillCause.Attack;

                            // In the trailer versus setup the victim dies at once, bypassing the
                            // shield and the game mode's kill rule.
                            if (TestSettings.Get().initialState == TestSettings.InitialState.TrailerVersus)
                            {
                                victim.c_dieAndRespawn.Die(m_owner, cause);


                                m_resetAttack = true;
                                m_owner.ResetDash();
                            }
                            else if (eShield.IsActive())
                            {
                                eShield.TakeDamage(this);
                            }
                            else if (GameMode.current.EvaluateKill(m_owner.gameObject, victim.gameObject, cause))
                            {
                                enemiesKilledDuringLastAttack += 1;
                                victim.c_dieAndRespawn.Die(m_owner, cause);

                                // A kill makes this attack end with zero cooldown and restores the
                                // owner's dash.
                                m_resetAttack = true;
                                m_owner.ResetDash();

                                PlayerChunkExplosionReaction reaction = new PlayerChunkExplosionReaction(victim, transform.position, 6f, 2);
                                reaction.Execute();

                              
                            }

                        }
                        else if (!eAttackCircle.AreYouGreaterThanThis(this) || mShield.IsActive())
                        {
                            // Two comparable attacks, or an attack into a bigger one while
                            // shielded, repel this player instead of killing. When the other
                            // circle is bigger and this player is unshielded, nothing happens
                            // here.
                            Repel(col.transform.position);
                        }


                    }
                }
                else if (col.CompareTag("AttackCircle"))
                {

                    //If I am here, I am in the point generating this repel because colliding with the enemy attack circle (his circle frontier)
                    if (GameMode.current.playersKillPlayers)
                    {
                        // Touching another attack circle repels only in modes where players can
                        // kill each other.
                        Repel(col.transform.position);
                    }
                }
                else if (col.CompareTag("PickUp"))
                {
                    PickUp pickUp = col.transform.parent.GetComponent(typeof(PickUp)) as PickUp;
                    // The pickup is used only when it is Active or UnSetIcon and the game mode
                    // accepts the hit.
                    if (pickUp.status == PickUp.Status.Active || pickUp.status == PickUp.Status.UnSetIcon)
                    {
                        if (GameMode.current.EvaluateKill(m_owner.gameObject, col.gameObject, PlayerStats.KillCause.Attack))
                        {
                            pickUp.Use(m_owner);
                        }
                    }

                }
                else if (col.CompareTag("VolleyBall"))
                {
                    VolleyBall volleyball = col.GetComponent<VolleyBall>();
                    Vector3 direction = volleyball.transform.position - transform.position;
                    // The dot product of the owner's movement direction and the direction to the
                    // ball is clamped to 0.7..1, so force is 10.5 to 15. Dashing adds 8, up to 23.
                    float force = 15 * Mathf.Clamp(Vector3.Dot(m_owner.GetComponent<Rigidbody>().velocity.normalized, direction.normalized), 0.7f, 1f);
                    if (m_owner.c_playerMovement.GetDashProgress() > 0.01f)
                    {
                        force += 8;
                    }
                    volleyball.HitHard(m_owner, attackId, force);
                    m_owner.c_playerMovement.StopDashing();
                    // The owner bounces back at 5 times the unnormalized offset, so a ball 1 unit
                    // away gives a speed of 5 and a farther ball a faster bounce.
                    m_owner.GetComponent<Rigidbody>().velocity = -direction * 5;
                }
                else if (col.CompareTag("Chunk"))
                {
                    Rigidbody chunkRigidbody = col.GetComponent<Rigidbody>();
                    chunkRigidbody.velocity = (col.transform.position - transform.position).normalized * 10;
                }
                else if (col.CompareTag(Enemy.enemyTag))
                {
                    // The dash is restored on touching the enemy tag even if no Enemy component is
                    // found.
                    m_owner.ResetDash();
                    Enemy enemy = col.GetComponent<Enemy>();
                    if (enemy != null)
                    {
                        enemy.Die(m_owner, attackId, Enemy.DieCause.PlayerAttack);
                        enemiesKilledDuringLastAttack += 1;
                    }
                }
                else if (col.CompareTag("SubEnemy"))
                {
                    m_owner.ResetDash();
                    SubEnemy enemy = col.GetComponent<SubEnemy>();
                    if (enemy != null)
                    {
                        enemy.Die(m_owner, Enemy.DieCause.PlayerAttack);
                        enemiesKilledDuringLastAttack += 1;
                    }
                }


            }
        }

        /// <summary>
        /// Per frame: while attacking, it animates the ring and ends the attack when the scale
        /// finishes. Otherwise it finishes the inner-radius animation, keeps the collider on for
        /// extraRepelTime, then handles cooldown, input and the recover cue. Last, it counts down
        /// the attack delay.
        /// </summary>
        void Update()
        {
            if (m_frozen)
            {
                return;
            }

            if (m_attacking)
            {

                // Also accumulated after the attack ends while the inner radius is still
                // animating, and reset to zero once that finishes.
                timeAttacking += Time.deltaTime;

                m_repelTimer = 0f;
                GetComponent<Collider>().enabled = true;


                m_scaleInterpolation.Update();
                outsideRadius = m_circleInterpolationOutside.val;
                insideRadius = m_circleInterpolationInside.val;

                // With the default cooldown of 0.8 the next attack is blocked for 0.8 s after the
                // scale stops, or not at all if m_resetAttack was set by a kill.
                if (m_scaleInterpolation.Status() == ActionStatus.Stopped && !holdAttack)
                {
                    m_coolDownTimer = cooldown;
                    if (m_resetAttack)
                    {
                        m_resetAttack = false;

                        m_coolDownTimer = 0f;
                    }

                    m_attacking = false;
                }

                // Drawn as a solid ring (not discontinued) while the attack animates.
                UpdateVertices(false);
            }
            else
            { // not attacking
                // The inner interpolation runs longer than the scale (about 0.3 s against 0.1 s by
                // default), so the ring keeps closing after m_attacking turns false.
                if (m_circleInterpolationInside.Status() != ActionStatus.Stopped)
                {

                    timeAttacking += Time.deltaTime;

                    outsideRadius = m_circleInterpolationOutside.val;
                    insideRadius = m_circleInterpolationInside.val;
                    UpdateVertices(false);
                    justFinish = true;

                    // The collider outlives the attack by extraRepelTime, counted from zero
                    // because the attacking branch resets m_repelTimer every frame.
                    if (m_repelTimer < extraRepelTime)
                    {
                        m_repelTimer += Time.deltaTime;
                        if (m_repelTimer >= extraRepelTime)
                        {
                            GetComponent<Collider>().enabled = false;
                        }
                    }


                }
                else if (justFinish)
                { //It has just finished recoverying
                    // Runs once after the inner radius stops: it clears timeAttacking and sets the
                    // material alpha to 0.3.
                    timeAttacking = 0f;
                    justFinish = false;
                    UpdateVertices(false);
                    Color color = GetComponent<Renderer>().material.color;
                    GetComponent<Renderer>().material.color = new Color(color.r, color.g, color.b, 0.3f);
                }
                else
                {
                    GetComponent<Collider>().enabled = false;

                }

                // A press is acted on only when the cooldown has run out; presses during cooldown
                // are not buffered.
                if (m_coolDownTimer <= 0)
                { // I could attack

                    if (m_playerController.GetAttackDown(this))
                    {
                        // With the default attackDelay of 0 the countdown below is already at or
                        // below zero, so the attack fires in this same Update.
                        m_attackDelay = attackDelay;
                    } else {
                        // The first frame after the cooldown with the button released plays the
                        // recover cue once.
                        if (!m_recovered) {
                            m_recovered = true;
                            m_recoverAction.Execute();
                        }
                    }
                }
                else
                {
                    // A press during cooldown only plays the "couldn't attack" sound.
                    m_coolDownTimer -= Time.deltaTime;
                    if (m_playerController.GetAttackDown(this))
                    {
                        SoundEffectPlayer sound = m_owner.playerManager != null ? m_owner.playerManager.gameManagersSet.soundEffectPlayer : SoundEffectPlayer.main;
                        sound.PlaySound(SoundLibrary.EffectList.CouldntAttackNow, m_owner.gameObject);
                    }
                }
            }

            // Example: attackDelay 0.1 makes this fire on the first frame after roughly 0.1 s of
            // deltaTime has been subtracted.
            if (m_attackDelay <= 0)
            { //First Case... delay fininshed
                m_attackDelay = 1e9f;
                TriggerAttack();
            }
            else
            {
                m_attackDelay -= Time.deltaTime;
            }

        }


        /// <summary>
        /// The overloads default forceMultiplier and scale to 1.
        /// </summary>
        public void Repel(Vector3 repelOrigin)
        {
            Repel(repelOrigin, 1f);
        }

        public void Repel(Vector3 repelOrigin, float forceMultiplier)
        {
            Repel(repelOrigin, forceMultiplier, 1f);
        }

        public void Repel(Vector3 repelOrigin, float forceMultiplier, float scale)
        {
            // Each attack repels at most once. Because m_lastRepelId and attackId both start at 0,
            // calls before any attack also return here.
            if (m_lastRepelId == attackId)
            {
                return;
            }

            m_lastRepelId = attackId;

            m_owner.c_playerMovement.SetInAirForJumping(false);
            m_owner.ResetDash();


            // Effects are placed at the midpoint between this circle and the repel origin.
            Vector3 position = (transform.position + repelOrigin) * 0.5f;
            SoundLibrary.Get().PlaySound(SoundLibrary.EffectList.Repel, position);
            WaveExpansionEffect sfx = InstancePoolManager<WaveExpansionEffect>.Get().GetInstance();
            sfx.expandSize = 2f * scale;
            sfx.expandTime = 0.4f;
            sfx.Expand(position).Execute();

            if (Time.time - timeStampOfLastRepel > 0.2f)
            { // Avoid emitting both particles effect
                EmitAttackParticles(position);
            }

            Rigidbody rigidbodie = m_owner.GetComponent<Rigidbody>();

            // The VelocityChange subtracts the current velocity, so the owner ends with exactly
            // the direction times repelingForce times forceMultiplier; with the defaults that is
            // 10 units/s away from the origin. If the two positions coincide, normalized gives
            // zero and the owner simply stops.
            rigidbodie.AddForce((transform.position - repelOrigin).normalized * repelingForce * forceMultiplier - rigidbodie.velocity, ForceMode.VelocityChange);
            PlayerMovement movement = m_owner.c_playerMovement;
            movement.StopDashing();

            if (cameraManager != null)
            {
                cameraManager.ShakePostion2D(0.2f, 10f, 0.2f);
            }

            m_repelVibrate.Execute();

            timeStampOfLastRepel = Time.time;

            m_owner.c_multikillListener.NotifyRepel();
        }

        /// <summary>
        /// Emits two particle bursts at the contact point, in opposite directions perpendicular to
        /// the line from the circle's center, tinted with the ring's current color.
        /// </summary>
        private void EmitAttackParticles(Vector3 contactPoint)
        {
            Vector3 direction = (contactPoint - transform.position).normalized;
            Vector3 direction1 = Vector3.Cross(direction, Vector3.forward);
            Vector3 direction2 = -direction1;

            AttackRepelParticles sfx = InstancePoolManager<AttackRepelParticles>.Get().GetInstance();
            sfx.color = GetComponent<Renderer>().material.color;
            sfx.Setup(contactPoint, direction1);

            sfx = InstancePoolManager<AttackRepelParticles>.Get().GetInstance();
            sfx.color = GetComponent<Renderer>().material.color;
            sfx.Setup(contactPoint, direction2);
        }

        public void OnPaletteChange()
        {
            ApplyPalette(StyleManager.currentPalette);
        }

        /// <summary>
        /// Recolors the ring, the secondary circle (alpha 0.15) and the recover cue (alpha 0,
        /// hidden until m_recoverAction fades it). It also retargets the gamepad light so it fades
        /// into the palette's attack color and back to the player's palette color.
        /// </summary>
        public void ApplyPalette(Palette palette)
        {
            GetComponent<Renderer>().material.color = palette.attack;
            Color color = palette.attack;
            m_secondaryCircle.color = new Color(color.r, color.g, color.b, 0.15f);
            m_recoverAttackCue.color = new Color(color.r, color.g, color.b, 0f);
            m_gamepadLightInterpolationIn.end = color;
            m_gamepadLightInterpolationOut.start = color;
            m_gamepadLightInterpolationOut.end = palette.players[m_owner.GetPlayerIndex()];
        }

        /// <summary>
        /// Like ApplyPalette, but takes an arbitrary color and leaves the gamepad light colors
        /// unchanged.
        /// </summary>
        public void SetColor(Color color)
        {
            GetComponent<Renderer>().material.color = color;
            m_secondaryCircle.color = new Color(color.r, color.g, color.b, 0.15f);
            m_recoverAttackCue.color = new Color(color.r, color.g, color.b, 0f);
        }
    }
}
