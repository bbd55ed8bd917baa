/*
 * Holds the runtime data of one loaded level, built from a LevelSave. As it is constructed it
 * pushes the enemy stage and the arena size into the game managers, then keeps the rank score
 * goals, song settings, add-on flags and danger-wall flags. It reads and writes its score records
 * as XML. LevelManager creates these objects and exposes the active one, and
 * GetPercentageCompleted and the boss condition check against that level.
 */
using UnityEngine;
using lemon;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace flatHeroes
{

    public class Level
    {
        private static string levelsExtension = ".records";


        // Records

        private ScoreRecords m_records;


        // Booleans Add-on List

        private bool[] m_activeAddOns;

        // Danger Walls

        private bool[] m_dangerWalls;


        // Boss battle

        private bool m_isBoss;

        /// <summary>
        /// Positions in rankScores. Count equals four, which is the only rank count the constructor
        /// fills.
        /// </summary>
        public enum RankScores : int
        {
            Bronze = 0, Silver, Gold, Platinum,
            Count
        }


        // Song

        public bool m_hasDefaultSong;
        private string m_songDefault;
        private bool m_forceSong;


        /// <summary>
        /// Constructing a Level changes shared state: it overwrites the enemy manager's stage and
        /// resizes the scenario area, even when the level is only preloaded. The add-on and
        /// danger-wall arrays are shared with the LevelSave, not copied.
        /// </summary>
        public Level(LevelSave levelSave, GameManagersSet gameManagersSet)
        {
            gameManagersSet.enemyManager.enemyStage = levelSave.enemyStage;

            m_isBoss = levelSave.isBoss;
            isValidForSpeedrun = levelSave.isValidForSpeedRun;

            Game.Get().GetScenarioArea().DetermineNextSize(levelSave.squareSize);

            // Add-on properties
            m_activeAddOns = levelSave.activeAddOns;

            // Danger walls area
            m_dangerWalls = levelSave.dangerWalls;

            // rankScores gets one slot per rank of the current game mode. Goals are copied only
            // when that count is four; otherwise every slot stays zero.
            int numRanks = GameMode.current.numRankLevels;
            rankScores = new int[numRanks];

            if (numRanks == 4)
            {
                rankScores[(int)RankScores.Bronze] = levelSave.scoreGoalBronze;
                rankScores[(int)RankScores.Silver] = levelSave.scoreGoalSilver;
                rankScores[(int)RankScores.Gold] = levelSave.scoreGoalGold;
                rankScores[(int)RankScores.Platinum] = levelSave.scoreGoalPlatinum;
            }

            m_hasDefaultSong = levelSave.hasDefaultSong;
            m_songDefault = levelSave.songDefault;
            m_forceSong = levelSave.forceSong;

            // Records start empty, and LoadRecords replaces them from disk.
            m_records = new ScoreRecords();
        }

        public ScoreRecords records { get { return m_records; } }

        // Array of booleans to know if a wall is in danger
        public bool[] dangerWalls { get { return m_dangerWalls; } }

        public bool isBoss { get { return m_isBoss; } }
        public bool isValidForSpeedrun { get; private set; }

        public bool hasDefaultSong { get { return m_hasDefaultSong; } }
        public string songDefault { get { return m_songDefault; } }
        public bool forceSong { get { return m_forceSong; } }


        public float percentageComplete { get { return GetPercentageCompleted(); } }

        public class IsBossBattleConditionalAction : ConditionalAction
        {
            public IsBossBattleConditionalAction(Action actionA, Action actionB)
                : base(actionA, actionB)
            { }

            /// <summary>
            /// True only while a level is current, that level is a boss level, and the mode is the
            /// co-op waves mode.
            /// </summary>
            protected override bool ConditionCheck()
            {
                return (LevelManager.current != null && LevelManager.current.isBoss && GameMode.current == Game.coopWaves);
            }
        };

        /// <summary>
        /// Returns zero unless this is the level LevelManager holds as current and the trailer
        /// how-to setting is off. Otherwise the result is the killed count over the enemy count
        /// reported by the enemy manager.
        /// </summary>
        public float GetPercentageCompleted()
        {
            float p = 0;
            if (LevelManager.current == this && !TestSettings.Get().trailerStageHowTo)
            {
                p = EnemyManager.numKilledEnemies / EnemyManager.main.GetNumEnemies();
            }
            return p;
        }
        /// <summary>
        /// Reads from the path GetRecordsFileName builds from index, so index must be set first.
        /// FileMode.Open throws if no records file exists at that path.
        /// </summary>
        public void LoadRecords(string fileName)
        {
            var serializer = new XmlSerializer(typeof(ScoreRecords));
            var stream = File.Open(GetRecordsFileName(), FileMode.Open);

            m_records = serializer.Deserialize(stream) as ScoreRecords;

            stream.Close();
        }

        /// <summary>
        /// Creates or truncates the records file at the same path LoadRecords reads.
        /// </summary>
        public void SaveRecords()
        {
            if (records == null) return;

            var serializer = new XmlSerializer(typeof(ScoreRecords));
            var stream = File.Open(GetRecordsFileName(), FileMode.Create);

            serializer.Serialize(stream, m_records);

            stream.Close();
        }

        /// <summary>
        /// Walks the goals from Bronze upward and returns the first rank whose goal is strictly
        /// below score. If no goal is below score, it returns the rank count.
        /// </summary>
        public uint DetermineRank(int score)
        {
            int numRanks = GameMode.current.numRankLevels;
            uint r = 0;
            for (; r < numRanks; ++r)
            {
                if (rankScores[r] < score)
                {
                    break;
                }
            }

            return r;
        }

        /// <summary>
        /// For index 3 this gives the level path followed by "3.records".
        /// </summary>
        private string GetRecordsFileName()
        {
            return SaveLoadLevel.GetLevelPath() + index + levelsExtension;
        }

        protected virtual void SetUp()
        {

        }

        public int index;

        public int[] rankScores;
    }

}
