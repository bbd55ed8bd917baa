/*
 * Drives one square of MinigunSquared's grid. It waits out the owner's appear animation, gets
 * knocked backward away from the player, then steers with growing acceleration at a target point
 * the owner updates each frame. On its first raycast hit it explodes into triangle shards. Init
 * prepares a TriangleSplitter, a reusable explosion sequence and a camera shake, and DoUpdate runs
 * the states: StartChasing moves Appearing to Waiting, the end of the delay moves Waiting to
 * Chasing, and Die moves it to Disappearing. HasFinished tells the owner when the explosion has
 * played out.
 */
using UnityEngine;
using lemon;
using lemon.graphic;
using static flatHeroes.Enemy;

namespace flatHeroes
{
    	public class MinigunSubSquare : SubEnemy
    	{
		public TrailTail 	m_trailTail;

        	private TriangleSplitter m_triangleSplitter;
		private MinigunSquared 	m_owner;
		
		/// <summary>
		/// Speed factor for the backward kick; the perpendicular and plain randomness are added to
		/// a unit direction before it is scaled by this.
		/// </summary>
		private float 			m_backwardForce = 3.5f;
		private float 			m_backwardPerpRandomness = 0.8f;
		private float 			m_backwardRandomness = 0.1f;

		/// <summary>
		/// Steering acceleration starts here and grows by m_accelerationByTime per second of
		/// chasing; above m_maxAcceleration it is applied only while the speed is under 10.
		/// </summary>
		private float 			m_acceleration = 5f;
		private float 			m_accelerationByTime = 80f;
		private float 			m_maxAcceleration = 60f;

		private float 			m_timeChasing;

		/// <summary>
		/// Grid offset captured in Init; Reset puts the square back here.
		/// </summary>
		private Vector3  		m_defaultLocalPos;
		private Vector3  		m_initPlayerPosition;
		private int 			m_index;
		private Vector3 		m_currentTarget;

		private State 			m_state;

		private Vector3			m_lastPos;
		private Vector3			m_lastVelocity;

		private AudioSource 	m_airSoundSource;

		private Rigidbody 		m_myRigidbody;
		private Renderer 		m_myRenderer;

		private Vector3 		m_lastRayDir;
		
		
		private ActionParallelList	m_explodeList;
		private WaitAction			m_initDelay;

		private ShakeCameraAction 		m_shakeOnCollide;
		private ChunksExplodeOriginAction	m_chunksExplodeAction;

        	/// <summary>
        	/// Filled in by Die each time; the explode sequence built in Init holds this same list,
        	/// so refilling it changes what the explosion plays.
        	/// </summary>
        	private ActionParallelList m_actualExplosion = new ActionParallelList();

		//---------------------

		private enum State { Appearing, Waiting, Chasing, Disappearing };
		private ActionList m_actionAnimation = new ActionList();
		

		public void Init(MinigunSquared owner, int index)
		{
			m_owner = owner;
			m_index = index;

			// Read after the owner has placed the square under itself, so it holds the square's
			// grid offset.
			m_defaultLocalPos = transform.localPosition;

			// splitter
			m_triangleSplitter = gameObject.AddComponent<TriangleSplitter>();

			// rigibody
			m_myRigidbody = GetComponent<Rigidbody>();
			m_myRenderer = GetComponent<Renderer>();

			// init mesh splitter
			Mesh mesh = GetComponent<MeshFilter>().mesh;
			m_triangleSplitter.Init (gameObject, mesh, m_myRenderer.sharedMaterial, 0, 2);
			// The shard object is parented under the square so it moves with it, and it stays
			// hidden until an explosion.
			m_triangleSplitter.parent.transform.parent = transform;
			m_triangleSplitter.parent.SetActive (false);





			// explotion action lists
			// -----------
			ActionList temp = new ActionList();
			// Explosion order: show the shards, hide the solid mesh, play the shard animation,
			// then hide the shards again; the trail hides in parallel over 0.1 s.
			temp.Add (new ActivateGameObject (m_triangleSplitter.parent, true));
			temp.Add (new ActivateRenderer (m_myRenderer, false));
			temp.Add (m_actualExplosion);
			temp.Add (new ActivateGameObject (m_triangleSplitter.parent, false));
			
			
			m_explodeList = new ActionParallelList();
			m_explodeList.Add (temp);
			m_explodeList.Add (m_trailTail.GenerateHideTrailTail(0.1f));

			// -----------

			m_initDelay = new WaitAction (0);

			//-----------

			m_shakeOnCollide = new ShakeCameraAction (0.04f, 5, 0.03f);

			// Origin and power start at zero; Die sets the real values before each explosion.
			m_chunksExplodeAction = new ChunksExplodeOriginAction (m_triangleSplitter,
																	Vector3.zero,
																	0, Vector3.zero);

			// -------
			if (GeneratedGeometriesManager.geometryShadersAvailable)
			{
				m_trailTail.useGeometryShaders = true;
				m_trailTail.geometryObject = GeneratedGeometryObject.Type.MiniMeteorsTrail;
			}
		}

