/*
 * Holds the demo build's content limits and answers whether a survival stage, versus mode or meta
 * mode is allowed. Awake stores the component as the static instance that Get returns, then runs
 * Init. Init fills the level folder, the wave counts and the allowed-mode arrays from the
 * serialized content choice. Get returns null until an instance has woken, and the latest Awake
 * replaces any earlier one. Changing content afterwards has no effect until Init runs again.
 */
using UnityEngine;

namespace flatHeroes
{
	[ExecuteInEditMode]
	public class DaDemoSettings : MonoBehaviour 
	{
		public enum Content
		{
			ShowCaseEvent,
			Store,
		}
		[Header("Mode")]
		public Content content;

        
		// Content descriptor properties
		private int[] m_availableSurvivals;
		public Game.Mode[] m_availableVersusGameMode{ get; private set; }
		public Game.MetaMode[] m_availableVersusGameMetaModes{ get; private set; }
		public int numWavesWorlds{ get; private set; }
		public int numWavesLevelsInLastWorld{ get; private set; }

		/// <summary>
		/// For Store the versus array has one element left at the enum's zero value, so this
		/// returns that default entry.
		/// </summary>
		public Game.Mode defaultVersusGameMode {get { return m_availableVersusGameMode[0];}}

		public string levelsFolder { get; private set; }

		public bool showVideoAtTheEnd;

		public string lockedText = "[demo version]";


		private static DaDemoSettings ms_instance;
		public static DaDemoSettings Get()
		{
			return ms_instance;
		}

		void Awake()
		{
			ms_instance = this;

			Init();
		}


		// Filtering functions
		public bool IsSurvivalStageAllowed(int stageIndex)
		{
			bool survivalIsAllowed = false;
			// Each check ORs over the whole array without stopping early, and an empty array
			// yields false. Example: with survivals {1}, stage 1 gives true and stage 2 gives
			// false.
			for(int i = 0; i < m_availableSurvivals.Length; ++i)
			{
				survivalIsAllowed |= ( stageIndex == m_availableSurvivals[i]);
			}
			return survivalIsAllowed;
		}

		public bool IsThisVersusModeAllowed(GameMode gameMode)
		{
			bool versusModeIsAllowed = false;
			for(int i = 0; i < m_availableVersusGameMode.Length; ++i)
			{
				// Maps each allowed enum value to its entry in Game.modes by integer index, then
				// compares that entry with the given one.
				versusModeIsAllowed |= (Game.modes[(int)m_availableVersusGameMode[i]] == gameMode);
			}
			return versusModeIsAllowed;
		}

		public bool IsThisVersusModeAllowed(Game.Mode gameMode)
		{
			bool versusModeIsAllowed = false;
			for(int i = 0; i < m_availableVersusGameMode.Length; ++i)
			{
				versusModeIsAllowed |= (m_availableVersusGameMode[i] == gameMode);
			}
			return versusModeIsAllowed;
		}

		public bool IsThisVersusMetaModeAllowed(Game.MetaMode gameMetaMode)
		{
			bool versusModeIsAllowed = false;
			for(int i = 0; i < m_availableVersusGameMetaModes.Length; ++i)
			{
				versusModeIsAllowed |= m_availableVersusGameMetaModes[i] == gameMetaMode;
			}
			return versusModeIsAllowed;
		}

		public bool IsThisVersusModeAllowed(GameMenuAction.VersusModeSubOptions gameModeMenu)
		{
			Game.MetaMode metaMode = Game.MetaMode.Count;
			if(metaMode != Game.MetaMode.Count)
			{
				return IsThisVersusMetaModeAllowed(metaMode);
			}

			Game.Mode gameMode = Game.Mode.Catch;
			switch(gameModeMenu)
			{
				case GameMenuAction.VersusModeSubOptions.Zones:
					gameMode = Game.Mode.Zones;
				break;
				case GameMenuAction.VersusModeSubOptions.Versus:
					gameMode = Game.Mode.DeathMatch;
				break;
				case GameMenuAction.VersusModeSubOptions.Runner:
					gameMode = Game.Mode.Runner;
				break;
				case GameMenuAction.VersusModeSubOptions.Catch:
					gameMode = Game.Mode.Catch;
				break;
				// For an unmatched option it logs the option and pauses the editor, and the check
				// then goes ahead with Catch.
				default:
					Debug.LogError("Couldn't find apporpiate mode: "+gameModeMenu);
					Debug.Break();
				break;
			}
			return IsThisVersusModeAllowed(gameMode);
		}


		// Local
		private void Init()
		{
			// ShowCaseEvent allows three versus modes. Both cases allow only survival stage 1 and
			// a single zero-valued meta mode.
			switch(content)
			{
				case Content.ShowCaseEvent:
					levelsFolder = "DaDemoShowCaseLevels/";
					numWavesWorlds = 3;
					numWavesLevelsInLastWorld = 15;
					m_availableSurvivals = new int[]{1};
					m_availableVersusGameMode = new Game.Mode[]{Game.Mode.Zones, Game.Mode.DeathMatch, Game.Mode.Runner};
					m_availableVersusGameMetaModes = new Game.MetaMode[1];
					break;
				case Content.Store:
					levelsFolder = "DaDemoStoreLevels/";
					numWavesWorlds = 2;
					numWavesLevelsInLastWorld = 8;
					m_availableSurvivals = new int[]{1};
					m_availableVersusGameMode = new Game.Mode[1];
					m_availableVersusGameMetaModes = new Game.MetaMode[1];
					break;
			}
		}

		public void Reset()
		{
		}
	}
}
