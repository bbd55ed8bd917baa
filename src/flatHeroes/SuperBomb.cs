/*
 * A pooled enemy that, when a player kills it, grows a large explosion that kills other enemies
 * and sub-enemies in its trigger and revives nearby players. Init builds the action sequences
 * once: explosion scaling, the dying squash, and the idle pulse. Reset restores the visuals each
 * time the object is reused. DoUpdate runs a three-state machine: Init starts the appear
 * animation, Idle repeats a pulse whose wait depends on the distance to the closest player, and
 * Exploding grows the sphere collider with the explosion interpolation. Kills happen in
 * OnTriggerEnter. When both the explosion and the dying animation have finished, the bomb removes
 * itself into the instance pool.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	public class SuperBomb : Enemy	
	{
		/// <summary>
		/// Init lasts one frame after Reset. Exploding covers both a real explosion and the shrink
		/// played when Die gets no player.
		/// </summary>
		private enum eState
		{
			Init,
			Idle,
			Exploding,
		}

		/// <summary>
		/// Static events shared by every bomb, dispatched from TriggerExplosion.
		/// </summary>
		public static lemon.Event onSuperBombExplode = new lemon.Event();
		/// <summary>
		/// Dispatched only when OnLevelLoad has set m_isOhNoAchievementLevel.
		/// </summary>
		public static lemon.Event onOhNoAchievement = new lemon.Event();
		public Circle c_circle;

		/// <summary>
		/// explosionSize is the end value of the collider-radius interpolation. Multiplied by
		/// localScale.x, it is also the explosion circle's final radius.
		/// </summary>
		private float explosionSize = 80;
		/// <summary>
		/// The circle expands over the full 2 seconds, but the collider interpolation uses half of
		/// it, so the kill radius reaches 80 after 1 second.
		/// </summary>
		private float explosionTime = 2f;
		/// <summary>
		/// With the default of 0.6, the pulse circle scales to 1.2 when dying and c_circle's outer
		/// radius squashes to 0.6.
		/// </summary>
		private float scaleDownOnExplode = 0.6f;
		private int m_numEnemiesKilled;
		private PlayerStats m_playerTriggerer;
		private SphereCollider c_sphereCollider;
		private FloatInterpolation m_explosionScaleInterpolation;
		private ActionList m_explodeAction;
		/// <summary>
		/// Inner radius of the explosion circle, sampled after each physics step. OnTriggerEnter
		/// only kills targets whose distance plus 5 exceeds it, so anything more than 5 units
		/// inside the ring's hollow edge is spared.
		/// </summary>
		private float m_inRadiusLastFrame;
		/// <summary>
		/// Set by FixedUpdate and cleared when DoUpdate takes the next inner-radius sample, so the
		/// radius is sampled once per physics step.
		/// </summary>
		private bool m_lastInRadiusUsed;

		private Circle m_explosionCircle;
		private Circle m_pulseCircle;

		private ActionParallelList m_pulseAction;
		private WaitAction m_waitPulseAction;
		private ActionList m_explosionAction;
		private ActionList m_dyingAnimation;
		private bool m_isOhNoAchievementLevel;

		/// <summary>
		/// Idle scale of the body. Init bakes it into the pulse actions, including the 1/0.2 = 5
		/// counter-scale of the pulse circle, so changing it after Init does not update them.
		/// </summary>
		public float m_circleScale = 0.2f;
		private float m_defaultScale = 1;
		private ActionParallelList m_appearAnimation = new ActionParallelList();

		private eState m_state;

		/// <summary>
		/// Set back to true on every spawn. When it is false, the end of the explosion only removes
		/// the bomb and skips base.Die.
		/// </summary>
		public bool countAsANormalEnemy = true;

		public int numEnemiesKilled	{ 	get { return m_numEnemiesKilled; } }

		public override void Init()
		{
			m_overrideDefaultColor = DefaultColor.Special;
			m_defaultColor = DefaultColor.Special;

			c_circle.numSegments = 6;
			// The body is rotated 30 degrees and has no hole, because inRadius is 0.
			c_circle.transform.Rotate( Vector3.forward * 30 );
			c_circle.inRadius = 0;
			c_circle.outRadius = m_defaultScale;
			c_circle.space = 0;
			c_circle.Init();

			c_sphereCollider = GetComponent(typeof(SphereCollider)) as SphereCollider;
			
			// The explosion circle is parented to the bomb's parent, not the bomb. That is why
			// TriggerExplosion multiplies its radius by localScale.x itself.
			m_explosionCircle = Object.Instantiate( Resources.Load("circle", typeof(Circle)), transform.position, Quaternion.identity  ) as Circle;
			m_explosionCircle.transform.position = transform.position;
			m_explosionCircle.transform.parent = transform.parent;
			// The explosion circle is given the bomb's own material.
			m_explosionCircle.GetComponent<Renderer>().material = GetComponent<Renderer>().material;
			m_explosionCircle.space = 0;
			m_explosionCircle.numSegments = 128;

			// Logo mode draws the explosion circle with 512 segments instead of 128.
			if( TestSettings.Get().logoMode == TestSettings.LogoMode.OnSuperBombExplodes )
			{
				m_explosionCircle.numSegments = 512;
			}

	
			m_explosionCircle.Init();

			// The pulse circle is a child of the bomb, so it follows it. It has the same segment
			// count as the body.
			m_pulseCircle = Object.Instantiate( Resources.Load("circle", typeof(Circle)), transform.position, Quaternion.identity  ) as Circle;
			m_pulseCircle.transform.position = transform.position;
			m_pulseCircle.transform.rotation = transform.rotation;
			m_pulseCircle.transform.parent = transform;
			m_pulseCircle.GetComponent<Renderer>().material.shader = lemon.ShaderUtils.transparentDiffuse;
			m_pulseCircle.space = 0;
			m_pulseCircle.numSegments = c_circle.numSegments;
			m_pulseCircle.Init();
	
		

			// The interpolation goes from 1 to 80 over 1 second. DoUpdate copies its value into
			// the collider radius.
			m_explosionScaleInterpolation = new FloatInterpolation(m_defaultScale, explosionSize, explosionTime * 0.5f, Ease.Explosion ); 

			// Dying animation
			float preExplosionDuration = 0.30f;		// from which the pulse will wait to end
			float percToSquash = 0.032f;
			// The pulse circle scales from its current size to 1.2 over 0.3 s.
			ScaleInterpolation ei = new ScaleInterpolation(m_pulseCircle.transform, scaleDownOnExplode * 2, preExplosionDuration, Ease.InBack); 
			ei.useCurrentValueAsStart = true;
			// The c_circle squash lasts 0.3 × 0.032 = 0.0096 s.
			Circle.ExpandCircleAction eci = new Circle.ExpandCircleAction( c_circle, 0, 0, 0, scaleDownOnExplode, preExplosionDuration*percToSquash,  0, 0, Ease.InQuad); 
			eci.useCurrentValueAsStart = true;

			ActionParallelList scalingProcess = new ActionParallelList();
			scalingProcess.Add( ei );
			// The squash is delayed 0.3 × 0.968 = 0.2904 s, so both scalings end together at 0.3
			// s.
			scalingProcess.AddWithDelay( eci, preExplosionDuration * (1 - percToSquash) );

			ActionParallelList deactivate = new ActionParallelList();
			deactivate.Add( new ActivateComponents( m_pulseCircle.gameObject, false) );
			deactivate.Add( new ActivateComponents( gameObject, false) );

			// Real time with overriding locked, so the 0.3 s timing is not changed by time
			// multipliers.
			ActionList dying = new ActionList();
			dying.timeMode = TimeMode.Real;
			dying.timeOptionsCanBeOverriden = false;

			dying.Add( scalingProcess );
			dying.Add( deactivate );

			// This real-time 0.3 s wait keeps the collider at radius 0 until the dying scaling
			// ends, so kills start only afterwards.
			WaitAction preExplosion = new WaitAction( preExplosionDuration );
			preExplosion.timeMode = TimeMode.Real;
			preExplosion.timeOptionsCanBeOverriden = false;

			m_explodeAction = new ActionList();
			m_explodeAction.Add( preExplosion );
			m_explodeAction.Add( m_explosionScaleInterpolation );
			
			ActionList prepareDyingScaleInterpolation = new ActionList();
			prepareDyingScaleInterpolation.Add( dying );
			prepareDyingScaleInterpolation.Add( m_explosionCircle.Expand(0, 0, 1,  0.003f, Ease.Linear) );
			
			// Left empty here. TriggerExplosion or Die fills it before running it.
			m_dyingAnimation = new ActionList();

			// Sets a min-time for this bomb, starts the dying sequence, waits 0.2 s (0.03 s in
			// logo mode), then finishes the min-time.
			m_explosionAction = new ActionList();
			m_explosionAction.Add( new SetMinTimeAction( this, 0.05f) );
			m_explosionAction.Add( new ExecuteAction( prepareDyingScaleInterpolation ) );

			if( TestSettings.Get().logoMode == TestSettings.LogoMode.OnSuperBombExplodes )
			{
				m_explosionAction.Add( new WaitAction( 0.030f) );
			}
			else
			{
				m_explosionAction.Add( new WaitAction( 0.20f) );
			}
			m_explosionAction.Add( new FinishMinTimeAction( this ) );


			float width = 0.4f;
			float pulseDuration = 1.5f;

			//PULSE
			
			m_waitPulseAction = new WaitAction( 2 );
			float pulseIncreaseTime = 0.1f;
			
			ActionList pulseCircleProcessEnemy = new ActionList();
			pulseCircleProcessEnemy.Add( new ScaleInterpolation( c_circle.transform, Vector3.one * m_circleScale, Vector3.one * m_circleScale*1.2f, pulseIncreaseTime, Ease.OutQuad ) );
			pulseCircleProcessEnemy.Add( new ScaleInterpolation( c_circle.transform, Vector3.one * m_circleScale*1.2f, Vector3.one * m_circleScale, 0.2f, Ease.InSin ) );

			ActionList pulseCircleStayDifferenceEnemy = new ActionList();
			pulseCircleStayDifferenceEnemy.Add( new ScaleInterpolation( c_circle.transform, Vector3.one * m_circleScale, Vector3.one * m_circleScale * 0.9f, 0.08f, Ease.OutQuad ) );
			pulseCircleStayDifferenceEnemy.Add( new ScaleInterpolation( c_circle.transform, Vector3.one * m_circleScale * 0.9f, Vector3.one * m_circleScale, 0.06f, Ease.InSin ) );

			m_pulseAction = new ActionParallelList();
			m_pulseAction.Add( new SetScaleAction( m_pulseCircle.transform, Vector3.one  * ( 1 / m_circleScale )) );
			m_pulseAction.Add( m_pulseCircle.Expand( 0, 0, width, width * 1.1f, pulseDuration, 1.3f, 0.3f, Ease.OutSin, Ease.OutQuartic) );
			// The pulse circle collapses after 1.5 × 0.6 = 0.9 s.
			m_pulseAction.AddWithDelay( new ScaleInterpolation( m_pulseCircle.transform, Vector3.one * ( 1 / m_circleScale ), Vector3.one * 0.001f, 0.2f, Ease.InQuad ), pulseDuration * 0.6f );
			m_pulseAction.AddWithDelay( pulseCircleProcessEnemy, 0.2f  );
			// The body dips to 0.9× scale at 1.5 × 0.67 = 1.005 s.
			m_pulseAction.AddWithDelay( pulseCircleStayDifferenceEnemy, pulseDuration  * 0.67f );
			m_pulseAction.Add( m_waitPulseAction );
			// Each Init call adds one more subscription to the level-load event.
			SaveLoadLevel.s_loadLevelEvent.Subscribe( new EventDelegate ( OnLevelLoad ) );

			base.Init();
		}

		public override void Reset()
		{
			m_numEnemiesKilled = 0;
			c_circle.inRadius = 0;
			c_circle.outRadius = m_defaultScale;
			c_circle.space = 0;
			c_circle.Init();
			
			// Starts tiny, so the Init state can grow it to m_circleScale with OutBack.
			c_circle.transform.localScale = Vector3.one * 0.01f;
			m_state = eState.Init ;


			if( c_sphereCollider != null )
			{
				c_sphereCollider.radius = m_defaultScale;
			}

			if( m_explosionScaleInterpolation != null )
			{
				m_explosionScaleInterpolation.Stop();
			}

			if( m_explosionCircle!= null )
			{
				m_explosionCircle.Expand().Stop();
				m_explosionCircle.inRadius = 0;
				m_explosionCircle.outRadius = 0;
			}

			if( m_pulseCircle != null )
			{
				m_pulseAction.Stop();
				m_pulseCircle.GetComponent<Renderer>().enabled = true;
				m_pulseCircle.inRadius = 0;
				m_pulseCircle.outRadius = 0;
			}

			if( m_dyingAnimation != null && m_dyingAnimation.IsActive() )
			{
				m_dyingAnimation.Stop();
				// An interrupted dying animation never reached FinishMinTimeAction, so the time
				// multiplier registered for this bomb is released here.
				lemon.TimeManager.Get().FinishMultiplier(this);
			}
		
			GetComponent<Renderer>().enabled = true;

			m_inRadiusLastFrame = 0;
			m_lastInRadiusUsed = false;

			color = StyleManager.currentPalette.special;
		}

		protected override Action GetAppearSoundAction()
		{
			return Action.dummy;
		}

		public override bool OnSpawn( float spawnedWithDelay )
		{
			countAsANormalEnemy = true;
			return base.OnSpawn(spawnedWithDelay);
		}

		public void DoUpdate()
		{
			BasicUpdate();

			// Nothing else runs while the hide action plays.
			if(m_hideAction.IsActive())
				return;

			switch (m_state)
			{
			case eState.Init:
				m_appearAnimation.Clear();
				m_appearAnimation.Add( new ScaleInterpolation( c_circle.transform, Vector3.one * 0.01f, Vector3.one * m_circleScale, 0.30f, Ease.OutBack ) );
				m_appearAnimation.Execute();
				m_gameManagersSet.soundEffectPlayer.PlaySound( SoundLibrary.EffectList.SuperBombAppear, gameObject );
				m_state = eState.Idle ;
				break;
			
			case eState.Idle:

				// A new pulse starts only after the previous one has fully ended.
				if( !m_pulseAction.isActive )
				{
					PlayerStats player = FindClosestPlayer();
					if( player != null )
					{
						m_waitPulseAction.Set( Vector3.Distance( transform.position, player.transform.position ) * 0.25f );
					}
					m_pulseAction.Execute();
					
				}
				break;

			case eState.Exploding:
				if( m_explodeAction.IsActive() )
				{
					if( m_explosionScaleInterpolation.isActive )
					{
						// Once the interpolation ends, the radius stays at 80 until
						// m_explodeAction ends. During the 0.3 s pre-wait it stays at the 0 set by
						// TriggerExplosion.
						c_sphereCollider.radius = m_explosionScaleInterpolation.val;
					}
					m_gameManagersSet.playerManager.RevivePlayersNearby( transform.position, c_sphereCollider.radius );

					if( m_lastInRadiusUsed )
					{
						m_inRadiusLastFrame = m_explosionCircle.inRadius;
						m_lastInRadiusUsed = false;
					}
				}
				else if( !m_dyingAnimation.IsActive() )
				{
					if( countAsANormalEnemy )
					{
						base.Die( null, -1, Enemy.DieCause.SelfDestroyed );
					}
					Remove();
				}
				break ;
			}
		}

		void FixedUpdate()
		{
			if( m_state == eState.Exploding && m_explodeAction.IsActive() )
			{
				this.transform.position += Vector3.forward * 0.001f;	// [ATTENTION]: For some reason, the trigger events (OnTriggerEnter, needed to know what dies) are only called when the overlapping is with a moving ( Rigidbody? ) object.
				// Marks that a physics step ran, so DoUpdate takes a fresh inner-radius sample.
				m_lastInRadiusUsed = true;
			}
		}
		
		void OnTriggerEnter( Collider collider )
		{
			// Requires a triggering player, so the no-player shrink path kills nothing.
			if( m_state == eState.Exploding && m_playerTriggerer != null )
			{
				if ( collider.CompareTag( Enemy.enemyTag ) )
				{
					Vector3 killedPosition = collider.transform.position;
					if( Vector3.Distance( killedPosition, transform.position ) + 5 > m_inRadiusLastFrame )
					{
						// Other SuperBombs are skipped, so one explosion does not chain into
						// another through this trigger.
						bool isSuperBomb = ( collider.GetComponent<Enemy>() as SuperBomb ) != null;
						Enemy targetEnemy = collider.GetComponent<Enemy>();
						if( targetEnemy != null && !isSuperBomb )
						{
							targetEnemy.Die( m_playerTriggerer, -1, Enemy.DieCause.SuperBomb );
							// The dead enemy is pushed outward from the bomb with an impulse of
							// length 1.05.
							targetEnemy.dieImpact = ( killedPosition - transform.position ).normalized * 1.05f;
							targetEnemy.dieImpactOrigin = transform.position;
							m_numEnemiesKilled ++;
						}
					}
				}
				else if( collider.CompareTag("SubEnemy") )
				{
					if( Vector3.Distance( collider.transform.position, transform.position ) + 5 > m_inRadiusLastFrame )
					{
						SubEnemy subEnemy = collider.GetComponent<SubEnemy>();
						if( subEnemy != null )
						{
							subEnemy.Die( m_playerTriggerer, Enemy.DieCause.SuperBomb );
							m_numEnemiesKilled ++;
						}
					}
				}
			}
		}

		public void TriggerExplosion( PlayerStats player )
		{
			// Assumes any replayable attached to a SuperBomb is a ReplayableSuperBomb.
			if (replayableEnemy != null)
			{
                ReplayableSuperBomb rsb = (replayableEnemy as ReplayableSuperBomb);
                rsb.RegisterExplosion();
			}

			m_state = eState.Exploding;
			m_playerTriggerer = player;
			c_sphereCollider.radius = 0;

			m_inRadiusLastFrame = 0;
			m_lastInRadiusUsed = false;
			if( player != null )
			{
				// Propel player
				Vector3 toCenter = transform.position - player.transform.position;
				// Adds 1 unit of velocity away from the bomb plus 2 units against gravity.
				player.GetComponent<Rigidbody>().velocity += -(toCenter.normalized * 1f) - Physics.gravity.normalized * 2;
			}

			m_explosionCircle.transform.position = transform.position + Vector3.forward * 0.04f;
			m_explosionCircle.outRadius = 0.12f;
			// The circle grows to 80 × localScale.x over the full explosionTime.
			m_explosionCircle.Expand( 0, 0.12f, explosionSize*transform.localScale.x , explosionSize*transform.localScale.x, explosionTime, 1, 0.003f, Ease.Explosion, Ease.Explosion );
			m_explodeAction.Execute();


			// m_dyingAnimation is refilled on every explosion, because Die's no-player path puts
			// different actions in it.
			m_dyingAnimation.Clear();
			m_dyingAnimation.Add( m_explosionAction );
			m_dyingAnimation.Execute();

			new EnemyManager.BlockSpawnersAction( m_enemyManager, 1 ).Execute();
			
			m_gameManagersSet.soundEffectPlayer.PlaySound( SoundLibrary.EffectList.SuperBombExplode, gameObject );

			onSuperBombExplode.Dispatch();

			if( m_isOhNoAchievementLevel )
			{
				onOhNoAchievement.Dispatch();
			}
		}

		/// <summary>
		/// Returns -1 when not exploding. GetAwesomeScore depends on this sentinel.
		/// </summary>
		private float GetCurrentExplosionRadius()
		{
			if( m_state != eState.Exploding ) return -1;
			return m_explosionScaleInterpolation.val;
		}

		public override float GetAwesomeScore()
		{
			float exploredRadio = GetCurrentExplosionRadius();
			// Scores only once the radius passes 5. For example, 3 kills give 10 + 150 = 160;
			// otherwise the score is 1.
			if( exploredRadio > 5 )
			{
				return 10 + 50 * numEnemiesKilled;
			}

			return 1;
		}
		
		public override void Die( PlayerStats player, int attackID, Enemy.DieCause dieCause )
		{
			// Ignores enemy-caused deaths, deaths while hiding, and repeat calls during an
			// explosion.
			if( dieCause == DieCause.Enemy ) return;

			if( m_hideAction.IsActive() ) return;
			
			if( m_state == eState.Exploding ) return;

			m_pulseAction.Stop();
			
			if( player != null )
			{
				TriggerExplosion( player );
			}
			else	// Invulnerable
			{
				m_playerTriggerer = null;
				m_state = eState.Exploding;

				m_dyingAnimation.Clear();
				m_dyingAnimation.Add( new Circle.ExpandCircleAction( c_circle, 0,  0.5f, 2.5f, 2.5f, 0.7f, 0.5f, 0.2f, Ease.InSin ) );
				m_dyingAnimation.Add( new ScaleInterpolation( m_pulseCircle.transform, Vector3.one * 0.001f, 0.2f, Ease.InOutSin ) );
				m_dyingAnimation.Execute();

			}
		}
		
		void OnLevelLoad( lemon.Event caller )
		{
			m_isOhNoAchievementLevel = false;

			SaveLoadLevel.LoadLevelInfo data = (SaveLoadLevel.LoadLevelInfo)caller.data;
			
			// The flag is true only in Dark coop mode on levels whose name contains the given
			// text.
			if( Game.coopWaves.mode == CoopWaves.Mode.Dark && data.levelName.Contains("SBpresentation") )
			{
				m_isOhNoAchievementLevel = true;
			}
			
			
		}

		public override void SetColor(Color color)
		{
			base.SetColor( color );

			c_circle.color = color;

			if( m_explosionCircle != null ) m_explosionCircle.color = color;
			// The pulse circle keeps the colour but uses a fixed alpha of 0.2.
			if( m_pulseCircle != null ) m_pulseCircle.color = new Color( color.r, color.g, color.b, 0.2f );
			
		}

		public override void Remove() 
		{
		
			base.Remove();
			// Returns the instance to the SuperBomb pool after the base removal.
			InstancePoolManager<SuperBomb>.Get().AddInstanceToPool( this );
		}
	}
}
