/*
 * Emits particles from the owner's position while it moves at minSpeed or faster, aimed against
 * the velocity. The number emitted scales with the distance covered, and the fraction left over
 * carries from frame to frame in m_pending. Freeze stops the emission, and Restart drops the
 * carried fraction.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Exhaust trail behind a player flying fast: sparks are thrown opposite to the velocity,
	/// more the faster the player goes.
	/// </summary>
	public class PlayerRocket : MonoBehaviour
	{
		public float minSpeed = 8.0f;
		public float particlesPerUnit = 4.0f;

		private PlayerStats m_owner;
		private ParticleSystem m_particles;
		private bool m_frozen;
		private float m_pending;

		public void Init(PlayerStats player)
		{
			m_owner = player;
			// Init can run again for the same object, and then it reuses the existing particle
			// system.
			if (m_particles == null)
			{
				GameObject exhaust = new GameObject("rocket exhaust");
				exhaust.transform.parent = transform;
				m_particles = exhaust.AddComponent<ParticleSystem>();
			}
			OnPaletteChange();
		}

		public void Freeze()
		{
			m_frozen = true;
		}

		public void UnFreeze()
		{
			m_frozen = false;
		}

		public void Restart()
		{
			m_pending = 0;
		}

		public void OnPaletteChange()
		{
			m_particles.startColor = StyleManager.Get().GetSpecialColor();
		}

		public void ApplyPalette(Palette palette)
		{
			m_particles.startColor = palette.special;
		}

		void Update()
		{
			if (m_owner == null || m_frozen || !m_owner.IsAlive() || m_owner.c_rigidBody == null)
				return;
			Vector3 velocity = m_owner.c_rigidBody.velocity;
			float speed = velocity.magnitude;
			if (speed < minSpeed)
				return;
			m_particles.transform.position = m_owner.transform.position;
			m_particles.transform.rotation = Quaternion.LookRotation(-velocity);
			// For example, speed 10 over a 0.02 s frame at 4 per unit adds 0.8: nothing is emitted
			// this frame, and one particle goes out on the next.
			m_pending += speed * Time.deltaTime * particlesPerUnit;
			int count = (int)m_pending;
			if (count > 0)
			{
				m_particles.Emit(count);
				m_pending -= count;
			}
		}
	}
}
