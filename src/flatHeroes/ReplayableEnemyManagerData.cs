/*
 * Holds a replay's enemy spawns as a one-shot list of SpawnEnemyKeyFrame, each carrying the
 * spawned enemy's ReplayableEnemyData, so one object holds the whole enemy side of a replay.
 * BeforeSerializeIn prepares each spawned enemy's data and then copies the list into
 * serializableData. AfterSerializeOut restores the list first and then each enemy's data.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace flatHeroes
{
   public class ReplayableEnemyManagerData : ReplayData
   {
      [XmlIgnore]
      public ReplayKeyFrameListOneShot<SpawnEnemyKeyFrame> m_spawnEnemyFrames;

      public SerializableReplayableEnemyManagerData serializableData;//Used for serialization purposes

      [Serializable]
      public class SpawnEnemyKeyFrame : ReplayKeyFrame
      {
         public Enemy.Type m_enemyType;
         public Vector2 m_position;
         public Vector2 m_spawnUp;
         /// <summary>
         /// Holds the enemy's own data object, not a copy, because Generate takes it from
         /// GetRecordedData; frames recorded after the spawn therefore end up here.
         /// </summary>
         public ReplayableEnemyData m_enemyData;

         public SpawnEnemyKeyFrame()
         {

         }

         protected SpawnEnemyKeyFrame(float time, Enemy.Type enemyType, Vector3 position, Vector3 spawnUp, ReplayableEnemyData enemyData)
         : base(time)
         {
            m_enemyType = enemyType;
            // Assigning a Vector3 to a Vector2 keeps x and y and drops z.
            m_position = position;
            m_spawnUp = spawnUp;
            m_enemyData = enemyData;
         }

         public static SpawnEnemyKeyFrame Generate(float time, Enemy.Type enemyType, Vector3 position, Vector3 spawnUp, ReplayableEnemy spawnedReplayableEnemy)
         {
            return new SpawnEnemyKeyFrame(time, enemyType, position, spawnUp, spawnedReplayableEnemy.GetRecordedData());
         }

         /// <summary>
         /// Does nothing for a null frame; otherwise finds the ReplayableEnemyManager on the
         /// EnemyManager's GameObject and spawns the enemy with its data and the given delay.
         /// </summary>
         public static void Apply(EnemyManager target, SpawnEnemyKeyFrame keyFrame, float spawnedWithDelay)
         {
            if (keyFrame == null)
               return;

            ReplayableEnemyManager rMore = target.GetComponent<ReplayableEnemyManager>();

            rMore.SpawnReplayEnemy(keyFrame.m_enemyType, keyFrame.m_position, keyFrame.m_spawnUp, keyFrame.m_enemyData, spawnedWithDelay);
         }
      }

      [Serializable]
      public class SerializableReplayableEnemyManagerData
      {
         public SpawnEnemyKeyFrame[] spawnEnemyFrames;

         public SerializableReplayableEnemyManagerData()
         {
         }

         public SerializableReplayableEnemyManagerData(ReplayableEnemyManagerData replayData)
         {
            spawnEnemyFrames = replayData.m_spawnEnemyFrames.ToArray();
         }

         public void FillInfo(ReplayableEnemyManagerData replayData)
         {
            replayData.m_spawnEnemyFrames.FromArray(spawnEnemyFrames);
         }
      }

      public ReplayableEnemyManagerData()
      {
         m_spawnEnemyFrames = new ReplayKeyFrameListOneShot<SpawnEnemyKeyFrame>();
      }

      public void Clear()
      {
         m_spawnEnemyFrames.Clear();
      }

      public void StartFromBeginning()
      {
         m_spawnEnemyFrames.StartFromBeginning();
      }

      /// <summary>
      /// Each enemy's data is prepared before the list is copied, so every frame in the array
      /// carries its serializableData; null frames are skipped.
      /// </summary>
      public override void BeforeSerializeIn()
      {
         List<SpawnEnemyKeyFrame> enemyFrames = m_spawnEnemyFrames.keyframes;
         for (int i = 0; i < enemyFrames.Count; ++i)
         {
            if (enemyFrames[i] != null)
            {
               enemyFrames[i].m_enemyData.BeforeSerializeIn();
            }
         }
         serializableData = new SerializableReplayableEnemyManagerData(this);
      }

      /// <summary>
      /// The list is restored before the loop because the loop reads the restored frames.
      /// </summary>
      public override void AfterSerializeOut()
      {
         serializableData.FillInfo(this);
         List<SpawnEnemyKeyFrame> enemyFrames = m_spawnEnemyFrames.keyframes;
         for (int i = 0; i < enemyFrames.Count; ++i)
         {
            if (enemyFrames[i] != null)
            {
               enemyFrames[i].m_enemyData.AfterSerializeOut();
            }
         }
      }

   }


}
