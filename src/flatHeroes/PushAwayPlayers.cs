/*
 * Pushes active players within range radially away, either from a fixed point or from a player.
 * Each pushed player's dash is stopped and a mass-independent velocity change is added, stronger
 * for closer players. The player variant skips the origin player and its teammates.
 */
using UnityEngine;
using lemon;
using System.Collections.Generic;

namespace flatHeroes {

    public class PushAwayPlayers : Action {
        PlayerManager playerManager;
        Vector3 origin;
        float force;
        float range;

        public PushAwayPlayers(PlayerManager playerManager, Vector3 origin, float force, float range)
        {
            this.playerManager = playerManager;
            this.origin = origin;
            this.force = force;
            this.range = range;
        }

        protected override ActionStatus Step()
        {  
            var activePlayers = playerManager.activePlayers;
            
            var rangeSqr = range * range;

            for (int i = 0; i < activePlayers.Count; i++)
            {
                var player = activePlayers[i];
            

                var deltaVect = player.transform.position - origin;
                // Squared lengths let the range test run without a square root.
                if(deltaVect.sqrMagnitude < rangeSqr)
                {
                    player.c_playerMovement.StopDashing();
                    var rigidBody = player.GetComponent<Rigidbody>();
                    // The push scales by 0.7 + 0.3 / distance: at 1 unit it equals force, at 3
                    // units it is 0.8 × force, and at 0.5 units it is 1.3 × force. A player
                    // exactly at the origin gets no push, which avoids normalizing a zero vector.
                    var dir = deltaVect.sqrMagnitude > 0f ? deltaVect.normalized * (0.7f + 0.3f * (1 / deltaVect.magnitude)) * force : Vector3.zero;
                    rigidBody.AddForce(dir, ForceMode.VelocityChange);
                }
            }
            return base.Step();
        }
    }

    public class PushAwayPlayersFromPlayer : Action
    {
        PlayerManager m_playerManager;
        PlayerStats m_playerOrigin;
        float m_force;
        float m_range;

        public PushAwayPlayersFromPlayer(PlayerManager playerManager, PlayerStats playerOrigin, float force, float range)
        {
            m_playerManager = playerManager;
            m_playerOrigin = playerOrigin;
            m_force = force;
            m_range = range;
        }

        /// <summary>
        /// Replaces the origin player so the same instance can be reused.
        /// </summary>
        public void Set(PlayerStats playerOrigin)
        {
            m_playerOrigin = playerOrigin;
        }

        protected override ActionStatus Step()
        {
            List<PlayerStats> activePlayers = m_playerManager.activePlayers;

            float rangeSqr = m_range * m_range;
            // A team of -1 means there are no teams, in which case only the origin player itself
            // is skipped.
            int originTeam = m_playerOrigin.GetTeamIfThereAreTeams();

            for (int i = 0; i < activePlayers.Count; i++)
            {
                var player = activePlayers[i];

                // avoid self
                // avoid pushing ally teams
                if(player == m_playerOrigin || (originTeam != -1 && player.GetTeam() == originTeam))
                    continue;


                var deltaVect = player.transform.position - m_playerOrigin.transform.position;
                if (deltaVect.sqrMagnitude < rangeSqr)
                {
                    player.c_playerMovement.StopDashing();
                    var rigidBody = player.GetComponent<Rigidbody>();
                    // Same scaling as PushAwayPlayers, measured from the origin player's current
                    // position each time Step runs.
                    var dir = deltaVect.sqrMagnitude > 0f ? deltaVect.normalized * (0.7f + 0.3f * (1 / deltaVect.magnitude)) * m_force : Vector3.zero;
                    rigidBody.AddForce(dir, ForceMode.VelocityChange);
                }
            }
            return base.Step();
        }
    }
}
