/*
 * Works as a kill zone: while currentlyActive is set, a living player who enters the trigger is
 * hit with the Attack cause, and when killEnemiesToo is set, Enemy or SubEnemy colliders die with
 * an Unknown cause.
 */
using UnityEngine;

namespace flatHeroes{
	public class KillPlayerOnTrigger : MonoBehaviour{
		public bool killEnemiesToo;
		public bool currentlyActive = true;

		void OnTriggerEnter(Collider collider){
			if (currentlyActive) {
				if(collider.CompareTag(PlayerStats.playerTag)){
					PlayerStats playerStats = collider.GetComponent(typeof(PlayerStats)) as PlayerStats;
					if (playerStats.IsAlive()) {
						playerStats.Hit (PlayerStats.KillCause.Attack);
					}
				} else if(killEnemiesToo && collider.CompareTag(Enemy.enemyTag)){
					Enemy enemy = collider.GetComponent(typeof(Enemy)) as Enemy;
					enemy.Die(null, -1, Enemy.DieCause.Unknown);
				} else if(killEnemiesToo && collider.CompareTag("SubEnemy")){
					SubEnemy subEnemy = collider.GetComponent(typeof(SubEnemy)) as SubEnemy;
					subEnemy.Die(null, Enemy.DieCause.Unknown);
				}
			}
		}
	}
}
