using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Beetle hatched by the BombermanBoss. It walks the boss's grid from cell centre to cell
	/// centre, turning at random, and lays a beam bomb on the valid columns and rows the boss
	/// lets it claim. A player attack kills it and frees a place for the next egg.
	/// </summary>
	public class BombermanBossBettle : ShapeEnemy
	{
		private float m_speed = 1.6f;
		private BombermanBoss m_owner;
		private int m_column;
		private int m_row;
		private Vector2 m_direction;
		private Vector3 m_target;

		public override void Init()
		{
			BuildBody(0.18f, 3);
			m_dieSound = SoundLibrary.EffectList.SuddenBombMiniBombExploplode;
			base.Init();
		}

		protected override Action GetAppearSoundAction()
		{
			return new SoundLibrary.PlaySoundAction(SoundLibrary.EffectList.GhostAppear, gameObject);
		}

		public void SetOwner(BombermanBoss owner)
		{
			m_owner = owner;
			m_column = ClosestSlot(transform.position.x, owner.horizontalSlots);
			m_row = ClosestSlot(transform.position.y, owner.verticalSlots);
			m_target = CellCentre(m_column, m_row);
			m_direction = Vector2.zero;
		}

		private float CellSize(int slots)
		{
			return m_gameManagersSet.scenarioArea.m_width / slots;
		}

		private int ClosestSlot(float coordinate, int slots)
		{
			int slot = Mathf.FloorToInt(coordinate / CellSize(slots) + slots * 0.5f);
			return Mathf.Clamp(slot, 0, slots - 1);
		}

		/// <summary>
		/// Same grid as the boss: centred on the origin and scaled by the scenario width on both
		/// axes.
		/// </summary>
		private Vector3 CellCentre(int column, int row)
		{
			int h = m_owner.horizontalSlots;
			int v = m_owner.verticalSlots;
			return new Vector3(CellSize(h) * (-h * 0.5f + column + 0.5f), CellSize(v) * (-v * 0.5f + row + 0.5f), transform.position.z);
		}

		public void DoUpdate()
		{
			if (!StepShapeEnemy() || m_owner == null)
				return;

			Vector3 toTarget = m_target - transform.position;
			float step = m_speed * Time.deltaTime;
			if (toTarget.magnitude > step)
			{
				transform.position += toTarget.normalized * step;
				return;
			}
			transform.position = m_target;
			if (!EnemyManager.HideAllAction.s_areEnemiesHiding)
			{
				TryToLayBomb();
			}
			ChooseNextCell();
		}

		private void TryToLayBomb()
		{
			if (System.Array.IndexOf(m_owner.horizontalValidSlots, m_column) >= 0 && m_owner.CanIUseThisHorizontalSlot(m_column))
			{
				LayBomb(Vector3.up);
			}
			else if (System.Array.IndexOf(m_owner.verticalValidSlots, m_row) >= 0 && m_owner.CanIUseThisVerticalSlot(m_row))
			{
				LayBomb(Vector3.right);
			}
		}

		private void LayBomb(Vector3 beamDirection)
		{
			BombermanBossBomb bomb = InstancePoolManager<BombermanBossBomb>.Get().GetInstance();
			bomb.HasSpawnedForEnemyManager(m_gameManagersSet);
			bomb.transform.position = transform.position;
			bomb.transform.rotation = Quaternion.LookRotation(Vector3.forward, beamDirection);
			bomb.SetOwner(this);
		}

		/// <summary>
		/// Picks a random neighbour cell inside the grid, turning back only when nothing else is
		/// free.
		/// </summary>
		private void ChooseNextCell()
		{
			Vector2[] directions = { Vector2.up, Vector2.down, Vector2.left, Vector2.right };
			RandomIndexArray order = new RandomIndexArray(directions.Length);
			Vector2 back = -m_direction;
			Vector2 chosen = Vector2.zero;
			for (int i = 0; i < directions.Length; i++)
			{
				Vector2 d = directions[order.GetNext()];
				int c = m_column + (int)d.x;
				int r = m_row + (int)d.y;
				if (c < 0 || r < 0 || c >= m_owner.horizontalSlots || r >= m_owner.verticalSlots)
					continue;
				if (d == back && chosen == Vector2.zero)
				{
					chosen = d;
					continue;
				}
				if (d != back)
				{
					chosen = d;
					break;
				}
			}
			m_direction = chosen;
			m_column += (int)chosen.x;
			m_row += (int)chosen.y;
			m_target = CellCentre(m_column, m_row);
			if (chosen != Vector2.zero)
			{
				transform.rotation = Quaternion.LookRotation(Vector3.forward, new Vector3(chosen.x, chosen.y, 0));
			}
		}

		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{
			if (m_dying || m_off)
				return;
			base.Die(player, attackID, dieCause);
			if (m_dying && m_owner != null)
			{
				m_owner.BettleDied(this);
			}
		}

		public override void Remove()
		{
			if (ReturnToPool())
			{
				if (m_owner != null)
				{
					m_owner.BettleDied(this);
					m_owner = null;
				}
				InstancePoolManager<BombermanBossBettle>.Get().AddInstanceToPool(this);
			}
		}
	}
}
