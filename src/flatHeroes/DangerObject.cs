/*
 * Hazard that kills players touching it while it is active, plus prebuilt parallel action bundles
 * for activating, deactivating and hiding it. Contacts are recorded on enter and exit and
 * processed in FixedUpdate, so a player already touching it when it turns active can still be
 * killed. Init must run before any action or Activate call, because it builds the color animations
 * and asks subclasses for extra animations through the GenerateExtra hooks. Kills are reported to
 * subclasses through OnPlayerKilled.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes {
	public class DangerObject : MonoBehaviour {

        public bool m_active = false;
		LemonObject m_lemonObject;

		ActionParallelList m_activateAction;
		LemonObject.ColorObjectInterpolation m_activateAnimation;

		ActionParallelList m_deactivateAction;
		LemonObject.ColorObjectInterpolation m_deactivateAnimation;

		ActionParallelList m_hideAction;

		int m_colorIndex;

        /// <summary>
        /// Holds the latest Collision for each touching object, keyed by the other collider's game
        /// object; entering again overwrites the stored Collision.
        /// </summary>
        Dictionary<GameObject, Collision> m_activeCollisions = new Dictionary<GameObject, Collision>(16);
        /// <summary>
        /// Stale keys are gathered here and removed after the loop, because a Dictionary cannot be
        /// changed while it is being enumerated.
        /// </summary>
        List<GameObject> m_toRemoveFromActiveCollisions = new List<GameObject>(4);


        public virtual void Init( int colorIndex ) {
			m_colorIndex = colorIndex;
			m_lemonObject = GetComponent<LemonObject>();

			m_activateAnimation = new LemonObject.ColorObjectInterpolation( 
				m_lemonObject, StyleManager.Get().GetAttackColor(), 0.2f, Ease.OutSin);
			m_activateAction = new ActionParallelList();
			// Each bundle pairs the m_active change with its animations in one parallel list, so
			// state and visuals are driven by a single action.
			m_activateAction.Add( new DelegateAction(Activate) );
			m_activateAction.Add( m_activateAnimation );
            m_activateAction.Add( GenerateExtraActivateAnimation() );

            m_deactivateAnimation = new LemonObject.ColorObjectInterpolation(m_lemonObject, Color.black, 0.2f, Ease.OutSin);
			m_deactivateAction = new ActionParallelList();
			m_deactivateAction.Add( new DelegateAction(Deactivate) );			
			m_deactivateAction.Add( m_deactivateAnimation );
            m_deactivateAction.Add( GenerateExtraDeactivateAnimation() );

            // Hiding clears m_active like deactivation but has no fade to black; any visual change
            // comes only from the subclass hide animation.
            m_hideAction = new ActionParallelList();
            m_hideAction.Add( new DelegateAction(Deactivate) );
            m_hideAction.Add( GenerateExtraHideAnimation() );            
		}

        /// <summary>
        /// Base hooks return Action.dummy, so each bundle always gets a third member even when a
        /// subclass adds nothing.
        /// </summary>
        protected virtual Action GenerateExtraActivateAnimation() {
            return Action.dummy;
        }

        protected virtual Action GenerateExtraDeactivateAnimation() { 
            return Action.dummy;
        }

        protected virtual Action GenerateExtraHideAnimation() { 
            return Action.dummy;
        }

        // Collider must be referenced by a RigidBody
        void OnCollisionEnter(Collision col) {
            if ( m_activeCollisions.ContainsKey(col.collider.gameObject) ) {
                m_activeCollisions[col.collider.gameObject] = col;
            } else {
                m_activeCollisions.Add( col.collider.gameObject, col );
            }
        }
            
        // Collider must be referenced by a RigidBody
        void OnCollisionExit(Collision col) {
            m_activeCollisions.Remove(col.collider.gameObject.gameObject);
		}

        void FixedUpdate() {
            if ( m_activeCollisions.Count > 0 ) {
                foreach ( KeyValuePair<GameObject, Collision> activeCollision in m_activeCollisions ) { 
                    // Entries are dropped once the other collider is destroyed or disabled, or its
                    // object is inactive, so they are no longer processed.
                    if ( activeCollision.Value.collider == null || !activeCollision.Value.collider.enabled || !activeCollision.Key.activeInHierarchy ) {
                        m_toRemoveFromActiveCollisions.Add(activeCollision.Key);
                    } else {
                        ProcessCollisionStay(activeCollision.Value);
                    }                    
                }
                // Quit from all killed which must be removed
                for ( int i = 0; i < m_toRemoveFromActiveCollisions.Count; ++i ) {
                    m_activeCollisions.Remove(m_toRemoveFromActiveCollisions[i]);                    
                }
                m_toRemoveFromActiveCollisions.Clear();
            }
        }
        void ProcessCollisionStay(Collision col) {
            if ( m_active == false ) {
                return;
            }
            // If collider is disabled we can use it as we want
            if ( col.collider.enabled == false ) {
                return;
            }
            
            // Only Player-tagged colliders are affected, and nothing happens once the current game
            // mode has ended.
            if (col.collider.CompareTag(PlayerStats.playerTag) && !GameMode.current.ended) {
                PlayerStats player = col.collider.GetComponent<PlayerStats>();
                // A shielded player is not killed; the shield takes damage instead, once per
                // physics step for as long as contact and activity last.
                if ( !player.c_shield.IsActive() ) { 
                    SoundLibrary.Get().PlaySound(SoundLibrary.EffectList.DangerWallKill);                                    
                    player.c_dieAndRespawn.Die(player, PlayerStats.KillCause.DangerPlatform);
                    OnPlayerKilled(player);
                } else {
                    player.c_shield.TakeDamage(this);
                }
            }
        }

        protected virtual void OnPlayerKilled( PlayerStats player ) {
        }

        public Action GetActivateAction() {
            return m_activateAction;
        }
        public Action GetDeactivateAction() {
            return m_deactivateAction;
        }
        public Action GetHideAction() {
            return m_hideAction;
        }

        public void Activate() {
            Activate(true);
        }

        public void Deactivate() {
            Activate(false);
        }

        public void Activate( bool on ) {
            // Calls that repeat the current state return early, so the deactivate animation's
            // color is only refreshed on a real change.
            if ( m_active == on ) {
                return;
            }
            m_active = on;

            // Hands the object's color at the moment of change to the deactivate animation.
            m_deactivateAnimation.Set(m_lemonObject.color);
        }

        // Simply, set again the palette color
        public virtual void OnPaletteChange() {
            m_activateAnimation.Set(StyleManager.Get().GetSideColor(m_colorIndex));
            m_activateAnimation.Set(StyleManager.Get().GetAttackColor());
        }

    }

}
