/*
 * Tracks every live enemy, drives the current EnemyStage's spawning each frame and resolves area
 * kills queued by explosions. Enemies register and unregister themselves through
 * NotifyEnemyCreated and NotifyEnemyRemoved. The nested actions read that shared list to hide,
 * remove or freeze all enemies at once. StartSpawn starts the stage and sets m_allowSpawning,
 * which Update checks before stepping the stage; while it is false the stage is reset every frame
 * instead. A kill counter, fed by damage and kill calls and by the stage when it gives up spawns,
 * is compared with the stage's unit total to tell when the stage is cleared.
 */
using UnityEngine;
using System.Collections.Generic;

using lemon;

namespace flatHeroes {
    public class EnemyManager : MonoBehaviour {

        /// <summary>
        /// One-step action that starts the stage before enabling spawning, so the stage is bound to
        /// this manager by the first Update that steps it.
        /// </summary>
        public class StartSpawn : Action {
            private EnemyManager m_enemyManager;
            public StartSpawn( EnemyManager enemyManager ) {
                m_enemyManager = enemyManager;
            }

            override protected ActionStatus Step () {
                m_enemyManager.m_enemyStage.Start( m_enemyManager );
                m_enemyManager.m_allowSpawning = true;
                return ActionStatus.Stopped;
            }
        }

        /// <summary>
        /// One-step action that turns spawning off; on the next in-game Update the stage is reset
        /// and any queued explosions are dropped.
        /// </summary>
        public class StopSpawn : Action {
            private EnemyManager m_enemyManager;
            public StopSpawn( EnemyManager enemyManager ) {
                m_enemyManager = enemyManager;
            }

            override protected ActionStatus Step () {
                m_enemyManager.m_allowSpawning = false;
                return ActionStatus.Stopped;
            }
        }

        /// <summary>
        /// Runs every active enemy's hide action in parallel, staggered by height so enemies near
        /// the top hide first and those near the bottom last.
        /// </summary>
        public class HideAllAction : ActionParallelList {

            private EnemyManager m_enemyManager;
            private WaitAction   m_waitAction;
            private float		 m_hideEnemiesTime = 0.2f;

            /// <summary>
            /// True from the moment a hide starts until it stops or finishes, and shared by every
            /// instance of this action.
            /// </summary>
            public static bool s_areEnemiesHiding = false;

            public HideAllAction( EnemyManager enemyManager ) {
                m_enemyManager = enemyManager;
                m_waitAction   = new WaitAction( m_hideEnemiesTime );
            }

            override protected void OnStart() {
                // The children are rebuilt on every start from the enemies that are active at that
                // moment.
                Clear();

                float scenarioHeight = Game.Get().GetScenarioArea().GetHeight();

                // A wait of the full hide time runs alongside the individual hides.
                Add( m_waitAction );

                List<Enemy> enemies = m_enemyManager.GetActiveEnemies();
                for ( int i = 0; i < enemies.Count; ++i ) {
                    // The delay falls linearly over a scenario spanning -h/2 to h/2: with h = 10,
                    // an enemy at y = 5 waits 0, one at y = 0 waits 0.1 and one at y = -5 waits
                    // the full 0.2.
                    float delay = m_hideEnemiesTime * ( 1 - ( enemies[i].transform.position.y + scenarioHeight * 0.5f ) / scenarioHeight );
                    AddWithDelay( enemies[i].Hide(), delay );
                }

                s_areEnemiesHiding = true;
                base.OnStart ();
            }

            override protected ActionStatus Step() {
                return base.Step();
            }

            /// <summary>
            /// The flag is cleared on stop as well as on finish, so an interrupted hide does not
            /// leave it set.
            /// </summary>
            override protected void OnStop() {
                s_areEnemiesHiding = false;
                base.OnStop();
            }

            override protected void OnFinish() {
                s_areEnemiesHiding = false;
                base.OnFinish();
            }
        }

        /// <summary>
        /// Runs every active enemy's remove action in parallel; the set of enemies is taken from
        /// the active list when the action starts.
        /// </summary>
        public class RemoveAllAction : ActionParallelList {

            private EnemyManager m_enemyManager;

            public RemoveAllAction( EnemyManager enemyManager ) {
                m_enemyManager = enemyManager;
            }

            override protected void OnStart() {
                Clear();

                List<Enemy> enemies = m_enemyManager.GetActiveEnemies();
                for ( int i = 0; i < enemies.Count; ++i ) {
                    Add( enemies[i].RemoveAction() );
                }

                base.OnStart ();
            }
        }

        /// <summary>
        /// Freezes every active enemy in a single step and stops at once; it adds no children of
        /// its own.
        /// </summary>
        public class FreezeAllAction : ActionParallelList {

            private EnemyManager m_enemyManager;