		public void Reset()
		{
			m_state = State.Appearing;		

			// reset location, etc.
			transform.localPosition = m_defaultLocalPos;	// place back at the default local position
			transform.localRotation = Quaternion.identity;
			
			m_trailTail.ClearTrail();
			m_trailTail.StopEmitting();
			
			m_myRigidbody.velocity = Vector3.zero;
			m_myRigidbody.angularVelocity = Vector3.zero;

			m_actionAnimation.Stop();
			
			// The mesh renderer is left off when geometry shaders are available and on otherwise.
			m_myRenderer.enabled = !GeneratedGeometriesManager.geometryShadersAvailable;
			
			if (m_triangleSplitter != null)
			{
				// Puts the mesh back together after an earlier explosion.
				m_triangleSplitter.Reconstruct();
				m_triangleSplitter.parent.SetActive (false);
			}
			
			StopAirSoundLoop();
		}
	

		
		public void DoUpdate(bool isReplaying)
		{
			switch (m_state)
			{
				case State.Appearing:
				{
					m_trailTail.trailAnchorParent = transform.parent;	// set here to ensure that the location is the one of the parent instead of the pool				
					// While appearing, the trail is cleared every frame, so nothing is drawn while
					// the owner grows in and spreads the grid.
					m_trailTail.ClearTrail();
					m_trailTail.StopEmitting();
				}	break;

				case State.Waiting:
				{
					if (!m_actionAnimation.IsActive())
					{
						// m_lastPos starts at the launch point so the first ray covers only the
						// first move.
						m_lastPos = transform.position;
						m_timeChasing = 0;
						m_state = State.Chasing;
						// Until the owner's next SetTargetPos call, the square aims at the owner's
						// centre.
						m_currentTarget = transform.parent.position;

						m_trailTail.ShowTrailTail().Execute();
	
						// Backward means from the player's position at launch through this square;
						// during replay the owner passes its own position, so the direction points
						// outward from the centre.
						Vector3 backwardDir = (transform.position - m_initPlayerPosition).normalized;
						// Crossing with the view axis gives a direction perpendicular to
						// backwardDir in the XY plane.
						Vector3 perpVector = Vector3.Cross (Vector3.forward, backwardDir);
								
						backwardDir  += perpVector*Random.Range (-1f, 1f)*m_backwardPerpRandomness;
						backwardDir	 += new Vector3 (Random.Range (-1f, 1f), Random.Range(-1f,1f), 0)*m_backwardRandomness;
						// The noise is added without renormalizing, so the kick's speed varies
						// around 3.5: a perpendicular term of 0.5 alone gives about 1.12 × 3.5 ≈
						// 3.9.
						m_myRigidbody.velocity = backwardDir*m_backwardForce;
						
					}
				}	break;

				case State.Chasing:
				{
					m_timeChasing += Time.deltaTime;
						
					if (!isReplaying)
					{
						// Grows linearly: 5 at launch, 45 after 0.5 s, and 60 at about 0.69 s.
						float currentAcceleration = m_acceleration+m_accelerationByTime*m_timeChasing;
					
						// Past 60, steering continues only while the speed is below 10 (squared
						// magnitude 100); otherwise the square keeps its current velocity.
						if (currentAcceleration < m_maxAcceleration || m_myRigidbody.velocity.sqrMagnitude < 100)
						{
							m_myRigidbody.velocity += (m_currentTarget-transform.position).normalized*currentAcceleration*Time.deltaTime;
						}					
					}


					// The ray direction is the displacement since the last frame.
					m_lastRayDir = (transform.position-m_lastPos);
					
					// Applies only in replay under the TrailerBigger test setting. It drops jumps
					// longer than 2 units and lengthens the ray by 0.05.
					if (isReplaying && TestSettings.Get().initialState == TestSettings.InitialState.TrailerBigger)
					{
						if (m_lastRayDir.magnitude > 2)
						{
							m_lastRayDir = Vector3.zero;// very ugly hack for when auto-aborting the shot
						}
						m_lastRayDir += m_lastRayDir.normalized*0.05f;
					}
						

					float distance = m_lastRayDir.magnitude;
					CastRays (m_lastRayDir, distance);
					
					m_lastPos = transform.position;
				}	break;
			}		
		}

		

		
		public void StartChasing (Vector3 playerPosition, float delay)
		{
			// Only an appearing square can be launched; later calls are ignored.
			if (m_state != State.Appearing)
			{
				return;
			}

			m_state = State.Waiting;
			m_actionAnimation.Stop();
			m_actionAnimation.Clear();
			// The shared WaitAction is reset to this square's delay and run alone.
			m_initDelay.Set (delay);
			m_actionAnimation.Add (m_initDelay);
			m_actionAnimation.Execute ();

			m_initPlayerPosition = playerPosition;
			// The owner passes its column number as the index, so only the four squares of column
			// 0 start the looping air sound.
			if (m_index % 6 == 0)
			{
				m_airSoundSource = SoundLibrary.Get().PlaySound (SoundLibrary.EffectList.MinigunAir, gameObject, true);
				if (m_airSoundSource != null)
						m_airSoundSource.loop = true;
			}
		}

		

