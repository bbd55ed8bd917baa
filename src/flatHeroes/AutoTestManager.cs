/*
 * Runs the game on its own for tests. While enabled and not in a Final build, each frame it turns
 * on god mode, presses simulated menu buttons according to the mode, and about every 15 seconds
 * kills some active enemies at random. Menu code reads the simulated buttons through GetMenuInput.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	public class AutoTestManager : MonoBehaviour
	{
		public enum Mode
		{
			Linear,
			Random,
		}

		public bool doAutoTest = false;
		public AutoTestManager.Mode testMode;

		bool m_menuButtonNext;
		bool m_menuButtonRetry;
		bool m_menuButtonMenu;

		float m_timer = 0;


		static AutoTestManager ms_instance;
		public static AutoTestManager Get()
		{
			return ms_instance;
		}

		void Awake()
		{
			ms_instance = this;
		}

		void Update()
		{
			if (!AreWeAutoTesting())
			{
				return;
			}

			// God mode is set again every frame while testing.
			TestSettings.Get().godMode = true;

			switch(testMode)
			{
				case Mode.Linear:
				// Linear mode only presses Next, so the test moves from stage to stage.
				m_menuButtonNext = true;
				m_menuButtonRetry = false;
				m_menuButtonMenu = false;
				break;

				case Mode.Random:

				break;

			}

			// The timer is reset once it passes 15 s, and the kill round happens on that frame.
			if(m_timer > 15)
			{
				m_timer = 0;

				if (PlayerManager.main.activePlayers.Count > 0)
				{
					PlayerStats player = PlayerManager.main.activePlayers[0];
					var enemies = EnemyManager.main.GetActiveEnemies();
					for (int i = 0; i < enemies.Count; i++)
					{
						// The two draws are independent: about 30% of enemies die by attack, 0.7 ×
						// 0.6 = 42% by bullet, and 28% survive.
						if (Random.value < 0.3f)
						{
							enemies[i].Die(player, -1, Enemy.DieCause.PlayerAttack);
						}
						else if (Random.value < 0.6f)
						{
							enemies[i].Die(player, -1, Enemy.DieCause.PlayerBullet);
						}
					}
				}
			}
			else
			{
				m_timer += Time.deltaTime;
			}
		}

		public bool AreWeAutoTesting()
		{
			// A Final build never auto-tests, whatever doAutoTest says.
			if (Publishing.Get().build == Publishing.Build.Final)
			{
				return false;
			}

			return doAutoTest;
		}

		public bool GetMenuInput(StageButtons.Type buttonType)
		{
			switch (buttonType)
			{
				case StageButtons.Type.Retry:
				return m_menuButtonRetry;

				case StageButtons.Type.Next:
				return m_menuButtonNext;

				case StageButtons.Type.Menu:
				return m_menuButtonMenu;
			}

			return false;
		}

		public bool GetMenuInput(string input)
		{
			// Matches by prefix, so any name that starts with "Next", such as "NextStage", maps to
			// the Next button.
			if (input.StartsWith("Next"))
			{
				return m_menuButtonNext;
			}

			if (input.StartsWith("Retry"))
			{
				return m_menuButtonRetry;
			}

			if (input.StartsWith("Menu"))
			{
				return m_menuButtonMenu;
			}

			return false;
		}


	}
	
}
