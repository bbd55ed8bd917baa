/*
 * Reads one player's input from Rewired, from an AI brain, or from nothing, and turns it each
 * frame into cached button and stick values that gameplay scripts query. Update saves the previous
 * frame's buttons and then calls UpdateControls, so the Down and Up getters compare this frame
 * with the last. Init must run first: it wires the owner's components, picks the controller by
 * index, builds the gamepad light animations and subscribes to pause events that swap the enabled
 * Rewired maps. The script-based getters return false or zero while PlayerInput reports the asking
 * script as locked.
 */
using System;
using UnityEngine;
using lemon;
using Rewired;
using System.Collections.Generic;

namespace flatHeroes
{
	public class PlayerController : MonoBehaviour
	{
		public MenuInput.ControllerType type { get; private set; }
		public PlayerAIInterface playerAIInterface = null;
		/// <summary>
		/// Set in UpdateControls from whichever jump binding was held, main or alt. The attack
		/// counterpart starts at the enum's first value, ZXC.
		/// </summary>
		public KeyboardMode lastJumpKeyboadMode = KeyboardMode.SpaceCtrlShift;
		public KeyboardMode lastAttackKeyboadMode;
		/// <summary>
		/// True after a frame in which a gamepad or keyboard player held a button, or pushed a
		/// stick past the threshold used at the end of UpdateControls.
		/// </summary>
		public bool gotInputLastFrame = false;

		/// <summary>
		/// Rewired action names, filled in Init and read by the axis getters and the Get...Input
		/// button helpers.
		/// </summary>
		private string m_inputHorizontal;
		private string m_inputVertical;
		private string m_inputAimHorizontal;
		private string m_inputAimVertical;
		private string m_inputTauntVertical;
		private string m_inputTauntHorizontal;
		private string m_inputJump;
		private string m_inputCharge;
		private string m_inputAttack;

		protected PlayerInput m_playerInput = null;
		public PlayerStats m_owner = null;
		protected PlayerMovement m_playerMovement = null;
		protected Charge m_charge = null;
		protected AttackCircle m_attackCircle = null;
		protected RangeAttack m_rangeAttack = null;

		protected bool m_jumpButton = false;
		protected bool m_attackButton = false;
		protected bool m_chargeButton = false;
		protected Vector2 m_movement = new Vector2();
		protected Vector2 m_aiming = new Vector2();
		protected Vector2 m_taunt = new Vector2();
		/// <summary>
		/// Button states from the frame before, copied at the top of Update. The edge getters rely
		/// on this copy happening before UpdateControls overwrites the current values.
		/// </summary>
		bool m_jumpButtonPreviousFrame = false;
		bool m_attackButtonPreviousFrame = false;
		bool m_chargeButtonPreviousFrame = false;

		public bool isControllerAssigned { get; private set; }

		public Rewired.Player rewiredPlayer = null;
		/// <summary>
		/// When this is not null, reads merge the first four Rewired players instead of using
		/// rewiredPlayer. It is filled only under the controlPlayer1WithAllGamepads test setting.
		/// </summary>
		public Rewired.Player[] rewiredPlayers = null;

		/// <summary>
		/// Played on assignment: the gamepad light fades to the player's palette color while its
		/// intensity rises and falls.
		/// </summary>
		ActionParallelList m_onControllerAssigned = null;
		GamepadLightInterpolation m_gamepadAssignedColorLight = null;
		GamepadLightIntensityInterpolation m_gamepadAssignedIntensityLightIn = null;
		GamepadLightIntensityInterpolation m_gamepadAssignedIntensityLightOut = null;
		public float controllerAssignAnimationTime = 0.3f;

		/// <summary>
		/// Played on unassignment: the light fades to the background color while its intensity
		/// drops.
		/// </summary>
		ActionParallelList m_onControllerUnassigned = null;
		GamepadLightInterpolation m_playerColorLightOut = null;
		GamepadLightIntensityInterpolation m_playerIntensityLightOut = null;
		public float controllerUnassignAnimationTime = 0.2f;

