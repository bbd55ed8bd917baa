/*
 * Acts as the hub for one player: Init builds the player's two-sided mesh, hands itself to each
 * sibling component's Init, assigns a controller and pause button, and prebuilds the color-change
 * animation. It keeps per-player state that other code reads: kills per cause, deaths, the awesome
 * and frozen flags, the team and the controller index. Freeze, UnFreeze, Restart and the palette
 * methods forward to the components. SetMode switches between Player, Sticky, Icon and Off by
 * toggling the collider, the rigidbody and the components, and remembers a previous mode for
 * RestoreMode. Init must run first because it allocates the kill array and the action lists.
 */
using UnityEngine;
using lemon;
using lemon.flat;
using lemon.graphic;
using UnityEngine.UI;

namespace flatHeroes {
public class PlayerStats : MonoBehaviour {

	//
	// PlayerData
	//

	public class PlayerData : EventData {
		/// <summary>
		/// Lets event listeners reach the player that raised the event; Init points it back at this
		/// instance.
		/// </summary>
		public PlayerStats player;
	}

	//
	//
	//

	public static float defaultScale = 0.3f;
	public static string playerTag = "Player";
	/// <summary>
	/// Created once in Init and reused, so every dispatch carries the same object.
	/// </summary>
	public PlayerData playerEventData;

	//
	// KillCause
	//

	public enum KillCause {
		Attack,
		Bullet,
		DangerPlatform,
		Enemy,
		Replay,
		/// <summary>
		/// Count is not a real cause: it sizes m_kills and bounds every loop over it, so any new
		/// cause has to be declared before it.
		/// </summary>
		Count
	};

	//
	// Mode
	//

	
	public enum Mode {
		/// <summary>
		/// IsModeHud counts Sticky and Icon as HUD modes; Off also disables this behaviour and its
		/// collider.
		/// </summary>
		Player,
		Sticky,
		Icon,
		Off
	};

	/// <summary>
	/// The mode RestoreMode goes back to. Init sets it to Player, and SetMode sets it to Icon when
	/// entering either Icon or Player; Sticky and Off leave it unchanged.
	/// </summary>
	private Mode m_previous;
	/// <summary>
	/// Starts as Player, the enum's zero value, so on a fresh instance SetMode(Mode.Player) returns
	/// at once and changes nothing.
	/// </summary>
	private Mode m_mode;


	//
	//
	//
	public RangeAttack rangeAttack;

	//
	//
	//

	private int m_playerIndex;
	/// <summary>
	/// One counter per KillCause, indexed by the enum's int value; it stays null until Init runs.
	/// </summary>
	private int []m_kills;
	private int m_deaths;
	private bool m_amIAwesome;
	/// <summary>
	/// While set, Hit ignores damage and entering Player mode keeps the rigidbody kinematic.
	/// </summary>
	private bool m_fronzen;

	/// <summary>
	/// Restart sets it to true; Hit does nothing while it is false.
	/// </summary>
	public bool alive;

	//
	//
	//

	public PlayerMovement 			c_playerMovement;
	public Charge 					c_charge;
	public RangeAttack 				c_rangeAttack;
	public Shield 					c_shield;
	public SpeedLines 				c_speedLines;
	public DieAndRespawn 			c_dieAndRespawn;
	public TwoSidedRoundedQuadrillateral c_twoSidedMeshControl;
	public AttackCircle 			c_attackCircle;
	public MultikillListener 		c_multikillListener;
	public PlayerController			c_playerController;
	public PlayerInput				c_playerInput;
	public PlayerExperience 		c_playerExperience;
	public PlayerSymbolsManager 	c_playerSymbolsManager;
	public ReplayablePlayer 		c_replayablePlayer;
	public SpawnPreview 			c_spawnPreview;
	public PlayerPulseEffects		c_playerPulseEffects;
	public PlayerRocket				c_playerRocket;
	public Rigidbody 				c_rigidBody;
	public ParticleSystem			c_dashParticles;
	public PlayerSummoning			c_playerSummoning;
	public PlayerTaunt 				c_playerTaunt;
	public PlayerGhost 				c_playerGhost;
	public PlayerScoreText 			c_playerScoreText;
	public GetAwesomeLineEffect 	c_getAwesomeLineEffect;
	public PlayerButtonHints 		c_playerButtonHint;
	

	//
	//
	//

	public ActionList m_blockAttacks;
	public ActionList m_allowAttacks;

	//
	//
	//

	public Color m_color;
	/// <summary>
	/// Written by SetDiePosition and read by SetOnDiePositionAction to move the player back.
	/// </summary>
	private Vector3 m_lastDiePosition;

	/// <summary>
	/// Only created when this player belongs to PlayerManager.main, so every use checks it for
	/// null.
	/// </summary>
	private PauseManager.PauseButton m_pause;


	public bool m_hackGodMode;

	/// <summary>
	/// The mesh's rear shape, reused as the overlay that grows and shrinks during a color change;
	/// it stays hidden until that animation runs.
	/// </summary>
	private Shape m_colorChangeShape;

	public bool allowPaletteRotate;

