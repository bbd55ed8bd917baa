/*
 * Runs a four-state cycle in DoUpdate: Hovering, Falling, Landed, Rising. While hovering it slides
 * in X toward the closest player. After m_aimTime it raycasts along gravity to the wall or
 * platform layers and records a landing point. Falling moves toward that point at a fixed speed.
 * Landing shakes the camera and waits 0.4 s, then a position animation lifts it back to the height
 * it spawned at. Since DoUpdate does nothing while m_animation plays, the rise finishes before
 * Rising hands back to Hovering.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Heavy block that hovers, slides over the closest player and stomps straight down along
	/// gravity onto the floor or platform below, shaking the camera, then rises back to stomp
	/// again.
	/// </summary>
	public class Stomper : ShapeEnemy
	{
		/// <summary>
		/// The current state lives in m_state and changes only inside DoUpdate and OnSpawn.
		/// </summary>
		private enum State { Hovering, Falling, Landed, Rising }

		private float m_hoverSpeed = 1.5f;
		private float m_aimTime = 1.5f;
		private float m_fallSpeed = 14.0f;
		private float m_riseTime = 0.6f;
		private int m_groundLayer;
		private State m_state;
		private float m_timer;
		private float m_hoverHeight;
		private Vector3 m_landPosition;

		public override void Init()
		{
			// A bit mask of both layers, so the ground raycast hits either walls or platforms.
			m_groundLayer = (1 << LayerMask.NameToLayer("WallLayer")) | (1 << LayerMask.NameToLayer("PlatformLayer"));
			BuildBody(0.3f, 4);
			// The four-sided body is turned 45 degrees within the Stomper.
			m_body.transform.localRotation = Quaternion.Euler(0, 0, 45);
			m_dieSound = SoundLibrary.EffectList.DasherDie;
			base.Init();
		}

		protected override Action GetAppearSoundAction()
		{
			return new SoundLibrary.PlaySoundAction(SoundLibrary.EffectList.GhostAppear, gameObject);
		}

		public override bool OnSpawn(float spawnedWithDelay)
		{
			m_state = State.Hovering;
			m_timer = m_aimTime;
			// The spawn height is remembered as the height every rise returns to.
			m_hoverHeight = transform.position.y;
			transform.rotation = Quaternion.identity;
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

			// The stomp follows the direction of gravity rather than a fixed axis.
			Vector3 down = Physics.gravity.normalized;
			switch (m_state)
			{
			case State.Hovering:
				PlayerStats target = FindClosestPlayer();
				if (target != null)
				{
					float dx = target.transform.position.x - transform.position.x;
					// Clamping dx gives full speed beyond one unit and slows down closer in: at dx
					// 0.5 it moves 0.75 units a second.
					transform.position += Vector3.right * Mathf.Clamp(dx, -1, 1) * m_hoverSpeed * Time.deltaTime;
				}
				m_timer -= Time.deltaTime;
				RaycastHit hit;
				// If the ray hits nothing, the Stomper stays in Hovering and retries every frame
				// with the timer already expired.
				if (m_timer <= 0 && Physics.Raycast(transform.position, down, out hit, Mathf.Infinity, m_groundLayer))
				{
					// Backing off by the radius against gravity makes the body rest on the surface
					// instead of its centre sinking into it.
					m_landPosition = hit.point - down * m_radius;
					m_state = State.Falling;
				}
				break;
			case State.Falling:
				Vector3 toLand = m_landPosition - transform.position;
				float step = m_fallSpeed * Time.deltaTime;
				// Moves a fixed 14 units a second, about 0.23 units per frame at 60 frames a
				// second, and snaps onto the target on the last frame so it never overshoots.
				if (toLand.magnitude > step)
				{
					transform.position += toLand.normalized * step;
					break;
				}
				transform.position = m_landPosition;
				m_state = State.Landed;
				// The block pauses 0.4 s on the ground before rising.
				m_timer = 0.4f;
				new ShakeCameraAction(0.2f, 20, 0.1f).Execute();
				m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.DasherHitWall, gameObject);
				break;
			case State.Landed:
				m_timer -= Time.deltaTime;
				if (m_timer <= 0)
				{
					// Only Y goes back to the hover height; X and Z stay at the landing spot.
					PositionInterpolation rise = new PositionInterpolation(transform, new Vector3(transform.position.x, m_hoverHeight, transform.position.z), m_riseTime, Ease.InOutSin);
					m_animation.Stop();
					m_animation.Clear();
					m_animation.Add(rise);
					m_animation.Execute();
					m_state = State.Rising;
				}
				break;
			// This case is reached only after the rise animation has ended, because DoUpdate
			// returns while it plays.
			case State.Rising:
				m_state = State.Hovering;
				m_timer = m_aimTime;
				break;
			}
		}

		public override void Remove()
		{
			if (ReturnToPool())
				InstancePoolManager<Stomper>.Get().AddInstanceToPool(this);
		}
	}
}
