using System;
using System.Collections.Generic;
using UnityEngine;

namespace flatHeroes
{
	/// <summary>
	/// Everything a level file holds: the arena (side length, platforms, player spawn points), the
	/// enemy waves, the rank goals, the song and the flags the modes read.
	/// </summary>
	[Serializable]
	public class LevelSave
	{
		public string name = string.Empty;

		public float squareSize = 6f;
		public float platformDensity;
		public PlatformSave[] platformList = new PlatformSave[0];
		public List<Vector3> playerSpawnPositions = new List<Vector3>();

		public EnemyStage enemyStage = new EnemyStage();

		public bool isBoss;
		public bool isValidForSpeedRun;

		public int scoreGoalBronze;
		public int scoreGoalSilver;
		public int scoreGoalGold;
		public int scoreGoalPlatinum;

		public bool hasDefaultSong;
		public string songDefault = string.Empty;
		public bool forceSong;

		public bool[] activeAddOns = new bool[0];
		/// <summary>
		/// One flag a wall, in the arena's wall order.
		/// </summary>
		public bool[] dangerWalls = new bool[4];
	}
}
