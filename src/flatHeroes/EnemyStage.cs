/*
 * Holds a stage's waves, each made of a spawner and a start time, and starts each wave once the
 * stage timer reaches that time. EnemyManager binds itself through Start or StopActiveOnes, then
 * calls Update each frame while spawning is allowed. GetNumEnemies reports the stage's unit total.
 * Once only self-exploding enemies are left, it also ends the stage by crediting given-up spawns
 * as kills and blowing up what remains.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace flatHeroes {
    [Serializable]
    public class EnemyStage {

        [Serializable]
        public class EnemyWave {
            public EnemySpawner enemySpawner;
            public float startTime;
        }

        public EnemyWave[] waves = null;
        /// <summary>
        /// Set again by every Update, so Start prespawns at most once between two Updates.
        /// </summary>
        private bool m_hasToPrespawn = true;

        /// <summary>
        /// Includes prespawned waves; once it equals the wave count, the timer stops advancing.
        /// </summary>
        private int   m_wavesStarted;
        private float m_timer;
        
        private bool m_waitingForEnemiesToExplode = false;

        private EnemyManager m_enemyManager;

        public float spawnTimer {
            get { return m_timer; }
        }

        /// <summary>
        /// Resets timing and binds the manager; spawners are restarted here only on the prespawn
        /// path.
        /// </summary>
        public void Start( EnemyManager enemyManager ) {

            m_wavesStarted = 0;
            m_timer = 0;
            m_waitingForEnemiesToExplode = false;
            m_enemyManager = enemyManager;

            if ( m_hasToPrespawn && waves != null ) {
                // Restart enemy spawners
                for ( int i = 0; i < waves.Length; ++i ) {
                    waves[i].enemySpawner.Restart();
                }

                // See if we need to prespawn any enemy
                for ( int i = 0; i < waves.Length; ++i ) {
                    // Prespawn waves that start within 0.01 s begin now and get one Update at
                    // once, so their first enemies are placed before the stage is first stepped.
                    if ( waves[i].startTime < 0.01f && waves[i].enemySpawner.PreSpawn() ) {
                        if ( waves[i].enemySpawner.IsReadyToSpawn() ) {
                            waves[i].enemySpawner.StartSpawning();
                            waves[i].enemySpawner.Update( false );

                            m_wavesStarted++;
                        }
                    }
                }

                m_hasToPrespawn = false;
            }
        }

        /// <summary>
        /// The same reset as Start, but it always returns every spawner to Ready and never
        /// prespawns.
        /// </summary>
        public void StopActiveOnes( EnemyManager enemyManager ) {
            m_wavesStarted = 0;
            m_timer = 0;
            m_waitingForEnemiesToExplode = false;
            m_enemyManager = enemyManager;

            if ( waves != null ) {
                for ( int i = 0; i < waves.Length; ++i ) {
                    waves[i].enemySpawner.Restart();
                }
            }
        }

        /// <summary>
        /// Requires waves to be set, unlike Start and StopActiveOnes, which both check for null.
        /// </summary>
        public void Update( bool blockedSpawners ) {
            m_hasToPrespawn = true;

            if ( m_wavesStarted < waves.Length ) { 
                m_timer += Time.deltaTime;
                
                for ( int i = 0; i < waves.Length; ++i ) {
                    // A wave starts at most once, because StartSpawning leaves its spawner no
                    // longer Ready.
                    if ( m_timer >= waves[i].startTime && waves[i].enemySpawner.IsReadyToSpawn() ) {
                        waves[i].enemySpawner.StartSpawning();
                        m_wavesStarted++;
                    }
                }
            }

            // Every spawner is stepped each frame, including those that are not spawning, which
            // ignore the call.
            for ( int i = 0; i < waves.Length; ++i ) {
                waves[i].enemySpawner.Update( blockedSpawners );
            }
        }

        public int GetNumEnemies() {
            
            // Runs once per start: after it fires, the flag stays set until Start or
            // StopActiveOnes clears it.
            if ( !m_waitingForEnemiesToExplode ) {
                // Make the remaining enemies explode if spawner is empty and the enemies remaining are alone. 
                bool allEnemySpawnersHaveBeenCompleted = true;
                // The end check passes only if every spawner is finished or of a self-exploding
                // type and every active enemy is self-exploding; an empty active list does not
                // block it.
                for ( int i = 0; i < waves.Length; ++i ) {
                    EnemySpawner enemySpawner = waves[i].enemySpawner;

                    if ( !enemySpawner.HasFinishedSpawning() && !enemySpawner.AutoExplodeWhenAlone() ) {
                        allEnemySpawnersHaveBeenCompleted = false;
                        break;
                    }
                }

                List<Enemy> activeEnemies = m_enemyManager.GetActiveEnemies();
                for ( int i = 0; i < activeEnemies.Count; ++i ) {
                    if ( !activeEnemies[i].shouldAutoExplodeIfAlone ) {
                        allEnemySpawnersHaveBeenCompleted = false;
                        break;
                    }
                }

                if ( allEnemySpawnersHaveBeenCompleted ) {
                    for ( int i = 0; i < waves.Length; ++i ) {
                        EnemySpawner enemySpawner = waves[i].enemySpawner;
                        
                        if ( !enemySpawner.HasFinishedSpawning() ) {
                            // Unstarted and unfinished spawners give up their remaining units,
                            // which are credited as kills.
                            int enemiesSkipped = enemySpawner.SkipRemainingEnemies();
                            m_enemyManager.AddKilledEnemies( enemiesSkipped );
                        }
                    }

                    for ( int i = 0; i < activeEnemies.Count; ++i ) {
                        // Kills are staggered 0.1 s apart, with delays of 0, 0.1, 0.2 and so on.
                        new lemon.DelayedAction( new KillEnemy( activeEnemies[i] ), i * 0.1f ).Execute();
                    }

                    m_waitingForEnemiesToExplode = true;
                }
            }

            int enemiesRemaining = 0;
            for ( int i = 0; i < waves.Length; ++i ) {
                // Sums each spawner's target rather than what is left to spawn: two waves of 5
                // give 10 even after all have spawned, and units given up at the end stay in the
                // sum because they are counted as kills instead.
                enemiesRemaining += waves[i].enemySpawner.GetEnemyUnitsToSpawn();
            }



            return enemiesRemaining;
        }
    }
}
