/*
 * Moves a player body through its Rigidbody. It handles running, floor and wall jumps, timed
 * dashes, hovering levitations and a spring-held Sticky mode, along with the sound, gamepad
 * vibration, controller light, ring, speed-line and particle feedback tied to them. Init has to
 * run first, because it caches the controller, colliders, rigidbody and feedback objects that
 * later methods use. Collision callbacks record contacts, and FixedUpdate reduces them each
 * physics step into m_lowestCollisionDotThisFrame and m_collidingNormal. The per-frame Update pass
 * then turns these into the m_colliding grace timer before it decides on jumps and dashes.
 * Force-based motion and dash motion run in FixedUpdate, and the enum order of Mode lets
 * presentation modes switch features on one step at a time.
 */
using UnityEngine;
using lemon;
using System.Collections.Generic;
using Event = lemon.Event;

namespace flatHeroes
{
/// <summary>
/// One instance drives one player body. It uses the Rigidbody and the Collider already on its
/// object. Every input read passes this instance to the owner's PlayerController, which Init
/// registers it with.
/// </summary>
public class PlayerMovement : MonoBehaviour
{
    /// <summary>
    /// IsModeOrHigher compares modes by their numeric order, so the presentation values must stay
    /// in the order their features unlock. Player, Sticky and Off sit below all of them, which is
    /// why many checks add an explicit mode == Mode.Player test.
    /// </summary>
    public enum Mode
    {
        Player,
        Sticky,
        Off,
        PresentationSlideBase,
        PresentationSlideDrag,
        PresentationSlideJump,
        PresentationSlideAirControl,
        PresentationSlideVariableJump,
        PresentationSlideWallJump,
        PresentationSlideDash,
        PresentationLevitation,
        PresentationSlideTweakVariableJump,
        PresentationSlideTweakAirControl,
        PresentationDashAzp,
        PresentationStickToWall,
        PresentationVariableLevitation,
        PresentationGhostJump,
        Presentation200FPS,
        FinishedMovement,
        PresentationPhysics,
        PresentationSoundEffects,
        PresentationTrails,
        PresentationDashCircles,
        PresentationVibration,
        PresentationParticles
    }
    /// <summary>
    /// Recorded by SetModeCircle and SetModeSquare, which also swap which collider is enabled.
    /// </summary>
    public enum Shape
    {
        Square,
        Circle
    }

    /// <summary>
    /// Ends of the contiguous presentation range read by IsMovementMode and NumPresentationStates.
    /// With the current enum order they span values 3 through 24, which gives 22 presentation
    /// states.
    /// </summary>
    public static Mode s_firstPresentationMode = Mode.PresentationSlideBase;
    public static Mode s_lastMode = Mode.PresentationParticles;
    /// <summary>
    /// Update checks this every frame. While it is true, Player mode switches to
    /// PresentationSlideBase; while it is false, any presentation mode switches back to Player.
    /// </summary>
    public bool forcePresentationMode;
    /// <summary>
    /// These tuning fields are public, but GameMovementPresentationFixed rewrites m_speedAcc and
    /// m_friction and MovePresentationSlide rewrites m_jumpForce. Values written there stay in
    /// place when the mode returns to Player, where GameMovementFixed reads them.
    /// </summary>
    public float m_speedAcc = 23.0f;
    public float m_speedMax = 4.0f;
    public float m_jumpForce = 6.0f;
    public float m_friction = 1.4f;
    /// <summary>
    /// Weight of the upward part mixed into a jump direction. With 2, a floor jump goes straight
    /// up, while a jump off a side wall leaves at about 63 degrees above horizontal.
    /// </summary>
    public float m_jumpY = 2.0f;
    /// <summary>
    /// Rate at which upward speed is damped when jump is released mid-ascent, and the strength of
    /// the extra push when the stick points along gravity in the air.
    /// </summary>
    float m_controllableJumpForce = 10.0f;
    float m_controllableFallForce = 5.0f;
    /// <summary>
    /// A directional dash moves at m_dashForce for m_dashTime. With the defaults it covers about 14
    /// × 0.08 = 1.12 units, then keeps 10% of that speed.
    /// </summary>
    public float m_dashForce = 14.0f;
    public float m_dashTime = 0.08f;
    /// <summary>
    /// Static, so it applies to every player. When it is set, presentation modes act as if physics,
    /// sound, rings, particles and levitation were unlocked, and SetMode turns speed lines on.
    /// </summary>
    public static bool s_unlockAnimation = false;
    /// <summary>
    /// A levitation lasts at most m_maxLevitationTime. After the jump button is released it ends
    /// once m_minLevitationTime has passed, so with the defaults it holds between 0.07 and 0.5
    /// seconds.
    /// </summary>
    public float m_minLevitationTime = 0.07f;
    public float m_maxLevitationTime = 0.5f;
    /// <summary>
    /// Length of the hover started by StartShootingLevitation.
    /// </summary>
    float m_fixedShootLevitationTime = 0.1f;

    /// <summary>
    /// Scales the random changes to acceleration, friction, jump input and dash direction that are
    /// applied only in the Publishing build branch checked throughout this class; other builds
    /// ignore it.
    /// </summary>
    public float noobLevel;
    PlayerStats m_owner;
    PlayerController m_playerController;
    /// <summary>
    /// While set, GameMovement and MovePresentationSlide still age their timers but return before
    /// doing anything else.
    /// </summary>
    bool m_frozen;
    /// <summary>
    /// Signed contact clock. It counts up from 0 while m_colliding is non-negative and down from 0
    /// while it is negative, snapping to 0 at each switch. OnCollisionEnter reads a negative value
    /// as having been airborne before a landing.
    /// </summary>
    public float timeColliding;
    /// <summary>
    /// Normal of the contact most opposed to gravity, or the reverse of the dash direction after a
    /// dash hits something. Jumps push along it.
    /// </summary>
    Vector3 m_collidingNormal;
    /// <summary>
    /// Whether the contact that set m_collidingNormal belonged to an enemy. A dash keeps running
    /// through such a contact instead of stopping.
    /// </summary>
    bool m_lastCollisionWasEnemy = false;
    /// <summary>
    /// Contact grace timer. A floor contact sets it to m_timeToJumpAfterColliding and every frame
    /// subtracts the frame time. Above 0 means touching, or within the grace period after leaving.
    /// It keeps falling below 0 while airborne, and the dash and air-time checks read that negative
    /// value.
    /// </summary>
    float m_colliding;
    /// <summary>
    /// Countdown after a jump during which ProcessCollisionStay ignores contacts.
    /// </summary>
    float m_justJumped;
    /// <summary>
    /// True from a jump until a dash or a new contact clears it. Jump damping and the fast-fall
    /// check read it.
    /// </summary>
    bool m_inAirForJumping;
    /// <summary>
    /// Unit direction of the running dash, or zero during a levitation.
    /// </summary>
    Vector3 m_dashingDirection;
    /// <summary>
    /// Set by each dash and cleared by any collision. While it is set, a further air dash is
    /// possible only through the chain window.
    /// </summary>
    bool m_alreadyDashed;
    /// <summary>
    /// Time left to chain another dash after the current one ends. StartDashing sets it, and
    /// pressing jump during a dash sets it to -1.
    /// </summary>
    float m_multiDashTimer;
    /// <summary>
    /// Dashes since the player last touched a floor or wall. It shortens the chain window and
    /// triggers onTripleDash.
    /// </summary>
    int m_dashCounter = 0;

    /// <summary>
    /// Current contacts keyed by the other collider's GameObject. OnCollisionEnter adds or
    /// refreshes an entry, OnCollisionExit removes it, and FixedUpdate replays each entry every
    /// physics step.
    /// </summary>
    Dictionary<GameObject,Collision> m_activeCollisions = new Dictionary<GameObject, Collision>(8);
    /// <summary>
    /// Reusable buffer of keys to drop after FixedUpdate has finished enumerating
    /// m_activeCollisions.
    /// </summary>
    List<GameObject> m_toRemoveFromActiveCollisions = new List<GameObject>(4);

    /// <summary>
    /// Particle burst restarted by StartDashing and stopped by StopDashing.
    /// </summary>
    public ParticleSystem dashParticles;

    /// <summary>
    /// A landing vibrates only if the normal part of the impact speed exceeds
    /// landVibrationThreshold × 0.25, which is 1.125 with these values. The step and land strengths
    /// and times are copied into the non-HD actions before each use.
    /// </summary>
    [Header("Vibration")]
    float landVibrationThreshold = 4.5f;
    float startStepVibrationStrenght = 0.8f;
    float endStepVibrationStrenght = 0.4f;
    float vibrateStepTime = 0.09f;
    float startLandVibrationStrenght = 1.0f;
    float endLandVibrationStrenght = 1.0f;
    float vibrateLandTime = 0.16f;
    float vibrateHDLandTime = 0.05f;
    /// <summary>
    /// Two step actions for each vibration path, used in turn through m_stepIndex, so consecutive
    /// steps or dashes get different action objects. Init creates only the array that matches
    /// GamePad.SupportsHDVibration, and the same index walks whichever one exists.
    /// </summary>
    GamePadVibrateAction[] m_stepVibrateArray;
    GamePadVibrateHDAction[] m_stepVibrateHDArray;
    int m_stepIndex;
    GamePadVibrateAction m_landVibrate;
    GamePadVibrateHDAction m_landVibrateHD;
    /// <summary>
    /// Rings drawn along a dash path. Init sizes this array from numDashCircles, and ProcessDashing
    /// indexes it up to numDashCircles.
    /// </summary>
    Circle[] m_dashCircles = null;
    public int numDashCircles = 3;
    /// <summary>
    /// Ring schedule: a ring spawns when the remaining dash time drops below m_dashGoalCircle,
    /// which then falls by m_dashCircleStep. StartDashing sets these values.
    /// </summary>
    private float m_dashGoalCircle;
    private float m_dashCircleStep;
    private int m_currentDashCircle;
    public bool spawnCircles = true;
    public Vector3 m_dashCirclesAngleOffset = new Vector3(0.0f, 0.0f, 0.5f);
    /// <summary>
    /// Same schedule for speed lines, except that each step is random between the min and max
    /// values.
    /// </summary>
    float m_dashGoalSpeedLine;
    float m_dashSpeedLineStepMin;
    float m_dashSpeedLineStepMax;
    int m_numSpeedLines = 5;
    int m_currentDashSpeedLine;
    /// <summary>
    /// When set, vertical stick input accelerates and damps the body the same way horizontal input
    /// does, replacing fast-fall. Init clears it.
    /// </summary>
    public bool allowVerticalControl;
    public float expandRadius = 0.2f;
    public float expandTime = 0.1f;
    public float expandConcentricFactor = 1.2f;
    public float expandInDelay = 0.03f;
    /// <summary>
    /// Radius for the next dash ring. StartDashing resets it to expandRadius, and it shrinks by 0.9
    /// before each ring, so with the defaults the rings get 0.18, 0.162 and 0.1458.
    /// </summary>
    float currentRadius;
    public Ease expandInterpolation = Ease.Linear;
    /// <summary>
    /// Speed given to each of two sticky players that OnTriggerEnter pushes apart. It is static and
    /// shared by all players.
    /// </summary>
    public static float impactFactor = 2.0f;
    float m_dashCircleDistanceStep;
    Vector3 m_startDashPosition;