		public void Init( PlayerStats owner )
		{
			m_owner = owner;
			m_playerInput = m_owner.c_playerInput;
			m_playerMovement = m_owner.c_playerMovement;
			m_charge = m_owner.c_charge;
			m_attackCircle = m_owner.c_attackCircle;
			m_rangeAttack = m_owner.c_rangeAttack;

			// The owner's controller index sets type and rewiredPlayer before anything reads
			// input.
			SetControllerIndex( m_owner.GetControllerIndex() );
			SetGamePadLight( Color.black, 1f );

			m_inputHorizontal = "MoveHorizontal";
			m_inputVertical = "MoveVertical";
			m_inputJump = "Jump";
			m_inputAttack = "Attack";
			m_inputCharge = "Charge";
			m_inputAimHorizontal = "AimHorizontal";
			m_inputAimVertical = "AimVertical";
			m_inputTauntHorizontal = "TauntHorizontal";
			m_inputTauntVertical = "TauntVertical";

			m_gamepadAssignedColorLight = new GamepadLightInterpolation( 0, Color.black, controllerAssignAnimationTime, lemon.Ease.OutQuad );
			m_gamepadAssignedIntensityLightIn = new GamepadLightIntensityInterpolation( 0, 0.6f, controllerAssignAnimationTime * 0.5f, lemon.Ease.OutBack );
			m_gamepadAssignedIntensityLightOut = new GamepadLightIntensityInterpolation( 0, 0.6f, 0.2f, controllerAssignAnimationTime * 0.5f, lemon.Ease.OutBack );
			ActionList intensityList = new ActionList();
			intensityList.Add( m_gamepadAssignedIntensityLightIn );
			intensityList.Add( m_gamepadAssignedIntensityLightOut );

			m_onControllerAssigned = new ActionParallelList();
			m_onControllerAssigned.Add( m_gamepadAssignedColorLight );
			// The intensity pulse starts after 30% of the assign time, which is 0.09 s with the
			// default 0.3 s. Its two halves of 0.15 s run one after the other, while the color
			// fade runs from the start.
			m_onControllerAssigned.AddWithDelay( intensityList, controllerAssignAnimationTime * 0.3f );

			m_playerColorLightOut = new GamepadLightInterpolation( 0, Color.black, controllerUnassignAnimationTime, lemon.Ease.OutQuad );
			m_playerIntensityLightOut = new GamepadLightIntensityInterpolation( 0, 0.2f, controllerUnassignAnimationTime, lemon.Ease.OutBack );

			m_onControllerUnassigned = new ActionParallelList();
			m_onControllerUnassigned.Add( m_playerColorLightOut );
			m_onControllerUnassigned.Add( m_playerIntensityLightOut );

			// Puts every player in the unassigned state at start: isControllerAssigned becomes
			// false and the light fades out.
			OnControllerUnassigned();

			// Entering and leaving pause switch which Rewired maps are enabled; both handlers do
			// nothing while rewiredPlayer is null.
			PauseManager.onPauseEnter.Subscribe( SetPauseControls );
			PauseManager.onPauseExit.Subscribe( SetExitPauseControls );
		}

		void Update()
		{
			// Saved before UpdateControls so that GetJumpDown and the other edge getters see both
			// frames.
			m_jumpButtonPreviousFrame = m_jumpButton;
			m_attackButtonPreviousFrame = m_attackButton;
			m_chargeButtonPreviousFrame = m_chargeButton;
			UpdateControls();
		}

		public void SetControllerMaps( List<string> maps )
		{
			if( rewiredPlayer != null )
			{
				// Joystick maps are used by default; on desktop with no joystick attached, the
				// keyboard maps are enabled instead.
				ControllerType controllerType = ControllerType.Joystick;

				IList<CustomController> controllers = rewiredPlayer.controllers.CustomControllers;
				for( int c = 0; c < controllers.Count; c++ ) controllers[ c ].enabled = false;

				if( PlatformUtils.IsDesktopPlatform() && rewiredPlayer.controllers.joystickCount == 0 )
				{
					controllerType = ControllerType.Keyboard;
				}

				// Disabling all maps first leaves only the named categories active, each in the
				// Default layout.
				rewiredPlayer.controllers.maps.SetAllMapsEnabled( false );
				for( int a = 0; a < maps.Count; a++ )
				{
					rewiredPlayer.controllers.maps.SetMapsEnabled( true, controllerType, "Default", maps[ a ] );
				}
			}
		}

