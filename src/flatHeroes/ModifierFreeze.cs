using UnityEngine;
using System.Collections.Generic;

namespace flatHeroes
{
	/// <summary>
	/// Freezes the other players for a moment every few seconds while in use.
	/// </summary>
	public class ModifierFreeze : ModifierWithIcon
	{
		public float freezeTime = 1.2f;
		public float freezePeriod = 4.0f;
		List<PlayerStats> m_frozen = new List<PlayerStats>();
		float m_freezeTimer;

		public override void Init()
		{
			InitWithIcon(AppearProbability.Exotic, 10.0f, "*");
		}

		/// <summary>
		/// Every freezePeriod seconds the other players are frozen for freezeTime.
		/// </summary>
		public override void Step()
		{
			m_freezeTimer += Time.deltaTime;
			if (m_frozen.Count > 0 && m_freezeTimer >= freezeTime)
			{
				Freeze(false);
			}
			if (m_freezeTimer >= freezePeriod)
			{
				m_freezeTimer -= freezePeriod;
				Freeze(true);
			}
		}

		/// <summary>
		/// Freezes every living active player but the one who triggered it, or lets go of those it
		/// froze.
		/// </summary>
		void Freeze(bool freeze)
		{
			if (freeze)
			{
				List<PlayerStats> players = PlayerManager.main.activePlayers;
				for (int i = 0; i < players.Count; i++)
				{
					if (players[i] != m_player && players[i].IsAlive() && !players[i].IsFrozen())
					{
						players[i].Freeze();
						m_frozen.Add(players[i]);
					}
				}
			}
			else
			{
				for (int i = 0; i < m_frozen.Count; i++)
				{
					m_frozen[i].UnFreeze();
				}
				m_frozen.Clear();
			}
		}

		protected override void Apply(bool on)
		{
			if (on)
			{
				m_freezeTimer = 0.0f;
				Freeze(true);
			}
			else
			{
				Freeze(false);
			}
		}
	}
}
