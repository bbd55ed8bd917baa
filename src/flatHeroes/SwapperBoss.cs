/*
 * Runs in two states, Waiting and Swapping. While Waiting, DoUpdate counts m_timer down and, when
 * it runs out and enemies are not hiding, spawns four Swapper enemies in a cross and starts Swap.
 * Swap is a shrink, jump and regrow animation to a random spot in the scenario area. Because
 * DoUpdate returns while m_animation plays, the first call after the swap ends switches back to
 * Waiting with a wait scaled by the remaining hit points. Die spends hit points and triggers Swap
 * until only one remains.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Boss that sends swappers out in a cross from where it stands, then swaps place: it
	/// shrinks away and reappears somewhere else in the arena. Each player hit costs it one hit
	/// point and makes it swap at once; the spawning speeds up as it weakens.
	/// </summary>
	public class SwapperBoss : ShapeEnemy
	{
		private enum State { Waiting, Swapping }

		private int m_maxHitPoints = 3;
		private float m_waitTime = 2.5f;
		private int m_hitPoints;
		private float m_timer;
		private State m_state;

		public override void Init()
		{
			BuildBody(0.45f, 4);
			m_body.transform.localRotation = Quaternion.Euler(0, 0, 45);
			m_dieSound = SoundLibrary.EffectList.SwapperDie;
			base.Init();
		}

		protected override Action GetAppearSoundAction()
		{
			return new SoundLibrary.PlaySoundAction(SoundLibrary.EffectList.SwapperAppear, gameObject);
		}

		public override void Reset()
		{
			base.Reset();
			// Reset restores full health and the first full wait for each reuse from the pool.
			m_hitPoints = m_maxHitPoints;
			m_timer = m_waitTime;
			m_state = State.Waiting;
		}

		public void DoUpdate()
		{
			if (!StepShapeEnemy() || m_animation.IsActive())
				return;

			if (m_state == State.Swapping)
			{
				m_state = State.Waiting;
				// The wait shrinks with health: 3 hit points give 2.5 s, 2 give about 1.67 s and 1
				// gives about 0.83 s.
				m_timer = m_waitTime * m_hitPoints / m_maxHitPoints;
				return;
			}
			m_timer -= Time.deltaTime;
			// While enemies are hiding the timer stays at or below zero, so the spawn happens on
			// the first frame they stop hiding.
			if (m_timer > 0 || EnemyManager.HideAllAction.s_areEnemiesHiding)
				return;
			SpawnSwappers();
			Swap();
		}

		private void SpawnSwappers()
		{
			// Randomly picks a plus-shaped or an X-shaped cross.
			float offset = Random.value < 0.5f ? 0 : 45;
			for (int i = 0; i < 4; i++)
			{
				Vector3 up = Quaternion.Euler(0, 0, offset + 90 * i) * Vector3.up;
				Enemy swapper = Enemy.GetInstanceFromPool(Type.Swapper);
				swapper.enemyType = Type.Swapper;
				swapper.extraEnemy = true;
				// Each swapper starts 0.2 outside the boss radius, facing outward along its arm of
				// the cross.
				swapper.transform.position = transform.position + up * (m_radius + 0.2f);
				swapper.transform.rotation = Quaternion.LookRotation(Vector3.forward, up);
				swapper.HasSpawnedForEnemyManager(m_gameManagersSet);
				// A swapper whose OnSpawn refuses is handed straight back through Remove.
				if (!swapper.OnSpawn(0))
				{
					swapper.Remove();
				}
			}
		}

		private void Swap()
		{
			Vector3 destination = m_gameManagersSet.scenarioArea.GetRandomPositionInside(1.5f);
			// Only X and Y are random; Z keeps the boss on its own depth.
			destination.z = transform.position.z;
			m_animation.Stop();
			m_animation.Clear();
			m_animation.Add(new ScaleInterpolation(m_body.transform, Vector3.one * 0.01f, 0.25f, Ease.InBack));
			// The jump takes 0.01 s while the body is shrunk to 0.01, so the move is not seen.
			m_animation.Add(new PositionInterpolation(transform, destination, 0.01f));
			m_animation.Add(new ScaleInterpolation(m_body.transform, Vector3.one * 0.01f, Vector3.one, 0.3f, Ease.OutBack));
			m_animation.Execute();
			m_state = State.Swapping;
			m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.SwapperFly, gameObject);
		}

		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{
			// Hits are ignored while swapping, so the boss cannot lose two points to one attack.
			if (m_dying || m_off || m_hideAction.IsActive() || m_state == State.Swapping)
				return;
			if (m_hitPoints > 1)
			{
				m_hitPoints--;
				// Each lost point reports a third of the damage with the default of 3 hit points.
				Hit(1.0f / m_maxHitPoints, player, dieCause);
				// An attacking player is pushed away from the boss.
				if (player != null && player.c_attackCircle.IsAttacking())
				{
					player.c_attackCircle.Repel(transform.position);
				}
				new ShakeCameraAction(0.3f, 50, 0.15f).Execute();
				Swap();
				return;
			}
			// Only the hit at one remaining point reaches the real death.
			base.Die(player, attackID, dieCause);
		}

		public override void Remove()
		{
			if (ReturnToPool())
				InstancePoolManager<SwapperBoss>.Get().AddInstanceToPool(this);
		}
	}
}
