/*
 * Waits for a player to come near, then charges and fires a fan of bullets. DoUpdate looks for the
 * closest player inside m_triggerDistance. On finding one it latches m_triggered and m_target and
 * starts the charge swell on m_animation. On a later frame, once that swell has finished, it calls
 * Fire and then Die with SelfDestroyed. Reset clears the latch and the target so a pooled mine
 * waits again.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Mine that waits in place. When a player comes near it swells, then blows up firing a fan
	/// of bullets at that player. Killed before it fires, it just breaks.
	/// </summary>
	public class ShotgunMine : ShapeEnemy
	{
		/// <summary>
		/// Compared squared below: 2.5 becomes 6.25, so no square root is taken.
		/// </summary>
		private float m_triggerDistance = 2.5f;
		private float m_chargeTime = 0.5f;
		/// <summary>
		/// The fan spacing divides by m_numBullets - 1, so this count sets both how many bullets
		/// there are and the step between them.
		/// </summary>
		private int m_numBullets = 5;
		private float m_spreadAngle = 40.0f;
		private bool m_triggered;
		private PlayerStats m_target;

		public override void Init()
		{
			BuildBody(0.2f, 8);
			m_dieSound = SoundLibrary.EffectList.SuperBombExplode;
			base.Init();
		}

		protected override Action GetAppearSoundAction()
		{
			return new SoundLibrary.PlaySoundAction(SoundLibrary.EffectList.ShotgunAppear, gameObject);
		}

		public override void Reset()
		{
			base.Reset();
			m_triggered = false;
			m_target = null;
		}

		public void DoUpdate()
		{
			if (!StepShapeEnemy())
				return;

			if (!m_triggered)
			{
				PlayerStats closest = FindClosestPlayer();
				// Once triggered, this search stops and the mine is committed to firing at
				// m_target.
				if (closest != null && (closest.transform.position - transform.position).sqrMagnitude < m_triggerDistance * m_triggerDistance)
				{
					m_triggered = true;
					m_target = closest;
					m_animation.Stop();
					m_animation.Clear();
					m_animation.Add(new ScaleInterpolation(m_body.transform, Vector3.one * 1.6f, m_chargeTime, Ease.InCubic));
					m_animation.Execute();
				}
			}
			else if (!m_animation.IsActive())
			{
				// Fire runs before Die, so the bullets still leave from the mine's position even
				// though it then self-destructs.
				Fire();
				Die(null, -1, DieCause.SelfDestroyed);
			}
		}

		private void Fire()
		{
			// If m_target has become null, the fan is centred on the mine's own up axis instead.
			Vector3 aim = m_target != null ? (m_target.transform.position - transform.position).normalized : transform.up;
			for (int i = 0; i < m_numBullets; i++)
			{
				// Evenly spread angles from -half to +half the spread: with 5 bullets and 40
				// degrees they are -20, -10, 0, 10 and 20.
				float angle = -m_spreadAngle * 0.5f + m_spreadAngle * i / (m_numBullets - 1);
				// Rotating about Z keeps every bullet direction in the XY plane.
				Vector3 direction = Quaternion.Euler(0, 0, angle) * aim;
				Bullet bullet = InstancePoolManager<Bullet>.Get().GetInstance();
				// Each bullet starts just outside the body (radius + 0.1) along its own direction,
				// nudged 0.01 along z.
				bullet.transform.position = transform.position + direction * (m_radius + 0.1f) + Vector3.forward * 0.01f;
				bullet.Init(null, direction, transform.position);
			}
			m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.ShotgunShoot, gameObject);
		}

		public override void Remove()
		{
			if (ReturnToPool())
				InstancePoolManager<ShotgunMine>.Get().AddInstanceToPool(this);
		}
	}
}