		/// <summary>
		/// While paused, both the Menu and Game maps are active for the player's device type; AI
		/// and None types get neither.
		/// </summary>
		void SetPauseControls( lemon.Event caller )
		{
			if( rewiredPlayer != null )
			{
				// Gamepad
				if( type == MenuInput.ControllerType.GamePad )
				{
					rewiredPlayer.controllers.maps.SetAllMapsEnabled( false );
					rewiredPlayer.controllers.maps.SetMapsEnabled( true, ControllerType.Joystick, "Default", "Menu" );
					rewiredPlayer.controllers.maps.SetMapsEnabled( true, ControllerType.Joystick, "Default", "Game" );
				}
				// Keyboard
				else if( type == MenuInput.ControllerType.MouseKeyboard )
				{
					rewiredPlayer.controllers.maps.SetAllMapsEnabled( false );
					rewiredPlayer.controllers.maps.SetMapsEnabled( true, ControllerType.Keyboard, "Default", "Menu" );
					rewiredPlayer.controllers.maps.SetMapsEnabled( true, ControllerType.Keyboard, "Default", "Game" );
				}

				// The Debug and SlidePresentation maps are added on joystick maps whatever the
				// device type.
				if( Publishing.Get().build == Publishing.Build.Debug )
				{
					rewiredPlayer.controllers.maps.SetMapsEnabled( true, ControllerType.Joystick, "Default", "Debug" );
				}

				if( Game.Get().isPresentation )
				{
					rewiredPlayer.controllers.maps.SetMapsEnabled( true, ControllerType.Joystick, "Default", "SlidePresentation" );
				}
			}
		}

		/// <summary>
		/// Leaving pause keeps only the Game map for the device, plus the same Debug and
		/// presentation extras.
		/// </summary>
		void SetExitPauseControls( lemon.Event caller )
		{
			if( rewiredPlayer != null )
			{
				// Gamepad
				if( type == MenuInput.ControllerType.GamePad )
				{
					rewiredPlayer.controllers.maps.SetAllMapsEnabled( false );
					rewiredPlayer.controllers.maps.SetMapsEnabled( true, ControllerType.Joystick, "Default", "Game" );
				}
				// Keyboard
				else if( type == MenuInput.ControllerType.MouseKeyboard )
				{
					rewiredPlayer.controllers.maps.SetAllMapsEnabled( false );
					rewiredPlayer.controllers.maps.SetMapsEnabled( true, ControllerType.Keyboard, "Default", "Game" );
				}

				if( Publishing.Get().build == Publishing.Build.Debug )
				{
					rewiredPlayer.controllers.maps.SetMapsEnabled( true, ControllerType.Joystick, "Default", "Debug" );
				}

				if( Game.Get().isPresentation )
				{
					rewiredPlayer.controllers.maps.SetMapsEnabled( true, ControllerType.Joystick, "Default", "SlidePresentation" );
				}
			}
		}

		public void OnControllerAssigned()
		{
			isControllerAssigned = true;
			// Gamepad slots are zero based while controller indices start at 1, so controller 2
			// lights pad slot 1.
			int gamepadIndex = m_owner.GetControllerIndex() - 1;

			// The unassign fade is stopped first so the two animations do not both drive the
			// light.
			m_onControllerUnassigned.Stop();

			m_gamepadAssignedColorLight.controllerIndex = gamepadIndex;
			// The target color is the player's color in the current palette, read at the moment of
			// assignment.
			m_gamepadAssignedColorLight.end = StyleManager.currentPalette.players[ m_owner.GetPlayerIndex() ];
			m_gamepadAssignedIntensityLightIn.controllerIndex = gamepadIndex;
			m_gamepadAssignedIntensityLightOut.controllerIndex = gamepadIndex;

			m_onControllerAssigned.Execute();


			// Outside a game the maps are left as they are. In a game they are set to match
			// whether the game is paused right now.
			if( Game.Get().GetState() == Game.State.InGame )
			{
				if( PauseManager.Get().isPaused )
				{
					SetPauseControls( null );
				}
				else
				{
					SetExitPauseControls( null );
				}
			}
		}

		public void OnControllerUnassigned()
		{
			isControllerAssigned = false;
			int gamepadIndex = m_owner.GetControllerIndex() - 1;

			// The assign animation is stopped so it cannot fight this fade toward the palette
			// background color.
			m_onControllerAssigned.Stop();

			m_playerColorLightOut.controllerIndex = gamepadIndex;
			m_playerColorLightOut.end = StyleManager.currentPalette.background;
			m_playerIntensityLightOut.controllerIndex = gamepadIndex;

			m_onControllerUnassigned.Execute();
		}

