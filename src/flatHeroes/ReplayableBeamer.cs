/*
 * Pauses and resumes a Beamer's own behaviour during replay. When ReplayManager.currentTime has
 * not changed since the previous replay update, it calls Pause once, and it calls Resume once the
 * time moves again.
 */
using UnityEngine;

namespace flatHeroes
{
   public class ReplayableBeamer : ReplayableEnemy
   {
      private Beamer m_castedOwner;
      private float m_lastReplayTime = 0.0f;
      private bool m_hasPaused;

      public ReplayableBeamer(Enemy owner, ReplayableEnemyManager replayableEnemyManager) :
         base(owner, replayableEnemyManager)
      {
         m_castedOwner = owner as Beamer;
      }

      public override void DoUpdateReplaying()
      {
         base.DoUpdateReplaying();
         float currentTime = m_currentReplayManager.currentTime;
         // Mathf.Approximately treats tiny float differences between clock readings as no change.
         if (Mathf.Approximately(m_lastReplayTime, currentTime))
         {
            if (!m_hasPaused)
            {
               m_hasPaused = true;
               m_castedOwner.Pause();
            }
         }
         else if(m_hasPaused)
         {
            m_hasPaused = false;
            m_castedOwner.Resume();
         }

         m_lastReplayTime = currentTime;
      }
   }
}
