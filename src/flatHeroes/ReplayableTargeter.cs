/*
 * Record and replay support for a Targeter enemy. While recording, it stores explosion and
 * ready-to-travel key frames stamped with the replay time. While replaying, it applies those
 * frames as the clock advances and pauses the Targeter whenever the replay clock stands still.
 */
using UnityEngine;
using lemon;

namespace flatHeroes {
	public class ReplayableTargeter : ReplayableEnemy {
		
		ReplayableTargeterData m_castedData;
        Targeter m_castedOwner;

        float m_lastReplayTime;
        bool m_hasPaused;

		public ReplayableTargeter( Enemy owner, ReplayableEnemyManager replayableEnemyManager) : base( owner, replayableEnemyManager ) {
			m_castedData = new ReplayableTargeterData();
			m_currentReplayData = m_castedData;
            // Null when the owner is not a Targeter.
            m_castedOwner = owner as Targeter;
		}

		public override void DoUpdateRecording() {
			base.DoUpdateRecording();
		}

        public override void DoUpdateReplaying() {
            base.DoUpdateReplaying();

            // Update key frames
            ReplayableTargeterData.ExplosionKeyFrame.Apply( m_castedOwner, m_castedData.m_explosionFrames.GetNextFrameOneShot( m_currentReplayManager.currentTime ) );
            ReplayableTargeterData.ReadyToTravelKeyFrame.Apply( m_castedOwner, m_castedData.m_readyToTravelFrames.GetNextFrameOneShot( m_currentReplayManager.currentTime ) );


            float time = m_currentReplayManager.currentTime;
            // A time equal to the last update's means the replay is paused; m_hasPaused makes
            // Pause and Resume fire once per change instead of on every update.
            if ( Mathf.Approximately (m_lastReplayTime, time ) ) {
                if ( !m_hasPaused ) {
                    m_hasPaused = true;
                    m_castedOwner.Pause();
                }
            } else {
                if ( m_hasPaused ) {
                    m_hasPaused = false;
                    m_castedOwner.Resume();
                }
            } 
            
            m_lastReplayTime = time;
        }

		protected override void SetReplayData(ReplayableEnemyData replayData) {
			base.SetReplayData(replayData);
			// The typed data is replaced with the loaded replay's, so frames are read from it
			// during replay.
			m_castedData = replayData as ReplayableTargeterData;
		}

        /// <summary>
        /// Frames are stored only while recording; calls at any other time are ignored.
        /// </summary>
        public void RegisterGetReadyToTravel() {
            if ( IsRecording() ) {
                m_castedData.m_readyToTravelFrames.AddFrame( ReplayableTargeterData.ReadyToTravelKeyFrame.Generate( m_currentReplayManager.currentTime ) );
            }
        }

        public void RegisterExplosion() {
            if ( IsRecording() ) {
                m_castedData.m_explosionFrames.AddFrame( ReplayableTargeterData.ExplosionKeyFrame.Generate( m_currentReplayManager.currentTime ) );
            }
        }

	}

}
