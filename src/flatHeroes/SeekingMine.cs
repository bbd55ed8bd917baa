/*
 * A pooled enemy that appears, drifts slowly toward the nearest player, and speeds up once a
 * player comes within a set distance. It then counts down and explodes, and its growing trigger
 * hits players and other enemies. DoUpdate runs a state machine and, in the Patrolling and Seeking
 * states, calls ProcessSeeking, which steers by writing the Rigidbody's velocity and angular
 * velocity directly. Init must run before the first update, because it builds the circles, layer
 * masks and explosion action that Reset and TriggerExplosion reuse. Collision, trigger and Die
 * handlers push the mine off walls, platforms and hits, and Remove returns it to its pool.
 */
using System.Collections.Generic;
using UnityEngine;
using lemon;

namespace flatHeroes
{
  public class SeekingMine : Enemy
  {
    /// <summary>
    /// States advance in declaration order inside DoUpdate, except Off, which only Remove sets; Off
    /// makes a later Remove do nothing.
    /// </summary>
    private enum State
    {
      Anticipation,
      Appearing,
      Patrolling,
      Seeking,
      Exploding,
      Off
    }

    /// <summary>
    /// Dereferenced by Init, Reset and OnSpawn, so it must be assigned before any of them run.
    /// </summary>
    public lemon.TrailTail m_trailTail;

    // SETTINGS

    float m_timeToExplode;

    float m_acceleration = 20.0f;

    float m_maxSpeed = 2.0f;
    /// <summary>
    /// Speed cap that ProcessSeeking applies, set each update to 0.3 while Patrolling and 2.0 while
    /// Seeking.
    /// </summary>
    float m_currentMaxSpeed;

    float m_maxSpeedWhenPatrolling = 0.3f;

    /// <summary>
    /// Turn rate toward the target, while the avoidance value scales turning away from walls and
    /// platforms.
    /// </summary>
    float m_angularAcceleration = 200.0f;
    float m_angularAccelerationAvoidance = 400.0f;
    float m_angularMaxSpeed = 40.0f;

    float m_angularFriction = 3.5f;
    float m_friction = 2.0f;

    float m_repellingForce = 3.0f;
    float m_repellingFromAttackVelocity = 10.0f;

    float m_extraFrictionWhileStunned = 6.0f;
    /// <summary>
    /// Compared against squared distance, so 3 means a target within 3 units, which is a squared
    /// distance under 9.
    /// </summary>
    float m_minDistanceToFollow = 3.0f;

    /// <summary>
    /// Seconds left during which ProcessSeeking skips steering; 0.1 after hitting a wall or
    /// platform, 0.2 after being hit.
    /// </summary>
    float m_stunnedAfterAttack = 0.0f;

    bool m_paused = false;

    /// <summary>
    /// Cycles 0, 1, 2: the line-of-sight cast runs on stages 0 and 1 and the obstacle cast only on
    /// stage 0, spreading the physics queries over updates.
    /// </summary>
    int m_updateStage = 0;

    Circle m_circle;
    public Circle m_circlePulse;	

  	/// <summary>
  	/// Seconds spent in Seeking before the explosion; Reset copies it into m_timeToExplode.
  	/// </summary>
  	float m_explosionCountdown = 3.0f;

  	float m_defaultRadius = 0.3f;
  	float m_explosionRadius = 2.0f;

  	/// <summary>
  	/// During the first 0.2 s of life no line-of-sight cast is made.
  	/// </summary>
  	float m_prepareTime = 0.2f;

    PlayerStats m_currentTarget;

  	ActionParallelList m_explodeAction = new ActionParallelList ();
    ActionParallelList m_appearAction = new ActionParallelList ();
  	/// <summary>
  	/// Constructed with zero length; TriggerExplosion sets it to 0.2 s, and OnTriggerEnter applies
  	/// damage only while it is active.
  	/// </summary>
  	WaitAction m_damageWindow = new WaitAction (0.0f);
  	/// <summary>
  	/// Init resets this to the full circle animation length, so GetExplosionValues can report
  	/// progress across it.
  	/// </summary>
  	WaitAction m_activeExplosionState = new WaitAction (1.0f);

    Rigidbody m_myRigidbody;
    SphereCollider m_myCollider;

