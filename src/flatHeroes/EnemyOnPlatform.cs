/*
 * Base for enemies that must sit on a Platform: on spawn, each one claims the nearest platform
 * that no other EnemyOnPlatform holds and moves onto it. When no platform is free, OnSpawn returns
 * false, so the spawner counts the unit as skipped and removes the instance.
 */
using UnityEngine;

namespace flatHeroes {
    // Enemies that live on a platform

    public abstract class EnemyOnPlatform : Enemy {

        protected Platform   m_myPlatform;

        public override void Reset() {
            base.Reset();
        }

        public override bool OnSpawn( float spawnedWithDelay ) {

            // try to find platform to live
            m_myPlatform = FindPlatformToLive( transform.position );
            if ( m_myPlatform != null ) {
                // Snaps the enemy exactly onto the chosen platform, replacing the spawn point.
                transform.position = m_myPlatform.transform.position;
            } else {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Picks the free platform with the smallest squared distance; squared distances keep the
        /// same order as real ones, so no square root is needed. Ties keep the platform found
        /// first.
        /// </summary>
        private Platform FindPlatformToLive( Vector3 myPosition ) {
            Platform[] platforms = GameObject.FindObjectsOfType( typeof( Platform ) ) as Platform[];
            EnemyOnPlatform[] enemies = GameObject.FindObjectsOfType( typeof( EnemyOnPlatform ) ) as EnemyOnPlatform[];

            Platform returnPlatform = null;
            float bestDistance = Mathf.Infinity;

            int numPlatforms = platforms.Length;
            int numOtherEnemies = enemies.Length;
            for ( int i = 0; i < numPlatforms; ++i ) {
                Platform platform = platforms[i];

                // Look if any enemy is there
                bool platformIsFree = true;
                for ( int j = 0; j < numOtherEnemies; ++j ) {
                    if ( enemies[j].m_myPlatform == platform ) {
                        platformIsFree = false;
                        break;
                    }
                }

                if ( platformIsFree ) {
                    float distance = ( platform.transform.position - myPosition ).sqrMagnitude;

                    if ( distance < bestDistance ) {
                        bestDistance = distance;
                        returnPlatform = platform;
                    }
                }
            }

            return returnPlatform;
        }
    }
}
