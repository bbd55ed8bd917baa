/*
 * Contract for the owner of KillPlayerCapsuleTrigger colliders: it decides whether a target is
 * forgiven, is told of removed colliders, and exposes its GameObject.
 */
using UnityEngine;

namespace flatHeroes
{
	public interface KillPlayerCapsuleInterface
	{
		bool ShouldForgivePlayer(PlayerStats target);

		void ColliderHasBeenRemoved(KillPlayerCapsuleTrigger collider);

		GameObject GetGameObject();
	}
}
