/*
 * Unity component that drives running actions. ExecuteAction and ExecuteActionNow start an action
 * and register it. Update steps every registered action whose time mode isn't Fixed each frame,
 * and FixedUpdate steps the Fixed ones each physics tick. Each pass removes stopped actions only
 * after its loop. The component also keeps per-type stacks of reusable action objects. The static
 * instance and the pool dictionary are only set in Awake, so Get returns null and the pool calls
 * fail before then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace lemon
{
	/// <summary>
	/// Action task manager.
	/// </summary>
	public class ActionTaskManager : MonoBehaviour
	{
		public List<Action>	m_activeActions				=	new List<Action>();
		private List<Action>	m_actionsToRemove			=	new List<Action>( 32 );
		private List<Action>	m_actionsToRemoveLate		=	new List<Action>( 32 );
        private static ActionTaskManager        ms_instance;

        private Dictionary< System.Type, Stack<Action> >    m_actionPools;

        public ActionTaskManager()
        {
        }

        public static ActionTaskManager Get()
        {
            // Returns the instance stored by the most recent Awake.
            return ms_instance;
        }

        void Awake()
        {
            ms_instance     =   this;
            m_actionPools   =   new Dictionary<System.Type, Stack<Action>>();
        }

        public void ExecuteAction( Action action )
        {
            action.Start();
            m_activeActions.Add( action );
        }

		public void ExecuteActionNow( Action action )
		{
            // The action is updated once within this call, and one that has already stopped is
            // never registered.
            action.Start();
            ActionStatus    status  =   action.Update();

            if( status != ActionStatus.Stopped )
            {
                m_activeActions.Add( action );
            }
		}

        void Update()
        {
            int numActions  =   m_activeActions.Count;
            // The count is read before the loop, so actions registered during it are first updated
            // on the next frame.
            for( int i = 0; i < numActions; ++i )
            {
                Action  action  =   m_activeActions[ i ];
                if( action.timeMode != TimeMode.Fixed )
                {
                    if( action.Update() == ActionStatus.Stopped )
                    {
                        m_actionsToRemove.Add( action );
                    }

                }
            }

            // Removal waits until after the loop so the list isn't changed while it is being
            // indexed.
            numActions  =   m_actionsToRemove.Count;

            if( numActions > 0 )
            {
                for( int i = 0; i < numActions; ++i )
                {
                    m_activeActions.Remove( m_actionsToRemove[ i ] );
                }
                m_actionsToRemove.Clear();
            }

        }

		public void FixedUpdate()
		{
			int numActions	=	m_activeActions.Count;
			for( int i = 0; i < numActions; ++i )
			{
				if( m_activeActions[ i ].timeMode == TimeMode.Fixed )
				{
					if( m_activeActions[ i ].Update() == ActionStatus.Stopped )
					{
						// FixedUpdate uses its own removal list, separate from the one Update
						// uses.
						m_actionsToRemoveLate.Add( m_activeActions[ i ] );
					}
				}
			}

			numActions	=	m_actionsToRemoveLate.Count;

			if( numActions > 0 )
			{
				for( int i = 0; i < numActions; ++i )
				{
					m_activeActions.Remove( m_actionsToRemoveLate[ i ] );
				}
				m_actionsToRemoveLate.Clear();
			}

		}


        /**************************************************************************
         *  ActionPool function
         */

        public void AddInstanceToPool( System.Type actionType, Action action )
        {
            // Creates the stack for a type the first time that type is pooled.
            if( m_actionPools.ContainsKey( actionType ) == false )
            {
                m_actionPools.Add( actionType, new Stack<Action>() );
            }
            
            m_actionPools[ actionType ].Push( action );
        }

        public T GetInstanceFromPool<T>() where T : Action
        {
            System.Type actionType  =   typeof( T );
            if( m_actionPools.ContainsKey( actionType ) == false || m_actionPools[ actionType ].Count == 0 )
            {
                // With an empty or missing pool, a new instance is built by
                // Activator.CreateInstance, which needs a public parameterless constructor.
                return System.Activator.CreateInstance( typeof(T) ) as T;
            }

            // This method does not reset the object it pops.
            return m_actionPools[ actionType ].Pop() as T;
        }
	}
}
