/*
 * Drives a pooled homing enemy through a state machine: Anticipation queues the appear sequence,
 * Appearing waits for it, then starts the chase sound and trail and makes the collider solid, and
 * Seeking steers toward the closest player while turning away from walls and platforms. Touching a
 * player moves it to Injection, and any other solid contact after a short grace period calls Die,
 * which runs the crash sequence and sets Dying. DoUpdate must be called every frame from outside,
 * while Unity physics callbacks change the state between those calls. Collision handlers store
 * impact data that Die later uses to aim the explosion.
 */
using UnityEngine;

namespace flatHeroes
{
	public class Missile : Enemy
	{

		public float acceleration = 35;
		public float maxSpeed = 4;
		public float angularAcceleration = 200;
		public float angularAccelerationAvoidance = 500;
		public float angularMaxSpeed = 15;
		public float friction = 2.5f;
		public float repellingForce = 50;
		/// <summary>
		/// Passed to StartInjection as the injection duration when a player is touched outside
		/// trailer mode.
		/// </summary>
		private float injectionTime = 0.05f;
		/// <summary>
		/// Grace window in lifetime seconds: before it there is no sight check, OnCollisionEnter
		/// ignores players, and contacts up to 1.5 times this value push the missile away instead
		/// of killing it.
		/// </summary>
		private float m_prepareTime = 0.2f;
		/// <summary>
		/// Runs the crash sound, trail hide and explosion together; the Dying state waits for it to
		/// finish, and SetupHideAction checks whether it is active.
		/// </summary>
		private lemon.ActionParallelList m_dyingAction = new lemon.ActionParallelList();
		private lemon.ActionParallelList m_appearAction = new lemon.ActionParallelList();
		
		enum eMissileState
		{
			Anticipation,
			Appearing,
			Seeking,
			Injection,
			Dying,
			Off
		}
		
		public lemon.TrailTail m_trailTail; 
		public lemon.Triangle c_triangle;

		private Collider m_collider;
		private PlayerStats m_currentTarget;
		/// <summary>
		/// Updated only while seeking past the grace window with a target, and read by
		/// GetAwesomeScore.
		/// </summary>
		private float m_lastDistanceToTargetSqr;
		/// <summary>
		/// Forces a new closest-player search once it passes 0.5 seconds, even if the current
		/// target is still alive.
		/// </summary>
		private float m_dynamicTargettingTimer;
		/// <summary>
		/// These hold bit masks built in Init, not layer indices, so they can be ORed straight into
		/// physics queries.
		/// </summary>
		private int m_wallLayer;
		private int m_platformLayer;
		private int m_playerLayer;
		private int m_enemyLayer;
		/// <summary>
		/// Set by BeQuickMissile and cleared by OnSpawn, so it only sticks if BeQuickMissile is
		/// called after spawning.
		/// </summary>
		private bool m_quickMissile = false;
		public static PlayerStats trailerBWFPlayer = null;

		private lemon.Action m_screenShackeAction;
		private SoundLibrary.CallPlaySoundAction m_missileCrashSoundAction;
		private AudioSource m_chaseLoopSource;
		private lemon.FloatInterpolation m_geometryAppearAction;
		/// <summary>
		/// Stays 0 until the appear sequence finishes, then becomes 1; AddGeometry packs it into
		/// the head angle.
		/// </summary>
		private float currentApearState = 0;
		/// <summary>
		/// Advances only on frames where the missile is neither hiding nor frozen, so all grace and
		/// score timings pause with it.
		/// </summary>
		private float m_lifeTime;
		private Rigidbody m_myRigidbody;
		private lemon.GeneratedGeometryObject.Type m_geometryHeadDataType;
		private lemon.GeneratedGeometryObject.Type m_geometryTrailDataType;
		Missile.eMissileState m_state;

		/// <summary>
		/// Default explosion origin for Die, written by OnCollisionStay from the first contact
		/// point.
		/// </summary>
		private Vector3 dyingOrigin;
		private lemon.Action m_hideTrailAction;
		private bool m_lastCanISeePlayer;