		public void SetIAController()
		{
			// Any index of -2 or lower is treated as AI in SetControllerIndex.
			SetControllerIndex( -2 );
		}

		public void SetControllerGamepad( int controllerIndex )
		{
			SetControllerIndex( controllerIndex );
		}

		public void SetControllerMouseAndKeyboard()
		{
			// Passes index 5; MenuInput.GetType decides which type that becomes.
			SetControllerIndex( 5 );
		}

		public void SetControllerIndex( int controllerIndex )
		{
			// This test setting replaces any requested index, AI indices included, with controller
			// 1.
			if( TestSettings.Get().controlAllPlayersWithGamePad1 )
			{
				controllerIndex = 1;
			}

			MenuInput.ControllerType controllerType = MenuInput.GetType( controllerIndex );
			type = controllerType;
			// For these indices the type from MenuInput.GetType is replaced by AIBrain. The AI
			// components are added only once, guarded by playerAIInterface, so a later switch back
			// to AI reuses them.
			if( controllerIndex <= -2 ) // IA
			{
				type = MenuInput.ControllerType.AIBrain;

				if( playerAIInterface == null )
				{
					playerAIInterface = gameObject.AddComponent<PlayerAIInterface>();
					gameObject.AddComponent<PlayerAIBrain>();
				}
			}
			else
			{
				// Rewired players are zero based, so controller index 1 maps to Rewired player 0.
				rewiredPlayer = ReInput.players.GetPlayer( controllerIndex - 1 );

				// Collects the first four Rewired players; once this is set, every axis and button
				// read merges them.
				if( TestSettings.Get().controlPlayer1WithAllGamepads )
				{
					rewiredPlayers = new Rewired.Player[ 4 ];
					for( int a = 0; a < 4; a++ )
					{
						rewiredPlayers[ a ] = ReInput.players.GetPlayer( a );
					}
				}
			}
		}

		public static bool IsKeyboardController( int controllerIndex )
		{
			// True only on desktop platforms, and only for index 4.
			return PlatformUtils.IsDesktopPlatform() && controllerIndex == 4;
		}

		public void SetControllerNone()
		{
			// Clearing rewiredPlayer makes the pause handlers and SetControllerMaps skip this
			// player. UpdateControls leaves the cached values unchanged for the None type.
			type = MenuInput.ControllerType.None;
			rewiredPlayer = null;
		}

		public bool IsAI()
		{
			// Needs both an AI index on the owner and no Rewired player, so a player that kept a
			// Rewired player from an earlier assignment does not count as AI.
			return m_owner.GetControllerIndex() <= -2 && rewiredPlayer == null;
		}

		public void RegisterInput( Behaviour script )
		{
			// Forwards to PlayerInput, which the getters below query through IsScriptLocked.
			m_playerInput.RegisterInput( script );
		}

		public void SetGamePadLight( Color color, float intensity )
		{
			// Uses the same slot, controller index minus one, as the assign and unassign
			// animations.
			int gamPadIndex = m_owner.GetControllerIndex() - 1;
			GamePad.SetLightColor( gamPadIndex, color );
			GamePad.SetLightIntensity( gamPadIndex, intensity );
		}

		public class HasADS4GamePadConditionalAction : ConditionalAction
		{
			public PlayerController playerController = null;

			public HasADS4GamePadConditionalAction( PlayerController playerController, lemon.Action actionA, lemon.Action actionB )
				: base( actionA, actionB )
			{
				this.playerController = playerController;
			}

			/// <summary>
			/// Supplies the condition to ConditionalAction: true when the player's first joystick
			/// exposes a DualShock4 extension.
			/// </summary>
			protected override bool ConditionCheck()
			{
				return playerController.GetDualShockExtension() != null;
			}
		}

		public Rewired.ControllerExtensions.DualShock4Extension GetDualShockExtension()
		{
			// Only the first joystick is checked. With no Rewired player or no joystick attached,
			// the result is null.
			if( rewiredPlayer != null && rewiredPlayer.controllers.joystickCount > 0 )
			{
				return rewiredPlayer.controllers.Joysticks[ 0 ].GetExtension<Rewired.ControllerExtensions.DualShock4Extension>();
			}

			return null;
		}

