using UnityEngine;
using System.Collections.Generic;

namespace lemon
{
	/// <summary>
	/// Action list. Holds a list of actions that will be executed serially.
	/// </summary>
	[System.Serializable]
	public class ActionList : Action
	{
		/// <summary>
		/// Index into m_actions of the action being run or seeked; it leaves the range 0..Count-1
		/// once the list has run past either end.
		/// </summary>
		private List<Action>	m_actions;
		private int				m_currentActionIndex;
		private bool			m_looped;
		private bool			m_reversed;
		
		public ActionList()
		{
			m_actions	=	new List<Action>();
			m_currentActionIndex	=	0;
			m_looped	=	false;
		}

		public ActionList( int capacity )
		{
			m_actions	=	new List<Action>( capacity );
			m_currentActionIndex	=	0;
			m_looped	=	false;
		}

		public void Add( Action action )
		{
			m_actions.Add( action );
		}

		public void Clear()
		{
            m_currentActionIndex    =   0;
			m_actions.Clear();
            if( m_acccumTime > 0.0f ) Stop();
		}

		public int Count()
		{
			return m_actions.Count;
		}

		public Action Get( int index )
		{
			return m_actions[ index ];
		}

		public void Set( int index, Action action )
		{
			m_actions[ index ]	=	action;
		}

		public bool IsLooped()
		{
			return m_looped;
		}

		public void SetLooped( bool looped )
		{
			m_looped	=	looped;
		}

		public void SetReverse( bool reversed )
		{
			m_reversed	=	reversed;
		}

		public bool IsReversed()
		{
			return m_reversed;
		}

		/*************************************
		 *	Action overrides.
		 */

		protected override void OnStart()
		{
			// A reversed list starts from its last action and walks down to index 0.
			if( m_reversed )
			{
				m_currentActionIndex	=	m_actions.Count - 1;
			}
			else
			{
				m_currentActionIndex	=	0;
			}

			// With an empty list nothing is started, and Step reports Stopped on its first update
			// because index 0 is not below Count.
			if( m_actions.Count > 0 )
			{
				m_actions[ m_currentActionIndex ].Start();
			}
		}

		protected override void OnStop()
		{
			// Only the running child is stopped; children already finished were stopped when the
			// index moved past them.
			if( IsActive() && m_currentActionIndex < m_actions.Count )
			{
				Action currentAction	=	m_actions[ m_currentActionIndex ];
				if( currentAction != null )
				{
					currentAction.Stop();
				}
			}
		}

		protected override ActionStatus Step()
		{
			if( m_actions.Count > 0 )
			{
				Action currentAction	=	m_actions[ m_currentActionIndex ];

				// Make current process active
				float			factorBk	=	currentAction.timeFactor;
				TimeMode		timeModeBk	=	currentAction.timeMode;
				// The child's own factor and mode are swapped for the compounded ones just for
				// this update and restored right after, so a list running at 0.5 with a child at
				// 2.0 drives it at 1.0 without changing the child for later use.
				if( currentAction.timeOptionsCanBeOverriden == true )
				{
					// Compound time factor.
					currentAction.timeFactor	*=	timeFactor;
					currentAction.timeMode		=	timeMode;					
				}

				ActionStatus status	=	currentAction.Update();

				// Restore Action settings
				currentAction.timeFactor	=	factorBk;
				currentAction.timeMode		=	timeModeBk;

				// Only one child advances per update, so a child that stops at this update leaves
				// its leftover time unused and the next child starts at its next update.
				if( status == ActionStatus.Stopped )
				{
					// Process next action.
					if( m_reversed )
					{
						--m_currentActionIndex;
					}
					else
					{
						++m_currentActionIndex;
					}

                    // If there's at least one action left, start it.
                    if( m_currentActionIndex < m_actions.Count && m_currentActionIndex >= 0 )
                    {
                        m_actions[ m_currentActionIndex ].Start();
                    }
				}
			}

			// The list is finished once the index leaves 0..Count-1, from either direction.
			ActionStatus actionStatus	=	( ( m_currentActionIndex < m_actions.Count && m_currentActionIndex >= 0 ) ? ActionStatus.Started : ActionStatus.Stopped );

            // A looped list restarts from its first (or, reversed, last) action and never reports
            // Stopped.
            if( actionStatus == ActionStatus.Stopped && m_looped )
            {
                Start();
                actionStatus    =   ActionStatus.Started;
            }

			return actionStatus;
		}