            public FreezeAllAction( EnemyManager enemyManager ) {
                m_enemyManager = enemyManager;
            }

            override protected ActionStatus Step() {
                List<Enemy> enemies = m_enemyManager.GetActiveEnemies();
                for ( int i = 0; i < enemies.Count; ++i ) {
                    enemies[i].Freeze ();
                }

                return ActionStatus.Stopped;
            }
        }

        /// <summary>
        /// Keeps m_blockSpawners set for blockTime seconds, and Update hands that flag to the
        /// stage; the flag is cleared whether the wait is stopped early or finishes.
        /// </summary>
        public class BlockSpawnersAction : WaitAction {
            private EnemyManager m_enemyManager;

            public BlockSpawnersAction( EnemyManager enemyManager, float blockTime ) : base( blockTime ) {
                m_enemyManager = enemyManager;
            }

            override protected void OnStart() {
                m_enemyManager.m_blockSpawners = true;
                base.OnStart();
            }

            override protected void OnStop() {
                m_enemyManager.m_blockSpawners = false;
                base.OnStop();
            }

            override protected void OnFinish() {

                m_enemyManager.m_blockSpawners = false;
                base.OnFinish();
            }
        }

        /// <summary>
        /// Added in Awake; while it reports replaying, Update does nothing and KilledAll returns
        /// false.
        /// </summary>
        private ReplayableEnemyManager m_replayableEnemyManager;

        public GameManagersSet gameManagersSet;

        /// <summary>
        /// Replaced through the enemyStage setter, which also resets the start counter and rebinds
        /// the stage.
        /// </summary>
        private EnemyStage    m_enemyStage    = new EnemyStage();
        private bool 		  m_blockSpawners = false;
        /// <summary>
        /// Set by StartSpawn and cleared by StopSpawn; it decides whether Update steps the stage or
        /// resets it.
        /// </summary>
        private bool		  m_allowSpawning = false;

        public	string debugName = "-";
        public bool block = false;

        // Enemies
        private int m_timesStartedCurrentStage = -1;
        /// <summary>
        /// When set, Update skips all work and GetNumEnemies reports 0.
        /// </summary>
        public bool  inactive		  = false;
        
        /// <summary>
        /// Live enemies in creation order, kept in step by NotifyEnemyCreated and
        /// NotifyEnemyRemoved; the nested actions, the stage and the explosion pass all read this
        /// same list.
        /// </summary>
        private List<Enemy> m_activeEnemies = new List<Enemy>( 256 );
        /// <summary>
        /// Stored as a float because AddDamageEnemy and RemoveDamageEnemy add partial amounts;
        /// KilledAll compares it exactly with the stage's unit total.
        /// </summary>
        private float       m_numKilledEnemies = 0;
        /// <summary>
        /// Highest count seen above 256; it is used only by the log in NotifyEnemyCreated.
        /// </summary>
        private int         maxActiveEnemies;

        /// <summary>
        /// Area kill waiting in the queue: an enemy is hit when its squared distance to position is
        /// at most sqrDistance, and it dies after delay seconds, credited to attackID.
        /// </summary>
        private struct EnemyExplosion {
            public Vector3 position;
            public int attackID;
            public float sqrDistance;
            public float delay;
        }

        /// <summary>
        /// Filled by KillEnemiesNearby and drained in batches from the front by Update.
        /// </summary>
        private List<EnemyExplosion> m_enemyExplosions = new List<EnemyExplosion>( 64 );

        public StyleSwapperAction.RegisteredObjectsBunch m_enemiesSwapperBunch;

        // Color Palette
        private Palette m_palette = null;

        // ----------------------------------
        // Static members
        public static EnemyManager main = null;
        // ----------------------------------

        public EnemyStage enemyStage {
            get { return m_enemyStage; } 
            // Assigning a new stage resets the start counter and gives the stage this manager;
            // ResetCount then brings the counter to 1 on the first attempt.
            set { m_enemyStage = value; m_timesStartedCurrentStage = 0; m_enemyStage.StopActiveOnes( this ); } 
        }

        /// <summary>
        /// Starts at -1, is set to 0 by the enemyStage setter and is raised by each ResetCount.
        /// </summary>
        public int timesTriedCurrentStage { get { return m_timesStartedCurrentStage; } } 

        public bool areSpawnersBlocked {
            get { return m_blockSpawners; }
        }

        public static float numKilledEnemies {
            // Falls back to 0 when no manager has become main.
            get { return (main != null) ? main.m_numKilledEnemies : 0; }
        }

        public static StyleSwapperAction.RegisteredObjectsBunch enemiesSwapperBunch {
            get { return (main != null) ? main.m_enemiesSwapperBunch : null; }
        }