    /// <summary>
    /// Sticky spring tuning. Input speed is stickyFactor times stickick scale, stickyRangeFactor is
    /// the pull per unit of distance, and stickySpringFactor2 is the damping rate, all scaled by
    /// the x scale of the transform.
    /// </summary>
    public float stickyFactor = 4.0f;
    public float stickyRangeFactor = 4500.0f;
    public float stickySpringFactor2 = 59.0f;
    /// <summary>
    /// Sticky drift velocity. MoveStickUpdate integrates it into the transform position, and
    /// OnTriggerEnter sets it directly for both players.
    /// </summary>
    Vector3 m_stickySpeeed = Vector3.zero;
    float stickyInnertiaFactor = 0.3f;
    float stickyInnertiaDrag = 0.95f;

    /// <summary>
    /// Extra sticky push that is added for one MoveStickUpdate and then cleared.
    /// </summary>
    public Vector3 m_lastStikyImpact;

    /// <summary>
    /// Sticky anchor. It is a camera-local offset while parented to the main camera, and a world
    /// point otherwise; MoveStickUpdate converts it when the parent changes.
    /// </summary>
    public Vector3 stickyOffset = Vector3.zero;
    Transform m_stickyPreviousParent;

    /// <summary>
    /// Countdown after a sticky bump during which input cannot override m_stickySpeeed.
    /// </summary>
    float m_reactionUncontrol = 0.0f;

    public Mode mode = Mode.Off;
    /// <summary>
    /// The first value is a layer index, compared against GameObject.layer. The three after it are
    /// bit masks built in Init for the sphere casts.
    /// </summary>
    int m_layerIgnoreBullets;
    int m_wallLayer;
    int m_platformLayer;
    int m_enemyPlatformLayer;
    Shape m_movementShape;
    /// <summary>
    /// Burst that plays when two sticky players meet, created in Init.
    /// </summary>
    public FadeOutEmitter clap;
    Collider m_boxCollider;
    Collider m_sphereCollider;

    /// <summary>
    /// Shooting hover timer. It is -1 or 0 when idle and positive while the hover runs; a jump sets
    /// it back to -1.
    /// </summary>
    float m_shootingLevitation = -1.0f;
    
    /// <summary>
    /// Controller light pulse built in Init, a fade in followed by a fade out, and run by
    /// StartDashing.
    /// </summary>
    ActionList m_lightFeedback;
    GamepadLightIntensityInterpolation m_lightFeedbackIn;
    GamepadLightIntensityInterpolation m_lightFeedbackOut;

    Vector3 m_previousVelocity = new Vector3();

    /// <summary>
    /// Grace period granted by a floor contact. A jump is accepted while m_colliding is above 0, so
    /// the player can still jump for up to 0.22 seconds after walking off a ledge.
    /// </summary>
    float m_timeToJumpAfterColliding = 0.22f;
    /// <summary>
    /// Smallest dot of any contact normal with the gravity direction, gathered by
    /// ProcessCollisionStay since the last per-frame reset. With gravity down, a floor gives -1, a
    /// side wall 0 and a ceiling 1. The starting value 2 lies outside [-1, 1] and means no contact.
    /// </summary>
    float m_lowestCollisionDotThisFrame = 2.0f;
    /// <summary>
    /// Action that switches a player's mode through SetMode on its first step and then reports
    /// Stopped, so it can be queued in an action sequence.
    /// </summary>
    public class SetModeAction : Action
    {
        public Mode mode;
        public PlayerMovement target;
        public SetModeAction(PlayerMovement target, Mode mode)
        {
            this.mode = mode;
            this.target = target;
        }
        protected override ActionStatus Step()
        {
            target.SetMode(mode);
            return ActionStatus.Stopped;
        }
    }
    public Vector3 collidingNormal
    {
        get
        {
            return m_collidingNormal;
        }
    }
    
    public bool alreadyDashed
    {
        get
        {
            return m_alreadyDashed;
        }
    }

    /// <summary>
    /// Exposes m_colliding: positive while touching or within the grace period, and negative and
    /// falling while airborne.
    /// </summary>
    public float collidingTimer
    {
        get
        {
            return m_colliding;
        }
    }

    public bool inAirForJumping
    {
        get
        {
            return m_inAirForJumping;
        }
    }
    
    /// <summary>
    /// Remaining dash or levitation time. StartDashing sets it, ProcessDashing counts it down, and
    /// StopDashing sets it to 0. Any value above 0 means a dash is running.
    /// </summary>
    float m_dashing = -1.0f;

    /// <summary>
    /// Threshold on squared length, so stick input shorter than about 0.32 counts as no direction.
    /// </summary>
    float m_levitationDeadZone = 0.1f;

    /// <summary>
    /// Chain window tuning: a base window that shrinks by the multiplier for each dash already
    /// made, a floor at the minimum, and an extra slice that directional input spends.
    /// </summary>
    float m_multiDashWindow = 0.06f;
    float m_multiDashWindowExtraLevitation = 0.02f;
    float m_multiDashWindowMultiplier = 0.02f;
    float m_multiDashWindowMin = 0.015f;

    Rigidbody m_rigidBody;

    /// <summary>
    /// Static events shared by all players. Before each dispatch the dashing player's event data is
    /// stored in data.
    /// </summary>
    public static Event onDash = new Event();
    public static Event onTripleDash = new Event();
    public static Event onDashAttack = new Event();
    public static Event onDashLevitation = new Event();
    public static Event on10SecsOnAir = new Event();
 

    /// <summary>
    /// Set by OnLevelLoad. When true, GameMovementFixed bends horizontal movement along sloped
    /// floors in the coop waves mode.
    /// </summary>
    bool m_useDiagonalMovement;
    
	/// <summary>
	/// Sets up every cached reference and feedback object. Movement code dereferences these, so
	/// Init must run before the player enters a movement mode.
	/// </summary>
	public void Init(PlayerStats player)
    {
        m_owner = player;

        m_frozen = false;

        // NameToLayer gives an index. It is kept as is for m_layerIgnoreBullets and shifted into a
        // mask for the other three layers.
        m_layerIgnoreBullets = LayerMask.NameToLayer("BulletIgnoreCollision");
        m_wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
        m_platformLayer = 1 << LayerMask.NameToLayer("PlatformLayer");
        m_enemyPlatformLayer = 1 << LayerMask.NameToLayer("EnemyPlatformLayer");

        m_playerController = m_owner.GetComponent(typeof(PlayerController)) as PlayerController;
        // Registration lets the controller answer input queries that pass this instance.
        m_playerController.RegisterInput(this);

        allowVerticalControl = false;
        m_movementShape = Shape.Square;

        // The existing collider serves as the square shape. The added sphere starts disabled so
        // SetModeCircle can swap to it.
        m_boxCollider = GetComponent<Collider>();
        m_sphereCollider = gameObject.AddComponent<SphereCollider>();
        m_sphereCollider.enabled = false;

        // Each player gets its own numDashCircles rings, made from the loaded prefab and named
        // after the ring index and the player index.
        Circle tempCircle = Resources.Load("circle", typeof(Circle)) as Circle;
        m_dashCircles = new Circle[numDashCircles];
        for (int i = 0; i < numDashCircles; ++i) {
            m_dashCircles[i] = (Circle)Instantiate(tempCircle);
            m_dashCircles[i].name = "Circle Dash" + i + " P" + m_owner.GetPlayerIndex();
            m_dashCircles[i].numSegments = 32;
            m_dashCircles[i].Init();
        }

        // A death stops any running dash and its particles.
        m_owner.c_dieAndRespawn.playerDie.Subscribe(OnPlayerDeath);

        float clapY = 0.5f;
        // A two-particle burst spanning 0.5 left and right of centre. OnTriggerEnter moves it and
        // recolors it before each use.
        clap = new FadeOutEmitter(2, Vector3.right * clapY, Vector3.left * clapY, 0.1f, 0.3f);
        clap.color = StyleManager.Get().GetSpecialColor();
        clap.emitter.transform.localScale = Vector3.one * 0.32f;

        // The HD step actions start with all-zero curves because each use rewrites them. Only the
        // land action keeps fixed curves.
        if (GamePad.SupportsHDVibration()) {
            m_stepVibrateHDArray = new GamePadVibrateHDAction[2];

            m_stepVibrateHDArray[0] = new GamePadVibrateHDAction(0, VibrateDeviceHD.All,  new FloatInterpolation(0.0f, 0.0f, 0.0f, Ease.OutQuad),
                                                                                        new FloatInterpolation(0.0f, 0.0f, 0.0f, Ease.OutQuad),
                                                                                        new FloatInterpolation(0.0f, 0.0f, 0.0f, Ease.OutQuad), 
                                                                                        new FloatInterpolation(0.0f, 0.0f, 0.0f, Ease.OutQuad));

            m_stepVibrateHDArray[1] = new GamePadVibrateHDAction(0, VibrateDeviceHD.All,   new FloatInterpolation(0.0f, 0.0f, 0.0f, Ease.OutQuad), 
                                                                                        new FloatInterpolation(0.0f, 0.0f, 0.0f, Ease.OutQuad),
                                                                                        new FloatInterpolation(0.0f, 0.0f, 0.0f, Ease.OutQuad), 
                                                                                        new FloatInterpolation(0.0f, 0.0f, 0.0f, Ease.OutQuad));

            m_landVibrateHD = new GamePadVibrateHDAction(0, VibrateDeviceHD.All, new FloatInterpolation(1.0f, 0.5f, vibrateHDLandTime, Ease.OutQuad),
                                                                                new FloatInterpolation(120.0f, 200.0f, vibrateHDLandTime, Ease.OutQuad),
                                                                                new FloatInterpolation(0.0f, 0.0f, 0.0f, Ease.OutQuad), 
                                                                                new FloatInterpolation(0.0f, 0.0f, 0.0f, Ease.OutQuad));
     
        }
        else {
            m_stepVibrateArray = new GamePadVibrateAction[2];

            m_stepVibrateArray[0] = new GamePadVibrateAction(0, VibrateRotor.Weak, startStepVibrationStrenght, endStepVibrationStrenght, 0.1f, Ease.OutCubic);
            m_stepVibrateArray[1] = new GamePadVibrateAction(0, VibrateRotor.Weak, startStepVibrationStrenght, endStepVibrationStrenght, 0.1f, Ease.OutCubic);

            m_landVibrate = new GamePadVibrateAction(0, VibrateRotor.Strong,  startLandVibrationStrenght, endLandVibrationStrenght, 0.15f, Ease.OutQuad);
        }

        // The light fades in over the dash time and then fades out. StartDashing sets the
        // controller index on both parts before running the list.
        m_lightFeedbackIn = new GamepadLightIntensityInterpolation(0, 0.6f, m_dashTime, Ease.Linear);
        m_lightFeedbackOut = new GamepadLightIntensityInterpolation(0, 0.6f, 0.2f, m_dashTime, Ease.OutQuad);
        m_lightFeedback = new ActionList();
        m_lightFeedback.Add(m_lightFeedbackIn);
        m_lightFeedback.Add(m_lightFeedbackOut);

        // The rigidbody is cached last, so nothing earlier in Init may use m_rigidBody.
        m_rigidBody = GetComponent<Rigidbody>();

        // Each level load re-decides m_useDiagonalMovement.
        SaveLoadLevel.s_loadLevelEvent.Subscribe(OnLevelLoad);
    }

