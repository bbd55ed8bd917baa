/*
 * Stores game progress as integer values under string keys and persists them either through
 * PlayerPrefs or as one serialized dictionary file in Steam Remote Storage. Init registers the
 * singleton, creates one SaveHelper per category, each with its own key prefix, and loads any
 * saved file. The typed getters and setters convert enums, bools and floats to ints and go through
 * those helpers. In the dictionary modes all helpers share one static dictionary, which SaveData
 * writes out. Deserialization goes through a binder that only admits strings, ints, arrays of them
 * and generic System.Collections.Generic types of them.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

using Steamworks;

namespace flatHeroes {
	public class SaveGameManager
	{
		/// <summary>
		/// Set by Init; Get returns null until Init has run.
		/// </summary>
		private static SaveGameManager ms_instance;

		public enum PaletteState
		{
			Locked,
			Unlocked,
			Count
		};

		public enum WavesLevelsState
		{
			NotCompleted,
			CompletedSquare,
		};

		public enum ChallengeState
		{
			Locked,
			Unlocked,
			Count
		}


		public enum SpeedrunRank {
			None,
			Rank1,
			Rank2,
			Rank3,
			Rank4,
			Count
		}

		public enum StatsGame {
			Version,
			NumTimesAcceptedKeyboardMessage,
			AceptedNewVersionInfo,
		};

		/// <summary>
		/// Prefixes each key with its category id, so "Speedrun_" plus "speedrun2" gives
		/// "Speedrun_speedrun2", and returns the default when the key is absent.
		/// </summary>
		class SaveHelper
		{
			string m_uniqueId;
			int m_defaultValue;

			public SaveHelper( string uniqueId, int defaultValue )
			{
				m_uniqueId = uniqueId;
				m_defaultValue = defaultValue;
			}

			public int GetValueFor( string key )  
			{
				return GetValueFor( key, m_defaultValue );
			}

			public int GetValueFor( string keyValue, int overrideDefaultValue ) 
			{
				string key = m_uniqueId + keyValue;
				// None and SteamCloud both read the shared in-memory dictionary; only PlayerPrefs
				// mode reads from PlayerPrefs.
				switch ( m_saveMode ) {
				case SaveMode.None:
					if ( m_savedDataDictionary.ContainsKey( key ) ) {
						return m_savedDataDictionary[key];
					} else {
						return overrideDefaultValue;
					}
				case SaveMode.PlayerPrefs:
					return PlayerPrefs.GetInt( key, overrideDefaultValue );
				case SaveMode.SteamCloud:
					if ( m_savedDataDictionary.ContainsKey( key ) ) {
						return m_savedDataDictionary[key];
					} else {
						return overrideDefaultValue;
					}
				}
				return overrideDefaultValue;
			}

			public void SetValue( string keyValue, int value ) {
				string key = m_uniqueId + keyValue;

				// In the dictionary modes a write stays in memory until SaveData serializes the
				// dictionary.
				switch ( m_saveMode ) {
				case SaveMode.None:
					if ( m_savedDataDictionary.ContainsKey( key ) ) {
						m_savedDataDictionary[key] = value;
					} else {
						m_savedDataDictionary.Add( key, value );
					}
					break;
				case SaveMode.PlayerPrefs:
					PlayerPrefs.SetInt( key, value );
					break;
				case SaveMode.SteamCloud:
					if ( m_savedDataDictionary.ContainsKey( key ) ) {
						m_savedDataDictionary[key] = value;
					} else {
						m_savedDataDictionary.Add( key, value );
					}
					break;
				}
			}
		}

		class SaveDataBinder : SerializationBinder
		{
			public override System.Type BindToType( string assemblyName, string typeName )
			{
				// Any type that cannot be resolved or is not allowed aborts deserialization;
				// LoadData catches that and starts with an empty dictionary.
				System.Type type = System.Type.GetType( typeName + ", " + assemblyName );
				if ( type == null || !IsAllowed( type ) )
					throw new SerializationException( "Unexpected type in save data: " + typeName );
				return type;
			}

			/// <summary>
			/// This is a recursive check. For example, KeyValuePair&lt;string,int&gt;[] passes as
			/// an array whose element is a core generic type with string and int arguments.
			/// </summary>
			static bool IsAllowed( System.Type type )
			{
				if ( type == typeof( string ) || type == typeof( int ) )
					return true;
				if ( type.IsArray )
					return IsAllowed( type.GetElementType() );
				if ( !type.IsGenericType || type.Namespace != "System.Collections.Generic" || type.Assembly != typeof( int ).Assembly )
					return false;
				foreach ( System.Type argument in type.GetGenericArguments() ) {
					if ( !IsAllowed( argument ) )
						return false;
				}
				return true;
			}
		}

		enum Versions
		{
			GameVersion,
			Count
		};
		
		enum SaveMode
		{
			None,
			PlayerPrefs,
			SteamCloud,
		};
		/// <summary>
		/// Selects the storage backend for every helper; the dictionary is only created for None
		/// and SteamCloud.
		/// </summary>
		private static SaveMode m_saveMode = SaveMode.SteamCloud;
		private static Dictionary<string, int> m_savedDataDictionary;
		/// <summary>
		/// Float scores and times are stored as thousandths: 12.3456 becomes 12346 and reads back
		/// as 12.346.
		/// </summary>
		private static float floatToIntMultiplier = 1000f;

		string[] m_gameModeNames;

		SaveHelper m_versionState;
		SaveHelper m_unlocksStates;
		SaveHelper m_optionsState;
		SaveHelper m_playedModesState;
		SaveHelper m_gameGeneralStatsState;
		SaveHelper m_gameStats;
		SaveHelper m_paletteStates;
		SaveHelper m_wavesLevelsStates;
		SaveHelper m_speedrunRanks;
		SaveHelper m_trialsLevelsTimes;
		SaveHelper m_challengeState;
		SaveHelper m_challengesScores;

		string m_saveGamePath = "saveGame.dat";
		int m_saveVersion = 1;

		public SaveGameManager() {
		}

		public static SaveGameManager Get()
		{
			return ms_instance;
		}
		
		public void Init()
		{
			ms_instance = this;

			m_optionsState = new SaveHelper( "Version_", -1 );
			m_unlocksStates = new SaveHelper( "Unlocks_", 0 );
			m_wavesLevelsStates = new SaveHelper( "WavesLevel_", 0 );
			m_trialsLevelsTimes = new SaveHelper( "TrialsTime_", -1 );
			m_challengesScores = new SaveHelper( "ChallengesScore_", -1 );
			m_challengeState = new SaveHelper( "ChallengesState_", 0 );
			m_paletteStates = new SaveHelper( "Palette_", 0 );
			// Version numbers, options and played-mode counts are all stored through this
			// "Option_" helper.
			m_optionsState = new SaveHelper( "Option_", 0 );
			m_gameGeneralStatsState = new SaveHelper( "GeneralStats_", 0 );
			m_playedModesState = new SaveHelper( "PlayedModes_", 0 );
			m_gameStats = new SaveHelper( "GameStats_", 0 );
			m_speedrunRanks = new SaveHelper( "Speedrun_", 0 );

			// Caches the names of the first 8 Game.Mode values. Played-mode keys use these names,
			// so a mode index must be below 8.
			int numGameModes = 8;
			m_gameModeNames = new string[numGameModes];
			for ( int i = 0; i < numGameModes; ++i ) {
				Game.Mode mode = (Game.Mode) i;
				m_gameModeNames[i] = mode.ToString();
			}

			// PlayerPrefs mode leaves the dictionary unset because the helpers never touch it in
			// that mode.
			switch ( m_saveMode ) {
			case SaveMode.None:
				m_savedDataDictionary = new Dictionary<string, int>();
				break;
			case SaveMode.PlayerPrefs:
				break;
			case SaveMode.SteamCloud:
				{
					m_savedDataDictionary = new Dictionary<string, int>();
				}
				break;
			}


			// Loading runs after the dictionary exists, so in the dictionary modes a missing file
			// or an uninitialized Steam leaves it empty rather than unset.
			LoadData();
		}

		void LoadData() {
			switch ( m_saveMode ) {
			case SaveMode.PlayerPrefs:
				break;
			case SaveMode.SteamCloud:
				// Reads the whole file into a buffer of its reported size, then deserializes it
				// from a memory stream rewound to the start.
				if ( SteamManager.Initialized ) {
					if ( Steamworks.SteamRemoteStorage.FileExists( m_saveGamePath ) ) {
						int bufferSize = Steamworks.SteamRemoteStorage.GetFileSize( m_saveGamePath );
						byte[] data = new byte[bufferSize];

						Steamworks.SteamRemoteStorage.FileRead( m_saveGamePath, data, bufferSize );

						BinaryFormatter stream = new BinaryFormatter();
						stream.Binder = new SaveDataBinder();
						MemoryStream copier = new MemoryStream();
						copier.Write( data, 0, data.Length );
						copier.Position = 0;

						try {
							m_savedDataDictionary = stream.Deserialize( copier ) as Dictionary<string, int>;
						} catch {
							Debug.LogError( "SaveGame is corrupted or missing, even though Steam says there should be one" );
							m_savedDataDictionary = new Dictionary<string, int>();
						}
					}
				}
				break;
			}
		}
		
		public void SaveData() {
			// The version is written before serializing so that it is part of the saved data.
			SetVersionState( Versions.GameVersion, m_saveVersion ); 
			
			switch ( m_saveMode ) {
			case SaveMode.PlayerPrefs:
				PlayerPrefs.Save();
				break;
			case SaveMode.SteamCloud:
				if ( SteamManager.Initialized ) {
					BinaryFormatter stream = new BinaryFormatter();
					MemoryStream copier = new MemoryStream();
					// The whole dictionary is written as one file on each save; in None mode
					// nothing is persisted.
					stream.Serialize( copier, m_savedDataDictionary );

					byte[] data = copier.ToArray();
					Steamworks.SteamRemoteStorage.FileWrite( m_saveGamePath, data, data.Length );
				}
				break;
			}


		}
		
		public void Update()
		{
		}
		
		void OnDestroy()
		{
		}

		int GetVersionState( Versions version ) 
		{
			return m_optionsState.GetValueFor( version.ToString() );
		}
		
		void SetVersionState( Versions version, int versionNumber ) 
		{
			m_optionsState.SetValue( version.ToString(), versionNumber );
		}
		
		public UnlockableManager.UnlockStatus GetUnlockState( UnlockableManager.UnlockItem unlockItem ) 
		{
			return (UnlockableManager.UnlockStatus)m_unlocksStates.GetValueFor( unlockItem.ToString() );
		}
		
		public void SetUnlockState( UnlockableManager.UnlockItem unlockItem, UnlockableManager.UnlockStatus status ) 
		{
			m_unlocksStates.SetValue( unlockItem.ToString(), (int)status );
		}

		public float GetTimeInCompetitiveMode() {
			// Stored in milliseconds under the unlocks category, so 90.5 seconds is stored as
			// 90500.
			var timeMilis = m_unlocksStates.GetValueFor( "timeInCompetitiveModes", 0 );
			return (float)timeMilis / 1000.0f;
		}

		public void SetTimeInCompetitiveMode( float time ) {
			m_unlocksStates.SetValue( "timeInCompetitiveModes", Mathf.RoundToInt( time * 1000.0f ) );
		}

		public bool GetHaveLearnedToChangePalette() {
			return Utils.IntToBool( m_unlocksStates.GetValueFor( "haveLearnedToChangePalette" ) );
		}

		public void SetHaveLearnedToChangePalette( bool newValue ) {
			m_unlocksStates.SetValue( "haveLearnedToChangePalette", Utils.BoolToInt( newValue ) );
		}

		
		public int GetOptionState( OptionsMenu.Options option, int defaultValue ) 
		{
			return m_optionsState.GetValueFor( option.ToString(), defaultValue );
		}
		
		public void SetOptionState( OptionsMenu.Options option, int state )
		{
			m_optionsState.SetValue( option.ToString(), state );
		}
		
		/// <summary>
		/// Counts are keyed by the cached mode name in the options category; a mode that has never
		/// been played reads 0.
		/// </summary>
		public int GetNumTimesPlayedMode( Game.Mode gameMode ) {
			var realModeId = m_gameModeNames[(int)gameMode];
			return m_optionsState.GetValueFor( realModeId );
		}

		public int GetGeneralStat( StatsGame value, int defaultValue ) {
			return m_gameGeneralStatsState.GetValueFor( value.ToString(), defaultValue );
		}

		public void SetGeneralStat( StatsGame value, int state ) {
			m_gameGeneralStatsState.SetValue( value.ToString(), state );
		}

		public void AddPlayedMode( Game.Mode gameMode ) {
			// This is a read-modify-write, so a stored count of 4 becomes 5.
			var numPlayed = GetNumTimesPlayedMode( gameMode );
			var realModeId = m_gameModeNames[(int)gameMode];
			m_optionsState.SetValue( realModeId, numPlayed + 1 );
		}

		public int GetGameStat( string statId ) {
			return m_gameStats.GetValueFor( statId );
		}

		public void SetGameStat( string statId, int newValue ) {
			m_gameStats.SetValue( statId, newValue );
		}
		
		public PaletteState GetPaletteState( PaletteName palette )
		{
			// A palette with no saved state reads 0, which is Locked.
			return (PaletteState)m_paletteStates.GetValueFor( palette.ToString() );
		}
		
		public void SetPaletteState( PaletteName palette, PaletteState state )
		{
			m_paletteStates.SetValue( palette.ToString(), (int)state );
		}
		
		
		public WavesLevelsState GetWavesLevelState( string levelName, bool darkMode )
		{
			// Dark mode gets its own record by appending "__D" to the level name.
			string key = levelName;
			if ( darkMode )
				key += "__D";
			return (WavesLevelsState)m_wavesLevelsStates.GetValueFor( key );
		}
		
		public void SetWavesLevelState( string levelName, bool darkMode, WavesLevelsState state )
		{
			string key = levelName;
			if ( darkMode )
				key += "__D";
			m_wavesLevelsStates.SetValue( key, (int)state );
		}

		public SpeedrunRank GetSpeedrunRank( int worldIndex ) {
			// Each world has one rank, keyed "speedrun" plus the index; a missing rank reads as
			// None.
			return (SpeedrunRank)m_speedrunRanks.GetValueFor( "speedrun" + worldIndex );
		}

		public void SetSpeedrunRank( int worldIndex, SpeedrunRank state ) {
			m_speedrunRanks.SetValue( "speedrun" + worldIndex, (int)state );
		}
		
		public float GetTrialsScore( string levelName ) 
		{
			// Times default to -1, so a level with no saved time reads back as -0.001.
			int time = m_trialsLevelsTimes.GetValueFor( levelName );
			return IntScoreToFloat( time );
		}
		
		public void SetTrialsScore( string levelName, float score ) 
		{
			int time = FloatToIntScore( score );
			m_trialsLevelsTimes.SetValue( levelName, time );
		}

		public ChallengeState GetChallengeState( string levelName ) {
			// A missing challenge state reads 0, which is Locked.
			return (ChallengeState)m_challengeState.GetValueFor( levelName );
		}
		
		public void SetChallengeState( string levelName, ChallengeState newState ) {
			m_challengeState.SetValue( levelName, (int)newState );
		}	
		
		public float GetChallengeScore( string levelName )
		{
			// Challenge scores also default to -1 and so return -0.001 when nothing has been
			// saved.
			int time = m_challengesScores.GetValueFor( levelName );
			return IntScoreToFloat( time );
		}
		
		public void SetChallengeScore( string levelName, float score ) 
		{
			int time = FloatToIntScore( score );
			m_challengesScores.SetValue( levelName, time );
		}

		public static float IntScoreToFloat( int intScore ) {
			return (float) intScore / (float) floatToIntMultiplier;
		}

		public static int FloatToIntScore( float score ) {
			return Mathf.RoundToInt( score * (float)floatToIntMultiplier );
		}
	}
}