		public override void Init()
		{
			m_collider = GetComponent<Collider>();
			// Built with a raised top so Init has full geometry, then collapsed to 0 further down
			// so the head starts invisible and grows during the appear sequence.
			c_triangle.topPos = 2.0f;
			c_triangle.downPos = 0.0f;
			c_triangle.overture = Mathf.PI / 4;
			c_triangle.Init();
			
			if (lemon.graphic.GeneratedGeometriesManager.geometryShadersAvailable)
			{
				// With geometry shaders the head is drawn through AddGeometry, so the triangle's
				// own renderer would draw it twice.
				c_triangle.GetComponent<Renderer>().enabled = false;
			}

			m_wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
			m_platformLayer = 1 << LayerMask.NameToLayer("PlatformLayer");
			m_playerLayer = 1 << LayerMask.NameToLayer("Player");
			m_enemyLayer = 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("EnemyCollidesWithEnemies");

			InitEnemyExplosion(1);

			c_triangle.topPos = 0.0f;
			c_triangle.UpdateVertices();

			m_screenShackeAction = new lemon.ShakeCameraAction(0.05f, 5.0f, 0.05f);
			m_missileCrashSoundAction = new SoundLibrary.CallPlaySoundAction(m_gameManagersSet.soundEffectPlayer, SoundLibrary.EffectList.MissileCrash, gameObject);

			m_trailTail.geometryObject = lemon.GeneratedGeometryObject.Type.MissileTrails;
			m_trailTail.useGeometryShaders = true;
			m_geometryAppearAction = new lemon.FloatInterpolation(0.0f, 1.0f, 0.2f, lemon.Ease.OutQuad);
			// Built once here and added to every death sequence rather than rebuilt per death.
			m_hideTrailAction = m_trailTail.GenerateInverseHideTrailTailToBeReused(0.5f);

			// Base initialization runs last, after all missile-specific parts exist.
			base.Init();
		}

		public override void Reset()
		{
			base.Reset();

			m_myRigidbody = GetComponent<Rigidbody>();
			transform.localScale = Vector3.one * 0.1689f;
			// The mesh renderer is used only as a fallback when geometry shaders are unavailable.
			GetComponent<Renderer>().enabled = !lemon.graphic.GeneratedGeometriesManager.geometryShadersAvailable;
			m_state = eMissileState.Anticipation;
			m_lifeTime = 0.0f;
			m_myRigidbody.velocity = Vector3.zero;
			m_myRigidbody.angularVelocity = Vector3.zero;
			m_dynamicTargettingTimer = 0.0f;
			m_trailTail.ClearTrail();
			m_trailTail.StopEmitting();
			currentApearState = 0;

			// The tween returned here is stopped at once, then the top is forced back to 0 so a
			// pooled missile starts with a hidden head.
			c_triangle.MoveTop(1.5f, 0.2f, lemon.Ease.InOutSin).Stop();
			c_triangle.topPos = 0;
			c_triangle.UpdateVertices();
			m_dyingAction.Stop();
			m_appearAction.Stop();

			StopChaseSoundLoop();

			m_collider.enabled = true;
			// Starts as a trigger so it does not collide physically until the appear sequence
			// finishes and Appearing clears this flag.
			m_collider.isTrigger = true;
		}

		public override void SetRedMode(bool enabled)
		{
			if (enabled)
			{
				m_geometryHeadDataType = lemon.GeneratedGeometryObject.Type.ArrowsRedHead;
				m_geometryTrailDataType = lemon.GeneratedGeometryObject.Type.MissileRedTrails;
				SetExplosionTriangelsGeometryColorType(Palette.ColorType.Attack);
			}
			else
			{
				m_geometryHeadDataType = lemon.GeneratedGeometryObject.Type.ArrowsHead;
			 	m_geometryTrailDataType = lemon.GeneratedGeometryObject.Type.MissileTrails; 
				SetExplosionTriangelsGeometryColorType(Palette.ColorType.Enemy);
			}

			// Applied right away, but AddGeometry overwrites the trail type every frame from the
			// appear progress.
			m_trailTail.geometryObject = m_geometryTrailDataType;

			base.SetRedMode(enabled);
		}

		/// <summary>
		/// Must follow OnSpawn, which resets the flag to false.
		/// </summary>
		public void BeQuickMissile()
		{
			m_quickMissile = true;
		}

		public override bool OnSpawn(float spawnedWithDelay)
		{
			m_quickMissile = false;

			m_trailTail.trailAnchorParent = transform.parent;
			m_trailTail.ClearTrail();
			m_trailTail.StopEmitting();

			return base.OnSpawn(spawnedWithDelay);
		}