	/// <summary>
	/// 0 means no controller, 1 to MenuInput.maxNumControllers is a pad or input slot, and -2 or
	/// below means AI. Freeze passes value - 1 to GamePad.
	/// </summary>
	private int m_controllerIndex;
	/// <summary>
	/// -1 means no team; GetTeam then falls back to the player index.
	/// </summary>
	private int m_team;
	public FHPlayerID playerID { get; private set; }
	public PlayerManager playerManager { get; private set; }
	public Vector3 lastDiePosition { get { return m_lastDiePosition; } }

	//
	//
	//
	public void Init( int index, PlayerManager playerManager ) {

		// Init has to run before almost every other member, because the kill array, action lists
		// and animations are all created here.
		playerID = new FHPlayerID( this );
		playerEventData = new PlayerData();
		playerEventData.player = this;

		transform.localScale = Vector3.one * defaultScale;

		this.playerManager = playerManager;
		// Reparent reads playerManager, so the assignment just above has to come first.
		Reparent();
		
		m_fronzen = false;

		allowPaletteRotate = true;

		c_twoSidedMeshControl = TwoSidedRoundedQuadrillateral.GenerateGameObject( StyleManager.Get().playerRoundness, 4, false );

		c_twoSidedMeshControl.transform.parent = transform;

		c_twoSidedMeshControl.transform.ResetLocal();
		c_twoSidedMeshControl.SetFrontColor( StyleManager.Get().GetPlayerColour( index ) );

		// The rear shape becomes the color-change overlay: rotation reset, offset by 0.0001 on z
		// from the front face, and hidden.
		m_colorChangeShape = c_twoSidedMeshControl.GetRearShape();
		m_colorChangeShape.transform.rotation = Quaternion.identity;
		m_colorChangeShape.transform.localPosition = new Vector3( 0, 0, -0.0001f );
		m_colorChangeShape.gameObject.SetActive( false );

		if( GeneratedGeometriesManager.geometryShadersAvailable && playerManager != null ) {
			c_twoSidedMeshControl.gameObject.SetActive( false );
			c_twoSidedMeshControl.gameObject.SetActive( false );
						
		}

		m_team = -1;
		
		m_previous = Mode.Player;

		m_playerIndex = index;
		// Controller slots start at 1 so 0 can mean none; player 0 gets controller 1.
		m_controllerIndex = index + 1;

		if( playerManager == PlayerManager.main ) {
			m_pause = PauseManager.Get().AddPauseButton( this, GetColor() );
		}
		// m_controllerIndex already equals this value, so SetControllerIndex sees no change and
		// neither dispatches nor touches the controller. For index 0 this is SetControllerIndex(1)
		// with m_controllerIndex already 1.
		SetControllerIndex( m_controllerIndex );

		// Each c_ component must already be assigned before Init runs. Dying and respawning also
		// receives the manager, and button hints are only set up for the main manager.
		c_playerController.Init( this );
		c_playerMovement.Init( this );
		c_attackCircle.Init( this );
		c_multikillListener.Init( this );
		c_charge.Init( this );
		c_rangeAttack.Init( this );
		c_shield.Init( this );
		c_speedLines.Init( this, 3 );
		c_dieAndRespawn.Init( this , playerManager);
		c_playerExperience.Init( this );
		c_playerSymbolsManager.Init( this );
		c_spawnPreview.Init( this );
		c_playerRocket.Init( this );		
		c_playerSummoning.Init( this );
		c_playerTaunt.Init( this );
		c_playerGhost.Init( this );
		c_playerScoreText.Init( this );
		if( playerManager == PlayerManager.main ) {
			c_playerButtonHint.Init( this );
		}
		
		// Replaces any inspector value with the Rigidbody on this object.
		c_rigidBody = GetComponent<Rigidbody>();
		// Moves the player to (-1000, -1000, -1000) until it is positioned.
		transform.position = Vector3.one * -1000;

		// The two lists mirror each other: one script-locks range attack, attack circle and charge
		// through the player input, and the other unlocks the same three.
		m_blockAttacks = new ActionList();
		m_blockAttacks.Add( new LockInputAction( c_playerInput, c_rangeAttack, LockMode.LockScript ) );
		m_blockAttacks.Add( new LockInputAction( c_playerInput, c_attackCircle, LockMode.LockScript ) );
		m_blockAttacks.Add( new LockInputAction( c_playerInput, c_charge, LockMode.LockScript ) );
		
		m_allowAttacks = new ActionList();
		m_allowAttacks.Add( new LockInputAction( c_playerInput, c_rangeAttack, LockMode.UnlockScript ) );
		m_allowAttacks.Add( new LockInputAction( c_playerInput, c_attackCircle, LockMode.UnlockScript ) );
		m_allowAttacks.Add( new LockInputAction( c_playerInput, c_charge, LockMode.UnlockScript ) );

		// Allocated here, so ResetStats, GetKills and AddKill throw if called before Init.
		m_kills = new int[(int)KillCause.Count];

		m_color = StyleManager.Get().GetPlayerColour(m_playerIndex); 
		
		if( TestSettings.Get().allowChangePaletteOnGame ) {
			// The subscription depends on the test setting's value at Init time; turning the
			// setting on later does not subscribe.
			ChangeColorPaletteAction.onPaletteChangeStart.Subscribe( OnStartPalleteChange );
		}

		// With keyboard control for player one, player 0 moves to controller 5 and every other
		// player shifts down one slot. For example, index 1 (controller 2) becomes controller 1.
		if( TestSettings.Get().keyboardControlP1 ) {
			if( index == 0 ) {
				SetControllerIndex( 5 );
			} else {
				SetControllerIndex( m_controllerIndex - 1);
			}
		}


		// Needs the overlay shape, the speed lines and the mesh set up above, so it has to stay
		// last.
		CreateAnimations();
	}

