/*
 * Builds a self-contained replay view with its own scenario, player, enemy, sound and replay
 * managers, all bound to one private GameManagersSet and parented under this object.
 * GenerateGameObject creates the object and runs Init, which wires up the managers and prepares
 * fixed play and stop actions. LoadReplayInfo preloads the replay file and queues actions that
 * start playback at the saved start time. When enabled, Prewarm loads the level, shows the scene
 * immediately and runs the replay forward to the start time. OnActive puts the replay's players
 * back into a live state.
 */
using UnityEngine;
using lemon;

namespace flatHeroes {
	public class ReplayScenario : LemonObject {
		ReplayInfo m_replayInfo;
		ActionList m_showImmediateList; 

		public bool prewarm = true;

		public ScenarioArea scenarioArea {
			get;
			private set;
		}

		public ReplayManager replayManager {
			get;
			private set;
		}

		public PlayerManager playerManager {
			get;
			private set;
		}

		public GameManagersSet replayGameSet {
			get;
			private set;
		}

 		public BackgroundFill backgroundFill {
			get;
			private set;
		}


		public class ReplayInfo {
			public string levelPath;
			public string replayPath;
			public float startTime;
		}

		public static ReplayScenario GenerateGameObject( ReplayInfo replayInfo = null ) {
			GameObject g = new GameObject( "Replay" );

			Destroy( g.GetComponent<Collider>() );

			ReplayScenario newReplay = g.AddComponent<ReplayScenario>();
			newReplay.Init( replayInfo );

			return newReplay;
		}

		void Init( ReplayInfo replayInfo ) {
			// The set is created first because each manager below is either generated with it or
			// assigned into it.
			replayGameSet = new GameManagersSet();

			replayManager = ReplayManager.GenerateGameObject();
			replayManager.gameManagersSet = replayGameSet;

			// Ugly
			scenarioArea = GameObject.Instantiate( GamePrefabs.Get().scenarioPrefab ) as ScenarioArea;
			scenarioArea.Init();
			scenarioArea.fitCamera = false;
			scenarioArea.transform.parent = transform;
			scenarioArea.c_scenarioPlatforms.platformsNode.transform.parent = scenarioArea.transform;
			scenarioArea.c_scenarioPlatforms.showPlatformsGeometry = true;

			// The scenario is stored in the set before the player and enemy managers are generated
			// from that set.
			replayGameSet.scenarioArea = scenarioArea;
			replayManager.transform.parent = transform;

			backgroundFill = BackgroundFill.GenerateSecondaryBackgroundFill( scenarioArea );
			backgroundFill.outMargin = 8;
			backgroundFill.zPos = -0.02f;

			playerManager = PlayerManager.GenerateGameObject( replayGameSet );
			playerManager.transform.parent = transform;
			replayGameSet.playerManager = playerManager;

			EnemyManager enemyManager = EnemyManager.GenerateGameObject( replayGameSet );
			enemyManager.transform.parent = transform;
			replayGameSet.enemyManager = enemyManager;

			SoundEffectPlayer soundEffectPlayer = SoundEffectPlayer.GenerateGameobject();
			replayGameSet.soundEffectPlayer = soundEffectPlayer;

			if ( replayInfo != null ) {
				LoadReplayInfo( replayInfo );
			}

			// The play and stop actions are built once here, and PlayAction and StopAction return
			// these same instances every time. Stopping removes active enemies in parallel with
			// stopping the replay.
			m_play = replayManager.GenerateResumeFromPauseTime();
			ActionParallelList stop = new ActionParallelList();
			stop.Add( new DelegateAction( replayGameSet.enemyManager.RemoveActiveEnemies ) );
			stop.Add( replayManager.GenerateStopReplayAction() );
			m_stop = stop;
		}

		public void LoadReplayInfo( ReplayInfo replayInfo ) {
			m_replayInfo = replayInfo;

			// The file is preloaded once. Both the queued show sequence and the immediate list use
			// the returned handle, and each starts playback at startTime.
			int dataPreload = replayManager.PreloadData( replayInfo.replayPath );
			m_show.Add( replayManager.GenerateUsePreloadDataAction( dataPreload ) );
			m_show.Add( replayManager.GenerateReplayFromSaveAction( replayInfo.startTime ) );

			// The immediate list holds the parallel data-and-seek step first and the scenario
			// spawn as its second entry.
			m_showImmediateList = new ActionList();
			ActionParallelList activationAction = new ActionParallelList();
			activationAction.Add( replayManager.GenerateUsePreloadDataAction( dataPreload ) );
			activationAction.Add( replayManager.GenerateReplayFromSaveAction( replayInfo.startTime ) );
			ActionParallelList resetScenario = new ActionParallelList();
			resetScenario.Add( scenarioArea.GetSpawnAction() ); // ? To avoid platform flickering
			m_showImmediateList.Add( activationAction );
			m_showImmediateList.Add( resetScenario );
			m_showImmediate.Add( m_showImmediateList );
		}

