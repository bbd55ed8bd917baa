/*
 * A one-shot action that pushes the chunks of dead players away from an origin point. Step applies
 * the push either to the target player or, when none is set, to every active player in
 * PlayerManager.main. It then returns Stopped, so each execution pushes once. The Set overloads
 * let one instance be reused with new values between runs.
 */
using UnityEngine;
using lemon;
using System.Collections.Generic;

namespace flatHeroes
{
	public class PlayerChunkExplosionReaction : Action
	{
		public ExplosionFallOff explosionFallOff = ExplosionFallOff.None;
		public PlayerStats targetPlayer = null;

		public Vector3 origin;
		float m_force;
		float m_maxDistance;

		public PlayerChunkExplosionReaction(Vector3 origin, float force, float maxDistance)
		{
			Set( origin, force, maxDistance );
		}

		public PlayerChunkExplosionReaction(PlayerStats targetPlayer, Vector3 origin, float force, float maxDistance)
		{
			Set( targetPlayer, origin, force, maxDistance );
		}

		public void Set( Vector3 origin, float force, float maxDistance)
		{
			Set( null, origin, force, maxDistance );
		}

		public void Set( PlayerStats targetPlayer, Vector3 origin, float force, float maxDistance )
		{
			this.targetPlayer = targetPlayer;
			this.origin = origin;
			m_force = force;
			m_maxDistance = maxDistance;
		}

		protected override ActionStatus Step()
		{
			if( targetPlayer != null )
			{
				DoReactionToPlayerChunks( targetPlayer );
			}
			else
			{
				List<PlayerStats> activePlayers = PlayerManager.main.activePlayers;
				for( int a = 0; a < activePlayers.Count; a++ )
				{
					DoReactionToPlayerChunks( activePlayers[ a ] );
				}
			}

			return ActionStatus.Stopped;
		}

		public void DoReactionToPlayerChunks( PlayerStats targetPlayer )
		{
			// Only players that are not alive are affected; a living player's chunks are left
			// untouched.
			if( targetPlayer.IsAlive() ) return;

			GameObject[] chunks = targetPlayer.c_dieAndRespawn.chunks;
			float sqrMaxDistance = m_maxDistance * m_maxDistance;

			for( int a = 0; a < chunks.Length; a++ )
			{
				Rigidbody chunkRigidbody = chunks[ a ].GetComponent<Rigidbody>();
				Vector3 chunkPosition = chunkRigidbody.transform.position;
				Vector3 direction = chunkPosition - origin;

				float distance = direction.magnitude;
				// Chunks outside the radius get no push; the test uses the true distance, not the
				// squared one.
				if( distance > m_maxDistance ) continue;

				Vector3 directionNorm = direction / distance;
				// With Linear falloff, the force is divided by the distance as a fraction of the
				// radius. For example, force 10 at distance 2 with radius 4 gives 10 / 0.5 = 20,
				// and at the radius edge it equals the base force.
				float force = ( explosionFallOff == ExplosionFallOff.Linear ) ? m_force / ( distance / m_maxDistance ) : m_force;

				// Adds to the current velocity instead of replacing it, so several reactions in
				// one frame stack.
				chunkRigidbody.velocity += directionNorm * force;
			}
		}

		public enum ExplosionFallOff
		{
			None,
			Linear
		}
	}
}
