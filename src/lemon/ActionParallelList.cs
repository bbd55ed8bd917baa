/*
 * Runs a group of child actions side by side. Starting the group starts every child, and each Step
 * updates every child once with the group's time settings lent to it. A finish rule then turns the
 * number of stopped children into the group's status. Seek moves all children to the same point
 * past the group's delay and takes the longest child time. Delayed children are wrapped in
 * DelayedAction objects from the ActionTaskManager pool, and Clear returns those wrappers, so the
 * manager must exist before either call.
 */
using UnityEngine;
using System.Collections.Generic;

namespace lemon
{
	/// <summary>
	/// Rule for when the group stops, applied in both Step and Seek through CheckFinishCondition.
	/// </summary>
	public enum FinishCondition
	{
		OnAllFinish,
		OnOneFinish,
		OnFirstFinish,
	}

	/// <summary>
	/// Action list. Holds a list of actions that will be executed in parallel.
	/// </summary>
	[System.Serializable]
	public class ActionParallelList : Action
	{
		private List<Action>	m_actions;
		public FinishCondition	finishCondition;

        /// <summary>
        /// Only the wrappers made by AddWithDelay are listed here, so Clear never pools actions
        /// that were added with Add.
        /// </summary>
        private List<DelayedAction> m_ownedDelayedActions = new List<DelayedAction>();


		public ActionParallelList()
		{
			m_actions			=	new List<Action>();
			finishCondition		=	FinishCondition.OnAllFinish;
		}

		public ActionParallelList( int capacity )
		{
			m_actions			=	new List<Action>( capacity );
			finishCondition		=	FinishCondition.OnAllFinish;
		}

		public void Add( Action action )
		{
			m_actions.Add( action );
		}

        public void AddWithDelay( Action action, float delay )
        {
            // A delay of zero or less adds the action as given. With a positive delay the list
            // holds the wrapper, not the action, so Get, Set and Remove see the wrapper.
            if( delay > 0.0f )
            {
                ActionTaskManager   actionManager   =   ActionTaskManager.Get();
                
                DelayedAction   delayedAction   =   actionManager.GetInstanceFromPool<DelayedAction>();
                delayedAction.SetAction( action );
                delayedAction.delayTime     =   delay;

                m_actions.Add( delayedAction );
                m_ownedDelayedActions.Add( delayedAction );
            }
            else
            {
                m_actions.Add( action );
            }
        }

        public void Remove( Action action )
        {
            m_actions.Remove( action );
        }

		public void Clear()
		{
            ActionTaskManager   actionManager   =   ActionTaskManager.Get();

            System.Type         delayedActionType           =       typeof( DelayedAction );
            // Wrappers go back under the DelayedAction type key, the same key
            // GetInstanceFromPool<DelayedAction> reads from.
            for( int i = 0; i < m_ownedDelayedActions.Count; ++i )
            {
                actionManager.AddInstanceToPool( delayedActionType, m_ownedDelayedActions[i] );
            }

            m_ownedDelayedActions.Clear();

			m_actions.Clear();
		}

		public Action Get( int index )
		{
			return m_actions[ index ];
		}

		public void Set( int index, Action action )
		{
			m_actions[ index ]	=	action;
		}

		public int Count()
		{
			return m_actions.Count;
		}

		/*************************************
		 *	Action overrides.
		 */

		protected override void OnStart()
		{
			int	actionCount	=	m_actions.Count;
			for(int i = 0; i != actionCount; ++i )
			{
				m_actions[ i ].Start();
			}
		}

		protected override void OnStop()
		{
			if( IsActive() )
			{
				int	actionCount	=	m_actions.Count;
				for(int i = 0; i != actionCount; ++i )
				{
					// Stop each action in the group
					Action	o	=	m_actions[ i ];
					if( o.isActive == true )
					{
						o.Stop();
					}
				}
			}
		}

		protected override ActionStatus Step()
		{
			int	completedActions	=	0;

			int	actionCount	=	m_actions.Count;
			for(int i = 0; i != actionCount; ++i )
			{
				Action action	=	m_actions[ i ];

				// Make current process active
				float			factorBk	=	action.timeFactor;
				TimeMode		timeModeBk	=	action.timeMode;
				// The child's factor is multiplied, not replaced, and is restored right after its
				// Update, so the lent settings last one call only. Example: a group factor of 0.5
				// and a child factor of 2 give 1.0 during the update, then the child is back at 2.
				if( action.timeOptionsCanBeOverriden == true )
				{
					// Compound time factor.
					action.timeFactor		*=	timeFactor;
					action.timeMode			=	timeMode;					
				}

				if( action.Update() == ActionStatus.Stopped )
				{
					++completedActions;
				}

				// Restore Action settings
				action.timeFactor	=	factorBk;
				action.timeMode		=	timeModeBk;
			}

			return ( ( CheckFinishCondition( completedActions ) == true ) ? ActionStatus.Stopped : ActionStatus.Started );
		}

