/*
 * Builds a core plus m_numTiers - 1 rings, with m_remainingTiers counting the layers left, the
 * core included. SetRadiusForTiers keeps m_radius and the collider matched to the outermost
 * visible layer. DoUpdate spins the boss and moves it toward the closest player, faster with each
 * lost tier. Die, unless the boss is invulnerable or dying, repels an attacking player and then
 * either removes a ring or, at the core, dies for real.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Boss made of stacked rings around a core. It drifts after the closest player and kills on
	/// contact; each hit breaks the outer ring, repels the attacker and leaves it briefly
	/// invulnerable and faster. The hit on the bare core kills it.
	/// </summary>
	public class TierBoss : ShapeEnemy
	{
		private int m_numTiers = 3;
		private float m_tierWidth = 0.2f;
		/// <summary>
		/// The core's radius, which is also the collider radius once every ring is gone.
		/// </summary>
		private float m_coreRadius = 0.25f;
		private float m_speed = 0.7f;
		private float m_speedPerTier = 0.4f;
		private float m_invulnerableTime = 1.0f;

		private Circle[] m_tiers;
		private int m_remainingTiers;
		private float m_invulnerableTimer;

		public override void Init()
		{
			BuildBody(m_coreRadius, 6);
			// The core counts as one tier, so 3 tiers build only 2 rings.
			m_tiers = new Circle[m_numTiers - 1];
			for (int i = 0; i < m_tiers.Length; i++)
			{
				Circle ring = Circle.GenerateGameObject();
				ring.name = "tier " + i;
				ring.numSegments = 6;
				// Ring i spans core + 0.2i + 0.03 to core + 0.2(i + 1): ring 0 covers 0.28 to 0.45
				// and ring 1 covers 0.48 to 0.65, leaving a 0.03 gap inside each.
				ring.inRadius = m_coreRadius + m_tierWidth * i + 0.03f;
				ring.outRadius = m_coreRadius + m_tierWidth * (i + 1);
				ring.space = 0;
				ring.Init();
				ring.transform.SetParentAndReset(transform);
				m_tiers[i] = ring;
			}
			m_dieSound = SoundLibrary.EffectList.DasherDie;
			// The boss uses the Attack default colour.
			m_overrideDefaultColor = DefaultColor.Attack;
			m_defaultColor = DefaultColor.Attack;
			base.Init();
		}

		protected override Action GetAppearSoundAction()
		{
			return Action.dummy;
		}

		public override void Reset()
		{
			base.Reset();
			m_remainingTiers = m_numTiers;
			m_invulnerableTimer = 0;
			if (m_tiers != null)
			{
				for (int i = 0; i < m_tiers.Length; i++)
				{
					// Reset shows every ring again after a previous fight hid them.
					m_tiers[i].GetComponent<Renderer>().enabled = true;
				}
				SetRadiusForTiers();
			}
		}

		private void SetRadiusForTiers()
		{
			// With 3 layers left the radius is 0.25 + 0.4 = 0.65, the outer edge of ring 1; with 1
			// left it is the bare core, 0.25.
			m_radius = m_coreRadius + m_tierWidth * (m_remainingTiers - 1);
			m_collider.radius = m_radius;
		}

		public void DoUpdate()
		{
			if (!StepShapeEnemy())
				return;

			// The timer is allowed to go negative; Die only checks whether it is still above zero.
			m_invulnerableTimer -= Time.deltaTime;
			transform.Rotate(0, 0, 30.0f * Time.deltaTime);
			PlayerStats target = FindClosestPlayer();
			if (target == null)
				return;
			Vector3 direction = target.transform.position - transform.position;
			direction.z = 0;
			// Speed grows per lost tier: 0.7, then 1.1, then 1.5 units a second.
			float speed = m_speed + m_speedPerTier * (m_numTiers - m_remainingTiers);
			// Min keeps the boss from overshooting the player when it is closer than one frame's
			// step.
			transform.position += direction.normalized * Mathf.Min(direction.magnitude, speed * Time.deltaTime);
		}

		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{
			// Repeated contact during the second of invulnerability after a hit is ignored.
			if (m_dying || m_off || m_hideAction.IsActive() || m_invulnerableTimer > 0)
				return;

			if (player != null && player.c_attackCircle.IsAttacking())
			{
				player.c_attackCircle.Repel(transform.position);
			}

			if (m_remainingTiers > 1)
			{
				m_remainingTiers--;
				// After the decrement this index is the outermost ring still shown: going from 3
				// to 2 layers hides m_tiers[1].
				m_tiers[m_remainingTiers - 1].GetComponent<Renderer>().enabled = false;
				SetRadiusForTiers();
				m_invulnerableTimer = m_invulnerableTime;
				// Each broken ring reports a third of the damage with 3 tiers.
				Hit(1.0f / m_numTiers, player, dieCause);
				m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.DasherDamage, gameObject);
				new ShakeCameraAction(0.3f, 50, 0.15f).Execute();
				return;
			}
			base.Die(player, attackID, dieCause);
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			if (m_tiers != null)
			{
				for (int i = 0; i < m_tiers.Length; i++)
					m_tiers[i].color = color;
			}
		}

		public override void Remove()
		{
			if (ReturnToPool())
				InstancePoolManager<TierBoss>.Get().AddInstanceToPool(this);
		}
	}
}
