/*
 * Runs a pooled homing-missile enemy through a state machine: Anticipation, then Appearing,
 * Seeking, then Injection or Dying, and finally Off. An external caller drives it each frame
 * through DoUpdate, which grows the triangle body, waits out any owner delay, and then calls
 * ProcessSeeking to steer the Rigidbody with angular velocity toward the nearest player and away
 * from walls and platforms ahead. Touching a player while Seeking starts an injection, and
 * OnInjectionEnd ends it with Die. Die plays sound, trail-hide and explosion actions together, and
 * once they finish DoUpdate calls Remove, which marks the missile Off. Init builds the reusable
 * actions once, and Reset restores per-spawn state.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;
using lemon.graphic;

namespace flatHeroes 
{
	public class MiniArrow : Enemy
	{
		public static float defaultScale = 0.22f;
		public static bool paqui = true;

		/// <summary>
		/// Non-null only after SetOwner. It makes Anticipation grow the body at once and hold for
		/// the owner delay, instead of waiting for the anticipation circle.
		/// </summary>
		CeilingBall m_owner;
		
		public TrailTail m_trailTail;
		public Triangle c_triangle;
		
		PlayerStats m_currentTarget;
		/// <summary>
		/// Squared distance to the target from the latest seeking frame with a visible-range check;
		/// GetAwesomeScore reads it.
		/// </summary>
		float m_lastDistanceToTargetSqr;
		/// <summary>
		/// Seconds to hold before steering. Reset sets it to -1, meaning no hold, so SetOwner must
		/// be called after Reset. While it is positive, ProcessSeeking only counts it down and the
		/// collider stays a trigger.
		/// </summary>
		float m_dontGoToPlayerTimer;
		/// <summary>
		/// Seconds of active steering since the last retarget; beyond 0.5 the closest player is
		/// looked up again.
		/// </summary>
		float m_dynamicTargettingTimer;
		
		/// <summary>
		/// Bit masks, built in Init by shifting 1 by the layer index, for use in physics casts.
		/// </summary>
		int m_wallLayer;
		int m_platformLayer;
		int m_playerLayer;
		int m_enemyLayer;
		
		AudioSource m_chaseLoopSource;
		
		public ParticleEmitter collisionParticlesPrefab;
		ParticleEmitter m_collisionParticles;

		public Rigidbody m_myRigidbody;
		Renderer m_myRenderer;
		Collider m_myCollider;
		
		float acceleration = 4.0f;
		float maxSpeed = 1.5f;
		float angularAcceleration = 300f;
		float angularAccelerationAvoidance = 500f;
		float angularMaxSpeed = 50.0f;
		/// <summary>
		/// Fraction of angular velocity removed per second in ProcessSeeking.
		/// </summary>
		float friction = 2.5f;
		float m_topPos = 0.7f;

		GamePadVibrateHDAction m_onInjectVibrateHD;

		/// <summary>
		/// Reused action lists that are stopped and cleared before each rebuild rather than
		/// reallocated.
		/// </summary>
		ActionParallelList m_dyingAction = new ActionParallelList();
		ActionParallelList m_appearAction = new ActionParallelList();
		WaitAction m_dontGoToPlayerWaitAction = new WaitAction();

		/// <summary>
		/// Seconds of full (non-light, non-frozen) updates since Reset; gates state processing,
		/// sight checks, player hits, the speed ramp and scoring.
		/// </summary>
		float m_lifeTime;
		float injectionTime = 0.5f;
		float m_prepareTime = 0.2f;
		eMissileState m_state;

		SoundEffectPlayer.PlaySoundAction m_dieSoundAction;

		/// <summary>
		/// Fallback explosion origin, set on a solid collision, used by Die when neither a player
		/// nor a stored impact is given.
		/// </summary>
		Vector3 dyingOrigin = new Vector3 ();

		public static PlayerStats trailerBWFPlayer;

		enum eMissileState 
		{ 
			Anticipation, 
			Appearing, 
			Seeking, 
			Injection, 
			Dying,
			Off
		}

		/// <summary>
		/// Built once in Init and shared by both the hide action and the dying action.
		/// </summary>
		Action m_hideTrailAction;

		public override void Init()
		{
			// The triangle is initialised at full height, then collapsed to zero height below so
			// the missile starts invisible until the appear action grows it.
			c_triangle.topPos = m_topPos;
			c_triangle.downPos = 0f;
			c_triangle.overture = 1.2566371f;
			c_triangle.Init();

			m_wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
			m_platformLayer = 1 << LayerMask.NameToLayer("PlatformLayer");
			m_playerLayer = 1 << LayerMask.NameToLayer("Player");
			m_enemyLayer = 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("EnemyCollidesWithEnemies");
			InitEnemyExplosion (1);

			c_triangle.topPos = 0;
			c_triangle.UpdateVertices();
			
			
			m_collisionParticles = (ParticleEmitter)Instantiate(collisionParticlesPrefab, transform.position, Quaternion.identity);
			m_collisionParticles.transform.parent = transform.parent;
			
			m_trailTail.geometryObject = GeneratedGeometryObject.Type.MiniArrowTrail;
			m_trailTail.useGeometryShaders = true;
			m_hideTrailAction = m_trailTail.GenerateHideTrailTailToBeReused(0.3f);

			// With geometry shaders the body is drawn through AddGeometry into a shared mesh, so
			// the own renderer is turned off.
			if (GeneratedGeometriesManager.geometryShadersAvailable)
			{
				GetComponent < Renderer > ().enabled = false;
			}

			// The first two interpolations run over 0.05 s, and the last two over injectionTime,
			// matching the injection length.
			m_onInjectVibrateHD = new GamePadVibrateHDAction (0, VibrateDeviceHD.All, 
				new FloatInterpolation (0.3f, 0f, 0.05f, Ease.Linear),
				new FloatInterpolation (160f, 200f, 0.05f, Ease.Linear),
				new FloatInterpolation (0f, 0.8f, injectionTime, Ease.Linear), 
				new FloatInterpolation (300f, 500f, injectionTime, Ease.Linear));
			
			m_dieSoundAction = new SoundEffectPlayer.PlaySoundAction(m_gameManagersSet.soundEffectPlayer, SoundLibrary.EffectList.MissileCrash, gameObject);

			base.Init ();
		}
		
		public override void Reset()
		{
			base.Reset();
			
			// Components are fetched again on every reuse of the pooled instance.
			m_myRigidbody = GetComponent < Rigidbody > ();
			m_myRenderer = GetComponent < Renderer > ();
			m_myCollider = GetComponent < Collider > ();

			m_owner = null;

			m_myRenderer.enabled = !GeneratedGeometriesManager.geometryShadersAvailable;
			
			m_state = eMissileState.Anticipation;
			m_lifeTime = 0;
			m_dontGoToPlayerTimer = -1;
			
			m_myRigidbody.velocity = Vector3.zero;
			m_myRigidbody.angularVelocity = Vector3.zero;
			
			m_dynamicTargettingTimer = 0;

			m_trailTail.ClearTrail ();
			m_trailTail.StopEmitting ();

			c_triangle.MoveTop(m_topPos, 0.2f).Stop();
			c_triangle.topPos = 0f;
			c_triangle.UpdateVertices();

			m_dyingAction.Stop ();
			m_appearAction.Stop ();
			
			StopChaseSoundLoop();

			m_myCollider.enabled = true;
			// The missile spawns as a trigger, so it passes through bodies physically;
			// OnTriggerEnter still kills it on walls and platforms, and ProcessSeeking makes it
			// solid once the hold ends.
			m_myCollider.isTrigger = true;
		}

		public override bool OnSpawn (float spawnedWithDelay)
		{
			// Re-anchors the trail and wipes trail points left from a previous use of this pooled
			// instance.
			m_trailTail.trailAnchorParent = transform.parent;
			m_trailTail.ClearTrail ();
			m_trailTail.StopEmitting ();
			return base.OnSpawn(spawnedWithDelay);
		}
		
		protected override Action GetAppearSoundAction ()
		{
			return new SoundLibrary.PlaySoundAction (SoundLibrary.EffectList.MissileAppear, gameObject);
		}
		
		public void	SetOwner(CeilingBall owner, float initDelay)
		{
			m_owner = owner;
			m_dontGoToPlayerTimer = initDelay;
		}

		/// <summary>
		/// A light update passes zero delta to BasicUpdate and only redraws, so lifetime and state
		/// do not advance.
		/// </summary>
		public void DoUpdate (bool lightUpdate, float myDeltaTime)
		{	
			if (!initialized)
				return;

			if (lightUpdate)
			{
				BasicUpdate(0);
				AddGeometry();
				return;
			}
			
			BasicUpdate(myDeltaTime);

			// While hiding or frozen, the missile is drawn but its state does not progress.
			if (m_hideAction.IsActive() || m_fronzen)
			{
				AddGeometry();
				return;
			}

			m_lifeTime += myDeltaTime;
			// For the first 0.1 s of lifetime this returns before AddGeometry, so the shader-drawn
			// body is not added to the mesh.
			if (m_lifeTime < 0.1f)
				return;

			switch (m_state)
			{
				// Anticipation lasts one processed frame: it builds the appear sequence and moves
				// straight to Appearing.
				case eMissileState.Anticipation:
					m_appearAction.Stop ();
					m_appearAction.Clear();

					if (m_owner == null)
					{
						m_appearAction.AddWithDelay(c_triangle.MoveTop(m_topPos, 0.2f, Ease.OutSin), AnticipationCircle.anticipationDuration);
					}
					else
					{
						// The list runs in parallel, so the growth and the wait overlap. With
						// initDelay 1, Appearing lasts 1.1 s. The timer is not decremented here,
						// so ProcessSeeking counts the same delay down again once Seeking starts.
						m_appearAction.Add(c_triangle.MoveTop(m_topPos, 0.2f, Ease.OutQuad));

						m_dontGoToPlayerWaitAction.Set(m_dontGoToPlayerTimer + 0.1f);
						m_appearAction.Add(m_dontGoToPlayerWaitAction);
					}

					m_appearAction.Execute();

					m_state = eMissileState.Appearing;
				break;
				case eMissileState.Appearing:
					if (!m_appearAction.isActive)
					{
						m_state = eMissileState.Seeking;
						m_trailTail.ShowTrailTail().Execute();
					}
				break;
				case eMissileState.Seeking:
					ProcessSeeking(myDeltaTime);
				break;
				// No per-frame work; the missile leaves this state through Die.
				case eMissileState.Injection:
				break;
				case eMissileState.Dying:
					// Remove waits until the sound, trail hide and explosion have all finished.
					if (!m_dyingAction.IsActive())
					{
						Remove();
					}
				break;
			}


			AddGeometry();
		}

		void AddGeometry()
		{
			// Pushes position plus z rotation in radians into the shared MiniArrowBody mesh.
			// Nothing is pushed while Dying, since the explosion replaces the body.
			if (GeneratedGeometriesManager.geometryShadersAvailable && m_state != eMissileState.Dying)
			{
				GeometryMeshData meshData = GeneratedGeometriesManager.Get().GetMeshData(GeneratedGeometryObject.Type.MiniArrowBody);
				meshData.AddPositionZValue(transform.position, transform.eulerAngles.z * Mathf.Deg2Rad);
			}
		}

		void ProcessSeeking (float myDeltaTime)
		{			
			// During a replay the recorded motion is used, so no steering is applied.
			if (replayableEnemy != null && replayableEnemy.IsReplaying())
				return;

			// Retargets when there is no target, the target is dead, or more than 0.5 s of
			// steering has passed. That timer only advances after the hold ends.
			if (m_currentTarget == null || !m_currentTarget.IsAlive() || m_dynamicTargettingTimer > 0.5f)
			{
				m_dynamicTargettingTimer = 0;
				m_currentTarget = FindClosestPlayer();
			}

			if (m_dontGoToPlayerTimer > 0)
			{
				m_dontGoToPlayerTimer -= myDeltaTime;

				if (m_dontGoToPlayerTimer <= 0)
				{
					m_myCollider.isTrigger = false;
				}

				return;
			}

			m_myCollider.isTrigger = false;
			m_dynamicTargettingTimer += myDeltaTime;
			// Damping proportional to delta; at 0.02 s per frame about 5% of the spin is removed.
			m_myRigidbody.angularVelocity -= m_myRigidbody.angularVelocity * friction * myDeltaTime;

			m_lastCanISeePlayer = false;

			if (m_lifeTime > m_prepareTime && m_currentTarget != null)
			{
				Vector3 dir = m_currentTarget.transform.position - transform.position;
				m_lastDistanceToTargetSqr = dir.sqrMagnitude;
				dir.Normalize();
				
				float dot = Vector3.Dot(transform.up, dir);
				// Only a target within 60 degrees of the nose (cosine above 0.5) is checked for
				// line of sight. It counts as visible only if the first thing hit by a sphere
				// starting 0.1 ahead has the player tag.
				if (dot > 0.5f)
				{
					RaycastHit hit;
					if (Physics.SphereCast(transform.position + dir * 0.1f, 0.1f, dir, out hit, Mathf.Infinity, m_playerLayer | m_wallLayer | m_platformLayer))
					{
						m_lastCanISeePlayer |= hit.collider.CompareTag(PlayerStats.playerTag);
					}
				}
			}

			// Obstacle avoidance runs only when the player is not in sight. It casts a 0.3-radius
			// sphere along the nose against walls and platforms.
			if (!m_lastCanISeePlayer)
			{
				RaycastHit collisionHit;
				if (Physics.SphereCast(transform.position, 0.3f, transform.up, out collisionHit, Mathf.Infinity, m_wallLayer | m_platformLayer))
				{
					float dist = (collisionHit.point - transform.position).sqrMagnitude;

					// Inverse of the squared distance, floored at 0.001 to avoid division by zero.
					// A hit 0.5 units away gives dist 0.25 and an importance of 4.
					float distImportance = 1f / (Mathf.Max(0.001f, dist));
			
					// Stays 1 for a wall at squared distance 2 or more, so those hits still add a
					// small fixed turn.
					float rotDir = 1;

					if (collisionHit.collider.CompareTag(Platform.platformTag))
					{
						Vector3 pointDir = collisionHit.point - collisionHit.collider.transform.position;

						Transform hitTransform = collisionHit.collider.transform;
						float width = Game.Get().GetScenarioArea().GetWidth() * 0.5f;
						Vector3 edge1 = hitTransform.position + hitTransform.right * hitTransform.localScale.x * 0.5f;
						Vector3 edge2 = hitTransform.position - hitTransform.right * hitTransform.localScale.x * 0.5f;
						// If one end of the platform lies within 0.2 of the scenario half-width on
						// either axis, the missile turns toward the other end. That turn is scaled
						// by squared distance plus alignment, clamped to 0.1..10.
						if (edge1.x + 0.2f > width || edge1.y + 0.2f > width || edge1.x - 0.2f < -width || edge1.y - 0.2f < -width)
						{
							pointDir = edge2 - collisionHit.collider.transform.position;
							Vector3 pointDirN = pointDir.normalized;
							rotDir = GetRotDir(transform.up, pointDirN) * Mathf.Clamp (dist + Vector3.Dot(transform.up, pointDirN), 0.1f, 10);
						}
						else if (edge2.x + 0.2f > width || edge2.y + 0.2f > width || edge2.x - 0.2f < -width || edge2.y - 0.2f < -width)
						{
							pointDir = edge1 - collisionHit.collider.transform.position;
							Vector3 pointDirN = pointDir.normalized;
							rotDir = GetRotDir(transform.up, pointDirN) * Mathf.Clamp (dist + Vector3.Dot(transform.up, pointDirN), 0.1f, 10);
						}
						else
						{
							rotDir = GetRotDir(transform.up, pointDir.normalized);
						}
					}
					else if (collisionHit.collider.CompareTag(Wall.wallTag) && dist < 2)
					{
						Vector3 left = transform.right;
						Vector3 right = -transform.right;

						float distLeft = Mathf.Infinity;
						float distRight = Mathf.Infinity;

						RaycastHit hit;
						if (Physics.Raycast(transform.position, right, out hit, Mathf.Infinity, m_wallLayer))
						{
							distLeft = (transform.position - hit.point).sqrMagnitude;
						}
						if (Physics.Raycast(transform.position, left, out hit, Mathf.Infinity, m_wallLayer))
						{
							distRight = (transform.position - hit.point).sqrMagnitude;
						}

						if (distLeft > distRight)
						{
							rotDir = 100f;
						}
						else
						{
							rotDir = -100f;
						}
					}

					if (m_lifeTime < m_prepareTime)
					{
						// Before m_prepareTime, squaring makes the turn non-negative and larger;
						// -100 becomes 10000.
						rotDir *= rotDir;
					}

					m_myRigidbody.angularVelocity += Vector3.forward * myDeltaTime * distImportance * angularAccelerationAvoidance * rotDir;
				}
			}

			
			if (m_currentTarget != null)
			{
				Vector3 dir = m_currentTarget.transform.position - transform.position;
				
				// Uses the unnormalised direction, so the pull grows with distance when the target
				// is ahead and is zero when it is behind. It is cut to 40% when the target is not
				// visible.
				float newRotationScale = Mathf.Max(0, Vector3.Dot(transform.up, dir));
				if (!m_lastCanISeePlayer)
				{
					newRotationScale *= 0.4f;
				}

				m_myRigidbody.angularVelocity += Vector3.forward  * GetRotDir(transform.up, dir.normalized) * myDeltaTime * angularAcceleration * newRotationScale; 
			}
			
			m_myRigidbody.velocity += transform.up * myDeltaTime * acceleration;
			
			m_myRigidbody.angularVelocity = Vector3.ClampMagnitude(m_myRigidbody.angularVelocity, angularMaxSpeed);
			// The speed cap ramps linearly over the first 0.5 s of lifetime; at 0.25 s it is 0.75.
			m_myRigidbody.velocity = Vector3.ClampMagnitude(m_myRigidbody.velocity, maxSpeed * Mathf.Min(m_lifeTime / 0.5f, 1));
		}

		void OnCollisionStay (Collision collision)
		{
			if (replayableEnemy != null && replayableEnemy.IsReplaying())
				return;

			if (m_hideAction.isActive)
				return;
				
			// Any solid collision while Seeking after the hold kills the missile, whatever the
			// other collider is.
			if (m_state == eMissileState.Seeking && m_dontGoToPlayerTimer <= 0)
			{
				if (collision.contacts.Length > 0)
				{	
					// The explosion origin is placed 0.2 units along the negated first contact
					// normal.
					dyingOrigin = transform.position - collision.contacts[0].normal * 0.2f;
				}
				else
				{
					dyingOrigin = transform.position + transform.up * 0.2f;
				}
				
				bool isInsideWall = collision.collider.CompareTag(Wall.wallTag);
				bool isInsidePlatform = collision.collider.CompareTag(Platform.platformTag);
				
				if (isInsideWall || isInsidePlatform)
				{
					if (collision.contacts.Length > 0)
					{
						Color parColor = Game.Get().GetScenarioArea().GetScenarioElementColor(collision.collider);
						CollisionParticles effect = InstancePoolManager < CollisionParticles > .Get().GetInstance();
						effect.Setup(collision.contacts[0].point + collision.contacts[0].normal * 0.05f, collision.contacts[0].normal, parColor);
					}
					if (isInsidePlatform)
					{
						
						Vector3 dirOut = collision.collider.transform.position - transform.position;
						// Pushes the hit platform away from the missile at 3 units per second
						// through the platform's own Rigidbody.
						collision.collider.GetComponent < Rigidbody > ().velocity += dirOut.normalized * 3f;
					}
				}
				
				Die(null, -1, DieCause.Unknown);
			}
		}

		void OnTriggerEnter(Collider other)
		{
			if (other.CompareTag (Wall.wallTag) || other.CompareTag (Platform.platformTag))
			{
				Die (null, -1, DieCause.Unknown);
			}
		}

		void OnCollisionEnter(Collision collision)
		{
			// Player hits are ignored during an owner replay, outside Seeking, or during the first
			// m_prepareTime seconds.
			if (m_owner != null && m_owner.IsReplaying())
				return;

			if (m_state != eMissileState.Seeking)
				return;
			
			if (m_lifeTime < m_prepareTime)
				return;
			
			if (collision.contacts.Length > 0)
			{				
				if (collision.collider.CompareTag(PlayerStats.playerTag))
				{
					m_currentTarget = ((PlayerStats)collision.collider.GetComponent(typeof(PlayerStats)));
					m_state = eMissileState.Injection;

					StopChaseSoundLoop();
					
					// In the TrailerBigger initial state the hit is immediate: the player is hit
					// and OnInjectionEnd runs at once, without the timed injection.
					if (TestSettings.Get().initialState == TestSettings.InitialState.TrailerBigger)
					{
						if (m_currentTarget.IsAlive())
						{
							m_currentTarget.Hit(PlayerStats.KillCause.Enemy);
							OnInjectionEnd(m_currentTarget);
						}
					}
					else
					{
						StartInjection(m_currentTarget, injectionTime);

						if (GamePad.SupportsHDVibration())
						{
							// The HD vibration is sent to the hit player's controller index minus
							// one.
							m_onInjectVibrateHD.SetGamePadIndex(m_currentTarget.GetControllerIndex() - 1);
							m_onInjectVibrateHD.Execute();
						}
					}
				}
			}
		}
		
		public override float GetAwesomeScore()
		{
			// Scores 0 during the first 2 s. Otherwise the score is 1.5 minus the squared
			// distance, floored at 0.5, times 1.2 if the target was visible. For example, 0.25
			// gives 1.25, or 1.5 when visible.
			if (m_lifeTime < 2)
				return 0;

			float score = Mathf.Max(0.5f, 1.5f - m_lastDistanceToTargetSqr);
			if (m_lastCanISeePlayer)
			{
				score *= 1.2f;
			}
			return score;
		}

		protected override void OnInjectionEnd(PlayerStats playerKilled)
		{			
			GameObject[] chunks = playerKilled.c_dieAndRespawn.chunks;
			// Each player chunk gets 3 units per second outward from the missile plus 5 along the
			// missile's nose.
			Vector3 force = transform.up * 5;
			for (int i = 0; i < chunks.Length; ++i)
			{
				Rigidbody rigidBody = chunks[i].GetComponent<Rigidbody>();
				Vector3 dirOut = rigidBody.transform.position - transform.position;
				rigidBody.velocity += dirOut.normalized * 3f + force;
			}

			// Passing the player makes Die use the player's position and velocity for the
			// explosion.
			Die(playerKilled, -1, DieCause.Unknown);
		}

		protected override Action SetupHideAction()
		{
			ActionParallelList hideAction = new ActionParallelList ();
			hideAction.Add(base.SetupHideAction());
			hideAction.Add(m_hideTrailAction);

			// Wraps the combined hide in a conditional keyed on m_dyingAction, with Action.dummy
			// as the other branch.
			IsActionActiveConditional dyingHideCondition = new IsActionActiveConditional (m_dyingAction, Action.dummy, hideAction);
			return dyingHideCondition;
		}

		/// <summary>
		/// Set in ProcessSeeking; it weakens target steering, skips obstacle avoidance and boosts
		/// the score.
		/// </summary>
		bool m_lastCanISeePlayer;

		/// <summary>
		/// Returns the z of the cross product, whose sign gives the turn direction. For nose
		/// (0,1,0) and target (1,0,0) it returns -1. When nearly aligned (|z| up to 0.1) it returns
		/// 0, and when nearly opposite it returns 1 so the missile still turns.
		/// </summary>
		float GetRotDir(Vector3 currentDir, Vector3 targetDir)
		{
			Vector3 cross = Vector3.Cross(currentDir, targetDir);
			float rotDir = Vector3.Dot(cross, Vector3.forward);
			if (Mathf.Abs(rotDir) > 0.1f)
			{
				return rotDir;
			}
			if (Vector3.Dot(currentDir, targetDir) < 0)
			{
				return 1f;
			}
			return 0;
		}

		public void DieOrRemove()
		{
			// Die refuses while hiding, or while appearing or anticipating unless spawners are
			// blocked; in those cases the missile is removed at once. An already dying missile is
			// left to finish.
			Die (null, -1, DieCause.Unknown);
			if (m_state != eMissileState.Dying)
			{
				Remove();
			}
		}
		
		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{
			// The vibration is stopped even if the rest of Die is skipped by the guards below.
			m_onInjectVibrateHD.Stop();

			if (m_hideAction.IsActive())
				return;

			if (m_state == eMissileState.Dying || m_state == eMissileState.Off)
				return;

			if (replayableEnemy == null || !replayableEnemy.IsReplaying())
			{
				// Outside replays, a missile still appearing ignores Die unless the enemy manager
				// has blocked spawners.
				if (m_state == eMissileState.Appearing || m_state == eMissileState.Anticipation)
				{
					if (!m_enemyManager.areSpawnersBlocked)
						return;
				}
			}
		
			m_myRigidbody.velocity = Vector3.zero;
			m_myRigidbody.angularVelocity = Vector3.zero;
			
			// Origin priority: the player's position with power 10 and the player's velocity;
			// otherwise the stored impact if it is non-zero; otherwise dyingOrigin with power 2.
			Vector3 dirOut = dyingOrigin;

			Vector3 dieImpact2 = Vector3.zero;
			float dieImpactPower2 = 2f;
			if (player != null)
			{
				dieImpact2 = player.c_rigidBody.velocity;
				dirOut = player.transform.position;
				dieImpactPower2 = 10;
			}
			else if (this.dieImpact.sqrMagnitude > 0.000001f || this.dieImpactOrigin.sqrMagnitude > 0.000001f)
			{
				dieImpact2 = this.dieImpact;
				dirOut = dieImpactOrigin;
				dieImpactPower2 = dieImpactPower;
			}
			
			m_dyingAction.Stop();
			m_dyingAction.Clear();

			m_dyingAction.Add(m_dieSoundAction);
			m_dyingAction.Add(m_hideTrailAction);
			m_dyingAction.Add(EnemyExplosionAction(dirOut, dieImpactPower2, dieImpact2));
			
			
			m_dyingAction.Execute();
			m_state = eMissileState.Dying;
			// Body and collider are turned off at once, so no further hits register while the
			// explosion plays.
			m_myRenderer.enabled = false;
			m_myCollider.enabled = false;
			StopChaseSoundLoop();
		}

		void StopChaseSoundLoop()
		{
			// Stops the loop if one is held and then drops the reference, so repeated calls do
			// nothing more.
			if (m_chaseLoopSource != null)
			{
				m_chaseLoopSource.Stop();
				m_chaseLoopSource.loop = false;
			}
			m_chaseLoopSource = null;
		}
		
		ParticleEmitter EmitParticles(Vector3 pos, Vector3 normal)
		{
			m_collisionParticles.transform.position = pos;
			// Faces the emitter toward -z with its up along the surface tangent, found by crossing
			// the z axis with the normal.
			m_collisionParticles.transform.rotation = Quaternion.LookRotation (
				-Vector3.forward, 
				Vector3.Cross(Vector3.forward, normal));
			m_collisionParticles.Emit();			
			
			return m_collisionParticles;
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			if (!GeneratedGeometriesManager.geometryShadersAvailable)
			{
				// The material colour only matters when the renderer draws the body, that is,
				// without geometry shaders.
				m_myRenderer.material.color = color;		
			}

			m_trailTail.SetMaterialColor(color);
		}

		public override void Remove()
		{
			// The Off check makes repeated calls do nothing. The instance goes back to the pool
			// except in the TrailerBigger initial state.
			if (m_state != eMissileState.Off)
			{
				base.Remove();

				if (TestSettings.Get().initialState != TestSettings.InitialState.TrailerBigger)
				{
					InstancePoolManager<MiniArrow>.Get().AddInstanceToPool(this);
				}
				m_state = eMissileState.Off;
				StopChaseSoundLoop();
			}
		}

		public override void RegisterToPalleteChange ()
		{
			// Registers both the body renderer and the trail renderer so palette swaps recolour
			// both.
			EnemyManager.enemiesSwapperBunch.Add (m_myRenderer);
			EnemyManager.enemiesSwapperBunch.Add (m_trailTail.trailObj.GetComponent<Renderer>());
			base.RegisterToPalleteChange();
		}
	}
}
