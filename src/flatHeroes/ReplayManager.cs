/*
 * Records and plays back a level session. ReplayManager keeps one ReplayDataSet with per-player
 * data and enemy-manager data. Update drives a replay clock and pushes it each frame to the
 * ReplayablePlayer components and the ReplayableEnemyManager that FindReplayableObjects finds.
 * FindReplayableObjects must run before any replay starts, and the load and preload methods call
 * it. ReplayFromSave, FastForwardToTime and ReplayToTime start a replay by handing each object its
 * part of the data set. Data sets are written as XML with XmlSerializer and read back from Unity
 * Resources, and the nested Action classes wrap these calls.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using lemon;
using System.Xml.Serialization;
using System.Xml.Schema;
using UnityEngine;

namespace flatHeroes
{
    /// <summary>
    /// Holds one replay: player data by player index, the enemy manager's data, and the replay
    /// length that Update compares with the replay clock to end playback.
    /// </summary>
    [System.Serializable]
    public class ReplayDataSet
    {
        /// <summary>
        /// XmlSerializer writes only public members, so BeforeSerializeIn copies the private list
        /// here before saving and AfterSerializeOut rebuilds the list from it after loading.
        /// </summary>
        public ReplayablePlayerData[] playerDataArray = null;//Used for serialization purposes

        public ReplayableEnemyManagerData enemyManagerData = null;

        public float replayDuration = 0f;

        /// <summary>
        /// Runtime player data; entry i belongs to the ith ReplayablePlayer in ReplayManager's
        /// list.
        /// </summary>
        private List<ReplayablePlayerData> m_playerReplayData = new List<ReplayablePlayerData>();        

        public ReplayDataSet()
        {
        }

        public void AddPlayerData(ReplayablePlayerData playerData)
        {
           m_playerReplayData.Add(playerData);
        }

        /// <summary>
        /// Returns null rather than throwing for an index past the end, and ReplayFromSave passes
        /// that null on to the player.
        /// </summary>
        public ReplayablePlayerData GetPlayerData(int index)
        {
            if (index >= m_playerReplayData.Count)
                return null;

            return m_playerReplayData[index];
        }

        /// <summary>
        /// Only replaces an existing entry; an index past the end is ignored, not appended.
        /// </summary>
        public void SetPlayerData(int index, ReplayablePlayerData playerData)
        {
            if (index >= m_playerReplayData.Count)
                return;

            m_playerReplayData[index] = playerData;
        }

        public void SetEnemyManagerData(ReplayableEnemyManagerData enemyManagerData)
        {
            this.enemyManagerData = enemyManagerData;
        }

        public ReplayableEnemyManagerData GetEnemyManagerData()
        {
            return enemyManagerData;
        }

        /// <summary>
        /// Call before XmlSerializer writes the set: the players and the enemy manager data build
        /// their serializable forms first, and only then is the list copied into playerDataArray.
        /// </summary>
        public void BeforeSerializeIn()
        {
           for (int i = 0; i < m_playerReplayData.Count; i++)
               m_playerReplayData[i].BeforeSerializeIn();

           enemyManagerData.BeforeSerializeIn();

           playerDataArray = m_playerReplayData.ToArray();
        }

        /// <summary>
        /// Call after XmlSerializer reads the set; playerDataArray must be non-null, since the List
        /// constructor throws on null.
        /// </summary>
        public void AfterSerializeOut()
        {
           m_playerReplayData = new List<ReplayablePlayerData>(playerDataArray);

           for (int i = 0; i < m_playerReplayData.Count; i++)
              m_playerReplayData[i].AfterSerializeOut();

           if(enemyManagerData != null)
              enemyManagerData.AfterSerializeOut();
        }
    }

    public class ReplayManager : MonoBehaviour
    {
        /// <summary>
        /// PauseReplay and ResumeReplay switch between Replaying and ReplayPaused. Update sets
        /// ReplayStoppedAfterPauseTime when the clock reaches m_pauseTime, and returns to Replaying
        /// once ResumeFromPauseTime clears that limit.
        /// </summary>
        public enum State
        {
            Off,
            Recording,
            Replaying,
            ReplayPaused,
            ReplayStoppedAfterPauseTime
        }

        /// <summary>
        /// Set by the first instance to Awake; later instances leave it unchanged.
        /// </summary>
        public static ReplayManager main = null;

        public GameManagersSet gameManagersSet;

        private ReplayableEnemyManager replayableEnemyManager;

        private float m_startTime;
        /// <summary>
        /// When above 0.1, Update advances the clock only up to this time and then holds; zero
        /// means play to the end.
        /// </summary>
        private float m_pauseTime;
        /// <summary>
        /// Replay clock in seconds, exposed as currentTime; replayable objects pick their frames by
        /// it.
        /// </summary>
        private float m_timer;

        /// <summary>
        /// One-frame flags: Update clears both at the end of every frame.
        /// </summary>
        public bool startRecording;
        public bool stopRecording;
        private State m_state;

        /// <summary>
        /// When stepped, starts a replay from the saved data set, forwarding its start time to
        /// ReplayFromSave(float).
        /// </summary>
        public class ReplayFromSaveAction : Action
        {
            private float m_startTime;
            private ReplayManager m_replayManager;

            public ReplayFromSaveAction(ReplayManager replayManager, float startTime)
            {
                m_startTime = startTime;
                m_replayManager = replayManager;
            }

            protected override ActionStatus Step()
            {
                m_replayManager.ReplayFromSave(m_startTime);
                return base.Step();
            }
        }

        /// <summary>
        /// When stepped, jumps the replay to a given time through FastForwardToTime.
        /// </summary>
        public class ReplayToTimeAction : Action
        {
            private float m_timeToStop;
            private ReplayManager m_replayManager;

            public ReplayToTimeAction(ReplayManager replayManager, float timeToStop)
            {
                m_timeToStop = timeToStop;
                m_replayManager = replayManager;
            }

            protected override ActionStatus Step()
            {
                m_replayManager.FastForwardToTime(m_timeToStop);
                return base.Step();
            }
        }

        public ReplayDataSet replayDataSet = new ReplayDataSet();
      

       /// <summary>
       /// Data sets loaded ahead of time; PreloadData returns a slot index into this list and
       /// UsePreloadData selects by it.
       /// </summary>
       public List<ReplayDataSet> preloadsReplaysDataSets = new List<ReplayDataSet>();

        /// <summary>
        /// Filled by FindReplayableObjects in the player manager's order, so index i matches player
        /// data index i in the data set.
        /// </summary>
        private List<ReplayablePlayer> replayablePlayers = new List<ReplayablePlayer>();        

        public State state
        {
            get
            {
                return m_state;
            }
        }

        public float currentTime
        {
            get
            {
                return m_timer;
            }
        }

        void Awake()
        {
            if (main == null)
            {
                main = this;
            }
        }

        /// <summary>
        /// Thins a key frame list by dropping a middle frame B when A→B and B→C point the same way
        /// (normalized dot above 0.99, both steps over 0.01) or both steps together are under 0.01.
        /// The first and last frames are always kept. Example: positions (0,0),(1,0),(2,0),(3,0)
        /// give (0,0),(2,0),(3,0). (1,0) is dropped, and (2,0) stays because the skipping stops one
        /// frame before the end.
        /// </summary>
        private List<TransformKeyFrame> OptimizeTransformKeyFrameList(TransformKeyFrame[] originalTransformFrames)
        {
            List<TransformKeyFrame> transformKeyFrames = new List<TransformKeyFrame>();

         if (originalTransformFrames.Length == 0)
            return transformKeyFrames;
         else if (originalTransformFrames.Length == 1)
         {
            transformKeyFrames.Add(originalTransformFrames[0]);
            return transformKeyFrames;
         }

         TransformKeyFrame A = originalTransformFrames[0];
         TransformKeyFrame B = originalTransformFrames[1];

         transformKeyFrames.Add(A);

         int pointIndex = 1;
         while (pointIndex < originalTransformFrames.Length - 1)
         {
            TransformKeyFrame C = originalTransformFrames[pointIndex + 1];
            bool repeat = true;
            // Keeps sliding B and C forward while B stays redundant; not sliding past the
            // second-to-last index leaves the final frame for the closing add.
            while (repeat)
            {
               repeat = false;
               Vector2 vecAB = (B.m_position - A.m_position);
               Vector2 vecBC = (C.m_position - B.m_position);
               float dot = Vector2.Dot(vecAB.normalized, vecBC.normalized);

               float magABmillion = (vecAB).magnitude;
               float magBCmillion = (vecBC).magnitude;

               float totalMagABC = magABmillion + magBCmillion;

               if ((dot > 0.99f && magABmillion > 0.01f && magBCmillion > 0.01f) || totalMagABC < 0.01f)
               {
                  // B citizen is useless let's delete it
                  if (pointIndex < originalTransformFrames.Length - 2)
                  {
                     // we check that the next movement is not the same or invalid
                     pointIndex++;
                     B = C;
                     C = originalTransformFrames[pointIndex + 1];
                     repeat = true;
                  }
               }
            }

            transformKeyFrames.Add(B);
            pointIndex++;
            A = B;
            B = C;
         }

         if (originalTransformFrames.Length > 1)
            transformKeyFrames.Add(B);

         return transformKeyFrames;
      }

      /// <summary>
      /// Same thinning as OptimizeTransformKeyFrameList, but it tests the change in velocity
      /// between frames instead of the change in position.
      /// </summary>
      private List<RigidbodyKeyFrame> OptimizeRigidbodyKeyFrameList(RigidbodyKeyFrame[] originalRigidbodyFrames)
      {
         List<RigidbodyKeyFrame> rigidbodyKeyFrames = new List<RigidbodyKeyFrame>();

         if (originalRigidbodyFrames.Length == 0)
            return rigidbodyKeyFrames;
         else if (originalRigidbodyFrames.Length == 1)
         {
            rigidbodyKeyFrames.Add(originalRigidbodyFrames[0]);
            return rigidbodyKeyFrames;
         }

         RigidbodyKeyFrame A = originalRigidbodyFrames[0];
         RigidbodyKeyFrame B = originalRigidbodyFrames[1];

         rigidbodyKeyFrames.Add(A);

         int pointIndex = 1;
         while (pointIndex < originalRigidbodyFrames.Length - 1)
         {
            RigidbodyKeyFrame C = originalRigidbodyFrames[pointIndex + 1];
            bool repeat = true;
            while (repeat)
            {
               repeat = false;
               Vector2 speedAB = (B.m_velocity - A.m_velocity);
               Vector2 speedBC = (C.m_velocity - B.m_velocity);
               float dot = Vector2.Dot(speedAB.normalized, speedBC.normalized);

               float magABmillion = (speedAB).magnitude;
               float magBCmillion = (speedBC).magnitude;

               float totalMagABC = magABmillion + magBCmillion;

               if ((dot > 0.99f && magABmillion > 0.01f && magBCmillion > 0.01f) || totalMagABC < 0.01f)
               {
                  // B citizen is useless let's delete it
                  if (pointIndex < originalRigidbodyFrames.Length - 2)
                  {
                     // we check that the next movement is not the same or invalid
                     pointIndex++;
                     B = C;
                     C = originalRigidbodyFrames[pointIndex + 1];
                     repeat = true;
                  }
               }
            }

            rigidbodyKeyFrames.Add(B);
            pointIndex++;
            A = B;
            B = C;
         }

         if (originalRigidbodyFrames.Length > 1)
            rigidbodyKeyFrames.Add(B);

         return rigidbodyKeyFrames;
      }

      //Static
      public static ReplayManager GenerateGameObject()
      {
            GameObject gameObject = new GameObject();
            ReplayManager ret = gameObject.AddComponent<ReplayManager>();
            return ret;
      }

	  /// <summary>
	  /// The clock never moves while paused. With m_pauseTime above 0.1 it moves until it reaches
	  /// that time, then the state becomes ReplayStoppedAfterPauseTime. Otherwise it moves by
	  /// Time.deltaTime and a held state goes back to Replaying. It also moves while Off;
	  /// ReplayFromSave resets it.
	  /// </summary>
	  void Update()
        {
            // Example: limit 5, clock 4.98, deltaTime 0.033 gives clock 5.013; next frame 5.013 is
            // not below 5, so the state becomes held and the clock stays at 5.013.
            if (m_pauseTime > 0.1f && m_state != State.ReplayPaused)
            {
                if (m_timer < m_pauseTime)
                {
                    m_timer += Time.deltaTime;
                }
                else
                {
                    m_state = State.ReplayStoppedAfterPauseTime;
                }
            }
            else
            {
                if (m_state != State.ReplayPaused)
                {
                    m_timer += Time.deltaTime;
                    if (m_state == State.ReplayStoppedAfterPauseTime)
                    {
                        m_state = State.Replaying;
                    }
                }
            }

            // Objects are still updated while paused or held, with an unchanged clock;
            // replayableEnemyManager must already be set by FindReplayableObjects.
            if (state != State.Off)
            {
                replayableEnemyManager.DoUpdate();
                for (int i = 0; i < replayablePlayers.Count; i++)
                    replayablePlayers[i].DoUpdate();
            }

            switch (state)
            {
                case State.Off:
                    {
                        break;
                    }
                case State.Recording:
                    {
                        break;
                    }
                case State.Replaying:
                    {
                        // Only a running replay can end here; paused and held states skip this
                        // check. Ending resets the clock and the pause limit for the next start.
                        if(m_timer > replayDataSet.replayDuration)
                        { 
                            for(int i = 0; i < replayablePlayers.Count; ++i)
                                replayablePlayers[i].StopReplaying();
                            replayableEnemyManager.StopReplaying();
                            m_timer = 0.0f;
                            m_pauseTime = 0.0f;
                            m_state = State.Off;
                        }
                     break;
                    }
            }

            startRecording = false;
            stopRecording = false;        
        }       

        /// <summary>
        /// Restarts playback at time zero and clears any pause limit. Each player stops recording
        /// and gets its player data by index, or null past the end of the set. The enemy manager
        /// gets the enemy data.
        /// </summary>
        public void ReplayFromSave()
        {
            for (int i = 0; i < replayablePlayers.Count; i++)
            {
                replayablePlayers[i].StopRecording();
                replayablePlayers[i].StartReplaying(this, replayDataSet.GetPlayerData(i));
            }

            replayableEnemyManager.StopRecording();
            replayableEnemyManager.StartReplaying(this, replayDataSet.GetEnemyManagerData());
            m_timer = 0.0f;
            m_pauseTime = 0.0f;
            m_state = State.Replaying;
        }

        public void ReplayFromSave(float startTime)
        {
            ReplayFromSave();
            m_startTime = startTime;
        }

        /// <summary>
        /// Has effect only while Replaying, as ResumeReplay does only from ReplayPaused, so neither
        /// touches a held replay.
        /// </summary>
        public void PauseReplay()
        {
            if (m_state == State.Replaying)
                m_state = State.ReplayPaused;
        }

        public void ResumeReplay()
        {
            if (m_state == State.ReplayPaused)
                m_state = State.Replaying;
        }

        /// <summary>
        /// Restarts, sets the clock straight to stopTime and updates all objects once so they jump
        /// there at once, then sets the limit so Update holds. Example: stopTime 12 gives clock 12
        /// and limit 12, and the next Update finds 12 not below 12 and holds. A stopTime of 0.1 or
        /// less sets no hold.
        /// </summary>
        public void FastForwardToTime(float stopTime)
        {
            ReplayFromSave();
            m_timer = stopTime;
            replayableEnemyManager.DoUpdate();
            for (int i = 0; i < replayablePlayers.Count; i++)
                replayablePlayers[i].DoUpdate();

            m_pauseTime = stopTime;
        }

        /// <summary>
        /// Restarts and plays in real time from zero, holding when the clock reaches stopTime.
        /// </summary>
        public void ReplayToTime(float stopTime)
        {
            ReplayFromSave();
            m_pauseTime = stopTime;
        }

        /// <summary>
        /// Clearing the limit lets the next Update switch a held replay back to Replaying and keep
        /// advancing.
        /// </summary>
        public void ResumeFromPauseTime()
        {
            m_pauseTime = 0.0f;
        }

        /// <summary>
        /// Stops the objects only; state and clock are left as they are.
        /// </summary>
        public void StopReplay()
        {
            for (int i = 0; i < replayablePlayers.Count; i++)
                replayablePlayers[i].StopReplaying();
            replayableEnemyManager.StopReplaying();
        }

        /// <summary>
        /// The file name is the last '/' segment of the current level name followed by replayId;
        /// for example, level "World1/Level3" with id 2 gives Level32.txt.
        /// </summary>
        public void SaveData(int replayId)
        {
            //Insertar nombre del nivel actual
            string[] parts = GameMode.current.levelScheduler.currentlevelName.Split('/');
            

            string fileName = "Assets/Resources/NotGameStuff/Replays/" +
                               parts[parts.Length - 1] +
                               replayId +
                               ".txt";

            SaveData(fileName);
        }

        /// <summary>
        /// Same folder and level part, with the local time formatted as yyyy-MM-dd HHmmss so each
        /// save gets its own file.
        /// </summary>
        public void SaveLastData()
        {
            string[] parts = GameMode.current.levelScheduler.currentlevelName.Split('/');


            string fileName = "Assets/Resources/NotGameStuff/Replays/" +
                               parts[parts.Length - 1] +
                               " - " +
                               System.DateTime.Now.ToString("yyyy-MM-dd HHmmss") + 
                               ".txt";

            SaveData(fileName);
        }

        /// <summary>
        /// Writes replayDataSet as XML to filePath, overwriting any existing file.
        /// BeforeSerializeIn runs first because XmlSerializer reads only the public arrays and
        /// serializableData fields that it fills.
        /// </summary>
        public void SaveData(string filePath)
        {
            replayDataSet.BeforeSerializeIn();
            StreamWriter fileWriter = File.CreateText(filePath);
            XmlSerializer serializer = new XmlSerializer(typeof(ReplayDataSet));
            serializer.Serialize(fileWriter, replayDataSet);
            fileWriter.Close();
        }

        /// <summary>
        /// slotIndex must be a valid index into preloadsReplaysDataSets; FindReplayableObjects runs
        /// first so the player and enemy lists match the current scene.
        /// </summary>
        public void UsePreloadData(int slotIndex)
        {
            FindReplayableObjects();
            replayDataSet = preloadsReplaysDataSets[slotIndex];
        }

        public void LoadData(int replayId)
        {
            FindReplayableObjects();
            replayDataSet = SerializeOutData(replayId);
        }

        /// <summary>
        /// Loads a set by id into preloadsReplaysDataSets and returns the slot that UsePreloadData
        /// takes.
        /// </summary>
        public int PreloadData(int replayId)
        {
            FindReplayableObjects();

            int index = -1;

            for (int i = 0; i < preloadsReplaysDataSets.Count && index != -1; i++)
            {
                if (preloadsReplaysDataSets[i] != null)
                { 
                   index = i; 
                }
            }           

            ReplayDataSet dataSet = SerializeOutData(replayId);

            if (index != -1)
            {
                preloadsReplaysDataSets[index] = dataSet;
                return index;
            }
            else
            { 
                preloadsReplaysDataSets.Add(dataSet);
                return preloadsReplaysDataSets.Count - 1;
            }
        }


        /// <summary>
        /// Same as PreloadData(int), but for a resource path that SerializeOutData normalizes.
        /// </summary>
        public int PreloadData(string replayPath)
        {
            FindReplayableObjects();

            int index = -1;

            for (int i = 0; i < preloadsReplaysDataSets.Count && index != -1; i++)
            {
                if (preloadsReplaysDataSets[i] != null)
                {
                    index = i;
                }
            }

            ReplayDataSet dataSet = SerializeOutData(replayPath);

            if (index != -1)
            {
                preloadsReplaysDataSets[index] = dataSet;
                return index;
            }
            else
            {
                preloadsReplaysDataSets.Add(dataSet);
                return preloadsReplaysDataSets.Count - 1;
            }
        }

        /// <summary>
        /// Maps an id to a resource name; for example, 7 gives replay7.txt, which SerializeOutData
        /// trims to replay7.
        /// </summary>
        public ReplayDataSet SerializeOutData(int replayId)
        {
           return SerializeOutData("replay" + replayId + ".txt"); 
        }

        /// <summary>
        /// Resources.Load takes a path relative to a Resources folder and without an extension, so
        /// one leading slash and a .txt suffix are stripped. For example, "/replay7.txt" becomes
        /// "Replays/replay7", or "NotGameStuff/Replays/replay7" in the trailer stage. If no asset
        /// is found, Resources.Load returns null and reading file.text throws.
        /// </summary>
        public ReplayDataSet SerializeOutData(string replayPath)
        {
            FindReplayableObjects();
           
            if (replayPath.StartsWith("/") || replayPath.StartsWith("\\") )
                replayPath = replayPath.Remove(0, 1);

            if (replayPath.EndsWith(".txt"))
                replayPath = replayPath.Substring(0, replayPath.Length - ".txt".Length);

            string path;
            if (TestSettings.Get().trailerStage)
                path = "NotGameStuff/Replays/" + replayPath;
            else
                path = "Replays/" + replayPath;

            Debug.Log("Nos vamos con: " + path);
            TextAsset file = (TextAsset)Resources.Load(path, typeof(TextAsset));

            StringReader reader = new StringReader(file.text);

            XmlSerializer serializer = new XmlSerializer(typeof(ReplayDataSet));

            ReplayDataSet ret = (ReplayDataSet)serializer.Deserialize(reader) as ReplayDataSet;

            reader.Close();

            // Deserialization fills only the public arrays; this rebuilds the private lists that
            // the replay code reads.
            ret.AfterSerializeOut();

            return ret;

        }

      /// <summary>
      /// Rebuilds the ReplayablePlayer list from the first numPlayers2 players and finds the enemy
      /// manager's ReplayableEnemyManager, falling back to GameManagersSet.main. Each call also
      /// appends one empty ReplayablePlayerData per player to the current replayDataSet.
      /// </summary>
      private void FindReplayableObjects()
      {
         replayablePlayers.Clear();
         if (gameManagersSet == null)
            gameManagersSet = GameManagersSet.main;

         for (int i = 0; i < gameManagersSet.playerManager.numPlayers2; i++)
         {
            ReplayablePlayer current = gameManagersSet.playerManager.allPlayers[i].GetComponent<ReplayablePlayer>();
            replayablePlayers.Add(current);
            replayDataSet.AddPlayerData(new ReplayablePlayerData());
         }

         replayableEnemyManager = gameManagersSet.enemyManager.GetComponent<ReplayableEnemyManager>();
      }

      /// <summary>
      /// The Generate methods wrap the calls above in Action objects so they can be scheduled with
      /// other actions.
      /// </summary>
      public Action GenerateReplayToTime(float stopTime)
        {
            return new ReplayToTimeAction(this, stopTime);
        }

        public Action GenerateResumeFromPauseTime()
        {
            return new DelegateAction(ResumeFromPauseTime);
        }

        public Action GenerateReplayFromSaveAction()
        {
            return new ReplayFromSaveAction(this, 0.0f);
        }

        public Action GenerateReplayFromSaveAction(float startTime)
        {
            return new ReplayFromSaveAction(this, startTime);
        }

        public Action GenerateStopReplayAction()
        {
            return new DelegateAction(StopReplay);
        }

        //No debería de usarse, todo será a través de preload
        public Action GenerateLoadAction(int replayId)
        {
            return new DelegateActionInt(LoadData, replayId);
        }

        /// <summary>
        /// The argument is passed to UsePreloadData as a slot index.
        /// </summary>
        public Action GenerateUsePreloadDataAction(int replayId)
        {
            return new DelegateActionInt(UsePreloadData, replayId);
        }
    }
}