        public Palette palette {
            get {
                // A palette given to ApplyPalette overrides the global current one; passing null
                // brings the fallback back.
                return (m_palette != null)? m_palette : StyleManager.currentPalette;
            }
        }

        // --

        public static EnemyManager GenerateGameObject( GameManagersSet gameManagersSet ) {
            // Unity runs the new component's Awake inside AddComponent, so main can already be set
            // before gameManagersSet is assigned.
            GameObject go = new GameObject( "EnemyManager" );
            EnemyManager enemyManager = go.AddComponent<EnemyManager>();
            enemyManager.gameManagersSet = gameManagersSet;

            return enemyManager;
        }

        void Awake() {
            // Each manager gets its own replay component; TryToSpawnEnemy looks it up on main's
            // GameObject.
            m_replayableEnemyManager = gameObject.AddComponent<ReplayableEnemyManager>();

            // Only the first manager to wake becomes main; later ones leave it as it is.
            if ( main == null ) {
                main = this;
            }
        }

        void Start() {
            // Registers an empty renderer set under the enemy colour type; the resulting bunch is
            // exposed through enemiesSwapperBunch.
            m_enemiesSwapperBunch = ChangeColorPaletteAction.Get().AddRenderersShader( new List<Renderer>(), Palette.ColorType.Enemy );

            // Do connections
            GameMode.onGameModeStart.Subscribe( Enemy.ResetCombos );
        }

        public void NotifyEnemyCreated( Enemy newEnemy ) {
            m_activeEnemies.Add( newEnemy );

            // Logs only on a new peak above 256: counts up to 256 never log, the 257th enemy logs
            // 257, and a later return to 257 logs nothing.
            if ( m_activeEnemies.Count > maxActiveEnemies && m_activeEnemies.Count > 256 ) {
                maxActiveEnemies = Mathf.Max( maxActiveEnemies, m_activeEnemies.Count );
                Debug.Log( "MAX enemies created: " + maxActiveEnemies );
            }
        }

        public void NotifyEnemyRemoved( Enemy newEnemy ) {
            m_activeEnemies.Remove( newEnemy );
        }

        // Update is called once per frame
        void Update () {
            // Nothing is spawned or resolved while the replay component is replaying.
            if ( m_replayableEnemyManager.IsReplaying() ) {
                return;
            }

            if ( GameMode.current == null || this.inactive ) {
                return;
            }

            // Spawning and explosions need a mode that uses this manager, the in-game state and no
            // manual block.
            if ( GameMode.current.needsEnemyManager &&
                 Game.Get().GetState() == Game.State.InGame && 
                 !this.block ) {
                // Handle spawn of enemies
                if ( m_enemyStage != null ) {
                    if ( m_allowSpawning ) { 
                        m_enemyStage.Update( m_blockSpawners );
                    } else {
                        // While spawning is off, the stage is reset every frame and pending
                        // explosions are dropped, so nothing queued before a stop can kill enemies
                        // of the next stage.
                        m_enemyExplosions.Clear(); // Forget about explosions related to previous stages

                        m_enemyStage.StopActiveOnes( this );
                    }
                }

                // Handle explosions
                if ( m_enemyExplosions.Count > 0 ) {

                    // The count is read once, before the loop starts.
                    int numActiveEnemies = m_activeEnemies.Count;

                    // At least min(10, count) explosions are handled, or a third of the queue if
                    // that is more: 4 queued gives 4, 30 gives 10 and 60 gives 20, so a long
                    // backlog drains over several frames.
                    int numExplosionsToDealWith = Mathf.Max( m_enemyExplosions.Count / 3, Mathf.Min( 10, m_enemyExplosions.Count ) );

                    for ( int i = 0; i < numActiveEnemies; ++i ) {
                        Enemy enemy = m_activeEnemies[i];
                        // Each enemy is checked against the batch in queue order; the first
                        // explosion that reaches it schedules its kill, and the rest of the batch
                        // is skipped for that enemy.
                        for ( int j = 0; j < numExplosionsToDealWith; ++j ) {
                            EnemyExplosion explosion = m_enemyExplosions[j];

                            if ( ( explosion.position - enemy.transform.position ).sqrMagnitude <= explosion.sqrDistance ) {
                                // The kill carries the enemy's current uniqueID, so it does
                                // nothing if that ID has changed by the time the delay runs out.
                                new DelayedAction( new KillEnemy( enemy ) { enemyID = enemy.uniqueID, attackID = explosion.attackID }, explosion.delay ).Execute();
                                break;
                            }
                        }
                    }
                    // The whole batch is dropped whether or not it hit anything, and later entries
                    // move to the front for the next frame.
                    m_enemyExplosions.RemoveRange( 0, numExplosionsToDealWith );
                }
            }
        }

        public List<Enemy> GetActiveEnemies() {
            return m_activeEnemies;
        }