    /// <summary>
    /// Accumulates update time; above 2 it forces a new target and restarts at a random 0 to 0.5,
    /// so retargeting happens about every 1.5 to 2 s.
    /// </summary>
    float m_dynamicTargettingTimer = 0.0f;

    /// <summary>
    /// These hold bit masks (1 shifted by the layer index), not layer indices, for use as cast
    /// filters.
    /// </summary>
    private int m_wallLayer;
  	private int m_platformLayer;
    private int m_enemyLayer;

    State m_state;

    Color m_initColor;
    Color m_finalColor;

    float m_lifeTime = 0.0f;

    Vector3 dyingOrigin;

    /// <summary>
    /// Read on every spawn; half of it is the bound used by the platform-end test in
    /// ProcessSeeking.
    /// </summary>
    float m_scenarioWidth;

    /// <summary>
    /// Shared by every explosion; TriggerExplosion moves its origin to the mine's position before
    /// the explode action runs.
    /// </summary>
    PlayerChunkExplosionReaction m_chunksReact;

    /// <summary>
    /// Reconfigured for each player the explosion hits, with power 6 and the explosion radius.
    /// </summary>
    PlayerChunkExplosionReaction m_specificPlayerChunksReact;

	  public SeekingMine ()
	  {
    
  	}

    public override void Init()
    {
      m_circle = Circle.GenerateGameObject ();
      m_circle.name = "SeekingMine circle";

      m_circle.transform.parent = transform;
      m_circle.transform.localScale = Vector3.one;
      // Offset 0.01 toward negative local z, apart from the pulse circle, which sits at z zero.
      m_circle.transform.localPosition = - Vector3.forward * 0.01f;

      m_circle.inRadius = 0.0f;
  		m_circle.outRadius = m_defaultRadius;
  		m_circle.numSegments = 5;
  		m_circle.space = 0.0f; 		
  		m_circle.Init ();

      // With geometry shaders available, the circle's own renderer is disabled and the trail uses
      // a generated geometry type.
      if (lemon.graphic.GeneratedGeometriesManager.geometryShadersAvailable)
        m_circle.GetComponent<Renderer>().enabled = false;

      m_trailTail.geometryObject = lemon.GeneratedGeometryObject.Type.SeekingMinesTrails;
      m_trailTail.useGeometryShaders = true;

      Shader s = Shader.Find ("Transparent/Diffuse");

      m_circlePulse = lemon.Circle.GenerateGameObject ();
      m_circlePulse.material.shader = s;

      m_circlePulse.name = "SeekingMine circlePulse";

      m_circlePulse.transform.parent = transform;
      m_circlePulse.transform.localScale = Vector3.one;
      m_circlePulse.transform.localPosition = Vector3.zero;

      m_circlePulse.inRadius = 0.0f;
      m_circlePulse.outRadius = 0.0f;
      m_circlePulse.numSegments = 5;
      m_circlePulse.space = 0.0f;
      
      m_circlePulse.Init ();

      if (lemon.graphic.GeneratedGeometriesManager.geometryShadersAvailable)
        m_circlePulse.GetComponent<Renderer>().enabled = false;
      

      // Wall and platform masks steer avoidance; the enemy mask is inverted in the sight cast so
      // other enemies never block it.
      m_wallLayer = 1 << LayerMask.NameToLayer ("WallLayer");
      m_platformLayer = 1 << LayerMask.NameToLayer ("PlatformLayer");
      m_enemyLayer = 1 << LayerMask.NameToLayer ("Enemy") |
        1 << LayerMask.NameToLayer ("EnemyCollidesWithEnemies");

      // The circle is collapsed to zero here and only grows through the appear animation that
      // DoUpdate starts.
      m_circle.outRadius = 0.0f;
  		m_circle.Init ();

  		m_chunksReact = new PlayerChunkExplosionReaction (transform.position, 1.0f, m_explosionRadius);
      m_chunksReact.explosionFallOff = PlayerChunkExplosionReaction.ExplosionFallOff.Linear;

      // The circle animation takes dt1 = 0.3 s, then dt2 = 0.5 s, so m_activeExplosionState is set
      // to 0.8 s to cover both.
      float dt1 = 0.3f;
      float dt2 = 0.50f;

      // Runs in sequence: the first 0.3 s circle animation, then the player-chunk reaction, then
      // the 0.5 s animation toward m_explosionRadius.
      ActionList contractCircle = new ActionList ();

      contractCircle.Add (new Circle.ExpandCircleAction(m_circle, 0.0f, 
        m_defaultRadius * 1.1f, 0.0f, m_defaultRadius * 0.6f, dt1, 1.0f, 0.0f, Ease.OutQuad));

      contractCircle.Add (m_chunksReact);

      contractCircle.Add (new Circle.ExpandCircleAction(m_circle, 0.0f, 
        m_defaultRadius * 0.8f, m_explosionRadius, m_explosionRadius, dt2, 1.5f, 0.1f, Ease.Explosion));

      m_activeExplosionState.Set (dt1 + dt2);

      // The parts run in parallel; the damage window opens 0.2 s in, and DoUpdate removes the mine
      // only after every part, including the camera shake delayed 0.3 s, has finished.
      m_explodeAction.AddWithDelay (m_damageWindow, 0.2f);
      m_explodeAction.Add (m_trailTail.GenerateHideTrailTail (0.2f));
      m_explodeAction.Add (contractCircle);
      m_explodeAction.Add (m_activeExplosionState);
      m_explodeAction.Add (new SoundEffectPlayer.PlaySoundAction (
        m_gameManagersSet.soundEffectPlayer, SoundLibrary.EffectList.SeekingMineExplode, gameObject));

      m_explodeAction.AddWithDelay (new ShakeCameraAction (0.05f, 5.0f, 0.05f), 0.3f);

      m_specificPlayerChunksReact = new PlayerChunkExplosionReaction (Vector3.zero, 0.0f, 0.0f);

      base.Init ();
    }

