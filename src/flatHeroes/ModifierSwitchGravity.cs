using UnityEngine;

namespace flatHeroes
{
	/// <summary>
	/// Turns gravity upside down when triggered and every switchTime seconds after, restoring it at the end.
	/// </summary>
	public class ModifierSwitchGravity : ModifierWithIcon
	{
		public float switchTime = 4.0f;
		Vector3 m_savedGravity;
		float m_switchTimer;
		bool m_applied;

		public override void Init()
		{
			InitWithIcon(AppearProbability.Normal, 12.0f, "^v");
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

		protected override void Apply(bool on)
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
	}
}
