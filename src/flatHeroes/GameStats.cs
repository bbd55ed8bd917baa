using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Play statistics of this session in a StatsData: time spent in menu, game, pause and result
	/// screens, per palette and per mode, and match, restart, abort, kill and death counts. Saved
	/// to a file under persistentDataPath and, when the player allowed it, sent as an analytics
	/// event.
	/// </summary>
	public static class GameStats
	{
		enum Status { None, Menu, Game, Pause, Results }

		public static StatsData data { get; private set; }
		public static bool saved { get; private set; }

		static Status ms_status = Status.None;
		static Status ms_statusBeforePause = Status.None;
		static float ms_statusStart;
		static float ms_paletteStart;
		static float ms_matchStart = -1;
		static Game.Mode ms_matchMode = Game.Mode.Count;
		static int ms_worldIndex = -1;
		static int ms_levelIndex = -1;
		static int[] ms_bestCombo = new int[4];

		/// <summary>
		/// The player's answer to the statistics question, kept in PlayerPrefs ("SaveStats", -1
		/// while unanswered).
		/// </summary>
		public static bool sendStats
		{
			get { return PlayerPrefs.GetInt("SaveStats", -1) == 1; }
			set { PlayerPrefs.SetInt("SaveStats", value ? 1 : 0); PlayerPrefs.Save(); }
		}

		public static void OnGameStarts()
		{
			data = new StatsData();
			data.Init();
			data.dateTimeStarted = System.DateTime.Now;
			data.sesion = PlayerPrefs.GetInt("GameStatsSession", 0) + 1;
			PlayerPrefs.SetInt("GameStatsSession", data.sesion);
			float version;
			if (float.TryParse(Application.version, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out version))
				data.versionNumber = version;
			ms_statusStart = ms_paletteStart = Time.realtimeSinceStartup;
			ms_status = Status.None;
			saved = false;
		}

		/// <summary>
		/// Adds the time since the last change to the status being left and to the palette shown.
		/// </summary>
		static void SetStatus(Status status)
		{
			if (data == null)
				return;
			float now = Time.realtimeSinceStartup;
			float elapsed = now - ms_statusStart;
			switch (ms_status)
			{
				case Status.Menu: data.menuStats.time += elapsed; break;
				case Status.Pause: data.timePaused += elapsed; break;
				case Status.Results: data.scoreScreenTime += elapsed; break;
			}
			data.sessionTime += elapsed;
			if (StyleManager.Get() != null)
			{
				int palette = StyleManager.currentPaletteIndex;
				if (palette >= 0 && palette < data.paletteTime.Length)
					data.paletteTime[palette] += now - ms_paletteStart;
			}
			ms_statusStart = ms_paletteStart = now;
			ms_status = status;
			saved = false;
		}

		static StatsData.ModeStats GetMatchMode()
		{
			if (data == null || ms_matchMode == Game.Mode.Count)
				return null;
			return data.GetMode(ms_matchMode);
		}

		static StatsData.LevelStats GetMatchLevel()
		{
			if (ms_matchMode != Game.Mode.Coop || ms_worldIndex < 0 || ms_levelIndex < 0)
				return null;
			LevelSchedulerListWorlds worlds = Game.coopWaves.levelSchedulerListWorlds;
			if (ms_worldIndex >= worlds.GetNumWorlds() || ms_levelIndex >= worlds.GetNumLevelsInWorld(ms_worldIndex))
				return null;
			StatsData.LevelStats level = data.GetLevel(Game.Mode.Coop, ms_worldIndex, ms_levelIndex, PlayerManager.main.numActivePlayers);
			if (level != null)
				level.levelIndex = ms_levelIndex;
			return level;
		}

		static void OnMatchStarts()
		{
			if (data == null)
				return;
			SetStatus(Status.Game);
			ms_matchMode = Game.Get().GetMode();
			ms_worldIndex = ms_levelIndex = -1;
			if (ms_matchMode == Game.Mode.Coop)
			{
				ms_worldIndex = Game.coopWaves.levelSchedulerListWorlds.worldIndex;
				ms_levelIndex = Game.coopWaves.levelSchedulerListWorlds.levelIndex;
			}
			GetMatchMode().numGamesStarted++;
			ms_matchStart = Time.realtimeSinceStartup;
		}

		/// <summary>
		/// Ends the running match and adds its length to the mode's play time; -1 when no match
		/// was running.
		/// </summary>
		static float CloseMatch()
		{
			StatsData.ModeStats mode = GetMatchMode();
			if (mode == null || ms_matchStart < 0)
				return -1;
			float duration = Time.realtimeSinceStartup - ms_matchStart;
			mode.totalTimePlayed += duration;
			ms_matchStart = -1;
			return duration;
		}

		static float Average(float average, float count, float value)
		{
			return average + (value - average) / Mathf.Max(count, 1);
		}

		public static void OnMatchFinished()
		{
			StatsData.ModeStats mode = GetMatchMode();
			float duration = CloseMatch();
			if (duration < 0)
				return;
			mode.numGamesFinished++;
			mode.matchAverageTime = Average(mode.matchAverageTime, mode.numGamesFinished, duration);
			StatsData.LevelStats level = GetMatchLevel();
			if (level != null)
				level.totalLevelTime += duration;
			SetStatus(Status.Results);
		}

		public static void OnMatchRestarted(bool fromPause, object source)
		{
			StatsData.ModeStats mode = GetMatchMode();
			float duration = CloseMatch();
			if (mode == null)
				return;
			mode.numRestarts++;
			if (duration >= 0)
			{
				mode.restartAverageTime = Average(mode.restartAverageTime, mode.numRestarts, duration);
				mode.restartMinTime = Mathf.Min(mode.restartMinTime, duration);
				mode.restartMaxTime = Mathf.Max(mode.restartMaxTime, duration);
			}
			StatsData.LevelStats level = GetMatchLevel();
			if (level != null)
			{
				if (fromPause) level.numInGameRetries++;
				else level.numEndLevelRetries++;
			}
			SetStatus(Status.Game);
		}

		public static void OnMatchRetry(GameMode gameMode)
		{
			OnMatchRestarted(false, gameMode);
		}

		public static void OnMatchAbort(bool fromPause, object source)
		{
			StatsData.ModeStats mode = GetMatchMode();
			float duration = CloseMatch();
			if (mode == null)
				return;
			mode.numAborts++;
			if (duration >= 0)
				mode.abortAverageTime = Average(mode.abortAverageTime, mode.numAborts, duration);
			StatsData.LevelStats level = GetMatchLevel();
			if (level != null)
			{
				if (fromPause) level.numInGameAborts++;
				else level.numEndLevelAborts++;
			}
			ms_matchMode = Game.Mode.Count;
			SetStatus(Status.Menu);
		}

		/// <summary>
		/// A level skipped from the pause menu counts as an abort of that level.
		/// </summary>
		public static void OnMatchSkipped()
		{
			OnMatchAbort(true, null);
		}

		/// <summary>
		/// The coop level just played was cleared and the next one chosen.
		/// </summary>
		public static void OnNextLevel(object source)
		{
			StatsData.LevelStats level = GetMatchLevel();
			if (level == null)
				return;
			level.numTimesCompleted++;
			level.averageCompleteTime = Average(level.averageCompleteTime, level.numTimesCompleted, level.totalLevelTime / level.numTimesCompleted);
			saved = false;
		}

		public static void OnPlayerDead(int playerIndex)
		{
			StatsData.ModeStats mode = GetMatchMode();
			if (mode != null && playerIndex >= 0 && playerIndex < mode.numPlayerDeads.Length)
				mode.numPlayerDeads[playerIndex]++;
			saved = false;
		}

		public static void OnPlayerKill(int playerIndex)
		{
			StatsData.ModeStats mode = GetMatchMode();
			if (mode != null && playerIndex >= 0 && playerIndex < mode.numPlayerKills.Length)
				mode.numPlayerKills[playerIndex]++;
			saved = false;
		}

		/// <summary>
		/// An enemy killed by a player counts as that player's kill; an index below 0 means the
		/// enemy destroyed itself.
		/// </summary>
		public static void OnEnemyDie(int playerIndex)
		{
			if (playerIndex >= 0)
				OnPlayerKill(playerIndex);
			else
			{
				StatsData.LevelStats level = GetMatchLevel();
				if (level != null)
					level.averageNumEnemiesSelfDestroyed++;
			}
		}

		public static void OnCombo(int playerIndex, int numKills)
		{
			if (playerIndex >= 0 && playerIndex < ms_bestCombo.Length)
				ms_bestCombo[playerIndex] = Mathf.Max(ms_bestCombo[playerIndex], numKills);
			saved = false;
		}

		public static int GetBestCombo(int playerIndex)
		{
			return ms_bestCombo[playerIndex];
		}

		public static void OnHitPaletteChange(Horizontal direction)
		{
			if (data == null)
				return;
			data.menuStats.numPaletteChanges[direction == Horizontal.Right ? 1 : 0]++;
			SetStatus(ms_status);
		}

		public static void OnMenuEnter() { SetStatus(Status.Menu); }
		public static void OnMenuExit() { SetStatus(Status.None); }

		public static void OnPauseEnter()
		{
			if (ms_status != Status.Pause)
				ms_statusBeforePause = ms_status;
			SetStatus(Status.Pause);
		}

		public static void OnPauseExit() { SetStatus(ms_statusBeforePause); }

		/// <summary>
		/// Play time of this session in the competitive modes, the running match included.
		/// </summary>
		public static float GetTotalTimeInCompetitiveModes()
		{
			if (data == null || Game.modes == null)
				return 0;
			float total = 0;
			for (int i = 0; i < data.modesStats.Length; ++i)
			{
				if (data.modesStats[i] != null && Game.modes[i] != null && Game.modes[i].isCompetitive)
					total += data.modesStats[i].totalTimePlayed;
			}
			if (ms_matchStart >= 0 && ms_matchMode != Game.Mode.Count && Game.modes[(int)ms_matchMode].isCompetitive)
				total += Time.realtimeSinceStartup - ms_matchStart;
			return total;
		}

		public static void ResetTotalTimeInCompetitiveModes()
		{
			if (data == null || Game.modes == null)
				return;
			for (int i = 0; i < data.modesStats.Length; ++i)
			{
				if (data.modesStats[i] != null && Game.modes[i] != null && Game.modes[i].isCompetitive)
					data.modesStats[i].totalTimePlayed = 0;
			}
			if (ms_matchStart >= 0)
				ms_matchStart = Time.realtimeSinceStartup;
		}

		/// <summary>
		/// Writes the session to stats/session_N.json under persistentDataPath and, when the
		/// player allowed it, sends it as an analytics event.
		/// </summary>
		public static void SaveStats()
		{
			if (data == null)
				return;
			SetStatus(ms_status);
			string json = JsonUtility.ToJson(data);
			string folder = System.IO.Path.Combine(Application.persistentDataPath, "stats");
			System.IO.Directory.CreateDirectory(folder);
			System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "session_" + data.sesion + ".json"), json);
			if (sendStats)
			{
				Dictionary<string, object> attributes = new Dictionary<string, object>();
				attributes.Add("session", data.sesion);
				attributes.Add("stats", json);
				UnityAnalyticsIntegration.CustomEvent("Game Stats", attributes);
			}
			saved = true;
		}

		/// <summary>
		/// One-step action placed in the match start: records that a match of the current mode
		/// starts.
		/// </summary>
		public class AddMatchPlayedAction : Action
		{
			protected override ActionStatus Step()
			{
				OnMatchStarts();
				return ActionStatus.Stopped;
			}
		}
	}
}
