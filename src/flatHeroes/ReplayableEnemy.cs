/*
 * Records and replays one enemy's transform and death against a ReplayManager's clock, taking its
 * recording or replaying status from its ReplayableEnemyManager. Per-frame work goes through
 * DoUpdateRecording or DoUpdateReplaying, which subclasses override, and StartRecording and
 * StartReplaying set the manager and data that these use.
 */
using UnityEngine;

namespace flatHeroes
{
   public class ReplayableEnemy : ReplayableObject<ReplayableEnemyData>
   {
      protected ReplayManager m_currentReplayManager = null;
      protected ReplayableEnemyManager m_replayableEnemyManager;
      protected ReplayableEnemyData m_currentReplayData = null;
      protected Enemy m_owner;
      protected Transform m_transform;

      /// <summary>
      /// Registers itself on the owner as its replayableEnemy and creates empty data.
      /// </summary>
      public ReplayableEnemy(Enemy owner, ReplayableEnemyManager replayableEnemyManager)
      {
         m_replayableEnemyManager = replayableEnemyManager;
         m_owner = owner;
         m_transform = m_owner.transform;
         m_owner.replayableEnemy = this;
         m_currentReplayData = new ReplayableEnemyData();
      }

      /// <summary>
      /// Samples the transform at the clock time into the progress frame list; needs a
      /// ReplayManager set by StartRecording or StartReplaying.
      /// </summary>
      public virtual void DoUpdateRecording()
      {
         m_currentReplayData.m_transformFrames.AddProgressFrame(TransformKeyFrame.GenerateKeyFrameFor(m_currentReplayManager.currentTime, m_transform), 0.0f);
      }

      /// <summary>
      /// Applies the transform frame for the clock time, then the die frame from the one-shot list;
      /// DieKeyFrame.Apply ignores null.
      /// </summary>
      public virtual void DoUpdateReplaying()
      {
         TransformKeyFrame.Apply(m_transform, m_currentReplayData.m_transformFrames.GetNextFrameProgress(m_currentReplayManager.currentTime));
         ReplayableEnemyData.DieKeyFrame.Apply(m_owner, m_currentReplayData.m_dieFrames.GetNextFrameOneShot(m_currentReplayManager.currentTime));
      }

      /// <summary>
      /// A death is written to the data only while recording; while recording or replaying, the
      /// enemy is also removed from the manager.
      /// </summary>
      public void RegisterDie(PlayerStats killer)
      {
         if (IsRecording())
         {
            m_currentReplayData.m_dieFrames.AddFrame(ReplayableEnemyData.DieKeyFrame.Generate(m_currentReplayManager.currentTime, killer));
         }

         if (IsRecording() || IsReplaying())
         {
            m_replayableEnemyManager.RemoveReplayableEnemy(this);
         }
      }



      public bool IsRecording()
      {
         return m_replayableEnemyManager.IsRecording();
      }

      /// <summary>
      /// In the TrailerImpossibleIsNothing test state, a manager that has been used to replay also
      /// counts as replaying; IsReplayingForTargeterHack leaves out that case.
      /// </summary>
      public bool IsReplaying()
      {
         bool ret = m_replayableEnemyManager.IsReplaying();

         if(TestSettings.Get().initialState == TestSettings.InitialState.TrailerImpossibleIsNothing)
            ret |= m_replayableEnemyManager.HasBeenUsedToReplay();

         return ret;
      }

      public bool IsReplayingForTargeterHack()
      {
         bool ret = m_replayableEnemyManager.IsReplaying();
         return ret;
      }

      /// <summary>
      /// Clears the existing data object rather than replacing it, so references from spawn key
      /// frames obtained through GetRecordedData keep pointing at it.
      /// </summary>
      public void StartRecording(ReplayManager replayManager)
      {
         StopReplaying();
         m_currentReplayManager = replayManager;
         m_currentReplayData.Clear();
      }

      public ReplayableEnemyData GetRecordedData()
      {
         return m_currentReplayData;
      }


      /// <summary>
      /// The new data is set before StartFromBeginning so that the read position of the new data,
      /// not the old, is reset.
      /// </summary>
      public void StartReplaying(ReplayManager replayManager, ReplayableEnemyData replayData)
      {
         StopRecording();
         SetReplayData(replayData);
         m_currentReplayManager = replayManager;
         m_currentReplayData.StartFromBeginning();
      }

      protected virtual void SetReplayData(ReplayableEnemyData replayData)
      {
         m_currentReplayData = replayData;
      }

      public void StopRecording()
      {
      }
      public void StopReplaying()
      {
      }
   }
}