		public enum KeyboardMode
		{
			ZXC,
			SpaceCtrlShift,
		}

		public bool GetJump( Behaviour scriptAsking )
		{
			bool jumpButton = m_jumpButton;
			jumpButton &= !m_playerInput.IsScriptLocked( scriptAsking );
			return jumpButton;
		}

		public bool GetJumpDown( Behaviour scriptAsking )
		{
			// A press edge: held this frame and not in the previous one, as saved by Update.
			bool jumpButtonDown = m_jumpButton && !m_jumpButtonPreviousFrame;
			jumpButtonDown &= !m_playerInput.IsScriptLocked( scriptAsking );
			return jumpButtonDown;
		}

		public bool GetJumpUp( Behaviour scriptAsking )
		{
			// A release edge: held last frame and not now. A locked script sees false for presses
			// and releases alike.
			bool jumpButtonDown = !m_jumpButton && m_jumpButtonPreviousFrame;
			jumpButtonDown &= !m_playerInput.IsScriptLocked( scriptAsking );
			return jumpButtonDown;
		}

		public bool GetAttack( Behaviour scriptAsking )
		{
			bool attackButton = m_attackButton;
			attackButton &= !m_playerInput.IsScriptLocked( scriptAsking );
			return attackButton;
		}

		public bool GetAttackDown( Behaviour scriptAsking )
		{
			bool attackButtonDown = m_attackButton && !m_attackButtonPreviousFrame;
			attackButtonDown &= !m_playerInput.IsScriptLocked( scriptAsking );
			return attackButtonDown;
		}

		public bool GetAttackUp( Behaviour scriptAsking )
		{
			bool attackButtonUp = !m_attackButton && m_attackButtonPreviousFrame;
			attackButtonUp &= !m_playerInput.IsScriptLocked( scriptAsking );
			return attackButtonUp;
		}

		public bool GetCharge( Behaviour scriptAsking )
		{
			bool chargeButton = m_chargeButton;
			chargeButton &= !m_playerInput.IsScriptLocked( scriptAsking );
			return chargeButton;
		}

		public bool GetChargeDown( Behaviour scriptAsking )
		{
			bool chargeButtonDown = m_chargeButton && !m_chargeButtonPreviousFrame;
			chargeButtonDown &= !m_playerInput.IsScriptLocked( scriptAsking );
			return chargeButtonDown;
		}

		public bool GetChargeUp( Behaviour scriptAsking )
		{
			bool chargeButtonUp = !m_chargeButton && m_chargeButtonPreviousFrame;
			chargeButtonUp &= !m_playerInput.IsScriptLocked( scriptAsking );
			return chargeButtonUp;
		}

		public Vector2 GetMovement( Behaviour scriptAsking )
		{
			// A locked script reads a neutral stick rather than the cached value.
			if( m_playerInput.IsScriptLocked( scriptAsking ) )
				return Vector2.zero;

			return m_movement;
		}

		public Vector2 GetAiming( Behaviour scriptAsking )
		{
			if( m_playerInput.IsScriptLocked( scriptAsking ) )
				return Vector2.zero;

			return m_aiming;
		}

		public Vector2 GetTaunt( Behaviour scriptAsking )
		{
			if( m_playerInput.IsScriptLocked( scriptAsking ) )
				return Vector2.zero;

			return m_taunt;
		}

		public float GetHorizontalInput()
		{
			// In merge mode, the axis with the largest magnitude wins and keeps its sign. For
			// example, readings -0.8, 0.5, 0 and 0 give -0.8. On a tie, the earlier player is
			// kept.
			if( rewiredPlayers != null )
			{
				float axis = 0f;
				for( int a = 0; a < 4; a++ )
				{
					float newAxis = rewiredPlayers[ a ].GetAxis( m_inputHorizontal );
					if( Mathf.Abs( newAxis ) > Mathf.Abs( axis ) ) axis = newAxis;
				}

				return axis;
			}
			else
			{
				// With no Rewired player, as for AI or None, this axis reads zero.
				if( rewiredPlayer == null )
					return 0f;

				return rewiredPlayer.GetAxis( m_inputHorizontal );
			}
		}

