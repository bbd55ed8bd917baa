/*
 * Menu input here is merged across Rewired players. The static queries either return the id of the
 * first player whose action fires, or -1, or in the single-controller mode check only the player
 * at m_firstControllerIndex. The singleton set in the first Awake builds one register per menu
 * button and per stick. Each frame its Update samples those registers through the same static
 * queries and turns held input into pulses: an immediate or delayed first pulse, then repeats at a
 * fixed interval. GetJoystickButtonDown and GetJoystickDirection read those pulses, so they only
 * change after Update has run that frame.
 */
namespace lemon {
    using System.Collections.Generic;
    using UnityEngine;

    using Rewired;

    public class MenuInput : MonoBehaviour {

        public enum Button {
            A     = 0,
            B     = 1,
            X     = 2,
            Y     = 3,
            LB    = 4,
            RB    = 5,
            Start = 6,

            Count = 7,
        }

        public enum Triggers {
            Right = 0,
            Left  = 1,
        }

        public enum Joystick {
            Left   = 0,
            Right  = 1,

            Count  = 2,
        }

        public enum JoystickDirection {
            Center = 0,
            Up,
            Down,
            Left,
            Right,
        }

        public enum RepeatMode {
            JustOne = 0,
            Repeat  = 1,
        }

        public enum ControlMode {
            All = 0,
            FirtContrller = 1,
        }

        public enum ControllerType {
            GamePad = 0,
            MouseKeyboard,
            AIBrain,
            None,
        }

        /// <summary>
        /// Hold state for one button: pressed is true only on frames that fire a pulse, and
        /// repeated marks pulses after the first one of a hold.
        /// </summary>
        private class InputRegister {
            public string inputName;

            public float holdTime;
            public float nextGoal;
            public bool  pressed;
            public bool  repeated;
        }

        /// <summary>
        /// Hold state for one stick. direction holds the direction found on the previous frame,
        /// which the next Update compares against.
        /// </summary>
        private class JoystickInputRegister {
            public string inputNameHorizontal;
            public string inputNameVertical;
            public JoystickDirection direction;
            
            public float holdTime;
            public float nextGoal;
            public bool pressed;
            public bool repeated;
        };

        /// <summary>
        /// Delay before the first stick repeat, and the initial nextGoal set by Init.
        /// </summary>
        public float repeatTheresoldTime = 0.3f;
        /// <summary>
        /// Interval between repeated pulses once a hold has started firing.
        /// </summary>
        private float repeatTime = 0.2f;
        /// <summary>
        /// Each axis must pass this magnitude, 0.85 of full tilt, before a direction counts;
        /// anything smaller is Center.
        /// </summary>
        public float deadZone = 0.85f;

        public static int maxNumControllers { get { return m_maxNumControllers; } }
        /// <summary>
        /// Index that GetType reports as mouse and keyboard on desktop platforms.
        /// </summary>
        public static int keyboardPlayer = 5;

        private static ControlMode m_mode;
        private static int m_firstControllerIndex = 0; // The controller index to listen if control mode = FirstController
        
        private static int m_maxNumControllers = 5;

        private List<InputRegister> m_registerdButtonInputs;
        private List<JoystickInputRegister> m_registerdJoystickInputs;

        private static MenuInput ms_instance;
        
        /// <summary>
        /// Only the first instance becomes the singleton and builds its registers; a later instance
        /// skips Init.
        /// </summary>
        private void Awake() {
            if( ms_instance == null) {
                ms_instance = this;
                Init();
            }
        }

        public static MenuInput Get() {
            return ms_instance;
        }

