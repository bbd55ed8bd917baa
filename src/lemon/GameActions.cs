/*
 * Actions that run code supplied by the caller, or debugging hooks. One advances an IEnumerator.
 * Others call a delegate with no argument or with a stored int, float or bool, and two can pause
 * the editor through Debug.Break. Every action here except the enumerator one finishes in the Step
 * where it runs.
 */
using UnityEngine;
using System.Collections;
using System;

namespace lemon
{
    /// <summary>
    /// Coroutine action.
    /// Interface with Unity's coroutine callback.
    /// System by default will call an MoveNext from the coroutine every update call
    /// The coroutine will finish when MoveNext return false.
    /// </summary>
    public class CoroutineAction : Action
    {
        public System.Collections.IEnumerator coroutine;

        public CoroutineAction( System.Collections.IEnumerator coroutine )
        {
            this.coroutine  =   coroutine;
        }

        protected override ActionStatus Step()
        {
            // Each Step advances the enumerator by one MoveNext. Its Current value is never read,
            // so a yielded wait object delays nothing.
            if( coroutine.MoveNext() == true )
            {
                return ActionStatus.Started;
            }

            // The enumerator is not reset here, and a C# iterator that has ended keeps returning
            // false from MoveNext, so rerunning such an action stops on its first Step.
            return ActionStatus.Stopped;
        }
    }

    /// <summary>
    /// Debug break action.
    /// Simplyf enters debug break mode immediately.
    /// </summary>
    public class DebugBreakAction : Action
    {
        public DebugBreakAction()
        {
        }

        protected override ActionStatus Step()
        {
            // Debug.Break pauses the editor.
            Debug.Break();
            return ActionStatus.Stopped;
        }
    }

    /// <summary>
    /// Debug message action.
    /// Optionally enters debug break mode.
    /// </summary>
    public class DebugMessageAction : Action
    {
        private string         m_message;
        private bool           m_break;

        public DebugMessageAction( string message )
        {
            // With this constructor m_break keeps its default of false, so no break happens.
            m_message   =   message;
        }

        public DebugMessageAction( string message, bool stopGame )
        {
            m_message   =   message;
            m_break     =   stopGame;
        }

        protected override ActionStatus Step()
        {
            if( m_break == true )
            {
                Debug.Break();
            }

            return ActionStatus.Stopped;
        }
    }

    /// <summary>
    /// Generic delegate action
    /// Allows to callback registered methods
    /// </summary>
    public class DelegateAction : Action
    {
        private VoidDelegate        m_delegate;

        public DelegateAction( VoidDelegate voidDelegate )
        {
            m_delegate  =   voidDelegate;
        }

        protected override ActionStatus Step()
        {
            // The delegate runs inside Step, so it fires on the action's first update, not when
            // the action is created.
            m_delegate();
            return ActionStatus.Stopped;
        }
    }


    public class DelegateActionInt : Action
    {
        /// <summary>
        /// Public, so it can be changed after construction; Step reads it when it runs.
        /// </summary>
        public Int32 value;

        private VoidDelegateInt        m_delegate;

        public DelegateActionInt( VoidDelegateInt voidDelegateInt, Int32 value )
        {
            m_delegate  =   voidDelegateInt;
            this.value  =   value;
        }

        protected override ActionStatus Step()
        {
            m_delegate( value );
            return ActionStatus.Stopped;
        }
    }

    public class DelegateActionFloat : Action
    {
        public float value;

        private VoidDelegateFloat       m_delegate;
        
        public DelegateActionFloat( VoidDelegateFloat voidDelegate, float value )
        {
            m_delegate  =   voidDelegate;
            this.value  =   value;
        }
        
        protected override ActionStatus Step()
        {
            m_delegate( value );
            return ActionStatus.Stopped;
        }
    }

    public class DelegateActionBool : Action
    {
        public bool value;

        private VoidDelegateBool       m_delegate;

        /// <summary>
        /// This constructor leaves value at false.
        /// </summary>
        public DelegateActionBool( VoidDelegateBool voidDelegate )
        {
            m_delegate  =   voidDelegate;
        }

        public DelegateActionBool( VoidDelegateBool voidDelegate, bool value )
        {
            m_delegate  =   voidDelegate;
            this.value  =   value;
        }

        protected override ActionStatus Step()
        {
            // value is read at call time, so a change made before the action runs is the one
            // passed on.
            m_delegate( value );
            return ActionStatus.Stopped;
        }
    }
}