		protected override lemon.Action GetAppearSoundAction()
		{
			return new SoundLibrary.PlaySoundAction(SoundLibrary.EffectList.MissileAppear, gameObject);
		}

		public void DoUpdate()
		{
			if (!initialized) return;

			BasicUpdate();

			// While hiding or frozen, lifetime and the state machine pause, but BasicUpdate above
			// still runs.
			if (m_hideAction.IsActive() || m_fronzen) return;

			m_lifeTime += Time.deltaTime;

			switch (m_state)
			{
				case eMissileState.Anticipation:

					// With spawners blocked the missile dies and is removed before it is ever
					// shown; Die allows this only because areSpawnersBlocked is true.
					if (m_enemyManager.areSpawnersBlocked)
					{
						base.Die(null, -1, DieCause.Unknown);
						Remove();
						return;
					}

					// The appear list is cleared and rebuilt every time this state is entered, so
					// pooled reuse starts from an empty list.
					m_appearAction.Stop();
					m_appearAction.Clear();

					if (!m_quickMissile)
					{
						// Quick missiles skip the anticipation visual but still wait
						// anticipationDuration before the head grows.
						m_appearAction.Add(GetAnticipationAction());
					}

					m_appearAction.AddWithDelay(c_triangle.MoveTop(1.5f, 0.2f, lemon.Ease.OutSin), AnticipationCircle.anticipationDuration);
					m_appearAction.AddWithDelay(m_geometryAppearAction, AnticipationCircle.anticipationDuration);
					m_appearAction.Execute();
					m_state = eMissileState.Appearing;

					break;

				case eMissileState.Appearing:

					// Reached once every appear action has finished; this is the single transition
					// into Seeking.
					if (!m_appearAction.isActive)
					{
						m_appearAction.Clear();
						currentApearState = 1;
						m_chaseLoopSource = m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.MissileChase, gameObject, true);
						m_chaseLoopSource.loop = true;
						m_collider.isTrigger = false;
						m_state = eMissileState.Seeking;
						m_trailTail.ShowTrailTail().Execute();
					}

					AddGeometry();

					break;

				case eMissileState.Seeking:

					// For its first 2.5 seconds of timeAlive a quick missile only accelerates
					// along its facing with no steering, then falls back to normal seeking.
					if (m_quickMissile && timeAlive < 2.5f)
					{
						m_myRigidbody.velocity += transform.up * Time.deltaTime * acceleration;
						m_myRigidbody.velocity = Vector3.ClampMagnitude(m_myRigidbody.velocity, maxSpeed);
					}
					else
					{
						ProcessSeeking();
					}
					
					AddGeometry();

					break;

				// Only draws here; the state ends through OnInjectionEnd calling Die.
				case eMissileState.Injection:

					AddGeometry();

					break;
					
				case eMissileState.Dying:
					
					// Remove runs only after the crash sound, trail hide and explosion have all
					// finished.
					if (!m_dyingAction.IsActive())
					{
						Remove();
					}
					
					break;
			}
		}

		private void AddGeometry()
		{
			if (lemon.graphic.GeneratedGeometriesManager.geometryShadersAvailable)
			{
				lemon.graphic.GeometryMeshData mesh = lemon.graphic.GeneratedGeometriesManager.Get().GetMeshData(m_geometryHeadDataType);
				float value = currentApearState;
				if (m_geometryAppearAction.isActive)
				{
					value = m_geometryAppearAction.val;
				}
				// While the appear value is 0, the trail gets the enum's Count value instead of
				// the trail type.
				m_trailTail.geometryObject = value > 0 ? m_geometryTrailDataType : lemon.GeneratedGeometryObject.Type.Count;
				// Packs two values into one float: the integer part is the rounded z angle in
				// hundredths of a radian, the fractional part is the appear value scaled below
				// 1/32. Example: 90 degrees gives 157, and value 0.5 adds about 0.0156, giving
				// 157.0156.
				float angle = Mathf.Round(100.0f * (transform.eulerAngles.z * Mathf.Deg2Rad)) + (value  * 0.999f) * 1.0f/32.0f;
				mesh.AddPositionAndRotationZ(transform.position, angle);
			}
		}

