/*
 * Boss that fires bars across the scenario area at players and shrinks each time it is hit.
 * DoUpdate is a state machine timed by m_actionAnimation. Appearing resumes music and starts a 1 s
 * wait. Attacking spawns a bar whenever the current wait ends. ReceivingDamage waits out the hit
 * animation. Dying removes the boss once the animation is idle. Bars are snapped to grid slots and
 * tracked per orientation so they avoid occupied slots, and BarFinished frees a slot. The number
 * of hits taken drives the wait, burst size, radius and bar orientation.
 */
using UnityEngine;
using lemon;
using System.Collections.Generic;

namespace flatHeroes
{
	public class BarsBoss : EnemyBoss
	{
		public static lemon.Event onBeaten = new lemon.Event();

		private enum State
		{
			Appearing,
			Attacking,
			ReceivingDamage,
			Dying
		}


		private int m_maxHitPoints = 3;
		private int m_currentHitPoints;

		private ActionList m_actionAnimation = new ActionList();

		private float m_defaultRadius = 0.8f;
		/// <summary>
		/// The radius shrinks 0.2 per hit: 0.8, 0.6, 0.4.
		/// </summary>
		private float m_radiusPerHitPoint = -0.2f;
		private Circle c_circle;

		private float m_waitTimeBetweenSpawns = 0.2f;
		/// <summary>
		/// A multiplier of 1 keeps the wait between bars at 0.2 s at every hit count.
		/// </summary>
		private float m_waitTimeBetweenSpawnsMultiplier = 1;

		private int m_consecutiveBursts = 1;
		/// <summary>
		/// With 0 per level, the burst size stays 1. The burst wait scales by 0.8 per hit: 1, 0.8,
		/// 0.64 s.
		/// </summary>
		private int m_consecutiveBurstsPerLevel = 0;
		private float m_waitTimeBetweenBursts = 1f;
		private float m_waitTimeBetweenBurstsMultiplier = 0.8f;

		private Dictionary<int, BarsBossBar> m_horizontalBars = new Dictionary<int, BarsBossBar>();
		private Dictionary<int, BarsBossBar> m_verticalBars = new Dictionary<int, BarsBossBar>();
		private float m_gridSize = 0.25f;

		private float m_lastDirection;
		private int m_numSpawnedBars;

		private State m_state;

		public override void Init()
		{
			base.Init();

			c_circle = Circle.GenerateGameObject();
			c_circle.name = "BarsBoss";
			c_circle.numSegments = 5;
			c_circle.inRadius = 0;
			c_circle.outRadius = m_defaultRadius;
			c_circle.space = 0;
			c_circle.Init();

			c_circle.transform.SetParentAndReset(transform);

			m_state = State.Appearing;

			color = StyleManager.currentPalette.attack;
		}

		public override void Reset()
		{
			base.Reset();

			// Starting at -1 puts the first horizontal bar at x = -width/2, and SpawnBar flips the
			// sign after every bar.
			m_lastDirection = -1;
			m_numSpawnedBars = 0;
			m_verticalBars.Clear();
			m_horizontalBars.Clear();
			if(c_circle != null)
			{
				c_circle.outRadius = m_defaultRadius;
				c_circle.Init();
			}

			m_currentHitPoints = m_maxHitPoints;
			m_state = State.Appearing;
			color = StyleManager.currentPalette.attack;


		}



