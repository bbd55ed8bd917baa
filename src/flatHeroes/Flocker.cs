/*
 * Drives a pooled flying enemy that grows in after an anticipation effect, then steers a Rigidbody
 * in the XY plane toward the nearest player while turning away from walls and platforms ahead.
 * Flockers also gather into one-level packs. A lead has no m_myLead and lists its followers in
 * m_myPack, and each follower points at that lead and copies its motion instead of seeking. The
 * pack links are shared state across all active instances of the pool. DoUpdate has to be called
 * every frame after Init. Trigger callbacks start the injection or a death, and Die, the dying
 * action and Remove hand the instance back to the pool.
 */
using UnityEngine;
using lemon.graphic;

namespace flatHeroes
{
	public class Flocker : Enemy
	{

		public lemon.TrailTail m_trailTail;
		/// <summary>
		/// Init replaces the mesh with a diamond whose points lie 0.07 from the centre.
		/// </summary>
		public lemon.Quadrilateral c_quad;

		/// <summary>
		/// DoUpdate moves Anticipation to Appearing to Seeking, OnTriggerEnter moves Seeking to
		/// Injection, Die sets Dying and Remove sets Off. Only Seeking counts as alive for pack
		/// logic.
		/// </summary>
		private enum State
		{
	    	Anticipation,
			Appearing,
			Seeking,
			Injection,
			Dying,
			Off,
		}

		/// <summary>
		/// Steering tuning, applied per second through Time.deltaTime. angularAccelerationAvoidance
		/// is further scaled by the inverse squared distance to the obstacle ahead.
		/// </summary>
		float acceleration = 60;
		float maxSpeed = 4.3f;
		float angularAcceleration = 400;
		float angularAccelerationAvoidance = 600;
		float angularMaxSpeed = 25;
		float friction = 3.5f;
		float repellingForce = 50;
		/// <summary>
		/// GetScared push strength, and how long the push suspends steering.
		/// </summary>
		float m_scaryFactor = 3;
		float m_scaryTime = 0.15f;
		float injectionTime = 0.05f;
		/// <summary>
		/// Until m_lifeTime passes this, line-of-sight checks and player contact are skipped and
		/// the avoidance multiplier is squared.
		/// </summary>
		float m_prepareTime = 0.2f;

		private PlayerStats m_currentTarget;
		/// <summary>
		/// Counts up in ProcessSeeking; past 0.5 s the closest player is picked again.
		/// </summary>
		private float m_dynamicTargettingTimer;
		private lemon.ActionParallelList m_dyingAction = new lemon.ActionParallelList();
		private lemon.ActionParallelList m_appearAction = new lemon.ActionParallelList();
		private int m_wallLayer;
		private int m_platformLayer;
		private int m_enemyLayer;
		private float m_lifeTime;
		private float m_scaredTimer;
		private lemon.ScaleInterpolation m_scaleInterpolation;
		private State m_state;
		/// <summary>
		/// Followers of this flocker; only a flocker without a lead should hold any.
		/// </summary>
		private System.Collections.Generic.List<Flocker> m_myPack = new System.Collections.Generic.List<Flocker>();
		/// <summary>
		/// Set by OnTriggerStay just before a collision death; Die uses it as the explosion origin
		/// when no player is involved.
		/// </summary>
		private Vector3 dyingOrigin;
		private Flocker m_myLead;

