/*
 * Runs the volleyball as a small state machine. Awake builds a hexagon mesh, a triangle explosion
 * and a short slow-motion sequence. Update tints the ball by its speed and, while exploding,
 * returns it to Normal once the explosion action stops. SetState turns physics, rendering and
 * collision on or off for each state, and entering Normal puts the ball back at the origin.
 * Collisions keep a minimum speed, HitHard launches the ball away from a player with slow motion,
 * and ExplodeAndReset starts the goal explosion that leads back to Normal.
 */
using UnityEngine;
using lemon;
using System.Linq;

namespace flatHeroes
{
	public class VolleyBall : LemonObject 
	{
		public enum State
		{
			Off,
			Normal,
			Exploding,
			Count
		}

		[SerializeField]private float m_defaultScale = 0.5f;
		[SerializeField]private float m_minSpeedOnPlayerCollision = 4;
		[SerializeField]private float m_minSpeedOnCollision = 3;
		[SerializeField]private float m_playerStickMultiplier = 0.4f;
		[SerializeField]private float m_speedForLastColor = 30;

		private Circle c_circle;

		private ActionList m_slowMoAction;
		private MultiplyTimeAction m_multiplyTimeAction;

		private TriangleSplitter m_explosionTriangles;
		private ActionList m_explosionAction;
		private ChunksExplodeOriginAction m_chunksExplodeAction;

		private int m_lastAttackId = -1;
		/// <summary>
		/// Starts as Normal, so a first SetState(State.Normal) returns early without re-centering
		/// the ball.
		/// </summary>
		private State m_currentState = State.Normal;
		private int m_platformLayer;
		private int m_goalsLayer;

		public TrailTail c_trailTail;

		Color[] m_speedColors;

		Action m_currentStatusAciton;

		protected override void Awake()
		{
			base.Awake();
			transform.localScale = Vector3.one * m_defaultScale;

			c_circle = gameObject.AddComponent<Circle>();

			InitCircle();
			InitExplosionTris();

			// Slow motion scales this object's time by the multiplier that HitHard writes, waits
			// 0.05, then ends the time multiplier.
			m_multiplyTimeAction = new MultiplyTimeAction(this, 0.1f);
			m_slowMoAction = new ActionList();
			m_slowMoAction.Add(m_multiplyTimeAction);
			m_slowMoAction.Add(new WaitAction(0.05f));
			m_slowMoAction.Add(new FinishTimeMultiplierAction(this));

			// Stored as bit masks, not layer indices, so HitHard can OR them into one raycast
			// mask.
			m_platformLayer = 1 << LayerMask.NameToLayer("PlatformLayer");
			m_goalsLayer = 1 << LayerMask.NameToLayer("Goals");
		}

		void Start()
		{
			c_trailTail.SetMaterial(GetComponent<Renderer>().material);

            // Index 0 is the special color, index 2 the attack color, and index 1 lies twenty
            // percent of the way from 0 to 2. SetState recomputes them on entering Normal.
            m_speedColors = new Color[3];
            m_speedColors[0] = StyleManager.Get().GetSpecialColor();
            m_speedColors[2] = StyleManager.Get().GetAttackColor(-1);
            m_speedColors[1] = Color.Lerp(m_speedColors[0], m_speedColors[2], 0.2f);
		}

		void InitExplosionTris()
		{
			m_explosionTriangles = gameObject.AddComponent<TriangleSplitter>();
			m_explosionTriangles.Init(gameObject, 0, 2);

			m_explosionTriangles.parent.transform.parent = transform;

			m_chunksExplodeAction = new ChunksExplodeOriginAction(m_explosionTriangles, Vector3.zero, 0);

			ActionParallelList parallelList = new ActionParallelList();
			parallelList.Add(m_explosionTriangles.GenerateScaleInterpolation(new Vector3(0.1f, 0.1f, 1), 0, 0, 0.5f, 0.6f, Ease.InCubic));
			parallelList.Add(m_chunksExplodeAction);
			parallelList.Add(c_trailTail.GenerateHideTrailTail(0.3f));

			m_explosionAction = new ActionList();
			// The chunks are shown, then scaled, burst and the trail hidden together, and finally
			// deactivated. They stay inactive until this sequence runs.
			m_explosionAction.Add(new ActivateGameObject(m_explosionTriangles.parent, true));
			m_explosionAction.Add(parallelList);
			m_explosionAction.Add(new ActivateGameObject(m_explosionTriangles.parent, false));
			m_explosionTriangles.parent.SetActive(false);
		}

