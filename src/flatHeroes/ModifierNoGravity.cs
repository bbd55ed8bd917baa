using UnityEngine;

namespace flatHeroes
{
	/// <summary>
	/// Turns gravity off while in use and gives it back afterwards.
	/// </summary>
	public class ModifierNoGravity : ModifierWithIcon
	{
		Vector3 m_savedGravity;
		bool m_applied;

		public override void Init()
		{
			InitWithIcon(AppearProbability.Normal, 10.0f, "o");
		}

		protected override void Apply(bool on)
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
	}
}