        private void Init() {
            m_registerdButtonInputs = new List<InputRegister>();
            for( int i=0; i < (int)Button.Count; ++i) {
                InputRegister inputRegister = new InputRegister();
                inputRegister.holdTime = 0.0f;
                inputRegister.nextGoal = repeatTheresoldTime;
                inputRegister.pressed  = false;
                m_registerdButtonInputs.Add( inputRegister);
            }
            // The inputName strings are the Rewired action names passed to GetButton, set in the
            // same order as the Button enum.
            m_registerdButtonInputs[(int)Button.A].inputName = "A";
            m_registerdButtonInputs[(int)Button.B].inputName = "B";
            m_registerdButtonInputs[(int)Button.X].inputName = "X";
            m_registerdButtonInputs[(int)Button.Y].inputName = "Y";
            m_registerdButtonInputs[(int)Button.LB].inputName= "LB";
            m_registerdButtonInputs[(int)Button.RB].inputName= "RB";
            m_registerdButtonInputs[(int)Button.Start].inputName= "Start";

            m_registerdJoystickInputs = new List<JoystickInputRegister>();
            for( int i=0; i < (int)Joystick.Count; ++i) {
                JoystickInputRegister inputRegister = new JoystickInputRegister();
                inputRegister.direction = JoystickDirection.Center;
                inputRegister.holdTime = 0.0f;
                inputRegister.nextGoal = repeatTheresoldTime;
                inputRegister.pressed  = false;
                inputRegister.repeated = false;
                m_registerdJoystickInputs.Add( inputRegister);
            }
            m_registerdJoystickInputs[(int)Joystick.Left].inputNameHorizontal = "MoveHorizontal";
            m_registerdJoystickInputs[(int)Joystick.Left].inputNameVertical   = "MoveVertical";
            m_registerdJoystickInputs[(int)Joystick.Right].inputNameHorizontal = "MoveHorizontalRStick";
            m_registerdJoystickInputs[(int)Joystick.Right].inputNameVertical   = "MoveVerticalRStick";
        }

        /// <summary>
        /// Only stores the value that maxNumControllers reads back; the queries below loop over
        /// playerCount.
        /// </summary>
        public static void SetMaxNumControllers( int numControllers) {
            m_maxNumControllers = numControllers;
        }

        public static void SetControlMode( ControlMode mode) {
            m_mode = mode;
        }

        /// <summary>
        /// In All mode the result is the id of the first player, in Players order, whose action
        /// fired. In the other mode it is m_firstControllerIndex itself, or -1.
        /// </summary>
        public static int GetButtonUp( string actionName) {
            if( m_mode == ControlMode.All) {
                for( int i=0; i < ReInput.players.playerCount; ++i) {
                    Player player = ReInput.players.Players[i];
                    if( player.GetButtonUp( actionName)) {
                        return player.id;
                    }
                }
                return -1;
            } else {
                return (ReInput.players.Players[m_firstControllerIndex].GetButtonUp( actionName)) ?  m_firstControllerIndex : -1;
            }
        }

        /// <summary>
        /// A null player falls back to the mode-based query over all players.
        /// </summary>
        public static int GetButtonDown( string actionName, Player rewiredPlayer) {
            if( rewiredPlayer == null) {
                return GetButtonDown( actionName);
            }
            return (rewiredPlayer.GetButtonDown( actionName)) ? rewiredPlayer.id : -1;
        }

        public static int GetButtonDown( string actionName) {
            if( m_mode == ControlMode.All) {
                for( int i=0; i < ReInput.players.playerCount; ++i) {
                    Player player = ReInput.players.Players[i];
                    if( player.GetButtonDown( actionName)) {
                        return player.id;
                    }
                }
                return -1;
            } else {
                return (ReInput.players.Players[m_firstControllerIndex].GetButtonDown( actionName)) ?  m_firstControllerIndex : -1;
            }
        }

        public static int GetButton( string actionName) {
            if( m_mode == ControlMode.All) {
                for( int i=0; i < ReInput.players.playerCount; ++i) {
                    Player player = ReInput.players.Players[i];
                    if( player.GetButton( actionName)) {
                        return player.id;
                    }
                }
                return -1;
            } else {
                return (ReInput.players.Players[m_firstControllerIndex].GetButton( actionName)) ?  m_firstControllerIndex : -1;
            }
        }

        /// <summary>
        /// In All mode the result is the signed value with the largest magnitude across players,
        /// and the earlier player wins a tie: players giving 0.3, -0.9 and 0.5 yield -0.9.
        /// </summary>
        public static float GetAxis( string actionName) {
            if( m_mode == ControlMode.All) {
                float moreExtreme = 0;
                for( int i=0; i < ReInput.players.playerCount; ++i) {
                    Player player = ReInput.players.Players[i];
                    float value = player.GetAxis( actionName);
                    moreExtreme = (Mathf.Abs( value) > Mathf.Abs( moreExtreme)) ? value : moreExtreme;
                }
                return moreExtreme;
            } else {
                return ReInput.players.Players[m_firstControllerIndex].GetAxis( actionName);
            }
        }

        public bool GetJoystickDirection( Joystick joystick, JoystickDirection direction) {
            return m_registerdJoystickInputs[(int)joystick].direction == direction
                && m_registerdJoystickInputs[(int)joystick].pressed;
        }

