using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Reads level files: text resources with one entry a line, a keyword and its values split by
	/// spaces, numbers with a dot. Blank lines and lines starting with # are skipped.
	///   name Some Level                       level name
	///   size 6                                side of the square arena
	///   density 0.5                           density of random platforms when the file lists none
	///   ranks 100 200 300 400                 bronze, silver, gold and platinum score goals
	///   boss / speedrun                       flags
	///   song SongName [force]                 default song, forced or not
	///   addons 0 1 0 / danger 0 1 0 1         flag lists
	///   player X Y                            a player spawn point
	///   platform X Y UPX UPY LENGTH           a platform
	///   wave START TYPE COUNT INTERVAL POINTS DELAY SPAWNER UPX UPY X Y [X Y ...]
	///                                         an enemy wave: its start time, enemy type, enemies to
	///                                         spawn, interval, points along the spline, delay after each
	///                                         pass, spawner type, spawn up vector and spline points
	/// </summary>
	public static class SaveLoadLevel
	{
		public class LoadLevelInfo : EventData
		{
			public string levelName;

			public LoadLevelInfo(string levelName)
			{
				this.levelName = levelName;
			}
		}

		/// <summary>
		/// Dispatched after a level file is read, with a LoadLevelInfo as data.
		/// </summary>
		public static lemon.Event s_loadLevelEvent = new lemon.Event();

		private static readonly string recordsFolder = "levels";

		public static LevelSave LoadLevel(string levelName)
		{
			return LoadLevel(levelName, false);
		}

		/// <summary>
		/// Null when the level does not exist or is empty. A silent load only reads the file and does
		/// not tell the s_loadLevelEvent subscribers.
		/// </summary>
		public static LevelSave LoadLevel(string levelName, bool silent)
		{
			TextAsset file = string.IsNullOrEmpty(levelName) ? null : Resources.Load<TextAsset>(levelName);
			if (file == null || file.text.Length == 0)
			{
				Debug.LogWarning("Level not found: " + levelName);
				return null;
			}

			LevelSave levelSave = Parse(file.text, levelName);

			if (!silent)
			{
				s_loadLevelEvent.data = new LoadLevelInfo(levelName);
				s_loadLevelEvent.Dispatch();
			}
			return levelSave;
		}

		/// <summary>
		/// Folder where the levels' score records are kept, ending with a separator.
		/// </summary>
		public static string GetLevelPath()
		{
			string folder = Path.Combine(Application.persistentDataPath, recordsFolder);
			Directory.CreateDirectory(folder);
			return folder + Path.DirectorySeparatorChar;
		}

		private static LevelSave Parse(string text, string levelName)
		{
			LevelSave levelSave = new LevelSave();
			levelSave.name = levelName;
			List<PlatformSave> platforms = new List<PlatformSave>();
			List<EnemyStage.EnemyWave> waves = new List<EnemyStage.EnemyWave>();

			StringReader reader = new StringReader(text);
			int lineNumber = 0;
			for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
			{
				lineNumber++;
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
				{
					continue;
				}

				string[] v = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				try
				{
					switch (v[0])
					{
						case "name": levelSave.name = line.Substring(4).Trim(); break;
						case "size": levelSave.squareSize = F(v[1]); break;
						case "density": levelSave.platformDensity = F(v[1]); break;
						case "ranks":
							levelSave.scoreGoalBronze = int.Parse(v[1], CultureInfo.InvariantCulture);
							levelSave.scoreGoalSilver = int.Parse(v[2], CultureInfo.InvariantCulture);
							levelSave.scoreGoalGold = int.Parse(v[3], CultureInfo.InvariantCulture);
							levelSave.scoreGoalPlatinum = int.Parse(v[4], CultureInfo.InvariantCulture);
							break;
						case "boss": levelSave.isBoss = true; break;
						case "speedrun": levelSave.isValidForSpeedRun = true; break;
						case "song":
							levelSave.hasDefaultSong = true;
							levelSave.songDefault = v[1];
							levelSave.forceSong = v.Length > 2 && v[2] == "force";
							break;
						case "addons": levelSave.activeAddOns = Flags(v); break;
						case "danger": levelSave.dangerWalls = Flags(v); break;
						case "player": levelSave.playerSpawnPositions.Add(new Vector3(F(v[1]), F(v[2]), 0f)); break;
						case "platform":
							PlatformSave platform = new PlatformSave();
							platform.position = new Vector3(F(v[1]), F(v[2]), 0f);
							platform.upVector = new Vector3(F(v[3]), F(v[4]), 0f).normalized;
							platform.length = F(v[5]);
							platforms.Add(platform);
							break;
						case "wave": waves.Add(ParseWave(v)); break;
						default: throw new FormatException("unknown entry '" + v[0] + "'");
					}
				}
				catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
				{
					throw new FormatException("Level " + levelName + ", line " + lineNumber + ": " + e.Message, e);
				}
			}

			levelSave.platformList = platforms.ToArray();
			levelSave.enemyStage.waves = waves.ToArray();
			return levelSave;
		}

		private static EnemyStage.EnemyWave ParseWave(string[] v)
		{
			EnemyStage.EnemyWave wave = new EnemyStage.EnemyWave();
			wave.startTime = F(v[1]);

			EnemySpawner spawner = new EnemySpawner();
			spawner.enemyType = (Enemy.Type)Enum.Parse(typeof(Enemy.Type), v[2]);
			spawner.enemiesToSpawn = int.Parse(v[3], CultureInfo.InvariantCulture);
			spawner.interval = F(v[4]);
			spawner.pointsAlongSpline = int.Parse(v[5], CultureInfo.InvariantCulture);
			spawner.delayAfterSplineCompleted = F(v[6]);
			spawner.spawnerType = (EnemySpawner.eSpawnerType)Enum.Parse(typeof(EnemySpawner.eSpawnerType), v[7]);
			spawner.spawnUp = new Vector3(F(v[8]), F(v[9]), 0f);

			spawner.spawnSpline = new BezierSpline();
			if (v.Length < 12 || (v.Length - 10) % 2 != 0)
			{
				throw new FormatException("a wave needs its spline points as X Y pairs");
			}
			for (int i = 10; i < v.Length; i += 2)
			{
				spawner.spawnSpline.AddPoint(new Vector3(F(v[i]), F(v[i + 1]), 0f));
			}

			wave.enemySpawner = spawner;
			return wave;
		}

		private static bool[] Flags(string[] v)
		{
			bool[] flags = new bool[v.Length - 1];
			for (int i = 1; i < v.Length; i++)
			{
				flags[i - 1] = v[i] == "1";
			}
			return flags;
		}

		private static float F(string value)
		{
			return float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
		}
	}
}