		void InitCircle()
		{
			c_circle.numSegments = 6;
			c_circle.outRadius = 0.5f;
			c_circle.inRadius = 0;
			c_circle.Init();
		}

		void Update()
		{
			switch(m_currentState)
			{
				case State.Normal:
					// The trail direction is only updated above 0.1 speed, because normalizing a
					// near-zero velocity gives an unreliable direction.
					if(GetComponent<Rigidbody>().velocity.magnitude > 0.1f)
					{
						c_trailTail.trailDirection = GetComponent<Rigidbody>().velocity.normalized;
					}
					GetComponent<Renderer>().material.color = GetCurrentColor();
				break;

				case State.Exploding:
					// Here m_currentStatusAciton holds the explosion sequence set by SetState.
					// When it is no longer active, the ball resets.
					if(!m_currentStatusAciton.isActive )
					{
						SetState(State.Normal);
					}
				break;
			}
		}

		public void SetState(State newState)
		{
			// Setting the current state again does nothing. The stored status action is cleared
			// before the new state picks its own.
			if(m_currentState == newState)
			{
				return;
			}

			m_currentState = newState;
			m_currentStatusAciton = null;

			switch(m_currentState)
			{
				case State.Off:
					c_trailTail.GenerateHideTrailTail(0).Execute();
					GetComponent<Rigidbody>().isKinematic = true;
					GetComponent<Renderer>().enabled = false;
					GetComponent<Collider>().enabled = false;
					m_currentStatusAciton = Hide();
				break;

				case State.Normal:
                    m_speedColors[0] = StyleManager.Get().GetSpecialColor();
                    m_speedColors[2] = StyleManager.Get().GetAttackColor(-1);
                    m_speedColors[1] = Color.Lerp(m_speedColors[0], m_speedColors[2], 0.2f);

					c_trailTail.ShowTrailTail().Execute();
					GetComponent<Rigidbody>().isKinematic = false;
					GetComponent<Renderer>().enabled = true;
					GetComponent<Collider>().enabled = true;
					// Entering Normal also rebuilds the split triangles and puts the ball at the
					// origin, at rest.
					m_explosionTriangles.Reconstruct();
					m_explosionTriangles.parent.SetActive(false);
					transform.position = Vector3.zero;
					transform.rotation = Quaternion.identity;
					GetComponent<Rigidbody>().velocity = Vector3.zero;
				break;

				case State.Exploding:
					GetComponent<Rigidbody>().isKinematic = true;
					GetComponent<Renderer>().enabled = false;
					GetComponent<Collider>().enabled = false;
					m_currentStatusAciton = m_explosionAction;
				break;
			}

			if(m_currentStatusAciton != null)
			{
				m_currentStatusAciton.Execute();
			}
		}

		Color GetCurrentColor()
		{
			// E.g. speed 15 with m_speedForLastColor 30 gives 0.5 × 3 = 1.5, so index 1 and t 0.5:
			// halfway from color 1 to color 2. Speed 0 gives color 0.
			float multiplier = GetComponent<Rigidbody>().velocity.magnitude / m_speedForLastColor;
			float interpMultiplier = multiplier * m_speedColors.Length;
			int index = Mathf.FloorToInt(interpMultiplier);
			float t = interpMultiplier - index;

			Color interpolatedColor = m_speedColors[0];

			// Speeds at or above two thirds of m_speedForLastColor (20 by default) show the last
			// color.
			if(index >= m_speedColors.Length - 1)
			{
				interpolatedColor = m_speedColors[m_speedColors.Length - 1];
			}
			else
			{
				interpolatedColor = Color.Lerp(m_speedColors[index], m_speedColors[index + 1], t);
			}

			return interpolatedColor;
		}

		void FixedUpdate()
		{
			// Only a Normal ball gets the reduced gravity.
			if(m_currentState != State.Normal)
			{
				return;
			}

			//This counteracts part of the gravity to make the ball fall slower
			GetComponent<Rigidbody>().velocity -= Physics.gravity*0.2f*Time.deltaTime;
		} 

