using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Common body of the round foes: a circle that shatters on death, a sphere collider that
	/// hurts players who touch it while not attacking, and the dying and pooling steps. Subclasses
	/// step their own behaviour after StepShapeEnemy returns true, and return themselves to their
	/// pool in Remove when ReturnToPool allows it.
	/// </summary>
	public abstract class ShapeEnemy : Enemy
	{
		protected Circle m_body;
		protected SphereCollider m_collider;
		protected float m_radius = 0.2f;
		protected ActionList m_animation = new ActionList();
		protected ActionList m_dieAnimation = new ActionList();
		protected bool m_dying;
		protected bool m_off;
		protected bool m_killsOnContact = true;
		protected SoundLibrary.EffectList m_dieSound = SoundLibrary.EffectList.GhostExplode;

		protected Circle BuildBody(float radius, int segments)
		{
			m_radius = radius;
			m_body = Circle.GenerateGameObject();
			m_body.name = GetType().Name + " body";
			m_body.numSegments = segments;
			m_body.inRadius = 0;
			m_body.outRadius = radius;
			m_body.space = 0;
			m_body.Init();
			m_body.transform.SetParentAndReset(transform);
			InitEnemyExplosion(m_body.gameObject, 2, false);

			m_collider = GetComponent<SphereCollider>();
			if (m_collider == null)
			{
				m_collider = gameObject.AddComponent<SphereCollider>();
			}
			m_collider.radius = radius;
			return m_body;
		}

		public override void Reset()
		{
			base.Reset();
			m_dying = false;
			m_off = false;
			m_animation.Stop();
			m_dieAnimation.Stop();
			if (m_body != null)
			{
				m_body.GetComponent<Renderer>().enabled = true;
				m_body.transform.localScale = Vector3.one;
				m_collider.enabled = true;
				m_collider.radius = m_radius;
			}
		}

		public override void Freeze()
		{
			m_animation.Stop();
			base.Freeze();
		}

		/// <summary>
		/// Runs the shared per-frame work. False while dying, hiding or frozen: nothing else may
		/// move then. A finished death returns the foe to its pool.
		/// </summary>
		protected bool StepShapeEnemy()
		{
			if (!initialized)
				return false;
			BasicUpdate();
			if (m_dying)
			{
				if (!m_dieAnimation.IsActive())
				{
					Remove();
				}
				return false;
			}
			return !(m_hideAction.IsActive() || m_fronzen || m_off);
		}

		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{
			if (m_dying || m_off || m_hideAction.IsActive())
				return;
			m_dying = true;
			m_animation.Stop();
			m_collider.enabled = false;
			m_body.GetComponent<Renderer>().enabled = false;

			// Pieces fly away from the killer, or burst from the centre when nobody killed it.
			Vector3 origin = player != null ? player.transform.position : transform.position;
			m_dieAnimation.Stop();
			m_dieAnimation.Clear();
			m_dieAnimation.Add(EnemyExplosionAction(origin, player != null ? 4.0f : 1.5f));
			m_dieAnimation.Execute();
			m_gameManagersSet.soundEffectPlayer.PlaySound(m_dieSound, gameObject);

			base.Die(player, attackID, dieCause);
		}

		void OnTriggerStay(Collider other)
		{
			OnContact(other);
		}

		void OnCollisionStay(Collision collision)
		{
			OnContact(collision.collider);
		}

		protected virtual void OnContact(Collider other)
		{
			if (!m_killsOnContact || m_dying || m_off || m_fronzen || m_hideAction.IsActive())
				return;
			if (replayableEnemy != null && replayableEnemy.IsReplaying())
				return;
			if (other.CompareTag(PlayerStats.playerTag))
			{
				PlayerStats player = other.GetComponent<PlayerStats>();
				if (player != null && player.IsAlive() && !player.c_attackCircle.IsAttacking())
				{
					player.Hit(PlayerStats.KillCause.Enemy);
				}
			}
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			if (m_body != null)
			{
				m_body.color = color;
			}
		}

		/// <summary>
		/// True only the first time after a Reset, so a foe is never pooled twice.
		/// </summary>
		protected bool ReturnToPool()
		{
			if (m_off)
				return false;
			m_off = true;
			m_animation.Stop();
			base.Remove();
			return true;
		}
	}
}