		public void DoUpdate()
		{
			if(!initialized)
			{
				return;
			}

			BasicUpdate();
			switch (m_state)
			{
				case State.Appearing:
				{
					// This case runs only on the first frame: it switches to Attacking at once,
					// and the 1 s wait delays the first bar.
					new MusicManager.ResumeMusicAction().Execute();
					m_state = State.Attacking;
					m_actionAnimation.Clear();
					m_actionAnimation.Add(new WaitAction(1));
					m_actionAnimation.Execute();
					break;
				}
				case State.Attacking:
				{
					// While enemies are hiding, nothing spawns and no new wait is queued.
					if (EnemyManager.HideAllAction.s_areEnemiesHiding)
					{
						return;
					}
					if (!m_actionAnimation.isActive)
					{
						SpawnBar();
						m_actionAnimation.Stop();
						m_actionAnimation.Clear();
						// With the current fields the burst size is 1, so every count divides
						// evenly and the burst wait is always chosen.
						if (m_numSpawnedBars % GetNumConsectutiveBars() == 0)
						{
							m_actionAnimation.Add(new WaitAction(GetWaitTimeBetweenBursts()));
						}
						else
						{
							m_actionAnimation.Add(new WaitAction(GetWaitTimeBetweenBars()));
						}
						m_actionAnimation.Execute();
					}
					break;
				}
				case State.ReceivingDamage:
				{
					if (!m_actionAnimation.isActive)
					{
						// The spawn count restarts after each hit. This resets both the burst
						// counting and the horizontal/vertical pattern.
						m_numSpawnedBars = 0;
						m_state = State.Attacking;
					}
					break;
				}
				case State.Dying:
				{
					if (!m_actionAnimation.isActive)
					{
						Remove();
					}
					break;
				}
			}

		}
		private float GetWaitTimeBetweenBars()
		{
			int totalHits = m_maxHitPoints - m_currentHitPoints;
			return m_waitTimeBetweenSpawns * Mathf.Pow(m_waitTimeBetweenSpawnsMultiplier, totalHits);
		}
		private float GetWaitTimeBetweenBursts()
		{
			int totalHits = m_maxHitPoints - m_currentHitPoints;
			return m_waitTimeBetweenBursts * Mathf.Pow(m_waitTimeBetweenBurstsMultiplier, totalHits);
		}
		private int GetNumConsectutiveBars()
		{
			int totalHits = m_maxHitPoints - m_currentHitPoints;
			return m_consecutiveBursts + m_consecutiveBurstsPerLevel * totalHits;
		}
		private float GetRadius()
		{
			int totalHits = m_maxHitPoints - m_currentHitPoints;
			return m_defaultRadius + m_radiusPerHitPoint * totalHits;
		}
		private void SpawnBar()
		{
			Vector3 direction = Vector3.zero;
			Vector3 startPosition = Vector3.zero;
			float zoneWidth = ScenarioArea.main.GetWidth();

			PlayerStats player = null;

			// At full health every bar is horizontal. At 2 hit points every bar is vertical. At 1
			// hit point, counts with remainder 0 and 1 mod 3 are horizontal and remainder 2 is
			// vertical: two horizontal bars, then one vertical.
			bool horizontal = m_currentHitPoints == m_maxHitPoints;
			if (m_currentHitPoints == 1)
			{
				int divisor = m_numSpawnedBars % 3;
				if (divisor < 2)
				{
					horizontal = true;
				}
			}
			if (horizontal)
			{
				player = FindHighestPlayer();
				if (player == null)
				{
					// With no eligible player, no bar spawns and the count does not advance.
					return;
				}
				float playerHeight = player.transform.position.y;
				// A player rising faster than 1 unit/s is targeted 0.5 higher.
				if (player.GetComponent<Rigidbody>().velocity.y > 1.0f)
				{
					playerHeight += 0.5f;
				}
				direction = Vector3.right * m_lastDirection;
				startPosition = direction * zoneWidth * 0.5f + new Vector3(0, playerHeight, 0.001f);
			}
			else
			{
				player = FindPlayerMostCenteredOnX();
				if (player == null)
				{
					return;
				}
				// Aim leads by 0.3 s of x velocity, then pulls 15% toward the centre. A player
				// still at x = 2 gives 1.7.
				float addX = (player.GetComponent<Rigidbody>().velocity.x * 0.3f);
				float playerX = player.transform.position.x + addX;
				playerX -= playerX * 0.15f;
				direction = Vector3.up;
				startPosition = direction * zoneWidth * 0.5f + new Vector3(playerX, 0, 0.001f);
			}

			BarsBossBar bar = InstancePoolManager<BarsBossBar>.Get().GetInstance();

			// The slot index is computed from the axis the bar will cross. For example, y = 0.3
			// gives Repeat 0.05, then 0.35 / 0.25 = 1.4, which rounds to slot 1.
			int index = GetSlotIndex(startPosition, horizontal);
			if (horizontal)
			{
				index = FindFreeSlotIndexNear(index, m_horizontalBars);
				startPosition = new Vector3(startPosition.x, GetSlotCoordinate(index), startPosition.z);
				m_horizontalBars.Add(index, bar);
			}
			else
			{
				index = FindFreeSlotIndexNear(index, m_verticalBars);
				startPosition = new Vector3(GetSlotCoordinate(index), startPosition.y, startPosition.z);
				m_verticalBars.Add(index, bar);
			}

			bar.HasSpawnedForEnemyManager(m_gameManagersSet);
			bar.transform.position = startPosition;
			// The bar's local up axis points along its direction.
			bar.transform.rotation = Quaternion.LookRotation(Vector3.forward, direction);
			bar.SetOwner(this);
			m_lastDirection = -m_lastDirection;
			m_numSpawnedBars++;
		}
		/// <summary>
		/// Searches outward, alternating +1, -1, +2, -2 up to ±49. It returns the original slot if
		/// all of those are taken.
		/// </summary>
		private int FindFreeSlotIndexNear(int slotIndex, Dictionary<int, BarsBossBar> dictionary)
		{
			if (!dictionary.ContainsKey(slotIndex))
			{
				return slotIndex;
			}
			for (int i = 1; i < 50; ++i)
			{
				int position = slotIndex + i;
				if (!dictionary.ContainsKey(position))
				{
					return position;
				}
				position = slotIndex - i;
				if (!dictionary.ContainsKey(position))
				{
					return position;
				}
			}
			return slotIndex;
		}
		private int GetSlotIndex(Vector3 position, bool horizontal)
		{
			if (horizontal)
			{
				float adjustment = Mathf.Repeat(position.y, m_gridSize);
				float index = position.y + adjustment;
				return Mathf.RoundToInt(index / m_gridSize);
			}
			else
			{
				float adjustment = Mathf.Repeat(position.x, m_gridSize);
				float index = position.x + adjustment;
				return Mathf.RoundToInt(index / m_gridSize);
			}
		}
		private float GetSlotCoordinate(int index)
		{
			return index * m_gridSize;
		}
		private PlayerStats FindHighestPlayer()
		{
			PlayerStats highestPlayer = null;
			float maxHeight = float.NegativeInfinity;
			// Dead players are skipped, and so are frozen players unless they are replaying.
			List<PlayerStats> players = m_gameManagersSet.playerManager.activePlayers;
			for (int i = 0; i < players.Count; ++i)
			{
				PlayerStats player = players[i];
				if (!player.IsAlive())
				{
					continue;
				}
				if ((player.IsFrozen()) && ((player.c_replayablePlayer == null) || (!player.c_replayablePlayer.IsReplaying())))
				{
					continue;
				}
				float height = player.transform.position.y;
				if (height > maxHeight)
				{
					maxHeight = height;
					highestPlayer = player;
				}
			}
			return highestPlayer;
		}
		private PlayerStats FindPlayerMostCenteredOnX()
		{
			PlayerStats bestPlayer = null;
			float closest = float.PositiveInfinity;
			List<PlayerStats> players = m_gameManagersSet.playerManager.activePlayers;
			for (int i = 0; i < players.Count; ++i)
			{
				PlayerStats player = players[i];
				if (!player.IsAlive())
				{
					continue;
				}
				if ((player.IsFrozen()) && ((player.c_replayablePlayer == null) || (!player.c_replayablePlayer.IsReplaying())))
				{
					continue;
				}
				// Picks the player with the smallest |x|. Ties keep the earlier player in the
				// list.
				float distanceToCenter = Mathf.Abs(player.transform.position.x);
				if (distanceToCenter < closest)
				{
					closest = distanceToCenter;
					bestPlayer = player;
				}
			}
			return bestPlayer;
		}
		public void BarFinished(BarsBossBar bar)
		{
			// Orientation is recovered from the rotation: horizontal bars have up along ±x, so
			// |dot| is close to 1. The slot is recomputed from the bar's current coordinate on the
			// snapped axis.
			bool horizontal = Mathf.Abs(Vector3.Dot(bar.transform.up, Vector2.right)) > 0.5f;
			int index = GetSlotIndex(bar.transform.position, horizontal);
			if (horizontal)
			{
				m_horizontalBars.Remove(index);
			}
			else
			{
				m_verticalBars.Remove(index);
			}
		}

