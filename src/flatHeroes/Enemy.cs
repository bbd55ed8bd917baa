/*
 * Defines the shared base for pooled enemies: identity, spawn checks, damage and death accounting,
 * explosion effects and latching onto a player. An enemy built in Awake (which calls Init) is set
 * up for reuse by Reset each time it leaves a pool, then hooked to its managers by
 * HasSpawnedForEnemyManager. Subclasses drive BasicUpdate every frame, which also runs the
 * injection state started by StartInjection. Damage flows Hit → Die, keeping the EnemyManager's
 * damage and kill totals in step and dispatching static events. Static state (combo counters, the
 * shared ComboData, the ID counter) is shared by every enemy instance.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
/// <summary>
/// Subclasses must supply GetAppearSoundAction; most other behaviour is virtual and can be extended
/// by calling the base method.
/// </summary>
public abstract class Enemy : LemonObject
{
	/// <summary>
	/// Missle and ArrowRed have explicit values and the rest are implicit, so inserting a member
	/// renumbers every later one. Count is a sentinel: it sizes the combo dictionary and
	/// GetEnemyPool returns no pool for it.
	/// </summary>
	public enum Type
	{
	    Missle=0,
		ArrowRed=1,
		Ghost,
		Swapper,
		SwapperRed,
		Stomper,
		ShotgunMine,
		Ninja,
		SuperBomb,
		Javelin,
		Shooter,
		TargetSurround,
		MinigunSquared,
        Stretcher,
        Beamer,
		Jail,
		JailRed,
		Targeter,
		SeekingMine,
		Flocker,
		PiercingArrows,
        Gridder,
        BubbleCell,
        MiniArrow,
        CeilingBall,
        TriBeamer,
		Enforcer,
		MegaNinja,
		MegaMissile,

		SwapperBoss,
        SuddenBombBoss,
		FollowerTrailBoss,
		BomberBoss,
		BomberBossRed,
		HangingBoss,
		HangingBossRed,
		DasherBoss,
		DasherBossRed,
		TierBoss,
		DashKnotBoss,
		BombermanBoss,
		BombermanBossRed,
		BarsBoss,
		TornadoBoss,
		ShooterBoss,
		ShooterBossRed,

		BounceJumper,
		PlatformTrap,
		Rotor,
		HookingClaw,

		TrialTarget,
		StandStillTarget,
		SegmentMine,

		SUB_BomberBossBullet,
		SUB_BomberBossBomb,

		Count
	}

	/// <summary>
	/// Left at Count unless assigned; it feeds ComboData and the spawn check against Beamers.
	/// </summary>
	public Type enemyType = Type.Count;

    public Transform defaultParent;

    /// <summary>
    /// When true, Hit and Die skip the EnemyManager's damage and kill totals and GameStats, and Hit
    /// never triggers Die for this enemy.
    /// </summary>
    public bool extraEnemy;
    
	/// <summary>
	/// These are read once, when an InitEnemyExplosion variant builds the scale interpolation, so
	/// changing them afterwards does not affect an already built explosion.
	/// </summary>
	protected float m_explosionScaleMinDelay;
	protected float m_explosionScaleMaxDelay;
	protected float m_explosionScaleMinTime = 0.5f;
	protected float m_explosionScaleMaxTime = 0.6f;
	protected Ease m_explosionScaleEase = Ease.InCubic;
	public bool shouldAutoExplodeIfAlone;

    /// <summary>
    /// Injection state: while m_injectionTarget is non-null the enemy is parented to that player
    /// and BasicUpdate counts m_injectionTimer down; the previous parent, collider and kinematic
    /// flags are saved so RestoreAfterInjection can put them back.
    /// </summary>
    float m_injectionTimer;
    PlayerStats m_injectionTarget;
    Transform m_previousParent;
    bool m_previousColliderState;
    bool m_previousKinematicState;

    /// <summary>
    /// Damage accumulated toward 1.0 since the last Reset or Die; the same amount is reported to
    /// the EnemyManager through AddDamageEnemy and withdrawn by Die.
    /// </summary>
    float m_damageAdded = 0.0f;

    MeshSplitter m_enemyExplosionTriangles;
    ActionList m_enemyExplosionAction;
    /// <summary>
    /// Built in Awake as the subclass hide animation followed by m_removeAction, and returned by
    /// Hide.
    /// </summary>
    protected ActionList m_hideAction = new ActionList();
    ChunksExplodeOriginAction m_chunksExplodeAction;

    /// <summary>
    /// Subclass Init may assign this before Awake checks it; otherwise a RemoveEnemy for this enemy
    /// is used.
    /// </summary>
    protected Action m_removeAction;

	public bool initialized;

	/// <summary>
	/// Grows in BasicUpdate and is zeroed by Reset; GetAwesomeScore compares it against 2 seconds.
	/// </summary>
	public float timeAlive;

	public Vector3 dieImpact;
	public Vector3 dieImpactOrigin;
	public float dieImpactPower;

    public bool redMode { get; private set; }

	/// <summary>
	/// Combo counts per concrete enemy class (GetType), then per attack id. Created by the first
	/// Awake, so UpdateCombo requires at least one enemy to have woken.
	/// </summary>
	private static System.Collections.Generic.Dictionary<System.Type, System.Collections.Generic.Dictionary<int, int>> ms_comboCounter = null;

	/// <summary>
	/// Shared counter; each Reset takes the next value, so IDs keep growing across pool reuse and
	/// are never handed out twice in a run.
	/// </summary>
	private static int currentID = 0;
	public int uniqueID = -1;

	protected GameManagersSet m_gameManagersSet;
	protected EnemyManager m_enemyManager;

	public ReplayableEnemy replayableEnemy;

	/// <summary>
	/// Init runs before the hide action is assembled, so an Init override can provide its own
	/// m_removeAction and its own SetupHideAction state.
	/// </summary>
	void Awake()
	{
		m_gameManagersSet = GameManagersSet.main;
		m_enemyManager = EnemyManager.main;
		
		Init();

		if (m_removeAction == null )
		{
		    m_removeAction = new RemoveEnemy(this);
		}

		m_hideAction.name = name + " hide action";
		m_hideAction.Add(SetupHideAction());
		m_hideAction.Add(m_removeAction);	

        if (ms_comboCounter == null)
		{
			ms_comboCounter = new Dictionary<System.Type, Dictionary<int, int>>((int)Enemy.Type.Count);
		}
	}

    void Start()
    {
    }

	private ActionList m_anticipationAction;
	private AnticipationCircle.ShowAnticipationAction m_showAnticipationAction;

    /// <summary>
    /// Payload for the kill and combo events.
    /// </summary>
    public class ComboData : EventData
    {
        public PlayerStats killer;
        public Type enemyType;
		public int comboCount;
    }
    public static lemon.Event onEnemyKilled = new lemon.Event();
    public static lemon.Event onEnemyDie = new lemon.Event();
	public static lemon.Event onEnemyDamaged = new lemon.Event();
    public static lemon.Event onComboMultipleOf5 = new lemon.Event();
    /// <summary>
    /// One static instance is reused for every dispatch, so listeners see values overwritten by the
    /// next kill rather than a copy.
    /// </summary>
    private static ComboData m_combodata = new ComboData();

	public static string enemyTag = "Enemy";
    public enum DieCause
    {
        Unknown,
        PlayerAttack,
        PlayerBullet,
        SuperBomb,
        Overlapping,
        SelfDestroyed,
        Injection,
        Enemy,
        Count
    }

	protected enum DefaultColor
	{
		Enemy,
		Attack,
		Special,
		None
	}

	/// <summary>
	/// Starts true, cleared by Reset and set again by Freeze.
	/// </summary>
	protected bool m_fronzen = true;
	protected DefaultColor m_defaultColor;
	/// <summary>
	/// Only consulted by SetRedMode when red mode is off; None means no override.
	/// </summary>
	protected DefaultColor m_overrideDefaultColor = DefaultColor.None;

    /// <summary>
    /// Runs when the last enemy is killed by a player: it sets a minimum time on the EnemyManager
    /// and finishes it 0.2 seconds later, both started from one parallel list.
    /// </summary>
    ActionParallelList m_lastEnemySlowmo;

    /// <summary>
    /// Called from Awake; defaultParent falls back to the scenario area so Reset always has
    /// somewhere to reparent to.
    /// </summary>
    public virtual void Init()
    {
        if (defaultParent == null)
        {
			defaultParent = m_gameManagersSet.scenarioArea.transform;
        }

        initialized = true;

		if (TestSettings.Get().allowChangePaletteOnGame)
		{
			RegisterToPalleteChange();
		}

        m_lastEnemySlowmo = new ActionParallelList();
        m_lastEnemySlowmo.Add(new SetMinTimeAction(m_enemyManager, 0.2f));
        m_lastEnemySlowmo.AddWithDelay(new FinishMinTimeAction(m_enemyManager), 0.2f);
    }

    /// <summary>
    /// Prepares a pooled instance for another life: new ID, cleared death impact and damage,
    /// explosion pieces rebuilt and hidden, and any injection undone.
    /// </summary>
    public virtual void Reset()
    {
        uniqueID = currentID++;
        timeAlive = 0;
        m_fronzen = false;
		extraEnemy = false;

		dieImpact = Vector3.zero;
        dieImpactOrigin = Vector3.zero;
        dieImpactPower = 0.0f;

        // A replaying enemy keeps the parent the replay system gave it.
        if (replayableEnemy == null || !replayableEnemy.IsReplaying())
        {
            transform.parent = defaultParent;
        }

        m_damageAdded = 0.0f;

        if (m_enemyExplosionTriangles != null)
        {
            m_enemyExplosionTriangles.Reconstruct();
        }
        m_hideAction.Stop();
        // m_injectionTarget is nulled before the restore, which also nulls it; the restore puts
        // back the parent, collider and kinematic state saved by StartInjection.
        if (m_injectionTarget != null)
        {
            m_injectionTarget = null;
            RestoreAfterInjection();
        }
        if (m_enemyExplosionAction != null)
        {
            m_enemyExplosionAction.Stop();
        }
        if (m_enemyExplosionTriangles != null)
        {
            m_enemyExplosionTriangles.parent.SetActive(false);
        }

        // Only red or enemy palette colours are applied here; a Special default is applied later
        // by HasSpawnedForEnemyManager.
        if (initialized)
        {
			if (redMode)
			{
				color = m_enemyManager.palette.attack;
			}
			else
			{
				color = m_enemyManager.palette.enemy;
			}
        }
    }

	/// <summary>
	/// Only has an effect when the explosion was built by InitEnemyExplosion (a TriangleSplitter);
	/// otherwise nothing is set.
	/// </summary>
	public void SetExplosionTriangelsGeometryColorType(Palette.ColorType type)
	{
        TriangleSplitter triangleSplitter = m_enemyExplosionTriangles as TriangleSplitter;
        if (triangleSplitter != null)
        {
            triangleSplitter.colorType = type;
        }
	}

    /// <summary>
    /// Chooses the palette slot used by HasSpawnedForEnemyManager. Red always uses Attack; non-red
    /// uses Enemy unless m_overrideDefaultColor is set, e.g. override Special gives Special.
    /// </summary>
    public virtual void SetRedMode(bool enabled)
    {
		redMode = enabled;
		if (enabled)
		{
			m_defaultColor= DefaultColor.Attack;
		}
		else
		{
			m_defaultColor= DefaultColor.Enemy;
			if (m_overrideDefaultColor != DefaultColor.None)
			{
				m_defaultColor = m_overrideDefaultColor;
			}
		}
    }

    /// <summary>
    /// Empties every per-class combo count; safe to call before any enemy has woken because of the
    /// null check.
    /// </summary>
    public static void ResetCombos(lemon.Event caller)
    {
		if (ms_comboCounter != null)
		{
			ms_comboCounter.Clear();
		}
    }

    public virtual void Freeze()
    {
        m_fronzen = true;
    }

    /// <summary>
    /// Must be called by subclasses every frame for timeAlive and injection to advance.
    /// </summary>
    public void BasicUpdate()
    {
        BasicUpdate(Time.deltaTime);
    }

    public void BasicUpdate(float myDeltaTime)
    {
        timeAlive += myDeltaTime;

        if (m_injectionTarget != null)
        {
            // If the object was deactivated while latched, the state the injection changed is
            // restored and the target is dropped.
            if (!gameObject.activeInHierarchy)
            {
                RestoreAfterInjection();
                m_injectionTarget = null;
                return;
            }

            // During replay the latch stays in place but no timer, death or hit is simulated.
            if (replayableEnemy != null && replayableEnemy.IsReplaying())
            {
                return;
            }

            // Captured first because RestoreAfterInjection nulls m_injectionTarget, and Die still
            // needs the player.
            PlayerStats injectionTargetRef = m_injectionTarget;

            if (!m_injectionTarget.IsAlive())
            {
                RestoreAfterInjection();
                Die(injectionTargetRef, -1, Enemy.DieCause.SelfDestroyed);
                return;
            }

            // A player attacking while a non-red enemy is latched destroys it; red enemies are not
            // removed this way.
            if (m_injectionTarget.c_attackCircle.IsAttacking() && !redMode)
            {
                RestoreAfterInjection();
                Die(injectionTargetRef, -1, Enemy.DieCause.Injection);
                return;
            }

            // The timer only lands its hit when the player is not attacking, e.g. 1.0 s of
            // injection with 0.5 s frames hits on the second frame, unless an attack is in
            // progress.
            m_injectionTimer -= myDeltaTime;
            if (m_injectionTimer <= 0 && !m_injectionTarget.c_attackCircle.IsAttacking())
            {
                // The player is kept in a local so OnInjectionEnd receives it after the restore
                // clears the field.
                PlayerStats inj = m_injectionTarget;
                RestoreAfterInjection();
                inj.Hit(PlayerStats.KillCause.Enemy);

                OnInjectionEnd(inj);
                return;
            }
        }
    }

    /// <summary>
    /// Shorthand for a non-colliding triangle explosion built on this enemy's own GameObject.
    /// </summary>
    protected void InitEnemyExplosion(int tesselationLevel)
    {
        InitEnemyExplosion(gameObject, tesselationLevel, false);
    }
    protected VoronoiSplitter InitEnemyExplosionVoronoi(int numPieces, int relaxIterations, VoronoiSplitter.PointsComposition pointsComposition, bool addcollision, Material sharedMaterial)
    {
        return InitEnemyExplosionVoronoi(gameObject, numPieces, relaxIterations, pointsComposition, addcollision, sharedMaterial);
    }
    protected VoronoiSplitter InitEnemyExplosionVoronoi(int numPieces, int relaxIterations, VoronoiSplitter.PointsComposition pointsComposition, bool addcollision)
    {
        return InitEnemyExplosionVoronoi(gameObject, numPieces, relaxIterations, pointsComposition, addcollision);
    }
    protected VoronoiSplitter InitEnemyExplosionVoronoi(VoronoiSplitter reference, bool addcollision)
    {
        return InitEnemyExplosionVoronoi(gameObject, reference, addcollision, null);
    }
    protected VoronoiSplitter InitEnemyExplosionVoronoi(VoronoiSplitter reference, bool addcollision, Material sharedMaterial)
    {
        return InitEnemyExplosionVoronoi(gameObject, reference, addcollision, sharedMaterial);
    }
    protected VoronoiSplitter InitEnemyExplosionVoronoi(GameObject targetGameObject, VoronoiSplitter reference, bool addcollision)
    {
        return InitEnemyExplosionVoronoi(targetGameObject, reference, addcollision, null);
    }
    /// <summary>
    /// Builds the pieces from an existing VoronoiSplitter; passes 6 to Init when collision is
    /// requested, 2 otherwise. A second call only logs an error and replaces the stored splitter.
    /// </summary>
    protected VoronoiSplitter InitEnemyExplosionVoronoi(GameObject targetGameObject, VoronoiSplitter reference, bool addcollision, Material sharedMaterial)
    {
        if (m_enemyExplosionTriangles != null)
        {
            Debug.LogError("InitEnemyExplosion called twice!");
        }
        VoronoiSplitter vTriangles = targetGameObject.AddComponent<VoronoiSplitter>();
        if (addcollision)
        {
            vTriangles.Init(targetGameObject, reference, sharedMaterial, 6);
        }
        else
        {
            vTriangles.Init(targetGameObject, reference, sharedMaterial, 2);
        }
        m_enemyExplosionTriangles = vTriangles;

        InternalExplosionInit(targetGameObject);

        return vTriangles;
    }
    protected VoronoiSplitter InitEnemyExplosionVoronoi(GameObject targetGameObject, int numPieces, int relaxIterations, VoronoiSplitter.PointsComposition pointsComposition, bool addcollision)
    {
        return InitEnemyExplosionVoronoi(targetGameObject, numPieces, relaxIterations, pointsComposition, addcollision, null);
    }
    /// <summary>
    /// Same as the reference overload, but generates a new Voronoi split from the piece count,
    /// relaxation iterations and point composition.
    /// </summary>
    protected VoronoiSplitter InitEnemyExplosionVoronoi(GameObject targetGameObject, int numPieces, int relaxIterations, VoronoiSplitter.PointsComposition pointsComposition, bool addcollision, Material sharedMaterial)
    {
        if (m_enemyExplosionTriangles != null)
        {
            Debug.LogError("InitEnemyExplosion called twice!");
        }
        VoronoiSplitter vTriangles = targetGameObject.AddComponent<VoronoiSplitter>();
        if (addcollision)
        {
            vTriangles.Init(targetGameObject, numPieces, relaxIterations, pointsComposition, sharedMaterial, 6);
        }
        else
        {
            vTriangles.Init(targetGameObject, numPieces, relaxIterations, pointsComposition, sharedMaterial, 2);
        }
        m_enemyExplosionTriangles = vTriangles;

        InternalExplosionInit(targetGameObject);

        return vTriangles;
    }
    /// <summary>
    /// Triangle-based variant; the tessellation level goes straight to TriangleSplitter.Init with
    /// the same 6 or 2 choice as the Voronoi versions.
    /// </summary>
    protected void InitEnemyExplosion(GameObject targetGameObject, int tesselationLevel, bool addcollision)
    {
        if (m_enemyExplosionTriangles != null)
        {
            Debug.LogError("InitEnemyExplosion called twice!");
        }
        TriangleSplitter vTriangles = targetGameObject.AddComponent<TriangleSplitter>();
        if (addcollision)
        {
            vTriangles.Init(targetGameObject, tesselationLevel, 6);
        }
        else
        {
            vTriangles.Init(targetGameObject, tesselationLevel, 2);
        }
        m_enemyExplosionTriangles = vTriangles;

        InternalExplosionInit(targetGameObject);
    }

    /// <summary>
    /// Shared tail of every InitEnemyExplosion variant: parents the pieces under the target and
    /// builds a sequence that shows the pieces, blows them out from an origin while shrinking them,
    /// then hides them again.
    /// </summary>
    private void InternalExplosionInit(GameObject targetGameObject)
    {
        m_enemyExplosionTriangles.parent.transform.parent = targetGameObject.transform;

        m_chunksExplodeAction = new ChunksExplodeOriginAction(m_enemyExplosionTriangles, Vector3.zero, 0.0f);
        m_chunksExplodeAction.randomSizes = true;
        ActionParallelList chunksAction = new ActionParallelList();
        chunksAction.Add(m_chunksExplodeAction);
        // The shrink to 0.1 in x and y starts 0.01 s after the burst and uses the delay, time and
        // ease fields as they are at this moment.
        chunksAction.AddWithDelay(m_enemyExplosionTriangles.GenerateScaleInterpolation(new Vector3(0.1f, 0.1f, 1.0f), m_explosionScaleMinDelay, m_explosionScaleMaxDelay, m_explosionScaleMinTime, m_explosionScaleMaxTime, m_explosionScaleEase), 0.01f);

        m_enemyExplosionAction = new ActionList();
        ActionParallelList shatterActions = new ActionParallelList();
        shatterActions.Add(new ActivateGameObject(m_enemyExplosionTriangles.parent, true));
        shatterActions.Add(chunksAction);
        m_enemyExplosionAction.Add(shatterActions);

        m_enemyExplosionAction.Add(new ActivateGameObject(m_enemyExplosionTriangles.parent, false));
        // Pieces stay hidden until the explosion sequence's first step activates them.
        m_enemyExplosionTriangles.parent.SetActive(false);
    }

    /// <summary>
    /// Reconfigures the single shared chunk action and returns the same list each time, so an enemy
    /// plays one explosion at a time and must have called an InitEnemyExplosion variant first.
    /// </summary>
    protected Action EnemyExplosionAction(Vector3 origin, float power, Vector3 extraVelocity)
    {
        m_chunksExplodeAction.Set(origin, power, extraVelocity);
        return m_enemyExplosionAction;
    }

    protected Action EnemyExplosionAction(Vector3 origin, float power)
    {
        m_chunksExplodeAction.Set(origin, power);
        return m_enemyExplosionAction;
    }

	/// <summary>
	/// Overlapping ceiling balls are scheduled for death even when the spawn is then rejected for
	/// sitting on a Beamer.
	/// </summary>
	public virtual bool OnSpawn(float spawnedWithDelay)
	{
	    KillOverlappingEnemies();

        if (IsSpawningOverForbiddenEnemy())
        {
            return false;
        }

		return  true;
	}

    /// <summary>
    /// Only active CeilingBall instances are checked, within 0.7 units: one 0.6 units away gives
    /// 0.36 &lt; 0.49 and is killed.
    /// </summary>
    private void KillOverlappingEnemies()
    {
		float radius = 0.7f;
		float radiusSquared = radius * radius;

		Vector3 pos = transform.position;

		List<CeilingBall> ceilingBalls = InstancePoolManager<CeilingBall>.Get().GetActiveInstances();
		for (int i = 0; i < ceilingBalls.Count; ++i)
		{
			CeilingBall other = ceilingBalls[i];
			if (gameObject == other.gameObject)
			{
				continue;
			}
			Vector3 otherPos = other.transform.position;
			if ((otherPos - pos).sqrMagnitude < radiusSquared)
			{
				// The kill is delayed 0.7 seconds rather than done immediately.
				new DelayedAction(new KillEnemy(other), 0.7f).Execute();
			}
		}
    }

    /// <summary>
    /// Returns true when an active Beamer lies within 0.5 units (squared 0.25).
    /// </summary>
    private bool IsSpawningOverForbiddenEnemy()
    {
        float radius = 0.5f;
        float radiusSquared = radius * radius;

        Vector3 pos = transform.position;

		// Beamers, SuperBombs and Stretchers may spawn over Beamers; every other type is blocked.
		if (enemyType != Type.Beamer && enemyType != Type.SuperBomb && enemyType != Type.Stretcher)
		{
			List<Beamer> beamer = InstancePoolManager<Beamer>.Get().GetActiveInstances();
			for (int i = 0; i < beamer.Count; ++i)
			{
				Beamer other = beamer[i];
				Vector3 otherPos = other.transform.position;
				if ((otherPos - pos).sqrMagnitude < radiusSquared)
				{
					return true;
				}
			}
		}
		

        return false;
    }

	/// <summary>
	/// Binds the enemy to the managers it was spawned for, which may differ from the ones picked up
	/// in Awake, and registers it as created.
	/// </summary>
	public void HasSpawnedForEnemyManager(EnemyManager enemyManager, GameManagersSet gameManagersSet)
	{
		m_gameManagersSet = gameManagersSet;
		m_enemyManager = enemyManager;

		if (m_showAnticipationAction != null)
		{
			m_showAnticipationAction.Set(m_enemyManager);
		}
		m_enemyManager.NotifyEnemyCreated(this);

		// DefaultColor.None leaves the current colour unchanged.
		switch (m_defaultColor)
		{
		case DefaultColor.Enemy:
			color = m_enemyManager.palette.enemy;
			break;
		case DefaultColor.Attack:
			color = m_enemyManager.palette.attack;
            break;
        case DefaultColor.Special:
            color = m_enemyManager.palette.special;
            break;
        }
	}

	public void HasSpawnedForEnemyManager(GameManagersSet gameManagersSet)
	{
		HasSpawnedForEnemyManager(gameManagersSet.enemyManager, gameManagersSet);
    }

	/// <summary>
	/// Always the same list built in Awake, ending in the remove action.
	/// </summary>
	public override Action Hide()
	{
		return m_hideAction;
	}

	/// <summary>
	/// Creates the remove action on demand if Awake has not made it yet.
	/// </summary>
	public Action RemoveAction()
	{
		if (m_removeAction == null)
		{
			m_removeAction = new RemoveEnemy(this);
		}

		return m_removeAction;
	}

    /// <summary>
    /// Default hide: a 0.5 s hinge rotation around Vector3.down with an in-out sine ease;
    /// subclasses can override.
    /// </summary>
    protected virtual Action SetupHideAction()
    {
        RotationInterpolationHingeVector acAction = new RotationInterpolationHingeVector(transform, Vector3.down, 0.5f, Ease.InOutSin);
        return acAction;
    }

	private void SetupAnticipationAction()
	{
		m_showAnticipationAction = new AnticipationCircle.ShowAnticipationAction(transform, EnemyManager.main);
		m_anticipationAction = new ActionList();
		m_anticipationAction.Add(m_showAnticipationAction);
		m_anticipationAction.Add(new ExecuteAction(GetAppearSoundAction()));
	}

	/// <summary>
	/// Built once on first request, showing the anticipation circle and then firing the appear
	/// sound; HasSpawnedForEnemyManager later points the circle at the spawning manager if it
	/// already exists.
	/// </summary>
	protected Action GetAnticipationAction()
	{
		if (m_anticipationAction == null)
			SetupAnticipationAction();
		return m_anticipationAction;
	}

    abstract protected Action GetAppearSoundAction();

    /// <summary>
    /// Returns null outside the InGame state or when no player qualifies; ties keep the earlier
    /// player in the list.
    /// </summary>
    public PlayerStats FindClosestPlayer()
    {
        if (Game.Get().GetState() != Game.State.InGame)
        {
            return null;
        }
        float leastDistanceSquared = Mathf.Infinity;
        PlayerStats chosenPlayer = null;

        List<PlayerStats> activePlayers = m_gameManagersSet.playerManager.activePlayers;
        for (int i = 0, imax = activePlayers.Count; i < imax; i++)
        {
            PlayerStats player = activePlayers[i];
            // Dead players are skipped, and frozen players too unless they are being replayed.
            if (!player.IsAlive() || (player.IsFrozen() && (player.c_replayablePlayer == null || !player.c_replayablePlayer.IsReplaying())))
            {
                continue;
            }

            float distanceFromPlayer = (transform.position - player.transform.position).sqrMagnitude;
            if (distanceFromPlayer < leastDistanceSquared)
            {
                // With trailerStageHowTo on, players farther than 10 units (100 squared) are
                // ignored even if closest.
                if (TestSettings.Get().trailerStageHowTo)
                {
                    if (distanceFromPlayer > 10.0f*10.0f)
                    {
                        continue;
                    }
                }

                chosenPlayer = player;
                leastDistanceSquared = distanceFromPlayer;
            }
        }
        return chosenPlayer;
    }

	/// <summary>
	/// Compares only one coordinate, as an absolute difference; dead players are skipped, but
	/// frozen players are not.
	/// </summary>
	protected PlayerStats FindClosestPlayerOnAxis(Axis axis)
    {
        if (Game.Get().GetState() != Game.State.InGame)
        {
            return null;
        }
		float leastDistanceSquared = Mathf.Infinity;
		PlayerStats chosenPlayer = null;

		List<PlayerStats> activePlayers = m_gameManagersSet.playerManager.activePlayers;
		foreach (PlayerStats player in activePlayers)
		{
			if (!player.IsAlive())
			{
				continue;
			}
			float distanceFromPlayer = 0.0f;
			switch (axis)
			{
			case Axis.X:
                    distanceFromPlayer = Mathf.Abs(transform.position.x - player.transform.position.x);
				break;
			case Axis.Y:
                    distanceFromPlayer = Mathf.Abs(transform.position.y - player.transform.position.y);
				break;
			case Axis.Z:
                    distanceFromPlayer = Mathf.Abs(transform.position.z - player.transform.position.z);
					break;
			}
			if (distanceFromPlayer < leastDistanceSquared)
			{
				chosenPlayer = player;
				leastDistanceSquared = distanceFromPlayer;
			}
		}
		return chosenPlayer;
	}

    /// <summary>
    /// Latches onto the player: the Rigidbody (if any) goes kinematic and the Collider is disabled,
    /// with previous values saved first. A Collider on this GameObject is expected.
    /// </summary>
    protected void StartInjection(PlayerStats targetPlayer, float injectionTime)
    {
        m_injectionTarget = targetPlayer;
        m_injectionTimer = injectionTime;

        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null)
        {
            m_previousKinematicState = GetComponent<Rigidbody>().isKinematic;
            rb.isKinematic = true;
        }
        m_previousParent = transform.parent;
        transform.parent = m_injectionTarget.transform;
        m_previousColliderState = GetComponent<Collider>().enabled;
        GetComponent<Collider>().enabled = false;
    }

    /// <summary>
    /// Undoes StartInjection and clears the target; the kinematic flag is only restored when a
    /// Rigidbody exists.
    /// </summary>
    private void RestoreAfterInjection()
    {
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.isKinematic = m_previousKinematicState;
        }
        transform.parent = m_previousParent;
        GetComponent<Collider>().enabled = m_previousColliderState;
        m_injectionTarget = null;
    }

    /// <summary>
    /// Hook called after the injection's hit has landed on the player.
    /// </summary>
    protected virtual void OnInjectionEnd(PlayerStats playerKilled)
    {

    }

	/// <summary>
	/// Damage accumulates toward 1.0. Hits of 0.4, 0.4, 0.4: the first two report 0.8 to the
	/// manager; the third brings the total to 1.2, is withdrawn again, and Die removes the 0.8
	/// reported. The player argument is dereferenced when the hit is lethal.
	/// </summary>
	public virtual void Hit(float damage, PlayerStats player, DieCause dieCause)
    {
        // A single hit must stay below 1.0. A one-shot kill would skip AddDamageEnemy entirely.
        DebugTools.Assert(damage < 1.0f, "Hit damage have to be minor than 1.0");
        m_damageAdded += damage;

        if (!extraEnemy)
        {
            // Approximately catches float sums that land just under 1.0, e.g. ten hits of 0.1.
            if (m_damageAdded > 1.0f || Mathf.Approximately(m_damageAdded, 1.0f))
            {
                // The lethal hit is never reported, so Die withdraws exactly what AddDamageEnemy
                // received.
                m_damageAdded -= damage;
                Die(player, player.c_attackCircle.attackId, dieCause);
            }
            else
            {
                m_enemyManager.AddDamageEnemy(damage);
            }
        }

		onEnemyDamaged.Dispatch();
    }

    /// <summary>
    /// Counts kills per enemy class per attack id and fires onComboMultipleOf5 on every fifth one.
    /// </summary>
    public void UpdateCombo(PlayerStats player, int attackId)
    {
        System.Type type = GetType();
        Dictionary<int, int> comboCounter;
        if (!ms_comboCounter.ContainsKey(type))
        {
            comboCounter = new System.Collections.Generic.Dictionary<int, int>(32);
            ms_comboCounter.Add(type, comboCounter);
        }
        else
        {
            comboCounter = ms_comboCounter[type];
        }

        int combosCount = 0;
        // The first kill stores 1 but leaves combosCount at 0, so it can never fire; later kills
        // read back 2, 3, 4 and fire at 5, 10, and so on.
        if (!comboCounter.ContainsKey(attackId))
        {
            comboCounter.Add(attackId, 1);
        }
        else
        {
            comboCounter[attackId] = combosCount = comboCounter[attackId] + 1;
        }

        if (combosCount > 0 && combosCount % 5 == 0)
        {
            m_combodata.enemyType = enemyType;
            m_combodata.comboCount = combosCount;
            m_combodata.killer = player;
            onComboMultipleOf5.data = m_combodata;
            onComboMultipleOf5.Dispatch();
        }
    }

    /// <summary>
    /// Updates totals and events but does not hide or remove the enemy. Order matters: damage is
    /// withdrawn before the kill is counted, and the final-kill slowdown checks KilledAll last.
    /// </summary>
    public virtual void Die(PlayerStats player, int attackId, DieCause dieCause)
    {
        if (!extraEnemy)
        {
            m_enemyManager.RemoveDamageEnemy(m_damageAdded);
            m_enemyManager.AddKilledEnemy();
        }

        // -1 marks a death not tied to an attack, such as the injection paths, and skips combos.
        if (attackId != -1)
        {
            UpdateCombo(player, attackId);
        }

        m_damageAdded = 0.0f;

        onEnemyDie.Dispatch();
        // Only deaths with a killer raise onEnemyKilled; onEnemyDie is raised for every death.
        if (player != null)
        {
            m_combodata.enemyType = enemyType;
            m_combodata.comboCount = 1;
            m_combodata.killer = player;
            onEnemyKilled.data = m_combodata;
            onEnemyKilled.Dispatch();
        }

        if (!extraEnemy)
        {
            int playerIndex = player != null ? player.GetPlayerIndex() : -1;
            GameStats.OnEnemyDie(playerIndex);
        }

        if (replayableEnemy != null)
        {
            replayableEnemy.RegisterDie(player);
        }

        // The slowdown only plays for a player kill that leaves no enemies.
        if (player != null && m_enemyManager.KilledAll())
        {
            m_lastEnemySlowmo.Execute();
        }
    }

    /// <summary>
    /// Keeps the explosion pieces the same colour as the body.
    /// </summary>
    public override void SetColor(Color color)
    {
        base.SetColor(color);
        if (m_enemyExplosionTriangles != null)
        {
            m_enemyExplosionTriangles.color = color;
        }
    }

    /// <summary>
    /// Only notifies the manager; removal from the scene is left to the caller and the remove
    /// action.
    /// </summary>
    public virtual void Remove()
    {
		m_enemyManager.NotifyEnemyRemoved(this);
    }

	/// <summary>
	/// Registers only pieces that exist when it runs, so an explosion built after Init is not
	/// added.
	/// </summary>
	public virtual void RegisterToPalleteChange()
    {
        if (m_enemyExplosionTriangles != null)
        {
			for (int j = 0; j < m_enemyExplosionTriangles.numPieces; ++j)
			{
				EnemyManager.enemiesSwapperBunch.Add(m_enemyExplosionTriangles.pieces[j].GetComponent<Renderer>());
			}
        }
    }

    /// <summary>
    /// 0.5 for an enemy alive more than 2 seconds, otherwise 0.
    /// </summary>
    public virtual float GetAwesomeScore()
    {
        if (timeAlive > 2.0f)
        {
            return 0.5f;
        }

        return 0.0f;
    }

    /// <summary>
    /// Red variants share the pool of their base class, e.g. ArrowRed and Missle both use the
    /// Missile pool. Count, or any value outside the enum, falls to default and yields null.
    /// </summary>
    public static InstancePoolManagerBase GetEnemyPool(Type enemyType)
    {
        switch (enemyType)
        {
			case Enemy.Type.Missle:
			case Enemy.Type.ArrowRed:
				return InstancePoolManager<Missile>.Get();
			case Enemy.Type.Ghost:
				return InstancePoolManager<Ghost>.Get();
			case Enemy.Type.Swapper:
			case Enemy.Type.SwapperRed:
				return InstancePoolManager<Swapper>.Get();
			case Enemy.Type.Rotor:
				return InstancePoolManager<Rotor>.Get();
			case Enemy.Type.BounceJumper:
				return InstancePoolManager<BounceJumper>.Get();
			case Enemy.Type.PlatformTrap:
				return InstancePoolManager<PlatformTrap>.Get();
			case Enemy.Type.Stomper:
				return InstancePoolManager<Stomper>.Get();
			case Enemy.Type.ShotgunMine:
				return InstancePoolManager<ShotgunMine>.Get();
			case Enemy.Type.Ninja:
				return InstancePoolManager<Ninja>.Get();
			case Enemy.Type.SuperBomb:
				return InstancePoolManager<SuperBomb>.Get();
			case Enemy.Type.Javelin:
				return InstancePoolManager<Javelin>.Get();
			case Enemy.Type.Shooter:
				return InstancePoolManager<Shooter>.Get();
			case Enemy.Type.TargetSurround:
				return InstancePoolManager<TargetSurround>.Get();
			case Enemy.Type.SegmentMine:
				return InstancePoolManager<SegmentMine>.Get();
			case Enemy.Type.MinigunSquared:
				return InstancePoolManager<MinigunSquared>.Get();
			case Enemy.Type.Stretcher:
				return InstancePoolManager<Stretcher>.Get();
			case Enemy.Type.Beamer:
				return InstancePoolManager<Beamer>.Get();
			case Enemy.Type.Jail:
			case Enemy.Type.JailRed:
				return InstancePoolManager<Jail>.Get();
			case Enemy.Type.Targeter:
				return InstancePoolManager<Targeter>.Get();
			case Enemy.Type.SeekingMine:
				return InstancePoolManager<SeekingMine>.Get();
			case Enemy.Type.Flocker:
				return InstancePoolManager<Flocker>.Get();
			case Enemy.Type.PiercingArrows:
				return InstancePoolManager<PiercingArrows>.Get();
			case Enemy.Type.Gridder:
				return InstancePoolManager<Gridder>.Get();
			case Enemy.Type.BubbleCell:
				return InstancePoolManager<BubbleCell>.Get();
			case Enemy.Type.MiniArrow:
				return InstancePoolManager<MiniArrow>.Get();
			case Enemy.Type.CeilingBall:
				return InstancePoolManager<CeilingBall>.Get();
			case Enemy.Type.TriBeamer:
				return InstancePoolManager<TriBeamer>.Get();
			case Enemy.Type.Enforcer:
				return InstancePoolManager<Enforcer>.Get();
				
			case Enemy.Type.HookingClaw:
				return InstancePoolManager<HookingClaw>.Get();

			case Enemy.Type.MegaNinja:
				return InstancePoolManager<MegaNinja>.Get();

			case Enemy.Type.MegaMissile:
				return InstancePoolManager<MegaMissile>.Get();

			case Enemy.Type.SwapperBoss:
				return InstancePoolManager<SwapperBoss>.Get();
			case Enemy.Type.SuddenBombBoss:
				return InstancePoolManager<SuddenBombBoss>.Get();
			case Enemy.Type.FollowerTrailBoss:
				return InstancePoolManager<FollowerTrailBoss>.Get();
			case Enemy.Type.BomberBoss:
			case Enemy.Type.BomberBossRed:
				return InstancePoolManager<BomberBoss>.Get();
			case Enemy.Type.HangingBoss:
			case Enemy.Type.HangingBossRed:
				return InstancePoolManager<HangingBoss>.Get();
			case Enemy.Type.DasherBoss:
			case Enemy.Type.DasherBossRed:
				return InstancePoolManager<DasherBoss>.Get();
			case Enemy.Type.TierBoss:
				return InstancePoolManager<TierBoss>.Get();
			case Enemy.Type.DashKnotBoss:
				return InstancePoolManager<DashKnotBoss>.Get();
			case Enemy.Type.BombermanBoss:
			case Enemy.Type.BombermanBossRed:
				return InstancePoolManager<BombermanBoss>.Get();
			case Enemy.Type.BarsBoss:
				return InstancePoolManager<BarsBoss>.Get();
			case Enemy.Type.TornadoBoss:
				return InstancePoolManager<TornadoBoss>.Get();
			case Enemy.Type.ShooterBoss:
			case Enemy.Type.ShooterBossRed:
				return InstancePoolManager<ShooterBoss>.Get();


			case Enemy.Type.TrialTarget:
				return InstancePoolManager<TrialTarget>.Get();
			case Enemy.Type.StandStillTarget:
				return InstancePoolManager<StandStillTarget>.Get();

			case Enemy.Type.SUB_BomberBossBomb:
				return InstancePoolManager<BomberBossBomb>.Get();
			case Enemy.Type.SUB_BomberBossBullet:
				return InstancePoolManager<BomberBossBullet>.Get();
			default:
				return null;
        }
    }

	/// <summary>
	/// Takes an instance from the matching pool and sets red mode from the requested type; returns
	/// null when no pool exists.
	/// </summary>
	public static Enemy GetInstanceFromPool(Type enemyType)
	{
		InstancePoolManagerBase pool = GetEnemyPool(enemyType);
		if (pool == null)
		{
			return null;
		}

		Enemy instance = pool.GetInstanceObject().gameObject.GetComponent<Enemy>();	
		// Only the Red members turn red mode on; every other type, listed or not, turns it off so
		// a reused instance never keeps an earlier red state.
		switch (enemyType)
		{
			case Enemy.Type.Jail:
			case Enemy.Type.Missle:
			case Enemy.Type.Swapper:
			case Enemy.Type.HangingBoss:
			case Enemy.Type.DasherBoss:
				instance.SetRedMode(false);
				break;
			case Enemy.Type.JailRed:
			case Enemy.Type.ArrowRed:
			case Enemy.Type.SwapperRed:
			case Enemy.Type.BomberBossRed:
			case Enemy.Type.HangingBossRed:
			case Enemy.Type.DasherBossRed:
			case Enemy.Type.BombermanBossRed:
			case Enemy.Type.ShooterBossRed:
				instance.SetRedMode(true);
				break;
			default:
				instance.SetRedMode(false);
				break;
		}
		return instance;
	}
}

}
