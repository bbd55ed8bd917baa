using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Taunt on the second stick: the player's body stretches toward the pushed direction and
	/// springs back. Keyboard players get no taunt input.
	/// </summary>
	public class PlayerTaunt : MonoBehaviour
	{
		public float cooldown = 0.4f;

		private PlayerStats m_owner;
		private ActionList m_animation = new ActionList();
		private float m_timer;

		public void Init(PlayerStats player)
		{
			m_owner = player;
			player.c_playerController.RegisterInput(this);
		}

		void Update()
		{
			if (m_owner == null || !m_owner.IsAlive() || m_owner.IsFrozen())
				return;
			m_timer -= Time.deltaTime;
			Vector2 taunt = m_owner.c_playerController.GetTaunt(this);
			if (m_timer > 0 || taunt.sqrMagnitude < 0.25f || m_animation.IsActive())
				return;

			m_timer = cooldown;
			Transform body = m_owner.c_twoSidedMeshControl.transform;
			Vector3 stretch = Mathf.Abs(taunt.x) > Mathf.Abs(taunt.y) ? new Vector3(1.4f, 0.7f, 1) : new Vector3(0.7f, 1.4f, 1);
			m_animation.Clear();
			m_animation.Add(new ScaleInterpolation(body, Vector3.one, stretch, 0.1f, Ease.OutSin));
			m_animation.Add(new ScaleInterpolation(body, stretch, Vector3.one, 0.25f, Ease.OutBack));
			m_animation.Execute();
		}
	}
}
