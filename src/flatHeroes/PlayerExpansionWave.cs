/*
 * Drives a pulse wave that expands outward from a player and pushes other players away. Init
 * builds two variants from one template, a short "fight" pulse and a larger, slower end-of-match
 * pulse. Each variant is an ActionList that first runs a parallel group of circle expansion,
 * border fade and repeated push-away steps, then deactivates the GameObject. The object starts
 * inactive after Init and is reactivated by SetUp when a wave begins. Init must run before any
 * getter, since the getters return the lists it builds.
 */
using UnityEngine;
using lemon;
namespace flatHeroes
{
	public class PlayerExpansionWave : LemonObject
	{			
		/// <summary>
		/// Centre of the push-away and the player whose wave this is; set in Init and captured by
		/// both generated waves.
		/// </summary>
		private PlayerStats m_owner;	
		public Circle c_circle;
		public Circle c_borderCircle;

		private ActionList m_pulseWaveFight;
		private ActionList m_pulseWaveEndMatch;
		private ExecuteAction m_waveFightExecuteAction;
		private ExecuteAction m_waveEndMatchExecuteAction;

		private float timeFight = 0.4f;
		private float timeMatchEnd = 0.8f;
		private float initialAlpha = 0.2f;
		private float borderRadius = 0.08f;
		private float waveSizeFight = 3.5f;
		private float waveSizeMatchEnd = 16f;


		public PlayerExpansionWave()
		{
		}

		public void Init(PlayerStats player)
		{
			m_owner = player;
			name = "Expansion Wave";

			c_circle.numSegments = 64;
			c_circle.outRadius = 0f;
			c_circle.inRadius = 0f;
			c_circle.Init();
			c_circle.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;

			c_borderCircle.numSegments = 64;
			// Starts the border as a filled disc of radius 0.08, matching the start radii later
			// passed to its expansion.
			c_borderCircle.outRadius = borderRadius;
			c_borderCircle.inRadius = 0f;
			c_borderCircle.Init();
			c_borderCircle.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;

			// Init must assign m_owner before this call, because GenerateWaveAction captures
			// m_owner in its push-away action.
			m_pulseWaveFight = GenerateWaveAction(waveSizeFight, timeFight);
			m_waveFightExecuteAction = new ExecuteAction(m_pulseWaveFight);

			m_pulseWaveEndMatch = GenerateWaveAction(waveSizeMatchEnd, timeMatchEnd);
			m_waveEndMatchExecuteAction = new ExecuteAction(m_pulseWaveEndMatch);

			// Hidden until a wave runs: SetUp turns it on at the start and the ActivateGameObject
			// step turns it off at the end.
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Push radius is waveSize scaled by PlayerStats.defaultScale, so the fight wave pushes
		/// within 3.5 × defaultScale and the end-match wave within 16 × defaultScale, each with a
		/// strength value of 15.
		/// </summary>
		private ActionList GenerateWaveAction(float waveSize, float time)
		{
			PushAwayPlayersFromPlayer pushAwayPlayersFromPlayer = new PushAwayPlayersFromPlayer(PlayerManager.main, m_owner, 15f, waveSize * PlayerStats.defaultScale);

			ActionParallelList actionList = new ActionParallelList();
			actionList.Add(new DelegateAction(SetUp));
			actionList.Add(new Circle.ExpandCircleAction(c_circle, 0f, 0f, waveSize, waveSize, time, 1f, 0.03f, Ease.Explosion));
			// The border's start and end values differ from the fill's by borderRadius, giving a
			// band 0.08 wide that goes from 0..0.08 to waveSize-0.08..waveSize.
			actionList.Add(new Circle.ExpandCircleAction(c_borderCircle, 0f, borderRadius, waveSize - borderRadius, waveSize, time, 1f, 0f, Ease.Explosion));
			// The border fade starts at 22% of the wave time and lasts 14%: 0.088 s and 0.056 s
			// for the 0.4 s fight wave, or 0.176 s and 0.112 s for the 0.8 s end-match wave.
			actionList.AddWithDelay(new LemonObject.ColorAlphaObjectInterpolation((LemonObject)c_borderCircle, 0f, time * 0.14f, Ease.OutQuad), time * 0.22f);
			// The same push instance is added three times, at 0, 0.1 and 0.2 s, so players still
			// inside the radius are pushed again.
			actionList.Add(pushAwayPlayersFromPlayer);
			actionList.AddWithDelay(pushAwayPlayersFromPlayer, 0.1f);
			actionList.AddWithDelay(pushAwayPlayersFromPlayer, 0.2f);
			actionList.Add(new SetMinTimeAction(c_circle, 0.5f));
			actionList.AddWithDelay(new FinishMinTimeAction(c_circle), 0.15f);
			// Deactivation sits in a sequential list after the parallel group, so it runs only
			// once every step of the group has finished.
			ActionList wave = new ActionList();
            wave.Add(actionList);
            wave.Add(new ActivateGameObject(gameObject, false));

            return wave;
		}

		private void SetUp()
		{
			// The fill uses the palette's special colour at 0.2 alpha. The palette is read each
			// time a wave starts, so a palette change since Init still takes effect.
			c_circle.color = new Color(StyleManager.currentPalette.special.r, StyleManager.currentPalette.special.g, StyleManager.currentPalette.special.b, initialAlpha);
			c_borderCircle.color = StyleManager.currentPalette.special;
			gameObject.SetActive( true);
		}

		public Action WaveFightAction()
		{
			return m_pulseWaveFight;
		}

		public Action WaveMatchEndAction()
		{
			return m_pulseWaveEndMatch;
		}

		/// <summary>
		/// The getters return the same instances built in Init, so every caller shares one action
		/// per wave type.
		/// </summary>
		public Action WaveFightExecuteAction()
		{
			return m_waveFightExecuteAction;
		}

		public Action WaveMatchEndExecuteAction()
		{
			return m_waveEndMatchExecuteAction;
		}

	}
}
