/*
 * A pooled enemy that casts along its own up direction to the first wall or platform, grows its
 * rounded-rectangle body to full height, then slides to the hit point, hurting players it
 * overlaps, and self-destructs on arrival. DoUpdate moves through Anticipation, Charging,
 * Swapping, Dying and Off. Jump fixes the path and starts the height growth, ProcessSwapping moves
 * along the path using m_timer, and Die starts a Voronoi chunk explosion whose end leads to
 * Remove. The first six instances each build a splitter into a static cache, and later ones reuse
 * a randomly picked entry. With geometry shaders, the body is drawn by pushing position, angle and
 * height into shared mesh data every frame, and the renderer stays off.
 */
using UnityEngine;
using lemon;
using lemon.flat;
using lemon.graphic;

namespace flatHeroes
{
	public class Swapper : Enemy	
	{
		public AnimationCurve m_expandCurve;

		private const int m_numGeneratedSplitters = 6;

		/// <summary>
		/// Static cache shared by all instances. The counter starts at -1, so the first Init brings
		/// it to 0 and allocates the arrays.
		/// </summary>
		private static VoronoiSplitter[] s_generatedSplitters;
		private static int s_numInstances = -1;
		private static RandomIndexArray m_voronoiIndices;

		/// <summary>
		/// Travel speed in units per second; travel time is distance / 5.
		/// </summary>
		private float swapSpeed = 5f;

		private int m_wallLayer;
		private int m_platformLayer;
		private bool m_hasJumped = false;
		private float m_currentSpawnDelay;
		/// <summary>
		/// Set to Time.time minus the spawn delay, then pushed back by the anticipation duration.
		/// Charging turns it into m_timer.
		/// </summary>
		private float m_timeToStartJumping;
		private Vector3 m_jumpStartPosition;
		private Vector3 m_jumpEndPosition;
		private GeneratedGeometryObject.Type m_geometryDataType;

		private float m_chargeTime = 0.5f;	// idle,  btw... time needed to stablish position, more or less the same that is added to setInitialPosition expansion
		private float m_chargeWaitTime = 0.2f;   // Elapsed time before going to second target

		private enum eSwapperState {
			Anticipation,
			Charging,
			Swapping,
			Dying,
			Off,
		}

		private QuadRoundedCornersContour c_roundedQuadrilateralContour;
		private Action m_deactivateRenderer;

		private ActionParallelList m_appearAction = new ActionParallelList();
		private ActionList m_chargeAction = new ActionList();
		private ActionParallelList m_dyingAction = new ActionParallelList(4);
		private eSwapperState m_currentState;
		private float m_timer;
		private bool m_skipAnticipation;
		/// <summary>
		/// Width and full height of the body contour and box collider, not the transform scale,
		/// which Init and Reset keep at one.
		/// </summary>
		private Vector3 m_defaultScale = new Vector3(0.08f,0.3f,1);
		private Renderer m_myRenderer;
		private VoronoiSplitter m_chunks;

		public float scaleFactor = 1;