		public float GetVerticalInput()
		{
			if( rewiredPlayers != null )
			{
				float axis = 0f;
				for( int a = 0; a < 4; a++ )
				{
					float newAxis = rewiredPlayers[ a ].GetAxis( m_inputVertical );
					if( Mathf.Abs( newAxis ) > Mathf.Abs( axis ) ) axis = newAxis;
				}

				return axis;
			}
			else
			{
				if( rewiredPlayer == null )
					return 0f;

				return rewiredPlayer.GetAxis( m_inputVertical );
			}
		}

		public float GetAimHorizontalInput()
		{
			if( rewiredPlayers != null )
			{
				float axis = 0f;
				for( int a = 0; a < 4; a++ )
				{
					float newAxis = rewiredPlayers[ a ].GetAxis( m_inputAimHorizontal );
					if( Mathf.Abs( newAxis ) > Mathf.Abs( axis ) ) axis = newAxis;
				}

				return axis;
			}
			else
			{
				return rewiredPlayer.GetAxis( m_inputAimHorizontal );
			}
		}

		public float GetAimVerticalInput()
		{
			if( rewiredPlayers != null )
			{
				float axis = 0f;
				for( int a = 0; a < 4; a++ )
				{
					float newAxis = rewiredPlayers[ a ].GetAxis( m_inputAimVertical );
					if( Mathf.Abs( newAxis ) > Mathf.Abs( axis ) ) axis = newAxis;
				}

				return axis;
			}
			else
			{
				return rewiredPlayer.GetAxis( m_inputAimVertical );
			}
		}

		public float GetTauntHorizontalInput()
		{
			if( rewiredPlayers != null )
			{
				float axis = 0f;
				for( int a = 0; a < 4; a++ )
				{
					float newAxis = rewiredPlayers[ a ].GetAxis( m_inputTauntHorizontal );
					if( Mathf.Abs( newAxis ) > Mathf.Abs( axis ) ) axis = newAxis;
				}

				return axis;
			}
			else
			{
				return rewiredPlayer.GetAxis( m_inputTauntHorizontal );
			}
		}

		public float GetTauntVerticalInput()
		{
			if( rewiredPlayers != null )
			{
				float axis = 0f;
				for( int a = 0; a < 4; a++ )
				{
					float newAxis = rewiredPlayers[ a ].GetAxis( m_inputTauntVertical );
					if( Mathf.Abs( newAxis ) > Mathf.Abs( axis ) ) axis = newAxis;
				}

				return axis;
			}
			else
			{
				return rewiredPlayer.GetAxis( m_inputTauntVertical );
			}
		}

		/// <summary>
		/// Reads a Rewired button edge or hold directly, bypassing the cached frame values and
		/// script locks. In merge mode it is true if any of the four players reports it.
		/// </summary>
		bool GetButtonStatus( string name, ButtonStatus mode )
		{
			switch( mode )
			{
				case ButtonStatus.Down:
					if( rewiredPlayers != null )
					{
						bool status = false;
						for( int a = 0; a < 4; a++ ) status |= rewiredPlayers[ a ].GetButtonDown( name );
						return status;
					}
					else
					{
						return rewiredPlayer.GetButtonDown( name );
					}
				case ButtonStatus.Pressed:
					if( rewiredPlayers != null )
					{
						bool status = false;
						for( int a = 0; a < 4; a++ ) status |= rewiredPlayers[ a ].GetButton( name );
						return status;
					}
					else
					{
						return rewiredPlayer.GetButton( name );
					}
				case ButtonStatus.Up:
					if( rewiredPlayers != null )
					{
						bool status = false;
						for( int a = 0; a < 4; a++ ) status |= rewiredPlayers[ a ].GetButtonUp( name );
						return status;
					}
					else
					{
						return rewiredPlayer.GetButtonUp( name );
					}
			}
			return false;
		}

		public bool GetJumpInput( ButtonStatus mode )
		{
			return GetButtonStatus( m_inputJump, mode );
		}

		public bool GetChargeInput( ButtonStatus mode )
		{
			return GetButtonStatus( m_inputCharge, mode );
		}

		public bool GetAttackInput( ButtonStatus mode )
		{
			return GetButtonStatus( m_inputAttack, mode );
		}