	public void LateInit()
	{
		// Kept apart from Init so pulse effects are set up in a later pass.
		c_playerPulseEffects.Init(this);
	}

	//
	//
	//

	private void CreateAnimations() {
		
		// With time 0.8: grow lasts 0.24 s, pause 0.048 s, shrink 0.512 s, and the three add back
		// to 0.8.
		float time = 0.8f;
		float timeGrow = time * 0.3f;
		float timePause = timeGrow * 0.2f;
		float timeShrink = time - timeGrow - timePause;

		//

		m_changeColorPoint = new ActionList();
		
		var c_roundedQuadrillaterall = c_twoSidedMeshControl.GetRearContour();

		ScaleInterpolation changeColor_scaleColorShape = new ScaleInterpolation( m_colorChangeShape.transform, 1, timeShrink, Ease.OutCubic);
		changeColor_scaleColorShape.useCurrentValueAsStart = true; 
		// Both actions are kept in fields so PointToColor and ShowAction can set their target
		// color before each run; the black passed here is overwritten then.
		m_speedLinesColorTransition = new LemonObject.ColorObjectInterpolation( c_speedLines, Color.black , timeShrink, Ease.OutQuad);
		m_setColorAction = new LemonObject.SetColorObjectAction( c_twoSidedMeshControl.GetFrontShape(), Color.black );

		// The shrink phase runs four tweens at once: overlay scale back to 1, rotation from 20 to
		// 90 degrees over 80% of the phase, rear corner radius back to playerRoundness, and speed
		// lines fading to the new color.
		ActionParallelList changeColor_shrink = new ActionParallelList();
		changeColor_shrink.Add( changeColor_scaleColorShape );
		changeColor_shrink.Add( new RotationInterpolation( m_colorChangeShape.transform, Vector3.forward * 20, Vector3.forward * 90, timeShrink*0.8f, Ease.OutQuad ) );
		changeColor_shrink.Add( new QuadRoundedCornersContour.CornerRadiusInterpolation( c_roundedQuadrillaterall, StyleManager.Get().playerRoundness, timeShrink, Ease.OutQuadCubic ) );
		changeColor_shrink.Add( m_speedLinesColorTransition );

		// The grow phase shows the overlay, squares the rear corners to 0.5 and scales the overlay
		// from 0 to 0.35. It then starts the shrink after grow plus pause, which is 0.288 s.
		ActionParallelList c_grow = new ActionParallelList();
		c_grow.Add( new ActivateGameObject( m_colorChangeShape.gameObject.gameObject, true ) );
		c_grow.Add( new QuadRoundedCornersContour.SetCornerRadiusAction( c_roundedQuadrillaterall , 0.5f ) );
		c_grow.Add( new ScaleInterpolation( m_colorChangeShape.transform, 0, 0.35f, timeGrow, Ease.OutBackStrong ) );
		c_grow.AddWithDelay( changeColor_shrink, timeGrow + timePause );

		
		// Runs in order: grow (with the delayed shrink), then set the front color, turn the front
		// renderer on, restore the front corner radius and hide the overlay.
		m_changeColorPoint.Add( c_grow );
		m_changeColorPoint.Add( m_setColorAction );
		m_changeColorPoint.Add( new ActivateRenderer( c_twoSidedMeshControl.GetFrontRenderer().gameObject, true, false ) );
		m_changeColorPoint.Add( new QuadRoundedCornersContour.SetCornerRadiusAction(c_twoSidedMeshControl.GetFrontContour(), StyleManager.Get().playerRoundness ) );
		m_changeColorPoint.Add( new ActivateGameObject( m_colorChangeShape.gameObject.gameObject, false ) );
		
		// ShowAction wraps m_changeColorPoint, so it can only be built after that list exists.
		m_show = new ShowAction(this);

		
	}


	//
	//
	//
	private Action m_show;
	
	public Action Show() {
		return m_show;
	}

	/// <summary>
	/// On start it reads this player's color from the current palette, sets that color on the
	/// shared actions, the pause button and the overlay, and makes the front transparent before the
	/// color change plays.
	/// </summary>
	public class ShowAction : ActionParallelList {
		PlayerStats target;
		public ShowAction( PlayerStats target) {
			this.target = target;
			Add( target.m_changeColorPoint );
		}
		protected override void OnStart () {
			Color color = StyleManager.currentPalette.players[target.GetPlayerIndex()];
			target.m_color = color;
			target.m_setColorAction.color = color;
			target.m_speedLinesColorTransition.end = color;
			if( target.m_pause != null ) {
				target.m_pause.color = color;
			}
			target.m_colorChangeShape.color = color;

			target.c_twoSidedMeshControl.SetFrontTransparent();
			base.OnStart ();
		}
	}