  	override public void Reset()
  	{
      base.Reset ();
      
      // The circles exist only after Init, so this is skipped before it; the pulse circle is
      // expected to exist whenever the main one does.
      if (m_circle != null)
      {
  	  	m_circle.inRadius = 0.0f;
        m_circle.outRadius = 0.0f;
        m_circle.numSegments = 5;
        m_circle.UpdateVertices ();

        m_circlePulse.inRadius = 0.0f;
        m_circlePulse.outRadius = 0.0f;
        m_circlePulse.UpdateVertices ();
      }

      m_stunnedAfterAttack = 0.0f;
      m_myRigidbody = GetComponent<Rigidbody> ();
      m_myCollider = GetComponent<SphereCollider> ();
      // Exploding makes the collider a trigger and grows it to the circle's radius, so a pooled
      // mine is restored to a solid sphere of the default radius.
      m_myCollider.isTrigger = false;
      m_myCollider.enabled = true;
      m_myCollider.radius = m_defaultRadius;

      // Anticipation replays the whole appear sequence on the next update.
      m_state = State.Anticipation;

      m_lifeTime = 0.0f;
      m_dynamicTargettingTimer = 0.0f;

      m_timeToExplode = m_explosionCountdown;

      // trail
  	  m_trailTail.ClearTrail ();
      m_trailTail.StopEmitting ();
      // Colors are read from the palette on every reset, so a palette change applies to the next
      // spawn.
      m_initColor = StyleManager.currentPalette.enemy;
      m_finalColor = StyleManager.currentPalette.attack;
    	// stop actions
      m_explodeAction.Stop ();
      m_appearAction.Stop ();
      m_paused = false;
  	}

    public override bool OnSpawn (float spawnedWithDelay)
    {
      m_trailTail.trailAnchorParent = transform.parent;
      m_trailTail.ClearTrail();
      m_trailTail.StopEmitting ();

      // Cached for ProcessSeeking so the scenario area is not queried every update.
      m_scenarioWidth = m_gameManagersSet.scenarioArea.GetWidth ();

      return base.OnSpawn (spawnedWithDelay);
    }

    protected override Action GetAppearSoundAction ()
    {
      return new SoundLibrary.PlaySoundAction (SoundLibrary.EffectList.SeekingMineAppear, gameObject);
    }

