/*
 * On start, each living player who is colliding gets an upward velocity kick opposite to gravity.
 * The kick weakens with distance from an origin, which is either a fixed point or a transform read
 * at start time.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
    public class MakePlayersBounce : Action
    {
        Transform m_originTransform;
        Vector3 m_origin;
        float m_strength;
        public MakePlayersBounce(Vector3 origin, float strength)
        {
            this.m_originTransform = null;
            this.m_origin = origin;
            this.m_strength = strength;
        }

        public MakePlayersBounce(Transform originTransform, float strength)
        {
            this.m_originTransform = originTransform;
            this.m_strength = strength;
        }

        protected override void OnStart()
        {
            var players = PlayerManager.main.allPlayers;
            var up = -Physics.gravity.normalized;

            var origin = this.m_origin;
            // When a transform is given, its position replaces the stored point and is sampled at
            // start, so a moving origin is read at that moment.
            if(m_originTransform != null)
            {
                origin = m_originTransform.position;
            }

            for (int i = 0; i < players.Length; i++)
            {
                var player = players[i];
                if(player.IsAlive() && player.c_playerMovement.IsColliding())
                {
                    // Adding 0.01 keeps the divisor above zero. With strength 10, a player 4.99
                    // units away gains 10 / 5 = 2 units of upward speed, while one exactly at the
                    // origin gains 1000.
                    var distance = (origin - player.transform.position).magnitude + 0.01f;
                    player.GetComponent<Rigidbody>().velocity += up * m_strength / distance;
                }
            }

            base.OnStart();
        }
    }
}