        /// <summary>
        /// With repeatedAllowed false this is true only on pulses not marked as repeated, which for
        /// sticks means the frame the direction changed.
        /// </summary>
        public bool GetJoystickDirection( Joystick joystick, JoystickDirection direction, bool repeatedAllowed) {
            return m_registerdJoystickInputs[(int)joystick].direction == direction
                && m_registerdJoystickInputs[(int)joystick].pressed
                && (!m_registerdJoystickInputs[(int)joystick].repeated || repeatedAllowed);
        }

        public bool GetJoystickButtonDown( Button button) {
            return m_registerdButtonInputs[(int)button].pressed;
        }

        /// <summary>
        /// On desktop, any index below 5, negatives included, is a gamepad, 5 is mouse and
        /// keyboard, and anything higher is None. On other platforms every non-negative index is a
        /// gamepad.
        /// </summary>
        public static ControllerType GetType( int index) {
            if( PlatformUtils.IsDesktopPlatform()) {
                if( index < 5) {
                    return ControllerType.GamePad;
                } else if(index == 5) {
                    return ControllerType.MouseKeyboard;
                }
                return ControllerType.None;
            }
            return (index >= 0) ? ControllerType.GamePad : ControllerType.None;
        }

        private void Update() {
            #region Buttons
            for ( int i=0, len=m_registerdButtonInputs.Count; i < len; ++i) {
                InputRegister inputRegister = m_registerdButtonInputs[i];

                // GetButton follows the control mode, so in All mode any player holding the action
                // keeps the hold going.
                int index = GetButton( inputRegister.inputName);
                if ( index != -1) {
                    inputRegister.holdTime += Time.deltaTime;
                    inputRegister.pressed = false;
                    inputRegister.repeated= false;
                    // After a release nextGoal is 0, so the first held frame pulses at once with
                    // repeated false. nextGoal then grows by repeatTime, giving pulses at 0.2,
                    // 0.4, 0.6 seconds of hold. Only the first hold after Init waits for
                    // repeatTheresoldTime.
                    if ( inputRegister.holdTime >= inputRegister.nextGoal) {
                        inputRegister.pressed    = true;
                        inputRegister.repeated   = (inputRegister.nextGoal != 0);
                        inputRegister.nextGoal  += repeatTime;
                    }
                } else {
                    inputRegister.holdTime = 0.0f;
                    inputRegister.nextGoal = 0.0f;
                    inputRegister.pressed  = false;
                    inputRegister.repeated = false;
                }
            }
            #endregion
            #region Joystick
            for ( int j=0, lenj=m_registerdJoystickInputs.Count; j < lenj; ++j) {
                JoystickInputRegister inputRegister = m_registerdJoystickInputs[j];
                JoystickDirection actualDirection = JoystickDirection.Center;

                float horizontal = GetAxis( inputRegister.inputNameHorizontal);
                float vertical   = GetAxis( inputRegister.inputNameVertical);
                // Horizontal is checked first, so a diagonal past the dead zone on both axes reads
                // as Left or Right.
                if (horizontal > deadZone) {
                    actualDirection = JoystickDirection.Right;
                } else if (horizontal < -deadZone) {
                    actualDirection = JoystickDirection.Left;
                } else if (vertical > deadZone) {
                    actualDirection = JoystickDirection.Up;
                } else if (vertical < -deadZone) {
                    actualDirection = JoystickDirection.Down;
                }

                if ( actualDirection == inputRegister.direction) {
                    inputRegister.holdTime += Time.deltaTime;
                    inputRegister.pressed   = false;
                    inputRegister.repeated  = false;
                    // Later pulses come each time holdTime passes nextGoal, which is set from the
                    // actual holdTime plus repeatTime. The later assignment leaves repeated true
                    // on every such pulse.
                    if ( inputRegister.holdTime >= inputRegister.nextGoal) {
                        inputRegister.repeated = (inputRegister.nextGoal != 0);
                        inputRegister.pressed  = true;
                        inputRegister.repeated = true;
                        inputRegister.nextGoal = inputRegister.holdTime + repeatTime;
                    }
                } else {
                    inputRegister.holdTime = 0.0f;
                    inputRegister.nextGoal = repeatTheresoldTime;
                    inputRegister.pressed  = true;
                    inputRegister.repeated = false;
                }
                inputRegister.direction = actualDirection;
            }
            #endregion
        }
    }
}
