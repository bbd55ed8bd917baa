/*
 * Builds a small core plus an outer ring, widening the collider to the ring so the whole target
 * can be hit. It does not kill on contact and plays no appear sound. Reset replays a pop-in scale
 * of the ring, and DoUpdate only steps the shared enemy logic. Die hides the ring once dying has
 * really begun.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Harmless practice target: a ring with a dot that pops in where it is placed, waits there
	/// and breaks when a player hits it.
	/// </summary>
	public class StandStillTarget : ShapeEnemy
	{
		private Circle m_ring;

		public override void Init()
		{
			BuildBody(0.12f, 24);
			m_ring = Circle.GenerateGameObject();
			m_ring.name = "target ring";
			m_ring.numSegments = 32;
			m_ring.inRadius = 0.22f;
			m_ring.outRadius = 0.28f;
			m_ring.space = 0;
			m_ring.Init();
			m_ring.transform.SetParentAndReset(transform);
			// Touching the target does not hurt the player.
			m_killsOnContact = false;
			// The collider uses the ring's outer radius of 0.28 instead of the 0.12 body, so a hit
			// anywhere on the ring counts.
			m_radius = 0.28f;
			m_collider.radius = m_radius;
			m_dieSound = SoundLibrary.EffectList.BulletHitEnemy;
			base.Init();
		}

		protected override Action GetAppearSoundAction()
		{
			return Action.dummy;
		}

		public override void Reset()
		{
			base.Reset();
			if (m_ring != null)
			{
				m_ring.GetComponent<Renderer>().enabled = true;
				// The ring restarts from a scale of 0.01 and grows to full size over 0.5 s with an
				// overshoot.
				m_ring.transform.localScale = Vector3.one * 0.01f;
				m_animation.Clear();
				m_animation.Add(new ScaleInterpolation(m_ring.transform, Vector3.one, 0.5f, Ease.OutBack));
				m_animation.Execute();
			}
		}

		public void DoUpdate()
		{
			// The return value is ignored because there is nothing else to do either way.
			StepShapeEnemy();
		}

		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{
			base.Die(player, attackID, dieCause);
			// Read after base.Die so the ring hides only when death actually started.
			if (m_dying)
				m_ring.GetComponent<Renderer>().enabled = false;
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			if (m_ring != null)
				m_ring.color = color;
		}

		public override void Remove()
		{
			if (ReturnToPool())
				InstancePoolManager<StandStillTarget>.Get().AddInstanceToPool(this);
		}
	}
}
