/*
 * A pooled bomb that falls under gravity, starts a countdown on its first collision, then explodes
 * with a growing damaging circle before returning to its pool. DoUpdate steps a state machine.
 * Init shows the trail and moves to Thrown. OnCollisionEnter in Thrown calls StartCountdown, and
 * when that animation ends, TriggerExplosion runs. Exploding matches the sphere collider to the
 * blast during the damage window. Disappearing waits for the animation and then removes the bomb.
 * While it is exploding, OnTriggerStay hits players and reports damage to a HangingBoss it
 * overlaps.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	public class HangingBossBomb : Enemy
	{
		public Circle c_circle;
		public TrailTail c_trailTail;

		private float m_size = 0.15f;
		/// <summary>
		/// Duration of the colour flicker during the countdown.
		/// </summary>
		private float m_countdownTime = 1.0f;

		private ActionList m_actionAnimation = new ActionList();

		private eState m_state;
		private Circle m_explosionCircle;
		private float m_explosionSize = 5.2f;
		/// <summary>
		/// The blast can damage only for the first 0.4 s of its 0.5 s expansion. A single
		/// WaitAction built in Init is reused for every explosion, and DoUpdate reads its isActive.
		/// </summary>
		private float m_damageTime = 0.4f;
		private Action m_damageWindow;
		private float m_explosionTime = 0.5f;
		/// <summary>
		/// The explosion moves the bomb onto the trigger layer, and Reset moves it back onto the
		/// regular layer.
		/// </summary>
		private int m_regularLayer;
		private int m_triggerLayer;

		private Rigidbody m_myRigidbody;
		private float m_accelerationToPlayer = 11.0f;
		private float m_maxSpeed = 10.0f;

		private enum eState
		{
			Init,
			Thrown,
			Countdown,
			Exploding,
			Disappearing
		};

		public override void Init ()
		{
			m_regularLayer = LayerMask.NameToLayer("Enemy");
			m_triggerLayer = LayerMask.NameToLayer("EnemyCollidesWithEnemies");

			c_circle.numSegments = 24;
			c_circle.inRadius = 0.0f;
			c_circle.outRadius = m_size;
			c_circle.space = 0.0f;
			c_circle.Init();
			
			// Loaded from the Resources asset "circle" and parented to the bomb, sharing the
			// bomb's material so colour changes match.
			m_explosionCircle = Instantiate(Resources.Load("circle", typeof(Circle)), transform.position, Quaternion.identity) as Circle;
			m_explosionCircle.name = "HangingBossBombExplosion";
			m_explosionCircle.transform.position = transform.position;
			m_explosionCircle.transform.parent = transform;
			m_explosionCircle.GetComponent<Renderer>().material = GetComponent<Renderer>().material;
			m_explosionCircle.space = 0.0f;
			m_explosionCircle.numSegments = 128;
			m_explosionCircle.Init();

			InitEnemyExplosion(0);

			m_damageWindow = new WaitAction(m_damageTime);
			
			base.Init();
		}
		
		public override void Reset()
		{
			base.Reset();
			
			m_state = eState.Init;

            c_circle.transform.localScale = Vector3.one;
			c_circle.inRadius = 0.0f;
			c_circle.outRadius = m_size;
			c_circle.space = 0.0f;
			c_circle.Init();

			GetComponent<Renderer>().enabled = true;

			gameObject.layer = m_regularLayer;
            GetComponent<Collider>().isTrigger = false;

			GetComponent<Collider>().enabled = true;

			// Fetched here rather than in Init, so Reset must run before DoUpdate or a collision
			// touches the rigidbody.
			m_myRigidbody = GetComponent<Rigidbody>();
			m_myRigidbody.useGravity = true;
			
            if (m_explosionCircle != null)
			{
				// Stops any leftover expansion from a previous use and collapses the blast to
				// nothing.
				m_explosionCircle.Expand().Stop();
				m_explosionCircle.inRadius = 0.0f;
				m_explosionCircle.outRadius = 0.0f;
			}

            c_trailTail.ClearTrail();
            c_trailTail.StopEmitting();
			c_trailTail.trailAnchorParent = transform.parent;
			GetComponent<SphereCollider>().radius = m_size;

            color = StyleManager.currentPalette.enemy;

            m_actionAnimation.Stop();
		}

        protected override Action GetAppearSoundAction()
        {
            return Action.dummy;
        }

		/// <summary>
		/// Clears the trail on spawn so no stale trail from the last pooled use shows.
		/// </summary>
		public override bool OnSpawn (float spawnedWithDelay)
		{
            c_trailTail.ClearTrail();
            c_trailTail.StopEmitting();
			return base.OnSpawn(spawnedWithDelay);
		}
		
		public void DoUpdate()
		{
			BasicUpdate();

			if (m_hideAction.IsActive())
				return;

			switch(m_state)
			{
				// Shows the trail after 0.1 s. Thrown has no case here, because the next step
				// comes from OnCollisionEnter.
				case eState.Init:
	                m_actionAnimation.Stop();
	                m_actionAnimation.Clear();
	                m_actionAnimation.Add(new DelayedAction(c_trailTail.ShowTrailTail(), 0.1f));
	                m_actionAnimation.Execute();
					
					m_state = eState.Thrown;
				break;

				case eState.Countdown:
					if (!m_actionAnimation.IsActive())
					{
						TriggerExplosion();
					}
				break;
			
				case eState.Exploding:
					if (!m_actionAnimation.IsActive())
					{
						m_state = eState.Disappearing;
					}
					else
					{
						// During the damage window the collider follows 95% of the blast's outer
						// radius, so 4.0 gives 3.8. Afterwards its radius is 0, so the blast stops
						// reaching anything.
						if (m_damageWindow.isActive)
						{
							GetComponent<SphereCollider>().radius = m_explosionCircle.outRadius*0.95f;
						}
						else
						{
							GetComponent<SphereCollider>().radius = 0.0f;
						}
					}
				break;
				
				case eState.Disappearing:
					if (!m_actionAnimation.IsActive())
					{
						Remove();
					}
				break;
			}
		}
		
		/// <summary>
		/// Runs on every physics step while something overlaps the trigger. The IsAlive check stops
		/// repeat hits on a dead player. A boss inside the blast gets DamagedBySelfBomb on every
		/// such step.
		/// </summary>
		void OnTriggerStay(Collider collider)
		{
			if (m_state == eState.Exploding)
			{
				if (collider.CompareTag(PlayerStats.playerTag))
				{
					PlayerStats player = collider.GetComponent(typeof(PlayerStats)) as PlayerStats;
					if (player.IsAlive())
					{
						player.Hit(PlayerStats.KillCause.Enemy);
						new PlayerChunkExplosionReaction(player, transform.position, 50.0f, m_explosionSize).Execute();
					}
				}
				else if (collider.CompareTag(Enemy.enemyTag))
				{
					HangingBoss boss = collider.GetComponent<HangingBoss>();
					if (boss != null)
					{
						boss.DamagedBySelfBomb(transform.position);
					}
				}
			}
		}
		
		/// <summary>
		/// Only the first collision while Thrown starts the countdown. Later collisions just damp
		/// the motion below.
		/// </summary>
		void OnCollisionEnter(Collision collision)
		{
			if (m_state == eState.Thrown)
			{
				StartCountdown();
			}

            // Drops horizontal motion and keeps a fifth of the vertical relative velocity, so a y
            // of 5 becomes 1, giving small bounces in place.
            m_myRigidbody.velocity = new Vector3(0.0f, collision.relativeVelocity.y * 0.2f, 0.0f);
		}

		/// <summary>
		/// Queues, in order, a 0.3 s trail hide, a flicker from enemy to attack colour over
		/// m_countdownTime, a circle shrink and a short wait. The launch sound plays at the start.
		/// DoUpdate's Countdown case explodes once the queue empties.
		/// </summary>
		void StartCountdown()
		{
			m_actionAnimation.Stop();
            m_actionAnimation.Clear();

            m_actionAnimation.Add(c_trailTail.GenerateHideTrailTail(0.3f));

			Color normalColor = StyleManager.currentPalette.enemy;
			Color attackColor = StyleManager.currentPalette.attack;
            m_actionAnimation.Add(new LemonObject.ColorInterpolationFlicker(this, normalColor, attackColor, m_countdownTime, 1.0f, 30.0f, Ease.InSin));

			m_actionAnimation.Add(new Circle.ExpandCircleAction(c_circle,  0.0f, c_circle.outRadius, 0.0f, 0.5f*m_size, 0.25f, 1.0f, 0.0f, Ease.InBack));
            m_actionAnimation.Add(new WaitAction(0.05f));
			SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.BeamerLaunch, gameObject);

            m_actionAnimation.Execute();

			m_state = eState.Countdown;
		}

		/// <summary>
		/// Turns the bomb into an invisible, gravity-free trigger on the trigger layer. It then
		/// runs the damage window, the blast expansion and the player chunk reaction in parallel.
		/// </summary>
		void TriggerExplosion()
		{
            transform.rotation = Quaternion.identity;
			gameObject.layer = m_triggerLayer;
            GetComponent<Collider>().isTrigger = true;
            GetComponent<Renderer>().enabled = false;
            m_myRigidbody.useGravity = false;
			SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.TargeterExplode, gameObject);
			new ShakeCameraAction(0.1f, 20.0f, 0.15f).Execute();

            ActionParallelList explode = new ActionParallelList();
            explode.Add(m_damageWindow);
			explode.Add(m_explosionCircle.Expand(m_explosionSize, m_explosionTime, 1.5f, 0.15f, Ease.Explosion));
            explode.Add(new PlayerChunkExplosionReaction(transform.position, 50.0f, m_explosionSize));
			m_actionAnimation.Stop();
            m_actionAnimation.Clear();
			m_actionAnimation.Add(explode);
			m_actionAnimation.Execute();

			m_state = eState.Exploding;

			// Zeroed so the blast stays where it went off.
			m_myRigidbody.velocity = Vector3.zero;
		}
		
		public override void Die(PlayerStats player, int attackID, Enemy.DieCause dieCause)
		{
			
		}
		
		/// <summary>
		/// Stops the bomb's own animation before hiding, so a running countdown or blast cannot
		/// finish and explode during the hide.
		/// </summary>
		protected override Action SetupHideAction()
		{
            ActionParallelList parallel = new ActionParallelList();
            parallel.Add(base.SetupHideAction());
            parallel.Add(c_trailTail.GenerateHideTrailTail(0.3f));

            ActionList hideAction = new ActionList();
            hideAction.Add(new StopAction(m_actionAnimation));
            hideAction.Add(parallel);

			return hideAction;
		}
		
		public override void SetColor(Color color)
		{
			base.SetColor(color);
			c_circle.color = color;
			c_trailTail.SetMaterialColor(color);

			if (m_explosionCircle != null)
			{
				m_explosionCircle.color = color;
			}
		}
		
		/// <summary>
		/// Stops any running animation after the base cleanup, then hands the instance back to its
		/// pool.
		/// </summary>
		public override void Remove()
		{
			base.Remove();
			m_actionAnimation.Stop();
			InstancePoolManager<HangingBossBomb>.Get().AddInstanceToPool(this);
		}
	}
}
