/*
 * Owns the fixed set of player objects, tracks which of them are active, inactive or queued to
 * join, and feeds their geometry and input setup to other systems. Init must run before anything
 * else here: it instantiates one player per slot, marks each active, then deactivates each, so
 * every player starts inactive and sorted by index. ActivatePlayer and DeactivatePlayer move a
 * player between the active and inactive lists and keep the flag array and the counter in step
 * with those lists. The first instance to wake becomes the static main, which the static helpers
 * and the nested actions go through. Each frame, Update pushes a quad for every active player's
 * body or chunks into a shared mesh when geometry shaders are available.
 */
using System.Collections.Generic;
using lemon;
using lemon.flat;
using lemon.graphic;
using UnityEngine;
using UnityEngine.UI;

namespace flatHeroes
{
	public class PlayerManager : MonoBehaviour
	{
		/// <summary>
		/// Falls back to 4 when no main instance exists, so static callers get a count before any
		/// manager has woken.
		/// </summary>
		public static int numPlayers
		{
			get
			{
				return main != null ? main.m_numPlayers : 4;
			}
		}

		public int numPlayers2
		{
			get
			{
				return m_numPlayers;
			}
		}

		/// <summary>
		/// Init sets this to the slot count before deactivating each slot, so it reads 0 once Init
		/// returns: 4, then four decrements.
		/// </summary>
		public int numActivePlayers
		{
			get;
			private set;
		}

		/// <summary>
		/// Uses the static count taken from main, not this instance's own count.
		/// </summary>
		public int numInactivePlayers
		{
			get
			{
				return numPlayers - numActivePlayers;
			}
		}

		public List<PlayerStats> activePlayers
		{
			get
			{
				return m_activePlayers;
			}
		}

		public List<PlayerStats> inactivePlayers
		{
			get;
			private set;
		}

		/// <summary>
		/// Inactive players queued by AddReadyToPlayPlayer; nothing in this class takes them out
		/// again.
		/// </summary>
		public List<PlayerStats> readyToPlayPlayers
		{
			get;
			private set;
		}

		public PlayerStats[] allPlayers
		{
			get { return m_players; }
		}

		public static lemon.Event onPlayersControllersChanged = new lemon.Event();
		public static lemon.Event onAddReadyToPlayPlayer = new lemon.Event();

		public GameManagersSet gameManagersSet;
		private PlayerStats[] m_players;
		private bool[] m_playersActive;
		/// <summary>
		/// The player marked by SetAwesomePlayer, or null when none is marked.
		/// </summary>
		private PlayerStats m_strongPlayer;
		public int colorPaletteIndexOffset;
		public bool allowHotJoin;

		public static PlayerManager main = null;

		private List<PlayerStats> m_activePlayers;
		private int m_numPlayers = 4;
		/// <summary>
		/// Built once in Init and returned by FreezeAllPlayers as the same instance every time, so
		/// a new delay changes the freeze for anyone still holding it.
		/// </summary>
		private ActionList m_freezeAllPlayersAction = new ActionList();
		private WaitAction m_freezeWait = new WaitAction(0.2f);
		/// <summary>
		/// Init resets this to 4, and every per-slot array is sized from it.
		/// </summary>
		private static int m_maxPlayers = 4;
		public static int maxPlayers { get { return m_maxPlayers; } }

		/// <summary>
		/// Calls the placement on main, not on a given manager, and stops after one step.
		/// </summary>
		public class PlacePlayerChunksOnTopAction : Action
		{
			protected override ActionStatus Step()
			{
				main.PlacePlayerChunksOnTop();
				return ActionStatus.Stopped;
			}
		}

		/// <summary>
		/// Places the chunks only when the game was started from the menu; otherwise it stops
		/// without doing anything.
		/// </summary>
		public class PlacePlayerChunksBeforeGameAction : PlacePlayerChunksOnTopAction
		{
			protected override ActionStatus Step()
			{
				if( Game.Get().startMode == Game.StartMode.FromMenu )
				{
					base.Step();
				}
				return ActionStatus.Stopped;
			}

		}