	//
	//
	//
	public void SetModeCircle() {
		// A radius of 0.6 on both contours turns the square into a circle.
		c_playerMovement.SetModeCircle();
		c_twoSidedMeshControl.roundedQuadrilateralContourA.cornerRadius = 0.6f;
		c_twoSidedMeshControl.roundedQuadrilateralContourB.cornerRadius = 0.6f;
	}

	//
	//
	//
	public void SetModeSquare() {
		c_playerMovement.SetModeSquare();
		c_twoSidedMeshControl.roundedQuadrilateralContourA.cornerRadius = StyleManager.Get().playerRoundness;
		c_twoSidedMeshControl.roundedQuadrilateralContourB.cornerRadius = StyleManager.Get().playerRoundness;
	}

	//
	//
	//
	public int GetPlayerIndex() {
		return m_playerIndex;
	}

	//
	//
	//
	public void Freeze() {
		// Only positive controller indices are gamepads; GamePad uses value - 1, and both rotors
		// are set to 0 before freezing.
		if( GetControllerIndex() > 0 ) {
			GamePad.Vibrate( GetControllerIndex() - 1, VibrateRotor.Strong, 0f );
			GamePad.Vibrate( GetControllerIndex() - 1, VibrateRotor.Weak, 0f );
		}
		// Freeze and UnFreeze go to the same nine components, so a new frozen component needs
		// adding to both lists.
		m_fronzen = true;
		c_playerMovement.Freeze();
		c_attackCircle.Freeze();
		c_charge.Freeze();
		c_rangeAttack.Freeze();
		c_shield.Freeze();
		c_dieAndRespawn.Freeze();
		c_multikillListener.Freeze();
		c_playerRocket.Freeze();
		c_playerSummoning.Freeze();
		
	}

	//
	//
	//
	public void UnFreeze() {
		m_fronzen = false;
		c_playerMovement.UnFreeze();
		c_attackCircle.UnFreeze();
		c_charge.UnFreeze();
		c_rangeAttack.UnFreeze();
		c_shield.UnFreeze();
		c_dieAndRespawn.UnFreeze();
		c_multikillListener.UnFreeze();
		c_playerRocket.UnFreeze();
		c_playerSummoning.UnFreeze();
	}

	//
	//
	//
	public bool IsFrozen() {
		return m_fronzen;
	}

	//
	//
	//
	public void Restart() {
		// Dying and respawning is not restarted here; the last step marks the player alive.
		c_playerMovement.Restart();
		c_attackCircle.Restart();
		c_charge.Restart();
		c_shield.Restart();
		c_rangeAttack.Restart();
		c_multikillListener.Restart();
		c_playerRocket.Restart();
		c_playerSummoning.Restart();
		alive = true;
	}


	//
	//
	//
	public void ResetStats() {
		// Team, controller and color are kept; only counters, dash and the awesome flag reset.
		m_deaths = 0;
		for( int i = 0; i < (int)KillCause.Count; i++ ){
			m_kills[i] = 0;
		}

		ResetDash();

		m_amIAwesome = false;
	}

	//
	//
	//
	public void SetAI() {
		// Any value of -2 or below takes the AI branch of SetControllerIndex.
		SetControllerIndex( -2 );
	}

	//
	//
	//
	public void SetControllerIndex( int index ) {
		
		// AI values are stored without clamping, the pause button is removed and the index goes
		// straight to the controller. The method then returns before the clamping below.
		if( index <= -2 ) {
			// Basic AI
			m_controllerIndex = index;
			PlayerManager.onPlayersControllersChanged.Dispatch();
			if( m_pause != null ) {
				PauseManager.Get().RemovePauseButton( m_pause );
			}
			
			c_playerController.SetControllerIndex( index );

			return;
		}

		// Other values are clamped to 0..maxNumControllers, so -1 becomes 0 (no controller).
		index = Mathf.Max( 0, index );
		index = Mathf.Min( index, MenuInput.maxNumControllers );

		if( index != m_controllerIndex ) {
			// Leaving 0 puts the existing pause button back; entering 0 removes it and detaches
			// the controller.
			if( m_controllerIndex == 0 ) {
				if( m_pause != null ) {
					PauseManager.Get().AddPauseButton( m_pause );
				}
			} else if( index == 0 ) {
				if( m_pause != null ) {
					PauseManager.Get().RemovePauseButton( m_pause );
				}
				c_playerController.SetControllerNone();
				
			}
			
			// Only a real slot is passed to the controller. Going from AI (-2) to slot 1 skips the
			// pause-button re-add, because the old value was not 0.
			if( index != 0 ) {
				m_controllerIndex = index;
				c_playerController.SetControllerIndex( m_controllerIndex );
			
				if( m_pause != null ) {
					m_pause.button = "Pause";
				}
			}
			
			// Also stores 0, then tells listeners that controllers changed.
			m_controllerIndex = index;
			PlayerManager.onPlayersControllersChanged.Dispatch();
		}
	}

	//
	//
	//
	public int GetControllerIndex() {
		return m_controllerIndex;
	}

	//
	//
	//
	public void YouSucker() {
		m_amIAwesome = false;
		// Clearing the awesome flag also finishes the range attack, and setting it starts one.
		c_rangeAttack.Finish();
	}

