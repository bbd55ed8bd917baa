/*
 * Runs an enemy built from a 4×4 grid of MinigunSubSquare children that grows in, spreads its
 * squares apart, then launches them at the nearest player. Init builds the grid and the reusable
 * appear and detach actions. The externally called DoUpdate ticks every square each frame and
 * moves the enemy from Off through Appearing to Chasing. While chasing, the enemy moves one shared
 * target point toward the player and hands it to every square, and each square steers at it on its
 * own. Once every square reports HasFinished, the enemy dies and goes back to the
 * InstancePoolManager pool.
 */
using System.Collections.Generic;
using UnityEngine;
using lemon;


namespace flatHeroes
{
    	public class MinigunSquared : Enemy
    	{
        	public MinigunSubSquare minigunSubSquarePrefab;

        	// --------------------------------------

        	private int							m_numSquaresPerSide = 4;
        	private float 						m_squareSize = 0.1f;
        	/// <summary>
        	/// Per-second increase of m_targetPosMoveSpeed once the wait is over; with 60, the
        	/// shared target moves at 6 units/s after 0.1 s of movement.
        	/// </summary>
        	private float 						m_targetPosMoveAcceleration = 60;
        	private float 						m_followPlayerSpeed = 5f;	// the higher, the faster
        	private float 						m_waitTimeBeforeMoving = 0.2f;
		/// <summary>
		/// Scales the per-square launch delay in StartChasing; with 0.05 the delays fall between 0
		/// and 0.2 s.
		/// </summary>
		private float m_subSquaresDelayFactor = 0.05f;

		private MinigunSubSquare[] 	m_squares;
		/// <summary>
		/// Equals m_squares.Length (16); GetSubSquaresToRender reports it as the count.
		/// </summary>
		private int 				m_numSquaresToRender;

		/// <summary>
		/// Added to the launch target in StartChasing; ProcessChasing then pulls the target toward
		/// the bare player position, so this lift fades over time.
		/// </summary>
		private Vector3 				m_targetPosOffset = Vector3.up * 0.2f;


		// --------------------------------------

		private PlayerStats 		m_currentTarget;
		private Vector3 			m_targetPos;
		private Vector3				m_finalTargetPos;
		private float 				m_timeChasing;

		private float 				m_targetPosMoveSpeed;

		/// <summary>
		/// Main sequence: the appear list, then the detach list, run one after the other.
		/// </summary>
		private ActionList 			m_actionAnimation = new ActionList();
		private Action 				m_scaleUpAction;
		private ActionParallelList	m_appearList;

		private ActionParallelList	m_subSquaresDetach;

		//--------------------------------------

		private enum State { Appearing, // entering
					Chasing,
					Off
		}

		private State 		m_state;

	        public int wallLayer;
	        public int platformLayer;
	        public int playerLayer;
	        public int enemyCollidesWithEnemiesLayer;

