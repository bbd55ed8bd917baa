/*
 * One-step action that kills an enemy if it is still active and, when enemyID is set, still has
 * that uniqueID, crediting an optional killer and attack.
 */
using UnityEngine;
using System;

using lemon;

namespace flatHeroes {
    public class KillEnemy : lemon.Action {

        public Enemy enemy;
        public int   enemyID = -1; // The one associated with the kill. 
        public PlayerStats killer; // The one to be credited for the kill. 
        public int attackID = -1;

        public KillEnemy( Enemy enemy ) {
            this.enemy = enemy;
        }

        public KillEnemy( Enemy enemy, PlayerStats killer ) {
            this.enemy  = enemy;
            this.killer = killer;
        }

        override protected ActionStatus Step () {

            // With enemyID left at -1 the ID check is skipped; otherwise a changed uniqueID makes
            // the kill do nothing.
            if ( enemyID == -1 || enemy.uniqueID == enemyID ) {
                if ( enemy.gameObject.activeInHierarchy ) {
                    enemy.Die( killer, attackID, Enemy.DieCause.Unknown );
                }
            }

            return ActionStatus.Stopped;
        }
    }
}