		/// <summary>
		/// Hits every player in the active list with the Enemy cause in a single step.
		/// </summary>
		public class KillActivePlayers : Action
		{
			private PlayerManager m_playerManager;

			public KillActivePlayers( PlayerManager playerManager )
			{
				m_playerManager = playerManager;
			}

			protected override ActionStatus Step()
			{

				List<PlayerStats> activePlayers = m_playerManager.activePlayers;
				for( int i = 0; i < activePlayers.Count; ++i )
				{
					activePlayers[i].Hit( PlayerStats.KillCause.Enemy );
				}
				return ActionStatus.Stopped;
			}
		}

		/// <summary>
		/// Only the first instance becomes main and gets hot join turned on; later instances keep
		/// their serialized setting.
		/// </summary>
		private void Awake()
		{
			if( main == null )
			{
				main = this;
				allowHotJoin = true;
			}
		}

		/// <summary>
		/// AddComponent runs Awake before Init here, so the new manager is already main when it is
		/// the first one.
		/// </summary>
		public static PlayerManager GenerateGameObject( GameManagersSet gameManagerSet )
		{
			GameObject obj = new GameObject( "Player Manager" );
			PlayerManager playerManager = obj.AddComponent<PlayerManager>();
			playerManager.Init( gameManagerSet );
			return playerManager;
		}

		public int GetNumPlayer()
		{
			return m_numPlayers;
		}

		public void Init( GameManagersSet gameManagerSet )
		{
			// Only logs; it then rebuilds every array and instantiates a fresh set of players.
			if( m_players != null )
			{
				Debug.LogError( "Already Initialized" );
			}
			gameManagersSet = gameManagerSet;
			m_maxPlayers = 4;
			numActivePlayers = 0;

			m_players = new PlayerStats[m_maxPlayers];
			m_strongPlayer = null;
			m_playersActive = new bool[m_maxPlayers];
			m_activePlayers = GenerateActivePlayersList();
			inactivePlayers = new List<PlayerStats>( 4 );
			readyToPlayPlayers = new List<PlayerStats>( 4 );
			// All slots are counted and flagged as active first, so that DeactivatePlayer below
			// does not return early: it fills the inactive list, switches each object off and
			// brings the counter back to 0.
			numActivePlayers = m_maxPlayers;

			for( int i = 0; i < m_maxPlayers; ++i )
			{
				m_players[i] = Instantiate( GamePrefabs.Get().playerPrefab );
				m_players[i].Init( i, this );
				m_playersActive[i] = true;
				DeactivatePlayer( i );
			}
			// Sequence: freeze, wait for the delay set by FreezeAllPlayers, then unfreeze.
			m_freezeAllPlayersAction.Add( new FreezePlayersAction() );
			m_freezeAllPlayersAction.Add( m_freezeWait );
			m_freezeAllPlayersAction.Add( new UnFreezePlayersAction() );
		}

		/// <summary>
		/// Needs the players created by Init to exist.
		/// </summary>
		public void LateInit()
		{
			for( int i = 0; i < m_maxPlayers; ++i )
			{
				m_players[i].LateInit();
			}
		}

		public PlayerStats GetPlayer( int index )
		{
			return GetAllPlayers()[index];
		}

		public PlayerStats[] GetAllPlayers()
		{
			return m_players;
		}

		/// <summary>
		/// States not listed get only the extras: Debug in DEV builds and SlidePresentation in
		/// presentation mode.
		/// </summary>
		public static List<string> GetPlayerMaps( Game.State state )
		{
			List<string> maps = new List<string>( 4 );
			switch( state )
			{
				case Game.State.InGame:
				{
					maps.Add( "Game" );
					break;
				}
				case Game.State.Menu:
				{
					maps.Add( "Game" );
					maps.Add( "Default" );
					maps.Add( "PlayerSelection" );
					maps.Add( "Menu" );
					break;
				}
				case Game.State.Results:
				{
					maps.Add( "Menu" );
					break;
				}
			}
			if( Publishing.Get().build == Publishing.Build.DEV )
			{
				maps.Add( "Debug" );
			}
			if( Game.Get().isPresentation )
			{
				maps.Add( "SlidePresentation" );
			}
			return maps;
		}

