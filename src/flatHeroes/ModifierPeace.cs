namespace flatHeroes
{
	/// <summary>
	/// Players cannot kill each other while in use; the mode gets its own rule back afterwards.
	/// </summary>
	public class ModifierPeace : ModifierWithIcon
	{
		GameMode m_mode;
		bool m_killedPlayers;

		public override void Init()
		{
			InitWithIcon(AppearProbability.Rare, 8.0f, "=");
		}

		protected override void Apply(bool on)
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
	}
}