        	public override void Init() 
        	{
            		// Stored as bit masks (1 shifted by the layer index), not layer numbers,
            		// because MinigunSubSquare ORs them into a raycast mask.
            		wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
            		platformLayer = 1 << LayerMask.NameToLayer("PlatformLayer");
            		playerLayer = 1 << LayerMask.NameToLayer("Player");
            		// Shift binds tighter than |, so this mask holds both enemy layers.
            		enemyCollidesWithEnemiesLayer = 1 << LayerMask.NameToLayer("EnemyCollidesWithEnemies") | (1 << LayerMask.NameToLayer("Enemy"));

            		// The grid is built at full scale so the offsets and sizes below are not
            		// shrunk; the object is scaled down afterwards.
            		transform.localScale = Vector3.one;

			m_squares = new MinigunSubSquare[m_numSquaresPerSide*m_numSquaresPerSide];
			m_numSquaresToRender = m_squares.Length;
			
			for (int i=0; i<m_numSquaresPerSide; i++)
			{
				for (int j=0; j<m_numSquaresPerSide; j++)
				{
					int index = j+i*m_numSquaresPerSide;
					// Centres the grid on the object: with 4 per side and size 0.1, an i or j of
					// 0..3 gives offsets -0.15, -0.05, 0.05 and 0.15.
					Vector3 localOffset = new Vector3 (-(m_numSquaresPerSide-1)*0.5f+i, -(m_numSquaresPerSide-1)*0.5f+j, 0)*m_squareSize;
					MinigunSubSquare newSubSquare = Object.Instantiate (minigunSubSquarePrefab, transform.position+localOffset, transform.rotation, transform);
					newSubSquare.transform.localScale = Vector3.one*m_squareSize;
					// The second argument is the column i (0..3), not the array index, so four
					// squares share each value.
					newSubSquare.Init (this, i);
					m_squares[index] = newSubSquare;
				}
			}

			// Starts tiny so the scale-up action can grow the enemy from 0.01 to 1 over 0.5 s.
			transform.localScale = Vector3.one*0.01f;
			m_scaleUpAction = new ScaleInterpolation (transform, Vector3.one*0.01f, Vector3.one, 0.5f, Ease.InOutBackLight);
		
			m_appearList = new ActionParallelList ();
			m_appearList.Add (GetAnticipationAction ());
			// The scale-up waits 0.4 s while the anticipation action runs in parallel.
			m_appearList.AddWithDelay (m_scaleUpAction, 0.4f);

			//----------------

			m_subSquaresDetach = new ActionParallelList ();
			for (int i=0; i<m_numSquaresPerSide; i++)
			{
				for (int j=0; j<m_numSquaresPerSide; j++)
				{
					int index = j+i*m_numSquaresPerSide;
					Vector3 localFrom = new Vector3 (-(m_numSquaresPerSide-1)*0.5f+i, -(m_numSquaresPerSide-1)*0.5f+j, 0)*m_squareSize;
					// Each square slides outward to 1.3 times its grid offset over 0.3 s, e.g. a
					// corner from (-0.15,-0.15) to (-0.195,-0.195).
					Vector3 localTo = new Vector3 (-(m_numSquaresPerSide-1)*0.5f+i, -(m_numSquaresPerSide-1)*0.5f+j, 0)*m_squareSize*1.3f;

					m_subSquaresDetach.Add(new PositionInterpolation(m_squares[index].transform,
							localFrom, localTo, 0.3f, Ease.OutQuad));
				}
			}



			base.Init ();
        	}



        	public override void Reset()
        	{
			base.Reset();
			m_actionAnimation.Stop ();

			// Skips the squares when Init has not yet built the array.
			if (m_squares != null)
			{
				for (int i=0; i<m_squares.Length; i++)
				{
					m_squares[i].Reset();
				}
			}

			transform.localScale = Vector3.one*0.01f;
			// Off makes the next DoUpdate restart the appear sequence; Die ignores calls in this
			// state.
			m_state = State.Off;
        	}
		
		protected override Action GetAppearSoundAction()
		{
			return new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.MinigunAppear, gameObject);
		}
		
		public void DoUpdate()
		{
			if (!initialized)
			{
				return;
			}
				
			BasicUpdate();
			
			// Squares are ticked before the hide/frozen check, so they keep moving and exploding
			// even while the enemy itself is hidden or frozen.
			bool isReplaying = replayableEnemy != null && replayableEnemy.IsReplaying();
			for (int i=0; i<m_squares.Length; i++)
			{
				m_squares[i].DoUpdate (isReplaying);
			}
			
			if (m_hideAction.IsActive() || m_fronzen)
			{
				return;
			}
			
			switch (m_state)
			{
				case State.Off:
				{
					// Rebuilds the main sequence each time the enemy leaves Off, reusing the same
					// appear and detach actions.
					m_actionAnimation.Stop();
					m_actionAnimation.Clear();
					m_actionAnimation.Add(m_appearList);
					m_actionAnimation.Add(m_subSquaresDetach);
					m_actionAnimation.Execute ();

					m_state = State.Appearing;
					m_gameManagersSet.soundEffectPlayer.PlaySound (SoundLibrary.EffectList.MinigunAppear, gameObject);
					
				}	break;

				case State.Appearing:
				{
					// Chasing starts only after both the appear and the detach lists have
					// finished.
					if (!m_actionAnimation.isActive)
						StartChasing();
				}	break;

				case State.Chasing:
				{
					ProcessChasing();
				}	break;
			}		
		}


