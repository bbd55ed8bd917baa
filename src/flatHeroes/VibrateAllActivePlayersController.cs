/*
 * Vibrates the gamepad of every active player in parallel with one rotor, start value, end value,
 * duration and easing.
 */
using lemon;
using System.Collections.Generic;

namespace flatHeroes
{
	//===============================================================================================
	/// ---11.1.0 VibrateAllActivePlayersController
	//===============================================================================================
	public class VibrateAllActivePlayersController : lemon.ActionParallelList
	{
		VibrateRotor m_rotor;
		float m_start;
		float m_end;
		float m_time;
		Ease m_style;

		public VibrateAllActivePlayersController(VibrateRotor rotor, float start, float end, float time, Ease style = Ease.Linear)
			:base()
		{
			m_rotor = rotor;
			m_start = start;
			m_end = end;
			m_time = time;
			m_style = style;
		}
		protected override void OnStart()
		{
			// Rebuilds the children on each start so that joined or departed players are taken
			// into account.
			Clear();
			List<PlayerStats> activePlayers = PlayerManager.main.activePlayers;
			for (int i = 0; i < activePlayers.Count; ++i)
			{
				// The pad index passed is one less than the player's controller index. All players
				// share the same parameter values.
				Add(new lemon.GamePadVibrateAction(activePlayers[i].GetControllerIndex()-1, m_rotor, m_start, m_end, m_time, m_style));
			}
			base.OnStart();
		}
	}
}