	//
	//
	//
	public void YouAreAwesomeNow() {
		m_amIAwesome = true;
		c_rangeAttack.Use();
	}

	//
	//
	//
	public bool AreYouAwesome() {
		return m_amIAwesome;
	}

	//
	//
	//
	public bool DoesItHavePow() {
		// True if any winning square targets this transform; the loop has no early exit, and no
		// squares gives false.
		WinerSquare[] buff = Game.Get().GetWinningSquares();
		bool res = false;
		var iT = transform;
		for ( int i = 0 ; i < buff.Length ; ++i ) {
			res |= ( buff[i].m_target == iT );
		}
		return res;
	}

	//
	//
	//
	public int GetKills( KillCause cause ) {
		
		return m_kills[(int)cause];
	}

	//
	//
	//
	public int GetTotalKills() {
		
		int total = 0;
		for( int i = 0; i < (int) KillCause.Count; i++ ) {
			total += m_kills[i];
		}

		return total;
	}

	//
	//
	//
	public void SetTotalKills( int count ) {
		
		// Clears every cause and puts the whole count under Attack, so GetTotalKills then returns
		// count.
		for( int i = 0; i < (int) KillCause.Count; i++ ) {
			m_kills[i] = 0;
		}

		m_kills[(int)KillCause.Attack] = count;
	}

	//
	//
	//
	public int GetDeaths() {
		return m_deaths;
	}

	//
	//
	//
	public void AddKill( PlayerStats victim, KillCause cause = KillCause.Attack ) {
		m_kills[(int)cause]++;

		c_multikillListener.NotifyKill( victim );
	}

	//
	//
	//
	public void AddKill( PickUp victim, KillCause cause ) {
		// Pickup kills are counted but not sent to the multikill listener.
		m_kills[(int)cause]++;
	}

	//
	//
	//
	public void SetDiePosition() {
		m_lastDiePosition = transform.position;
	}


	//
	//
	//
	public Renderer GetRenderer() {
		return c_twoSidedMeshControl.GetFrontRenderer();
	}

	//
	//
	//
	
	public void PointToColor( Color color ) {
		// Sets the new color on the shared actions, the pause button and the overlay, then plays
		// the prebuilt color-change sequence.
		m_color = color;

		m_setColorAction.color = color;
		m_speedLinesColorTransition.end = color;

		if( m_pause != null ) {
			m_pause.color = color;
		}

		m_colorChangeShape.color = color;
		m_changeColorPoint.Execute();
	}

	public Action ConvertToCircle( float time, Color color ) {
		LemonObject.ColorObjectInterpolation cI;
		// The color action is produced and discarded.
		return ConvertToCircle( time, color, out cI );
	}

	public Action ConvertToCircle( float time, Color color, out LemonObject.ColorObjectInterpolation colorAction ) {
		
		
		// Scale to 0.1 and rotate to 90 degrees on z, both starting from the current transform.
		// The corner radius below always takes 0.2 s, whatever time is.
		var scaleInterpolation = new ScaleInterpolation( transform, 0.1f, time, Ease.OutBackLight );
		scaleInterpolation.useCurrentValueAsStart = true;

		var rotationInterpolation = new RotationInterpolation( transform, Vector3.forward * 90, time, Ease.Linear );
		rotationInterpolation.useCurrentValueAsStart = true;

		// Handed back through out so the caller can reach the color tween on contour A's shape.
		colorAction = new LemonObject.ColorObjectInterpolation( c_twoSidedMeshControl.roundedQuadrilateralContourA.GetShape() , color, time, Ease.InQuad );

		ActionParallelList status = new ActionParallelList();
		status.Add( new QuadRoundedCornersContour.SetNumSegmentsPerCornerAction( c_twoSidedMeshControl.roundedQuadrilateralContourA, 16 ) );
		status.Add( new QuadRoundedCornersContour.CornerRadiusInterpolation( c_twoSidedMeshControl.roundedQuadrilateralContourA, 0.5f, 0.2f, Ease.InQuad ) );
		status.Add( colorAction );
		status.Add( scaleInterpolation );
		status.Add( rotationInterpolation );
		
		// Not executed here; the caller runs the returned action.
		return status;
	}

	public Action ConvertToCircle( float time) {

		var scaleInterpolation = new ScaleInterpolation( transform, 0.1f, time, Ease.OutBackLight );
		scaleInterpolation.useCurrentValueAsStart = true;
		
		var rotationInterpolation = new RotationInterpolation( transform, Vector3.forward * 90, time, Ease.Linear );
		rotationInterpolation.useCurrentValueAsStart = true;

		ActionParallelList status = new ActionParallelList();
		status.Add( new QuadRoundedCornersContour.SetNumSegmentsPerCornerAction( c_twoSidedMeshControl.roundedQuadrilateralContourA, 16 ) );
		status.Add( new QuadRoundedCornersContour.CornerRadiusInterpolation( c_twoSidedMeshControl.roundedQuadrilateralContourA, 0.5f, 0.2f, Ease.InQuad ) );
		status.Add( scaleInterpolation );
		status.Add( rotationInterpolation );
		return status;
	}