		public override void Init()
		{
			float a = 0.07f;
			c_quad.vertices = new Vector3[] {new Vector3(-a,0,0), new Vector3(0,-a,0), new Vector3(0,a,0), new Vector3(a,0,0)};
			// Kept as bit masks so they can be combined with | and inverted with ~ in the casts.
			m_wallLayer = 1 << UnityEngine.LayerMask.NameToLayer("WallLayer");
			m_platformLayer = 1 << UnityEngine.LayerMask.NameToLayer("PlatformLayer");
			m_enemyLayer = 1 << UnityEngine.LayerMask.NameToLayer("Enemy") | 1 << UnityEngine.LayerMask.NameToLayer("EnemyCollidesWithEnemies");
			InitEnemyExplosion(0);
			// Grows the head from 0.001 to full size over 0.15 s; DoUpdate runs it after the
			// anticipation delay.
			m_scaleInterpolation = new lemon.ScaleInterpolation(c_quad.transform, Vector3.one * 0.001f, Vector3.one, 0.15f, lemon.Ease.OutBack);
			// With geometry shaders the head is drawn through AddGeometry each frame and the trail
			// as generated geometry, so this renderer is hidden.
			if (GeneratedGeometriesManager.geometryShadersAvailable)
			{
				m_trailTail.geometryObject = lemon.GeneratedGeometryObject.Type.FlockersTrails;
				m_trailTail.useGeometryShaders = true;
				GetComponent<Renderer>().enabled = false;

			}
			base.Init();

		}

		public override void Reset()
		{
			base.Reset();
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			GetComponent<Collider>().enabled = true;
			m_state = State.Anticipation;
			// A small random start staggers the pooled instances.
			m_lifeTime = UnityEngine.Random.Range(0, 0.05f);
			m_dynamicTargettingTimer = 0;
			m_scaredTimer = 0;
			m_trailTail.ClearTrail();
			m_trailTail.StopEmitting();
			m_trailTail.trailAnchorParent = transform.parent;
			// The head starts almost invisible so the scale interpolation can grow it.
			c_quad.transform.localScale = Vector3.one * 0.001f;
			GetComponent<Renderer>().enabled = !GeneratedGeometriesManager.geometryShadersAvailable;
			m_dyingAction.Stop();
			m_appearAction.Stop();
			m_myPack.Clear();
			m_myLead = null;
		}
			
		public override bool OnSpawn(float spawnedWithDelay)
		{
			// A spawn delay counts as lifetime, so a delayed flocker may already be past
			// m_prepareTime and the 0.5 s speed ramp when it starts seeking.
			m_lifeTime = spawnedWithDelay + UnityEngine.Random.value;
			m_trailTail.StopEmitting();
			return base.OnSpawn(spawnedWithDelay);
		}

		protected override lemon.Action GetAppearSoundAction()
		{
			return new SoundLibrary.PlaySoundAction(SoundLibrary.EffectList.MissileAppear, gameObject);
		}

		public void DoUpdate()
		{
			if (!initialized)
				return;
			
			BasicUpdate();

			// While hidden or frozen, only BasicUpdate runs and lifetime does not advance.
			if (m_hideAction.IsActive() || m_fronzen)
			{
				return;
			}

			m_lifeTime += UnityEngine.Time.deltaTime;

			switch(m_state)
			{
			// Lasts a single frame. It stops motion, then queues the anticipation effect and the
			// scale-in, which waits AnticipationCircle.anticipationDuration.
			case State.Anticipation:
				GetComponent<Rigidbody>().velocity = Vector3.zero;
				GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
				m_appearAction.Stop();
				m_appearAction.Clear();

				m_appearAction.Add(GetAnticipationAction());
				m_appearAction.AddWithDelay(m_scaleInterpolation, AnticipationCircle.anticipationDuration);

				m_appearAction.Execute();
				m_trailTail.ClearTrail();
				m_state = State.Appearing;
				break;
			// Seeking starts, with the trail shown, once every appear action has finished.
			case State.Appearing:
				AddGeometry();
				if (!m_appearAction.isActive)
				{
					m_state = State.Seeking;
					m_trailTail.ShowTrailTail().Execute();
				}
				break;
			case State.Seeking:
				AddGeometry();
				// A running scare timer takes precedence: no steering, so the push velocity set by
				// GetScared carries the flocker.
				if (m_scaredTimer > 0)
				{
					m_scaredTimer -= UnityEngine.Time.deltaTime;
				}
				else if (m_myLead == null)
				{
					ProcessSeeking();
				}
				else
				{
					ProcessFlocking();
				}
				break;
			case State.Injection:
				AddGeometry();
				break;
			// Waits for the trail hide and explosion queued by Die, then returns to the pool.
			case State.Dying:
				if (!m_dyingAction.IsActive())
				{
					Remove();
				}
				break;
			}
		}