		private void ProcessSeeking()
		{
			// During a replay no steering is applied, so recorded motion is left alone.
			if (replayableEnemy != null && replayableEnemy.IsReplaying()) return;

			//------------------------------------------

			if (m_currentTarget == null || !m_currentTarget.IsAlive() || m_dynamicTargettingTimer > 0.5f)
			{
				// Retargets when there is no target, the target is dead, or the 0.5 second timer
				// has run out.
				m_dynamicTargettingTimer = 0;
				m_currentTarget = FindClosestPlayer();
			}
			m_dynamicTargettingTimer += Time.deltaTime;

			// Damps spin by friction times deltaTime per frame; at 60 fps that removes about 4
			// percent.
			m_myRigidbody.angularVelocity -= m_myRigidbody.angularVelocity * friction * Time.deltaTime;

			//------------------------------------------

			m_lastCanISeePlayer = false;

			if (m_lifeTime > m_prepareTime && m_currentTarget != null)
			{
				Vector3 dirToTarget = m_currentTarget.transform.position - transform.position;
				m_lastDistanceToTargetSqr = dirToTarget.sqrMagnitude;
				dirToTarget.Normalize();

				// The dot of two unit vectors above 0.5 means the target is within 60 degrees of
				// the nose.
				float angleToPlayer = Vector3.Dot(transform.up, dirToTarget);

				if (angleToPlayer > 0.5f)
				{
					RaycastHit hitInfo;

					// The cast starts 0.1 ahead and hits players, walls and platforms alike, so
					// sight is true only if the first thing hit is tagged as a player.
					if (Physics.SphereCast(transform.position + dirToTarget * 0.1f, 0.1f, dirToTarget, out hitInfo, Mathf.Infinity, m_playerLayer | m_wallLayer | m_platformLayer))
					{
						m_lastCanISeePlayer |= hitInfo.collider.CompareTag(PlayerStats.playerTag);
					}
				}
			}

			//-----------------------------------

			RaycastHit hit;

			// Obstacle avoidance runs only when the player is not in sight, so a seen player is
			// chased even toward a wall.
			if (!m_lastCanISeePlayer && Physics.SphereCast(transform.position, 0.3f, transform.up, out hit, Mathf.Infinity, m_wallLayer | m_platformLayer))
			{
				float distToObstacleSqr = (hit.point - transform.position).sqrMagnitude;
				// Turn strength falls with squared distance, and the floor caps it at 1000.
				// Example: an obstacle 0.5 away gives 0.25 and a factor of 4.
				float strengthFactor = 1.0f/Mathf.Max(0.001f, distToObstacleSqr);
				float dirModifier = 1.0f;

				if (hit.collider.CompareTag(Platform.platformTag))
				{
					// void setting: direction towards closest corner

					Vector3 dirToObstacle = hit.point - hit.collider.transform.position;

					Transform platformTransform = hit.collider.transform;
					float halfScenarioWidth = m_gameManagersSet.scenarioArea.GetWidth() * 0.5f;
					Vector3 platformRightEnd = platformTransform.position + platformTransform.right * platformTransform.localScale.x * 0.5f;
					Vector3 platformLeftEnd = platformTransform.position - platformTransform.right * platformTransform.localScale.x * 0.5f;

					// Both x and y of each platform end are compared against half the scenario
					// width with a 0.2 margin; if the right end is near that bound, the missile
					// turns toward the left end, and the next branch does the reverse.
					if (platformRightEnd.x + 0.2f > halfScenarioWidth || platformRightEnd.y + 0.2f > halfScenarioWidth || platformRightEnd.x - 0.2f < -halfScenarioWidth || platformRightEnd.y - 0.2f < -halfScenarioWidth)
					{
						dirToObstacle = platformLeftEnd - hit.collider.transform.position;

						Vector3 dirToObstacle2 = dirToObstacle.normalized;
						// The sign comes from GetRotDir, and the size is the squared distance plus
						// facing alignment, clamped to 0.1 through 10.
						dirModifier = GetRotDir(transform.up, dirToObstacle2) * Mathf.Clamp(distToObstacleSqr + Vector3.Dot(transform.up, dirToObstacle2), 0.1f, 10.0f);
					}
					else if (platformLeftEnd.x + 0.2f > halfScenarioWidth || platformLeftEnd.y + 0.2f > halfScenarioWidth || platformLeftEnd.x - 0.2f < -halfScenarioWidth || platformLeftEnd.y - 0.2f < -halfScenarioWidth)
					{
						dirToObstacle = platformRightEnd - hit.collider.transform.position;

						Vector3 dirToObstacle2 = dirToObstacle.normalized;
						dirModifier = GetRotDir(transform.up, dirToObstacle2) * Mathf.Clamp(distToObstacleSqr + Vector3.Dot(transform.up, dirToObstacle2), 0.1f, 10.0f);
					}
					else
					{
						// Neither end is near the bound, so it turns toward the direction from the
						// platform's centre to the hit point.
						dirModifier = GetRotDir(transform.up, dirToObstacle.normalized);
					}
				}
				else if (hit.collider.CompareTag(Wall.wallTag) && distToObstacleSqr < 2.0f)
				{
					Vector3 right = transform.right;
					Vector3 left = -transform.right;

					// Treat special case: we are in a corner. We should pass in the only possible direction

					float leftDist = float.PositiveInfinity;
					float rightDist = float.PositiveInfinity;

					RaycastHit the_hit;
					if (Physics.Raycast(transform.position, left, out the_hit, Mathf.Infinity, m_wallLayer))
					{
						leftDist = (transform.position - the_hit.point).sqrMagnitude;
					}

					if (Physics.Raycast(transform.position, right, out the_hit, Mathf.Infinity, m_wallLayer))
					{
						rightDist = (transform.position - the_hit.point).sqrMagnitude;
					}

					// Spins at +100 when the left ray found more room and -100 otherwise; a
					// missing ray hit counts as infinite, so two misses give -100.
					if (leftDist > rightDist)
					{
						dirModifier = 100;
					}
					else
					{
						dirModifier = -100;
					}
				}

				// Special setting: dirModifier must be bigger so we dont shoot towards the wall when e.g we are in a corner
				if (m_lifeTime < m_prepareTime)
				{
					dirModifier *= dirModifier;
				}

				// Final turn impulse: inverse-square strength times the avoidance acceleration
				// times the chosen direction and size.
				m_myRigidbody.angularVelocity += Vector3.forward * Time.deltaTime * strengthFactor * angularAccelerationAvoidance * dirModifier;
			}

			//-----------------------------------

			if (m_currentTarget != null)
			{
				Vector3 dirToTarget = m_currentTarget.transform.position - transform.position;
				// Uses the unnormalized vector, so a target further ahead pulls harder, and a
				// target behind the nose adds no turn at all.
				float angleToPlayer = Mathf.Max(0, Vector3.Dot(transform.up, dirToTarget));

				// An unseen target still attracts, but at 40 percent strength.
				if (!m_lastCanISeePlayer)
					angleToPlayer *= 0.4f;

				m_myRigidbody.angularVelocity += (Vector3.forward * GetRotDir(transform.up, dirToTarget.normalized) * Time.deltaTime * angularAcceleration * angleToPlayer);
			}

			m_myRigidbody.velocity += transform.up * Time.deltaTime * acceleration;
			m_myRigidbody.angularVelocity = Vector3.ClampMagnitude(m_myRigidbody.angularVelocity, angularMaxSpeed);
			// The speed cap ramps up with lifetime: at 0.25 seconds it is half of maxSpeed, and
			// from 0.5 seconds it is the full value.
			m_myRigidbody.velocity = Vector3.ClampMagnitude(m_myRigidbody.velocity, maxSpeed * Mathf.Min(m_lifeTime / 0.5f, 1));
		}