    public void DoUpdate(float myDeltaTime)
    {
      if (!initialized)
        return;

		  // A paused mine still runs the full update with zero time, so nothing moves or counts
		  // down.
		  if (m_paused)
        myDeltaTime = 0.0f;

      BasicUpdate (myDeltaTime);

      // we don't progress in time if we are:
      // hiding
  	  if (m_hideAction.IsActive() || m_fronzen)
  	  	return;

  		m_lifeTime += myDeltaTime;

      switch (m_state)
      {
        // Lasts one update: it stops motion, makes the collider a trigger so it pushes nothing
        // while appearing, and starts the anticipation effect, with the circle growing to the
        // default radius after the anticipation duration.
        case State.Anticipation:
          // parar velocidades
		  		m_myRigidbody.velocity = Vector3.zero;			
		  		m_myRigidbody.angularVelocity = Vector3.zero;

          m_myCollider.isTrigger = true;

          m_appearAction.Stop ();
          m_appearAction.Clear ();
          m_appearAction.Add (GetAnticipationAction ());
          m_appearAction.AddWithDelay(m_circle.Expand(0.0f, 0.0f, 0.0f, m_defaultRadius, 0.6f, 0.0f, 0.0f, Ease.OutQuad),
            AnticipationCircle.anticipationDuration);
          m_appearAction.Execute();

          m_state = State.Appearing;
        break;
        case State.Appearing:          
          // Only once the whole appear action ends does the mine become solid and show its trail.
          if ( !m_appearAction.isActive )
          {
            m_myCollider.isTrigger = false;
            m_state = State.Patrolling;

            m_trailTail.ShowTrailTail ().Execute ();
          }
        break;
        case State.Patrolling:
          m_currentMaxSpeed = m_maxSpeedWhenPatrolling;
          ProcessSeeking (myDeltaTime);

          if (m_currentTarget != null)
          {
            // Squared distance against 3 squared, so a target 2.9 units away triggers Seeking; the
            // pulse ring grows to 3 times the default radius, 0.9.
            if ((m_currentTarget.transform.position - transform.position).sqrMagnitude < 
              m_minDistanceToFollow * m_minDistanceToFollow)
            {
              m_state = State.Seeking;
              m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.SeekingMineTarget, gameObject);

              float r = m_defaultRadius * 3.0f;
              m_circlePulse.Expand(0.0f, 0.0f, r, r, 0.6f, 1.2f, 0.1f, Ease.OutBackLight, Ease.OutBackLight).Execute();
            }
          }
        break;
        case State.Seeking:
          m_currentMaxSpeed = m_maxSpeed;
          ProcessSeeking (myDeltaTime);

          // The countdown only runs while Seeking, so a mine that never gets close to a player
          // does not explode on its own.
          m_timeToExplode -= myDeltaTime;
          if (m_timeToExplode <= 0.0f)
          {
            TriggerExplosion ();
          }
        break;
        case State.Exploding:
          // ensure that the collider doesn't actuate here, too
          m_myCollider.radius = m_circle.outRadius; 

          if ( !m_explodeAction.IsActive ())
          {
            // Calls the base Die directly, because this class's override ignores every state
            // except Patrolling and Seeking.
            base.Die (null, -1, DieCause.Unknown);
            Remove ();
          } 
          break;
      }
    }

