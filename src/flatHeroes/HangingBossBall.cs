/*
 * A pooled physics ball that belongs to a HangingBoss. It spins, shrinks, and then vanishes. Init
 * builds the outer ring and a child inner disc once, and Reset restores sizes, physics and state
 * for each reuse. DoUpdate, driven from outside the class, runs a three-state machine. Init queues
 * an intro animation. Thrown spins the rigidbody and shrinks the ring and colliders once that
 * animation ends. Disappearing waits out an exit animation before Remove returns the ball to its
 * pool. Collisions shake the camera on hard hits and flip the spin direction off side walls.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
    public class HangingBossBall : Enemy 
    {
        public SphereCollider innerCollider;

		public Circle c_outterCircle;

        private Circle c_innerCircle;

		/// <summary>
		/// Outer radius of the ring and the collider radius while thrown. It starts at m_initSize
		/// and loses m_sizeDecreasing per second, so one second takes 0.05 off and a 60 fps frame
		/// takes about 0.0008.
		/// </summary>
		private float m_currentSize;
		private float m_initSize = 0.5f;
		private float m_innerCircleSize = 0.1f;
		private float m_circleSpacing = 0.05f;
		private float m_sizeDecreasing = 0.05f;
		private float m_rotationSpeed = 13.0f;

		private State m_state;
		/// <summary>
		/// A positive value gives a negative z angular velocity in DoUpdate, and a negative value
		/// gives a positive one.
		/// </summary>
		private float m_rotationDirection;

		private ActionList m_actionAnimation = new ActionList();

		private HangingBoss m_owner; 

		private Rigidbody m_rigidbody;
		private SphereCollider m_collider;
        
		private enum State
		{
            Init,
            Thrown,
            Disappearing
        };

        public override void Init()
        {
            m_overrideDefaultColor = Enemy.DefaultColor.Attack;
			m_defaultColor = Enemy.DefaultColor.Attack;

			c_outterCircle.numSegments = 32;
			c_outterCircle.inRadius = 0.0f;
			c_outterCircle.outRadius = m_initSize;
			c_outterCircle.space = 0.0f;
			c_outterCircle.Init();
            
            // Built here at runtime and parented to the ball, so the inner disc moves with it.
            // Reset checks it for null because Reset can run before this.
            c_innerCircle = Circle.GenerateGameObject();
			c_innerCircle.transform.parent = transform;
			c_innerCircle.transform.localPosition = Vector3.zero;
			c_innerCircle.inRadius = 0.0f;
            c_innerCircle.outRadius = m_innerCircleSize;
            c_innerCircle.space = 0.0f;
			c_innerCircle.Init();

			// Cached for DoUpdate, which drives spin, freezing and collider size through these
			// every frame.
			m_rigidbody = GetComponent<Rigidbody>();
			m_collider = GetComponent<SphereCollider>();

            base.Init();
        }
        
        public override void Reset()
        {
            base.Reset();
			m_currentSize = m_initSize;

            m_state = State.Init;
			c_outterCircle.transform.localScale = Vector3.one;
			// Makes the ring a band 0.1 thick, so at the initial 0.5 the inner radius is 0.4.
			// Thrown ends when the shrinking outer radius reaches this inner radius.
			c_outterCircle.inRadius = m_currentSize - 0.1f;
			c_outterCircle.outRadius = m_currentSize;
			// A full 2π gap, which the intro SpaceInterpolation animates back to 0.
			c_outterCircle.space = 2*Mathf.PI;
			c_outterCircle.Init();

            if (c_innerCircle != null)
            {
	            c_innerCircle.transform.localScale = Vector3.one;
	            c_innerCircle.inRadius = 0.0f;
	            c_innerCircle.outRadius = m_innerCircleSize;
	            c_innerCircle.space = 0.0f;
	            c_innerCircle.Init();

				// Undoes the kinematic freeze applied when the previous run started disappearing.
				m_rigidbody.isKinematic = false;
            }

            GetComponent<Renderer>().enabled = true;
			innerCollider.enabled = true;
			m_actionAnimation.Stop();

			// Undoes the trigger switch made on the way to Disappearing.
			GetComponent<Collider>().isTrigger = false;
			GetComponent<SphereCollider>().radius = m_initSize;
            color = StyleManager.currentPalette.attack;
        }

        protected override Action GetAppearSoundAction()
        {
            return Action.dummy;
        }

		/// <summary>
		/// Stores Utils.FloatToSign of initAngularDirection as the spin direction. The owner must
		/// be set before the Thrown state, because DoUpdate calls m_owner.IsDead() without a null
		/// check.
		/// </summary>
		public void SetOwner(HangingBoss owner, float initAngularDirection)
        {
            m_rotationDirection = Utils.FloatToSign(initAngularDirection);
            m_owner = owner;
        }

		void OnCollisionEnter(Collision collision)
        {
			if (m_hideAction.IsActive())
				return;

			float sqrRelativeVelocity = collision.relativeVelocity.sqrMagnitude;
			// Compares squared speed against 60, which is a relative speed of about 7.75. Shakes
			// only while the ball is bigger than 0.4, so once it has shrunk by 0.1 it stops
			// shaking. Shake values scale with squared speed: a squared speed of 100 gives 0.2, 10
			// and 0.03.
			if ( (m_currentSize > 0.4f) &&  (sqrRelativeVelocity > 6.0f * 10.0f)) 
            {
				new ShakeCameraAction(sqrRelativeVelocity*0.002f, sqrRelativeVelocity*0.1f, sqrRelativeVelocity*0.0003f).Execute();
                SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.DasherHitWall, gameObject);
			}

			if (collision.collider.CompareTag(Wall.wallTag))
			{
                // Walls more than 0.5 from the origin on x are treated as side walls. The spin
                // takes the sign of -x, so a ball at x = 3 gets -1.
                if (Mathf.Abs(collision.transform.position.x) > 0.5f)
                    m_rotationDirection = Utils.FloatToSign(-transform.position.x);
			}
		}
        
        public void DoUpdate()
        {
            BasicUpdate();

			if (m_hideAction.IsActive())
				return;

			switch(m_state)
			{
                // Runs once per use. It waits 0.4 s, then sweeps the ring gap closed and starts
                // the expansion after a further 0.5 s. It switches to Thrown immediately, and
                // Thrown idles until this animation finishes.
                case State.Init:
	                m_actionAnimation.Stop();
	                m_actionAnimation.Clear();

	                m_actionAnimation.Add(new WaitAction(0.4f));
	                ActionParallelList rotationAndShrink = new ActionParallelList();
	                // The gap sweep runs against the spin direction.
	                if (m_rotationDirection > 0.0f)
						rotationAndShrink.Add(new Circle.SpaceInterpolation(c_outterCircle, -2.0f*Mathf.PI, 0.0f, 0.5f, Ease.InSin));
                    else
						rotationAndShrink.Add(new Circle.SpaceInterpolation(c_outterCircle, 2.0f*Mathf.PI, 0.0f, 0.5f, Ease.InSin));

					rotationAndShrink.AddWithDelay(new Circle.ExpandCircleAction(c_outterCircle, c_outterCircle.inRadius, c_outterCircle.outRadius,  m_innerCircleSize + m_circleSpacing,  m_initSize, 0.2f, 1.0f, 0.0f, Ease.InQuad), 0.5f);
	                m_actionAnimation.Add(rotationAndShrink);
	                m_actionAnimation.Execute();

					// Raises the rigidbody's angular speed cap so the angular velocity set in
					// Thrown is not clamped below m_rotationSpeed.
					m_rigidbody.maxAngularVelocity = m_rotationSpeed;

                    m_state = State.Thrown;
				break;
                    
                case State.Thrown:
	                if (!m_actionAnimation.IsActive())
	                {
						// Re-set every frame, so collisions cannot slow the spin for longer than
						// one frame.
						m_rigidbody.angularVelocity = -Vector3.forward * m_rotationDirection * m_rotationSpeed;

						m_currentSize -= m_sizeDecreasing * Time.deltaTime;
						c_outterCircle.outRadius = m_currentSize;
						c_outterCircle.UpdateVertices();

						m_collider.radius = m_currentSize;
						// The inner collider tracks 80% of the current size, for example 0.4 when
						// the size is 0.5.
						innerCollider.radius = m_currentSize*0.8f;

						// Ends the throw either when the ring has collapsed or when the boss has
						// died. The ball is frozen and made a trigger, then plays the exit
						// animation on both circles.
						if (c_outterCircle.outRadius <= c_outterCircle.inRadius || m_owner.IsDead())
						{
							m_rigidbody.angularVelocity = Vector3.zero;
                            m_rigidbody.velocity = Vector3.zero;
							m_rigidbody.isKinematic = true;
							m_collider.isTrigger = true;

	                        ActionParallelList disappearingAction = new ActionParallelList();
							disappearingAction.Add(new Circle.ExpandCircleAction(c_innerCircle, 0.0f, c_innerCircle.outRadius, c_innerCircle.outRadius*2.0f, c_innerCircle.outRadius*2.0f, 0.3f, 1.15f, 0.3f, Ease.Explosion));
							disappearingAction.Add(new Circle.ExpandCircleAction(c_outterCircle, c_outterCircle.inRadius, c_outterCircle.outRadius, c_outterCircle.inRadius, c_outterCircle.inRadius, 0.3f, 1.15f, 0.3f, Ease.InOutSin));
							m_actionAnimation.Stop();
							m_actionAnimation.Clear();
							m_actionAnimation.Add(disappearingAction);
							m_actionAnimation.Execute();

	                        m_state = State.Disappearing;

							innerCollider.enabled = false;
						}
	                }
				break;

                case State.Disappearing:
	                if (!m_actionAnimation.IsActive())
	                {
	                    Remove();
	                }
				break;
			}
        }
        
        /// <summary>
        /// Empty override, so Die calls have no effect on this ball. Removal happens only through
        /// DoUpdate.
        /// </summary>
        public override void Die(PlayerStats player, int attackID, Enemy.DieCause dieCause)
        {

        }
        
        public override void SetColor(Color color)
        {
            base.SetColor(color);
			c_outterCircle.color = color;

            if (c_innerCircle != null)
            {
	            c_innerCircle.color = color;
            }
        }
        
        /// <summary>
        /// Hands the instance back to its pool after the base cleanup.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            InstancePoolManager<HangingBossBall>.Get().AddInstanceToPool(this);
        }
    }
}