		private void AddGeometry()
		{
			if (GeneratedGeometriesManager.geometryShadersAvailable)
			{
				GeometryMeshData mdHead = GeneratedGeometriesManager.Get().GetMeshData(lemon.GeneratedGeometryObject.Type.FlockersHead);
				// 0 while appearing and 1 afterwards, or the current scale during the scale-in.
				float enabled = m_appearAction.isActive ? 0 : 1;
				if (m_scaleInterpolation.isActive)
				{
					enabled = m_scaleInterpolation.val.x;
				}
				// Both sides of the 0.8 appear scale use the flockers' trail type; no raised variant is drawn.
				m_trailTail.geometryObject = (enabled > 0.8f) ? lemon.GeneratedGeometryObject.Type.FlockersTrails : lemon.GeneratedGeometryObject.Type.FlockersTrails;
				// The integer part holds the heading in hundredths of a radian, and the fraction
				// holds the appear amount below 0.03125. For example, 90° with enabled 1 gives 157
				// + 0.0312.
				float connectedId = Mathf.Round(100 * (transform.eulerAngles.z * Mathf.Deg2Rad)) + enabled * 0.999f * 0.03125f;

				mdHead.AddPositionAndRotationZ(transform.position, connectedId);
			}
		}

		private void ProcessSeeking()
		{
			// Retarget when there is no target, the target is dead, or the 0.5 s timer has run
			// out.
			if (m_currentTarget == null || !m_currentTarget.IsAlive() || m_dynamicTargettingTimer > 0.5f)
			{
				m_dynamicTargettingTimer = 0;
				m_currentTarget = FindClosestPlayer();
			}
			m_dynamicTargettingTimer += UnityEngine.Time.deltaTime;

			// Angular damping: at friction 3.5 and 60 fps, each frame removes about 5.8% of the
			// spin.
			GetComponent<Rigidbody>().angularVelocity -= GetComponent<Rigidbody>().angularVelocity * friction * UnityEngine.Time.deltaTime;

			bool targetFound = false;

			// A line-of-sight check runs only after the prepare time, and only for a target within
			// 60° of the heading (dot > 0.5). The sphere cast starts 0.1 toward the target and
			// ignores enemy layers.
			if (m_lifeTime > m_prepareTime && m_currentTarget != null)
			{
				RaycastHit hit;
				Vector3 vectorToTarget = m_currentTarget.transform.position - transform.position;
				vectorToTarget.Normalize();
				float dotDirectionWithTarget = Vector3.Dot(transform.up, vectorToTarget);

				// if the target lies ahead, check with a sphere cast whether it is in sight
				if (dotDirectionWithTarget > 0.5f && Physics.SphereCast(transform.position + vectorToTarget * 0.1f, 0.1f, vectorToTarget, out hit, Mathf.Infinity, ~m_enemyLayer))
				{
					targetFound |= hit.collider.CompareTag(PlayerStats.playerTag);	
				}
			}


			RaycastHit forwardHit;
			// With no player in sight, a 0.3 radius cast looks ahead for walls and platforms. The
			// turn is weighted by the inverse squared hit distance, floored at 0.001 so the weight
			// stays at most 1000.
			if (!targetFound && Physics.SphereCast(transform.position, 0.3f, transform.up, out forwardHit, Mathf.Infinity, (m_wallLayer | m_platformLayer)))
			{
				float distance = (forwardHit.point - transform.position).sqrMagnitude;
				float sqrInverse = 1.0f / Mathf.Max(0.001f, (distance));

				float multiplier = 1f;
				// The platform's two ends lie half its localScale.x along its right axis. If one
				// end is within 0.2 of the scenario bounds (half the width, tested on x and y),
				// the flocker turns toward the other end. Otherwise it turns toward the side of
				// the hit relative to the platform centre.
				if (forwardHit.collider.CompareTag(Platform.platformTag))
				{
					Vector3 hitlocalPosition = forwardHit.point - forwardHit.collider.transform.position;

					Transform hittransform = forwardHit.collider.transform;
					float halfscenearea = Game.Get().GetScenarioArea().GetWidth() * 0.5f;
					Vector3 lIfThisOne = hittransform.position + hittransform.right * hittransform.localScale.x * 0.5f;
					Vector3 lIfOtherOne = hittransform.position - hittransform.right * hittransform.localScale.x * 0.5f;

					if (lIfThisOne.x + 0.2f > halfscenearea || lIfThisOne.y + 0.2f > halfscenearea || lIfThisOne.x - 0.2f  < -halfscenearea || lIfThisOne.y - 0.2f  < -halfscenearea)
					{
						hitlocalPosition = lIfOtherOne - forwardHit.collider.transform.position;
						Vector3 dirToAverted = hitlocalPosition.normalized;
						multiplier = GetRotDir(transform.up, dirToAverted) * Mathf.Clamp((distance + Vector3.Dot(transform.up, dirToAverted)), 0.1f, 10);
					}
					else if (lIfOtherOne.x + 0.2f > halfscenearea || lIfOtherOne.y + 0.2f > halfscenearea || lIfOtherOne.x - 0.2f  < -halfscenearea || lIfOtherOne.y - 0.2f  < -halfscenearea)
					{
						hitlocalPosition = lIfThisOne - forwardHit.collider.transform.position;
						Vector3 dirToAverted = hitlocalPosition.normalized;
						multiplier = GetRotDir(transform.up, dirToAverted) * Mathf.Clamp((distance + Vector3.Dot(transform.up, dirToAverted)), 0.1f, 10);
					}
					else
					{
						multiplier = GetRotDir(transform.up, hitlocalPosition.normalized);
					}

				}
				else if (forwardHit.collider.CompareTag(Wall.wallTag) && distance < 1.0f)
				{	
					Vector3 dir = transform.right;
					Vector3 invDir = -transform.right;

					float distanceInvLeftSide = float.PositiveInfinity;
					float distanceRightSide = float.PositiveInfinity;

					RaycastHit wallHit;
					if (Physics.Raycast(transform.position, invDir, out wallHit, Mathf.Infinity, m_wallLayer))
					{
						distanceInvLeftSide = (transform.position - wallHit.point).sqrMagnitude;
					}
					if (Physics.Raycast(transform.position, dir, out wallHit, Mathf.Infinity, m_wallLayer))
					{
						distanceRightSide = (transform.position - wallHit.point).sqrMagnitude;
					}
					if (distanceInvLeftSide > distanceRightSide)
					{
						multiplier = 10;
					}
					else
					{
						multiplier = -10;
					}
				}

				// Squaring drops the sign, so during the prepare time every avoidance turn is
				// counterclockwise and stronger.
				if (m_lifeTime < m_prepareTime)
				{
					multiplier *= multiplier;
				}

				GetComponent<Rigidbody>().angularVelocity += Vector3.forward * UnityEngine.Time.deltaTime * sqrInverse * angularAccelerationAvoidance * multiplier;
			}
			// Turn toward the target in proportion to the unnormalized forward component, which is
			// zero when the target is behind. The pull is cut to 40% when the target is not in
			// sight.
			if (m_currentTarget != null)
			{
				Vector3 vectorToTarget = m_currentTarget.transform.position - transform.position;
				float dotDirectionWithTarget = Mathf.Max(0.0f, Vector3.Dot(transform.up, vectorToTarget));
				if (!targetFound)
				{
					dotDirectionWithTarget *= 0.4f;
				}
				GetComponent<Rigidbody>().angularVelocity += Vector3.forward * GetRotDir(transform.up, vectorToTarget.normalized) * UnityEngine.Time.deltaTime * angularAcceleration * dotDirectionWithTarget;
			}
			

			GetComponent<Rigidbody>().velocity += transform.up * UnityEngine.Time.deltaTime * acceleration;

			GetComponent<Rigidbody>().angularVelocity = Vector3.ClampMagnitude(GetComponent<Rigidbody>().angularVelocity, angularMaxSpeed);
			// The speed cap ramps with lifetime: at 0.25 s it is half of maxSpeed, 2.15, and it
			// reaches full speed from 0.5 s on.
			GetComponent<Rigidbody>().velocity = Vector3.ClampMagnitude(GetComponent<Rigidbody>().velocity, maxSpeed * Mathf.Min(m_lifeTime / 0.5f, 1));

			// Per-frame pack upkeep. A loner looks for a leader with 80% chance, and a lead with 1
			// to 3 followers disbands them with 30% chance.
			if (m_myPack.Count == 0)
			{
				if (UnityEngine.Random.value < 0.8f)
				{
					SearchForLeader(m_currentTarget);
				}
			}
			else if (m_myPack.Count <= 3)
			{
				if (UnityEngine.Random.value < 0.3f)
				{
					for (int i = 0; i < m_myPack.Count; i++)
					{
						m_myPack[i].SetNewLead(null);
					}
					m_myPack.Clear();
				}
			}

			// With 50% chance each frame, try moving into a bigger pack nearby.
			if (UnityEngine.Random.value < 0.5f)
			{
				JoinOtherLeads();
			}
		}

