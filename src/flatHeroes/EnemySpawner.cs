/*
 * Spawns a batch of one enemy type over time, moving from Ready to Spawning to Finished. The
 * owning stage calls StartSpawning and then Update every frame. Update places enemies along a
 * Bezier spline, at its control points in turn, or at each live player, spaced by interval, with
 * an extra pause after each round of pointsAlongSpline spawns. Each attempt takes an instance from
 * the pool and asks it to settle through OnSpawn; a refusal counts as skipped, which shrinks the
 * target that GetEnemyUnitsToSpawn reports.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using lemon;

namespace flatHeroes {
    [Serializable]
    public class EnemySpawner {

        public enum eSpawnerType {
            SplineSpawner		= 0,
            MultiplePoints		= 1,
            OneForEachPlayer	= 2
        };

        private enum eSpawnerState {
            Ready 	 = 0,
            Spawning	 = 1,
            Finished  = 2
        };

        /// <summary>
        /// Dispatched once for each enemy that spawns successfully.
        /// </summary>
        public static lemon.Event s_spawnEnemy = new lemon.Event();

        public Enemy.Type enemyType = Enemy.Type.Stomper;

        private eSpawnerState m_currentState = eSpawnerState.Ready;
        public  BezierSpline  spawnSpline = new BezierSpline();
        public  int           enemiesToSpawn = 5;
        public  float         interval = 2.0f;

        public eSpawnerType spawnerType = eSpawnerType.SplineSpawner;
        public int          pointsAlongSpline = 1;
        public float        delayAfterSplineCompleted = 0;
        public Vector3		spawnUp = Vector3.up;

        /// <summary>
        /// Time since the current spawn cycle began; it is set negative after a round to add the
        /// pause.
        /// </summary>
        private float m_timer = 0.0f;
        private int   m_currentPointAlongSpline = 0;
        private int   m_enemiesSpawned = 0;
        /// <summary>
        /// Refused spawns and dead-player spawns; subtracted from the target so the spawner can
        /// still finish.
        /// </summary>
        private int   m_enemiesSkipped = 0;

        /// <summary>
        /// The timer starts at interval, so the first enemy appears on the first Update in which
        /// any time has passed.
        /// </summary>
        public void StartSpawning() {
            m_enemiesSkipped = 0;
            m_enemiesSpawned = 0;
            m_currentState = eSpawnerState.Spawning;
            m_timer = interval;
            m_currentPointAlongSpline = 0;

            spawnUp.Normalize();
        }

        /// <summary>
        /// Returns to Ready without touching the timer or the point index; StartSpawning resets
        /// those.
        /// </summary>
        public void Restart() {
            m_enemiesSkipped = 0;
            m_enemiesSpawned = 0;
            m_currentState = eSpawnerState.Ready;
        }

        public void Update ( bool blocked ) {
            if ( m_currentState == eSpawnerState.Spawning ) {
                m_timer += Time.deltaTime;

                // With a near-zero interval, every remaining unit spawns in the same frame, and
                // each is passed no lateness.
                if ( interval < 0.001f ) {
                    while ( m_timer + Time.deltaTime > interval && m_enemiesSpawned < GetEnemyUnitsToSpawn() ) {
                        SpawnEnemy( 0 );
                    }
                } else {
                    // Each spawn in a round is due one interval after the last: with interval 2
                    // and 3 points, the round spawns at timer 2, 4 and 6. The timer is then set to
                    // -delayAfterSplineCompleted, so with a delay of 1 the next round's first
                    // spawn comes 3 seconds later.
                    float spawnTime = interval * ( m_enemiesSpawned % pointsAlongSpline + 1 ); // Think that it enemiesToSpawn should be multiple of pointsAlongSpline
                    while ( m_timer > spawnTime ) {
                        // Passes how far the timer has overshot the due time.
                        SpawnEnemy( m_timer - spawnTime );

                        spawnTime = interval * ( m_enemiesSpawned % pointsAlongSpline + 1 );

                        // A refused spawn does not advance the count but lowers the target, so the
                        // loop retries at once: with 5 to spawn, 2 spawned and no room for any,
                        // three refusals bring the target down to 2 in one frame and the loop
                        // stops.
                        if ( m_enemiesSpawned >= GetEnemyUnitsToSpawn() ) {
                            break;
                        }
                    }
                }

                // Finished is only reached inside this check, so a spawner whose count is met
                // elsewhere waits for one more Update while it is Spawning.
                if ( m_enemiesSpawned >= GetEnemyUnitsToSpawn() ) {
                    m_currentState = eSpawnerState.Finished;
                }
            }
        }

        public bool HasFinishedSpawning() {
            return ( m_currentState == eSpawnerState.Finished );
        }

        public bool IsReadyToSpawn() {
            return ( m_currentState == eSpawnerState.Ready );
        }

        public bool IsSpawning() {
            return ( m_currentState == eSpawnerState.Spawning );
        }

        /// <summary>
        /// Marks the rest as spawned and returns how many that was: with 8 units and 5 spawned it
        /// returns 3. The target itself does not change, so the stage's total stays the same.
        /// </summary>
        public int SkipRemainingEnemies() {
            int remaining = GetEnemyUnitsToSpawn() - m_enemiesSpawned;
            m_enemiesSpawned = GetEnemyUnitsToSpawn();

            return remaining;
        }

        private void SpawnEnemy( float spawnedWithDelay ) {
            switch ( spawnerType ) {
                case eSpawnerType.SplineSpawner: {
                    SpawnEnemyOnSpline( spawnedWithDelay );
                }
                break;

                case eSpawnerType.MultiplePoints: {
                    SpawnEnemyAtNextPoint( spawnedWithDelay );
                }
                break;

                case eSpawnerType.OneForEachPlayer: {
                    SpawnEnemyForEachPlayer( spawnedWithDelay );
                }
                break;
            }
        }

        private void SpawnEnemyOnSpline( float spawnedWithDelay ) {
            // A single point along the spline is placed at the start of the spline.
            float t = pointsAlongSpline > 1 ? ( 1.0f * m_currentPointAlongSpline ) / ( pointsAlongSpline - 1 ) : 0.0f;
            // With 3 points, t runs 0, 0.5 and 1, spreading a round evenly from the start of the
            // spline to its end.
            Vector3 spawnPosition = spawnSpline.GetPositionAt( t );

            TryToSpawnEnemy( spawnPosition, spawnedWithDelay );
        }

        private void SpawnEnemyAtNextPoint( float spawnedWithDelay ) {
            List<BezierSpline.BezierPoint> bezierPoints = spawnSpline.GetBezierPoints();

            int numBezierPoints = bezierPoints.Count;

            // Cycles through the control points, but the index wraps at pointsAlongSpline, so with
            // 4 control points and pointsAlongSpline 2 only the first two are used.
            int bezierPointToSpawn = m_currentPointAlongSpline % numBezierPoints;

            Vector3 spawnPosition = bezierPoints[bezierPointToSpawn].position;

            TryToSpawnEnemy( spawnPosition, spawnedWithDelay );
        }

        private void SpawnEnemyForEachPlayer( float spawnedWithDelay ) {
            // One call spawns an enemy at every living active player, so a single step can place
            // several enemies, which is why GetEnemyUnitsToSpawn scales the target by the player
            // count.
            List<PlayerStats> players = Game.playerManager.activePlayers;
            for ( int i = 0; i < players.Count; ++i ) {

                // Only those that are alive
                if ( !players[i].IsAlive() ) {
                    m_enemiesSkipped++;
                    continue;
                }

                Vector3 spawnPosition = players[i].transform.position;
                TryToSpawnEnemy( spawnPosition, spawnedWithDelay );
            }
        }

        private void TryToSpawnEnemy( Vector3 spawnPosition, float spawnedWithDelay ) {
            EnemyManager enemyManager = EnemyManager.main;
            
            // Spawn enemy
            Enemy newEnemy = Enemy.GetInstanceFromPool( enemyType );
            newEnemy.enemyType = enemyType;
            
            // Placed just ahead of the spawn point along z and turned to face along z, with
            // spawnUp as its up.
            newEnemy.transform.position = spawnPosition + Vector3.forward * 0.05f;
            newEnemy.transform.rotation = Quaternion.LookRotation( Vector3.forward, spawnUp );
            newEnemy.HasSpawnedForEnemyManager( GameManagersSet.main );

            // Now enemy will ask for his way here
            if ( newEnemy.OnSpawn( spawnedWithDelay ) ) {

                s_spawnEnemy.Dispatch();

                // A success advances both the count and the spline point; completing a round
                // resets the point and starts the post-round pause.
                m_enemiesSpawned++;
                m_currentPointAlongSpline++;

                if ( m_currentPointAlongSpline >= pointsAlongSpline ) {
                    m_currentPointAlongSpline = 0;
                    m_timer = -delayAfterSplineCompleted;
                }

                // Explosion Enemies
                newEnemy.shouldAutoExplodeIfAlone = AutoExplodeWhenAlone();

                // The spawn is recorded for replay with its type, position and up on the component
                // attached to main's GameObject.
                ReplayableEnemyManager replayableEnemyManager = enemyManager.gameObject.GetComponent<ReplayableEnemyManager>();
                replayableEnemyManager.RegisterEnemySpawned( newEnemy, enemyType, spawnPosition, spawnUp );
                
            } else {
                // A refused instance goes back through Remove and lowers the target by one.
                m_enemiesSkipped++;
                newEnemy.Remove();
            }
        }

        /// <summary>
        /// Spline and point spawners aim for enemiesToSpawn; per-player spawners aim for that many
        /// per active player, so 3 with 2 players gives 6, minus skips. The player count is read on
        /// each call, so the target changes if that list changes.
        /// </summary>
        public int GetEnemyUnitsToSpawn() {
            switch ( spawnerType ) {
                case eSpawnerType.SplineSpawner: {
                    return enemiesToSpawn - m_enemiesSkipped;
                }

                case eSpawnerType.OneForEachPlayer: {
                    List<PlayerStats> players =  Game.playerManager.activePlayers;
                    return enemiesToSpawn * players.Count - m_enemiesSkipped;
                }
            }

            return enemiesToSpawn - m_enemiesSkipped;
        }

        /// <summary>
        /// Types listed here set shouldAutoExplodeIfAlone on their spawns and do not hold up the
        /// stage's end check.
        /// </summary>
        public bool AutoExplodeWhenAlone() {
            switch ( enemyType ) {
                case Enemy.Type.PlatformTrap:
                case Enemy.Type.ShotgunMine:
                case Enemy.Type.SuperBomb: {
                    return true;
                }
            };

            return false;
        }

        /// <summary>
        /// Types that the stage starts at stage start when their wave begins within 0.01 seconds.
        /// </summary>
        public bool PreSpawn() {
            switch ( enemyType ) {
                case Enemy.Type.ShotgunMine:
                case Enemy.Type.SuperBomb:
                case Enemy.Type.TrialTarget:
                case Enemy.Type.StandStillTarget: {
                    return true;
                }
            };
            
            return false;
        }
    }
}