		public override void Init()
		{
			++s_numInstances;

			// Bitmasks combined for the SphereCast in Charging.
			m_wallLayer = 1 << LayerMask.NameToLayer( "WallLayer" );
			m_platformLayer = 1 << LayerMask.NameToLayer( "PlatformLayer" );
			m_chargeAction.Clear();

			

			m_myRenderer = GetComponent<Renderer>();

			if(  GeneratedGeometriesManager.geometryShadersAvailable )
			{
				// The renderer is already disabled in this mode, so the dying sequence needs no
				// deactivation.
				m_deactivateRenderer = Action.dummy;
			}
			else
				m_deactivateRenderer = new ActivateRenderer( m_myRenderer, false );

			
			transform.localScale = m_defaultScale;
			transform.localScale = Vector3.one;

			c_roundedQuadrilateralContour = new QuadRoundedCornersContour();
			c_roundedQuadrilateralContour.cornerRadius = StyleManager.Get().swapperRoundness;
			c_roundedQuadrilateralContour.numSegmentsPerCorner = 2;
			c_roundedQuadrilateralContour.width = m_defaultScale.x;
			c_roundedQuadrilateralContour.height = m_defaultScale.y;

			Shape s = gameObject.AddComponent<Shape>();
			s.SetOutContour( c_roundedQuadrilateralContour );
			s.UpdateVertices();

			bool trailerStage = TestSettings.Get().trailerStage;

			// Only the first instance allocates the shared arrays.
			if( s_numInstances == 0 )
			{
				s_generatedSplitters = new VoronoiSplitter[m_numGeneratedSplitters];
				m_voronoiIndices = new RandomIndexArray( m_numGeneratedSplitters );
			}

			Material defaultEnemiesMaterial = !redMode ? ShaderUtilsFlatHeroes.defaultEnemies : ShaderUtilsFlatHeroes.defaultDanger;
			// Instances 0 to 5 each build and store a splitter. From the seventh instance on, one
			// is reused through the random index array.
			if( s_numInstances < m_numGeneratedSplitters )
			{
				m_chunks = InitEnemyExplosionVoronoi( 8, 4, new VoronoiSplitter.PointsComposition(Vector2.up, Ease.OutCirc ), trailerStage, defaultEnemiesMaterial );
				s_generatedSplitters[s_numInstances] = m_chunks;
			}
			else
			{
				m_chunks = InitEnemyExplosionVoronoi( s_generatedSplitters[m_voronoiIndices.GetNext()], trailerStage, defaultEnemiesMaterial );
			}

			BoxCollider c = GetComponent<BoxCollider>();
			c.size = m_defaultScale;

			// The body starts with zero height and only becomes visible when Jump grows it to 0.3.
			c_roundedQuadrilateralContour.height = 0;

			if(  GeneratedGeometriesManager.geometryShadersAvailable )
			{
				GetComponent<Renderer>().enabled = false;
			}

			base.Init();
		}
		
		public override void Reset()
		{
			base.Reset();
			// The renderer is only on when geometry shaders are not available.
			m_myRenderer.enabled = !GeneratedGeometriesManager.geometryShadersAvailable;
			m_hasJumped = false;

			m_chargeAction.Stop();
			m_dyingAction.Stop();
			m_appearAction.Stop();

			m_currentState = eSwapperState.Anticipation;
			transform.localScale = Vector3.one;
			if( c_roundedQuadrilateralContour != null )
			{
				c_roundedQuadrilateralContour.height = 0;
			}
		}

		public override void Freeze()
		{
			// Stops the height growth while frozen.
			m_chargeAction.Stop();
			base.Freeze();
		}

		public override bool OnSpawn( float spawnedWithDelay )
		{
			m_currentSpawnDelay = spawnedWithDelay;
			m_timeToStartJumping = Time.time - m_currentSpawnDelay;
			return base.OnSpawn( spawnedWithDelay );
		}

		protected override Action GetAppearSoundAction()
		{
			return new SoundLibrary.PlaySoundAction( SoundLibrary.EffectList.SwapperAppear, gameObject );
		}

		public void SkipAnticipation()
		{
			m_skipAnticipation = true;
		}

		public override void SetRedMode( bool enabled )
		{
			if( enabled )
			{
				m_geometryDataType = GeneratedGeometryObject.Type.SwappersRedBody;
				m_chunks.SetSharedMaterial( ShaderUtilsFlatHeroes.defaultDanger);
			}
			else
			{
				m_geometryDataType = GeneratedGeometryObject.Type.SwappersBody;
				m_chunks.SetSharedMaterial( ShaderUtilsFlatHeroes.defaultEnemies);
			}
			base.SetRedMode( enabled );
			
		}