		public void Pause() {
			replayManager.PauseReplay();
		}

		public void Resume() {
			replayManager.ResumeReplay();
		}

		Action m_play;
		Action m_stop;


		public Action PlayAction() {
			return m_play;
		}

		public Action StopAction() {
			return m_stop;
		}

		public override void OnActive() {
			// Ugly, but completely specific for this cases
			var playerStats = replayGameSet.playerManager.activePlayers;
			// Each active replay player is made alive, physical, visible and colliding again, and
			// its speed lines turn on after a 1 second delay.
			for ( int i = 0, len = playerStats.Count; i < len; ++i ) {
				var stats = playerStats[i];
				stats.alive = true;
				stats.GetComponent<Rigidbody>().isKinematic = false;
				stats.c_speedLines.enabled = true;
				stats.SetMode( PlayerStats.Mode.Player );
				stats.c_dieAndRespawn.DeactivateChunks();
				new DelayedAction( stats.c_speedLines.TurnOn(), 1.0f ).Execute();
				stats.c_attackCircle.enabled = true;
				stats.c_attackCircle.GetComponent<Renderer>().enabled = true;
				stats.GetComponent<Collider>().enabled = true;
			}


			base.OnActive();
		}

		#region Pre-Warm
		/// <summary>
		/// Returns false and changes nothing when the level save cannot be loaded; otherwise it
		/// copies the save's size, platform density and platforms into the scenario.
		/// </summary>
		public bool LoadLevel( string levelName ) {
			LevelSave levelSave = SaveLoadLevel.LoadLevel( levelName );
			if ( levelSave == null )
				return false;

			scenarioArea.DetermineNextSize( levelSave.squareSize );
			scenarioArea.c_scenarioPlatforms.density = levelSave.platformDensity;
			scenarioArea.c_scenarioPlatforms.SetPlatformList( levelSave.platformList );
			scenarioArea.SetGenerateModeSnap();

			return true;
		}

		public void ApplyPalette( Palette palette ) {
			scenarioArea.ApplyPalette( palette );
			playerManager.ApplyPalette( palette );
			scenarioArea.ApplyPalette( palette );
			replayGameSet.enemyManager.ApplyPalette( palette );
		}

		public class ApplyPaletteAction : Action {
			public ReplayScenario target;
			public Palette palette;

			public ApplyPaletteAction( ReplayScenario target, Palette palette ) {
				this.target = target;
				this.palette = palette;
			}

			/// <summary>
			/// Applies the palette in a single step and stops at once.
			/// </summary>
			protected override ActionStatus Step() {
				target.ApplyPalette( palette );
				return ActionStatus.Stopped;
			}
		}
		#endregion

		public Action Prewarm() {
			// This needs m_replayInfo, so LoadReplayInfo must have run first. The wait length is
			// startTime plus 0.1, for example 3.1 for a start time of 3.
			if ( prewarm ) {
				ActionParallelList prewarmAction = new ActionParallelList();
				prewarmAction.Add( new DelegateAction( DoLoadLevelStuff ) );
				prewarmAction.Add( ShowInmediate() );
				prewarmAction.Add( replayManager.GenerateReplayToTime( m_replayInfo.startTime ) );
				prewarmAction.Add( new WaitAction( m_replayInfo.startTime + 0.1f ) );

				return prewarmAction;
			}
			else {
				return Action.dummy;
			}
		}

		/// <summary>
		/// Loads the level from the replay's level path, builds the scenario and activates every
		/// player of the replay set.
		/// </summary>
		private void DoLoadLevelStuff() {
			LoadLevel( m_replayInfo.levelPath );
			scenarioArea.GenerateScenario();
			replayGameSet.playerManager.ActivateAllPlayers();
		}

		private Level LoadLevel( LevelSave levelSave ) {
			// Builds a Level bound to the replay's own manager set.
			return new Level( levelSave, replayGameSet );
		}
	}
}