    /// <summary>
    /// Relies only on enum order. For Player, Sticky and Off it returns false against any
    /// presentation reference.
    /// </summary>
    public bool IsModeOrHigher(Mode reference)
    {
        if (mode >= reference)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// With the current enum this returns 24 - 3 + 1 = 22.
    /// </summary>
    public static int NumPresentationStates()
    {
        return (int)s_lastMode - (int)s_firstPresentationMode + 1;
    }
	
	/// <summary>
	/// Per-frame input and contact pass for the current mode. The matching physics pass runs in
	/// FixedUpdate, and Off does nothing here.
	/// </summary>
	void Update () 
    {
        switch (mode)
        {
            case Mode.Player:
            {
                GameMovement();
                // The switch takes effect next frame, since GameMovement has already run for this
                // one. Assigning mode directly bypasses SetMode, so speed lines are left as they
                // were.
                if (forcePresentationMode)
                {
                    mode = Mode.PresentationSlideBase;
                }
            }
            break;

            case Mode.Sticky:
                {
                    if (!PauseManager.Get().isPaused)
                    {
                        // Sticky movement stops while the game is paused. When the
                        // finishCatchWithLogo setting is on, it also waits for the Results state.
                        if (!TestSettings.Get().finishCatchWithLogo || Game.Get().GetState() == Game.State.Results)
                        {
                            MoveStickUpdate();
                        }
                    }
                }
                break;

            case Mode.PresentationSlideBase:
            case Mode.PresentationSlideDrag:
            case Mode.PresentationSlideJump:
            case Mode.PresentationSlideAirControl:
            case Mode.PresentationSlideVariableJump:
            case Mode.PresentationSlideWallJump:
            case Mode.PresentationSlideDash:
            case Mode.PresentationLevitation:
            case Mode.PresentationSlideTweakVariableJump:
            case Mode.PresentationSlideTweakAirControl:
            case Mode.PresentationDashAzp:
            case Mode.PresentationStickToWall:
            case Mode.PresentationVariableLevitation:
            case Mode.PresentationGhostJump:
            case Mode.Presentation200FPS:
            case Mode.FinishedMovement:
            case Mode.PresentationPhysics:
            case Mode.PresentationSoundEffects:
            case Mode.PresentationTrails:
            case Mode.PresentationDashCircles:
            case Mode.PresentationVibration:
            case Mode.PresentationParticles:
                {
                    // This switch back to Player also bypasses SetMode. The presentation step
                    // still runs once this frame.
                    if (!forcePresentationMode)
                    {
                        mode = Mode.Player;
                    }
                    MovePresentationSlide();
                }
                break;

            default:
                break;
        }
	}

    /// <summary>
    /// Runs every physics step. It first replays the stored contacts into the grounding data, then
    /// applies the physics part of the current mode.
    /// </summary>
    void FixedUpdate()
    {
        if (m_activeCollisions.Count > 0) {

            // With the box collider disabled, as in circle shape, stored contacts are discarded
            // instead of processed.
            if (!m_boxCollider.enabled) {
                m_activeCollisions.Clear();
            } else {
                foreach(KeyValuePair<GameObject, Collision> item in m_activeCollisions)
                {
                    // An entry is dropped when its collider is gone or disabled or its object is
                    // inactive, so it stops feeding the grounding data.
                    if (item.Value.collider == null || !item.Value.collider.enabled || !item.Key.activeInHierarchy) {
                        m_toRemoveFromActiveCollisions.Add(item.Key);
                    }
                    else {
                        ProcessCollisionStay(item.Value);
                    }
                }
                // Removal waits for this loop because changing a Dictionary while enumerating it
                // throws.
                for(int i = 0; i < m_toRemoveFromActiveCollisions.Count; ++i) {
                    m_activeCollisions.Remove(m_toRemoveFromActiveCollisions[i]);
                }
                m_toRemoveFromActiveCollisions.Clear();
            }
        }

        switch (mode)
        {
            case Mode.Player:
                {
                    GameMovementFixed();
                }
                break;
            
            case Mode.PresentationSlideBase:
            case Mode.PresentationSlideDrag:
            case Mode.PresentationSlideJump:
            case Mode.PresentationSlideAirControl:
            case Mode.PresentationSlideVariableJump:
            case Mode.PresentationSlideWallJump:
            case Mode.PresentationSlideDash:
            case Mode.PresentationLevitation:
            case Mode.PresentationSlideTweakVariableJump:
            case Mode.PresentationSlideTweakAirControl:
            case Mode.PresentationDashAzp:
            case Mode.PresentationStickToWall:
            case Mode.PresentationVariableLevitation:
            case Mode.PresentationGhostJump:
            case Mode.Presentation200FPS:
            case Mode.FinishedMovement:
            case Mode.PresentationPhysics:
            case Mode.PresentationSoundEffects:
            case Mode.PresentationTrails:
            case Mode.PresentationDashCircles:
            case Mode.PresentationVibration:
            case Mode.PresentationParticles:
                {
                    GameMovementPresentationFixed();
                }
                break;
            
            default:
                break;
        }
    }

    /// <summary>
    /// Advances a running dash or levitation by Time.deltaTime. That is the physics step when
    /// GameMovementFixed or GameMovementPresentationFixed calls it, and the frame time when the
    /// per-frame pass calls it during an enemy contact. The dash ends on timeout, on an early
    /// levitation release, or when a short sphere cast ahead hits a wall or platform layer;
    /// otherwise this schedules rings and speed lines and holds the dash velocity.
    /// </summary>
    void ProcessDashing()
    {
        m_dashing -= Time.deltaTime;
        if (m_dashing <= 0.0f)
        {
            // On timeout the body keeps 10% of dash speed, which is 1.4 with the default dash
            // force.
            m_rigidBody.velocity = m_dashingDirection * m_dashForce * 0.1f;
            StopDashing();
        }
        else
        {
            // A levitation ends early only once the jump button is released and at least
            // m_minLevitationTime has passed. m_dashing counts down from m_maxLevitationTime, so
            // the time passed is m_maxLevitationTime minus m_dashing.
            if (m_dashingDirection.sqrMagnitude < 0.001f && !m_playerController.GetJump(this) && m_dashing < m_maxLevitationTime - m_minLevitationTime)
            {
                StopDashing();
                return;
            }

            RaycastHit hitInfo;
            // A hit within 0.15 ahead is treated as landing on the obstacle. Speed is capped at 8,
            // the normal becomes the reverse dash direction, and the full grace time and a fresh
            // dash are granted, so the player can jump or dash again right away.
            if (Physics.SphereCast(transform.position, 0.1f, m_dashingDirection, out hitInfo, 0.15f, m_wallLayer | m_platformLayer | m_enemyPlatformLayer))
            {
                m_rigidBody.velocity = Vector3.ClampMagnitude(m_rigidBody.velocity, 8.0f);
                StopDashing();
                m_collidingNormal = -m_dashingDirection;
                m_colliding = m_timeToJumpAfterColliding;
                m_inAirForJumping = false;
                m_alreadyDashed = false;
            }
            else
            {
                // StartDashing sets m_currentDashCircle to the ring count to suppress rings in
                // modes before PresentationDashCircles.
                if (m_dashing < m_dashGoalCircle && m_currentDashCircle < numDashCircles && spawnCircles) {
                    // Rings scale with the owner's current scale relative to
                    // PlayerStats.defaultScale.
                    Vector3 circleScale = m_owner.transform.lossyScale / PlayerStats.defaultScale;
                    m_dashCircles[m_currentDashCircle].transform.localScale = circleScale;
                    // Ring i sits i + 1 distance steps from the dash start along the dash
                    // direction, scaled like the ring. With the defaults the steps are 0.224
                    // apart.
                    Vector3 offsetDashCircles = m_dashingDirection * m_dashCircleDistanceStep * (m_currentDashCircle + 1);
                    offsetDashCircles.Scale(circleScale);
                    m_dashCircles[m_currentDashCircle].transform.position = m_startDashPosition + offsetDashCircles;
                    // Points the ring along the dash direction, tilted by
                    // m_dashCirclesAngleOffset.
                    m_dashCircles[m_currentDashCircle].transform.LookAt(m_dashCircles[m_currentDashCircle].transform.position + m_dashingDirection + m_dashCirclesAngleOffset);
                    currentRadius *= 0.9f;
                    m_dashCircles[m_currentDashCircle].Expand(currentRadius, expandTime, expandConcentricFactor, expandInDelay, expandInterpolation).Start();
                    m_dashCircles[m_currentDashCircle].GetComponent<Renderer>().material.color = m_owner.GetColor();
                    if (TestSettings.Get().initialState == TestSettings.InitialState.TrailerBigger)
                    {
                        // In the TrailerBigger initial state, rings are parented under the
                        // scenario area so they move with it.
                        m_dashCircles[m_currentDashCircle].transform.parent = m_owner.playerManager.gameManagersSet.scenarioArea.transform;
                    }
                    m_dashGoalCircle -= m_dashCircleStep;
                    m_currentDashCircle++;
                }

                // Speed lines appear only while the owner's attack circle is attacking. The first
                // line of a dash also dispatches onDashAttack.
                if (m_dashing < m_dashGoalSpeedLine && m_currentDashSpeedLine < m_numSpeedLines && m_owner.c_attackCircle.IsAttacking())
                {
                    if (m_currentDashSpeedLine == 0)
                    {
                        onDashAttack.data = m_owner.playerEventData;
                        onDashAttack.Dispatch();
                    }
                    lemon.flat.SpeedLine speedLine = InstancePoolManager<lemon.flat.SpeedLine>.Get().GetInstance();
                    speedLine.transform.localScale = new Vector3(0.012f, 0.0f, 1.0f);
                    float attackCircleRadius = m_owner.c_attackCircle.insideRadius;
                    // The start point is random inside a square of side twice the attack circle's
                    // insideRadius, centred on the player.
                    Vector3 innerOffset = transform.position + new Vector3(UnityEngine.Random.Range(-attackCircleRadius, attackCircleRadius), UnityEngine.Random.Range(-attackCircleRadius, attackCircleRadius), 0.0f);
                    
                    speedLine.Prepare(m_dashingDirection, 0.2f, innerOffset);
                    speedLine.color = StyleManager.currentPalette.attack;
                    speedLine.Show().Execute();
                    if (TestSettings.Get().initialState == TestSettings.InitialState.TrailerBigger)
                    {
                        speedLine.transform.parent = m_owner.playerManager.gameManagersSet.scenarioArea.transform;
                    }
                    // With the defaults, the next line is scheduled 0.016 to about 0.027 seconds
                    // later, so at most five lines fit into one dash.
                    m_dashGoalSpeedLine -= UnityEngine.Random.Range(m_dashSpeedLineStepMin, m_dashSpeedLineStepMax);
                    m_currentDashSpeedLine++;
                }
                // Constant speed for the whole dash. A levitation has a zero direction, so this
                // holds the body still against gravity.
                m_rigidBody.velocity = m_dashingDirection * m_dashForce;
            }
        }
    }

    /// <summary>
    /// Holds the body still while the shooting hover timer runs. GameMovementFixed calls it only
    /// while airborne and not dashing. When the timer expires it zeroes the velocity once and
    /// leaves the timer at 0, which ends further calls.
    /// </summary>
    void ProcessShootingLevitation()
    {
        m_shootingLevitation -= Time.deltaTime;
        if (m_shootingLevitation <= 0.0f)
        {
            m_rigidBody.velocity = Vector3.zero * m_dashForce * 0.1f;
            m_shootingLevitation = 0;
        }
        else
        {
            m_rigidBody.velocity = Vector3.zero;
        }
    }

    /// <summary>
    /// Physics-step movement for Player mode. It applies horizontal acceleration or friction along
    /// the movement direction, then vertical control or fast-fall, then jump damping, and last the
    /// airborne dash or hover step. Every change is a velocity change scaled by Time.deltaTime,
    /// which here is the fixed step.
    /// </summary>
    void GameMovementFixed()
    {
        Vector3 gravityDirection = Physics.gravity.normalized;
        bool zeroGravity = (Physics.gravity.sqrMagnitude < 0.01f);
        Vector3 movementDirection = Vector3.right;

        float movement = m_playerController.GetMovement(this).x;
        float speed = Vector3.Dot(m_rigidBody.velocity, movementDirection);

        // On the coop waves mode with diagonal movement enabled and a floor-like contact (dot
        // below -0.2), movement bends from world right toward the surface tangent Cross(normal,
        // forward). On flat ground that tangent is right itself. The blend weight is m_colliding
        // over 0.22, so the tangent fully applies on contact and fades as the grace runs out.
        if (GameMode.current == Game.coopWaves && m_useDiagonalMovement && IsColliding() && Vector3.Dot(m_collidingNormal, gravityDirection) < -0.2f) {
            Vector3 wallProjectedRight = Vector3.Cross(m_collidingNormal, Vector3.forward);
            movementDirection = Vector3.Slerp(movementDirection, wallProjectedRight, m_colliding / m_timeToJumpAfterColliding);
        }

        // Accelerates only while input pushes in a direction whose speed is still under
        // m_speedMax. Every other case, including no input, applies friction proportional to the
        // current speed. For example, with a 0.02 step full input adds 23 × 0.02 = 0.46 per step
        // up to 4, and coasting at 6 loses 6 × 0.02 × 1.4 = 0.168.
        if ((movement > 0.0f && speed < m_speedMax) || (movement < 0.0f && speed > -m_speedMax))
        {
            if (Publishing.Get().build == Publishing.Build.Peru2019)
            {
                // In this build the acceleration becomes 23 plus a random value in [-18.4, 0]
                // times noobLevel times CeilToInt(time) mod 3. When that modulus is 0, the
                // acceleration stays at exactly 23.
                m_rigidBody.AddForce(movementDirection * (m_speedAcc + UnityEngine.Random.Range(-m_speedAcc * 0.8f, 0.0f) * noobLevel * (Mathf.CeilToInt(Time.time) % 3)) * Time.deltaTime * movement, ForceMode.VelocityChange);
            }
            else
            {
                m_rigidBody.AddForce(movementDirection * (m_speedAcc * Time.deltaTime * movement), ForceMode.VelocityChange);
            }
        }
        else
        {
            m_rigidBody.AddForce(-movementDirection * (speed * Time.deltaTime * m_friction), ForceMode.VelocityChange);
        }

        // Vertical control mirrors the horizontal rule on y: accelerate under the cap, otherwise
        // damp y speed by friction.
        if (allowVerticalControl)
        {
            movement = m_playerController.GetMovement(this).y;
            if ((movement > 0.0f && m_rigidBody.velocity.y < m_speedMax) || (movement < 0.0f && m_rigidBody.velocity.y > -m_speedMax))
            {
                if (Publishing.Get().build == Publishing.Build.Peru2019)
                {
                    m_rigidBody.AddForce(new Vector3(0.0f, (m_speedAcc + UnityEngine.Random.Range(-m_speedAcc, 0.0f) * noobLevel) * Time.deltaTime * movement, 0.0f), ForceMode.VelocityChange);
                }
                else
                {
                    m_rigidBody.AddForce(new Vector3(0.0f, m_speedAcc * Time.deltaTime * movement, 0.0f), ForceMode.VelocityChange);
                }
            }
            else
            {
                if (Publishing.Get().build == Publishing.Build.Peru2019)
                {
                    m_rigidBody.AddForce(-new Vector3(0.0f, m_rigidBody.velocity.y * Time.deltaTime * (m_friction + UnityEngine.Random.Range(-m_friction, m_friction) * noobLevel), 0.0f), ForceMode.VelocityChange);
                }
                else
                {
                    m_rigidBody.AddForce(-new Vector3(0.0f, m_rigidBody.velocity.y * Time.deltaTime * m_friction, 0.0f), ForceMode.VelocityChange);
                }
            }
        }
        else
        {
            // Fast-fall: once the grace has run out, pushing the stick more than 0.6 along gravity
            // adds up to 5 units per second of speed along gravity. It is skipped while a jump is
            // still rising faster than 1.
            float fallSpeed = Vector3.Dot(m_rigidBody.velocity, gravityDirection);
            if (!zeroGravity && m_colliding < 0.0f) {
                if (!m_inAirForJumping || fallSpeed >= -1.0f) {
                    Vector3 movementDirectionInput = (Vector3)m_playerController.GetMovement(this);
                    float controlableMovement = Vector3.Dot(movementDirectionInput, gravityDirection);
                    if (movementDirectionInput.sqrMagnitude > 0.5f && controlableMovement > 0.6f) {
                        m_rigidBody.AddForce(gravityDirection * controlableMovement * Time.deltaTime * m_controllableFallForce, ForceMode.VelocityChange);
                    }
                }
            }
        }

        // Variable jump height: while a jump rises faster than 1 with the button released, upward
        // speed shrinks by m_controllableJumpForce times itself per second. For example, rising at
        // 5 with a 0.02 step loses 1.
        if (!zeroGravity && m_inAirForJumping) {
            bool jumping = m_playerController.GetJump(this);
            float extraGravity = Vector3.Dot(m_rigidBody.velocity, gravityDirection);
            if (!jumping && extraGravity < -1.0f)
            {
                m_rigidBody.AddForce(-gravityDirection * extraGravity * Time.deltaTime * m_controllableJumpForce, ForceMode.VelocityChange);
            }
        }

        // Dash and hover physics run only after the grace timer has gone negative. A running dash
        // takes precedence over the shooting hover.
        if (m_colliding < 0.0f)
        {
            if (m_dashing > 0.0f)
            {
                ProcessDashing();
            }
            else if (m_shootingLevitation > 0.0f)
            {
                ProcessShootingLevitation();
            }
        }
    }

    /// <summary>
    /// Per-frame logic for Player mode. It ages the timers, converts the contact data that
    /// FixedUpdate gathered into the grace timer, then handles wall drop-off, jumps and dash input.
    /// The final reset of m_lowestCollisionDotThisFrame lets the following physics steps collect
    /// contacts afresh.
    /// </summary>
    void GameMovement()
    {
        m_rigidBody.WakeUp();
        // Timers age even while frozen. The early return then skips everything else, including the
        // contact reset at the end.
        m_colliding -= Time.deltaTime;
        m_justJumped -= Time.deltaTime;
        if (m_frozen)
        {
			return;
        }

        // Contact classification: floors (below -0.5) grant the full 0.22, walls and slopes (below
        // 0.2) ramp up at 3.2 per second within [0, 0.22], ceiling-like contacts (below 1) set 0,
        // and the no-contact value 2 leaves the timer decaying. At 60 fps a wall touched from 0
        // nets -0.0167 + 0.0533 ≈ 0.037 per frame, so it reaches 0.22 in about six frames.
        if (m_lowestCollisionDotThisFrame < -0.5f)
        {
            m_colliding = m_timeToJumpAfterColliding;
        }
        else if (m_lowestCollisionDotThisFrame < 0.2f)
        {
            m_colliding = Mathf.Clamp(m_colliding + Time.deltaTime * 3.2f, 0, m_timeToJumpAfterColliding);
        }
        else if (m_lowestCollisionDotThisFrame < 1.0f)
        {
            m_colliding = m_timeToJumpAfterColliding * 0.0f;
        }

        if (m_colliding < 0.0f)
        {
            timeColliding = Mathf.Min(0.0f, timeColliding - Time.deltaTime);
        }
        else
        {
            timeColliding = Mathf.Max(0.0f, timeColliding + Time.deltaTime);
        }

        // With gravity, this fires on every frame while m_colliding lies between -11 and -10,
        // which is roughly ten seconds after the grace ended.
        if (Physics.gravity.sqrMagnitude > 0.1f && m_colliding < -10.0f && m_colliding > -11.0f)
        {
            on10SecsOnAir.data = m_owner.playerEventData;
            on10SecsOnAir.Dispatch();
        }

        Vector3 gravityDirection = Physics.gravity.normalized;
        
        // Pushing along gravity with no surface within 0.6 beneath releases a contact. Against a
        // mostly sideways normal, with the input not pressing into it, the grace ends at once
        // (-0.01). Otherwise it is left at 0.01 and runs out on the next frames.
        if (m_colliding > 0.0f)
        {
            Vector3 movement = (Vector3)m_playerController.GetMovement(this);
			float movementInWallDirection = Vector3.Dot(movement, gravityDirection);
            RaycastHit hitInfo;
            if (movement.sqrMagnitude > 0.7f && movementInWallDirection > 0.5f && !Physics.SphereCast(transform.position, 0.1f, gravityDirection, out hitInfo, 0.6f, m_wallLayer | m_platformLayer | m_enemyPlatformLayer))
            {
                float collisionOrientationOffset = Vector3.Dot(m_collidingNormal, gravityDirection);
                float movementInNormal = Vector3.Dot(m_collidingNormal, movement);
                if (Mathf.Abs(collisionOrientationOffset) < 0.5f && movementInNormal > -0.2f)
                {
                    m_colliding = -0.01f;
                }
                else
                {
                    m_colliding = 0.01f;
                }
            }
        }

		bool zeroGravity = (Physics.gravity.sqrMagnitude < 0.01f);
        // Jumps work from any contact whose normal is less than 0.5 along gravity, which covers
        // floors and walls, and from any contact in zero gravity. Touching such a surface also
        // resets the chained-dash counter.
        if (m_colliding > 0.0f)
        {
            if (Vector3.Dot(m_collidingNormal, gravityDirection) < 0.5f || zeroGravity)
            {
                m_dashCounter = 0;
                if (m_playerController.GetJumpDown(this))
                {
                    if (m_owner.playerManager != null) {
                        m_owner.playerManager.gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.Jump, m_owner.gameObject);
                    }
                    else {
                        SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.Jump, m_owner.gameObject);
                    }
                    if (zeroGravity)
                    {
                        m_rigidBody.velocity += m_collidingNormal * m_jumpForce;
                    }
                    else
                    {
                        // Example with gravity down: a floor normal (0,1) gives (0,1) + (0,2) =
                        // (0,3), which normalizes to (0,1), so +6 straight up. A wall normal (1,0)
                        // gives (1,2), which normalizes to about (0.447, 0.894), adding about
                        // (2.68, 5.37).
                        m_rigidBody.velocity += (m_collidingNormal - gravityDirection * m_jumpY).normalized * m_jumpForce;        
                    }

                    // m_justJumped makes ProcessCollisionStay ignore contacts for 0.05 seconds, so
                    // the surface being left does not ground the player again. Setting m_colliding
                    // to 0 makes it negative on the next frame, which opens the dash branch.
                    m_justJumped = 0.05f;
                    m_colliding = 0.0f;
                    m_inAirForJumping = true;

                    // A jump cancels any pending shooting hover.
                    m_shootingLevitation = -1.0f;

                }
            }
        }
        if (!zeroGravity && m_inAirForJumping)
        {
            bool jumping = m_playerController.GetJump(this);

            if (Publishing.Get().build == Publishing.Build.Peru2019 && UnityEngine.Random.value * 10.0f < noobLevel)
            {
                jumping = !jumping;
            }
        }

