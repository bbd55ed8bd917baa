/*
 * Small actions that switch Unity components on or off: a GameObject's active state,
 * Behaviour.enabled, Renderer.enabled, Collider.enabled and Rigidbody.isKinematic, plus one that
 * sets an Animator bool. Most do their work in a single Step that returns Stopped.
 * ActivateScripts, ActivateCollider and ActivateRigidbody apply their change in OnStart instead.
 * Several build their inverse by flipping the active flag and copying attributes.
 * ActivateComponents joins the renderer, rigidbody and collider actions into one parallel group
 * chosen by bit flags.
 */
using UnityEngine;
using System;

namespace lemon
{
    /// ***************************************************
    /// <summary>
    /// Activate game object action.
    /// Use true or false to activate or deactivate respectively.
    /// </summary>
    /// 
    public class ActivateGameObject : Action
    {
        public bool             active;
        public GameObject       target;

        public ActivateGameObject( GameObject target, bool enable = true )
        {
            this.target   =   target;
            this.active   =   enable;
        }

        protected override ActionStatus Step()
        {
            target.SetActive( active );
            return ActionStatus.Stopped;
        }

        public override Action GenerateInverse()
        {
            // The inverse applies the opposite active state to the same object.
            Action  result  =   new ActivateGameObject( target, ( active == false ) );
            result.CopyAttributes( this );
            return result;
        }
    }

    /// ***************************************************
    /// <summary>
    /// Activate script action.
    /// Use true or false to activate or deactivate respectively.
    /// </summary>
    /// 
    public class ActivateScript : Action
    {
        public Behaviour    target;
        public bool         active;

        public ActivateScript( Behaviour target, bool active )
        {
            this.target   =   target;
            this.active   =   active;
        }

        protected override ActionStatus Step()
        {
            target.enabled  =   active;
            return ActionStatus.Stopped;
        }
    }

    public class ActivateScripts : Action
    {
        /// <summary>
        /// The component whose GameObject is scanned; it is skipped itself unless m_affectSender is
        /// set.
        /// </summary>
        private Behaviour   m_sender;
        private bool        m_active;
        private bool        m_affectChildren;
        private bool        m_affectSender;

        public ActivateScripts( Behaviour sender, bool active, bool affectChildren, bool affectSender )
        {
            m_sender            =   sender;
            m_active            =   active;
            m_affectChildren    =   affectChildren;
            m_affectSender      =   affectSender;
        }

        protected override void OnStart()
        {
            if( m_affectChildren == true )
            {
                // GetComponentsInChildren also returns the sender object's own Behaviours and, by
                // Unity's default, leaves out those on inactive child objects.
                Component[] components  =   m_sender.gameObject.GetComponentsInChildren( typeof( Behaviour ) );

                {
                    for( int i = 0; i < components.Length; ++i )
                    {
                        Behaviour behaviour =   (Behaviour)components[i];
                        // Only the sender component itself is skipped; other Behaviours on the
                        // same object are still changed.
                        if( behaviour == m_sender && m_affectSender == false )
                        {
                            continue;
                        }

                        // Every remaining Behaviour, scripts and built-in ones such as Animator
                        // alike, takes the same state.
                        behaviour.enabled  =   m_active;
                    }
                }
            }
            else
            {
                // Without children, only Behaviours on the sender's own object are changed.
                Component[] components  =   m_sender.gameObject.GetComponents( typeof( Behaviour ) );

                {
                    for( int i = 0; i < components.Length; ++i )
                    {
                        Behaviour behaviour =   (Behaviour)components[i];
                        if( behaviour == m_sender && m_affectSender == false )
                        {
                            continue;
                        }

                        behaviour.enabled  =   m_active;
                    }
                }
            }
        }
    }


    /// ***************************************************
    /// <summary>
    /// Activate renderer script.
    /// Use true or false to activate or deactivate respectively.
    /// </summary>
    /// 
    public class ActivateRenderer : Action
    {
        /// <summary>
        /// Two modes: a GameObject target with m_renderer null, or a single Renderer with m_target
        /// null. Step and GenerateInverse pick the mode from which one is set.
        /// </summary>
        private GameObject  m_target;
        private Renderer    m_renderer;
        private bool        m_active;
        private bool        m_affectChildren;

        public ActivateRenderer( Renderer renderer, bool active )
        {
            Set( renderer, active );
        }

        public ActivateRenderer( GameObject target, bool active, bool affectChildren )
        {
            m_target            =   target;
            m_active            =   active;
            m_affectChildren    =   affectChildren;
            m_renderer          =   null;
        }

        /// <summary>
        /// Switches to single-renderer mode and clears the GameObject target and the child flag.
        /// </summary>
        public void Set( Renderer renderer, bool active )
        {
            m_renderer          =   renderer;
            m_active            =   active;
            m_affectChildren    =   false;
            m_target            =   null;
        }

