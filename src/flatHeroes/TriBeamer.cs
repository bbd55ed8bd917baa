/*
 * An enemy that grows a rounded triangle, previews three fans of beams, fires them until they hit
 * walls or platforms, turns, and fires again before dying. DoUpdate drives a state machine:
 * Appearing, then Rotating, ReadyToFire and FiringMaLazor, and back to Rotating until the turn
 * count is reached, then Dying. Each state queues work on the shared m_actionAnimation list and
 * moves on only once that list has finished. While firing, UpdateBeams sphere-casts each of the 3
 * × m_numBeamsPerSize quad beams to size it. Those casts also hit players and kill enemies other
 * than TriBeamers in the beam's path.
 */
using UnityEngine;
using lemon;
using lemon.flat;
using System.Collections.Generic;
using flatHeroes;

namespace flatHeroes 
{
	public class TriBeamer : Enemy 
	{
		enum State
		{
			Appearing = 0,
			ReadyToFire,
			FiringMaLazor,
			Rotating,
			Dying,
			Off
		}

		/// <summary>
		/// The layer fields hold bit masks (1 &lt;&lt; layer index), so they can be OR-ed together
		/// into the layerMask argument of the sphere casts.
		/// </summary>
		int m_wallLayer;
		int m_platformLayer;
		int m_enemiesCollideWithEnemiesLayer;
		int m_playerLayer;
		int m_enemiesLayer;
		RoundedTriangle m_triangle;
		/// <summary>
		/// Indexed [side, slot]: the first index picks one of the three m_beamDirections, and the
		/// second picks one of m_numBeamsPerSize beams spread across that side.
		/// </summary>
		QuadBeam[,] m_quadBeams;
		Renderer[,] m_quadBeamsRenderers;
		Circle m_innerCircle;
		SphereCollider m_collider;
		Renderer m_triangleRenderer;
		int m_numBeamsPerSize;
		/// <summary>
		/// Captured in OnSpawn; UpdateBeams jitters the object around this point while firing.
		/// </summary>
		Vector3 m_initialPosition;
		/// <summary>
		/// Per-beam time of the last spark burst, stored up to 0.2 s in the future so that beams do
		/// not emit in step.
		/// </summary>
		float[,] m_lastParticleEmittedTime;
		/// <summary>
		/// Counts completed turns and is compared with m_numTurns in FiringMaLazor. With m_numTurns
		/// = 1 the beamer fires twice, once before and once after a single 60° turn.
		/// </summary>
		int m_turnsPerformed = 0;
		AudioSource m_rayLoopSource;
		VolumeInterpolation m_volumeInterpolation;
		DelayedAction m_fadeOutVolumeAction;

		State m_currentState;
		float m_appearTime = 0.5f;
		float m_turnTime = 0.7f;
		float m_preFireTime = 0.1f;
		float m_previewTime = 0.35f;
		float m_fireTime = 0.8f;
		float m_pointerWidth = 0.01f;
		float m_pointerLength = 0.08f;	
		float m_innerCircleRadius = 0.08f;	
		float m_beamWidth = 0.05f;	
		int m_numTurns = 1;
		static float m_triangleSize = 0.4f;
		/// <summary>
		/// InitTriangle negates these three directions and scales them by m_triangleSize to place
		/// the triangle's corners. The beams on side i point along direction i, rotated with the
		/// triangle.
		/// </summary>
		static Vector3[] m_beamDirections = {new Vector3(0, 1.1546f), 
											 new Vector3(-1, -0.577f), 
											 new Vector3(1, -0.577f)};
		int m_particlesPerSecond = 5;


		ActionList m_actionAnimation = new ActionList();

		public float fadeOutLoopSoundTime = 0.2f;
		public Ease fadeOutLoopSoundEase = Ease.OutQuad;