		public void SetTargetPos (Vector3 position)
		{
			m_currentTarget = position;
		}

		/// <summary>
		/// Starts one step behind m_lastPos and spans twice the step, so the ray runs from the
		/// previous step to the current position and catches anything passed during this frame.
		/// </summary>
		private void CastRays (Vector3 rayDir, float distance)
        	{
		    RaycastHit hit;
            		if (Physics.Raycast(m_lastPos-rayDir, rayDir, out hit, distance*2, m_owner.wallLayer | m_owner.playerLayer | m_owner.platformLayer | m_owner.enemyCollidesWithEnemiesLayer))
            		{
                		ProcessCollision(hit.collider, hit.point);
            		}
        	}

        	private void ProcessCollision(Collider other, Vector3 collisionPoint)
		{
			// Velocity is saved before zeroing so the particle direction and Die's explosion
			// origin still know the incoming direction.
			m_lastVelocity = m_myRigidbody.velocity;
			transform.position = collisionPoint;
			m_myRigidbody.velocity = Vector3.zero;
			m_myRigidbody.angularVelocity = Vector3.zero;

			if (other.CompareTag (PlayerStats.playerTag))
			{
				PlayerStats player = ((object)other.GetComponent (typeof (PlayerStats))) as PlayerStats;
				// The player is hit only when alive and not attacking; the square explodes either
				// way.
				if (!player.c_attackCircle.IsAttacking() && player.IsAlive())
				{
					player.Hit (PlayerStats.KillCause.Attack);				
           		 		GameObject[] chunks = player.c_dieAndRespawn.chunks;

					// Each player chunk gains 3 units/s away from the square plus 10 units/s along
					// the line from the square's last position to the player.
					Vector3 impactVelocity = (player.transform.position - m_lastPos).normalized*10;
					for (int i=0; i<chunks.Length; i++)
					{
						var rigidbody = chunks[i].GetComponent<Rigidbody>();
						Vector3 localDir = rigidbody.transform.position - transform.position;
						rigidbody.velocity += localDir.normalized*3 + impactVelocity;
					}
				}	

				Die (player, DieCause.Unknown);
			}
			else if (other.CompareTag (Enemy.enemyTag))
			{
				Enemy enemy = other.GetComponent<Enemy>();
				
				if (enemy != null)
				{
					enemy.dieImpactPower = 5;
					enemy.dieImpactOrigin = transform.position;				
					enemy.dieImpact = m_myRigidbody.velocity*0.5f;
					// The other enemy is killed with cause Enemy before this square dies.
					enemy.Die (null, -1, DieCause.Enemy);
				}
				
				Die (null, DieCause.Unknown);

			}
			else
			{
				var impactPoint =  collisionPoint;


				if (other.CompareTag (Wall.wallTag) || other.CompareTag (Platform.platformTag))
				{
					CollisionParticles particles = InstancePoolManager<CollisionParticles>.Get().GetInstance();
					// Particles point back against the incoming velocity and take the hit
					// surface's colour.
					particles.Setup (impactPoint, -m_lastVelocity.normalized, Game.Get().GetScenarioArea().GetScenarioElementColor (other));					
					if (other.CompareTag (Platform.platformTag))
					{
						var rigidbody = other.GetComponent<Rigidbody>();
						Vector3 localDir = rigidbody.transform.position - transform.position;
						// Platforms get a small push of 0.08 away from the square.
						rigidbody.velocity += localDir.normalized*0.08f;
					}
				}


				Die (null, DieCause.Unknown);

				// Only the column-1 squares play the explosion sound.
				if (m_index % 6 == 1)
				{
					 SoundLibrary.Get().PlaySound (SoundLibrary.EffectList.MinigunSquareExplode, gameObject);
				}
				
				// The air loop is stopped and the camera shaken only on this branch.
				StopAirSoundLoop();
				m_shakeOnCollide.Execute();
			}
        	}

