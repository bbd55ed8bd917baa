/*
 * Legacy Unity Input queries are gated per Behaviour here. Each script registered with a
 * PlayerInput gets a BehaviorInput that can be locked for a number of seconds or until unlocked.
 * While a script is locked, its button queries return false and its axis queries return 0. Update
 * counts every timed lock down each frame. LockInputAction wraps locking or unlocking as a
 * single-step Action.
 */
namespace lemon {
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.UI;

    using Rewired;

    /// <summary>
    /// This class is useful when we want to lock the use of an action 
    /// by an script from some time
    /// </summary>
    public class PlayerInput : MonoBehaviour {

        private Dictionary<Behaviour, BehaviorInput> m_registeredInputs;

        private void Awake() {
            m_registeredInputs = new Dictionary<Behaviour, BehaviorInput>();
        }

        /// <summary>
        /// A script must be registered before any lock or query names it, because the lookups below
        /// use the Dictionary indexer, which throws for a missing key rather than returning null.
        /// Registering twice is ignored.
        /// </summary>
        public void RegisterInput( Behaviour script) {
            if( m_registeredInputs.ContainsKey( script)) {
                return;
            }
            m_registeredInputs.Add( script, new BehaviorInput( script));
        }

        /// <summary>
        /// A timed lock also clears any indefinite lock on the script, so after time seconds the
        /// script is free again.
        /// </summary>
        public void LockInput( Behaviour script, float time) {
            BehaviorInput input = m_registeredInputs[script];
            if( input != null) {
                input.LockInput( time);
            }
        }

        public void LockInput( Behaviour script) {
            BehaviorInput input = m_registeredInputs[script];
            if( input != null) {
                input.LockInput();
            }
        }

        public void UnlockInput( Behaviour script) {
            BehaviorInput input = m_registeredInputs[script];
            if( input != null) {
                input.UnlockInput();
            }
        }

        /// <summary>
        /// The query is answered by the legacy Input manager by axis or button name, not by Rewired
        /// actions.
        /// </summary>
        public bool GetButton( Behaviour scriptAsking, string inputName) {
            if( IsScriptLocked( scriptAsking))
                return false;
            return Input.GetButton( inputName);
        }

        public bool GetButtonDown( Behaviour scriptAsking, string inputName) {
            if( IsScriptLocked( scriptAsking))
                return false;
            return Input.GetButtonDown( inputName);
        }

        public bool GetButtonUp( Behaviour scriptAsking, string inputName) {
            if( IsScriptLocked( scriptAsking))
                return false;
            return Input.GetButtonUp( inputName);
        }

        public float GetAxis( Behaviour scriptAsking, string inputName) {
            if( IsScriptLocked( scriptAsking))
                return 0.0f;
            return Input.GetAxis( inputName);
        }

        public bool IsScriptLocked( Behaviour scriptAsking) {
            BehaviorInput input = m_registeredInputs[scriptAsking];
            if( input != null) {
                return input.isLocked();
            }
            return true;
        }

        /// <summary>
        /// Each registered script's timer counts down by the frame's scaled deltaTime, so a timed
        /// lock does not expire while the time scale is 0.
        /// </summary>
        private void Update() {
            foreach(KeyValuePair<Behaviour, BehaviorInput> inputPair in m_registeredInputs) {
                inputPair.Value.Update();
            }
        }

        private class BehaviorInput {
            private Behaviour m_script;

            private float     m_lockedTime;
            private bool      m_locked;

            public BehaviorInput( Behaviour script) {
                m_script = script;
                m_lockedTime = 0.0f;
                m_locked = false;
            }

            public void Update() {
                // The timer keeps falling below zero once expired; isLocked only checks whether it
                // is above zero.
                m_lockedTime -= Time.deltaTime;
            }

            public bool isLocked() {
                // The timed and indefinite locks are independent, and either one blocks input.
                return m_lockedTime > 0.0f || m_locked;
            }

            public void LockInput( float time) {
                m_lockedTime = time;
                m_locked     = false;
            }

            /// <summary>
            /// Leaves any running timer alone, so after UnlockInput the script stays blocked until
            /// that timer runs out.
            /// </summary>
            public void LockInput() {
                m_locked = true;
            }

            public void UnlockInput() {
                m_locked = false;
            }

            public Behaviour GetScript() {
                return m_script;
            }
        }
    }

    public class LockInputAction : Action {
        private PlayerInput m_input;
        private Behaviour m_script;
        private LockMode  m_lockMode;

        public LockInputAction( PlayerInput input, Behaviour script, LockMode lockMode) {
            m_input   = input;
            m_script  = script;
            m_lockMode= lockMode;
        }

        /// <summary>
        /// Runs once and reports Stopped straight away. LockScript locks indefinitely, and any
        /// other mode unlocks; no timed lock is used.
        /// </summary>
        protected override ActionStatus Step() {
            if( m_lockMode == LockMode.LockScript) {
                m_input.LockInput( m_script);
            } else {
                m_input.UnlockInput( m_script);
            }
            
            return ActionStatus.Stopped;
        }
    }
}
