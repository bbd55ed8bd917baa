using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Players cannot kill each other while in use; the mode gets its own rule back afterwards.
	/// </summary>
	public class ModifierPeace : Modifier
	{
		TextObject m_icon;
		GameMode m_mode;
		bool m_killedPlayers;

		public override void Init()
		{
			base.Init();
			probability = AppearProbability.Rare;
			totalTime = 8.0f;
			m_icon = TextObject.GenerateObject(FontType.CorbertRegular);
			m_icon.name = "ModifierPeace icon";
			m_icon.text = "=";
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

		void Apply(bool on)
		{
			if (on && m_mode == null)
			{
				m_mode = GameMode.current;
				m_killedPlayers = m_mode.playersKillPlayers;
				m_mode.playersKillPlayers = false;
			}
			else if (!on && m_mode != null)
			{
				m_mode.playersKillPlayers = m_killedPlayers;
				m_mode = null;
			}
		}

		public override void SetColor(Color color)
		{
			m_icon.SetColor(color);
		}
	}
}
