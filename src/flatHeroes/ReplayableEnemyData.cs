/*
 * Holds one enemy's replay frames: a progress list of transform frames and a one-shot list of die
 * frames. Both lists are XmlIgnore, so BeforeSerializeIn copies them into serializableData as
 * arrays and AfterSerializeOut copies them back. Subclasses extend both the data and its
 * serializable form, and XmlInclude lists them so XmlSerializer accepts them where the base type
 * is declared.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

namespace flatHeroes
{
   [XmlInclude(typeof(ReplayableEnemyWithRigidbodyData))]
   [XmlInclude(typeof(ReplayableNinjaData))]
   [XmlInclude(typeof(ReplayableTargeterData))]
   [XmlInclude(typeof(ReplayableSeekingMineData))]
   [XmlInclude(typeof(ReplayableSuperBombData))]
   [XmlInclude(typeof(ReplayableMinigunData))]
   [XmlInclude(typeof(ReplayableFollowerTrailBossData))]
   [XmlInclude(typeof(ReplayableSuddenBombBossData))]
   public class ReplayableEnemyData : ReplayData
   {
      [XmlIgnore]
      public ReplayKeyFrameListProgress<TransformKeyFrame> m_transformFrames;
      [XmlIgnore]
      public ReplayKeyFrameListOneShot<DieKeyFrame> m_dieFrames;

      public SerializableReplayableEnemyData serializableData;//Used for serialization purposes

      [Serializable]
      public class DieKeyFrame : ReplayKeyFrame
      {
         /// <summary>
         /// Private, so XmlSerializer does not write it; Apply does not read it and picks a killer
         /// from the scene.
         /// </summary>
         private PlayerStats m_killer;

         /// <summary>
         /// A public parameterless constructor lets XmlSerializer create frames when loading.
         /// </summary>
         public DieKeyFrame()
         {

         }

         protected DieKeyFrame(float time, PlayerStats killer)
         : base(time)
         {
            m_killer = killer;
         }

         public static DieKeyFrame Generate(float time, PlayerStats killer)
         {
            return new DieKeyFrame(time, killer);
         }

         /// <summary>
         /// Kills the enemy when a frame is given. The closest player gets the kill only if it is
         /// attacking and within 0.65 units; for example, an attacking player 0.5 away gets it, and
         /// one 0.8 away gives null.
         /// </summary>
         public static void Apply(Enemy target, DieKeyFrame keyFrame)
         {
            if (keyFrame != null)
            {
               PlayerStats closestPlayer = target.FindClosestPlayer();
               if (closestPlayer != null)
               {
                  if (!closestPlayer.c_attackCircle.IsAttacking() || Vector3.Distance(closestPlayer.transform.position, target.transform.position) > 0.65f)
                  {
                     closestPlayer = null;
                  }
               }

               target.Die(closestPlayer, -1, Enemy.DieCause.Unknown);
            }
         }
      }

      /// <summary>
      /// Array-based copy of the frame lists for XmlSerializer; subclass forms add their own fields
      /// and override FillInfo.
      /// </summary>
      [Serializable]
      [XmlInclude(typeof(ReplayableEnemyWithRigidbodyData.SerializableReplayableEnemyWithRigidbodyData))]
      [XmlInclude(typeof(ReplayableNinjaData.SerializableReplayableNinjaData))]
      [XmlInclude(typeof(ReplayableTargeterData.SerializableReplayableTargeterData))]
      [XmlInclude(typeof(ReplayableSeekingMineData.SerializableReplayableSeekingMineData))]
      [XmlInclude(typeof(ReplayableSuperBombData.SerializableReplayableSuperBombData))]
      [XmlInclude(typeof(ReplayableMinigunData.SerializableReplayableMinigunData))]
      [XmlInclude(typeof(ReplayableFollowerTrailBossData.SerializableReplayableFollowerTrailBossData))]
      [XmlInclude(typeof(ReplayableSuddenBombBossData.SerializableReplayableSuddenBombBossData))]
      public class SerializableReplayableEnemyData
      {        
         public TransformKeyFrame[] transformFrames;
         public DieKeyFrame[] dieFrames;

         public SerializableReplayableEnemyData()
         {
         }

         public SerializableReplayableEnemyData(ReplayableEnemyData replayData)
         {
            transformFrames = replayData.m_transformFrames.ToArray();
            dieFrames = replayData.m_dieFrames.ToArray();       
         }

         /// <summary>
         /// Loads the arrays back into the frame lists of the given data, the reverse of the
         /// copying constructor.
         /// </summary>
         public virtual void FillInfo(ReplayableEnemyData replayData)//Get the info from the serializatio variable and fill the other variables
         {
            replayData.m_transformFrames.FromArray(transformFrames);
            replayData.m_dieFrames.FromArray(dieFrames);        
         }
      }

      public ReplayableEnemyData()
      {
         m_transformFrames = new ReplayKeyFrameListProgress<TransformKeyFrame>();
         m_dieFrames = new ReplayKeyFrameListOneShot<DieKeyFrame>();
      }

      public virtual void Clear()
      {
         m_transformFrames.Clear();
         m_dieFrames.Clear();
      }

      public virtual void StartFromBeginning()
      {
         m_transformFrames.StartFromBeginning();
         m_dieFrames.StartFromBeginning();
      }

      /// <summary>
      /// Replaces serializableData on each call; run before XmlSerializer writes.
      /// </summary>
      public override void BeforeSerializeIn()
      {
         serializableData = new SerializableReplayableEnemyData(this);
      }

      /// <summary>
      /// serializableData must be set, as it is after a load.
      /// </summary>
      public override void AfterSerializeOut()
      {
         serializableData.FillInfo(this);
      }
   }


}
