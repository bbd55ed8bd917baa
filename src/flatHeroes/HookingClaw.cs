/*
 * A pooled hook that latches onto a player with a spring joint, draws a rope to them, and lets go
 * when the player dies or attacks. Init adds a six-segment Circle and a child rope quad. Reset
 * removes any joint and collapses the rope. DoUpdate plays a fill animation on the first update,
 * then idles until OnTriggerEnter, still in Idle, attaches a SpringJoint to a living player. While
 * attached, each update stretches and aims the rope at the player. Release destroys the joint,
 * calls base Die and plays an expanding death animation before Remove pools the claw.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	public class HookingClaw : Enemy 
	{
		private Circle c_circle;
        private Quadrilateral m_ropeQuad;

		/// <summary>
		/// Radius of the claw circle. m_ropeThickness is the rope quad's x scale.
		/// </summary>
		private float m_defaultScale = 0.1f;
		private float m_ropeThickness = 0.02f;

        private PlayerStats m_connectedPlayer = null;

        private ActionParallelList m_appearAnimation = new ActionParallelList();
        private ActionParallelList m_dyingAnimation = new ActionParallelList();
		private eState m_state;
		private enum eState
		{
			Init,
			Idle,
			Attached,
			Dying
		};

        public override void Init()
        {
			c_circle = gameObject.AddComponent<Circle>();
			c_circle.numSegments = 6;
			c_circle.inRadius = 0.0f;
			c_circle.outRadius = m_defaultScale;
			c_circle.space = 0.0f;
			c_circle.Init();

            m_ropeQuad = Quadrilateral.GenerateGameObject();
            m_ropeQuad.name = "ropeQuad";
            m_ropeQuad.Init();
            m_ropeQuad.SetShapeSquare();
            m_ropeQuad.AddOffset(Vector3.up*0.5f);
            m_ropeQuad.transform.parent = transform;
            m_ropeQuad.transform.localPosition = Vector3.zero;
            // A y scale of zero keeps the rope invisible until a player is attached.
            m_ropeQuad.transform.localScale = new Vector3(m_ropeThickness, 0.0f, 1.0f);

            base.Init();
        }
        
        public override void Reset()
        {
			m_state = eState.Init;

            // Removes a joint left from the claw's previous use.
            ResetJoint();

            if (c_circle != null)
            {
                c_circle.inRadius = 0.0f;
                c_circle.outRadius = m_defaultScale;
                c_circle.space = 2*Mathf.PI;
                c_circle.Init();
            }

            if (m_ropeQuad != null)
            {
                m_ropeQuad.transform.localScale = new Vector3(m_ropeThickness, 0.0f, 1.0f);
            }

            GetComponent<Renderer>().enabled = true;
			color = StyleManager.currentPalette.special;
        }

        protected override Action GetAppearSoundAction()
        {
            return Action.dummy;
        }
        
        public void DoUpdate()
        {
            BasicUpdate();

			if (m_hideAction.IsActive())
				return;

			switch(m_state)
			{
				case eState.Init:
					// Waits until Init has created the circle before starting the fill animation.
					if (c_circle != null)
					{
						m_appearAnimation.Clear();
						m_appearAnimation.Add(c_circle.AutoFill(0.3f));
						m_appearAnimation.Execute();

						m_state = eState.Idle;
					}
	            break;
                    
				case eState.Idle:
	            break;

				case eState.Attached:
                    // The rope's y scale is the distance to the player, so a player 3 units away
                    // gives a scale of 3. LookRotation with forward on z turns the rope's up axis
                    // toward the player.
                    Vector3 diff = m_connectedPlayer.transform.position - transform.position;
                    Vector3 diffDirecton = diff.normalized;

                    m_ropeQuad.transform.localScale = new Vector3(m_ropeThickness, diff.magnitude, 1.0f);
                    m_ropeQuad.transform.localRotation = Quaternion.LookRotation(Vector3.forward, diffDirecton);

	                // Lets go when the player dies or starts attacking. A living player gets a
	                // push of 3 units per second along their velocity once the component along the
	                // rope is removed, but only while that remainder is under 10.
	                if (!m_connectedPlayer.IsAlive() || m_connectedPlayer.c_attackCircle.IsAttacking())
	                {
                        if (m_connectedPlayer.IsAlive())
                        {
	                        Rigidbody playerBody = m_connectedPlayer.GetComponent<Rigidbody>();
	                        Vector3 reducedVelocity = MathUtils.RemoveAxisFromVector(playerBody.velocity, diffDirecton);
							float speedLimit = 10.0f;
							if (reducedVelocity.sqrMagnitude < speedLimit*speedLimit)
							{
								playerBody.AddForce(reducedVelocity.normalized*3.0f, ForceMode.VelocityChange);
							}
                        }

	                    ResetJoint();

                        // Calls base Die directly, because this class's own Die override is empty.
                        base.Die(m_connectedPlayer, -1, DieCause.Unknown);
                        m_dyingAnimation.Clear();
                        m_dyingAnimation.Add(c_circle.Expand(0.0f, m_defaultScale, m_defaultScale*1.5f, m_defaultScale*1.5f, 0.7f, 0.5f, 0.2f, Ease.InSin));
                        m_dyingAnimation.Execute();
                        m_state = eState.Dying;
	                }
                break;
					
				case eState.Dying:
	                if (!m_dyingAnimation.IsActive())
	                {
	                    Remove();
	                }
				break;
			}
        }
        
		void OnTriggerEnter(Collider collider)
        {
			// Only an idle claw can hook, so one claw holds at most one player at a time.
			if ((m_state == eState.Idle) && (collider.CompareTag(PlayerStats.playerTag)) )
			{
				PlayerStats player = collider.GetComponent<PlayerStats>();
				if (player.IsAlive())
				{
					SpringJoint joint = gameObject.AddComponent<SpringJoint>();

					joint.anchor = Vector3.zero;
					joint.axis = Vector3.forward;
					joint.autoConfigureConnectedAnchor = false;
					joint.connectedAnchor = Vector3.zero;
					// With a max distance of 1, the spring pulls the player back only when they
					// move more than 1 unit from the claw.
					joint.spring = 300.0f;
					joint.damper = 10.0f;
					joint.minDistance = 0.0f;
					joint.maxDistance = 1.0f;
					joint.connectedBody = player.GetComponent<Rigidbody>();

					m_connectedPlayer = player;
					m_state = eState.Attached;

					float hookingFactor = 1.3f;
					if (m_connectedPlayer.c_playerMovement.GetDashProgress() > 0.0f)
						hookingFactor *= 0.8f;

	                m_connectedPlayer.c_playerMovement.StopDashing();
	                Rigidbody playerBody = m_connectedPlayer.GetComponent<Rigidbody>();
	                Vector3 connectingVector = m_connectedPlayer.transform.position - transform.position;
	                connectingVector.Normalize();
	                // Adds 1.2 times the velocity left after removing the part along the rope, if
	                // that remainder is under 8. A sideways speed of 5 gains 6, making 11, which
	                // swings the player around the claw.
	                Vector3 reducedVelocity = MathUtils.RemoveAxisFromVector(playerBody.velocity, connectingVector);
					float speedLimit = 8.0f;
	                if (reducedVelocity.sqrMagnitude < speedLimit*speedLimit)
	                {
						playerBody.AddForce(reducedVelocity*1.2f, ForceMode.VelocityChange);
	                }
				}
			}
        }
        
        /// <summary>
        /// Removes one joint found on the claw, if any, and forgets the player. Destroy takes
        /// effect at the end of the frame.
        /// </summary>
        private void ResetJoint()
        {
            Joint joint = gameObject.GetComponent<Joint>();
            if (joint != null)
            {
                Destroy(joint);
            }
            m_connectedPlayer = null;

        }

        /// <summary>
        /// Empty override, so attacks routed through Die do nothing. The claw is released only from
        /// DoUpdate.
        /// </summary>
        public override void Die(PlayerStats player, int attackID, Enemy.DieCause dieCause)
        {

        }
        
        public override void SetColor(Color color)
        {
            base.SetColor(color);
			if (c_circle != null)
			{
				c_circle.color = color;
			}

            if (m_ropeQuad != null)
            {
                m_ropeQuad.color = color;
            }
        }
        
        public override void Remove()
        {
            base.Remove();
            InstancePoolManager<HookingClaw>.Get().AddInstanceToPool(this);
        }
	}
}