		/// <summary>
		/// In game, each player's controller gets the Game map while the Rewired players get only
		/// PlayerSelection. In Menu and Results both names point at one list, so the extras must be
		/// added to it only once.
		/// </summary>
		public void SetGameState( Game.State state )
		{

			List<string> controllerMaps = new List<string>( 4 );
			List<string> playerMaps = null;


			switch( state )
			{
				case Game.State.InGame:
				{
					controllerMaps.Add( "Game" );
					playerMaps = new List<string>( 1 );
					playerMaps.Add( "PlayerSelection" );
					break;
				}
				case Game.State.Menu:
				{
					controllerMaps.Add( "Game" );
					controllerMaps.Add( "Default" );
					controllerMaps.Add( "PlayerSelection" );
					controllerMaps.Add( "Menu" );
					playerMaps = controllerMaps;
					break;
				}
				case Game.State.Results:
				{
					controllerMaps.Add( "Menu" );
					playerMaps = controllerMaps;
					break;
				}
			}

			if( Publishing.Get().build == Publishing.Build.DEV )
			{
				controllerMaps.Add( "Debug" );
				// A reference check: when both names share one list, adding to playerMaps as well
				// would put Debug in twice.
				if( playerMaps != controllerMaps )
				{
					playerMaps.Add( "Debug" );
				}
			}
			if( Game.Get().isPresentation )
			{
				controllerMaps.Add( "SlidePresentation" );
				if( playerMaps != controllerMaps )
				{
					playerMaps.Add( "SlidePresentation" );
				}
			}

			ControllerManager.SetMapsForAllRewiredPlayers( playerMaps );
			for( int i = 0; i < m_players.Length; i++ )
			{
				m_players[i].c_playerController.SetControllerMaps( controllerMaps );
			}
		}

		/// <summary>
		/// Built from the flags in slot order, so the list starts out sorted by index.
		/// </summary>
		public List<PlayerStats> GenerateActivePlayersList()
		{
			List<PlayerStats> list = new List<PlayerStats>( 4 );
			for( int i = 0; i < m_maxPlayers; ++i )
			{
				if( m_playersActive[i] )
				{
					list.Add( m_players[i] );
				}
			}
			return list;
		}