		private void StopAirSoundLoop()
		{
			if (m_airSoundSource != null)
			{
				m_airSoundSource.Stop();
				m_airSoundSource.loop = false;
			}

			// The reference is cleared in every case, so a repeated call does nothing.
			m_airSoundSource = null;
		}
		
		

		public bool HasFinished()
		{
			// The owner waits until all of its squares return true here.
			return m_state == State.Disappearing && !m_actionAnimation.isActive;
		}




		/// <summary>
		/// Runs once; later calls return early. Without a player, the shards burst from 0.2 ahead
		/// along the last travel direction with power 3. With a player, they burst from the
		/// player's position with power 7 and the player's rigidbody velocity.
		/// </summary>
		public override void Die(PlayerStats player, Enemy.DieCause dieCause)
		{
			if (m_state == State.Disappearing)
			{
				return;
			}
		
			m_state = State.Disappearing;
			m_myRenderer.enabled = false;
			
			
			
			
			Vector3 dieOrigin = transform.position + m_lastVelocity.normalized*0.2f;
			Vector3 dieVelocity = Vector3.zero;
			float dieOriginPower = 3;
			
			if (player != null)
			{
				dieVelocity = player.GetComponent<Rigidbody>().velocity;
				dieOrigin = player.transform.position;
				dieOriginPower = 7;
			}
			
			m_chunksExplodeAction.Set (dieOrigin, dieOriginPower, dieVelocity);


			// Refills the list shared with m_explodeList so the new origin and a fresh scale
			// animation play.
			m_actualExplosion.Clear();
			m_actualExplosion.Add(m_triangleSplitter.GenerateScaleInterpolation (new Vector3 (0.1f, 0.1f, 1f), 0.5f, 0.7f, 0.2f, 0.4f, Ease.InCubic));
			m_actualExplosion.Add(m_chunksExplodeAction);
			//-------------------

			m_actionAnimation.Stop();
			m_actionAnimation.Clear();
			m_actionAnimation.Add(m_explodeList);
			m_actionAnimation.Execute();

			// Stopped after the sequence starts; the solid mesh is already hidden by then.
			m_myRigidbody.velocity = Vector3.zero;	// stop movement
		}

		public override void SetColor (Color color)
		{
			m_myRenderer.material.color = color;
			
			// With geometry shaders the trail colour is not set here.
			if (!GeneratedGeometriesManager.geometryShadersAvailable)
			{
				m_trailTail.SetMaterialColor (color);
			}

			base.SetColor (color);
		}
		
		public bool IsVisible()
		{
			// Visible in every state except Disappearing.
			return m_state != State.Disappearing;
		}
    }
}
