/*
 * A pooled projectile driven by a Rigidbody, which finds hits by raycasting along the path it
 * covered since the previous physics step. It moves through three states: Travelling, Injection
 * (stuck to a player for a short countdown) and Exploding. FixedUpdate casts rays while
 * travelling, and CastRays passes hits to Deflect or ProcessCollision, which may start an
 * injection or an explosion. Update runs the injection countdown, grows the collider during the
 * explosion and returns the bullet to InstancePoolManager when the animation ends. OnTriggerStay
 * deals area damage while the explosion's damage window is active. Init resets all per-shot state
 * so a pooled instance can be fired again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using lemon;
using lemon.flat;

namespace flatHeroes
{
    public class Bullet : LemonObject
    {
        [SerializeField] public Circle c_circle;
        public PlayerStats owner{get;private set;}
        /// <summary>
        /// Bitmask of every layer except the ignore, deflector and bullet layers. CastRays uses it
        /// for its second ray, so that ray reaches only things the bullet can actually hit.
        /// </summary>
        private int m_bulletCollisionableLayer;
        private int m_bulletDeflectorLayer;
        private int m_bulletDeflectorRandomLayer;
        private Vector3 m_lastPos;
        private int m_layerBullets;
        private int m_layerIgnoreBullets;
        private int m_layerDeflectBullets;
        private int m_layerDeflectBulletsRandom;
        [SerializeField] public TrailTail m_trailTail;
        /// <summary>
        /// Base speed; Init scales it by 0.85 for ownerless bullets, so they travel at 17 units per
        /// second instead of 20.
        /// </summary>
        private float speed = 20f;
        private Rigidbody m_rigidBody;
        private float m_explosionSize = 1.5f;
        /// <summary>
        /// Length of the WaitAction that runs alongside the explosion animation; OnTriggerStay
        /// damages players only while it is active.
        /// </summary>
        private float m_damageTime = 0.15f;
        private float m_explosionTime = 0.26f;

        private State m_currentState = State.Travelling;
        private ActionParallelList m_explosionAnim;
        private WaitAction m_damageWindow;
        private float m_injectionTimer;
        /// <summary>
        /// Seconds a bullet stays stuck in a player before the hit resolves; the attacked player
        /// can deflect it during this time.
        /// </summary>
        private float m_injectionWindow = 0.1f;
        private PlayerStats m_injectionTarget;
        /// <summary>
        /// Saved on injection so a deflect during the countdown can resume the original velocity
        /// before Deflect reverses it.
        /// </summary>
        private Vector3 m_velocityBeforeInjection;
        private SphereCollider m_myCollider;

        private enum State
        {
            Travelling,
            Injection,
            Exploding,
        }

        /// <summary>
        /// Sets the circle's initial geometry; Init later shrinks the circle to a 0.1 radius dot
        /// for each shot.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            c_circle.numSegments = 20;
            c_circle.outRadius = 0.5f;
            c_circle.inRadius = 0.0f;
            c_circle.Init();            
        }

        // Use this for initialization
        void Start () {
            // Layer indices are resolved once here and turned into single-bit masks, which
            // CastRays needs for its two raycasts.
            m_layerIgnoreBullets = LayerMask.NameToLayer("BulletIgnoreCollision");
            m_layerBullets =
                LayerMask.NameToLayer("Bullet");
            m_layerDeflectBullets = LayerMask.NameToLayer("DeflectBullets");
            m_layerDeflectBulletsRandom = LayerMask.NameToLayer("DeflectBulletsRandomly");
            // Shifting a layer index into a bit gives a mask with just that layer, e.g. layer 9
            // becomes 512.
            m_bulletDeflectorLayer = 1 << m_layerDeflectBullets;
            m_bulletDeflectorRandomLayer = 1 << m_layerDeflectBulletsRandom;
            // Each ~(1 << n) clears one bit, so AND-ing them removes those four layers from an
            // otherwise all-ones mask.
            m_bulletCollisionableLayer = 
                ~(1 << m_layerIgnoreBullets)
                &
                ~m_bulletDeflectorLayer
                &
                ~m_bulletDeflectorRandomLayer
                &
                ~(1 << m_layerBullets);

            CircleContour innerContour = new CircleContour();
            CircleContour borderSequence = new CircleContour();
            borderSequence.color = StyleManager.currentPalette.enemy;
            // The damage window and the expand animation sit in one parallel list, so each Execute
            // in TriggerExplosion restarts both together.
            m_damageWindow = new WaitAction(m_damageTime);
            m_explosionAnim = new ActionParallelList();
            m_explosionAnim.Add(
                new Circle.ExpandCircleAction(c_circle, 0f, 0.3f, m_explosionSize,
                    m_explosionSize, m_explosionTime, 1.5f, 0.15f, Ease.Explosion));
            m_explosionAnim.Add(
                m_damageWindow);
        }

        /// <summary>
        /// Fires from the owner's position, so the first physics step's ray starts at the shooter.
        /// This overload dereferences owner, so it needs a non-null owner.
        /// </summary>
        public void Init(PlayerStats owner, Vector3 direction)
        {
            Init(owner, direction, owner.transform.position);
        }

        /// <summary>
        /// Re-arms a pooled bullet: it detaches from any injection parent, re-enables physics, sets
        /// the velocity, returns to Travelling and resets size, collider and trail.
        /// </summary>
        public void Init(PlayerStats owner, Vector3 direction, Vector3 lastPos)
        {
            this.owner = owner;
            transform.rotation = Quaternion.identity;
            transform.parent = null;
            m_rigidBody = GetComponent<Rigidbody>();
            m_rigidBody.isKinematic = false;
            if (owner != null)
            {
                m_rigidBody.velocity = direction * speed;
            }
            else
            {
                m_rigidBody.velocity = direction * speed * 0.85f;
            }
            // The first FixedUpdate ray runs from lastPos to the current position, so this sets
            // where hit detection begins.
            m_lastPos = lastPos;
            m_currentState = State.Travelling;
            m_injectionTimer = -1;

            c_circle.outRadius = 0.1f;
            c_circle.inRadius = 0f;
            m_myCollider = GetComponent<SphereCollider>();
            // A zero radius keeps the collider from overlapping anything while travelling; only
            // the Exploding branch of Update grows it.
            m_myCollider.radius = 0.0f;

            m_trailTail.ClearTrail();
            m_trailTail.StopEmitting();
            m_trailTail.ShowTrailTail().Execute();

            this.color = StyleManager.Get().GetSpecialColor();
        }

        // Update is called once per frame
        void Update () {

            // Nothing advances while the game is paused at a near-zero time scale.
            if (Time.timeScale < 0.000001f)
            {
                return;
            }

            switch (m_currentState)
            {
                case State.Injection:
                {
                    // If the target dies during the countdown, the bullet explodes where the
                    // target is instead of resolving the hit.
                    if (!m_injectionTarget.IsAlive())
                    {
                        TriggerExplosion(m_injectionTarget.transform.position);
                    }
                    else
                    {
                        // An attacking target repels the stuck bullet. Deflect returns false when
                        // the target already owns the bullet, and in that case the countdown
                        // simply continues.
                        if (m_injectionTarget.c_attackCircle.IsAttacking())
                        {
                            m_rigidBody.velocity = m_velocityBeforeInjection;
                            if (Deflect(m_injectionTarget.transform.position, m_injectionTarget))
                            {
                                break;
                            }
                        }
                        m_injectionTimer -= Time.deltaTime;
                        if (m_injectionTimer <= 0.0f)
                        {

                            // Owned bullets kill through the game mode's rules; ownerless bullets
                            // call Hit with the Enemy cause instead.
                            if (owner != null)
                            {
                                if (GameMode.current.EvaluateKill(
                                    owner.gameObject, m_injectionTarget.gameObject, 
                                    PlayerStats.KillCause.Bullet))
                                {
                                    m_injectionTarget.c_dieAndRespawn.Die(owner, 
                                        PlayerStats.KillCause.Bullet);
                                }
                            }
                            else if (m_injectionTarget.IsAlive())
                            {
                                m_injectionTarget.Hit(PlayerStats.KillCause.Enemy);
                            }
                            TriggerExplosion(m_injectionTarget.transform.position);
                            SoundLibrary.Get().PlaySound(
                                SoundLibrary.EffectList.BulletHitPlayer, 
                                m_injectionTarget.gameObject
                            );
                        }
                    }
                }break;
                case State.Exploding:
                {
                    if (m_explosionAnim.isActive)
                    {
                        // Ties the damage area to the visible explosion, e.g. an out radius of 1.0
                        // gives a collider radius of 0.95.
                        m_myCollider.radius = c_circle.outRadius * 0.95f;
                    }
                    else
                    {
                        // When the animation ends, the bullet goes back to the pool and is moved
                        // far away from the play area.
                        InstancePoolManager<Bullet>.Get().AddInstanceToPool(this);
                        transform.position = new Vector3(1000.0f, 1000.0f, 0.0f);
                    }
                }break;
            }
        }

        private void FixedUpdate()
        {
            if (Time.timeScale < 0.000001f)
            {
                return;
            }
            if (m_currentState == State.Travelling)
            {
                // Displacement over the last physics step; CastRays uses it as both ray direction
                // and base length.
                Vector3 dir = transform.position - m_lastPos;
                float distance = dir.magnitude;
                CastRays(dir, distance);
            }
            // Updated in every state, so after an injection or deflect the next travelling ray
            // starts from the current position and not from a stale one.
            m_lastPos = transform.position;
        }

        private void CastRays(Vector3 rayDir, float distance)
        {
            RaycastHit hit;
            // Deflectors are tested first and on their own mask, so a deflector in the path takes
            // priority over anything else. The doubled length looks ahead, e.g. a 0.4 step casts a
            // 0.8 ray.
            bool boolRaycast = Physics.Raycast(
                m_lastPos, rayDir, out hit,
                distance * 2f,
                m_bulletDeflectorLayer | m_bulletDeflectorRandomLayer);
            if (boolRaycast)
            {
                // Random deflectors bend the path. The velocity is reflected about the vector from
                // bullet to deflector and negated, then a sideways component of 0.6 to 0.7 is
                // added on the same side as that reflection. The result is normalized and keeps
                // the old speed, and Deflect below then reverses it.
                if (hit.collider.gameObject.layer == m_layerDeflectBulletsRandom)
                {
                    Vector3 colVector = hit.collider.transform.position - transform.position;
                    Vector3 inverseDeflectVector = -Vector3.Reflect(m_rigidBody.velocity.normalized, colVector);
                    // Crossing forward with the velocity gives that velocity turned 90 degrees
                    // within the XY plane.
                    Vector3 direction = Vector3.Cross(Vector3.forward, m_rigidBody.velocity.normalized);
                    float dotProduct = 1.0f;
                    if (Vector3.Dot(direction, inverseDeflectVector) < 0.0f)
                    {
                        dotProduct = -1.0f;
                    }
                    m_rigidBody.velocity =
                        (inverseDeflectVector.normalized +
                        dotProduct * direction.normalized * UnityEngine.Random.Range(0.6f, 0.7f)).normalized *
                        m_rigidBody.velocity.magnitude;
                }
                // A deflector whose parent has a PlayerStats makes that player the new owner; any
                // other deflector leaves the bullet ownerless. If Deflect refuses, the normal
                // collision ray still runs.
                var ps = (PlayerStats)hit.collider.transform.parent.gameObject.
                    GetComponent(typeof(PlayerStats));
                if (ps != null)
                {
                    if (Deflect(hit.collider.transform.position, ps))
                    {
                        return;
                    }
                }
                else
                {
                    if (Deflect(hit.collider.transform.position, null))
                    {
                        return;
                    }
                }
            }

            boolRaycast = Physics.Raycast(
                m_lastPos, rayDir, out hit,
                distance * 2f,
                m_bulletCollisionableLayer);
            if (boolRaycast)
            {
                ProcessCollision(hit.collider, hit.point);
            }
        }

        /// <summary>
        /// Returns false only when the bullet is not travelling; every handled case returns true.
        /// </summary>
        private bool ProcessCollision(Collider col, Vector3 colPos)
        {
            if (m_currentState != State.Travelling)
            {
                return false;
            }

            // Player contact is checked only for ownerless bullets or when players may kill
            // players. Otherwise a player collider falls through to the scenery branch below.
            if (owner == null || GameMode.current.playersKillPlayers)
            {
                if (col.CompareTag(PlayerStats.playerTag))
                {
                    var otherPlayer = col.gameObject.GetComponent<PlayerStats>();
                    PlayerStats.KillCause killCause = PlayerStats.KillCause.Bullet;
                    // The shooter and its teammates are passed through untouched; a team of -1
                    // counts as hostile to everyone.
                    if (owner == null ||
                        (otherPlayer != owner &&
                            (owner.GetTeam() == -1 || otherPlayer.GetTeam() != owner.GetTeam())))
                    {
                        var playerShield = (Shield)col.GetComponent(typeof(Shield));
                        // An active shield absorbs the hit, and the bullet stays in Travelling
                        // without exploding.
                        if (playerShield.IsActive())
                        {
                            SoundLibrary.Get().PlaySound(
                                SoundLibrary.EffectList.ShieldAbsorbAttack,
                                otherPlayer.gameObject
                            );
                            playerShield.TakeDamage(this);
                        }
                        else if (otherPlayer.c_attackCircle.IsAttacking())
                        {
                            Deflect(col.transform.position, otherPlayer);
                            return true;
                        }
                        else
                        {
                            // An unshielded, non-attacking target is not hit at once; the
                            // injection countdown in Update resolves it.
                            TriggerInjection(otherPlayer, colPos);
                        }
                    }
                    return true;
                }
            }

            if (col.CompareTag(Enemy.enemyTag))
            {
                TriggerExplosion(colPos);
                SoundLibrary.Get().PlaySound(
                    SoundLibrary.EffectList.BulletHitEnemy, gameObject);

                var enemyScript = (Enemy)(col.GetComponent(typeof(Enemy)));
                if (enemyScript != null)
                {
                    // The owner may be null here, so enemies can be killed with no credited
                    // player.
                    enemyScript.Die(owner, -1, Enemy.DieCause.PlayerBullet);
                }
            }
            else if (col.CompareTag("SubEnemy"))
            {
                TriggerExplosion(colPos);
                SoundLibrary.Get().PlaySound(
                    SoundLibrary.EffectList.BulletHitEnemy, gameObject);

                var subEnemy = (SubEnemy)(col.GetComponent(typeof(SubEnemy)));
                if (subEnemy != null)
                {
                    subEnemy.Die(owner, Enemy.DieCause.PlayerBullet);
                }
            }
            else
            {
                SoundLibrary.Get().PlaySound(
                    SoundLibrary.EffectList.BulletHitScenario, transform.position);
                // Scenery hits spawn pooled particles coloured like the struck element and aimed
                // back against the bullet's travel.
                Color scenarioColor = Game.Get().GetScenarioArea().
                    GetScenarioElementColor(col);
                var bulletParticles = InstancePoolManager<BulletCollisionParticles>.Get().
                    GetInstance();
                bulletParticles.Setup(colPos, -m_rigidBody.velocity.normalized, scenarioColor);
                TriggerExplosion(colPos);
            }

            return true;
        }

        private void OnTriggerStay(Collider col)
        {
            // Area damage applies only during the first m_damageTime seconds of an explosion,
            // because the trigger fires every frame of overlap.
            if (m_currentState == State.Exploding && m_damageWindow.isActive)
            {
                if (owner == null || GameMode.current.playersKillPlayers)
                {
                    if (col.CompareTag(PlayerStats.playerTag))
                    {
                        var otherPlayer = col.gameObject.GetComponent<PlayerStats>();
                        PlayerStats.KillCause killCause = PlayerStats.KillCause.Bullet;
                        // Players who are attacking are immune to the blast.
                        if (otherPlayer.c_attackCircle.IsAttacking())
                        {
                            return;
                        }

                        if (owner == null)
                        {
                            if (otherPlayer.IsAlive())
                            {
                                otherPlayer.Hit(PlayerStats.KillCause.Enemy);
                            }
                        }
                        else if (otherPlayer.IsAlive() && otherPlayer != owner)
                        {
                            if (owner.GetTeam() == -1 || otherPlayer.GetTeam() != owner.GetTeam())
                            {
                                var playerShield = (Shield)col.GetComponent(typeof(Shield));
                                if (playerShield.IsActive())
                                {
                                    playerShield.TakeDamage(this);
                                }
                                else if (GameMode.current.EvaluateKill(owner.gameObject, otherPlayer.gameObject, killCause))
                                {
                                    otherPlayer.c_dieAndRespawn.Die(owner, killCause);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parenting to the target makes the bullet follow them. Kinematic mode and zero velocity
        /// keep physics from carrying it away during the countdown.
        /// </summary>
        private void TriggerInjection(PlayerStats target, Vector3 colPos)
        {
            m_currentState = State.Injection;
            m_injectionTimer = m_injectionWindow;
            m_injectionTarget = target;
            transform.parent = m_injectionTarget.transform;
            transform.position = colPos;
            m_velocityBeforeInjection = m_rigidBody.velocity;
            m_rigidBody.velocity = Vector3.zero;
            m_rigidBody.isKinematic = true;
        }

        /// <summary>
        /// Detaches from any injection parent and stops the bullet at the impact point. It then
        /// starts the explosion animation and damage window, hides the trail and shakes the camera.
        /// </summary>
        private void TriggerExplosion(Vector3 colPos)
        {
            transform.parent = null;
            m_rigidBody.isKinematic = false;
            m_currentState = State.Exploding;
            transform.position = colPos;
            m_rigidBody.velocity = Vector3.zero;
            m_explosionAnim.Execute();
            m_trailTail.GenerateHideTrailTail(0.1f).Execute();
            var camShakeAction = new ShakeCameraAction(0.05f, 5f, 0.02f);
            camShakeAction.Execute();
        }

        /// <summary>
        /// Returns false when the bullet already belongs to newOwner (including both being null),
        /// so a player cannot repel their own shot. Otherwise it reverses the velocity, hands
        /// ownership over and returns to Travelling.
        /// </summary>
        public bool Deflect(Vector3 deflectingFrom, PlayerStats newOwner)
        {
            if (owner == newOwner)
            {
                return false;
            }

            SoundLibrary.Get().PlaySound(
                SoundLibrary.EffectList.RepelBullet, transform.position);

            if (newOwner != null)
            {
                float dampRecoil = 0.05f;
                // Recoil is 5% of the bullet's velocity applied as an instant velocity change,
                // e.g. a bullet at 20 units per second pushes the deflector by 1.
                newOwner.GetComponent<Rigidbody>().AddForce(m_rigidBody.velocity * dampRecoil, ForceMode.VelocityChange);
                if (newOwner.c_attackCircle.cameraManager != null)
                {
                    newOwner.c_attackCircle.cameraManager.ShakeCamDir(
                        0.05f, 1f, 0.2f, m_rigidBody.velocity
                    );
                }
                // Deflecting resets the player's dash.
                newOwner.ResetDash();
            }

            var instance = InstancePoolManager<WaveExpansionEffect>.Get().GetInstance();
            instance.expandSize = 1f;
            instance.expandTime = 0.2f;
            instance.Expand(transform.position).Execute();
            transform.parent = null;
            m_rigidBody.isKinematic = false;
            owner = newOwner;
            // Reversal is read from the current velocity, so in the injection case Update must
            // restore the saved velocity first or this would flip a zero vector.
            m_rigidBody.velocity = -m_rigidBody.velocity;
            if (owner != null)
            {
                var vibrateAction = new GamePadVibrateAction(
                    owner.GetControllerIndex() - 1, VibrateRotor.Weak, 
                    1.0f, 0.6f, 0.1f, Ease.Linear
                );
                vibrateAction.Execute();
            }

            m_currentState = State.Travelling;

            return true;
        }

        /// <summary>
        /// Applies the colour to the mesh material, the trail and the circle as well, so all
        /// visible parts of the bullet match.
        /// </summary>
        public override void SetColor(Color color)
        {
            base.SetColor(color);
            GetComponent<Renderer>().material.color = color;
            m_trailTail.SetMaterialColor(color);
            c_circle.color = color;
        }
    }
}