		/// <summary>
		/// Returns the slot of the given player whether it is active or not, or -1 when it is not
		/// in the array.
		/// </summary>
		public int GetActivePlayerIndex( PlayerStats player )
		{
			for( int i = 0; i < m_maxPlayers; ++i )
			{
				if( m_players[i] == player )
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Maps the nth active player to its slot: with flags [true, false, true, true], num 1
		/// gives slot 2. Returns -1 when num is not below the active count.
		/// </summary>
		private int GetActivePlayerIndex( int num )
		{
			int c = 0;
			for( int i = 0; i < m_maxPlayers; ++i )
			{
				if( m_playersActive[i] )
				{
					if( c == num )
					{
						return i;
					}
					++c;
				}
			}
			return -1;
		}

		/// <summary>
		/// Same walk as above: counts only active slots and returns the slot of the nth one, or -1.
		/// </summary>
		private int GetPlayerIndex( int num )
		{
			int c = 0;
			for( int i = 0; i < m_maxPlayers; ++i )
			{
				if( m_playersActive[i] )
				{
					if( c == num )
					{
						return i;
					}
					++c;
				}
			}
			return -1;
		}

		public int GetNumActivePlayers()
		{
			return numActivePlayers;
		}

		/// <summary>
		/// Walks the inactive players in index order and queues the first one not yet in the ready
		/// list, then fires the event. For example, inactive slots 1, 2, 3 with 1 already queued
		/// returns slot 2. Equal counts are taken to mean that every inactive player is already
		/// queued.
		/// </summary>
		public PlayerStats AddReadyToPlayPlayer()
		{
			if( inactivePlayers.Count == readyToPlayPlayers.Count )
			{
				return null;
			}

			PlayerStats stat = null;
			for( int i = 0; i < inactivePlayers.Count; ++i )
			{
				stat = inactivePlayers[i];
				bool isInList = false;
				for( int j = 0; j < readyToPlayPlayers.Count; ++j )
				{
					isInList |= (stat == readyToPlayPlayers[j]);
				}
				if( !isInList )
				{
					break;
				}
			}

			if( stat != null )
			{
				readyToPlayPlayers.Add( stat );
				onAddReadyToPlayPlayer.Dispatch();
			}
			return stat;
		}

		/// <summary>
		/// Activates the lowest inactive slot and returns it; returns null when every slot is
		/// active.
		/// </summary>
		public PlayerStats AddActivePlayer()
		{
			bool activated = false;
			for( int i = 0; i < m_maxPlayers && !activated; ++i )
			{
				if( !m_playersActive[i] )
				{
					ActivatePlayer( i );
					activated = true;
					return m_players[i];
				}
			}
			return null;
		}

		public bool IsPlayerActive( int index )
		{
			return m_playersActive[index];
		}

		/// <summary>
		/// Demotes the previous holder first; -1 only clears the mark. The square mark offset is
		/// refreshed either way.
		/// </summary>
		public void SetAwesomePlayer( int playerIndex )
		{
			if( m_strongPlayer != null )
			{
				m_strongPlayer.YouSucker();
			}
			m_strongPlayer = null;
			if( playerIndex != -1 )
			{
				m_strongPlayer = m_players[playerIndex];
				m_strongPlayer.YouAreAwesomeNow();
			}
			GameMode.current.UpdateSquareMarkOffset();
		}

		public PlayerStats GetAwesomePlayer()
		{
			return m_strongPlayer;
		}

		/// <summary>
		/// Does nothing for a slot that is already active, so the counter is never raised twice.
		/// Sorting after the add keeps the active list in slot order.
		/// </summary>
		public void ActivatePlayer( int index )
		{
			if( m_playersActive[index] )
			{
				return;
			}
			m_activePlayers.Add( m_players[index] );
			m_activePlayers.Sort( ComparePlayerIndex );
			inactivePlayers.Remove( m_players[index] );
			m_playersActive[index] = true;
			m_players[index].gameObject.SetActive( true );
			++numActivePlayers;
		}

		/// <summary>
		/// Also sets the player's mode to Off, on top of hiding its object.
		/// </summary>
		public void DeactivatePlayer( int index )
		{
			if( !m_playersActive[index] )
			{
				return;
			}
			m_activePlayers.Remove( m_players[index] );
			inactivePlayers.Add( m_players[index] );
			inactivePlayers.Sort( ComparePlayerIndex );
			m_playersActive[index] = false;
			m_players[index].gameObject.SetActive( false );
			m_players[index].SetMode( PlayerStats.Mode.Off );
			--numActivePlayers;
		}

		/// <summary>
		/// Orders by player index, with the object name breaking ties.
		/// </summary>
		private int ComparePlayerIndex( PlayerStats a, PlayerStats b )
		{
			int aIndex = a.GetPlayerIndex();
			int bIndex = b.GetPlayerIndex();
			if( aIndex < bIndex )
			{
				return -1;
			}
			if( aIndex > bIndex )
			{
				return 1;
			}
			return string.Compare( a.name, b.name );
		}

		/// <summary>
		/// Activation order is slots 0, 1, 3, 2, so 3 players means slots 0, 1 and 3. numPlayers
		/// must be at most 4. Slots that are already active are skipped, and nothing is
		/// deactivated.
		/// </summary>
		public void SetNumActivePlayers( int numPlayers )
		{
			int[] indexes = new int[] { 0, 1, 3, 2 };
			for( int i = 0; i < numPlayers; ++i )
			{
				ActivatePlayer( indexes[i] );
			}
		}

		public void ActivateAllPlayers()
		{
			SetNumActivePlayers( numPlayers2 );
		}

		public void DeactivateIAPlayers()
		{
			// Deactivating removes from this same list, so the loop walks it from the end and a
			// removal never shifts an entry that is still to be checked.
			for( int i = activePlayers.Count - 1; i >= 0; --i )
			{
				if( activePlayers[i].c_playerController.IsAI() )
				{
					DeactivatePlayer( activePlayers[i].GetPlayerIndex() );
				}
			}
		}

		/// <summary>
		/// Fills the lowest inactive slots, never more than are free: upTo 3 with two inactive adds
		/// 2. Each added slot gets controller index -2.
		/// </summary>
		public void AddIAPlayers( int upTo )
		{
			int howManyToAdd = Mathf.Min( upTo, numInactivePlayers );
			for( int i = 0; i < numPlayers && howManyToAdd > 0; ++i )
			{
				if( !IsPlayerActive( i ) )
				{
					ActivatePlayer( i );
					m_players[i].SetControllerIndex( -2 );
					howManyToAdd--;
				}
			}
		}

		/// <summary>
		/// Sets the wait on the shared sequence before handing it out.
		/// </summary>
		public Action FreezeAllPlayers( float time )
		{
			m_freezeWait.SetDelay( time );
			return m_freezeAllPlayersAction;
		}

		/// <summary>
		/// Compares by player index and includes inactive players; the caller's list is cleared
		/// first.
		/// </summary>
		public void GetOtherPlayers( ref List<PlayerStats> result, PlayerStats player )
		{
			result.Clear();
			for( int i = 0; i < m_maxPlayers; i++ )
			{
				if( m_players[i].GetPlayerIndex() != player.GetPlayerIndex() )
				{
					result.Add( m_players[i] );
				}
			}
		}

		/// <summary>
		/// Swaps slots 1 and 2, keeps 0 and 3, and maps any other value to 0.
		/// </summary>
		public static int GetPlayerBySide( int index )
		{
			int newIndex = 0;
			switch( index )
			{
				case 0: newIndex = 0; break;
				case 1: newIndex = 2; break;
				case 2: newIndex = 1; break;
				case 3: newIndex = 3; break;
			}
			return newIndex;
		}

		/// <summary>
		/// West, and any direction not listed, maps to slot 3.
		/// </summary>
		public static int GetPlayerByDirection( Direction dir )
		{
			int index = 3;
			switch( dir )
			{
				case Direction.South: index = 1; break;
				case Direction.North: index = 0; break;
				case Direction.East: index = 2; break;
			}
			return index;
		}

		public int GetActivePlayerByDirection( Direction dir )
		{
			return m_players[GetPlayerByDirection( dir )].GetPlayerIndex();
		}

		/// <summary>
		/// Spreads the players in fifths across the camera by player index: index 0 sits at -0.3 of
		/// the width, index 3 at +0.3, all at 0.8 of the height. Inactive slots are placed too.
		/// </summary>
		public void PlacePlayerChunksOnTop()
		{
			Vector2 cameraSize = CameraUtils.GetCameraAreaSize( 0f );

			float offsetY = cameraSize.y * 0.8f;
			float stepX = cameraSize.x * 0.2f;

			for( int i = 0; i < m_numPlayers; ++i )
			{
				PlayerStats stats = m_players[i];
				Vector3 pos = new Vector3( stepX * ( stats.GetPlayerIndex() + 1 ) - cameraSize.x * 0.5f, offsetY );
				stats.SetChunksPositionAndStop( pos );
			}
		}

		/// <summary>
		/// Compares squared distances, so no square root is needed; a ghost exactly at the radius
		/// is not revived.
		/// </summary>
		public void RevivePlayersNearby( Vector3 origin, float radius )
		{
			float sqrDist = radius * radius;
			for( int i = 0; i < m_activePlayers.Count; ++i )
			{
				PlayerStats stats = m_activePlayers[i];
				PlayerGhost ghost = stats.c_playerGhost;
				if( ghost.IsReadyToRevive() && Vector3.SqrMagnitude( ghost.transform.position - origin ) < sqrDist )
				{
					ghost.DoRevive( null );
				}
			}
		}

		private void Update()
		{
			// Count taken once before the loop over the active list.
			int numActivePlayers2 = m_activePlayers.Count;
			if( GeneratedGeometriesManager.geometryShadersAvailable )
			{
				GeometryMeshData meshData = GeneratedGeometriesManager.Get().GetMeshData( GeneratedGeometryObject.Type.PlayerQuads );
				for( int i = 0; i < numActivePlayers2; ++i )
				{
					PlayerStats player = m_activePlayers[i];
					// Draws the chunks while reconstructing, except when the spawn action is
					// active and the generation anim is not, or whenever the quick recover action
					// is active.
					if( ( player.c_dieAndRespawn.reconstructing && !(player.c_dieAndRespawn.m_spawnAction.isActive && !(player.c_dieAndRespawn.m_generationAnim.recosntructing ) ) ) || player.c_dieAndRespawn.QuickRecover().isActive )
					{
						foreach( GameObject chunk in player.c_dieAndRespawn.chunks )
						{
							Transform t = chunk.transform;

							PlayerChunk pChunk = chunk.GetComponent<PlayerChunk>();
							
							Vector3 pos = t.position;
							float width = t.localScale.x;
							float rotation = Mathf.Deg2Rad * t.eulerAngles.z;

							// The corner radius scales with the chunk width.
							meshData.AddQuadGeometry( pos, rotation, width, pChunk.cornerRoundness * width , player.GetPlayerIndex() );
						}
					}
					else
					{

						Transform t = player.transform;
						Vector3 pos = t.transform.position;

						// Draws whichever side is showing, and only when that side's renderer is
						// enabled.
						bool isSideB = player.c_twoSidedMeshControl.sideB.gameObject.activeSelf;

						Transform sideT = ( isSideB ) ? player.c_twoSidedMeshControl.sideB.transform : player.c_twoSidedMeshControl.sideA.transform;
						if( sideT.GetComponent<Renderer>().enabled )
						{
							QuadRoundedCornersContour contour = ( isSideB ) ? player.c_twoSidedMeshControl.roundedQuadrilateralContourB : player.c_twoSidedMeshControl.roundedQuadrilateralContourA;

							// Width combines the player's scale with the side's scale.
							float width = t.localScale.x * sideT.localScale.x;
							float rotation = Mathf.Deg2Rad * sideT.rotation.eulerAngles.z;
							
							meshData.AddQuadGeometry( pos, rotation, width * contour.width, contour.cornerTopLeftRadius * width, player.GetPlayerIndex() );
						}
					}
				}
			}
		}

		/// <summary>
		/// Deaths on a danger platform credit no kill and leave the square mark alone. The death is
		/// always recorded, with the killer still passed in.
		/// </summary>
		public void OnPlayerDeath( PlayerStats killer, PlayerStats death, PlayerStats.KillCause killCause )
		{
			if( killCause != PlayerStats.KillCause.DangerPlatform )
			{
				killer.AddKill( death, killCause );
			}
			death.AddDeath( killer );
			if( killCause != PlayerStats.KillCause.DangerPlatform )
			{
				GameMode.current.UpdateSquareMark( killer );
			}
		}

		public void OnPaletteChange()
		{
			ApplyPalette( StyleManager.currentPalette );
		}

		public void HidePlayerHints()
		{
			for( int i = 0; i < numPlayers2; ++i )
			{
				m_players[i].c_playerButtonHint.HideHintIfAny();
			}
		}

		public void ApplyPalette( Palette palette )
		{
			for( int i = 0; i < m_maxPlayers; ++i )
			{
				m_players[i].ApplyPalette( palette, colorPaletteIndexOffset );
			}
		}

		/// <summary>
		/// True when at least one active player uses a gamepad.
		/// </summary>
		public bool AnyActivePlayerUsingGamepad()
		{
			bool usingGamepad = false;
			for( int i = 0; i < activePlayers.Count; ++i )
			{
				usingGamepad |= activePlayers[i].c_playerController.type == MenuInput.ControllerType.GamePad;
			}
			return usingGamepad;
		}

		/// <summary>
		/// The last mouse and keyboard player in the active list decides; the default is kept when
		/// there is none.
		/// </summary>
		public PlayerController.KeyboardMode GetPlayerJumpKeyboardMode()
		{
			PlayerController.KeyboardMode jumpMode = PlayerController.KeyboardMode.SpaceCtrlShift;
			for( int i = 0; i < activePlayers.Count; ++i )
			{
				PlayerController controller = activePlayers[i].c_playerController;
				if( controller.type == MenuInput.ControllerType.MouseKeyboard )
				{
					jumpMode = controller.lastJumpKeyboadMode;
				}
			}
			return jumpMode;
		}

		public PlayerController.KeyboardMode GetPlayerAttackKeyboardMode()
		{
			PlayerController.KeyboardMode attckMode = PlayerController.KeyboardMode.ZXC;
			for( int i = 0; i < activePlayers.Count; ++i )
			{
				PlayerController controller = activePlayers[i].c_playerController;
				if( controller.type == MenuInput.ControllerType.MouseKeyboard )
				{
					attckMode = controller.lastAttackKeyboadMode;
				}
			}
			return attckMode;
		}

		/// <summary>
		/// Without any gamepad, returns keyboard icons or the default set. Otherwise it counts the
		/// first joystick of each active Rewired player.
		/// </summary>
		public InterfaceManager.IconSet ActivePlayersMostCommonControllerType()
		{
			bool hasKeyboard = false;
			bool hasController = false;
			for( int i = 0; i < activePlayers.Count; ++i )
			{
				hasController |= activePlayers[i].c_playerController.type == MenuInput.ControllerType.GamePad;
				hasKeyboard |= activePlayers[i].c_playerController.type == MenuInput.ControllerType.MouseKeyboard;
			}
			if( hasController == false )
			{
				if( hasKeyboard )
				{
					return InterfaceManager.IconSet.KeyboardAndMouse;
				}
				else
				{
					return InterfaceManager.Get().defaultIconSet;
				}
			}

			int numPS4 = 0;
			int numXB1 = 0;
			int numSWITCH = 0;
			int numControllersEffectivelyUsed = 0;

			for( int i = 0; i < activePlayers.Count; ++i )
			{
				Rewired.Player rPlayer = activePlayers[i].c_playerController.rewiredPlayer;
				if( rPlayer != null )
				{
					if( rPlayer.controllers.joystickCount > 0 )
					{
						Rewired.Controller controller = rPlayer.controllers.Joysticks[0];
						++numControllersEffectivelyUsed;
						if( GamePad.IsPlayStationController( controller ) )
						{
							++numPS4;
						}
						else if( GamePad.IsSwitchIndividualJoyconController( controller ) )
						{
							++numXB1;
						}
						else if( GamePad.IsSwitchController( controller ) )
						{
							++numSWITCH;
						}
					}
				}
			}

			int numNintendo = numXB1 + numSWITCH;
			// A strict majority is needed: with 3 controllers in use, 2 PlayStation pads give 4 >
			// 3. A 2 of 4 tie falls through to the next check, and with no majority the Xbox set
			// is returned.
			if( numPS4 * 2 > numControllersEffectivelyUsed )
			{
				return InterfaceManager.IconSet.PlayStation4Controller;
			}
			else if( numNintendo * 2 > numControllersEffectivelyUsed )
			{
				// Main controller icons only when the joycon check counted nothing; otherwise the
				// generic Nintendo set.
				if( numXB1 == 0 )
				{
					return InterfaceManager.IconSet.NintendoSwitchMainController;
				}
				else
				{
					return InterfaceManager.IconSet.NintendoSwitchGeneric;
				}
			}
			else
			{
				return InterfaceManager.IconSet.XboxOneController;
			}
		}
	}
}