       		/// <summary>
       		/// Switches to Chasing and launches the squares, with the shared target starting at the
       		/// enemy's own position and zero speed. During replay each square gets the enemy's
       		/// position and no delay. With no player found, the squares are not told to start, and
       		/// the final target is just the offset above the enemy.
       		/// </summary>
       		private void StartChasing()
        	{
			m_state = State.Chasing;
			m_targetPosMoveSpeed = 0;
			m_timeChasing = 0;
			m_currentTarget = FindClosestPlayer();
			m_targetPos = transform.position;
			m_finalTargetPos = transform.position;

			if (replayableEnemy != null && replayableEnemy.IsReplaying())
			{
				for (int i=0; i<m_squares.Length; i++)
				{
					m_squares[i].StartChasing (transform.position, 0);
				}	
			}
			else
			{
				if (m_currentTarget != null)
				{
					for (int i=0; i<m_squares.Length; i++)
					{
						// Delay is (dot + 1)² × 0.05: a square pointing at the player waits 0.2 s,
						// one pointing away waits 0, one at 90° waits 0.05 s, and one at 45° waits
						// about 0.146 s.
						float distanceFactor = Vector3.Dot (m_squares[i].transform.localPosition.normalized, 
											(m_currentTarget.transform.position - transform.position).normalized) + 1; 
						m_squares[i].StartChasing (m_currentTarget.transform.position, distanceFactor*distanceFactor*m_subSquaresDelayFactor);
					}

					m_finalTargetPos = m_currentTarget.transform.position;
				}		
			}



			// The upward offset is applied in every branch, including replay and no target.
			m_finalTargetPos += m_targetPosOffset;

			m_gameManagersSet.soundEffectPlayer.PlaySound (SoundLibrary.EffectList.MinigunLaunch, gameObject);
        	}




        	/// <summary>
        	/// After a 0.2 s pause, the final target eases toward the live player position by
        	/// 5×deltaTime of the gap (about 8% a frame at 60 fps). The shared target steps toward
        	/// it at a speed that grows by 60 per second. Because each step has a fixed length
        	/// along a normalized direction, a fast target can pass the final target and turn back
        	/// on the next frame.
        	/// </summary>
        	private void ProcessChasing()
        	{
			if (replayableEnemy != null && replayableEnemy.IsReplaying())
			{
				// while replaying, it's already positioned properly so there's no need to update here
				return;
			}

			// pre-movement
			m_timeChasing += Time.deltaTime;
			if (m_timeChasing > m_waitTimeBeforeMoving)
			{
				// update final target
				if (m_currentTarget != null)
				{
					m_finalTargetPos += (m_currentTarget.transform.position - m_finalTargetPos)*m_followPlayerSpeed*Time.deltaTime;	
				}				

				// move to target
				m_targetPosMoveSpeed += m_targetPosMoveAcceleration*Time.deltaTime;
				m_targetPos += (m_finalTargetPos-m_targetPos).normalized*m_targetPosMoveSpeed*Time.deltaTime;
			}


			// Every square gets the same target and steers at it on its own.
			for (int i=0; i<m_squares.Length; i++)
			{
				m_squares[i].SetTargetPos (m_targetPos);
			}


			// The enemy dies only after every square has exploded and finished its explosion
			// sequence.
			bool finished = true;
			for (int i=0; i<m_squares.Length; i++)
			{
				if (!m_squares[i].HasFinished())
				{
					finished = false;
					break;
				}
			}

			if (finished)
			{
				Die (null, -1, DieCause.Unknown);
			}
        	}



        	/// <summary>
        	/// Ignores calls while hiding or already Off, so a second death does nothing. Forwards
        	/// the player but always passes -1 and DieCause.Unknown to the base, then pools itself
        	/// through Remove.
        	/// </summary>
        	public override void Die(PlayerStats player, int attackID, DieCause dieCause)
        	{
            		if (m_hideAction.IsActive())
                		return;
			
			if (m_state == State.Off)
			{
				return;
			}

            		base.Die(player, -1, DieCause.Unknown);
			m_state = State.Off;
            		Remove();
        	}
		
		public override void SetColor (Color color)
		{
			// Before Init there are no squares, and the base colour is not applied either.
			if (m_squares == null)
			{
				return;
			}

			base.SetColor (color);
			if (m_squares != null)
			{
				for (int i=0; i<m_squares.Length; i++)
				{
					m_squares[i].SetColor (color);
				}				
			}
		}
		
		public MinigunSubSquare[] GetSubSquares()
		{
			return m_squares;
		}

		/// <summary>
		/// Returns the whole array together with the count to draw, which is its full length.
		/// </summary>
		public MinigunSubSquare[] GetSubSquaresToRender (out int numSquares)
		{
			numSquares = m_numSquaresToRender;
			return m_squares;
		}

		public override void Remove ()
		{
			base.Remove();

			// Returns this instance to the pool after the base removal.
			InstancePoolManager<MinigunSquared>.Get().AddInstanceToPool(this);
		}
    	}
}
