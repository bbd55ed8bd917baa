using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Single-player trial: the level's targets have to be cleared as fast as possible. The clock
	/// runs from the spawn to the last target; dying fails the trial. The best time of each level
	/// is saved, and beating a level opens the next one.
	/// </summary>
	public class TrialsSingle : GameMode
	{
		EnemyManager.StartSpawn m_startSpawn;
		EnemyManager.StopSpawn m_stopSpawn;
		float m_time;

		/// <summary>
		/// Highest level number that can be picked in the menu.
		/// </summary>
		public static int unlockedLevels { get; private set; }

		public TrialsSingle()
		{
			automaticRespawn = false;
			allowsCharge = false;
			allowsGhosts = false;
			isCompetitive = false;
			lateMoveInPlayers = false;
			playersKillPlayers = false;
			hasLevels = true;
			randomScenario = false;
			numRankLevels = 4;
			needsEnemyManager = true;
			awesomeTimeMode = RangeAttack.TimeMode.Infinite;
			allowsTeams = false;
			allowsAI = false;
			quickRestart = true;
			HUDMode = GameHUD.Mode.Seconds;

			levelScheduler = new LevelSchedulerList(this, "trials");

			m_startSpawn = new EnemyManager.StartSpawn(EnemyManager.main);
			m_stopSpawn = new EnemyManager.StopSpawn(EnemyManager.main);

			Enemy.onEnemyDie.Subscribe(OnRecalculateMatchPercentage);

			UpdateUnlockedLevels();
		}

		public override int GetMaxNumPlayers()
		{
			return 1;
		}

		static string GetSaveName(int levelIndex)
		{
			return "trials" + levelIndex;
		}

		/// <summary>
		/// Level 1 is always open, and each level with a saved time opens the one after it.
		/// </summary>
		void UpdateUnlockedLevels()
		{
			int lastLevel = Mathf.Max(1, levelScheduler.numLevels - 1);
			if (Publishing.Get().levelsUnlocked)
			{
				unlockedLevels = lastLevel;
				return;
			}
			int unlocked = 1;
			while (unlocked < lastLevel && SaveGameManager.Get().GetTrialsScore(GetSaveName(unlocked)) > 0)
			{
				unlocked++;
			}
			unlockedLevels = unlocked;
		}

		public int GetTimeScoreInt()
		{
			return SaveGameManager.FloatToIntScore(m_time);
		}

		protected override void OnStart()
		{
			m_time = 0;
			base.OnStart();
			EnemyManager.main.ResetCount();

			for (int i = 0; i < m_squareMarks.Length; i++)
			{
				m_squareMarks[i].gameObject.SetActive(false);
				m_squareMarks[i].enabled = false;
			}

			MusicManager.Get().SetGameExperience(0f, 0.4f, Ease.InQuad);
		}

		public override void OnRestart()
		{
			base.OnRestart();
			Game.Get().quickStart = true;
			Game.Get().GetScenarioArea().c_scenarioPlatforms.reusePlatforms = true;
		}

		protected override void OnPlayersStartSpawning(lemon.Event eventCaller)
		{
			if (GameMode.current != this)
				return;
			m_time = 0;
			base.OnPlayersStartSpawning(eventCaller);
			m_startSpawn.Execute();
		}

		protected override ActionStatus Step()
		{
			if (playersStartSpawning && finishMode == FinishMode.None)
			{
				m_time += Time.deltaTime;
			}
			return base.Step();
		}

		/// <summary>
		/// A cleared trial saves its time when it beats the best one and opens the next level.
		/// </summary>
		protected override void OnFinish()
		{
			ActionList endGameActions = new ActionList();
			endGameActions.Add(new Game.SetStateAction(Game.State.Results));
			switch (finishMode)
			{
				case FinishMode.Won:
					string saveName = GetSaveName(levelScheduler.levelIndex);
					float bestTime = SaveGameManager.Get().GetTrialsScore(saveName);
					if (bestTime <= 0 || m_time < bestTime)
					{
						SaveGameManager.Get().SetTrialsScore(saveName, m_time);
						SaveGameManager.Get().SaveData();
					}
					UpdateUnlockedLevels();
					endGameActions.Add(CoopClearScreen.Get());
					break;
				case FinishMode.Failed:
					endGameActions.Add(CoopFailScreen.Get());
					break;
			}
			m_stopSpawn.Execute();
			endGameActions.Execute();

			base.OnFinish();
		}

		protected override void OnStop()
		{
			CoopClearScreen.Get().Stop();
			new EnemyManager.HideAllAction(EnemyManager.main).Execute();
			m_stopSpawn.Execute();
			base.OnStop();
		}

		public override float GetTeamOfPlayerScore(PlayerStats player)
		{
			return m_time;
		}

		public override float GetPlayerIndividualScore(PlayerStats player)
		{
			return m_time;
		}

		public override string GetStageText()
		{
			return levelScheduler.levelIndex.ToString();
		}

		public override float CalculateMatchPercentage()
		{
			UpdateCompletePercenage(LevelManager.current.percentageComplete);
			return m_currentMatchCompleted;
		}

		public override bool CheckWinCondition()
		{
			return EnemyManager.main.KilledAll() && !PauseManager.Get().retrying;
		}

		public override bool CheckFailCondition()
		{
			List<PlayerStats> players = PlayerManager.main.activePlayers;
			for (int i = 0; i < players.Count; ++i)
			{
				if (players[i].IsAlive())
					return false;
			}
			return players.Count > 0;
		}

		public override string GetRestartText()
		{
			return LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Retry).stringText;
		}
	}
}