		public override void Init () 
		{
			m_collider = GetComponent<SphereCollider>();
			m_playerLayer = 1 << LayerMask.NameToLayer("Player");
			m_wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
			m_platformLayer = 1 << LayerMask.NameToLayer("PlatformLayer");
			m_enemiesCollideWithEnemiesLayer = 1 << LayerMask.NameToLayer("EnemyCollidesWithEnemies");
			m_enemiesLayer = 1 << LayerMask.NameToLayer("Enemy");

			Shader shaderLemon = Shader.Find("Transparent/Diffuse");

			m_triangle = RoundedTriangle.GenerateGameObject();
			m_triangle.name = "triBeamer centre";
			m_triangle.transform.parent = transform;
			m_triangle.transform.localPosition = Vector3.zero;
			m_triangle.transform.localRotation = Quaternion.identity;
		
			InitTriangle();

			m_explosionScaleMinDelay = 0.4f;
			m_explosionScaleMaxDelay = 0.7f;
			m_explosionScaleMinTime = 0.8f;
			m_explosionScaleMinTime = 1.2f;

			InitEnemyExplosion(m_triangle.gameObject, 2, false);

			m_triangleRenderer = m_triangle.GetComponent<Renderer>();
			// With m_triangleSize 0.4 and m_beamWidth 0.05 this is RoundToInt(8) = 8 beams per
			// side, 24 in all.
			m_numBeamsPerSize = Mathf.RoundToInt(m_triangleSize / m_beamWidth);
			m_quadBeams = new QuadBeam[3,m_numBeamsPerSize];
			m_quadBeamsRenderers = new Renderer[3,m_numBeamsPerSize];
			m_lastParticleEmittedTime = new float[3,m_numBeamsPerSize];

			for(int i = 0; i < 3; i++)
			{
				Vector3 direction = m_beamDirections[i];
				// The cross product with forward gives an in-plane vector across the side. It is
				// not normalized (its length is about 1.155 for these directions), so the spread
				// below is scaled by that length.
				Vector3 perpendicularDirection = Vector3.Cross(m_beamDirections[i], Vector3.forward);
				
				for(int j = 0; j < m_numBeamsPerSize; j++)
				{
					QuadBeam quadBeam = QuadBeam.GenerateGameObject();
					quadBeam.name = "tribeamer quadBeam_" + i + "," + j;
					quadBeam.Init(50,2);
					quadBeam.AddOffset(Vector3.up);
					quadBeam.sparkDensity = 0;
					quadBeam.sparksExtension = 0.2f;
					quadBeam.sparkSize = 2;
					quadBeam.transform.parent = m_triangle.transform;
					// Each beam sits 0.4 × 0.1 × 1.732 ≈ 0.069 along its direction and 0.01 along
					// forward. Across the side it is spread from −0.2 to +0.2 (times the
					// perpendicular's length) as j runs from 0 to 7.
					quadBeam.transform.localPosition = direction * (m_triangleSize * 0.1f * 1.732f) + 
													     perpendicularDirection * m_triangleSize * ((float)j / (float)(m_numBeamsPerSize - 1) - 0.5f) +
														 Vector3.forward * 0.01f;
					// Using the beam direction as up makes each quad's local y axis point along
					// the beam, so stretching localScale.y, as UpdateBeam does, lengthens the beam
					// along its direction.
					quadBeam.transform.localRotation = Quaternion.LookRotation(Vector3.forward, direction);				
					m_quadBeamsRenderers[i,j] = quadBeam.GetComponent<Renderer>();
					m_quadBeams[i,j] = quadBeam;
					m_lastParticleEmittedTime[i,j] = 0;
				}
			}

			m_innerCircle = Circle.GenerateGameObject();
			m_innerCircle.name = "tribeamer circle";
			m_innerCircle.transform.parent = transform;
			m_innerCircle.transform.localPosition = -Vector3.forward * 0.01f;
			m_innerCircle.transform.localRotation = Quaternion.Euler(-Vector3.forward * 8);

			m_innerCircle.THISISFUCKINGJOSE2 = true;

			// One fade interpolation and one delayed action are built here and pointed at each new
			// ray-loop AudioSource in ReadyToFire.
			m_volumeInterpolation = new VolumeInterpolation(null, 0, fadeOutLoopSoundTime, fadeOutLoopSoundEase);
			m_fadeOutVolumeAction = new DelayedAction(m_volumeInterpolation, 0);

			base.Init();
		}