		void OnCollisionStay(Collision collision)
		{
			if (replayableEnemy != null && replayableEnemy.IsReplaying()) return;

			if (m_hideAction.isActive) return;

			if (m_state == eMissileState.Seeking)
			{
				// Within 1.5 times the grace window, here 0.3 seconds, contact pushes the missile
				// away from the collider's centre instead of killing it.
				if (m_lifeTime < m_prepareTime * 1.5f)
				{
					Vector3 dirToCollider = transform.position - collision.collider.transform.position;
					m_myRigidbody.velocity += dirToCollider.normalized * Time.fixedDeltaTime * repellingForce;
				}
				else
				{
					ContactPoint[] contact = collision.contacts;
					if (contact.Length > 0)
					{
						// The explosion origin is placed 0.2 against the first contact normal, or
						// 0.2 ahead along the facing if there are no contacts.
						dyingOrigin = transform.position - contact[0].normal * 0.2f;
					}
					else
					{
						dyingOrigin = transform.position + transform.up * 0.2f;
					}

					bool hitWall = collision.collider.CompareTag(Wall.wallTag);
					bool hitPlatform = collision.collider.CompareTag(Platform.platformTag);

					if (hitWall || hitPlatform)
					{
						if (contact.Length > 0)
						{
							Color hitColor = m_gameManagersSet.scenarioArea.GetScenarioElementColor(collision.collider);
							Vector3 point = contact[0].point;
							Vector3 normal = contact[0].normal;

							CollisionParticles collisionParticles = InstancePoolManager<CollisionParticles>.Get().GetInstance();
							collisionParticles.Setup(point + normal * 0.05f, normal, hitColor);

							// Stored for Die, which uses this reflected half velocity and power 3
							// when no player caused the death.
							dieImpact = Vector3.Reflect(m_myRigidbody.velocity, normal) * 0.5f;
							dieImpactOrigin = point - normal * 0.2f;
							dieImpactPower = 3;
						}

						if (hitPlatform)
						{
							Vector3 dirToCollider = collision.collider.transform.position - transform.position;
							// Pushes the platform's own Rigidbody away from the missile at 1.2
							// units per second.
							collision.collider.GetComponent<Rigidbody>().velocity += dirToCollider.normalized * 1.2f;
						}
					}

					// Players are handled by OnCollisionEnter, which leaves Seeking first, so a
					// later stay callback on the same player skips this block.
					Die(null, -1, DieCause.Unknown);
				}
			}
		}