		private void ProcessFlocking()
		{
			// A follower is expected to have an empty pack while its lead is alive.
			if (m_myPack.Count > 0 && m_myLead.AreYouAlive())
			{
				Debug.LogError("m_myPack.Count > 0");
				Debug.Break();
			}

			Rigidbody rb = GetComponent<Rigidbody>();

			// Once the lead leaves Seeking, the flocker either attaches to another flocker or
			// becomes a loner again.
			if (!m_myLead.AreYouAlive())
			{
				SearchForLeader(FindClosestPlayer());
				return;
			}

			float accelerationInBearing = 1;

			// Aims at the lead's position 0.2 s ahead, blended 20% toward the lead's heading.
			// Followers skip obstacle avoidance and angular friction.
			Vector3 newPoint = m_myLead.transform.position + m_myLead.GetComponent<Rigidbody>().velocity * 0.2f;
			Vector3 directionToPoint = newPoint - transform.position;
			Vector3 actualDirection = Vector3.Slerp(directionToPoint.normalized, m_myLead.transform.up, 0.2f);

			rb.angularVelocity += Vector3.forward * GetRotDir(transform.up, actualDirection.normalized) * UnityEngine.Time.deltaTime * angularAcceleration * accelerationInBearing;
			rb.velocity += transform.up * UnityEngine.Time.deltaTime * acceleration * accelerationInBearing;

			rb.angularVelocity = Vector3.ClampMagnitude(GetComponent<Rigidbody>().angularVelocity, angularMaxSpeed * accelerationInBearing);
			rb.velocity = Vector3.ClampMagnitude(GetComponent<Rigidbody>().velocity, maxSpeed * Mathf.Min(m_lifeTime / 0.5f, 1) * accelerationInBearing);
		}