    void ProcessSeeking(float myDeltaTime)
    {
      // A new closest player is chosen when there is none, it died, or the retarget timer passed 2
      // s.
      if (m_currentTarget == null || !m_currentTarget.IsAlive() || m_dynamicTargettingTimer > 2.0f)
      {
        m_dynamicTargettingTimer = Random.Range(0.0f, 0.5f);
        m_currentTarget = FindClosestPlayer ();
      }

      // During replay a target is still picked, but no velocity is written.
      if (replayableEnemy != null && replayableEnemy.IsReplaying ())
  			return;

  		m_dynamicTargettingTimer += myDeltaTime;

      Vector3 myAngularVelocity = m_myRigidbody.angularVelocity;
      Vector3 myVelocity = m_myRigidbody.velocity;

  		// friction
  		myVelocity -= myVelocity * m_friction * myDeltaTime;
  		myAngularVelocity -= myAngularVelocity * m_angularFriction * myDeltaTime;

      // While stunned, the stun time counts down and the method returns before steering, so the
      // Rigidbody keeps the velocity the hit or collision gave it.
      if (m_stunnedAfterAttack > 0.0f)
      {
        myVelocity -= myVelocity * m_extraFrictionWhileStunned * myDeltaTime;
        m_stunnedAfterAttack -= myDeltaTime;
        return;
      }

  		m_updateStage = (m_updateStage + 1) % 3;

      bool canSeePlayer = false;

  		// Line of sight: skipped when the target is behind the facing direction (dot of -0.5 or
  		// less). The cast starts 0.1 ahead so it begins outside the mine's own collider, and it
  		// counts only if the first thing hit is tagged as a player.
  		if (m_updateStage <= 1 && (m_lifeTime > m_prepareTime) && (m_currentTarget != null))
  		{
        RaycastHit hitInfo;
        Vector3 dirToTarget = m_currentTarget.transform.position - transform.position;
        dirToTarget.Normalize ();

        float dotToPlay = Vector3.Dot(transform.up, dirToTarget);

        if (dotToPlay > -0.5f && Physics.SphereCast (transform.position + dirToTarget * 0.1f, 0.1f, dirToTarget, out hitInfo,
  				float.PositiveInfinity, ~m_enemyLayer))
			  {
          canSeePlayer |= hitInfo.collider.CompareTag (PlayerStats.playerTag);
        }
  		}

  		RaycastHit hit;

  		// Obstacle avoidance runs only when the player is not seen, casting a 0.3 radius sphere
  		// along the facing direction against walls and platforms.
  		if (m_updateStage == 0 && !canSeePlayer && Physics.SphereCast (transform.position, 0.3f, transform.up, out hit,
  				float.PositiveInfinity, m_wallLayer | m_platformLayer))
  		{
        // This is a squared distance; invDistance grows near obstacles, for example a squared
        // distance of 0.25 gives 4, and the floor of 0.001 prevents division by zero.
        float distance = (hit.point - transform.position).sqrMagnitude;
        
        float invDistance = 1.0f / Mathf.Max(0.001f, distance);
		  	float dir = 1.0f; 

		  	if (hit.collider.CompareTag(Platform.platformTag))
		  	{
          Vector3 dirToColl = hit.point - hit.collider.transform.position;
          Transform collT = hit.collider.transform;

		      float limit = m_scenarioWidth * 0.5f;

          // The platform's two ends lie half of localScale.x along its right axis; if one end is
          // within 0.2 of the half-width bound in x or y, the mine steers toward the other end,
          // weighted by distance plus alignment, clamped to 0.1 to 10.
          Vector3 collTL = collT.position + collT.right * collT.localScale.x * 0.5f;
          Vector3 collTR = collT.position - collT.right * collT.localScale.x * 0.5f;

          // bottom right corner reaches wall
          if (collTL.x + 0.2f > limit || collTL.y + 0.2f > limit ||
            collTL.x - 0.2f < -limit || collTL.y - 0.2f < -limit)
          {
            dirToColl = collTR - hit.collider.transform.position;
            Vector3 dirToCollNormalized = dirToColl.normalized;
            dir = GetRotDir (transform.up, dirToCollNormalized) *
              Mathf.Clamp(distance + Vector3.Dot (transform.up, dirToCollNormalized), 0.1f, 10.0f);
          }
          // bottom left corner reaches wall
          else if (collTR.x + 0.2f > limit || collTR.y + 0.2f > limit ||
            collTR.x - 0.2f < -limit || collTR.y - 0.2f < -limit)
          {
            dirToColl = collTL - hit.collider.transform.position;
            Vector3 dirToCollNormalized = dirToColl.normalized;

            dir = GetRotDir (transform.up, dirToCollNormalized) *
              Mathf.Clamp(distance + Vector3.Dot (transform.up, dirToCollNormalized), 0.1f, 10.0f);
          }
          else
          {
            Vector3 dirToCollNormalized = dirToColl.normalized;
            dir = GetRotDir (transform.up, dirToCollNormalized);
          }
		    }
        else if (hit.collider.CompareTag(Wall.wallTag) && distance < 2.0f)
        {
          dir = -0.2f;
        }

        if (m_lifeTime < m_prepareTime)
		      dir *= dir;

      	// Turn added about the z axis: a step of dt times invDistance times 400 times dir.
      	myAngularVelocity += Vector3.forward * myDeltaTime * invDistance * m_angularAccelerationAvoidance * dir;
  		}

      if (m_currentTarget != null)
      {
        Vector3 dirToTarget = m_currentTarget.transform.position - transform.position;

        // dirToTarget is not normalized, so the factor grows with distance ahead, e.g. a target 2
        // units straight ahead gives 2, with a floor of 0.4; without line of sight it is cut to
        // 40%.
        float dotTargetMul = Mathf.Max(0.4f, Vector3.Dot (transform.up, dirToTarget));

        if (!canSeePlayer)
          dotTargetMul *= 0.4f;

        myAngularVelocity += Vector3.forward * GetRotDir(transform.up, dirToTarget.normalized) * myDeltaTime * m_angularAcceleration * dotTargetMul;
      }

      // acceleration
      float accelMul = 1.0f;
      // Squared distance clamped to 0.7 to 5, divided by 5: a target 1 unit away gives 0.2, so
      // thrust drops close to the target, down to 0.14.
      if (m_currentTarget != null)
        accelMul = Mathf.Clamp((m_currentTarget.transform.position - transform.position).sqrMagnitude, 0.7f, 5.0f) / 5.0f;

      // Thrust is always along the facing direction; turning alone changes where the mine goes.
      myVelocity += transform.up * myDeltaTime * m_acceleration * accelMul;

  		myAngularVelocity = Vector3.ClampMagnitude(myAngularVelocity, m_angularMaxSpeed);
      // The speed cap ramps up over the first 0.5 s of life, so at 0.25 s it is half.
      myVelocity = Vector3.ClampMagnitude(myVelocity, m_currentMaxSpeed * Mathf.Min(m_lifeTime / 0.5f, 1.0f));

  		m_myRigidbody.velocity = myVelocity;
  		m_myRigidbody.angularVelocity = myAngularVelocity;
    }

