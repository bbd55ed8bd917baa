namespace lemon {
    using System.Collections.Generic;

    using UnityEngine;

    using Rewired;

    /// <summary>
    /// This class contains information about the input
    /// as well as the name for the different buttons that the games requires.
    /// </summary>

    public class GamePad {

        // Max number of gamepads alloewd by the game
        public const int Count = 4;

        /// <summary>
        /// Every pad's button enum uses the same slots 0 to 9, so a cast between them maps the same
        /// physical position. For example, Xbox360Button.A (0) casts to PS4Button.X.
        /// </summary>
        public enum PS4Button {
            X       = 0,
            Circle  = 1,
            Square  = 2,
            Triangle= 3,
            L1      = 4,
            R1      = 5,
            LS      = 6,
            RS      = 7,
            Options = 8,
            Share   = 9,
        };
        public enum PS3Button {
            X       = 0,
            Circle  = 1,
            Square  = 2,
            Triangle= 3,
            L1      = 4,
            R1      = 5,
            LS      = 6,
            RS      = 7,
            Start   = 8,
            Select  = 9,
        };

        public enum Xbox360Button {            
            A       = 0,
            B       = 1,
            X       = 2,
            Y       = 3,
            LB      = 4,
            RB      = 5,
            LS      = 6,
            RS      = 7,
            Start   = 8,
            Back    = 9,
        }

        public enum XboxOneButton {            
            A       = 0,
            B       = 1,
            X       = 2,
            Y       = 3,
            LB      = 4,
            RB      = 5,
            LS      = 6,
            RS      = 7,
            Menu    = 8,
            View    = 9,
        }

        public enum SwitchJoyConButton {
            East    = 0,
            South   = 1,
            West    = 2,
            North   = 3,
            SL      = 4,
            SR      = 5,
            NotExistLT = 6,
            NotExistRT = 7,
            PlusOrMinus= 8,
            NotExistSelect=9,
        };

        public enum SwitchMainControllerButton {
            A       = 0,
            B       = 1,
            Y       = 2,
            X       = 3,
            L       = 4,
            R       = 5,
            ZL      = 6,
            ZR      = 7,
            Plus    = 8,
            Minus   = 9,
        };

        /// <summary>
        /// None marks a slot whose pad has been removed. Generic is used for names that match no
        /// known model.
        /// </summary>
        public enum Model {
            Xbox360Wireless = 0,       /* Xbox 360 Wireless          */
            Xbox360Wired    = 1,       /* Xbox 360 Wired             */
            XboxOne         = 2,       /* Xbox One                   */
            DualShock4      = 3,       /* Play Station 4 Controller  */
            DualShock3      = 4,       /* Play Station 3 Controller  */
            SwitchArmedJoyCons = 5,    /* Both Joy-Cons connected together */
            SwitchProController= 6,    /* Switch Pro Controller      */
            SwitchJoyconL      = 7,    /* Switch Joy-Con (L)         */
            SwitchJoyconR      = 8,    /* Switch Joy-Con (R)         */  
            Generic         = 9,
            None            = 10,
        };

        // Number of GamePads connected to the system
        public static int numGamepadsConnected { get; private set; }

        // The number of connected controllers of a certain model
        public static int numPlaystation4Gamepads { get; private set; }

        // The number of connected controllers of a certain model
        public static int numPlaystation3Gamepads { get; private set; }

        // The number of SWITCH Controllers connected
        public static int numSwitchGamepads { get { return numSwitchJoyconGamepads + numSwitchMainGamePads; } }

        /// <summary>
        /// The number of SWITCH Joy-Con connected
        /// </summary>
        public static int numSwitchJoyconGamepads { get { return numSwitchJoyconLGamepads + numSwitchJoyconRGamepads; } }

        // The number of SWITCH Joy-Con (L)
        public static int numSwitchJoyconLGamepads { get; private set; }

        // The number of SWITCH Joy-Con (R)
        public static int numSwitchJoyconRGamepads { get; private set; }

        // The number of connected controllers of a certain model
        public static int numXbox360Gamepads { get; private set; }

        // The number of connected controllers of a certain model
        public static int numXboxOneGamepads { get; private set; }

        // The number of SWITCH Main Controllers connected
        public static int numSwitchMainGamePads { get; private set; }

        public static Event onControllerConected    = new Event();
        public static Event onControllerDisconected = new Event();
        public static Event onSwitchControllerSplited = new Event();
        public static Event onSwitchControllerArmed = new Event();

        /// <summary>
        /// Initialized flag
        /// </summary>
        static bool m_initialized   = false;

        // Max number of gamepads allowed
        static int m_maxNumGamepads = 4;

        // Store the controllers models
        static GamePad.Model[] m_controllerModel;

        // Allow to Vibrate Variables
        static float[] m_vibrateIntensitiesValue;
        static float[] m_vibrateValuesStrong;
        static float[] m_vibrateValuesWeak;
        static bool    m_allowVibrate = true;

        //Light Strip
        static float[] m_lightIntensitiesValue;
        static Color[] m_lightColors;
        static bool[] m_updateLights;

        static Dictionary<string, GamePad.Model> m_modelsMap = null;

        /// <summary>
        /// Subscribes to Rewired's connect and disconnect events only once. The per-pad arrays are
        /// sized by the Rewired player count and indexed by slot.
        /// </summary>
        public static void Init() {
            if( !m_initialized) {
                ReInput.ControllerConnectedEvent += OnControllerConnected;
                ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;

                int num = ReInput.players.playerCount;
                m_controllerModel       = new GamePad.Model[num];
                m_vibrateIntensitiesValue = new float[num];
                m_vibrateValuesStrong   = new float[num];
                m_vibrateValuesWeak     = new float[num];
                m_lightIntensitiesValue = new float[num];
                m_lightColors     = new Color[num];
                m_updateLights    = new bool[num];

                // Each pad starts at full rumble and light intensity with a black light. The
                // update flag is set so the first LateUpdate pushes these values to the pad.
                for( int i = 0; i < m_maxNumGamepads; ++i) {
                    m_vibrateIntensitiesValue[i]  = 1.0f;
                    m_lightIntensitiesValue[i]= 1.0f;
                    m_lightColors[i]= Color.black;
                    m_updateLights[i]= true;
                }

                numGamepadsConnected = 0;

                // Joysticks that are already attached at startup are counted here. Each one uses
                // its position in the name list as its slot.
                string[] controllers = ReInput.controllers.GetControllerNames( ControllerType.Joystick );
                if( controllers != null) {
                    for( int i=0; i < controllers.Length; ++i) {
                        AddGamePad( controllers[i], i);
                    }
                }

                // Leaves both motors of every pad at zero once setup is done.
                StopVibrate();
            }
            m_initialized = true;
        }

        public static bool SupportsHDVibration() {
            return false;
        }

        // To Control the vibration in the game
        public static bool vibrationEnabled = true;

        /// <summary>
        /// Function to control the Vibration of all the controllers
        /// </summary>
        public static void Vibrate( int index, VibrateRotor rotor, float strenght) {
            // An out-of-range index, or vibration being disabled, returns early and leaves the
            // stored strengths unchanged.
            if( index < 0 || index >= GamePad.Count || !vibrationEnabled)
                return;

            // Applies the per-model scale set in AddGamePad. For example, a DualShock 4 (0.6)
            // asked for 1.0 receives 0.6.
            strenght *= m_vibrateIntensitiesValue[index];
            switch( rotor)
            {
                case VibrateRotor.Strong:
                    m_vibrateValuesStrong[index] = strenght;
                    break;

                case VibrateRotor.Weak:
                    m_vibrateValuesWeak[index]   = strenght;
                    break;
            }
            // Both motors are written on every call, so the rotor not named here keeps its last
            // stored value. Only the player's first joystick rumbles.
            if( m_allowVibrate
                && ReInput.players.Players[index].controllers.joystickCount > 0) {
                Joystick joystick = ReInput.players.Players[index].controllers.Joysticks[0];
                if( joystick != null) {
                    joystick.vibrationLeftMotor = m_vibrateValuesStrong[index];
                    joystick.vibrationRightMotor= m_vibrateValuesWeak[index];
                }
            }
        }

        /// <summary>
        /// This function allow to Control the HD Vibration of a Controller (Like Switch Joy-con)
        /// The Parameters are:
        /// 
        ///  - Amplitudes:
        ///         Amplitudes is a float value between 0.0 and 1.0 indicating the amplitude 
        ///         of the oscillation to be reproduced by the actuators.If the amplitude is 0, the actuator is turned off.
        ///   Note that values between 0.0 and 1.0, including 0.0 and 1.0, can be set to the amplitudes array object.
        ///   Non-zero values less than 0.2 may be ignored, and the values may be rounded to the nearest hundredth.
        ///
        ///  - Frequencies:
        ///         Can be set to the frequencies array object. If the frequency is 0.0, the actuator is turned off.
        ///          Note that values between 40.0 and 1252.0, including 40.0 and 1252.0, can be set to the frequencies array object. 
        ///      Values less than 40.0 will be set to 0.0. Values greater than 1252.0 will be set to 1252.0.
        ///      Values set will be rounded to the nearest integer.
        /// </summary>

        public static void VibrateHD( int index, VibrateDeviceHD vibrateDeviceHD, float lowAmplitude, 
            float lowFrequency, float highAmplitude, float highFrequency) {
            if( index < 0 || index >= GamePad.Count || !vibrationEnabled)
                return;
        }

        /// <summary>
        /// Sets both the hardware gate and the public flag together.
        /// </summary>
        public static void AllowVibrate( bool allow) {
            if( !allow) {
                StopVibrate();
            }

            m_allowVibrate = allow;
            vibrationEnabled = allow;
        }

        /// <summary>
        /// Clears the stored strength of every slot, then pushes zero to the hardware through
        /// Vibrate.
        /// </summary>
        public static void StopVibrate() {
            for(int i=0; i < GamePad.m_maxNumGamepads; ++i) {
                m_vibrateValuesStrong[i] = 0.0f;
                m_vibrateValuesWeak[i]   = 0.0f;

                Vibrate( i, VibrateRotor.Strong, m_vibrateValuesStrong[i]);
                Vibrate( i, VibrateRotor.Weak  , m_vibrateValuesWeak[i]);
            }
        }

        /// <summary>
        /// The color is only stored here. It reaches the pad on the next LateUpdate.
        /// </summary>
        public static void SetLightColor( int index, Color color) {
            if( index < 0 || index >= GamePad.Count) {
                return;
            }
            m_lightColors[index] = color;
            m_updateLights[index]= true;
        }

        /// <summary>
        /// The intensity is sent as the alpha of the light color.
        /// </summary>
        public static void SetLightIntensity( int index, float intensity) {
            if( index < 0 || index >= GamePad.Count) {
                return;
            }
            m_lightIntensitiesValue[index] = intensity;
            m_updateLights[index] = true;
        }

        /// <summary>
        /// An out-of-range index reads as black.
        /// </summary>
        public static Color GetLightColor( int index) {
            if( index < 0 || index >= GamePad.Count) {
                return Color.black;
            }
            return m_lightColors[index];
        }

        /// <summary>
        /// An out-of-range index reads as zero intensity.
        /// </summary>
        public static float GetLightIntensity( int index) {
            if( index < 0 || index >= GamePad.Count) {
                return 0.0f;
            }
            return m_lightIntensitiesValue[index];
        }

        /// <summary>
        /// Calls LateUpdate straight away so the lights go dark without waiting for the frame's
        /// update.
        /// </summary>
        public static void TurnOffAllLights() {
            for(int i=0; i < GamePad.m_maxNumGamepads; ++i) {
                SetLightColor( i, Color.black);
            }
            LateUpdate();
        }

        public static bool IsAnyGamePadConnected() {
            return numGamepadsConnected > 0;
        }

        #region Buttons To Names

        /// <summary>
        /// This relies on the shared slot layout of the button enums. The integer value is kept,
        /// not the label.
        /// </summary>
        public static GamePad.PS4Button GetPS4Button( GamePad.Xbox360Button button) {
            return (GamePad.PS4Button)button;
        }

        public static GamePad.SwitchMainControllerButton GetSwitchMainControllerButton(GamePad.Xbox360Button button) {
            return (GamePad.SwitchMainControllerButton)button;
        }

        public static GamePad.SwitchJoyConButton GetSwitchJoyConButton( GamePad.Xbox360Button button) {
            return (GamePad.SwitchJoyConButton)button;
        }
        #endregion

        #region Controller Related

        /// <summary>
        /// Checks if controller is a DualShock 
        /// </summary>
        public static bool IsPlayStationController( Controller controller) {
            if( controller == null)
                return false;
            return IsPlayStationController( controller.name);
        }

        /// <summary>
        /// Checks if controller is a DualShock 
        /// </summary>
        public static bool IsPlayStationController( string controllerName) {
            // This is a case-insensitive substring test on the Rewired controller name.
            string lowerCase = controllerName.ToLower();
            return lowerCase.Contains("sony") || lowerCase.Contains("dualshock");
        }

        /// <summary>
        /// Checks if controller is DualShock 4
        /// </summary>
        public static bool IsDualShock4Controller( string controllerName) {
            string lowerCase = controllerName.ToLower();
            return lowerCase.Contains("dualshock 4");
        }

        /// <summary>
        /// Checks if controller is DualShock 3
        /// </summary>
        public static bool IsDualShock3Controller( string controllerName) {
            string lowerCase = controllerName.ToLower();
            return lowerCase.Contains("playstation(r)3");
        }

        /// <summary>
        /// Checks if controller is XboxOne
        /// </summary>
        public static bool IsXboxOneController( string controllerName) {
            return false;
        }

        /// <summary>
        /// Checks if controller is an Xbox360 Wired Controller
        /// </summary>
        public static bool IsXboxWiredController( string controllerName) {
            string lowerCase = controllerName.ToLower();
            return lowerCase.Contains("xbox 360");
        }

        /// <summary>
        /// Checks if controller is an Xbox360 Wireless Controller
        /// </summary>
        public static bool IsXboxWirelessController( string controllerName) {
            string lowerCase = controllerName.ToLower();
            return lowerCase.Contains("xinput");
        }

        /// <summary>
        /// Checks if controller is an SWITCH Controller
        /// </summary>
        public static bool IsSwitchController( Controller controller) {
            return PlatformUtils.isNintendoSwitch;
        }

        /// <summary>
        /// Checks if controller is an SWITCH Controller 
        /// </summary>
        public static bool IsSwitchIndividualJoyconController( Controller controller) {
            if( controller == null)
                return false;
            string controllerName = controller.name;
            return IsSwitchJoyconLController( controllerName)
                || IsSwitchJoyconRController( controllerName);
        }

        /// <summary>
        /// Checks if controller is an SWITCH Controller 
        /// </summary>
        public static bool IsSwitchIndividualJoyconController( string controllerName) {
            return IsSwitchJoyconLController( controllerName)
                || IsSwitchJoyconRController( controllerName);
        }

        /// <summary>
        /// Checks if controller is an SWITCH Controller (Joy-Con L)
        /// </summary>
        public static bool IsSwitchJoyconLController( string controllerName) {
            // This is an exact, case-sensitive match on the full name.
            return controllerName.Equals( "Nintendo Joy-Con (L)");
        }

        /// <summary>
        /// Checks if controller is an SWITCH Controller (Joy-Con R)
        /// </summary>
        public static bool IsSwitchJoyconRController( string controllerName) {
            return controllerName.Equals( "Nintendo Joy-Con (R)");
        }

        /// <summary>
        /// Order matters here. On Switch, every name that is not a single Joy-Con counts as armed
        /// Joy-Cons. "xbox 360" is tested before "xinput", so a name containing both is treated as
        /// wired.
        /// </summary>
        public static GamePad.Model DetermineGamePadModel( string controllerName) {
            if( PlatformUtils.isNintendoSwitch) {
                if( IsSwitchJoyconLController( controllerName))
                    return GamePad.Model.SwitchJoyconL;
                if( IsSwitchJoyconRController( controllerName))
                    return GamePad.Model.SwitchJoyconR;

                return GamePad.Model.SwitchArmedJoyCons;
            }

            if( IsDualShock4Controller( controllerName))
                return GamePad.Model.DualShock4;

            if( IsDualShock3Controller( controllerName))
                return GamePad.Model.DualShock3;

            if( IsXboxOneController( controllerName))
                return GamePad.Model.XboxOne;

            if( IsXboxWiredController( controllerName))
                return GamePad.Model.Xbox360Wired;
            
            if( IsXboxWirelessController( controllerName))
                return GamePad.Model.Xbox360Wireless;

            if( IsSwitchJoyconLController( controllerName))
                return GamePad.Model.SwitchJoyconL;

            if( IsSwitchJoyconRController( controllerName))
                return GamePad.Model.SwitchJoyconR;

            return GamePad.Model.Generic;
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// The event is raised only for joysticks. Keyboard and mouse changes are ignored.
        /// </summary>
        protected static void OnControllerConnected( ControllerStatusChangedEventArgs args) {
            if( args.controllerType == ControllerType.Joystick) {
                AddGamePad( args.name, args.controllerId);

            onControllerConected.Dispatch();
            }
        }

        protected static void OnControllerDisconnected( ControllerStatusChangedEventArgs args) {
            if( args.controllerType == ControllerType.Joystick) {
                RemoveGamePad( args.controllerId);

                onControllerDisconected.Dispatch();
            }
        }

        /// <summary>
        /// The index is the Rewired controller id and is used directly as the slot; an id past the
        /// player slots is left out. A Generic pad adds to the total only: it raises no model
        /// counter and keeps the slot's previous rumble scale.
        /// </summary>
        static void AddGamePad( string name, int index) {
            if( index >= m_controllerModel.Length)
                return;
            m_controllerModel[index] = DetermineGamePadModel( name);
            
            switch( m_controllerModel[index]) {
                case GamePad.Model.DualShock4:
                    m_vibrateIntensitiesValue[index] = 0.6f;
                    numPlaystation4Gamepads ++;
                    break;

                case GamePad.Model.DualShock3:
                    m_vibrateIntensitiesValue[index]     = 0.6f;
                    numPlaystation3Gamepads ++;
                    break;

                case GamePad.Model.XboxOne:
                    m_vibrateIntensitiesValue[index] = 1.0f;
                    numXboxOneGamepads ++;
                    break;

                case GamePad.Model.Xbox360Wired:
                    m_vibrateIntensitiesValue[index] = 0.5f;
                    numXbox360Gamepads ++;
                    break;

                case GamePad.Model.Xbox360Wireless:
                    m_vibrateIntensitiesValue[index]     = 1.0f;
                    numXbox360Gamepads ++;
                    break;

                case GamePad.Model.SwitchJoyconL:
                    m_vibrateIntensitiesValue[index]     = 1.0f;
                    numSwitchJoyconLGamepads ++;
                    break;

                case GamePad.Model.SwitchJoyconR:
                    m_vibrateIntensitiesValue[index]     = 1.0f;
                    numSwitchJoyconRGamepads ++;
                    break;

                case GamePad.Model.SwitchArmedJoyCons:
                    m_vibrateIntensitiesValue[index]     = 1.0f;
                    numSwitchMainGamePads ++;
                    break;
            }
            numGamepadsConnected ++;
        }

        /// <summary>
        /// Decrements the same counter that AddGamePad raised, then marks the slot as None. A
        /// Generic pad lowers only the total.
        /// </summary>
        static void RemoveGamePad( int index) {
            if( index >= m_controllerModel.Length)
                return;
            switch( m_controllerModel[index]) {
                case GamePad.Model.DualShock4:
                    numPlaystation4Gamepads --;
                    break;

                case GamePad.Model.DualShock3:
                    numPlaystation3Gamepads --;
                    break;

                case GamePad.Model.XboxOne:
                    numXboxOneGamepads --;
                    break;

                case GamePad.Model.Xbox360Wireless:
                case GamePad.Model.Xbox360Wired:
                    numXbox360Gamepads --;
                    break;

                case GamePad.Model.SwitchJoyconL:
                    numSwitchJoyconLGamepads --;
                    break;

                case GamePad.Model.SwitchJoyconR:
                    numSwitchJoyconRGamepads --;
                    break;

                case GamePad.Model.SwitchArmedJoyCons:
                    numSwitchMainGamePads --;
                    break;
            }
            m_controllerModel[index] = GamePad.Model.None;
            numGamepadsConnected --;
        }
#endregion

        /// <summary>
        /// There is no bounds check. After a disconnect this returns None.
        /// </summary>
        public static GamePad.Model GetModel( int index) {
            return m_controllerModel[index];
        }

        /// <summary>
        /// Only slots with a pending change and at least one joystick are touched. Only pads
        /// exposing the DualShock 4 extension get a color.
        /// </summary>
        public static void LateUpdate() {
            for( int i=0; i < GamePad.m_maxNumGamepads; ++i) {
                if( m_updateLights[i] 
                    && ReInput.players.Players[i].controllers.joystickCount > 0) {
                    Joystick joystick = ReInput.players.Players[i].controllers.Joysticks[0];
                    Rewired.ControllerExtensions.DualShock4Extension extension = joystick.GetExtension<Rewired.ControllerExtensions.DualShock4Extension>();
                    if( extension != null) {
                        Color color = new Color( m_lightColors[i].r, m_lightColors[i].g, 
                            m_lightColors[i].b, m_lightIntensitiesValue[i]);
                        extension.SetLightColor( color);
                    }
                    // The flag is cleared even when the pad has no light extension, so that slot
                    // is not retried every frame.
                    m_updateLights[i] = false;
                }
            }
        }
    }
}