		/// <summary>
		/// Finds the first leaderless, Seeking flocker within squared distance 3.5 whose pack is
		/// strictly larger, and moves this flocker and all its followers into that pack. Equal
		/// packs never merge, so two loners do not join here; SearchForLeader handles that case.
		/// </summary>
		private void JoinOtherLeads()
		{
			System.Collections.Generic.List<Flocker> instances = (InstancePoolManager<Flocker>.Get() as FlockerPoolManager).GetActiveInstances();

			int myPackCount = m_myPack.Count;
			for (int i = 0; i < instances.Count; i++)
			{
				Flocker instance = instances[i];
				if (instance.m_myLead == null && instance != this && instance.AreYouAlive())
				{
					// La miramos
					if ((instance.transform.position - transform.position).sqrMagnitude < 3.5f)
					{
						int otherLead = instance.m_myPack.Count;
						if (otherLead > myPackCount)
						{
							// Followers are handed over first. Because the pack is then cleared,
							// SetNewLead has no followers left to pass on.
							for (int j = 0; j < myPackCount; j++)
							{
								m_myPack[j].SetNewLead(instance);
							}
							m_myPack.Clear();
							SetNewLead(instance);
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Passes this flocker's followers to the new lead, or frees them when the lead is null.
		/// The lead is resolved to the root of its chain first, which keeps packs one level deep.
		/// </summary>
		private void SetNewLead(Flocker newLead)
		{
			if (newLead == null)
			{
				m_myLead = null;
			}
			else
			{
				if (newLead == this)
				{
					Debug.LogError("newLead == this");
					newLead = null;
					return;
				}
				else if (m_myPack.Contains(newLead))
				{
					Debug.LogError("m_myPack.Contains(newLead)");
					newLead = null;	
					return;
				}
				else
				{
					newLead = newLead.GetRecursiveLead();
				}


			}

			// Each follower's own pack is empty, so this recursion goes only one level.
			for (int i = 0; i < m_myPack.Count; i++)
			{
				m_myPack[i].SetNewLead(newLead);
			}
			m_myPack.Clear();

			m_myLead = newLead;

			if (m_myLead != null)
			{
				m_myLead.ImInYourPackNow(this);
			}
		}

		/// <summary>
		/// Only Seeking flockers within squared distance 5 react. Velocity is replaced by a push
		/// away from the origin of random(0.3..1) × 3 / max(sqrDist, 1). For example, at sqrDist 4
		/// the push is between 0.225 and 0.75.
		/// </summary>
		private void GetScared(Vector3 origin)
		{
			if (!AreYouAlive())
			{
				return;
			}

			Vector3 relPosition = transform.position - origin;
			float sqrDistance = relPosition.sqrMagnitude;
			if (sqrDistance < 5.0)
			{
				float dst = Mathf.Max(sqrDistance, 1);
				float m_inverseScared = m_scaryFactor / dst;
				GetComponent<Rigidbody>().velocity = relPosition.normalized * Random.Range(0.3f, 1.0f) * m_inverseScared;
				m_scaredTimer = m_scaryTime;
			}
		}

		/// <summary>
		/// Follows leads while they are Seeking and returns the topmost one. A dead lead ends the
		/// chain at the current flocker.
		/// </summary>
		private Flocker GetRecursiveLead()
		{
			if (m_myLead != null && m_myLead.AreYouAlive())
			{
				if (m_myPack.Count > 0)
				{
					Debug.LogError("m_myPack.Count > 0");
				}
				return m_myLead.GetRecursiveLead();
			}
			else
			{
				return this;
			}
		}

		private void ImInYourPackNow(Flocker newFlocker)
		{
			if (newFlocker.m_myPack.Count > 0)
			{
				Debug.LogError("newFlocker.m_myPack.Count > 0");
				Debug.Break();
			}

			if (m_myLead != null && m_myLead.AreYouAlive())
			{
				Debug.LogError("m_myLead != null");
				Debug.Break();
			}
			// No duplicate check here; SetNewLead is the caller that picks the root.
			m_myPack.Add(newFlocker);
		}

		/// <summary>
		/// Only Seeking flockers react. Followers touching other enemies are pushed apart, using
		/// fixedDeltaTime because this runs in the physics step. Any non-enemy contact kills the
		/// flocker.
		/// </summary>
		private void OnTriggerStay(Collider other)
		{
			if (m_hideAction.isActive)
				return ;
			
			if (m_state == State.Seeking)
			{
				if (other.CompareTag(Enemy.enemyTag))
				{
					if (m_myLead != null)
					{
						Vector3 relativePos = transform.position - other.transform.position;
						GetComponent<Rigidbody>().velocity += relativePos.normalized * UnityEngine.Time.fixedDeltaTime * repellingForce;
					}
				}
				else
				{
					dyingOrigin = transform.position + transform.up*0.2f;
				
					if (other.CompareTag(Wall.wallTag) || other.CompareTag(Platform.platformTag))
					{
						Color color = Game.Get().GetScenarioArea().GetScenarioElementColor(other);
							
						CollisionParticles cd = InstancePoolManager<CollisionParticles>.Get().GetInstance();
						// Wall and platform hits spawn particles in the element's colour, aimed
						// back along the heading.
						cd.Setup(dyingOrigin, -transform.up, color);
					}

					Die(null, -1, DieCause.Unknown);
				}
			}
		}


		private void OnTriggerEnter(Collider other)
		{
			if (m_state != State.Seeking)
				return;

			if (m_lifeTime < m_prepareTime)
				return;

			// Touching a player after the prepare time locks that player as target and starts a
			// 0.05 s injection.
			if (other.CompareTag(PlayerStats.playerTag))
			{
				m_currentTarget = other.GetComponent(typeof(PlayerStats)) as PlayerStats;
				m_state = State.Injection;
				StartInjection(m_currentTarget, injectionTime);
			}
		}

		/// <summary>
		/// Also resets the target. It picks the first active Seeking flocker within squared
		/// distance 6 whose squared distance to the target minus its lifetime beats this flocker's
		/// own. For example, own 9 - 1 = 8 loses to another's 10 - 3 = 7, so older and closer
		/// flockers lead.
		/// </summary>
		private void SearchForLeader(PlayerStats target)
		{
			m_currentTarget =  target;
			if (m_currentTarget != null)
			{
				System.Collections.Generic.List<Flocker> instances = (InstancePoolManager<Flocker>.Get() as FlockerPoolManager).GetActiveInstances();

				Vector3 ptoTargetPos = m_currentTarget.transform.position;
				Vector3 validationRelPos = ptoTargetPos - transform.position;
				float validationSqrDst = validationRelPos.sqrMagnitude;
				for (int i = 0; i < instances.Count; i++)
				{
					Flocker instance = instances[i];

					if (instance != this && instance.AreYouAlive())
					{
						// La miramos
						if ((instance.transform.position - transform.position).sqrMagnitude < 6)
						{
							Vector3 instanceRelPos = ptoTargetPos - instance.transform.position;
							float instanceSqrDst = instanceRelPos.sqrMagnitude;
							if (instanceSqrDst - instance.m_lifeTime < validationSqrDst - m_lifeTime)
							{
								SetNewLead(instance);
								return;
							}
						}
					}
				}
			}
			// With no target or no better flocker, the lead is cleared, which also frees any
			// followers.
			SetNewLead(null);
		}

		private bool AreYouAlive()
		{
			// Flockers that are appearing or injecting can neither lead nor be scared.
			return m_state == State.Seeking;
		}

		protected override void OnInjectionEnd(PlayerStats playerKilled)
		{
			GameObject[] chunks = playerKilled.c_dieAndRespawn.chunks;
			Vector3 upWards = transform.up * 5;
			// Each chunk of the killed player gets 5 units of speed away from the flocker plus 5
			// along its heading.
			for (int i = 0; i < chunks.Length; i++)
			{
				Rigidbody rb = chunks[i].GetComponent<Rigidbody>();
				Vector3 path = rb.transform.position - transform.position;
				rb.velocity += path.normalized * 5 + upWards;
			}
			Die(playerKilled, -1, DieCause.Unknown);
		}

		protected override lemon.Action SetupHideAction()
		{
			// Stops the dying action, then runs the base hide and a 0.3 s trail hide together.
			lemon.ActionList list = new lemon.ActionList();
			lemon.ActionParallelList parallel1 = new lemon.ActionParallelList();
			parallel1.Add(base.SetupHideAction());
			parallel1.Add(m_trailTail.GenerateHideTrailTail(0.3f));
			list.Add(new lemon.StopAction(m_dyingAction));
			list.Add(parallel1);
			return list;
		}

		/// <summary>
		/// For unit vectors, the z of the cross product is the sine of the turn angle, and a
		/// positive value means counterclockwise. Near parallel (|sine| ≤ 0.1), it returns 1 to
		/// force a turn when facing away and 0 when already aligned. For example, up (0,1) with
		/// target (-1,0) gives 1.
		/// </summary>
		private float GetRotDir(Vector3 currentDir, Vector3 targetDir)
		{
			Vector3 cross1 = Vector3.Cross(currentDir, targetDir);
			float rotDir = Vector3.Dot(cross1, Vector3.forward);

			if (Mathf.Abs(rotDir) > 0.1f)
			{
				return rotDir;
			}
			else
			{
				return Vector3.Dot(currentDir, targetDir) < 0 ? 1 : 0;
			}
		}

		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{
			if (m_hideAction.IsActive())
				return ;
			
			// Repeated deaths and deaths while hidden are ignored.
			if (m_state == State.Dying || m_state == State.Off)
				return ;

			m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.MissileCrash, gameObject);
			
			base.Die(player, attackID, DieCause.Unknown);
			if (!GetComponent<Rigidbody>().isKinematic)
			{
				GetComponent<Rigidbody>().velocity = Vector3.zero;
				GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			}

			Vector3 origin = dyingOrigin;
			Vector3 velocity = Vector3.zero;
			float boost = 2.0f;

			// A player kill explodes from the player's position with the player's velocity and
			// boost 8; otherwise the explosion starts at dyingOrigin with boost 2.
			if (player != null)
			{
				velocity = player.GetComponent<Rigidbody>().velocity;
				origin = player.transform.position;
				boost = 8;
			}

			new lemon.ShakeCameraAction(0.05f, 5.0f, 0.05f).Execute();

			m_dyingAction.Stop();
			m_dyingAction.Clear();
			m_dyingAction.Add(m_trailTail.GenerateHideTrailTail(0.3f));
			m_dyingAction.Add(EnemyExplosionAction(origin, boost, velocity));
			m_dyingAction.Execute();

			m_state = State.Dying;
			GetComponent<Renderer>().enabled = false;
			GetComponent<Collider>().enabled = false;

			// Followers keep pointing here. Because this flocker is no longer Seeking, their
			// ProcessFlocking makes them search again.
			m_myPack.Clear();
			if (player != null)
			{
				// Player kills scare every active flocker. This one ignores the scare since it is
				// already Dying.
				System.Collections.Generic.List<Flocker> instances = (InstancePoolManager<Flocker>.Get() as FlockerPoolManager).GetActiveInstances();
				for (int i = 0; i < instances.Count; i++)
				{
					instances[i].GetScared(origin);
				}
			}
		}



		public override void SetColor(Color color)
		{
			base.SetColor(color);
			c_quad.color = color;
			m_trailTail.SetMaterialColor(color);
		}

		public override void Remove()
		{
			// The Off guard stops the instance from being added to the pool twice.
			if (m_state == State.Off)
				return;
			
			base.Remove();
			if (TestSettings.Get().initialState != TestSettings.InitialState.TrailerBigger)
			{
				InstancePoolManager<Flocker>.Get().AddInstanceToPool(this);
			}
			m_state = State.Off;
		}



		
	}
}