		public override bool OnSpawn (float spawnedWithDelay)
		{
			// Stores the spawn point before the base handling, so UpdateBeams can jitter around
			// it.
			m_initialPosition = transform.position;
			return base.OnSpawn (spawnedWithDelay);
		}

		void InitCircle()
		{
			m_innerCircle.numSegments = 32;
			m_innerCircle.outRadius = 0.18f;
			m_innerCircle.inRadius = 0.15f;
			m_innerCircle.space = Mathf.PI * 2;
			m_innerCircle.Init();
		}



		/// <summary>
		/// The null checks let Reset run before Init has built the circle, triangle and beams. Once
		/// they exist, Reset puts the beamer back in Appearing, stops any animation and ray loop,
		/// and restores the starting scales and visibility.
		/// </summary>
		public override void Reset()
		{
			if(m_innerCircle != null)
			{
				InitCircle();
			}
			
			m_turnsPerformed = 0;
			
			m_currentState = State.Appearing;
			
			if(m_triangle != null)
			{
				InitTriangle();
				m_triangle.transform.localRotation = Quaternion.identity;
				// Near-zero scale is the starting point of the 0.2 s OutBack scale-up queued in
				// Appearing.
				m_triangle.transform.localScale = Vector3.one * 0.001f;
				m_triangleRenderer.enabled = true;
				// The collider stays off through appearing and preview; ReadyToFire turns it on
				// when the beams fire.
				m_collider.enabled = false;
			}

			if(m_quadBeams != null)
			{
				for(int i = 0; i < 3; i++)
				{		
					for(int j = 0; j < m_numBeamsPerSize; j++)
					{
						QuadBeam quadBeam = m_quadBeams[i,j];
						quadBeam.SetSineFrame(0,0,0);
						m_quadBeamsRenderers[i,j].enabled = true;
						// A length of 0.01 keeps beams short until GetPreviewsReady stretches them
						// out to the walls.
						quadBeam.transform.localScale = new Vector3(m_beamWidth, 0.01f, 0.01f);
	
					}
				}
			}

			m_actionAnimation.Stop();

			StopRaySoundLoop();

			base.Reset();
		}


		void InitTriangle()
		{
			m_triangle.numSegmentsPerCorner = 4;
			m_triangle.m_outCornerRadius = new float[]{0.05f, 0.05f, 0.05f};
			m_triangle.m_outPos = new Vector3[]{-m_beamDirections[0] * m_triangleSize, 
												-m_beamDirections[1] * m_triangleSize, 
												-m_beamDirections[2] * m_triangleSize};
			m_triangle.hasHole = false;
			m_triangle.space = 0;
			
			m_triangle.Init();	
		}

		public override void Freeze()
		{
			m_actionAnimation.Stop();

			base.Freeze();
		}

		protected override Action GetAppearSoundAction()
		{
			return new SoundLibrary.PlaySoundAction(SoundLibrary.EffectList.BeamerAppear, gameObject);
		}
		