	public Action ConvertToSquaredShape( float time ) {
		LemonObject.ColorObjectInterpolation cI;
		// The shorter overloads default to scale 0.2 and no jump.
		return ConvertToSquaredShape( time, 0.2f, false, out cI );
	}

	public Action ConvertToSquaredShape( float time, float scale ) {
		LemonObject.ColorObjectInterpolation cI;
		return ConvertToSquaredShape( time, scale, false, out cI );
	}

	public Action ConvertToSquaredShapeJump( float time ) {
		LemonObject.ColorObjectInterpolation cI;
		return ConvertToSquaredShape( time, 0.2f, true, out cI );
	}

	public Action ConvertToSquaredShape( float time, out LemonObject.ColorObjectInterpolation colorAction ) {
		return ConvertToSquaredShape( time, 0.2f, false, out colorAction );
	}

	public Action ConvertToSquaredShape( float time, float scale, bool jump, out LemonObject.ColorObjectInterpolation colorAction ) {
		
		var scaleInterpolation = new ScaleInterpolation( transform, scale, time, Ease.OutBackLight );
		scaleInterpolation.useCurrentValueAsStart = true;

		// Rotation returns to identity, the color goes to the palette's color for this player, and
		// the corner radius returns to playerRoundness over a fixed 0.4 s.
		var rotationInterpolation = new RotationInterpolation( transform, Quaternion.identity, time, Ease.OutQuadCubic );
		rotationInterpolation.useCurrentValueAsStart = true;

		colorAction = new LemonObject.ColorObjectInterpolation( c_twoSidedMeshControl.roundedQuadrilateralContourA.GetShape() , StyleManager.currentPalette.players[GetPlayerIndex()], time, Ease.InQuad );
		ActionParallelList status = new ActionParallelList();
		status.Add( new QuadRoundedCornersContour.CornerRadiusInterpolation( c_twoSidedMeshControl.roundedQuadrilateralContourA, StyleManager.Get().playerRoundness, 0.4f, Ease.InQuad ) );
		status.Add( colorAction );
		status.Add( scaleInterpolation );
		status.Add( rotationInterpolation );

		if( jump ) {
			// The two relative moves cancel out. With time 1, the player rises 0.06 over 0.7 s and
			// drops back over 0.3 s.
			var height = Vector3.up * 0.06f;
			ActionList jumpAction = new ActionList();
			jumpAction.Add( new PositionInterpolationRelative( transform,  height, time*0.7f , Ease.OutQuad ) );
			jumpAction.Add( new PositionInterpolationRelative( transform,  -height, time*0.3f , Ease.OutQuad ) );
			status.Add( jumpAction );
		}
		return status;
	}

	//
	//
	//
	public Color GetColor() {
		
		// Read from the mesh, so it can differ from m_color while a color change has not reached
		// its set-color step yet.
		return c_twoSidedMeshControl.GetFrontColor();
	}

	//
	//
	//
	public Color GetOriginalColor() {
		return StyleManager.Get().GetPlayerColour(m_playerIndex);
	}

	//
	//
	//
	public void SetColor( Color color , bool animation = false) {

		m_color = color;

		// With animation, the mesh changes through PointToColor; the pause button and speed lines
		// are set right away on either path.
		if( animation ) {
			PointToColor( m_color );
		} else {
			c_twoSidedMeshControl.GetFrontShape().color = color;
		}
		
		if( m_pause != null ) {
			m_pause.color = m_color;
		}

		c_speedLines.SetColor( m_color );
	}

	//
	//
	//
	public void SetColorNow( Color color ) {

		m_color = color;

		// Sets the color through the mesh control rather than the front shape, as SetColor does
		// without animation.
		c_twoSidedMeshControl.SetFrontColor( color );

		if( m_pause != null ) {
			m_pause.color = color;
		}
		c_speedLines.SetColor( color );
	}

	//
	//
	//
	public void OnStartPalleteChange ( lemon.Event caller ) {
		// Checks the setting again and acts only in game for a player with an index.
		if( TestSettings.Get().allowChangePaletteOnGame &&
		    Game.Get().GetState() == Game.State.InGame && GetPlayerIndex() != -1 ) {
			c_speedLines.OnStartPalleteChange();
		}
	}

	//
	//
	//
	public void OnPaletteChange() {
		// Shield and range attack take the palette's special color; the body takes this player's
		// palette color.
		Color special = StyleManager.Get().GetSpecialColor();

		SetColor( StyleManager.Get().GetPlayerColour(m_playerIndex), false );
		c_shield.SetColor( special );
		c_rangeAttack.SetColor( special );
		c_attackCircle.OnPaletteChange();
		c_charge.OnPaletteChange();
		c_playerRocket.OnPaletteChange();
		c_playerSummoning.OnPaletteChange();
	}
	
	//
	//
	//
	public void ApplyPalette( Palette palette ) {
		ApplyPalette( palette, 0 );
	}

	//
	//
	//
	public void ApplyPalette( Palette palette, int colorIndexOffset ) {
		// The offset picks another player's color, wrapping at numPlayers. With 4 players, index 3
		// and offset 2 give (3 + 2) % 4 = 1.
		int index = (m_playerIndex + colorIndexOffset) % PlayerManager.numPlayers;
		var special = palette.special;
		
		SetColor( palette.players[index], false );
		c_shield.SetColor( special );
		c_rangeAttack.SetColor( special );
		c_attackCircle.ApplyPalette( palette );
		c_charge.ApplyPalette( palette );
		c_playerRocket.ApplyPalette( palette );

		c_speedLines.color = palette.players[index];
	}

