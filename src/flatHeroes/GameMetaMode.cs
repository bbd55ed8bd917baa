using UnityEngine;
using System.Collections.Generic;

namespace flatHeroes
{
	/// <summary>
	/// Rules above the single match: which match comes next, who plays it, and how scores across
	/// matches read. Game.metaModes holds one of each kind and current is the one in use.
	/// </summary>
	public abstract class GameMetaMode
	{
		public enum Startmode
		{
			StartSession,
			RestartFromScoreScreen,
			ContinueFromMatchToMatchScore,
			RestartFromPause
		}

		/// <summary>
		/// One scheduled match. Count values mean "not fixed": no pinned modifier, arena size
		/// chosen when the match loads.
		/// </summary>
		public class MatchInfo
		{
			public Game.Mode mode = Game.Mode.Count;
			public ModifierType modifier = ModifierType.Count;
			public ScenarioArea.ScenarioSize arenaSize = ScenarioArea.ScenarioSize.Count;
			public float overrideGoalScore = -1.0f;
			public int levelIndex = -1;
			public string levelName = null;
			public bool hasAI;
			public bool teams;
		}

		public static GameMetaMode current;
		public static Startmode startMode = Startmode.StartSession;
		/// <summary>
		/// Placement action of the next match start; a meta mode that changes the roster pushes the
		/// new players to it.
		/// </summary>
		public static PlacePlayersOnCenter centerAction;

		/// <summary>
		/// The players the selection screen chose for the coming session, used until the next
		/// match has been set up.
		/// </summary>
		protected static List<PlayerStats> m_overrideActivePlayers;
		protected static bool useOverridedPlayers;

		protected int m_numTimesPlayed;

		public static void OverrideActivePlayers(List<PlayerStats> activePlayers)
		{
			m_overrideActivePlayers = activePlayers;
			useOverridedPlayers = activePlayers != null;
		}

		/// <summary>
		/// Called by the subclasses once the match is set up: counts it and forgets the override.
		/// </summary>
		public virtual void SetupMatch()
		{
			m_numTimesPlayed++;
			useOverridedPlayers = false;
			m_overrideActivePlayers = null;
		}

		public abstract string GetRestartText();
		public abstract bool AllowsAI();
		public abstract bool AllowsTeams();
		public abstract bool IsThereMoreMatches();
		public abstract int GetMinNumberOfPlayers();
		public abstract float GetMaxScore();
		public abstract float GetInitialScore(PlayerStats playerStats);
		public abstract float GetTeamOfPlayerScore(PlayerStats playerStats);
		public abstract float GetPlayerIndividualScore(PlayerStats playerStats);
		public abstract bool IsCompetitive();

		public virtual bool QuickTransitionBetweenMatches()
		{
			return IsThereMoreMatches();
		}

		public bool allowsAI { get { return AllowsAI(); } }
		public bool allowsTeams { get { return AllowsTeams(); } }
		public bool isCompetitive { get { return IsCompetitive(); } }
		public bool quickTransitionBetweenMatches { get { return QuickTransitionBetweenMatches(); } }

		/// <summary>
		/// A new list the caller may change: the override when there is one, else the active
		/// players.
		/// </summary>
		public List<PlayerStats> GetActivePlayers()
		{
			if (useOverridedPlayers)
				return new List<PlayerStats>(m_overrideActivePlayers);
			return PlayerManager.main.GenerateActivePlayersList();
		}

		/// <summary>
		/// Competitive modes the player has unlocked, in Game.Mode order; a DaDemo build only
		/// offers the versus modes its settings allow.
		/// </summary>
		public List<Game.Mode> GetCompetitiveUnlockedModes()
		{
			List<Game.Mode> modes = new List<Game.Mode>();
			for (int i = 0; i < (int)Game.Mode.Count; ++i)
			{
				Game.Mode mode = (Game.Mode)i;
				GameMode gameMode = Game.modes[i];
				if (gameMode == null || !gameMode.isCompetitive || !UnlockableManager.Get().IsModeUnlocked(mode))
					continue;
				if (Publishing.Get().content == Publishing.Content.DaDemo && !DaDemoSettings.Get().IsThisVersusModeAllowed(mode))
					continue;
				modes.Add(mode);
			}
			return modes;
		}

		/// <summary>
		/// True with the given probability, 0 to 1.
		/// </summary>
		protected static bool ChoseOption(float probability)
		{
			return Random.value < probability;
		}
	}
}