    void OnCollisionEnter(Collision collision)
    {
      if (replayableEnemy != null && replayableEnemy.IsReplaying ())
        return;

      // Only moving states bounce; the short stun keeps ProcessSeeking from overwriting the repel
      // velocity right away.
      if (m_state == State.Seeking || m_state == State.Patrolling)
      {
        if (collision.gameObject.CompareTag(Platform.platformTag) || 
          collision.gameObject.CompareTag(Wall.wallTag))
        {
          if (collision.contacts.Length > 0)
          {
            m_stunnedAfterAttack = 0.1f;
            m_myRigidbody.velocity = collision.contacts[0].normal * m_repellingForce;
          }
        }
      }
    }

    protected override Action SetupHideAction()
    {
      ActionParallelList parallelActions = new ActionParallelList();
      parallelActions.Add(base.SetupHideAction());
      parallelActions.Add(m_trailTail.GenerateHideTrailTail (0.3f));

      ActionList endActionList = new ActionList();
      endActionList.Add(new StopAction(m_explodeAction));
      endActionList.Add(parallelActions);      
      return endActionList;
    }

    public void TriggerExplosion()
    {      
      if (replayableEnemy != null)
      {
        // If the replay component is not a ReplayableSeekingMine, the cast yields null.
        ReplayableSeekingMine replayableSeekingMine = replayableEnemy as ReplayableSeekingMine;
        replayableSeekingMine.RegisterExplosion ();
      }

  		color = m_finalColor;
  		// The circle switches from the 5-segment shape to 32 segments for the explosion.
  		m_circle.numSegments = 32;
  		m_circle.UpdateVertices ();

		  // Reset each time, because the shared wait action was built with zero length.
		  m_damageWindow.Set (0.2f);

      m_chunksReact.origin = transform.position;

      m_explodeAction.Execute ();

      // The collider becomes a trigger so its growth in Exploding pushes nothing, and motion stops
      // where it blew up.
      m_myCollider.isTrigger = true;
  		// stop movement
  		m_myRigidbody.velocity = Vector3.zero;
  		m_myRigidbody.angularVelocity = Vector3.zero;

  		m_state = State.Exploding;
    }

    // HELPER
    float GetRotDir(Vector3 currentDir, Vector3 targetDir)
    {
    	// you could use the cross product:
    	Vector3 cross = Vector3.Cross(currentDir, targetDir);

    	float z = Vector3.Dot(cross, Vector3.forward);
    	// tolerance for calculations
    	if (Mathf.Abs(z) > 0.1f)
      		return z;
    		// since we are looking at 2d problem, you can use dot product result:
    	if (Vector3.Dot(currentDir, targetDir) < 0.0f)
      		return 1.0f;

    	return 0.0f;
  	}