	//
	//
	//
	public void Implode() {
		c_dieAndRespawn.Implode();
	}

	//
	//
	//
	public void StopDie() {
		c_dieAndRespawn.Stop();
	}

	//
	//
	//
	public void SetChunksPositionAndStop( Vector3 pos ) {
		c_dieAndRespawn.SetChunksPositionAndStop( pos );
	}

	//
	//
	//
	public Action Deactivate(){
		return c_rangeAttack.Disappear();
	}

	//
	//
	//
	public TwoSidedMeshControl GetTwoSidedMesh() {
		return c_twoSidedMeshControl;
	}

	//
	//
	//
	public bool IsAlive() {
		return alive;
	}

	//
	//
	//
	public void AllowVerticalControl( bool verticalControl ) {
		c_playerMovement.allowVerticalControl = verticalControl;
	}

	//
	//
	//
	public void AddDeath( PlayerStats killer ) {
	
		// Only the death count changes here.
		m_deaths++;
	}

	//
	//
	//
	public Action BlockAttacks() {
		return m_blockAttacks;
	}

	//
	//
	//
	public Action UnBlockAttacks() {
		return m_allowAttacks;
	}

	//
	//
	//
	public void Hit( KillCause cause ) {
		
		// Dead or frozen players ignore hits. An active shield takes the damage; without one the
		// player dies with this cause.
		if( !IsAlive() ) {
			return;
		}
		
		if( IsFrozen() ) {
			return;
		}
		
		if( !c_shield.IsActive() ) {
			c_dieAndRespawn.Die( this, cause );
			
		} else {
			c_shield.TakeDamage(this);
			
		}
	}

	//
	//
	//
	public void ResetDash() {
		c_playerMovement.ResetDash();
	}

	//
	//
	//
	public Mode GetMode() {
		return m_mode;
	}

	//
	//
	//
	public bool IsModeHud() {
		return ( m_mode == Mode.Icon || m_mode == Mode.Sticky );
	}

	//
	//
	//
	public int GetTeam() {
		// Without a team each player is its own team, numbered by player index.
		if( m_team == -1 ) {
			return GetPlayerIndex();
		}else{
			return m_team;
		}
	}

	//
	//
	//
	public int GetTeamIfThereAreTeams() {
		// Returns the raw value, so -1 means teams are not in use.
		return m_team;
	}

	//
	//
	//
	public void SetNoTeam() {
		m_team = -1;
		c_playerSymbolsManager.SetTeamSymbol( -1, Color.black );
	}

	//
	//
	//
	public void SetTeam( int team, Color teamColor ) {
		m_team = team;
		c_playerSymbolsManager.SetTeamSymbol( m_team, teamColor );
	}

