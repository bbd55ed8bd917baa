using UnityEngine;
using System;

namespace lemon
{
	/// <summary>
	/// Conditinal action.
	/// Base class to build actions with a condition.
    /// If the condition is true the Action A will be executed, if not Action B will.
	/// </summary>
    public abstract class ConditionalAction : WrapAction
    {
        private Action  m_actionA;
        private Action  m_actionB;
        private Action  m_selectedAction;

        public ConditionalAction( Action actionA, Action actionB )
        {
            m_actionA       =   actionA;
            m_actionB       =   actionB;
        }

        protected abstract bool ConditionCheck();

        // Action overrides

        protected override void OnStart()
        {
            // The branch is chosen once, at start; changing the condition later has no effect
            // until the next start.
            m_selectedAction    =   ConditionCheck() ? m_actionA : m_actionB;

            if( m_selectedAction != null )
            {
                SetAction( m_selectedAction );
                base.OnStart();
            }
        }

        protected override ActionStatus Step()
        {
            // With no action for the chosen branch, the action stops at its first update.
            if( m_selectedAction == null )
            {
                return ActionStatus.Stopped;
            }

            return base.Step();
        }
    }

    public class GenericConditinalAction : ConditionalAction
    {
        public bool condition   =   true;

        public GenericConditinalAction( Action actionA, Action actionB )
            : base( actionA, actionB )
        {
        }

        protected override bool ConditionCheck()
        {
            return condition;
        }
    }
}