		/// <summary>
		/// Refreshes the cached inputs once per frame from the source that matches type.
		/// </summary>
		protected virtual void UpdateControls()
		{
			switch( type )
			{
				case MenuInput.ControllerType.AIBrain:
					// The AI values are copied first, and only then is RestoreValues called on the
					// interface.
					m_jumpButton = playerAIInterface.jumpButton;
					m_attackButton = playerAIInterface.attackButton;
					m_chargeButton = playerAIInterface.chargeButton;
					m_movement = playerAIInterface.movement;
					m_aiming = playerAIInterface.aiming;
					playerAIInterface.RestoreValues();

					break;

				case MenuInput.ControllerType.GamePad:
				case MenuInput.ControllerType.MouseKeyboard:

					if( rewiredPlayers == null )
					{
						// Buttons are read here by literal action names, while the axes use the
						// names stored in Init.
						bool jump = rewiredPlayer.GetButton( "Jump" );
						bool jumpAlt = rewiredPlayer.GetButton( "JumpAlt" );

						bool attack = rewiredPlayer.GetButton( "Attack" );
						bool attackAlt = rewiredPlayer.GetButton( "AttackAlt" );

						// When both bindings are held, the main one sets the mode.
						if( jump )
						{
							lastJumpKeyboadMode = KeyboardMode.SpaceCtrlShift;
						}
						else if( jumpAlt )
						{
							lastJumpKeyboadMode = KeyboardMode.ZXC;
						}

						if( attack )
						{
							lastAttackKeyboadMode = KeyboardMode.SpaceCtrlShift;
						}
						else if( attackAlt )
						{
							lastAttackKeyboadMode = KeyboardMode.ZXC;
						}

						m_jumpButton = jump || jumpAlt;
						m_attackButton = attack || attackAlt;
						m_chargeButton = rewiredPlayer.GetButton( "Charge" );
					}
					else
					{
						// Merge mode reads only the main Jump, Attack and Charge actions, skipping
						// the alt bindings and the keyboard mode tracking.
						m_jumpButton = false;
						m_attackButton = false;
						m_chargeButton = false;
						for( int a = 0; a < 4; a++ )
						{
							m_jumpButton |= rewiredPlayers[ a ].GetButton( "Jump" );
							m_attackButton |= rewiredPlayers[ a ].GetButton( "Attack" );
							m_chargeButton |= rewiredPlayers[ a ].GetButton( "Charge" );
						}
					}

					m_movement = new Vector2( GetHorizontalInput(), GetVerticalInput() );
					if( Game.Get().isPresentation )
					{
						// In presentation mode, each axis gets a dead zone: x = 0.2 becomes 0,
						// while x = 0.5 stays 0.5. The axes are read again rather than taken from
						// m_movement.
						float threshold = 0.3f;
						float x = GetHorizontalInput();
						float y = GetVerticalInput();
						if( Mathf.Abs( x ) < threshold ) x = 0f;
						if( Mathf.Abs( y ) < threshold ) y = 0f;
						m_movement = new Vector2( x, y );
					}
					m_aiming = new Vector2( GetAimHorizontalInput(), GetAimVerticalInput() );
					m_taunt = new Vector2( GetTauntHorizontalInput(), GetTauntVerticalInput() );
					// Taunts are zeroed for mouse and keyboard players.
					if( type == MenuInput.ControllerType.MouseKeyboard ) m_taunt = Vector2.zero;

					break;

				// None leaves every cached value as it was.
				case MenuInput.ControllerType.None:
					break;
			}

			// A stick must pass about 0.32 in length to count: (0.3, 0) gives a squared length of
			// 0.09 and does not count, while (0.4, 0) gives 0.16 and does. AI input never sets
			// this flag.
			gotInputLastFrame = ( type == MenuInput.ControllerType.GamePad || type == MenuInput.ControllerType.MouseKeyboard )
				&& ( m_jumpButton || m_attackButton || m_chargeButton
					 || ( m_movement.sqrMagnitude > 0.1f )
					 || ( m_aiming.sqrMagnitude > 0.1f )
					 || ( m_taunt.sqrMagnitude > 0.1f )
				);
		}

		public InterfaceManager.IconSet GetIconSet()
		{
			if( type == MenuInput.ControllerType.MouseKeyboard )
			{
				return InterfaceManager.IconSet.KeyboardAndMouse;
			}
			else
			{
				// Any type other than mouse and keyboard asks GamePad for the model in slot
				// controller index minus one.
				GamePad.Model model = GamePad.GetModel( m_owner.GetControllerIndex() - 1 );
				return InterfaceManager.GetIconSet( model );
			}
		}
	}
}