		public override ActionStatus Seek( float time, out float timeTaken )
		{
			// Seeking works on a running state, so a paused list is paused again before returning.
			bool	wasPaused	=	( m_status == ActionStatus.Paused );

			timeTaken	=	0.0f;

            // A negative time rewinds the whole list to its start.
            if( time < 0.0f )
            {
                if( m_acccumTime > 0.0f ) Start();
                Reset();

                if( wasPaused == true )
                {
                    Pause();
                }
                return m_status;
            }

			// If the action is not active or the time is lower than the accumulated time, start it
			if( m_status == ActionStatus.Stopped || m_statusPreviusPaused == ActionStatus.Stopped || time < m_acccumTime )
			{
                if( m_currentActionIndex > 0 && m_currentActionIndex < m_actions.Count )
                {
                    m_actions[ m_currentActionIndex ].Stop();
                }
				Start();
			}

			int	actionCount	=	m_actions.Count;

			if( time >= GetDelay() )
			{
				timeTaken	=	0.0f;

				// Go over all the actions
				float			processTime			=   0.0f;
				bool			currentIsValid		=   false;
				m_status							=   ActionStatus.Stopped;
                
				if( m_currentActionIndex < m_actions.Count && m_currentActionIndex >= 0 )
				{
					processTime		=   m_actions[ m_currentActionIndex ].GetAccumTime();
					currentIsValid	=	true;
					m_status		=	ActionStatus.Started;
				}

				// Add the current action's progress and remove the accumulated time.
				time	+=	processTime;
				time	-=	Mathf.Max( m_acccumTime, GetDelay() );

				while( currentIsValid == true )
				{
					float	internalTimeTaken;
					Action	currentAction	=	m_actions[ m_currentActionIndex ];

					// If we are seeking a paused action, make the time exact, then break
					// because the processing will stop
					if( currentAction.Status() == ActionStatus.Paused )
					{
						timeTaken	+=	time;
						currentIsValid	=	false;
						break;
					}

					// Each child gets the whole remaining time; whatever it reports taken is
					// subtracted before moving to the next child.
					ActionStatus	actionResult	=   currentAction.Seek( time, out internalTimeTaken );

					if( actionResult != ActionStatus.Stopped )
					{
						// If the action is still running, we are done.
						timeTaken       +=  internalTimeTaken;
						currentIsValid  =   false;
						break;
					}

					// Reset the process Time
					processTime	=	0.0f;

					// reduce the time here
					time	-=	internalTimeTaken;

					// Update the time taken
					timeTaken		+=	internalTimeTaken;

					// Move to the next
					if( m_reversed )
					{
						--m_currentActionIndex;
					}
					else
					{
						++m_currentActionIndex;
					}

					m_status		=	( ( m_currentActionIndex < actionCount && m_currentActionIndex >= 0 ) ? ActionStatus.Started : ActionStatus.Stopped );
					currentIsValid	=	( m_status == ActionStatus.Started );
				}

				// Update accumulated time
				m_acccumTime	=	timeTaken + GetDelay();
			}
			else
			{
				// Directly update the accumulated time
				m_acccumTime	=	time;
				timeTaken		=	time;
			}

			if( m_status == ActionStatus.Stopped )
			{
				OnFinish();
			}

			if( wasPaused == true )
			{
				Pause();
			}
			return m_status;
		}

		public override Action GenerateInverse()
		{
			ActionList resultAction			=	new ActionList();
			resultAction.CopyAttributes( this );

			// The inverse runs the children last to first, each one inverted.
			int	actionCount					=	m_actions.Count;

			for( int curIndex = actionCount-1; curIndex >= 0; --curIndex )
			{
				Action currentAction		=	m_actions[ curIndex ];

				Action inverseAction		=	currentAction.GenerateInverse();

				// A child with a delay gets a trailing wait of that delay plus 1, e.g. a 2 delay
				// gives a 3 wait after its inverse.
				if( currentAction.GetDelay() > 0.0f )
				{
					// Add the delay to the end of this action group, so all inverse action remain paired to,
					// the originals. E.g. original Send Delay 2, to Location A, inverse should wait 2 seconds
					// *PLUS* the time it takes to complete the action group to then move back.
					ActionList	listAction	=	new ActionList();
					listAction.Add( inverseAction );
					listAction.Add( new WaitAction( currentAction.GetDelay() + 1.0f ) );

					inverseAction			=	listAction;
				}

				resultAction.Add( inverseAction );
			}
			return resultAction;
		}
	}
}
