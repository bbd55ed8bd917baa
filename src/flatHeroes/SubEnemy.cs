/*
 * Base for LemonObject types that must provide a Die taking player and cause.
 */
using UnityEngine;
using lemon;

namespace flatHeroes{
	public abstract class SubEnemy : LemonObject{

		public abstract void Die(PlayerStats player, Enemy.DieCause dieCause);
	}
}