		public override ActionStatus Seek( float time, out float timeTaken )
		{
			bool	wasPaused	=	( m_status == ActionStatus.Paused );

			timeTaken	=	0.0f;

			// If the action is not active or the time is lower than the accumulated time, start it
			if( m_status == ActionStatus.Stopped || m_statusPreviusPaused == ActionStatus.Stopped || time < m_acccumTime )
			{
				// Seeking a stopped group, or seeking back before the time already reached,
				// restarts it so the children replay from their beginning.
				Start();
			}

            // A negative time leaves the group reset at its start, and a paused group is paused
            // again before returning.
            if( time < 0.0f )
            {
                Reset();

                if( wasPaused == true )
                {
                    Pause();
                }
                return m_status;
            }
            
			m_acccumTime		=	time;

			int	stoppedActions	=	0;
			int	actionCount		=	m_actions.Count;

			timeTaken			=	0.0f;
			// Up to and including the delay, no child is moved, timeTaken stays 0 and the
			// accumulated time is simply the requested time.
			if( time > GetDelay() )
			{
				for( int i = 0; i != actionCount; ++i )
				{
					Action	o	=	m_actions[ i ];
			
					float	actionTimeTaken	=	0.0f;

					// A paused child is neither sought nor counted as stopped, and its time taken
					// stays 0.
					if(		o.Status() != ActionStatus.Paused
						&&	o.Seek( time - GetDelay(), out actionTimeTaken ) == ActionStatus.Stopped )
					{
						++stoppedActions;
					}

					// The children run side by side, so the group's time is the longest child
					// time. Example: delay 1, time 3 and children taking 2 and 1.5 give timeTaken
					// 2 and an accumulated time of 3.
					timeTaken		=	Mathf.Max( actionTimeTaken, timeTaken );
				}
				
				// Update accumulated time
				m_acccumTime		=	timeTaken + GetDelay();
			}

			// With an empty list and OnAllFinish, 0 stopped equals 0 children, so the group
			// reports Stopped at once.
			m_status		=	( ( CheckFinishCondition( stoppedActions ) == true ) ? ActionStatus.Stopped : ActionStatus.Started );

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

		
		private bool	CheckFinishCondition( int numActionsFinished )
		{
			bool	shouldFinish	=	false;
			switch( finishCondition )
			{
			// OnAllFinish needs every child to have stopped in the same pass.
			case lemon.FinishCondition.OnAllFinish:
				shouldFinish	=	( numActionsFinished == m_actions.Count );
				break;

			case lemon.FinishCondition.OnOneFinish:
				shouldFinish	=	( numActionsFinished >= 1 );
				break;

			// OnFirstFinish ignores the count and looks only at the child at index 0.
			case lemon.FinishCondition.OnFirstFinish:
				shouldFinish	=	( m_actions[ 0 ].Status() == ActionStatus.Stopped );
				break;
			}
			return shouldFinish;
		}

		public override Action GenerateInverse()
		{
			ActionParallelList	resultAction	=	new ActionParallelList();
			resultAction.CopyAttributes( this );
			
			int	listCount					=	m_actions.Count;
			
			// building in reverse: makes the inverse action look like the reflection of the action
			for( int curIndex = listCount-1; curIndex >= 0; --curIndex )
			{
				Action	action		=	m_actions[ curIndex ];
				
				Action	inverseAction		=	action.GenerateInverse();

				// The child's own delay becomes a WaitAction of the same length placed before its
				// inverse.
				if( action.GetDelay() > 0.0f )
				{
					// Add an extra delay at the start
					ActionList	extraDelayAction	=	new ActionList();
					extraDelayAction.Add( new lemon.WaitAction( action.GetDelay() ) );
					extraDelayAction.Add( inverseAction );

					inverseAction	=	extraDelayAction;
				}

				// Children are added in reverse order, so with OnFirstFinish the inverse group
				// checks the inverse of the original last child.
				resultAction.Add( inverseAction );
			}
			return resultAction;
		}
	}
}
