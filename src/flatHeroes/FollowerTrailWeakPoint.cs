/*
 * Pooled, harmless target that pulses while alive and reports its own death to the boss that
 * placed it. SetOwner links it to the boss and plays an appear animation that grows it from
 * near-zero scale. DoUpdate pulses the scale only after that animation has finished. Die reports
 * the kill to the owner once, clearing the link first, and Remove clears the link again before
 * putting the object back in its pool.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Weak spot of the FollowerTrailBoss: a pulsing target that the boss scatters in the arena.
	/// Harmless to touch; a player hit breaks it and tells the boss.
	/// </summary>
	public class FollowerTrailWeakPoint : ShapeEnemy
	{
		private FollowerTrailBoss m_owner;

		public override void Init()
		{
			BuildBody(0.15f, 16);
			m_killsOnContact = false;
			m_dieSound = SoundLibrary.EffectList.SnakeDestroyHitPoint;
			base.Init();
		}

		protected override Action GetAppearSoundAction()
		{
			return new SoundLibrary.PlaySoundAction(SoundLibrary.EffectList.SnakeHitPointAppear, gameObject);
		}

		public void SetOwner(FollowerTrailBoss owner)
		{
			m_owner = owner;
			m_body.transform.localScale = Vector3.one * 0.01f;
			m_animation.Stop();
			m_animation.Clear();
			m_animation.Add(GetAnticipationAction());
			m_animation.Add(new ScaleInterpolation(m_body.transform, Vector3.one, 0.3f, Ease.OutBack));
			m_animation.Execute();
		}

		public void DoUpdate()
		{
			// Pulse only once the appear animation is over, so the two don't fight over the scale;
			// the scale swings between 0.85 and 1.15 at 8 rad/s, about 1.27 cycles a second.
			if (!StepShapeEnemy() || m_animation.IsActive())
				return;
			m_body.transform.localScale = Vector3.one * (1.0f + 0.15f * Mathf.Sin(timeAlive * 8.0f));
		}

		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{
			if (m_dying || m_off)
				return;
			base.Die(player, attackID, dieCause);
			// m_dying is checked again because base.Die may return without starting the death.
			if (m_dying && m_owner != null)
			{
				// The link is cleared before the callback, so a second Die, or a call that leads
				// back here, can't report the same kill twice.
				FollowerTrailBoss owner = m_owner;
				m_owner = null;
				owner.WeakPointDied(this, player);
			}
		}

		public override void Remove()
		{
			if (ReturnToPool())
			{
				m_owner = null;
				InstancePoolManager<FollowerTrailWeakPoint>.Get().AddInstanceToPool(this);
			}
		}
	}
}
