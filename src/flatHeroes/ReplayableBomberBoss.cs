/*
 * Replays a BomberBoss without the base replay step, passing an extra -0.1 argument when applying
 * its transform frame; recording is left to the base class.
 */
using UnityEngine;

namespace flatHeroes
{
   public class ReplayableBomberBoss : ReplayableEnemy
   {
      private BomberBoss m_castedOwner;

      public ReplayableBomberBoss(Enemy owner, ReplayableEnemyManager replayableEnemyManager) :
         base(owner, replayableEnemyManager)
      {
         m_castedOwner = owner as BomberBoss;
      }

      public override void DoUpdateRecording()
      {
         base.DoUpdateRecording();
      }

      public override void DoUpdateReplaying()
      {
         TransformKeyFrame.Apply(m_transform, m_currentReplayData.m_transformFrames.GetNextFrameProgress(m_currentReplayManager.currentTime), -0.1f);
         ReplayableEnemyData.DieKeyFrame.Apply(m_owner, m_currentReplayData.m_dieFrames.GetNextFrameOneShot(m_currentReplayManager.currentTime));
      }
   }
}
