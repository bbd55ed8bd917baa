/*
 * One-step action that removes an enemy if it is still active and, when enemyID is set, still
 * carries that uniqueID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using lemon;

namespace flatHeroes {
    public class RemoveEnemy : lemon.Action {

        private Enemy m_enemy;
        public int enemyID = -1; // The one associated with the kill. 

        public RemoveEnemy( Enemy enemy ) {
            m_enemy = enemy;
        }

        override protected ActionStatus Step () {

            // Leaving enemyID at -1 skips the ID check entirely.
            if ( enemyID == -1 || m_enemy.uniqueID == enemyID ) {
                if ( m_enemy.gameObject.activeInHierarchy ) {
                    m_enemy.Remove();
                }
            }

            return ActionStatus.Stopped;
        }
    }
}