		/// <summary>
		/// BasicUpdate runs even while hidden or frozen, but the state machine below does not
		/// advance in either case.
		/// </summary>
		public void DoUpdate () 
		{
			if(!initialized)
				return;
			
			BasicUpdate();
			
			if(m_hideAction.IsActive() || m_fronzen)
				return;
			
			switch(m_currentState)
			{
				case State.Appearing:
				{
				    // Appearing lasts a single frame. It queues the anticipation, a scale-up, the
				    // circle fill and a 0.1 s wait, then hands off to Rotating, which waits for
				    // that list before previewing.
				    m_actionAnimation.Stop();
					m_actionAnimation.Clear();
					m_actionAnimation.Add(GetAnticipationAction());
					m_actionAnimation.Add(new ScaleInterpolation(m_triangle.transform, Vector3.one, 0.2f, Ease.OutBack));
					m_actionAnimation.Add(m_innerCircle.AutoFill(m_appearTime, Mathf.PI * 2));
					m_actionAnimation.Add(new WaitAction(0.1f));
					m_actionAnimation.Execute();					
					
					m_currentState = State.Rotating;
				}
				break;
				
				case State.ReadyToFire:
				{
					// Waits for the preview list queued in Rotating before firing begins; the 0.8
					// s wait queued here times the firing phase.
					if(!m_actionAnimation.isActive)
					{
					    m_collider.enabled = true;
						
					    m_actionAnimation.Stop();
					    m_actionAnimation.Clear();
					    m_actionAnimation.Add(new WaitAction(m_fireTime));
					    m_actionAnimation.Execute();					
					
					    m_currentState = State.FiringMaLazor;
					
					    m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.BeamerLaunch, gameObject);
						
						// The looping source is kept so StopRaySoundLoop can stop it on death,
						// reset or removal.
						m_rayLoopSource = m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.BeamerRayLoop, gameObject, true);
						m_rayLoopSource.loop = true;

						m_volumeInterpolation.target = m_rayLoopSource;
						// The delay is the turn time minus the fade duration, so the fade ends
						// m_turnTime (0.7 s) after launch, before the 0.8 s firing wait runs out.
						m_fadeOutVolumeAction.delayTime = m_turnTime - m_volumeInterpolation.time;
						m_fadeOutVolumeAction.Execute();
					}
				}
				break;
				
				
				case State.FiringMaLazor:
				{
					// The beams are cast again each frame while firing, so their lengths and hits
					// follow whatever is in the way at that moment.
					UpdateBeams();
					
					for(int i = 0; i < 3; i++)
					{		
						for(int j = 0; j < m_numBeamsPerSize; j++)
						{
							QuadBeam quadBeam = m_quadBeams[i,j];
							// Offsetting the phase by the slot index j keeps neighbouring beams on
							// a side out of step.
							quadBeam.SetSineFrameWithNoise((-Time.time + j) * 10, 0.15f, 5,
													   (-Time.time + j) * 5, 0.2f, 50);
						}
					}
				
				
					if(!m_actionAnimation.isActive)
					{
						m_actionAnimation.Stop();
						m_actionAnimation.Clear();
						
						// With m_numTurns = 1, the first firing ends with m_turnsPerformed at 0,
						// so the beamer turns. The second ends with 1 >= 1, so it dies.
						if(m_turnsPerformed >= m_numTurns)
						{
							DoDieAnimation();
							StopRaySoundLoop();				

							m_currentState = State.Dying;					
						}
						else
						{
							m_turnsPerformed++;
							
							ActionParallelList rotateCircleActions = new ActionParallelList();
							// angle = 360 / (1 + 1) = 180°, so on the first turn the inner
							// circle's space goes from 180° to 360° (in radians) while the
							// triangle turns from 0° to −60° about z.
							float angle = 360f / (m_numTurns + 1);
							rotateCircleActions.Add(new RotationInterpolationEuler(m_triangle.transform,
							                                                       - Vector3.forward * 60 * (m_turnsPerformed - 1),
							                                                     - Vector3.forward * 60 * m_turnsPerformed, 
							                                                     m_turnTime, Ease.OutBackSuperLight));
							rotateCircleActions.Add(new Circle.SpaceInterpolation(m_innerCircle,
							                                                  Mathf.Deg2Rad * angle * m_turnsPerformed, 
							                                                  Mathf.Deg2Rad * angle * (m_turnsPerformed + 1), 
							                                                  m_turnTime, Ease.OutBackSuperLight));
							m_actionAnimation.Add(rotateCircleActions);
							m_actionAnimation.Add(new WaitAction(m_preFireTime));
							m_actionAnimation.Execute();
							
							
							for(int i = 0; i < 3; i++)
							{		
								for(int j = 0; j < m_numBeamsPerSize; j++)
								{
									QuadBeam quadBeam = m_quadBeams[i,j];
									// The beams are flattened again so the next preview grows them
									// out in the new orientation.
									quadBeam.transform.localScale = new Vector3(m_beamWidth, 0.01f, 0.01f);
								}
							}
							
							m_currentState = State.Rotating;
						}
					}
				}
				break;
				
