using UnityEngine;
using lemon;
using System.Collections.Generic;

namespace flatHeroes
{
	/// <summary>
	/// Freezes the other players for a moment every few seconds while in use.
	/// </summary>
	public class ModifierFreeze : Modifier
	{
		TextObject m_icon;
		public float freezeTime = 1.2f;
		public float freezePeriod = 4.0f;
		List<PlayerStats> m_frozen = new List<PlayerStats>();
		float m_freezeTimer;

		public override void Init()
		{
			base.Init();
			probability = AppearProbability.Exotic;
			totalTime = 10.0f;
			m_icon = TextObject.GenerateObject(FontType.CorbertRegular);
			m_icon.name = "ModifierFreeze icon";
			m_icon.text = "*";
			m_icon.transform.SetParent(m_iconNode.transform, false);
			m_icon.transform.localScale *= 10.0f;
			m_icon.gameObject.SetActive(false);
		}

		public override void Trigger(PlayerStats player, bool pin)
		{
			base.Trigger(player, pin);
			ModifierManager.Get().Run(this);
			m_icon.gameObject.SetActive(true);
			Apply(true);
		}

		public override void UnTrigger()
		{
			Apply(false);
			m_icon.gameObject.SetActive(false);
			base.UnTrigger();
		}

		public override void Stop()
		{
			Apply(false);
			m_icon.gameObject.SetActive(false);
			base.Stop();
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

		void Apply(bool on)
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

		public override void SetColor(Color color)
		{
			m_icon.SetColor(color);
		}
	}
}
