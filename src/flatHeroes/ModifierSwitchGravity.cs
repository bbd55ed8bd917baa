using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Turns gravity upside down when triggered and every switchTime seconds after, restoring it at the end.
	/// </summary>
	public class ModifierSwitchGravity : Modifier
	{
		TextObject m_icon;
		public float switchTime = 4.0f;
		Vector3 m_savedGravity;
		float m_switchTimer;
		bool m_applied;

		public override void Init()
		{
			base.Init();
			probability = AppearProbability.Normal;
			totalTime = 12.0f;
			m_icon = TextObject.GenerateObject(FontType.CorbertRegular);
			m_icon.name = "ModifierSwitchGravity icon";
			m_icon.text = "^v";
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
		/// Turns gravity upside down again every switchTime seconds.
		/// </summary>
		public override void Step()
		{
			m_switchTimer += Time.deltaTime;
			if (m_switchTimer >= switchTime)
			{
				m_switchTimer -= switchTime;
				Physics.gravity = -Physics.gravity;
			}
		}

		void Apply(bool on)
		{
			if (on && !m_applied)
			{
				m_savedGravity = Physics.gravity;
				m_switchTimer = 0.0f;
				Physics.gravity = -m_savedGravity;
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