		void OnCollisionEnter(Collision collision)
		{
			if (m_state != eMissileState.Seeking)
			{
				return;
			}

			if (m_lifeTime < m_prepareTime)
			{
				return;
			}

			if (collision.collider.CompareTag(PlayerStats.playerTag))
			{
				m_currentTarget = collision.collider.GetComponent(typeof(PlayerStats)) as PlayerStats;
				m_state = eMissileState.Injection;
				StopChaseSoundLoop();
				// In trailer mode the player is hit at once and the injection ends in the same
				// call; otherwise the injection runs for injectionTime.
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
				}
			}
		}

		protected override void OnInjectionEnd(PlayerStats playerKilled)
		{
			// add impulses
			GameObject[] bodyChunks = playerKilled.c_dieAndRespawn.chunks;
			// Added to every chunk as a linear velocity along the missile's facing.
			Vector3 extraAngularVelocity = transform.up * 5.0f; 

			for (int i = 0; i < bodyChunks.Length; ++i)
			{
				Rigidbody rigidbody = bodyChunks[i].GetComponent<Rigidbody>();
				Vector3 dirToBodyChunk = rigidbody.transform.position - transform.position;
				
				// Each chunk is pushed outward from the missile at 3 units per second plus 5 along
				// the facing.
				rigidbody.velocity += dirToBodyChunk.normalized * 3.0f + extraAngularVelocity;
			}

			Die(playerKilled, -1, DieCause.SelfDestroyed);
		}

		protected override lemon.Action SetupHideAction()
		{
			lemon.ActionParallelList a = new lemon.ActionParallelList();
			a.Add(base.SetupHideAction());
			a.Add(m_trailTail.GenerateHideTrailTail(0.3f));

			// Wraps the base hide and a 0.3 second trail hide, run together, in a conditional on
			// m_dyingAction, with the dummy action as the other branch.
			lemon.IsActionActiveConditional b = new lemon.IsActionActiveConditional(m_dyingAction, lemon.Action.dummy, a);

			return b;
		}

		/// <summary>
		/// For unit vectors the z of the cross product is the sine of the turn angle, so the sign
		/// sets the spin direction and the size grows up to 90 degrees; a target 30 degrees off
		/// gives 0.5. Near-parallel cases below 0.1 return 1 when facing away to break the tie, and
		/// 0 when already aligned.
		/// </summary>
		private float GetRotDir(Vector3 currentDir, Vector3 targetDir)
		{
			Vector3 cross = Vector3.Cross(currentDir, targetDir);
			float result = Vector3.Dot(cross, Vector3.forward);

			if (Mathf.Abs(result) > 0.1f)
			{
				return result;
			}
			else
			{
				if (Vector3.Dot(currentDir, targetDir) < 0)
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
		}

		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{
			if (m_hideAction.IsActive())
			{
				return;
			}

			// Red missiles ignore kills credited to a player unless the cause is SelfDestroyed.
			if (player != null && redMode && dieCause != DieCause.SelfDestroyed)
			{
				return;
			}

			if (m_state == eMissileState.Dying || m_state == eMissileState.Off)
			{
				return;
			}

			if (replayableEnemy == null || !replayableEnemy.IsReplaying())
			{
				// Outside replays a missile cannot die while appearing unless spawners are
				// blocked.
				if (m_state == eMissileState.Appearing || m_state == eMissileState.Anticipation)
				{
					if (!m_enemyManager.areSpawnersBlocked)
					{
						return;
					}
				}
			}

			// The base always receives Unknown as the cause, whatever cause was passed in.
			base.Die(player, attackID, Enemy.DieCause.Unknown);

			m_myRigidbody.velocity = Vector3.zero;
			m_myRigidbody.angularVelocity = Vector3.zero;

			Vector3 origin = dyingOrigin;
			Vector3 impulse = -transform.up;
			float impulsePower = 2;

			// Explosion source priority: a killing player's velocity at power 15, then impact data
			// stored on wall or platform contact, then dyingOrigin with a backward push at power
			// 2.
			if (player != null)
			{
				impulse = player.c_rigidBody.velocity;
				origin = player.transform.position;
				impulsePower = 15;
			}
			else if (dieImpact.sqrMagnitude > 0.000001f || dieImpactOrigin.sqrMagnitude > 0.000001f)
			{
				impulse = dieImpact;
				origin = dieImpactOrigin;
				impulsePower = dieImpactPower;
			}

			if (replayableEnemy != null && replayableEnemy.IsReplaying())
			{
				// During replays the camera shakes only if the missile is within about 2.24 units
				// of the origin.
				if (transform.position.sqrMagnitude < 5)
				{
					m_screenShackeAction.Execute();
				}
			}
			else
			{
				m_screenShackeAction.Execute();
			}

			// The death list is stopped and rebuilt on each death, so pooled reuse never replays
			// old entries.
			m_dyingAction.Stop();
			m_dyingAction.Clear();
			m_dyingAction.Add(m_missileCrashSoundAction);
			m_dyingAction.Add(m_hideTrailAction);
			m_dyingAction.Add(EnemyExplosionAction(origin, impulsePower, impulse));
			m_dyingAction.Execute();
			

			m_state = eMissileState.Dying;
			GetComponent<Renderer>().enabled = false;
			m_collider.enabled = false;

			StopChaseSoundLoop();
		}

		public override float GetAwesomeScore()
		{
			// Missiles younger than 2 seconds score nothing.
			if (m_lifeTime < 2.0f)
			{
				return 0;
			}

			// Uses the last stored squared distance: 1 gives 2, and 1.7 times that, 3.4, if the
			// player was last in sight; the floor is 0.5.
			float distFactor = Mathf.Max(0.5f, 3.0f - m_lastDistanceToTargetSqr);

			if (m_lastCanISeePlayer)
			{
				distFactor *= 1.7f;
			}

			return distFactor;
		}

		void StopChaseSoundLoop()
		{
			if (m_chaseLoopSource != null)
			{
				m_chaseLoopSource.Stop();
				m_chaseLoopSource.loop = false;
			}

			// The reference is cleared even when it was already null, so repeated calls do
			// nothing.
			m_chaseLoopSource = null;
		}

		override public void SetColor(Color color)
		{
			base.SetColor(color);

			c_triangle.color = color;
			m_trailTail.SetMaterialColor(color);
		}

		public override void Remove()
		{
			// The Off state makes repeated Remove calls do nothing after the first.
			if (m_state == eMissileState.Off)
				return;

			base.Remove();

			if (TestSettings.Get().initialState != TestSettings.InitialState.TrailerBigger)
			{
				// Returned to the pool except in trailer mode.
				InstancePoolManager<Missile>.Get().AddInstanceToPool(this);
			}

			m_state = eMissileState.Off;
			StopChaseSoundLoop();
		}

		public override void RegisterToPalleteChange()
		{
			// Adds both the body and trail renderers to the shared list used for palette swaps.
			EnemyManager.enemiesSwapperBunch.Add(GetComponent<Renderer>());
			EnemyManager.enemiesSwapperBunch.Add(m_trailTail.trailObj.GetComponent<Renderer>());
			base.RegisterToPalleteChange();
		}
	}
}