		public void DoUpdate()
		{
			if( !initialized ) return;

			BasicUpdate();

			if( m_hideAction.IsActive() || m_fronzen ) return;

			RaycastHit hit;
			switch (m_currentState)
			{
			case eSwapperState.Anticipation:
				// A replayed spawn with a delay above 0.2 s skips the anticipation.
				if( this.replayableEnemy != null && this.replayableEnemy.IsReplaying() && m_currentSpawnDelay > 0.2f )
				{
					m_skipAnticipation = true;
				}
				if( !m_skipAnticipation )
				{
					m_appearAction.Stop();
					m_appearAction.Clear();
					m_appearAction.Add( GetAnticipationAction() );
					m_appearAction.Execute();

					// The anticipation delays the moment the timer counts from.
					m_timeToStartJumping += AnticipationCircle.anticipationDuration;
				}
				// The skip request is used once, then cleared.
				m_skipAnticipation = false;

				m_currentState = eSwapperState.Charging;
				break;

			case eSwapperState.Charging:
				{
					// Casts a sphere of radius 0.04 along up with unlimited range. If it hits
					// nothing, the swapper stays in Charging and retries each frame.
					if(  !m_appearAction.isActive && !m_hasJumped && Physics.SphereCast( transform.position, m_defaultScale.x * 0.5f, transform.up, out hit, Mathf.Infinity, m_wallLayer | m_platformLayer ))
					{
						// With no spawn delay, no anticipation and an immediate hit, m_timer
						// starts at -0.5. After the 0.5 s charge it is about 0, so movement begins
						// at 0.2.
						m_timer = Time.time - m_timeToStartJumping - m_chargeTime;
						Jump( hit.point );
						m_hasJumped = true;
					}
				}
				break ;

			case eSwapperState.Swapping:
				m_timer += Time.deltaTime;
				
				// During the height growth the body is only drawn, not moved.
				if( !m_chargeAction.IsActive() )
				{
					ProcessSwapping();
				}
				else
				{
					AddToGeometries();
				}
				break ;
				
			case eSwapperState.Dying:
				if( !m_dyingAction.IsActive() )
				{
					Remove();
				}
				break ;
			}
		}

		private void Jump( Vector3 jumpTargetPosition )
		{
			m_jumpStartPosition = transform.position;
			// Stops half the body height (0.15) short of the hit point.
			m_jumpEndPosition = jumpTargetPosition - transform.up * m_defaultScale.y * 0.5f;
		
			QuadRoundedCornersContour.HeightInterpolation cris = new QuadRoundedCornersContour.HeightInterpolation( 
                                                                            c_roundedQuadrilateralContour, 
                                                                            m_defaultScale.y, 
                                                                            m_chargeTime, 
                                                                            Ease.OutBack );
			m_chargeAction.Stop();
			m_chargeAction.Clear();
			m_chargeAction.Add( cris );


			m_chargeAction.Execute();

			m_currentState = eSwapperState.Swapping;
		}

		private void ProcessSwapping()
		{
			// While replaying, the body is only drawn, not moved.
			if( this.replayableEnemy != null && this.replayableEnemy.IsReplaying() )
			{
				AddToGeometries();
				return;
			}

			Vector3 traveledVector = m_jumpEndPosition - m_jumpStartPosition;
			float traveledDist = traveledVector.magnitude;
			float swapTime = traveledDist / swapSpeed;
			float wait = m_chargeWaitTime;
			
			// For a distance of 2, swapTime is 0.4 s. The body waits until m_timer reaches 0.2, is
			// halfway at 0.4, and arrives and self-destructs after 0.6.
			if( m_timer < swapTime + wait )
			{
				if( m_timer > wait )
				{
					float perc =  (m_timer - wait) / swapTime;
					transform.localPosition = Vector3.Lerp( m_jumpStartPosition, m_jumpEndPosition, perc );
				}
				AddToGeometries();
			}
			else
			{
				transform.localPosition = m_jumpEndPosition;
				Die( null, -1, Enemy.DieCause.SelfDestroyed );
				AddToGeometries();
			}
		}

		private void AddToGeometries()
		{
			if(  GeneratedGeometriesManager.geometryShadersAvailable )
			{
				GeometryMeshData gmd = GeneratedGeometriesManager.Get().GetMeshData( m_geometryDataType );

				// 0.01745329 is π/180, converting degrees to radians. The height is the contour's
				// current height times the y scale.
				gmd.AddPosition2ZValues( transform.position , transform.eulerAngles.z * 0.01745329f, transform.localScale.y * c_roundedQuadrilateralContour.height );
			
			}
		}
				