				case State.Rotating:
				{
					// Rotating is entered both after Appearing and after each turn. It waits for
					// that animation to finish, then queues the previews.
					if(!m_actionAnimation.isActive)
					{
						m_actionAnimation.Stop();
						m_actionAnimation.Clear();
						m_actionAnimation.Add(GetPreviewsReady());
						m_actionAnimation.Execute();
						m_currentState = State.ReadyToFire;
					}		
					
				}
				break;
				
				case State.Dying:
				{
					// The class's own Die override would return at once in the Dying state, so
					// base.Die is called directly.
					if(!m_actionAnimation.isActive)
					{
						m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.BeamerRayDisappear, gameObject);
						base.Die(null, -1, DieCause.Unknown);
						Remove();
					}
				
          			break;
				}
			}
		}

		/// <summary>
		/// Each beam is tinted 70% of the way toward the background colour and scaled, all in
		/// parallel over 0.3 s, to reach the nearest wall or platform. After m_previewTime (0.35
		/// s), all beams fade to the attack colour over 0.1 s.
		/// </summary>
		Action GetPreviewsReady()
		{
			ActionParallelList startAction = new ActionParallelList();
			ActionParallelList colorAction = new ActionParallelList();
			Color color = StyleManager.currentPalette.attack;
			Color desiredColor = StyleManager.currentPalette.background;
			Color initialDesaturateColor = Color.Lerp(color, desiredColor, 0.7f);
		
			for(int i = 0; i < 3; i++)
			{
				Vector3 direction = m_triangle.transform.rotation * m_beamDirections[i];
				
				for(int j = 0; j < m_numBeamsPerSize; j++)
				{
					QuadBeam quadBeam = m_quadBeams[i,j];
					quadBeam.color = initialDesaturateColor;
					
					RaycastHit info;
					// A beam whose cast hits nothing gets no scale action and keeps its current
					// length.
					if(Physics.SphereCast(quadBeam.transform.position, m_beamWidth, direction, out info, Mathf.Infinity, m_wallLayer | m_platformLayer))
					{	
						// Example: a wall 3 units away gives a target y scale of 1.5.
						Vector3 target = new Vector3(m_beamWidth, info.distance * 0.5f, 1);
						startAction.Add(new ScaleInterpolation(quadBeam.transform, target, 0.3f, Ease.Explosion));
					}
					
					colorAction.Add(new LemonObject.ColorObjectInterpolation(quadBeam, color, 0.1f, Ease.InCirc));
				}
			}
			
			ActionList actions = new ActionList();
			actions.Add(startAction);
			actions.Add(new WaitAction(m_previewTime));
			actions.Add(colorAction);
			return actions;
		}

		/// <summary>
		/// Clearing the reference means a repeated call touches no AudioSource.
		/// </summary>
		void StopRaySoundLoop()
		{
			if(m_rayLoopSource != null)
			{
				m_rayLoopSource.Stop();
				m_rayLoopSource.loop = false;
			}

			m_rayLoopSource = null;
		}

		/// <summary>
		/// Shrinks every beam's y scale to 0 over 0.3 s. Dying waits on this list before calling
		/// base.Die and Remove.
		/// </summary>
		void DoDieAnimation()
		{	
			m_actionAnimation.Stop();
			m_actionAnimation.Clear();
			
			ActionParallelList startAction = new ActionParallelList();
			
			for(int i = 0; i < 3; i++)
			{
				for(int j = 0; j < m_numBeamsPerSize; j++)
				{
					QuadBeam quadBeam = m_quadBeams[i,j];
					startAction.Add(new ScaleInterpolation(quadBeam.transform, new Vector3(m_beamWidth, 0, 1), 0.3f, Ease.InSin));	
				}
			}

			float sizeCircle = m_innerCircleRadius * 1.5f;
		
			m_actionAnimation.Add(startAction);
			
			m_actionAnimation.Execute();	
		}
		
		void UpdateBeams()
		{
			// Jitters the body by up to 0.002 units per axis around the spawn point, at 80 rad/s.
			// The beams move with it because they are children of the triangle, which is a child
			// of this object.
			transform.position = m_initialPosition + new Vector3(Mathf.Sin((Time.time + 2.5154f) * 80), Mathf.Cos(Time.time * 80)) * 0.002f;
			
			for(int i = 0; i < 3; i++)
			{
				// Beam directions follow the triangle's current world rotation, so after the 60°
				// turn the casts use the turned directions.
				Vector3 direction = m_triangle.transform.rotation * m_beamDirections[i];
				
				for(int j = 0; j < m_numBeamsPerSize; j++)
				{
					QuadBeam quadBeam = m_quadBeams[i,j];				
					UpdateBeam(quadBeam, quadBeam.transform.position, direction, i, j);
				}
			}
		}
	
		void UpdateBeam(QuadBeam quadBeam, Vector3 origin, Vector3 direction, int indexI, int indexJ)
		{
			RaycastHit info;
			
			float innerCircleRayScale = 1;
			float outerRayScale = 1;
			
			// With no wall or platform hit, the beam's scale, particles and damage are all skipped
			// this frame. The damage cast below only reaches the hit distance, so nothing behind
			// the wall is struck.
			if(Physics.SphereCast(origin, m_beamWidth * innerCircleRayScale, direction, out info, Mathf.Infinity, m_wallLayer | m_platformLayer))
			{	
				// The length is half the hit distance plus half the beam width; for a hit at 3
				// units that is 1.5 + 0.025 = 1.525.
				quadBeam.transform.localScale = new Vector3(m_beamWidth, info.distance * 0.5f + m_beamWidth * innerCircleRayScale * 0.5f, 1);
			
				// At 5 particles per second the threshold is 0.2 s. With the random 0–0.2 s added
				// to the stored time, each beam emits every 0.2–0.4 s.
				if(Time.time - m_lastParticleEmittedTime[indexI,indexJ] > 1.0f / m_particlesPerSecond)
				{
					m_lastParticleEmittedTime[indexI,indexJ] = Time.time + Random.Range(0.0f, 0.2f);
					
					CollisionParticles particle = InstancePoolManager<CollisionParticles>.Get().GetInstance();
					particle.Setup(info.point, info.normal, Game.Get().GetScenarioArea().GetScenarioElementColor(info.collider));
					if(info.collider.CompareTag(Platform.platformTag))
					{
						// A platform hit by a beam gets a 0.1 velocity-change push along the beam,
						// applied at the hit point.
						info.collider.GetComponent<Rigidbody>().AddForceAtPosition(direction * 0.1f, info.point, ForceMode.VelocityChange);
					}
				}
				
				
				RaycastHit[] infos = Physics.SphereCastAll(origin, m_beamWidth * outerRayScale, direction, info.distance, m_playerLayer | m_enemiesCollideWithEnemiesLayer | m_enemiesLayer);
				
				foreach(RaycastHit rayInfo in infos)
				{
					if(rayInfo.collider.CompareTag(PlayerStats.playerTag))
					{
						PlayerStats player = rayInfo.collider.GetComponent<PlayerStats>();
						
						// Only living players are hit, so a player already killed is not hit again
						// on the following frames.
						if(player.IsAlive())
						{
							player.Hit(PlayerStats.KillCause.Enemy);
						}				
					}
					else if(rayInfo.collider.CompareTag(Enemy.enemyTag))
					{
						Enemy enemy = rayInfo.collider.GetComponent<Enemy>();
						if(enemy != null)
						{
							TriBeamer tribeamer = enemy.GetComponent<TriBeamer>();
							// Other TriBeamers are skipped. Every other enemy dies, flung along
							// this beamer's up axis with power 8.
							if(tribeamer == null)
							{
								enemy.dieImpact = transform.up;
								enemy.dieImpactOrigin = transform.position;
								enemy.dieImpactPower = 8;
							
								enemy.Die(null, -1, DieCause.Enemy);
							}
						}
					}
					
				}
			}
		}

		/// <summary>
		/// Reports 5 while firing; otherwise it defers to the base class.
		/// </summary>
		public override float GetAwesomeScore()
		{
			if(m_currentState == State.FiringMaLazor)
			{
				return 5.0f;
			}
			else
			{
				return base.GetAwesomeScore();
			}
		}


		public void Pause()
		{
			m_actionAnimation.Pause();
		}

		public void Resume()
		{
			m_actionAnimation.Resume();	
		}
	
		/// <summary>
		/// Ignored once Dying. A player kill places the explosion 90% of the way from the player to
		/// the beamer, passes on 30% of the player's velocity, and uses magnitude 7 instead of 2.
		/// </summary>
		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{
			if(m_currentState == State.Dying)
				return;

			Vector3 position = transform.position;
			Vector3 impactVelocity = Vector3.zero;
			float magnitude = 2;
			if(player != null)
			{
				impactVelocity = player.GetComponent<Rigidbody>().velocity * 0.3f;
				position = Vector3.Lerp(player.transform.position, transform.position, 0.9f);
				magnitude = 7;
			}

			ShakeCameraAction shakeAction = new ShakeCameraAction(0.2f, 10, 0.1f);
			shakeAction.Execute();

			m_actionAnimation.Stop();
			m_actionAnimation.Clear();
			m_actionAnimation.Add(EnemyExplosionAction(position, magnitude, impactVelocity));
			m_actionAnimation.Execute();
			
			m_currentState = State.Dying;
			// The triangle, beams and collider are switched off at once, and Dying then waits for
			// the explosion action before base.Die and Remove.
			m_triangleRenderer.enabled = false;	
			m_collider.enabled = false;
			for(int i = 0; i < 3; i++)
			{		
				for(int j = 0; j < m_numBeamsPerSize; j++)
				{
					m_quadBeamsRenderers[i,j].enabled = false;
				}
			}
			
			m_innerCircle.space = Mathf.PI * 2;
		}
		
		public override void SetColor(Color color)
		{
			// Before Init the triangle does not exist, so colouring is skipped entirely, including
			// base.SetColor.
			if(m_triangle == null)
				return;

			base.SetColor(color);
			
			m_triangle.color = color;
			m_innerCircle.color = StyleManager.currentPalette.background;
		}
		
		/// <summary>
		/// Stops the animation and the ray loop before handing this beamer back to its pool.
		/// </summary>
		public override void Remove()
		{
			base.Remove();
			m_actionAnimation.Stop();
			StopRaySoundLoop();
			InstancePoolManager<TriBeamer>.Get().AddInstanceToPool(this);
		}

		/// <summary>
		/// Draws the three beam corridors as pairs of 8-unit lines with half-width 0.2 (scaled by
		/// the perpendicular's length). It then draws the same corridors rotated 60° about z at 30%
		/// alpha and restores the gizmo colour.
		/// </summary>
		public static void DrawEnemyGizmos(Vector3 position, Vector3 up)
		{
			float size = m_triangleSize * 0.5f;
			float length = 8;
			Quaternion rotation = Quaternion.LookRotation(Vector3.forward, up);
			
			for(int i = 0; i < 3; i++)
			{
				Vector3 direction = rotation * m_beamDirections[i];
				Vector3 pDirection = Vector3.Cross(direction, Vector3.forward);
				
				Vector3 farAway = position + direction * length;
				Gizmos.DrawLine(position + pDirection * size, farAway + pDirection * size);
				Gizmos.DrawLine(position - pDirection * size, farAway - pDirection * size);				
			}

			Color color = Gizmos.color;
			Gizmos.color = new Color(color.r, color.g, color.b, 0.3f);
			
			for(int i = 0; i < 3; i++)
			{
				Vector3 direction = rotation * m_beamDirections[i];
				direction = Quaternion.AngleAxis(60, Vector3.forward) * direction;
				Vector3 pDirection = Vector3.Cross(direction, Vector3.forward);
				
				Vector3 farAway = position + direction * length;
				Gizmos.DrawLine(position + pDirection * size, farAway + pDirection * size);
				Gizmos.DrawLine(position - pDirection * size, farAway - pDirection * size);				
			}

			Gizmos.color = color;
		}
	}
}
