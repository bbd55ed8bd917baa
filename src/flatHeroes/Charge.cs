/*
 * Runs the charge attack as a per-frame state machine: idle until the charge button goes down,
 * then growing the ring while the button is held, then on release either dashing with the attack
 * circle out or aborting. Init must run first, since it sets the owner, registers input and builds
 * the ring. Freeze, Restart and the player's death all drop back to idle through StopCharging.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Charge attack: holding the charge button fills a ring around the player; releasing it
	/// once full throws the player in the held direction with the attack circle out. Letting go
	/// early aborts it.
	/// </summary>
	public class Charge : MonoBehaviour
	{
		public float chargeTime = 0.8f;
		public float chargedRadius = 0.6f;

		private PlayerStats m_owner;
		private Circle m_ring;
		private bool m_frozen;
		private bool m_charging;
		private bool m_full;
		private float m_timer;

		public void Init(PlayerStats player)
		{
			m_owner = player;
			player.c_playerController.RegisterInput(this);
			if (m_ring == null)
			{
				m_ring = Circle.GenerateGameObject();
				m_ring.name = "charge ring";
				m_ring.numSegments = 32;
				m_ring.space = 0;
			}
			OnPaletteChange();
			Restart();
		}

		public void Freeze()
		{
			m_frozen = true;
			StopCharging();
		}

		public void UnFreeze()
		{
			m_frozen = false;
		}

		public void Restart()
		{
			StopCharging();
		}

		public void OnPaletteChange()
		{
			// Needs the ring, so it only works after Init has created it.
			m_ring.color = StyleManager.Get().GetSpecialColor();
		}

		public void ApplyPalette(Palette palette)
		{
			m_ring.color = palette.special;
		}

		private void StopCharging()
		{
			m_charging = false;
			m_full = false;
			m_timer = 0;
			if (m_ring != null)
				m_ring.gameObject.SetActive(false);
		}

		void Update()
		{
			// Nothing runs before Init has set the owner, or while frozen.
			if (m_owner == null || m_frozen)
				return;
			if (!m_owner.IsAlive())
			{
				if (m_charging)
					StopCharging();
				return;
			}

			PlayerController controller = m_owner.c_playerController;
			SoundEffectPlayer sound = SoundEffectPlayer.main;
			if (!m_charging)
			{
				// With the ranged attack on, the charge button steers the shots instead.
				if (controller.GetChargeDown(this) && !m_owner.c_rangeAttack.isActive && m_owner.c_attackCircle.remainingCooldown <= 0)
				{
					m_charging = true;
					m_ring.gameObject.SetActive(true);
					sound.PlaySound(SoundLibrary.EffectList.PrepareCharge, gameObject);
				}
				return;
			}

			// The ring follows the player every frame and sits slightly in front of it.
			m_ring.transform.position = m_owner.transform.position + Vector3.back * 0.01f;
			if (controller.GetCharge(this))
			{
				m_timer += Time.deltaTime;
				// With chargeTime 0.8, holding for 0.4 s gives progress 0.5, an outer radius of
				// 0.3 and an inner one of 0.24.
				float progress = Mathf.Clamp01(m_timer / chargeTime);
				m_ring.outRadius = chargedRadius * progress;
				m_ring.inRadius = m_ring.outRadius * 0.8f;
				m_ring.Init();
				// m_full makes the charged sound play once per charge rather than on every frame
				// after the ring is full.
				if (progress >= 1 && !m_full)
				{
					m_full = true;
					sound.PlaySound(SoundLibrary.EffectList.Charge, gameObject);
				}
				return;
			}

			if (m_full)
			{
				Vector2 input = controller.GetMovement(this);
				// A stick tilted less than 0.1 counts as no direction, and the dash then goes
				// against gravity.
				Vector3 direction = input.sqrMagnitude > 0.01f ? new Vector3(input.x, input.y, 0).normalized : -Physics.gravity.normalized;
				m_owner.c_playerMovement.StartDashing(direction);
				m_owner.c_attackCircle.TriggerAttack();
				sound.PlaySound(SoundLibrary.EffectList.FinishCharge, gameObject);
			}
			else
			{
				sound.PlaySound(SoundLibrary.EffectList.AbortCharge, gameObject);
			}
			StopCharging();
		}
	}
}