	//
	//
	//
	public void SetMode( Mode playerMode ) {

		// Setting the current mode again does nothing, including none of the side effects below.
		if( m_mode == playerMode ) return;
		

		// Icon, Sticky and Off all move the player back under its manager and keep death chunks
		// under the player.
		if( playerMode == Mode.Icon || playerMode == Mode.Off || playerMode == Mode.Sticky) {
			Reparent();
			c_dieAndRespawn.SetChunksParent( transform );
			
			if( playerMode == Mode.Icon || playerMode == Mode.Sticky ) {
				SetDiePosition();

				// If the shield's show animation is running and its hide is not, the hide runs on
				// real time and the show stops. Otherwise a maintained shield that is not already
				// hiding is hidden.
				if (c_shield.Show().isActive && !c_shield.UnShow().IsActive()) {
					var hide =  c_shield.UnShow();
					hide.timeMode = TimeMode.Real;
					hide.Execute();
					c_shield.Show().Stop();

				} else if( c_shield.IsActive() && c_shield.mode == Shield.Mode.Mantain && !c_shield.hidding ) {
					c_shield.Hide();
				}

				// Without a team, the player snaps to the nearest multiple of 90 degrees; with a
				// team it returns to identity.
				if( m_team == -1 ) {
					RotateToClosestSide().Execute();
				} else {
					new RotationInterpolation( transform, Quaternion.identity, 0.3f, Ease.InOutSin ).Execute();
				}

				Color color = StyleManager.Get().GetPlayerColour(GetPlayerIndex());
				// The palette color is only reapplied when ItsSameOpaque says the current front
				// color does not match it.
				if( !GetColor().ItsSameOpaque(color) ) {
					SetColor( color, false );
				}
				
				// A player that is reconstructing has its death stopped and a quick recover run,
				// unless that recover is already active; otherwise the death effect is hidden.
				if( c_dieAndRespawn.reconstructing && !c_dieAndRespawn.QuickRecover().IsActive() ) {
					StopDie();
					c_dieAndRespawn.QuickRecover().Execute();
					
				} else {
					c_dieAndRespawn.Hide();
				}
			} 

			c_attackCircle.Restart();
			
			c_playerMovement.StopDashing();
			
			// Only Player movement is switched off here; other movement modes are kept.
			if( c_playerMovement.mode == PlayerMovement.Mode.Player) {
				c_playerMovement.mode = PlayerMovement.Mode.Off;
			}
			
			c_rangeAttack.Deactivate();
			
			c_attackCircle.enabled = false;
			c_attackCircle.GetComponent<Renderer>().enabled = false;
			// A kinematic rigidbody keeps physics from moving the HUD or off player.
			c_rigidBody.isKinematic = true;
			{
				if( c_speedLines != null ) {
					c_speedLines.TurnOff().ExecuteMolon();
				}
			}
			if( playerMode == Mode.Off ) {

				// Off disables the collider and this behaviour, so scripts that check enabled stop
				// too.
				GetComponent<Collider>().enabled = false;
				enabled = false;
				GetComponent<Collider>().isTrigger = false;
				
			} else if( playerMode == Mode.Icon ) {
				GetComponent<Collider>().enabled = false;
				m_previous = Mode.Icon;
				
				GetComponent<Collider>().isTrigger = false;

			} else if( playerMode == Mode.Sticky ) {
				// Sticky keeps a trigger collider and re-enables movement in its sticky mode.
				GetComponent<Collider>().enabled = true;
				GetComponent<Collider>().isTrigger = true;

				c_playerMovement.enabled = true;

				c_playerMovement.mode = PlayerMovement.Mode.Sticky;
			}
		} else {

			// Uses the manager's scenario area when the whole chain exists, and ScenarioArea.main
			// otherwise.
			ScenarioArea area = null;
			if( playerManager != null && playerManager.gameManagersSet != null && playerManager.gameManagersSet.scenarioArea != null ) {
				area = playerManager.gameManagersSet.scenarioArea;
			} else {
				area = ScenarioArea.main;
			}

			c_dieAndRespawn.SetChunksParent( area.transform );
			enabled = true;
			c_playerMovement.mode = PlayerMovement.Mode.Player;
			c_playerMovement.enabled = true;
			c_attackCircle.enabled = true;
			// The attack circle script comes back on, but its renderer stays hidden.
			c_attackCircle.GetComponent<Renderer>().enabled = false;
			c_charge.enabled = true;
			c_rangeAttack.enabled = true;

			c_dieAndRespawn.reconstructing = false;

			GetComponent<Collider>().enabled = true;
			GetComponent<Collider>().isTrigger = false;
			// A frozen player stays kinematic until later code releases it.
			if( !IsFrozen() ) {
				c_rigidBody.isKinematic = false;
			}

			// After entering Player, RestoreMode goes back to Icon.
			m_previous = Mode.Icon;
		}

		// Updated last, so the branches above still see the old mode in m_mode.
		m_mode = playerMode;
	}

	//
	//
	//

	public void RestoreMode() {
		// From Sticky, this returns to whatever was stored last: Player after Init, or Icon after
		// any Icon or Player switch.
		SetMode( m_previous );
	}

	//
	//
	//
	public void Reparent() {
		if( playerManager != null ) {
			transform.parent = playerManager.transform;
		} else {
			transform.parent = null;
		}
	}

	//
	//
	//
	public Action GetSetColorAction ( Color color ) {
		return new SetColorAction( this, color );
	}

	//
	//
	//
	public class SetColorAction : Action {
		public Color color;
		PlayerStats m_playerStats;
	
		public SetColorAction( PlayerStats playerStats, Color color )  {
			m_playerStats = playerStats;
			this.color = color;
		}


		protected override ActionStatus Step () {

			// Plays the color change once and returns Stopped, so the action ends after one step.
			m_playerStats.PointToColor( color );
			return ActionStatus.Stopped;
		}
	}

	//
	//
	//
	public class SetOnDiePositionAction : Action {
		PlayerStats m_playerStats;
		
		public SetOnDiePositionAction( PlayerStats playerStats ) {
			m_playerStats = playerStats;
		}
		
		
		protected override ActionStatus Step () {
			
			// Puts the player at the position stored by SetDiePosition.
			m_playerStats.transform.position = m_playerStats.lastDiePosition;
			return ActionStatus.Stopped;
		}
	}
	

	//
	//
	//
	private Action RotateToClosestSide() {
		Vector3 currentAngle = transform.rotation.eulerAngles;
		
		float currentZ = currentAngle.z;
		
		// The angle is kept in 0..360 before rounding to quarter turns.
		while( currentZ < 0 ) {
			currentZ += 360;
		}
		while ( currentZ > 360 ) {
			currentZ -= 360;
		}
		
		// Rounds to the nearest quarter turn: z = 130 gives 1.44, so 90; z = 350 gives 3.89, so
		// 360.
		float step = Mathf.Round( currentZ / 90 )*90;
		
		return new RotationInterpolation( transform, currentAngle,  Vector3.forward * step, 0.3f, Ease.InOutSin );
	}

	/// <summary>
	/// Built in CreateAnimations and shared by ShowAction, PointToColor and SetColorAction.
	/// </summary>
	private ActionList m_changeColorPoint;
	private LemonObject.SetColorObjectAction m_setColorAction;
	private LemonObject.ColorObjectInterpolation m_speedLinesColorTransition;
}
}