        // Dash input is read only after the grace has run out, so pressing jump during the grace
        // period jumps instead of dashing.
        if (m_colliding < 0.0f)
        {
            if (m_dashing > 0.0f)
            {
                // A levitation turns into a directional dash as soon as the stick leaves zero.
                if (m_dashingDirection.sqrMagnitude < 0.001f)
                {
                    Vector3 dashDirection = (Vector3)m_playerController.GetMovement(this);
                    if (dashDirection.sqrMagnitude > 0.001f)
                    {
                        StartDashing(dashDirection.normalized);
                    }
                }

                // Pressing jump while a dash is still running sets the chain window to -1, so that
                // dash cannot be chained once it ends.
                if (m_playerController.GetJumpDown(this))
                {
                   m_multiDashTimer = -1.0f;
                }
            }
            else if (!m_alreadyDashed && m_playerController.GetJumpDown(this))
            {
                // The first air dash uses the stick direction normalized. A zero stick becomes a
                // levitation inside StartDashing.
                Vector3 dashDirection = (Vector3)m_playerController.GetMovement(this); 
                if (Publishing.Get().build == Publishing.Build.Peru2019)
                {
                    dashDirection += new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f), 0.0f) * noobLevel;
                }

                StartDashing(dashDirection.normalized);
            }
            else if (m_alreadyDashed && m_multiDashTimer > 0.0f)
            {
                // Chain window: this branch is reached only after the previous dash has ended, so
                // the window counts down from that moment.
                Vector3 dashDirection = (Vector3)m_playerController.GetMovement(this);
                float timeOffset = m_multiDashTimer;
                // Directional input spends m_multiDashWindowExtraLevitation of the window, so a
                // chained dash must come 0.02 seconds sooner than a chained levitation. For
                // example, a first window of 0.08 allows 0.06 for a dash.
                if (dashDirection.sqrMagnitude > m_levitationDeadZone)
                {
                    timeOffset -= m_multiDashWindowExtraLevitation;
                }
                m_multiDashTimer -= Time.deltaTime;
                if (timeOffset > 0.0f && m_playerController.GetJumpDown(this))
                {
                    if (Publishing.Get().build == Publishing.Build.Peru2019)
                    {
                        dashDirection += new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f), 0.0f) * noobLevel;
                    }
                    // onDashLevitation fires when a directional dash is chained into a levitation.
                    if (m_dashingDirection.sqrMagnitude > m_levitationDeadZone && dashDirection.sqrMagnitude <= m_levitationDeadZone)
                    {
                        onDashLevitation.data = m_owner.playerEventData;
                        onDashLevitation.Dispatch();
                    }
                    StartDashing(dashDirection.normalized);
                }
            }
        }
        else if (m_dashing > 0.0f)
        {
            // A dash that is still running at contact continues only if that contact was an enemy.
            // Otherwise it stops and keeps 10% of dash speed.
            if (m_lastCollisionWasEnemy)
            {
                ProcessDashing();
            }
            else
            {
                StopDashing();
                m_rigidBody.velocity = m_dashingDirection * m_dashForce * 0.1f;
            }
        }

        // Resets to the no-contact value so the next physics steps can record a fresh minimum.
        m_lowestCollisionDotThisFrame = 2.0f;
    }

    /// <summary>
    /// Sticky mode moves the transform directly rather than the rigidbody. The player drifts with
    /// input around an anchor point, is pulled back by a damped spring, is kept within a small
    /// radius of the anchor, and stays at its original z.
    /// </summary>
    void MoveStickUpdate()
    {
        m_rigidBody.WakeUp();
        Vector3 stickyMagneticPoint;
        // Parented to the main camera, the anchor follows the camera because the offset is
        // transformed into world space every frame.
        if (transform.parent == Camera.main.transform)
        {
            stickyMagneticPoint = Camera.main.transform.TransformPoint(stickyOffset);
        }
        else
        {
            // When the player leaves the camera parent, the offset is converted once into the
            // world point it mapped to, and from then on it is used as a fixed world anchor.
            if (m_stickyPreviousParent != transform.parent)
            {
                stickyOffset = Camera.main.transform.TransformPoint(stickyOffset);
            }
            stickyMagneticPoint = stickyOffset;
        }
        m_stickyPreviousParent = transform.parent;

        m_reactionUncontrol -= Time.deltaTime;
        Vector3 localInput = (Vector3)m_playerController.GetMovement(this);
        // Input replaces the drift velocity with input × 4 × scale, unless a bump has locked
        // control for m_reactionUncontrol seconds.
        if (localInput.sqrMagnitude > 0.1f && m_reactionUncontrol <= 0.0f)
        {
            m_stickySpeeed = localInput * stickyFactor * transform.localScale.x;
        }
        
        Vector3 previousPosition = transform.position;

        // Drift and the one-frame impact move the body at 7 × scale times their sum per second.
        transform.position += Time.deltaTime * (m_stickySpeeed + m_lastStikyImpact) * 7.0f * transform.localScale.x;

        Vector3 toDestiny = stickyMagneticPoint - transform.position;
        toDestiny = new Vector3(toDestiny.x, toDestiny.y, 0.0f);

        // The body is kept within 0.225 × scale of the anchor in XY. Beyond that radius it is
        // placed back on the boundary.
        float maxDistance = 0.15f * transform.localScale.x * 1.5f;
        if (toDestiny.sqrMagnitude > Mathf.Pow(maxDistance, 2.0f))
        {
            transform.position = stickyMagneticPoint - toDestiny.normalized * maxDistance;
        }

        // Spring and damping: at scale 1 and 60 fps, each unit of distance adds 4500 / 60 = 75 to
        // the drift, and damping removes 59 / 60, about 98%, of the drift each frame.
        m_stickySpeeed += toDestiny * Time.deltaTime * stickyRangeFactor * transform.localScale.x;
        m_stickySpeeed -= m_stickySpeeed * Time.deltaTime * stickySpringFactor2 * transform.localScale.x;

        m_lastStikyImpact = Vector3.zero;
        // Only x and y change, so the sticky motion never alters the z set before it.
        transform.position = new Vector3(transform.position.x, transform.position.y, previousPosition.z);
    }

    /// <summary>
    /// Physics-step movement for the presentation modes. Horizontal behaviour, friction and jump
    /// damping here move from instant and rigid toward Player-like physics as the mode advances,
    /// and a running dash is advanced here while airborne.
    /// </summary>
    void GameMovementPresentationFixed()
    {
        // From PresentationPhysics on, or when unlocked, rotation about z is released so
        // collisions can spin the body. Earlier modes keep that rotation frozen too.
        if (IsModeOrHigher(Mode.PresentationPhysics) || s_unlockAnimation)
        {
            m_rigidBody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
        }
        else
        {
            m_rigidBody.constraints = RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
        }
        float movement = m_playerController.GetMovement(this).x;
        if ((movement > 0.0f && m_rigidBody.velocity.x < m_speedMax) || (movement < 0.0f && m_rigidBody.velocity.x > -m_speedMax))
        {
            // Below PresentationSlideDrag, velocity is set directly to input × m_speedMax while
            // grounded, which gives an instant start.
            if (!IsModeOrHigher(Mode.PresentationSlideDrag))
            {
                if (IsModeOrHigher(Mode.PresentationSlideAirControl) || m_colliding > 0.0f)
                {
                    m_rigidBody.velocity = new Vector3(movement * m_speedMax, m_rigidBody.velocity.y, 0.0f);
                }
            }
            else if (IsModeOrHigher(Mode.PresentationSlideAirControl) || m_colliding > 0.0f) {
                // From PresentationSlideDrag on, acceleration is used instead, and these writes
                // change the public m_speedAcc that Player mode also reads: 23 with physics
                // unlocked, 19.5 before that, and 12 in the air until
                // PresentationSlideTweakAirControl.
                if (IsModeOrHigher(Mode.PresentationPhysics) || s_unlockAnimation)
                {
                    m_speedAcc = 23.0f;
                }
                else
                {
                    m_speedAcc = 19.5f;
                }
                if (m_colliding <= 0.0f && !IsModeOrHigher(PlayerMovement.Mode.PresentationSlideTweakAirControl))
                {
                    m_speedAcc = 12.0f;
                }
                if (Publishing.Get().build == Publishing.Build.Peru2019)
                {
                    m_rigidBody.AddForce(new Vector3((m_speedAcc + UnityEngine.Random.Range(-m_speedAcc * 0.8f, 0.0f) * noobLevel * (Mathf.CeilToInt(Time.time) % 3)) * Time.deltaTime * movement, 0.0f, 0.0f), ForceMode.VelocityChange);
                }
                else
                {
                    m_rigidBody.AddForce(new Vector3(m_speedAcc * Time.deltaTime * movement, 0.0f, 0.0f), ForceMode.VelocityChange);
                }
            }
        }
        else
        {
            // Without pushing input, base modes stop instantly on the ground. From
            // PresentationSlideDrag on, friction is 0.2, or 1.4 once physics is unlocked. The 20
            // assigned first remains only in base modes, and every one of these values stays in
            // m_friction.
            m_friction = 20.0f;
            if (!IsModeOrHigher(Mode.PresentationSlideDrag))
            {
                if (m_colliding > 0)
                {
                    m_rigidBody.velocity = new Vector3(0.0f, m_rigidBody.velocity.y, m_rigidBody.velocity.z);
                }
            }
            else
            {
                if (IsModeOrHigher(Mode.PresentationPhysics) || s_unlockAnimation)
                {
                    m_friction = 1.4f;
                }
                else if (IsModeOrHigher(Mode.PresentationSlideDrag))
                {
                    m_friction = 0.2f;
                }

                if (IsModeOrHigher(Mode.PresentationSlideAirControl) || m_colliding > 0.0f)
                {
                    m_rigidBody.AddForce(-new Vector3(m_rigidBody.velocity.x * Time.deltaTime * m_friction, 0.0f, 0.0f), ForceMode.VelocityChange);
                }
            }
        }

        if (allowVerticalControl)
        {
            movement = m_playerController.GetMovement(this).y;
            if ((movement > 0.0f && m_rigidBody.velocity.y < m_speedMax) || (movement < 0.0f && m_rigidBody.velocity.y > -m_speedMax))
            {
                if (Publishing.Get().build == Publishing.Build.Peru2019)
                {
                    m_rigidBody.AddForce(new Vector3(0.0f, (m_speedAcc + UnityEngine.Random.Range(-m_speedAcc, 0.0f) * noobLevel) * Time.deltaTime * movement, 0.0f), ForceMode.VelocityChange);
                }
                else
                {
                    m_rigidBody.AddForce(new Vector3(0.0f, m_speedAcc * Time.deltaTime * movement, 0.0f), ForceMode.VelocityChange);
                }
            }
            else
            {
                if (Publishing.Get().build == Publishing.Build.Peru2019)
                {
                    m_rigidBody.AddForce(-new Vector3(0.0f, m_rigidBody.velocity.y * Time.deltaTime * (m_friction + UnityEngine.Random.Range(-m_friction, m_friction) * noobLevel), 0.0f), ForceMode.VelocityChange);
                }
                else
                {
                    m_rigidBody.AddForce(-new Vector3(0.0f, m_rigidBody.velocity.y * Time.deltaTime * m_friction, 0.0f), ForceMode.VelocityChange);
                }
            }
        }

        Vector3 gravityDirection = Physics.gravity.normalized;
        bool zeroGravity = Physics.gravity.sqrMagnitude < 0.01f;

        // From PresentationSlideVariableJump on, jump damping matches Player mode. In the plain
        // jump modes the air flag is cleared on the first step, so at most one damping step
        // applies and jump height does not depend on the button.
        if (!zeroGravity)
        {
            if (IsModeOrHigher(Mode.PresentationSlideVariableJump))
            {
                if (m_inAirForJumping)
                {
                    bool jumping = m_playerController.GetJump(this);
                    float extraGravity = Vector3.Dot(m_rigidBody.velocity, gravityDirection);
                    if (!jumping && extraGravity < -1.0f)
                    {
                        m_rigidBody.AddForce(-gravityDirection * extraGravity * Time.deltaTime * m_controllableJumpForce, ForceMode.VelocityChange);
                    }
                }
            }
            else if (IsModeOrHigher(Mode.PresentationSlideJump))
            {
                if (m_inAirForJumping)
                {
                    m_inAirForJumping = false;
                    bool jumping = false;
                    float extraGravity = Vector3.Dot(m_rigidBody.velocity, gravityDirection);
                    if (!jumping && extraGravity < -1.0f)
                    {
                        m_rigidBody.AddForce(-gravityDirection * extraGravity * Time.deltaTime * m_controllableJumpForce, ForceMode.VelocityChange);
                    }
                }
            }
        }

        // Airborne dashes advance on the physics step, as in Player mode.
        if (m_colliding < 0.0f && m_dashing > 0.0f)
        {
            ProcessDashing();
        }
    }

    /// <summary>
    /// Per-frame logic for presentation modes, a staged copy of GameMovement in which jump, wall
    /// jump and dash switch on as the mode advances. It differs in that ceiling-like contacts leave
    /// half the grace time, wall drop-off only drains the timer, and dashes cannot be chained.
    /// </summary>
    void MovePresentationSlide()
    {
        m_rigidBody.WakeUp();
        m_colliding -= Time.deltaTime;
        m_justJumped -= Time.deltaTime;
        if (m_frozen)
        {
			return;
        }

        if (m_lowestCollisionDotThisFrame < -0.5f)
        {
            m_colliding = m_timeToJumpAfterColliding;
        }
        else if (m_lowestCollisionDotThisFrame < 0.2f)
        {
            m_colliding = Mathf.Clamp(m_colliding + Time.deltaTime * 3.2f, 0, m_timeToJumpAfterColliding);
        }
        else if (m_lowestCollisionDotThisFrame < 1.0f)
        {
            // Unlike GameMovement, a ceiling-like contact leaves half the grace time here: 0.11
            // seconds.
            m_colliding = m_timeToJumpAfterColliding * 0.5f;
        }

        if (m_colliding < 0.0f)
        {
            timeColliding = Mathf.Min(0.0f, timeColliding - Time.deltaTime);
        }
        else
        {
            timeColliding = Mathf.Max(0.0f, timeColliding + Time.deltaTime);
        }

        Vector3 gravityDirection = Physics.gravity.normalized;
        // Holding down with no ground within 0.6 drains the grace by an extra 1.2 × frame time per
        // frame, but not below 0.05. Because the check runs only above 0.05, the timer decays at
        // the normal rate after that. The cast radius here is 1.0 rather than 0.1.
        if (m_colliding > 0.05f)
        {
			Vector3 movement = (Vector3)m_playerController.GetMovement(this);
            RaycastHit hitInfo;
            float movementInWallDirection = Vector3.Dot(movement, gravityDirection);
            if (movement.sqrMagnitude > 0.7f && movementInWallDirection > 0.5f && !Physics.SphereCast(transform.position, 1.0f, gravityDirection, out hitInfo, 0.6f, m_wallLayer | m_platformLayer | m_enemyPlatformLayer))
            {
                m_colliding = Mathf.Max(m_colliding - Time.deltaTime*1.2f, 0.05f);
            }
        }

        bool zeroGravity = (Physics.gravity.sqrMagnitude < 0.01f);
        if (m_colliding > 0.0f)
        {
            // No jump happens before PresentationSlideJump, and below PresentationSlideWallJump
            // only floor contacts (OnFloor) allow one.
            if ((Vector3.Dot(m_collidingNormal, gravityDirection) < 0.5f && (OnFloor() || IsModeOrHigher(PlayerMovement.Mode.PresentationSlideWallJump))) || zeroGravity)
            {
                if (m_playerController.GetJumpDown(this) && IsModeOrHigher(PlayerMovement.Mode.PresentationSlideJump))
                {
                    if (IsModeOrHigher(Mode.PresentationSoundEffects) || s_unlockAnimation) {
                        if (m_owner.playerManager != null) {
                            m_owner.playerManager.gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.Jump, m_owner.gameObject);
                        }
                        else {
                            SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.Jump, m_owner.gameObject);
                        }
                    }
                    // The PresentationSlideJump mode itself jumps a little higher, at 6.4. Later
                    // modes set m_jumpForce back to 6.0, and whichever value was written stays in
                    // the field.
                    if (mode == PlayerMovement.Mode.PresentationSlideJump)
                    {
                        m_jumpForce = 6.4f;
                    }
                    else if (IsModeOrHigher(Mode.PresentationSlideJump))
                    {
                        m_jumpForce = 6.0f;
                    }

                    if (zeroGravity)
                    {
                        m_rigidBody.velocity += m_collidingNormal * m_jumpForce;
                    }
                    else
                    {
                        m_rigidBody.velocity += (m_collidingNormal - gravityDirection * m_jumpY).normalized * m_jumpForce;
                    }
                    // Before PresentationSlideAirControl, horizontal speed after a jump snaps to
                    // ±m_speedMax if it was above 2 in magnitude, and to zero otherwise.
                    if (!IsModeOrHigher(Mode.PresentationSlideAirControl))
                    {
                        float movement = 0.0f;
                        if (Mathf.Abs(m_rigidBody.velocity.x) > 2.0f) {
                            movement = Mathf.Sign(m_rigidBody.velocity.x) * m_speedMax;
                        }
                        m_rigidBody.velocity = new Vector3(movement, m_rigidBody.velocity.y, m_rigidBody.velocity.z);
                    }
                                        
                    m_justJumped = 0.05f;
                    m_colliding = 0.0f;
                    m_inAirForJumping = true;
                }
            }
        }
        if (!zeroGravity && m_inAirForJumping)
        {
            bool jumping = m_playerController.GetJump(this);

            if (Publishing.Get().build == Publishing.Build.Peru2019 && UnityEngine.Random.value * 10.0f < noobLevel)
            {
                jumping = !jumping;
            }
        }

        // Dashing needs PresentationSlideDash. While a dash runs this pass does nothing more,
        // because GameMovementPresentationFixed advances it.
        if (m_colliding < 0.0f && IsModeOrHigher(Mode.PresentationSlideDash))
        {
            if (m_dashing > 0.0f)
            {
            }
            else if (!m_alreadyDashed && m_playerController.GetJumpDown(this))
            {
                Vector3 dashDirection = (Vector3)m_playerController.GetMovement(this);
                if (Publishing.Get().build == Publishing.Build.Peru2019) {
                    dashDirection += new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f), 0.0f) * noobLevel;
                }

                StartDashing(dashDirection.normalized);
            }
        }
        else if (m_dashing > 0.0f)
        {
            if (m_lastCollisionWasEnemy)
            {
                ProcessDashing();
            }
            else
            {
                StopDashing();
                m_rigidBody.velocity = m_dashingDirection * m_dashForce * 0.1f;
            }
        }

        m_lowestCollisionDotThisFrame = 2.0f;
    }

    /// <summary>
    /// Swaps to the sphere collider. FixedUpdate then discards stored contacts, because it checks
    /// only the box collider's enabled state.
    /// </summary>
    public void SetModeCircle()
    {
        m_movementShape = Shape.Circle;
        m_boxCollider.enabled = false;
        m_sphereCollider.enabled = true;
    }

    public void SetModeSquare()
    {
        m_movementShape = Shape.Square;
        m_boxCollider.enabled = true;
        m_sphereCollider.enabled = false;

    }

    public bool IsFrozen()
    {
        return m_frozen;
    }
	/// <summary>
	/// The kinematic body stops physics motion, and the per-frame movement passes return early
	/// while m_frozen is set.
	/// </summary>
	public void Freeze()
	{
		m_frozen = true;
        m_rigidBody.isKinematic = true;
	}

    /// <summary>
    /// Physics control returns only in Player or presentation modes. In Sticky or Off the body
    /// stays kinematic.
    /// </summary>
    public void UnFreeze()
    {
        m_frozen = false;
        if (IsMovementMode())
        {
            m_rigidBody.isKinematic = false;
        }
    }

    bool IsMovementMode()
    {
        int modeValue = (int)mode;
        return mode == Mode.Player || (modeValue >= (int)s_firstPresentationMode && modeValue <= (int)s_lastMode);
    }
    
    /// <summary>
    /// Restart this instance. Velocity reset and stops dashing
    /// </summary>
    public void Restart()
    {
        // Velocity writes are skipped while the body is kinematic, for example while frozen.
        if (!m_rigidBody.isKinematic)
        {
            m_rigidBody.velocity = Vector3.zero;
            m_rigidBody.angularVelocity = Vector3.zero;
        }
        transform.rotation = Quaternion.identity;
        StopDashing();
        ResetDash();
        // With zero grace the player counts as airborne from the next frame.
        m_colliding = 0.0f;
    }
    
    /// <summary>
    /// Registered in Init on the owner's death event.
    /// </summary>
    public void OnPlayerDeath(Event caller)
    {
        StopDashing();

    }

    /// <summary>
    /// Starts a directional dash for a non-zero direction, or a levitation for a zero one. It then
    /// resets the per-dash bookkeeping: chain window, dash counter and triple-dash event, air
    /// flags, particles, the ring and speed-line schedules, controller light and the onDash event.
    /// Every caller in this class passes a normalized vector, so the deadzone test separates zero
    /// from unit length.
    /// </summary>
    public void StartDashing(Vector3 dashDirection)
    {
        // The dash is recorded for replay before anything else, whichever branch follows.
        m_owner.c_replayablePlayer.RegisterDash (dashDirection);

        m_dashingDirection = dashDirection;
        // The sound plays in Player mode, from PresentationSoundEffects on, or when unlocked.
        if (m_dashingDirection.sqrMagnitude > m_levitationDeadZone)
        {
            if (IsModeOrHigher(PlayerMovement.Mode.PresentationSoundEffects) || mode == Mode.Player || s_unlockAnimation)
            {
                if (m_owner.playerManager != null) {
                    m_owner.playerManager.gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.PlayerDash, m_owner.gameObject);
                }
                else {
                    SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.PlayerDash, m_owner.gameObject);
                }
            }
            m_dashingDirection.Normalize();
            m_dashing = m_dashTime;

            if (GamePad.SupportsHDVibration())
            {
                // Takes the next of the two HD step actions and rewrites its curves for a short
                // dash buzz. The controller index is one less than the owner's controller index.
                GamePadVibrateHDAction dashVibration = m_stepVibrateHDArray[m_stepIndex];
                m_stepIndex++;
                m_stepIndex %= m_stepVibrateHDArray.Length;
                dashVibration.m_vibrateDevice = VibrateDeviceHD.All;
                dashVibration.m_lowAmplitude.Set(0.1f, 0.0f, 0.1f, Ease.OutQuad);
                dashVibration.m_lowFrequency.Set(160.0f, 200.0f, 0.1f, Ease.OutQuad);
                dashVibration.m_highAmplitude.Set(0.0f, 0.1f, 0.2f, Ease.OutQuad);
                dashVibration.m_highFrequency.Set(300.0f, 500.0f, 0.2f, Ease.OutQuad);
                dashVibration.SetGamePadIndex(m_owner.GetControllerIndex() - 1);
                dashVibration.ExecuteNow();
            }
        }
        else
        {
            // Levitation is allowed in Player mode, from PresentationLevitation on, or when
            // unlocked. Otherwise m_dashing is left unchanged, but the bookkeeping below still
            // runs.
            if (IsModeOrHigher(PlayerMovement.Mode.PresentationLevitation) || mode == Mode.Player || s_unlockAnimation)
            {
                if (IsModeOrHigher(PlayerMovement.Mode.PresentationSoundEffects) || mode == Mode.Player || s_unlockAnimation)
                {
                    if (m_owner.playerManager != null) {
                        m_owner.playerManager.gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.AirStop, m_owner.gameObject);
                    }
                    else {
                        SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.AirStop, m_owner.gameObject);
                    }
                }
                m_dashingDirection = Vector3.zero;
                m_dashing = m_maxLevitationTime;
                if (GamePad.SupportsHDVibration()) {
                    GamePadVibrateHDAction dashVibration = m_stepVibrateHDArray[m_stepIndex];
                    m_stepIndex++;
                    m_stepIndex %= m_stepVibrateHDArray.Length;
                    dashVibration.m_vibrateDevice = VibrateDeviceHD.All;
                    dashVibration.m_lowAmplitude.Set(0.0f, 0.0f, 0.0f, Ease.OutQuad);
                    dashVibration.m_lowFrequency.Set(0.0f, 0.0f, 0.0f, Ease.OutQuad);
                    dashVibration.m_highAmplitude.Set(0.0f, 0.1f, 0.1f, Ease.OutQuad);
                    dashVibration.m_highFrequency.Set(300.0f, 500.0f, 0.1f, Ease.OutQuad);
                    dashVibration.SetGamePadIndex(m_owner.GetControllerIndex() - 1);
                    dashVibration.ExecuteNow();
                }
            }
        }       

        // Worked windows with the defaults: counter 0 gives 0.06 + 0.02 = 0.08, counter 1 gives
        // 0.04 + 0.02 = 0.06, counter 2 gives 0.02 + 0.02 = 0.04, and from counter 3 on the 0.015
        // floor gives 0.035.
        m_multiDashTimer = Mathf.Max(m_multiDashWindowMin, m_multiDashWindow - m_multiDashWindowMultiplier * m_dashCounter) + m_multiDashWindowExtraLevitation;
        m_dashCounter++;
        // Fires once per chain, since the counter passes 3 only once until a floor or wall contact
        // resets it.
        if (m_dashCounter == 3) {
            onTripleDash.data = m_owner.playerEventData;
            onTripleDash.Dispatch();
        }
        // Using the air dash ends the jump state, so jump damping stops applying.
        m_alreadyDashed = true;
        m_inAirForJumping = false;

        dashParticles.Simulate(0.005f, true);
        dashParticles.startColor = m_owner.GetColor();
        dashParticles.startRotation = Mathf.Atan2(-transform.up.y, transform.up.x);
        dashParticles.Play();

        // Ring schedule with the defaults: step = 0.08 / 5 = 0.016, the first goal = 0.08 - 0.032
        // = 0.048, and the rings follow at 0.048, 0.032 and 0.016 seconds remaining, spaced 14 ×
        // 0.016 = 0.224 apart.
        m_dashCircleStep = m_dashTime / (numDashCircles + 2);
        m_dashGoalCircle = m_dashTime - 2.0f * m_dashCircleStep;
        m_dashCircleDistanceStep = m_dashForce * m_dashCircleStep;
        m_currentDashCircle = 0;
        // Modes before PresentationDashCircles, other than Player and unlocked play, mark every
        // ring as already spawned.
        if (!IsModeOrHigher(PlayerMovement.Mode.PresentationDashCircles) && mode != Mode.Player && !s_unlockAnimation)
        {
            m_currentDashCircle = numDashCircles;
        }

        // With five lines the step lies between 0.08 / 5 = 0.016 and 0.08 / 3 ≈ 0.027. The divisor
        // m_numSpeedLines - 2 must stay positive.
        m_dashSpeedLineStepMin = m_dashTime / m_numSpeedLines;
        m_dashSpeedLineStepMax = m_dashTime / (m_numSpeedLines - 2);
        m_dashGoalSpeedLine = m_dashTime - UnityEngine.Random.Range(m_dashSpeedLineStepMin, m_dashSpeedLineStepMax);
        m_currentDashSpeedLine = 0;
        // For a levitation both goals move below zero. ProcessDashing stops the dash before
        // m_dashing can reach them, so a levitation spawns no rings or speed lines.
        if (m_dashingDirection.sqrMagnitude < 0.01f)
        {
            m_dashGoalCircle -= m_dashTime;
            m_dashGoalSpeedLine -= m_dashTime;
        }

        m_startDashPosition = transform.position;
        currentRadius = expandRadius;

        // The light pulse runs only when the owner's controller provides this extension.
        Rewired.ControllerExtensions.DualShock4Extension extension = m_owner.c_playerController.GetDualShockExtension();
        if (extension != null)
        {
            m_lightFeedbackIn.controllerIndex = m_owner.GetControllerIndex() - 1;
            m_lightFeedbackOut.controllerIndex = m_owner.GetControllerIndex() - 1;
            m_lightFeedback.Execute();
        }

        onDash.data = m_owner.playerEventData;
        onDash.Dispatch();
    }
    
    /// <summary>
    /// Setting m_dashing to 0 ends the dash, so GetDashProgress reads 0 and GetDashDirection
    /// returns zero afterwards.
    /// </summary>
    public void StopDashing()
    {
        m_dashing = 0.0f;

        dashParticles.Stop();
    }

    public void ResetDash()
    {
        m_alreadyDashed = false;
    }

    /// <summary>
    /// Starts a 0.1 second hover only while airborne past the grace and when no hover is running.
    /// </summary>
    public void StartShootingLevitation()
    {
        if (m_colliding < 0.0f && m_shootingLevitation <= 0.0f)
        {
            m_shootingLevitation = m_fixedShootLevitationTime;
        }
    }

    /// <summary>
    /// Two sticky players touching bump apart. The first of the pair to get this callback starts
    /// the clap, and the check on both claps keeps the other callback from starting it again while
    /// the burst plays.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(PlayerStats.playerTag) && mode == Mode.Sticky)
        {
            PlayerMovement otherPlayer = other.GetComponent<PlayerMovement>();
            if (!clap.IsActive() && !otherPlayer.clap.IsActive())
            {
                clap.color = StyleManager.Get().GetSpecialColor();
                // Placed midway between the two players and 0.1 toward negative z.
                clap.emitter.transform.position = (m_owner.transform.position + other.transform.position) * 0.5f + Vector3.back * 0.1f;
                clap.Execute();
                // Equal and opposite pushes of impactFactor, with input locked for 0.7 seconds on
                // both players.
                Vector3 impactDir = (this.transform.position - otherPlayer.transform.position).normalized;
                m_stickySpeeed = impactDir * impactFactor;
                otherPlayer.m_stickySpeeed = -impactDir * impactFactor;
                m_reactionUncontrol = 0.7f;
                otherPlayer.m_reactionUncontrol = m_reactionUncontrol;
            }
        }
    }

    /// <summary>
    /// Records the contact for FixedUpdate, restores the air dash and, for platforms and walls,
    /// plays the step sound, vibration, landing rumble and contact particles. An active
    /// DangerObject plays the kill sound instead.
    /// </summary>
    private void OnCollisionEnter(Collision col) {

        // Re-entering the same object replaces its stored Collision instead of adding a duplicate
        // key.
        if (m_activeCollisions.ContainsKey(col.collider.gameObject)) {
            m_activeCollisions[col.collider.gameObject] = col;
        } else {
            m_activeCollisions.Add(col.collider.gameObject, col);
        }

        // Any new collision restores the air dash, whatever was hit.
        ResetDash();
        // This flag is true only for the platform tag. Walls pass the outer test separately and
        // change only the particle colour choice.
        bool isAPlatformOrWall = col.collider.CompareTag(Platform.platformTag);
        if (isAPlatformOrWall || col.collider.CompareTag(Wall.wallTag))
        {
            DangerObject danger = col.collider.GetComponent<DangerObject>();
            Wall wall = col.collider.GetComponent<Wall>();
            // Surfaces without a DangerObject, or with an inactive one, get landing feedback.
            if (danger == null || !danger.m_active)
            {
                Vector3 normal = col.contacts[0].normal;
                AudioSource stepSound = null;
                if (IsModeOrHigher(PlayerMovement.Mode.PresentationSoundEffects) || mode == Mode.Player || s_unlockAnimation)
                {
                    if (m_owner.playerManager != null) {
                        stepSound = m_owner.playerManager.gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.WalkStep, this.gameObject);
                    }
                    else {
                        stepSound = SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.WalkStep, this.gameObject);
                    }
                }

                if (GamePad.SupportsHDVibration())
                {
                    GamePadVibrateHDAction stepVibration = m_stepVibrateHDArray[m_stepIndex];
                    m_stepIndex++;
                    m_stepIndex %= m_stepVibrateHDArray.Length;
                    float angleMultiplier = 0.3f;
                    // The vibration pattern follows the contact normal: normal.y below -0.5 uses
                    // both sides, normal.x below -0.5 uses the right device, normal.x above 0.5
                    // uses the left, and anything else uses both.
                    if (normal.y < -0.5f)
                    {
                        stepVibration.m_vibrateDevice = VibrateDeviceHD.All;
                        stepVibration.m_lowAmplitude.Set(0.0f, 0.2f, 0.1f, Ease.Linear);
                        stepVibration.m_lowFrequency.Set(160.0f, 220.0f, 0.1f, Ease.Linear);
                        stepVibration.m_highAmplitude.Set(0.4f, 0.0f, 0.05f, Ease.Linear);
                        stepVibration.m_highFrequency.Set(300.0f, 400.0f, 0.05f, Ease.Linear);
                    }
                    else if (normal.x < -0.5f)
                    {
                        stepVibration.m_vibrateDevice = VibrateDeviceHD.Right;
                        stepVibration.m_lowAmplitude.Set(0.3f, 0.0f, 0.05f, Ease.Linear);
                        stepVibration.m_lowFrequency.Set(160.0f, 220.0f, 0.05f, Ease.Linear);
                        stepVibration.m_highAmplitude.Set(0.0f, 0.3f, 0.1f, Ease.Linear);
                        stepVibration.m_highFrequency.Set(300.0f, 400.0f, 0.1f, Ease.Linear);
                    }
                    else if (normal.x > 0.5f)
                    {
                        stepVibration.m_vibrateDevice = VibrateDeviceHD.Left;
                        stepVibration.m_lowAmplitude.Set(0.3f, 0.0f, 0.05f, Ease.Linear);
                        stepVibration.m_lowFrequency.Set(160.0f, 220.0f, 0.05f, Ease.Linear);
                        stepVibration.m_highAmplitude.Set(0.0f, 0.3f, 0.1f, Ease.Linear);
                        stepVibration.m_highFrequency.Set(300.0f, 400.0f, 0.1f, Ease.Linear);
                    }
                    else
                    {
                        stepVibration.m_vibrateDevice = VibrateDeviceHD.All;
                        stepVibration.m_lowAmplitude.Set(0.3f, 0.0f, 0.05f, Ease.Linear);
                        stepVibration.m_lowFrequency.Set(160.0f, 220.0f, 0.05f, Ease.Linear);
                        stepVibration.m_highAmplitude.Set(0.0f, 0.5f, 0.1f, Ease.Linear);
                        stepVibration.m_highFrequency.Set(300.0f, 400.0f, 0.1f, Ease.Linear);
                    }

                    stepVibration.SetGamePadIndex(m_owner.GetControllerIndex() - 1);
                    stepVibration.ExecuteNow();
                }
                else {
                    // The non-HD path alternates between the two rotor actions and refreshes their
                    // strength and time before each run.
                    GamePadVibrateAction stepVibration = m_stepVibrateArray[m_stepIndex];
                    m_stepIndex++;
                    m_stepIndex %= m_stepVibrateArray.Length;

                    stepVibration.SetGamePadIndex(m_owner.GetControllerIndex() - 1);
                    stepVibration.start = startStepVibrationStrenght;
                    stepVibration.end = endStepVibrationStrenght;
                    stepVibration.time = vibrateStepTime;
                    stepVibration.ExecuteNow();
                }
                // Landing strength is the impact speed times how well the velocity lines up with
                // the normal. For example, hitting a floor at 5 straight on gives 1 × 5 = 5, which
                // is above 1.125 and rumbles if the player was airborne (timeColliding below 0).
                float axisCollisionDot = Mathf.Abs(Vector3.Dot(normal, m_rigidBody.velocity.normalized));

                float landMultiplier = 0.25f;
                if (axisCollisionDot * col.relativeVelocity.magnitude > landVibrationThreshold * landMultiplier && timeColliding < 0.0f)
                {
                    if (GamePad.SupportsHDVibration())
                    {
                        m_landVibrateHD.SetGamePadIndex(m_owner.GetControllerIndex() - 1);
                        m_landVibrateHD.ExecuteNow();
                    }
                    else
                    {
                        m_landVibrate.SetGamePadIndex(m_owner.GetControllerIndex() - 1);
                        m_landVibrate.start = startLandVibrationStrenght;
                        m_landVibrate.end = endLandVibrationStrenght;
                        m_landVibrate.time = vibrateLandTime;
                        m_landVibrate.ExecuteNow();
                    }
                }
                SoundEffect soundEffect = SoundLibrary.Get().soundEffects[3];
                if (soundEffect.pitchModifier == SoundEffect.PitchModifier.basedOnSpeed && stepSound != null)
                {
                    stepSound.pitch = soundEffect.GetPitchBasedOnVelocity(col.relativeVelocity);
                }
                // One pooled particle effect is emitted per contact point.
                if (IsModeOrHigher(Mode.PresentationParticles) || mode == Mode.Player || s_unlockAnimation)
                {
                    foreach(ContactPoint contact in col.contacts) {
                        PlayerCollisionParticles particle = InstancePoolManager<PlayerCollisionParticles>.Get().GetInstance();
                        Color particleColor = Color.white;

                        // Particle colour comes from the scenario platforms' last palette colour
                        // for platforms, from the Wall component's colour type, or from the first
                        // child renderer's material. If none apply it is white.
                        if (isAPlatformOrWall) {
                            particleColor = StyleManager.currentPalette.GetColor(Game.Get().GetScenarioArea().c_scenarioPlatforms.lastColorIndex);
                        }
                        else if (wall != null) {
                            particleColor = StyleManager.currentPalette.GetColor(wall.colorType);
                        }
                        else if (col.collider.GetComponentInChildren(typeof(Renderer)) as Renderer) {
                            particleColor = (col.collider.GetComponentInChildren(typeof(Renderer)) as Renderer).material.color;
                        }

                        particle.color = particleColor;
                        particle.Setup(contact.point, contact.normal, col.relativeVelocity, m_alreadyDashed);
                        if (m_owner.playerManager != null)
                        {
                            particle.transform.parent = m_owner.playerManager.gameManagersSet.scenarioArea.transform;
                        }
                    }
                }
            } else {
                if (IsModeOrHigher(Mode.PresentationSoundEffects) || mode == Mode.Player || s_unlockAnimation)
                {
                    if (m_owner.playerManager != null) {
                        m_owner.playerManager.gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.DangerWallKill, col.transform.position);
                    }
                    else {
                        SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.DangerWallKill, col.transform.position);
                    }
                }
            }

        }
    }

    /// <summary>
    /// Removing a key that is not stored does nothing, so exits from contacts FixedUpdate already
    /// dropped are harmless.
    /// </summary>
    void OnCollisionExit(Collision col) {
        m_activeCollisions.Remove(col.collider.gameObject);
    }

    /// <summary>
    /// Replays one stored contact each physics step. It lowers m_lowestCollisionDotThisFrame and
    /// records the matching normal and enemy flag, and also clears the jump and dash flags.
    /// </summary>
    void ProcessCollisionStay(Collision col) {
        // Compares layer indices, which is why m_layerIgnoreBullets was kept unshifted.
        if (col.gameObject.layer != m_layerIgnoreBullets)
        {
            Rigidbody rigidbody = col.collider.attachedRigidbody;
            // Bodies lighter than half the player's mass never ground it.
            if (rigidbody != null && rigidbody.mass < m_rigidBody.mass * 0.5f)
            {
                return;
            }

            // Disabled colliders, colliders parented directly to this player, and enemies hit
            // while attacking are ignored.
            if (!col.collider.enabled || col.collider.transform.parent == transform || (col.collider.CompareTag(Enemy.enemyTag) && m_owner.c_attackCircle.IsAttacking()))
            {
                return;
            }

            // Skipped for 0.05 seconds after a jump so the surface just left does not count.
            if (m_justJumped <= 0.0f)
            {
                for (int i = 0; i < col.contacts.Length; ++i)
                {
                    // Only contacts that beat the current minimum update the normal and flags, so
                    // the contact most opposed to gravity wins across all stored collisions.
                    float dot = Vector3.Dot(col.contacts[i].normal, Physics.gravity.normalized);
                    if (dot < m_lowestCollisionDotThisFrame)
                    {
                        m_lowestCollisionDotThisFrame = dot;
                        m_lastCollisionWasEnemy = col.collider.CompareTag(Enemy.enemyTag);
                        m_collidingNormal = col.contacts[i].normal;
                        m_inAirForJumping = false;
                        m_alreadyDashed = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Diagonal movement is enabled only for levels whose name contains tornadoBoss.
    /// </summary>
    void OnLevelLoad(Event caller)
    {
        SaveLoadLevel.LoadLevelInfo levelInfo = (SaveLoadLevel.LoadLevelInfo)caller.data;
        if (levelInfo.levelName.Contains("tornadoBoss")) {
            m_useDiagonalMovement = true;
        } else {
            m_useDiagonalMovement = false;
        }
    }

    public void SetInAirForJumping(bool newInAirForJumping)
   {
       m_inAirForJumping = newInAirForJumping;
   }
	
   public Vector2 GetMovementDirection()
   {
       return m_playerController.GetMovement(this);
   }

   /// <summary>
   /// Touching, or within the grace period, with a normal that has any component against gravity.
   /// </summary>
   public bool OnFloor()
   {
       return m_colliding > 0.0f && Vector3.Dot(m_collidingNormal, Physics.gravity.normalized) < 0.0f;
   }

   public bool IsColliding()
   {
       return m_colliding > 0.0f;
   }

   /// <summary>
   /// Gives 1 at dash start falling to 0. A levitation starts at 0.5 / 0.08 = 6.25, because
   /// m_dashing begins at m_maxLevitationTime.
   /// </summary>
   public float GetDashProgress()
   {
       return m_dashing / m_dashTime;
   }

   /// <summary>
   /// Zero whenever no dash is running, even though m_dashingDirection keeps the last direction.
   /// </summary>
   public Vector3 GetDashDirection()
   {
       if (m_dashing > 0.0f)
       {
           return m_dashingDirection;
       }
       return Vector3.zero;
   }


    /// <summary>
    /// Sets the mode and switches the owner's speed lines to match. Sticky, Off,
    /// PresentationDashAzp, Presentation200FPS and PresentationDashCircles reach the default case
    /// and leave the speed lines as they were.
    /// </summary>
    public void SetMode(Mode mode)
    {
        this.mode = mode;
        switch (mode)
        {

            case Mode.Player:
            case Mode.PresentationSlideBase:
            case Mode.PresentationSlideDrag:
            case Mode.PresentationSlideJump:
            case Mode.PresentationSlideAirControl:
            case Mode.PresentationSlideVariableJump:
            case Mode.PresentationSlideWallJump:
            case Mode.PresentationSlideDash:
            case Mode.PresentationLevitation:
            case Mode.PresentationSlideTweakVariableJump:
            case Mode.PresentationSlideTweakAirControl:
            case Mode.PresentationStickToWall:
            case Mode.PresentationVariableLevitation:
            case Mode.PresentationGhostJump:
            case Mode.FinishedMovement:
            case Mode.PresentationPhysics:
            case Mode.PresentationSoundEffects:
            {
                // In these modes speed lines are shown only when unlocked.
                if (s_unlockAnimation)
                {
                    m_owner.c_speedLines.TurnOn().Execute();
                    m_owner.c_speedLines.enabled = true;
                }
                else
                {
                    m_owner.c_speedLines.TurnOff().Execute();
                    m_owner.c_speedLines.enabled = false;
                }
            }
            break;
        
            case Mode.PresentationTrails:
                {
                    m_owner.c_speedLines.TurnOn().Execute();
                    m_owner.c_speedLines.enabled = true;
                }
                break;

            case Mode.PresentationVibration:
                {
                    m_owner.c_speedLines.TurnOn().Execute();
                    m_owner.c_speedLines.enabled = true;
                }
                break;

            case Mode.PresentationParticles:
                {
                    m_owner.c_speedLines.TurnOn().Execute();
                    m_owner.c_speedLines.enabled = true;
                }
                break;

            default:
                break;
        }
    }
	
	/// <summary>
	/// Editor rays: red for the contact normal, cyan for the last dash direction, and a short green
	/// ray while a dash runs.
	/// </summary>
	void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawRay(transform.position, m_collidingNormal);

        Gizmos.color = Color.cyan;
        Gizmos.DrawRay(transform.position, m_dashingDirection);

        if (m_dashing > 0.0f)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawRay(transform.position, m_dashingDirection * 0.2f);
        }
    }

}

}
