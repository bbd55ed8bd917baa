/*
 * Kills a player who stays inside this trigger unless the player's direction lies in the shield
 * arc. The arc is a signed angle from 0 to shieldAngle, measured from the object's up axis around
 * forward. currentlyActive turns the check off.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	public class BomberBossShieldKillPlayer : MonoBehaviour
	{
    public float shieldAngle;

    public bool currentlyActive = true;

		void OnTriggerStay(Collider other)
    {
      if(currentlyActive && other.CompareTag(PlayerStats.playerTag))
      {
        Vector3 toPlayer = other.transform.position - transform.position;
        float angle = MathUtils.AngleSigned(toPlayer.normalized, transform.up, Vector3.forward);
        if(angle > shieldAngle || angle < 0.0f)
        {
          var player = other.GetComponent(typeof(PlayerStats)) as PlayerStats;
          player.c_dieAndRespawn.Die(player, PlayerStats.KillCause.Attack);
        }
      }
    }
	}
}
