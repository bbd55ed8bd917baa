/*
 * Keeps orbiting the closest player, closing in slowly, and dashes straight through them on a
 * timer. m_angle and m_currentRadius describe the orbit point around the player, and m_timer
 * counts toward the next dash. A dash is played on m_animation, which blocks DoUpdate until it
 * ends. OnSpawn resets the orbit to full radius at a random angle and plays the anticipation
 * first.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Circles the closest player at a distance, closing the ring little by little, and every few
	/// seconds cuts straight through the player's position before circling again.
	/// </summary>
	public class TargetSurround : ShapeEnemy
	{
		private float m_orbitRadius = 2.0f;
		private float m_minOrbitRadius = 1.0f;
		private float m_angularSpeed = 2.0f;
		/// <summary>
		/// Seconds of orbiting between dashes, counted only while no animation runs.
		/// </summary>
		private float m_orbitTime = 2.5f;
		private float m_dashTime = 0.35f;
		private float m_angle;
		private float m_currentRadius;
		private float m_timer;

		public override void Init()
		{
			BuildBody(0.15f, 3);
			m_dieSound = SoundLibrary.EffectList.NinjaDestroy;
			base.Init();
		}

		protected override Action GetAppearSoundAction()
		{
			return new SoundLibrary.PlaySoundAction(SoundLibrary.EffectList.NinjaAppear, gameObject);
		}

		public override bool OnSpawn(float spawnedWithDelay)
		{
			// Each spawn starts back on the widest ring.
			m_currentRadius = m_orbitRadius;
			m_timer = m_orbitTime;
			// The random starting angle keeps several of these enemies from sharing one orbit
			// point.
			m_angle = Random.Range(0, Mathf.PI * 2);
			m_animation.Stop();
			m_animation.Clear();
			m_animation.Add(GetAnticipationAction());
			m_animation.Execute();
			return base.OnSpawn(spawnedWithDelay);
		}

		public void DoUpdate()
		{
			if (!StepShapeEnemy() || m_animation.IsActive())
				return;

			PlayerStats target = FindClosestPlayer();
			if (target == null)
				return;
			Vector3 centre = target.transform.position;

			m_timer -= Time.deltaTime;
			if (m_timer <= 0)
			{
				// Cuts through the player to the opposite side of the ring.
				Vector3 through = centre + (centre - transform.position).normalized * m_currentRadius;
				// Z is kept so the dash stays on the enemy's own depth.
				through.z = transform.position.z;
				transform.rotation = Quaternion.LookRotation(Vector3.forward, (through - transform.position).normalized);
				m_animation.Stop();
				m_animation.Clear();
				m_animation.Add(new PositionInterpolation(transform, through, m_dashTime, Ease.InOutSin));
				m_animation.Execute();
				// Adding half a turn puts the orbit angle on the far side, where the dash ends, so
				// circling resumes from there.
				m_angle += Mathf.PI;
				m_timer = m_orbitTime;
				m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.NinjaDash, gameObject);
				return;
			}

			// The ring tightens 0.1 units a second, from 2.0 down to the floor of 1.0 in 10 s, and
			// never below that floor.
			m_currentRadius = Mathf.Max(m_minOrbitRadius, m_currentRadius - Time.deltaTime * 0.1f);
			m_angle += m_angularSpeed * Time.deltaTime;
			Vector3 goal = centre + new Vector3(Mathf.Cos(m_angle), Mathf.Sin(m_angle), 0) * m_currentRadius;
			goal.z = transform.position.z;
			// Lerping at 4 times deltaTime eases toward the orbit point instead of snapping onto
			// it.
			transform.position = Vector3.Lerp(transform.position, goal, Time.deltaTime * 4.0f);
			// The enemy's local up always faces the player while it circles.
			transform.rotation = Quaternion.LookRotation(Vector3.forward, (centre - transform.position).normalized);
		}

		public override void Remove()
		{
			if (ReturnToPool())
				InstancePoolManager<TargetSurround>.Get().AddInstanceToPool(this);
		}
	}
}