        /// <summary>
        /// Each Remove must take the enemy out of m_activeEnemies through NotifyEnemyRemoved, or
        /// this loop never ends.
        /// </summary>
        public void RemoveActiveEnemies() {
            while ( m_activeEnemies.Count > 0 ) {
                m_activeEnemies[0].Remove();
            }
        }

        /// <summary>
        /// Asks the stage, which may also give up its remaining spawns and blow up leftover enemies
        /// as a side effect of being asked.
        /// </summary>
        public int GetNumEnemies() {
            if ( m_enemyStage == null || inactive ) {
                return 0;
            } else {
                return m_enemyStage.GetNumEnemies();
            }
        }

        /// <summary>
        /// Kill progress only changes while CoopFailScreen.Get().DoesKillCount() is true; the same
        /// check guards every counter change below.
        /// </summary>
        public void AddDamageEnemy( float damage ) {
            if ( CoopFailScreen.Get().DoesKillCount() ) {
                m_numKilledEnemies += damage;
            }
        }

        public void RemoveDamageEnemy( float damage ) {
            if ( CoopFailScreen.Get().DoesKillCount() ) {
                m_numKilledEnemies -= damage;
            }
        }

        public void AddKilledEnemy() {
            if ( CoopFailScreen.Get().DoesKillCount() ) {
                m_numKilledEnemies += 1;
            }
        }

        /// <summary>
        /// Called by the stage with the number of spawns it gave up, so those units count as
        /// killed.
        /// </summary>
        public void AddKilledEnemies( int enemiesSkipped ) {
            if ( CoopFailScreen.Get().DoesKillCount() ) {
                m_numKilledEnemies += enemiesSkipped;
            }
        }

        /// <summary>
        /// With 10 units and 9 killed, 10 - 9 = 1 and this returns true.
        /// </summary>
        public bool OnlyOneLeft() {
            return GetNumEnemies() - m_numKilledEnemies <= 1;
        }

        public bool KilledAll() {
            if ( m_replayableEnemyManager.IsReplaying() ) {
                return false;
            }

            // Exact equality: with 10 units this holds only once the counter is exactly 10.
            return m_numKilledEnemies == GetNumEnemies();
        }

        public void ResetCount() {
            // Clears kill progress and counts one more start of the current stage.
            m_numKilledEnemies = 0;
            m_timesStartedCurrentStage++;
        }

        public bool IsFirstTimeWePlayThisStage() {
            return m_timesStartedCurrentStage == 1;
        }

        public void ApplyPalette( Palette palette ) {
            m_palette = palette;
        }

        // Explosions coming
        public void KillEnemiesNearby( Vector3 position, int attackId, float sqrDistance, float delay ) {
            // Explosions outside the in-game state are dropped rather than queued; the kills
            // themselves happen in a later Update.
            if ( Game.Get().GetState() != Game.State.InGame ) {
                return;
            }

            EnemyExplosion explosion;
            explosion = new EnemyExplosion();
            explosion.position = position;
            explosion.attackID = attackId;
            explosion.sqrDistance = sqrDistance;
            explosion.delay = delay;
            m_enemyExplosions.Add( explosion );
        }

        /// <summary>
        /// Registers the pool of each distinct enemy type in a stage as a priority pool. Once a
        /// stage has been started, the stage is loaded from the coop waves level expected next, and
        /// only in coop waves mode; before that, the current stage is used.
        /// </summary>
        public void AddPriorityPoolsForLoadedLevel( PoolPreloadManager poolPreloadManager ) {
            EnemyStage loadedEnemyStage = null;

            if ( m_timesStartedCurrentStage > 0 ) {
                if ( GameMode.current == Game.coopWaves ) {
                    string levelName = Game.coopWaves.levelSchedulerListWorlds.expectedLevelName;
                    LevelSave level = SaveLoadLevel.LoadLevel( levelName, true );
                    if ( level != null ) {
                        loadedEnemyStage = level.enemyStage;
                    }
                }
            } else {
                loadedEnemyStage = enemyStage;
            }

            if ( loadedEnemyStage == null ) {
                return;
            }

            EnemyStage.EnemyWave[] waves = loadedEnemyStage.waves;
            List<Enemy.Type>       enemyTypes = new List<Enemy.Type>( 4 );
            for ( int i = 0; i < waves.Length; ++i ) {
                EnemyStage.EnemyWave wave = waves[i];

                Enemy.Type enemyType = wave.enemySpawner.enemyType;

                // Each type's pool is added once, however many waves use that type.
                if ( !enemyTypes.Contains( enemyType )) {
                    enemyTypes.Add( enemyType );

                    // Get pool
                    InstancePoolManagerBase pool = Enemy.GetEnemyPool( enemyType );

                    poolPreloadManager.AddPriorityPool( pool );
                }
            }
        }
    }
}
