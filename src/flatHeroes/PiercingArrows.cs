/*
 * A homing arrow enemy run as a state machine: an outside caller ticks DoUpdate with its own delta
 * time, which plays the spawn animation, turns the arrow into a solid body that steers toward the
 * closest player, and finally waits for a death sequence to finish. ProcessSeeking does the
 * steering. OnCollisionEnter decides what a hit means: a player hit starts an injection, the first
 * wall or platform hit bounces the arrow along the surface normal, and later hits embed it through
 * Pierce. Endings go through Die, which builds m_dyingAction; once that finishes, DoUpdate sends
 * the arrow back to its pool through Remove.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;
using lemon.graphic;

namespace flatHeroes
{
	public class PiercingArrows : Enemy
	{
			/// <summary>
			/// Anticipation and Appearing cover the spawn animation, Seeking chases, BounceStop is
			/// the short rest after a wall bounce, Injection waits for OnInjectionEnd, Pierced
			/// holds the embed animation, Dying plays the explosion and Off marks an instance that
			/// has been pooled.
			/// </summary>
			private enum State
			{
					Anticipation,
					Appearing,
					Seeking,
					Injection,
					BounceStop,
					Pierced,
					Dying,
					Off
			}

			public TrailTail m_trailTail;

			//variables for movement
			float m_timeToMaxSpeed = 4.0f;
			/// <summary>
			/// Movement values come in start/final pairs that ProcessSeeking blends with Mathf.Lerp
			/// using GetProgressDiscrete; for example acceleration is 40 at launch, 26 after 0.1 s
			/// and 20 once the bounce is spent.
			/// </summary>
			float acceleration = 40;
			float angularAccelerationAvoidance;
			float finalAcceleration = 20;
			/// <summary>
			/// Speed cap from the same blend: 2 at launch, 5.5 while a bounce is left and 7
			/// afterwards, before the lifetime ramp in ProcessSeeking scales it down.
			/// </summary>
			float maxSpeed = 2;
			float finalMaxSpeed = 7;
			float angularAcceleration = 50;
			float finalAngularAcceleration = 50;
			float angularMaxSpeed = 15;
			float finalAngularMaxSpeed = 15;
			float finalAngularAccelerationAvoidance;
			/// <summary>
			/// Seconds the arrow rests in BounceStop before it is relaunched along the stored
			/// surface normal.
			/// </summary>
			float bounceStopTime = 0.02f;
			float m_bounceAccumTime = 0;
			/// <summary>
			/// Normal saved by Pierce and used as the velocity when BounceStop ends, so its length
			/// is the relaunch speed.
			/// </summary>
			Vector3 m_directionAfterBounce;
			float friction;
			/// <summary>
			/// Wall and platform bounces used so far; compared with m_maxBounces to choose between
			/// bouncing and piercing, and to advance GetProgressDiscrete.
			/// </summary>
			int m_bounceCounter = 0;

			//Injection pierce
			float m_pierceDepth = -0.25f;
			/// <summary>
			/// Full Y scale of the arrow; Reset shrinks it to m_defaultLength, and the pierce
			/// animation or a player-attack death restores it.
			/// </summary>
			float m_pierceLength = 0.5f;
			/// <summary>
			/// Pause after the embed animation before DoUpdate calls Die from the Pierced state.
			/// </summary>
			float m_pierceWaitTime = 0.5f;

			/// <summary>
			/// Reused action lists: each is cleared and refilled before it is executed, and
			/// DoUpdate polls whether it is still active to advance the state.
			/// </summary>
			ActionParallelList m_dyingAction = new ActionParallelList();
			ActionParallelList m_appearAction = new ActionParallelList();
			ActionParallelList m_pierceAction = new ActionParallelList();
			/// <summary>
			/// Push applied on each early collision in OnCollisionEnter, scaled by the fixed time
			/// step.
			/// </summary>
			float repellingForce = 50f;

			float m_defaultSize = 0.15f;
			float m_defaultLength = 0.01f;

			/// <summary>
			/// With 1, the first wall or platform hit bounces and the second one pierces.
			/// </summary>
			int m_maxBounces = 1;

			float injectionTime = 0.4f;
			/// <summary>
			/// Launch grace: collisions before 1.5 times this, so 0.3 s of lifetime, only push the
			/// arrow away instead of counting as hits.
			/// </summary>
			float m_prepareTime = 0.2f;

			public static PlayerStats trailerBWFPlayer = null;

			public Quadrilateral c_quad;
			PlayerStats m_currentTarget;
			/// <summary>
			/// Time since the last target search; ProcessSeeking searches again once it passes 0.5
			/// s, so the arrow can switch to a nearer player.
			/// </summary>
			float m_dynamicTargettingTimer = 0;
			/// <summary>
			/// Turn direction the arrow may no longer accelerate toward: 0 means none, otherwise
			/// the sign of angular velocity z that gets refused.
			/// </summary>
			int m_forbiddenDirection = 0;
			int m_wallLayer;
			int m_platformLayer;
			int m_playerLayer;
			int m_enemyLayer;

			AudioSource m_chaseLoopSource;

			/// <summary>
			/// Seconds of active updates; drives the launch grace, the first 0.1 s step of
			/// GetProgressDiscrete and the speed ramp.
			/// </summary>
			float m_lifeTime = 0.0f;
			Rigidbody m_myRigidbody;
			Collider m_myCollider;
			State m_state;
			/// <summary>
			/// Explosion origin used when Die gets no player and no recorded impact; each wall or
			/// platform hit sets it 0.2 ahead of the arrow.
			/// </summary>
			Vector3 dyingOrigin;

			public override void Init ()
			{
					c_quad.SetShapeRhomboid(1, 0.2f, 0);
					c_quad.AddOffset(new Vector3(0,0.5f,0));
					c_quad.Init();

					m_wallLayer =1<<LayerMask.NameToLayer("WallLayer");
					m_platformLayer =1<<LayerMask.NameToLayer("PlatformLayer");
					m_playerLayer =1<<LayerMask.NameToLayer("Player");
					m_enemyLayer = (1<<LayerMask.NameToLayer("Enemy")) | (1<<LayerMask.NameToLayer("EnemyCollidesWithEnemies"));

					// Full pierce length at first; Reset later shrinks the Y scale for spawning.
					transform.localScale = new Vector3(m_defaultSize, m_pierceLength, m_defaultSize);

					InitEnemyExplosion (1);

					m_trailTail.useGeometryShaders = true;
					m_trailTail.geometryObject = GeneratedGeometryObject.Type.MiniArrowTrail;
					m_trailTail.RendererPreviousFrames(6, 0);
					
					// The base Init runs last, after the shape, explosion and trail are
					// configured.
					base.Init ();
			}

			public override void Reset ()
			{
					// Base reset comes first, and the assignments below then overwrite the
					// per-spawn state.
					base.Reset ();

					m_myRigidbody = GetComponent<Rigidbody> ();
					m_myCollider = GetComponent<Collider> ();

					// The mesh renderer is shown only as the fallback when geometry shaders are
					// unavailable.
					GetComponent<Renderer>().enabled = !GeneratedGeometriesManager.geometryShadersAvailable;

					m_state = State.Anticipation;
					m_lifeTime = 0;

					m_myRigidbody.velocity = Vector3.zero;
					m_myRigidbody.angularVelocity = Vector3.zero;
					m_dynamicTargettingTimer = 0;

					m_trailTail.ClearTrail();
					m_trailTail.StopEmitting();
					m_trailTail.trailAnchorParent = transform.parent;

					m_dyingAction.Stop ();
					m_appearAction.Stop ();
					m_pierceAction.Stop ();
					StopChaseSoundLoop ();

					// Each spawn starts as a thin sliver of length 0.01.
					transform.localScale = new Vector3(m_defaultSize, m_defaultLength, m_defaultSize);

					m_myCollider.enabled = true;
					// The collider is a trigger while spawning, so no collision events occur
					// before the Appearing branch makes it solid.
					m_myCollider.isTrigger = true;
					m_myRigidbody.isKinematic = false;

					m_defaultColor = DefaultColor.Enemy;

					m_bounceAccumTime = 0;
					m_bounceCounter = 0;

					m_forbiddenDirection = 0;
			}

			public override bool OnSpawn(float spawnedWithDelay)
			{
					m_trailTail.ClearTrail();
					m_trailTail.StopEmitting();
					return base.OnSpawn(spawnedWithDelay);
			}

			protected override Action GetAppearSoundAction ()
			{
					return new SoundLibrary.PlaySoundAction (SoundLibrary.EffectList.MissileAppear, gameObject);
			}
			
			/// <summary>
			/// BasicUpdate runs even while the arrow is hidden or frozen, but lifetime and states
			/// advance only when it is neither.
			/// </summary>
			public void DoUpdate (float myDeltaTime)
			{
					if (!initialized)
					{
							return;
					}

					BasicUpdate(myDeltaTime);

					if (m_hideAction.IsActive() || m_fronzen)
					{
							return;
					}

					m_lifeTime += myDeltaTime;
					switch (m_state)
					{
							case State.Anticipation:
							// With spawners blocked, the arrow is killed through the base Die,
							// bypassing this class's rule that ignores deaths while spawning, and
							// is pooled at once.
							if (m_enemyManager.areSpawnersBlocked)
							{
									base.Die (null, -1, DieCause.Unknown);
									Remove();
							}
							else
							{
									m_appearAction.Stop();
									m_appearAction.Clear();
									// Anticipation lasts a single update; the action keeps playing
									// while the state waits in Appearing.
									m_appearAction.Add(GetAnticipationAction());
									m_appearAction.Execute();
									m_state = State.Appearing;
							}
							break;
							case State.Appearing:
									if (!m_appearAction.isActive)
									{
											// The looping chase sound stays referenced so
											// StopChaseSoundLoop can end it on injection, death or
											// removal.
											m_chaseLoopSource = m_gameManagersSet.soundEffectPlayer.PlaySound (SoundLibrary.EffectList.MissileChase, gameObject, true);
											m_chaseLoopSource.loop = true;
											m_myCollider.isTrigger = false;
											m_state = State.Seeking;
											m_trailTail.ShowTrailTail().Execute();
									}
							break;
							case State.Seeking:
									ProcessSeeking (myDeltaTime);
							break;
							case State.BounceStop:
									// The check runs before the time is added, so relaunch needs
									// more than 0.02 s accumulated; this uses Time.deltaTime
									// rather than myDeltaTime.
									if (m_bounceAccumTime > bounceStopTime)
									{
											m_myRigidbody.velocity = m_directionAfterBounce;
											m_state = State.Seeking;
									}
									m_bounceAccumTime += Time.deltaTime;
							break;
							case State.Injection:
							// Nothing to do here; OnInjectionEnd ends this state through Die.
							break;
							case State.Pierced:
									if (!m_pierceAction.isActive)
									{
											// Embed animation is over: the explosion starts from
											// dyingOrigin.
											Die(null, -1, DieCause.Unknown);
									}
							break;
							case State.Dying:
									if (!m_dyingAction.IsActive())
									{
											Remove();
									}
							break;
					}
			}

			/// <summary>
			/// The trail follows the physics step only while seeking.
			/// </summary>
			void FixedUpdate()
			{
					if (!initialized)
					{
							return;
					}

					if (m_hideAction.IsActive() || m_fronzen)
					{
							return;
					}

					if (m_state == State.Seeking)
						m_trailTail.DoUpdate (0, false);
			}

			/// <summary>
			/// Stepwise progress used as the Lerp factor for every start/final pair: 0 for the
			/// first 0.1 s, 0.7 while a bounce is still available, 1 after the last bounce.
			/// </summary>
			float GetProgressDiscrete()
			{
					if (m_lifeTime < 0.1f) return 0.0f;
					else if (m_bounceCounter < m_maxBounces) return 0.7f;
					return 1f;
			}

			/// <summary>
			/// Steering step: angular velocity is turned toward the target while thrust always
			/// pushes along the arrow's own up axis, so the course follows the rotation. Skipped
			/// while a replay is running.
			/// </summary>
			void ProcessSeeking(float myDeltaTime)
			{
					if (replayableEnemy != null && replayableEnemy.IsReplaying())
							return;

					if (m_currentTarget == null || !m_currentTarget.IsAlive() || m_dynamicTargettingTimer > 0.5f)
					{
							m_dynamicTargettingTimer = 0;
							m_currentTarget = FindClosestPlayer ();
					}

					m_dynamicTargettingTimer += myDeltaTime;

					//friction
					m_myRigidbody.angularVelocity -= m_myRigidbody.angularVelocity * friction * myDeltaTime;

					if (m_currentTarget != null)
					{

							Vector3 targetAab = m_currentTarget.transform.position - transform.position;

							float attractionAavidanceMult = 1;
							// The first time spin exceeds 1 rad/s, the opposite sign is forbidden,
							// which commits the arrow to turning one way; a bounce or Reset clears
							// it.
							if (m_forbiddenDirection == 0)
							{
									if (Mathf.Abs (m_myRigidbody.angularVelocity.z) > 1)
									{
											m_forbiddenDirection = -(int)(Mathf.Sign(m_myRigidbody.angularVelocity.z));
									}
							}

							// Signed turn amount from GetRotDir, between -1 and 1.
							float dir = GetRotDir(transform.up, targetAab.normalized);

							// The -0.2 times current spin term damps the turn; for example dir -1,
							// no spin, a 0.02 s step and acceleration 50 change z by -1.
							Vector3 proposedAngularVelocity = m_myRigidbody.angularVelocity
									+ Vector3.forward*(dir - m_myRigidbody.angularVelocity.z *0.2f) * myDeltaTime * Mathf.Lerp(angularAcceleration, finalAngularAcceleration, GetProgressDiscrete()) * attractionAavidanceMult;

							// A proposal whose z sign equals the forbidden direction is discarded
							// whole, keeping the previous angular velocity.
							if (m_forbiddenDirection == 0 || Mathf.Sign(proposedAngularVelocity.z) != m_forbiddenDirection)
									m_myRigidbody.angularVelocity = proposedAngularVelocity;
					}

					m_myRigidbody.velocity += transform.up * myDeltaTime * Mathf.Lerp(acceleration, finalAcceleration , GetProgressDiscrete());
					m_myRigidbody.angularVelocity = Vector3.ClampMagnitude(m_myRigidbody.angularVelocity, Mathf.Lerp(angularMaxSpeed, finalAngularMaxSpeed, GetProgressDiscrete()));
					// The speed cap ramps in over the first 0.5 s: at 0.25 s with a bounce left
					// the cap is 5.5 × 0.5 = 2.75.
					m_myRigidbody.velocity = Vector3.ClampMagnitude(m_myRigidbody.velocity, Mathf.Lerp(maxSpeed, finalMaxSpeed, GetProgressDiscrete()) * Mathf.Min(m_lifeTime / 0.5f, 1f));
			}

			void OnCollisionEnter(Collision collision)
			{
					if (replayableEnemy != null && replayableEnemy.IsReplaying())
							return;

					if (m_hideAction.isActive)
					{
							return;
					}

					if (m_state == State.Seeking)
					{
							if (m_lifeTime < m_prepareTime * 1.5f)
							{
									// Pushes away from the other object's centre; with a 0.02 s
									// fixed step and force 50, each contact adds 1 unit/s.
									Vector3 released = transform.position - collision.other.transform.position;

									m_myRigidbody.velocity += released.normalized * Time.fixedDeltaTime * repellingForce;
							}
							else if (collision.collider.CompareTag(PlayerStats.playerTag))
							{
									m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.RepelBullet, transform.position);

									// The target becomes the player actually hit, which
									// StartInjection receives.
									m_currentTarget = collision.collider.GetComponent<PlayerStats>();
									m_state = State.Injection;
									StopChaseSoundLoop ();
									StartInjection(m_currentTarget, injectionTime);
							}
							else if (collision.collider.CompareTag(Wall.wallTag) || collision.collider.CompareTag(Platform.platformTag))
							{
									dyingOrigin = transform.position + transform.up * 0.2f;

									// Relative velocity serves as the normal when no contact
									// points are reported.
									Vector3 normal = collision.relativeVelocity;
									if (collision.contacts.Length > 0)
										normal = collision.contacts[0].normal;

									 Color m_scenarioColor = Game.Get().GetScenarioArea().GetScenarioElementColor (collision.collider);

									CollisionParticles p = InstancePoolManager<CollisionParticles>.Get().GetInstance();
									p.Setup (transform.position, normal, m_scenarioColor);

									if (collision.collider.CompareTag(Platform.platformTag))
									{
											collision.collider.GetComponent<Rigidbody>().velocity += transform.up*0.02f;
									}

									// The negated relative velocity is the incoming direction
									// Pierce uses to align an embedded arrow.
									Pierce (-collision.relativeVelocity, normal, collision.collider);

							}
							else
							{
									// Any other object ends the arrow immediately.
									Die(null, -1, DieCause.Unknown);
							}
					}
			}

			/// <summary>
			/// Resolves a wall or platform hit: bounces while m_bounceCounter is below
			/// m_maxBounces, otherwise embeds the arrow and plays the pierce sequence.
			/// </summary>
			void Pierce (Vector3 inVelocity, Vector3 normal, Collider other)
			{
					m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.BulletHitScenario, transform.position);

					if (m_bounceCounter < m_maxBounces)
					{
							m_forbiddenDirection = 0;
							Vector3 finalDirection = normal;
							// The arrow moves 0.1 out along the normal and faces it; velocity
							// stays zero until BounceStop relaunches it.
							transform.position += (finalDirection.normalized)*0.1f;
							m_directionAfterBounce = finalDirection;
							m_myRigidbody.velocity = Vector3.zero;
							m_myRigidbody.angularVelocity = Vector3.zero;
							transform.rotation = Quaternion.LookRotation(Vector3.forward, finalDirection.normalized);
							m_state = State.BounceStop;
							m_bounceAccumTime = 0;
							m_bounceCounter++;
							if (m_bounceCounter == m_maxBounces)
							{
									// Last bounce spent: the arrow is recoloured with the
									// palette's attack colour.
									color = StyleManager.currentPalette.attack;
							}
					}
					else
					{
							transform.rotation = Quaternion.LookRotation(Vector3.forward, inVelocity);
							m_state = State.Pierced;

							// Kinematic trigger, so physics no longer moves the embedded arrow or
							// reports collisions for it.
							m_myRigidbody.isKinematic = true;
							m_myCollider.isTrigger = true;

							m_pierceAction.Clear();
							// Grows to full length, moves 0.25 against its up axis, then waits
							// m_pierceWaitTime; DoUpdate calls Die when the list is no longer
							// active.
							m_pierceAction.Add(new ScaleInterpolation(transform, new Vector3(m_defaultSize, m_pierceLength, m_defaultSize), 0.3f, Ease.OutSin));
							m_pierceAction.Add(new PositionInterpolation(transform, transform.position, transform.position + (transform.up)*m_pierceDepth, 0.3f, Ease.OutSin));
							m_pierceAction.Add(new WaitAction(m_pierceWaitTime));
							m_pierceAction.Execute();
					}
			}

			/// <summary>
			/// Runs when the injection on a player completes. Each body chunk of that player gains
			/// 3 units/s away from the arrow plus 5 along the arrow's up. Die then receives the
			/// player, so the explosion comes from the player's position at power 15.
			/// </summary>
			protected override void OnInjectionEnd(PlayerStats playerKilled)
			{
					GameObject [] chunks = playerKilled.c_dieAndRespawn.chunks;
					Vector3 repelVelocity = transform.up*5;
					for (int i = 0; i < chunks.Length; i++)
					{
							Rigidbody nextPiece = chunks[i].GetComponent<Rigidbody>();
							Vector3 away = nextPiece.transform.position - transform.position;

							nextPiece.velocity += away.normalized*3 + repelVelocity;
					}
					Die(playerKilled, -1, DieCause.Unknown);
			}

			/// <summary>
			/// The hide action chooses between doing nothing and the normal hide depending on
			/// m_dyingAction, so a running death sequence is not joined by the base hide and a 0.3
			/// s trail fade.
			/// </summary>
			protected override Action SetupHideAction()
			{
					ActionParallelList normalHideAction = new ActionParallelList();
					normalHideAction.Add(base.SetupHideAction());
					normalHideAction.Add(m_trailTail.GenerateHideTrailTail(0.3f));

					IsActionActiveConditional conditionalHideAction =
							new IsActionActiveConditional(m_dyingAction, Action.dummy, normalHideAction);

					return conditionalHideAction;
			}

			/// <summary>
			/// Turn direction in the XY plane from the z part of the cross product; for example up
			/// (0,1,0) toward (1,0,0) gives -1, a clockwise turn.
			/// </summary>
			float GetRotDir(Vector3 currentDir, Vector3 targetDir)
			{
					Vector3 cross = Vector3.Cross(currentDir, targetDir);
					float dot = Vector3.Dot(cross, Vector3.forward);
					// A near-zero result means aligned or opposite: facing away returns 1 to force
					// a turn, aligned returns 0.
					if (Mathf.Abs(dot) > 0.1f)
					{
							return dot;
					}

					if (Vector3.Dot(currentDir, targetDir) < 0)
						return 1;

					return 0;
			}

			/// <summary>
			/// Repeated calls, calls while hiding and calls after Remove return early.
			/// </summary>
			public override void Die(PlayerStats player, int attackID, DieCause dieCause)
			{
					if (m_hideAction.IsActive())
					{
							return;
					}

					if (m_state == State.Dying || m_state == State.Off)
					{
							return;
					}

					// Outside replays, deaths during the spawn animation are ignored unless
					// spawners are blocked.
					if (replayableEnemy == null || !replayableEnemy.IsReplaying())
							if ((m_state == State.Appearing || m_state == State.Anticipation) && !m_enemyManager.areSpawnersBlocked)
									return;

					// The base class always gets DieCause.Unknown; the caller's dieCause is still
					// checked below.
					base.Die(player, attackID, DieCause.Unknown);

					m_myRigidbody.velocity = Vector3.zero;
					m_myRigidbody.angularVelocity = Vector3.zero;

					Vector3 origin = dyingOrigin;
					Vector3 impact = Vector3.zero;
					float explosionPower = 2;
					// Explosion source: a killing player's position and velocity at power 15, else
					// a recorded impact, else dyingOrigin at power 2.
					if (player != null)
					{
							impact = player.GetComponent<Rigidbody>().velocity;
							origin = player.transform.position;
							explosionPower = 15;
					}
					else if (dieImpact.sqrMagnitude > 0.000001f || dieImpactOrigin.sqrMagnitude > 0.000001f)
					{
							impact = dieImpact;
							origin = dieImpactOrigin;
							explosionPower = dieImpactPower;
					}

					ActionList explodeAction = new ActionList();

					// Player attacks restore the full pierce length before the explosion.
					if (dieCause == DieCause.PlayerAttack)
					{
							ActionParallelList resetSizeAction = new ActionParallelList();
							resetSizeAction.Add(new SetScaleAction(transform, new Vector3(m_defaultSize, m_pierceLength, m_defaultSize)));

							explodeAction.Add (resetSizeAction);
					}
					explodeAction.Add(EnemyExplosionAction(origin, explosionPower, impact));

					m_dyingAction.Stop();
					m_dyingAction.Clear();

					// Sound, a 0.5 s trail fade and the explosion go into one parallel list;
					// DoUpdate removes the arrow once it is no longer active.
					m_dyingAction.Add (new SoundEffectPlayer.PlaySoundAction(m_gameManagersSet.soundEffectPlayer, SoundLibrary.EffectList.MissileCrash, this.gameObject));
					m_dyingAction.Add (m_trailTail.GenerateHideTrailTail (0.5f));
					m_dyingAction.Add (explodeAction);

					m_dyingAction.Execute();
					m_state = State.Dying;
					// Mesh and collider are switched off at once, so the dead arrow is neither
					// seen nor hit during the sequence.
					GetComponent<Renderer>().enabled = false;
					m_myCollider.enabled = false;

					StopChaseSoundLoop ();
			}

			/// <summary>
			/// After the first call the reference is cleared, so later calls do nothing.
			/// </summary>
			void StopChaseSoundLoop ()
			{
					if (m_chaseLoopSource != null)
					{
							m_chaseLoopSource.Stop ();
							m_chaseLoopSource.loop = false;
					}

					m_chaseLoopSource = null;
			}

			public override void SetColor (Color color)
			{
					base.SetColor (color);
					GetComponent<Renderer> ().material.color = color;
					m_trailTail.SetMaterialColor (color);
			}

			/// <summary>
			/// Runs once per life: Off makes later Remove and Die calls return early until Reset.
			/// </summary>
			public override void Remove()
			{
					if (m_state != State.Off)
					{
							base.Remove ();
							InstancePoolManager<PiercingArrows>.Get().AddInstanceToPool (this);
							m_state = State.Off;
							StopChaseSoundLoop ();
					}
			}

			public override void RegisterToPalleteChange()
			{
					EnemyManager.enemiesSwapperBunch.Add(GetComponent<Renderer>());
					EnemyManager.enemiesSwapperBunch.Add(m_trailTail.trailObj.GetComponent<Renderer>());

					base.RegisterToPalleteChange();
			}

	}
}