        protected override ActionStatus Step()
        {
            // Unity's bool conversion is false for a null or destroyed object, so such a target
            // falls through to the single-renderer branch.
            if(m_target)
            {
                {
                    Component[]  components  =   m_target.GetComponents( typeof( Renderer ) );
                    for( int i = 0; i < components.Length; ++i )
                    {
                        ( (Renderer)components[i] ).enabled  =   m_active;
                    }
                }
                
                if( m_affectChildren == true )
                {
                    // This list also holds the target's own renderers, so they are set a second
                    // time to the same value.
                    Component[]  components  =   m_target.GetComponentsInChildren( typeof( Renderer ) );

                    for( int i = 0; i < components.Length; ++i )
                    {
                        ( (Renderer)components[i] ).enabled  =   m_active;
                    }
                }
            }
            else
            {
                m_renderer.enabled  =   m_active;
            }
            return ActionStatus.Stopped;
        }

        public override Action GenerateInverse()
        {
            Action  result  =   null;
            // The inverse is rebuilt in the same mode with the opposite flag.
            if( m_renderer == null )
            {
                result  =   new ActivateRenderer( m_target, (m_active == false), m_affectChildren );
            }
            else
            {
                result  =   new ActivateRenderer( m_renderer, (m_active == false) );
            }
            result.CopyAttributes( this );
            return result;
        }
    }


    /// ***************************************************
    /// <summary>
    /// Activate collider action.
    /// Use true or false to activate or deactivate respectively.
    /// </summary>
    /// 
    public class ActivateCollider : Action
    {
        private GameObject  m_target;
        private bool        m_active;
        private bool        m_affectChildren;

        private Collider    m_collider;

        public ActivateCollider( GameObject target, bool active, bool affectChildren )
        {
            m_target            =   target;
            m_active            =   active;
            m_affectChildren    =   affectChildren;
            // The collider is looked up once, here, so the target must not be null at
            // construction. A root collider added later is not seen.
            m_collider          =   m_target.GetComponent<Collider>();
        }

        protected override void OnStart()
        {
            // A target without a Collider skips this part but can still change its children.
            if( m_collider != null )
            {
                m_collider.enabled  =   m_active;
            }

            if( m_affectChildren == true )
            {
                Component[]  components  =   m_target.GetComponentsInChildren( typeof( Collider ) );

                for( int i = 0; i < components.Length; ++i )
                {
                    ( (Collider)components[i] ).enabled  =   m_active;
                }
            }
        }


        public override Action GenerateInverse()
        {
            Action  result   =   new ActivateCollider( m_target, (m_active == false), m_affectChildren );
            result.CopyAttributes( this );
            return result;
        }
    }

    /// ***************************************************
    /// <summary>
    /// Activate rigidbody action.
    /// Use true or false to activate or deactivate respectively.
    /// </summary>
    /// 
    public class ActivateRigidbody : Action
    {
        private GameObject  m_target;
        private bool        m_active;
        private bool        m_affectChildren;

        public ActivateRigidbody( GameObject target, bool active, bool affectChildren )
        {
            m_target            =   target;
            m_active            =   active;
            m_affectChildren    =   affectChildren;
        }

        protected override void OnStart()
        {
            if( m_target.GetComponent<Rigidbody>() != null )
            {
                // Active means simulated: true clears isKinematic and false sets it.
                m_target.GetComponent<Rigidbody>().isKinematic  =   ( m_active == false );
            }

            if( m_affectChildren == true )
            {
                // The root's rigidbody is included again here and gets the same value.
                Component[]  components  =   m_target.GetComponentsInChildren( typeof( Rigidbody ) );

                for( int i = 0; i < components.Length; ++i )
                {
                    ( (Rigidbody)components[i] ).isKinematic   =   ( m_active == false ) ;
                }
            }
        }
    }

    /// ***************************************************
    /// <summary>
    /// Activate components action.
    /// </summary>
    /// 
    public class ActivateComponents : ActionParallelList
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="lemon.ActivateComponents"/> class.
        /// </summary>
        /// <param name="gameObject">Game object.</param>
        /// <param name="active">If set to <c>true</c> active.</param>
        /// <param name="elements">Elements: 1 renderer, 2 rigidbody, 4 collider.</param>
        public ActivateComponents( GameObject gameObject, bool active, int elements = 1, bool affectChildren = false )
        {
            // elements is a bit mask: 1 renderer, 2 rigidbody, 4 collider. Example: 5 adds the
            // renderer and collider actions, and 0 adds none.
            if( ( elements & 1 ) != 0 )
            {
                // The base constructor leaves the OnAllFinish rule in place, so the group stops
                // once every added action has stopped.
                this.Add( new ActivateRenderer( gameObject, active, affectChildren ) );
            }

            if( ( elements & 2 ) != 0 )
            {
                this.Add( new ActivateRigidbody( gameObject, active, affectChildren ) );
            }

            if( ( elements & 4 ) != 0 )
            {
                this.Add( new ActivateCollider( gameObject, active, affectChildren ) );
            }
        }
    }

    [System.Serializable]
    public class AnimatorSetBoolAction : Action
    {
        public Animator target;
        public string   parameter;
        public bool     newState;

        public AnimatorSetBoolAction( Animator target, string parameter, bool newState )
        {
            this.target     =   target;
            this.parameter  =   parameter;
            this.newState   =   newState;
        }

        protected override ActionStatus Step()
        {
            // The parameter is looked up by its name each time the action runs.
            target.SetBool( parameter, newState );
            return ActionStatus.Stopped;
        }
    }
}
