using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Turns gravity off while in use and gives it back afterwards.
	/// </summary>
	public class ModifierNoGravity : Modifier
	{
		TextObject m_icon;
		Vector3 m_savedGravity;
		bool m_applied;

		public override void Init()
		{
			base.Init();
			probability = AppearProbability.Normal;
			totalTime = 10.0f;
			m_icon = TextObject.GenerateObject(FontType.CorbertRegular);
			m_icon.name = "ModifierNoGravity icon";
			m_icon.text = "o";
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
			if (on && !m_applied)
			{
				m_savedGravity = Physics.gravity;
				Physics.gravity = Vector3.zero;
			}
			else if (!on && m_applied)
			{
				Physics.gravity = m_savedGravity;
			}
			m_applied = on;
		}

		public override void SetColor(Color color)
		{
			m_icon.SetColor(color);
		}
	}
}