		protected override Action GetAppearSoundAction (){
			return Action.dummy;
		}

		private void TakeHit()
		{
			// Passes 1/m_maxHitPoints, which is 1/3 with the defaults, and then drops a hit point
			// so GetRadius below reflects the new count.
			base.Hit(1f/m_maxHitPoints, null, DieCause.Unknown);
			m_currentHitPoints--;
			m_actionAnimation.Stop();
			m_actionAnimation.Clear();
			m_actionAnimation.Add(new Circle.ExpandCircleAction(c_circle, c_circle.inRadius, c_circle.outRadius, 0, GetRadius(), 0.3f, 1, 0, Ease.OutSin));
			// The 5 s wait keeps the boss in ReceivingDamage, and it takes no further hits until
			// it returns to Attacking.
			m_actionAnimation.Add(new WaitAction(5));
			m_actionAnimation.Execute();

			m_state = State.ReceivingDamage;
		}

		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{
			if (EnemyManager.HideAllAction.s_areEnemiesHiding)
			{
				return;
			}
			// Hits only count while Attacking, so hits during appearing, recovery or dying are
			// ignored.
			if (m_state != State.Attacking)
			{
				return;
			}
			// The last hit point sends the boss to Dying instead of playing another hit animation.
			if (m_currentHitPoints <= 1)
			{
				base.Die(player, -1, DieCause.Unknown);
				m_state = State.Dying;
			}
			else
			{
				TakeHit();
			}
		}

		public override void SetColor (Color color)
		{
			base.SetColor (color);
			if (c_circle != null)
			{
				c_circle.color = color;
			}
		}

		public override void Remove()
		{
			m_actionAnimation.Stop();
			base.Remove();

			// The animation is stopped first, so a pooled instance carries no running wait.
			InstancePoolManager<BarsBoss>.Get().AddInstanceToPool(this);
		}
	}
}
