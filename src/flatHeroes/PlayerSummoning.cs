/*
 * Shows a ring at the player's position each time the revive event fires, animates it from
 * startRadius over summonTime and then hides it again. Init creates the ring and subscribes to the
 * event once. Freeze and UnFreeze pause and resume the animation, and Restart cancels it and hides
 * the ring.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Summoning ring of a reviving player: a ring in the player's colour closes in on the spot
	/// where the player comes back.
	/// </summary>
	public class PlayerSummoning : MonoBehaviour
	{
		public float startRadius = 1.5f;
		public float summonTime = 0.4f;

		private PlayerStats m_owner;
		private Circle m_ring;
		private ActionList m_animation = new ActionList();

		public void Init(PlayerStats player)
		{
			m_owner = player;
			// Only the first Init creates the ring and subscribes; later calls just change the
			// owner.
			if (m_ring != null)
				return;
			m_ring = Circle.GenerateGameObject();
			m_ring.name = "summoning ring";
			m_ring.numSegments = 48;
			m_ring.space = 0;
			m_ring.gameObject.SetActive(false);
			OnPaletteChange();
			m_owner.c_dieAndRespawn.playerRevive.Subscribe(OnRevive);
		}

		void OnRevive(lemon.Event caller)
		{
			// A revive that comes mid-animation restarts the ring from the start instead of
			// stacking a second animation.
			m_animation.Stop();
			m_animation.Clear();
			// The ring sits at the player, nudged 0.01 along -z, and starts as a band 0.05 wide.
			m_ring.transform.position = m_owner.transform.position + Vector3.back * 0.01f;
			m_ring.inRadius = startRadius - 0.05f;
			m_ring.outRadius = startRadius;
			m_ring.Init();
			m_animation.Add(new ActivateGameObject(m_ring.gameObject, true));
			m_animation.Add(m_ring.Expand(startRadius - 0.05f, startRadius, 0, 0.05f, summonTime, 1.0f, 0.0f, Ease.InCubic));
			m_animation.Add(new ActivateGameObject(m_ring.gameObject, false));
			m_animation.Execute();
		}

		public void Freeze()
		{
			m_animation.Pause();
		}

		public void UnFreeze()
		{
			m_animation.Resume();
		}

		public void Restart()
		{
			m_animation.Stop();
			// Stopping may leave the ring active partway through, so it is hidden by hand.
			m_ring.gameObject.SetActive(false);
		}

		public void OnPaletteChange()
		{
			m_ring.color = m_owner.GetColor();
		}
	}
}