		void OnCollisionEnter(Collision collision)
		{
			if(m_currentState != State.Normal)
			{
				return;
			}

			if(collision.collider.CompareTag(PlayerStats.playerTag))
			{			
				// Subtracting gravity adds a push opposite to it, upward when gravity points down.
				// Half the impact speed is added along this direction.
				Vector3 unwantedForce = (transform.position - collision.collider.transform.position).normalized - Physics.gravity;
				GetComponent<Rigidbody>().velocity += collision.relativeVelocity.magnitude * unwantedForce.normalized * 0.5f;
				// The speed is then raised to at least m_minSpeedOnPlayerCollision with its
				// direction kept. A zero velocity stays zero, because normalizing it gives zero.
				if(GetComponent<Rigidbody>().velocity.sqrMagnitude < m_minSpeedOnPlayerCollision * m_minSpeedOnPlayerCollision)
				{
					GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity.normalized * m_minSpeedOnPlayerCollision;
				}
			}
			else if(GetComponent<Rigidbody>().velocity.sqrMagnitude < m_minSpeedOnCollision*m_minSpeedOnCollision)
			{
				// Any other contact only enforces the lower minimum speed.
				GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity.normalized * m_minSpeedOnCollision;
			}
		}

		public void ExplodeAndReset(Vector3 goalDir)
		{
			float shakeTime = 0.2f;
			// E.g. speed 10 gives a shake magnitude of 0.12.
			float shakeMagnitude = GetComponent<Rigidbody>().velocity.magnitude* 0.01f + 0.02f;

			CameraManager.Get().ShakePostion2D(shakeTime, 10, shakeMagnitude);
			// The chunks burst from a point shifted along x by goalDir.x, with a strength equal to
			// the ball's speed.
			m_chunksExplodeAction.Set(transform.position + Vector3.right * goalDir.x, GetComponent<Rigidbody>().velocity.magnitude);
			SetState(State.Exploding);
		}

		public void HitHard(PlayerStats player, int attackId,float hitForce)
		{
			PlayerMovement playerMovement = player.c_playerMovement;
			
			Vector2 playerMoveDir = playerMovement.GetMovementDirection();
			
			Vector3 reboundDir = (transform.position - player.transform.position).normalized;
			// The player's movement adds a 0.4-weighted steer. The sum is not renormalized, so the
			// launch speed can differ from hitForce.
			reboundDir += new Vector3(playerMoveDir.x, playerMoveDir.y)*m_playerStickMultiplier;
			
			
			// "m_lastAttackId != attackId" will allow to stack balls without worrying for speed
			// "GetComponent<Rigidbody>().velocity.magnitude<hitForce" will allow to prevent balls from slowdow
			if(m_lastAttackId != attackId || GetComponent<Rigidbody>().velocity.magnitude<hitForce)
			{
				GetComponent<Rigidbody>().velocity = reboundDir*hitForce;
			}
			
			// hitForce 10 gives 0.5, any hitForce up to 5 gives 1 (no slowdown), and a goal ahead
			// halves the value, e.g. to 0.25.
			float slowMoMultiplier = Mathf.Min(1, 5/hitForce);

			RaycastHit hit;

			// The ray follows the new velocity and takes the first platform or goal it meets.
			if(Physics.Raycast(transform.position, GetComponent<Rigidbody>().velocity, out hit, Mathf.Infinity, m_platformLayer|m_goalsLayer))
			{
				if(hit.collider.gameObject.CompareTag("Goal"))
				{
					slowMoMultiplier *= 0.5f;
				}
			}

			// The multiplier is written even while the sequence is running; only a new start is
			// skipped then.
			m_multiplyTimeAction.multiplier = slowMoMultiplier;

			if(!m_slowMoAction.isActive)
			{
				// Hits above 15 (half the default m_speedForLastColor) also shake the camera.
				if(hitForce > m_speedForLastColor * 0.5f)
				{
					CameraManager.Get().ShakePostion2D(0.1f, 10, 0.1f);
				}
				m_slowMoAction.Execute();
			}

			// A repeated hit from the same attack then only replaces the velocity when the ball is
			// slower than hitForce.
			m_lastAttackId = attackId;
		}
	}


}