		void OnTriggerStay(Collider other)
		{
			if( this.replayableEnemy != null && this.replayableEnemy.IsReplaying() )
				return;

			float warningTol = -0.1f;
			// Hurts players once m_timer exceeds -0.1. In red mode the threshold is -0.5, which
			// includes the whole charge growth in the zero-delay example.
			if( m_currentState == eSwapperState.Swapping && ( m_timer > warningTol ||  redMode && m_timer > -0.5 ) )
			{
				if ( other.CompareTag (PlayerStats.playerTag ) )
				{
					PlayerStats player =  (other.GetComponent(typeof(PlayerStats)) as PlayerStats );
					if( player.IsAlive() )
					{
						player.Hit( PlayerStats.KillCause.Enemy );
						
						GameObject[] chunks = player.c_dieAndRespawn.chunks;
						Vector3 upImpulse = transform.up * 0.5f;
						for( int i = 0; i < chunks.Length; i++ )
						{
							Rigidbody r = chunks[i].GetComponent<Rigidbody>();
							Vector3 enemyToChunk = r.transform.position - transform.position;
							// Pushes each of the player's death chunks away from the swapper by 2
							// units, plus 0.5 along the swapper's up.
							r.velocity += enemyToChunk.normalized * 2 + upImpulse;
						}
					}
				}
			}
		}

		public override void Die( PlayerStats player, int attackID, Enemy.DieCause dieCause )
		{
			if( m_hideAction.IsActive() ) return;
			
			// In red mode, players cannot kill it.
			if( player != null && redMode ) return;
			
			bool replaying = replayableEnemy != null && replayableEnemy.IsReplaying();
			// A full explosion happens only in Swapping once the height growth has ended, or when
			// replaying with a spawn delay under 2.2 s. Outside replay, calls during Anticipation,
			// Charging or growth do nothing.
			if( ( m_currentState != eSwapperState.Dying && m_currentState != eSwapperState.Off && m_currentState != eSwapperState.Anticipation && m_currentState != eSwapperState.Charging && !m_chargeAction.IsActive()) || ( replaying && m_currentSpawnDelay < 2.2f ) )
			{
				m_gameManagersSet.soundEffectPlayer.PlaySound( SoundLibrary.EffectList.SwapperDie, gameObject );
				m_currentState = eSwapperState.Dying;
				m_chargeAction.Stop();
				


				// By default the chunks burst from the top of the body. A killing player moves the
				// origin to their position, raises the radius rate to 4, and passes on their
				// velocity.
				Vector3 explProc = transform.position + transform.up * m_defaultScale.y * 0.5f;
				float visibleRadiusRate = 1.5f;
				Vector3 explosionImpulse = Vector3.zero;
				if( player != null )
				{
					explosionImpulse = player.GetComponent<Rigidbody>().velocity;
					explProc = player.transform.position;
					visibleRadiusRate = 4;
				}

				m_dyingAction.Stop();
				m_dyingAction.Clear();
				m_dyingAction.Add( EnemyExplosionAction( explProc, visibleRadiusRate, explosionImpulse)  );
				m_dyingAction.Add( m_deactivateRenderer );
				m_dyingAction.Execute();

				base.Die( player, attackID, dieCause );
			}
			else if( replaying )
			{
				m_currentState = eSwapperState.Dying;
				m_chargeAction.Stop();
				m_dyingAction.Stop();
				m_dyingAction.Clear();
				m_dyingAction.Add( m_deactivateRenderer  );
				m_dyingAction.Execute();
				base.Die( player, attackID, dieCause );
			}
			
		}

		public override void SetColor(Color color)
		{
			base.SetColor( color );

			if( !GeneratedGeometriesManager.geometryShadersAvailable )
			{
				m_myRenderer.material.color = color;
			}
			else
			{
				// This changes the shared material, so every renderer using it changes colour.
				m_myRenderer.sharedMaterial.color = color;
			}
			
		}

		public override void Remove() 
		{
			// The Off state stops a second Remove from pooling the instance twice.
			if( m_currentState != eSwapperState.Off )
			{
				base.Remove();
				InstancePoolManager<Swapper>.Get().AddInstanceToPool( this );
				m_currentState = eSwapperState.Off;
			}
		}

		public override void RegisterToPalleteChange()
		{
			// Only renderers that draw themselves are registered for palette updates.
			if( !GeneratedGeometriesManager.geometryShadersAvailable )
				EnemyManager.enemiesSwapperBunch.Add( m_myRenderer );
		}





	}
}
