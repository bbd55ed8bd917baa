/*
 * Keeps a fixed turret aimed at the closest player and fires on a timer. Each frame, DoUpdate runs
 * only when StepShapeEnemy allows it and m_animation is idle. It eases the rotation toward the
 * closest player and counts m_timer down. At zero it queues a swell, a Shoot call and a shrink on
 * m_animation. Because a busy m_animation blocks DoUpdate, the turret neither turns nor counts
 * while it fires. OnSpawn starts the first countdown, Die and Reset hide and show the cannon, and
 * Remove hands the turret back to its pool.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Turret that stays where it spawned, turns toward the closest player and fires a bullet
	/// at them every few seconds, after a short swell that warns of the shot.
	/// </summary>
	public class Shooter : ShapeEnemy
	{
		/// <summary>
		/// Seconds of countdown between shots, counted only while no animation runs, so shots are
		/// spaced at least 1.8 s plus the 0.3 s of the shot animation apart.
		/// </summary>
		private float m_shootPeriod = 1.8f;
		/// <summary>
		/// Lerp factor per second; at 60 frames a second each frame closes about 4/60, roughly
		/// 6.7%, of the angle still left.
		/// </summary>
		private float m_turnSpeed = 4.0f;
		private float m_timer;
		private Quadrilateral m_cannon;

		public override void Init()
		{
			BuildBody(0.2f, 6);
			m_cannon = Quadrilateral.GenerateGameObject();
			m_cannon.name = "shooter cannon";
			m_cannon.transform.SetParentAndReset(transform);
			// The cannon sits on the rim along local up, the same axis Shoot fires along, so the
			// barrel always shows the firing direction.
			m_cannon.transform.localPosition = Vector3.up * m_radius;
			m_cannon.transform.localScale = new Vector3(0.08f, 0.2f, 1.0f);
			m_dieSound = SoundLibrary.EffectList.MinigunSquareExplode;
			base.Init();
		}

		protected override Action GetAppearSoundAction()
		{
			return new SoundLibrary.PlaySoundAction(SoundLibrary.EffectList.ShotgunAppear, gameObject);
		}

		public override void Reset()
		{
			base.Reset();
			if (m_cannon != null)
				m_cannon.GetComponent<Renderer>().enabled = true;
		}

		public override bool OnSpawn(float spawnedWithDelay)
		{
			m_animation.Stop();
			m_animation.Clear();
			m_animation.Add(GetAnticipationAction());
			m_animation.Execute();
			// The first countdown is shortened by the spawn delay: with a delay of 0.5 it starts
			// at 1.3 instead of 1.8.
			m_timer = m_shootPeriod - spawnedWithDelay;
			return base.OnSpawn(spawnedWithDelay);
		}

		public void DoUpdate()
		{
			// Returns while the anticipation or shot animation plays, which freezes both aiming
			// and the countdown.
			if (!StepShapeEnemy() || m_animation.IsActive())
				return;

			PlayerStats target = FindClosestPlayer();
			if (target == null)
				return;
			// LookRotation with Z as forward and the player direction as up turns the turret's
			// local up toward the player within the XY plane.
			Quaternion aim = Quaternion.LookRotation(Vector3.forward, (target.transform.position - transform.position).normalized);
			transform.rotation = Quaternion.Lerp(transform.rotation, aim, Time.deltaTime * m_turnSpeed);

			m_timer -= Time.deltaTime;
			if (m_timer <= 0)
			{
				m_timer = m_shootPeriod;
				ActionList shot = new ActionList();
				shot.Add(new ScaleInterpolation(m_body.transform, Vector3.one * 1.3f, 0.2f, Ease.OutBack));
				shot.Add(new DelegateAction(Shoot));
				shot.Add(new ScaleInterpolation(m_body.transform, Vector3.one, 0.1f, Ease.OutSin));
				// Stopping and clearing first makes the shot replace anything still queued rather
				// than run after it.
				m_animation.Stop();
				m_animation.Clear();
				m_animation.Add(shot);
				m_animation.Execute();
			}
		}

		private void Shoot()
		{
			Bullet bullet = InstancePoolManager<Bullet>.Get().GetInstance();
			// The muzzle is 0.15 beyond the body radius along local up; the bullet is also nudged
			// 0.01 along z from that point.
			Vector3 muzzle = transform.position + transform.up * (m_radius + 0.15f);
			bullet.transform.position = muzzle + Vector3.forward * 0.01f;
			bullet.Init(null, transform.up, transform.position);
			m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.ShootBullet, muzzle);
		}

		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{
			base.Die(player, attackID, dieCause);
			// m_dying is read after base.Die so the cannon is hidden only when death actually
			// started.
			if (m_dying)
				m_cannon.GetComponent<Renderer>().enabled = false;
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			if (m_cannon != null)
				m_cannon.color = color;
		}

		public override void Remove()
		{
			// ReturnToPool decides whether this instance goes back to the Shooter pool.
			if (ReturnToPool())
				InstancePoolManager<Shooter>.Get().AddInstanceToPool(this);
		}
	}
}
