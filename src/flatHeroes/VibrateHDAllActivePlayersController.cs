/*
 * Plays HD vibration on every active player's device in parallel. At start it builds one child
 * action per active player. Each child is given clones of the four stored curves for low and high
 * amplitude and frequency.
 */
using lemon;
using System.Collections.Generic;

namespace flatHeroes
{
	//===============================================================================================
	/// ---11.1.1 VibrateHDAllActivePlayersController
	//===============================================================================================
	public class VibrateHDAllActivePlayersController : lemon.ActionParallelList
	{
		VibrateDeviceHD m_vibrateDeviceHD;
		/// <summary>
		/// The four curves are templates kept for cloning. They are never handed to a child
		/// directly.
		/// </summary>
		FloatInterpolation m_lowAmplitude;
        FloatInterpolation m_lowFrequency;
        FloatInterpolation m_highAmplitude;
        FloatInterpolation m_highFrequency;

		public VibrateHDAllActivePlayersController(VibrateDeviceHD vibrateDeviceHD,
													FloatInterpolation lowAmplitude, 	FloatInterpolation lowFrequency,
													FloatInterpolation highAmplitude, 	FloatInterpolation highFrequency)
			:base()
		{
			m_vibrateDeviceHD = vibrateDeviceHD;
			m_lowAmplitude 	  = lowAmplitude;
			m_lowFrequency    = lowFrequency;
			m_highAmplitude   = highAmplitude;
			m_highFrequency   = highFrequency;
		}
		protected override void OnStart()
		{
			// Clears any earlier children so that repeat runs hold only the players active now.
			Clear();
			List<PlayerStats> activePlayers = PlayerManager.main.activePlayers;
			for (int i = 0; i < activePlayers.Count; ++i)
			{
				// Equivalent actions for HD devices!
				// Each player gets its own copy of the curves, since a child list steps its curves on every update.
				Add(new lemon.GamePadVibrateHDAction(activePlayers[i].GetControllerIndex()-1, m_vibrateDeviceHD, (FloatInterpolation)m_lowAmplitude.Clone(), (FloatInterpolation)m_lowFrequency.Clone(),
					(FloatInterpolation)m_highAmplitude.Clone(), (FloatInterpolation)m_highFrequency.Clone()));
			}
			base.OnStart();
		}
	}
}