    void OnTriggerEnter (Collider other)
    {
	    if (replayableEnemy != null && replayableEnemy.IsReplaying ())
        return;

      if (m_hideAction.IsActive ())
		  return;

	    // Damage applies only while exploding and within the 0.2 s damage window.
	    if (m_state == State.Exploding && m_damageWindow.isActive)
	    {
		    if (other.CompareTag (PlayerStats.playerTag))
		    {
          PlayerStats p = other.GetComponent (typeof(PlayerStats)) as PlayerStats;

          // kill and spread/react
          if (p.IsAlive ())
          {
            p.Hit (PlayerStats.KillCause.Enemy);
            // A hit player gets its own chunk reaction centered on the mine, with power 6.
            m_specificPlayerChunksReact.Set (p, transform.position, 6.0f, m_explosionRadius);
            m_specificPlayerChunksReact.Execute ();
          }
		    }
		    else if (other.CompareTag (Enemy.enemyTag))
		    {
          Enemy enemy = other.GetComponent (typeof(Enemy)) as Enemy;
          if (enemy != null)
          {
            // Impact origin at the mine with power 8; another seeking mine hit this way is knocked
            // back at 8 × 0.65 = 5.2 by its own Die.
            enemy.dieImpact = Vector3.zero;
            enemy.dieImpactOrigin = transform.position;
            enemy.dieImpactPower = 8.0f;
            enemy.Die (null, -1, DieCause.Unknown);
          }
		    }
	  }
    }

    /// <summary>
    /// Never calls the base Die, so a hit only knocks the mine back and stuns it 0.2 s, and only in
    /// Patrolling or Seeking. A player hit pushes away at 10; otherwise a set impact pushes away
    /// from dieImpactOrigin at 65% of its power.
    /// </summary>
    public override void Die (PlayerStats player, int attackID, DieCause dieCause)
    {
      if (m_hideAction.IsActive ())
		  return;

      if (m_state != State.Seeking && m_state != State.Patrolling)
		  return;

      if (player != null)
      {
        m_stunnedAfterAttack = 0.2f;
        m_myRigidbody.velocity = (transform.position - player.transform.position).normalized * m_repellingFromAttackVelocity;
      }
      else if (dieImpact.sqrMagnitude > 0.000001f || dieImpactOrigin.sqrMagnitude > 0.000001f)
      {
        m_stunnedAfterAttack = 0.2f;
        m_myRigidbody.velocity = (transform.position - dieImpactOrigin).normalized * dieImpactPower * 0.65f;
      }
	  }

    override public float GetAwesomeScore()
    {
      switch (m_state)
      {
        case State.Seeking:
          return 0.2f;
        case State.Exploding:
          return 0.5f;
        default:
          return 0.0f;
      }
    }

    /// <summary>
    /// Outside Exploding it returns false with 0. Inside, progress runs from 0 to 1 over the 0.8 s
    /// timer and stays 1 after it ends.
    /// </summary>
    public bool GetExplosionValues(out float progress)
    {
      if (m_state == State.Exploding)
      {
        progress = 1.0f;
        if (m_activeExplosionState.isActive)
        {
          progress = m_activeExplosionState.accumTime / m_activeExplosionState.waitTime;
        }
        return true;
      }
      progress = 0.0f;

      return false;
    }
    
    public float GetColorProgress()
    {
      // Zero at the full countdown and rising to 1 as m_timeToExplode reaches zero.
      return 1.0f - Easings.OutSin (m_timeToExplode / m_explosionCountdown);
    }

    public float GetScale()
    {
      // Radius relative to the default 0.3; the 2.0 explosion radius gives about 6.7.
      return m_circle.outRadius / m_defaultRadius;
    }

    public void Pause()
    {
      m_paused = true;
    }

    public void Resume()
    {
      m_paused = false;
    }

  	override public void SetColor(Color color)
  	{	
      // Before Init there is no circle, so the color is not applied at all.
      if (m_circle == null)
        return;

      base.SetColor (color);
      m_circle.GetComponent<Renderer>().material.color = color;
      
      m_trailTail.SetMaterialColor(color);

      // The pulse ring uses the same hue at 0.3 alpha.
      Color c = new Color (color.r, color.g, color.b, 0.3f);
      m_circlePulse.color = c;
    }

    override public void Remove()
    {
      // The Off guard keeps a second Remove from adding the instance to the pool twice.
      if (m_state == State.Off)
        return;
      
      base.Remove();
      InstancePoolManager<SeekingMine>.Get().AddInstanceToPool(this);
      m_state = State.Off;
    }
  }
}
