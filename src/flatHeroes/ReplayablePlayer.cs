using UnityEngine;

namespace flatHeroes
{
	/// <summary>
	/// Sits on a player. Records its moves, attacks, dashes and deaths while the ReplayManager asks
	/// for recording, and plays a recording back on the player on the ReplayManager's clock.
	/// </summary>
	public class ReplayablePlayer : MonoBehaviour, ReplayableObject<ReplayablePlayerData>
	{
		private PlayerStats m_owner;
		private ReplayManager m_replayManager;
		private ReplayablePlayerData m_data = new ReplayablePlayerData();
		private bool m_recording;
		private bool m_replaying;

		/// <summary>
		/// Looked up on first use: a replay scenario can drive its players in the frame they are made.
		/// </summary>
		private PlayerStats owner
		{
			get
			{
				if (m_owner == null)
				{
					m_owner = GetComponent<PlayerStats>();
				}
				return m_owner;
			}
		}

		/// <summary>
		/// The game's ReplayableEnemyManager starts and ends the recording. While recording outside a
		/// replay the ReplayManager does not drive this, so it samples itself once a frame.
		/// </summary>
		void LateUpdate()
		{
			if (m_recording && m_replayManager.state == ReplayManager.State.Off)
			{
				DoUpdate();
			}
		}

		public void DoUpdate()
		{
			if (m_replaying)
			{
				DoUpdateReplaying();
			}
			else if (m_recording)
			{
				m_data.m_transformFrames.AddProgressFrame(TransformKeyFrame.GenerateKeyFrameFor(m_replayManager.currentTime, transform), 0.0f);
			}
		}

		private void DoUpdateReplaying()
		{
			float time = m_replayManager.currentTime;
			TransformKeyFrame.Apply(transform, m_data.m_transformFrames.GetNextFrameProgress(time));

			while (m_data.m_attackFrames.GetNextFrameOneShot(time) != null)
			{
				owner.c_attackCircle.TriggerAttack();
			}

			ReplayablePlayerData.DashKeyFrame dash;
			while ((dash = m_data.m_dashFrames.GetNextFrameOneShot(time)) != null)
			{
				owner.c_playerMovement.StartDashing(dash.m_direction);
			}

			while (m_data.m_dieFrames.GetNextFrameOneShot(time) != null)
			{
				owner.c_dieAndRespawn.Die(owner, PlayerStats.KillCause.Replay);
			}
		}

		public bool IsRecording()
		{
			return m_recording;
		}

		public bool IsReplaying()
		{
			return m_replaying;
		}

		/// <summary>
		/// A replay held by PauseReplay or by its stop time counts as paused.
		/// </summary>
		public bool IsReplayPaused()
		{
			return m_replaying && (m_replayManager.state == ReplayManager.State.ReplayPaused || m_replayManager.state == ReplayManager.State.ReplayStoppedAfterPauseTime);
		}

		public void RegisterAttack()
		{
			if (m_recording)
			{
				m_data.m_attackFrames.AddFrame(new ReplayablePlayerData.AttackKeyFrame(m_replayManager.currentTime));
			}
		}

		public void RegisterDash(Vector3 direction)
		{
			if (m_recording)
			{
				m_data.m_dashFrames.AddFrame(new ReplayablePlayerData.DashKeyFrame(m_replayManager.currentTime, direction));
			}
		}

		public void RegisterDie(PlayerStats killer, PlayerStats.KillCause cause)
		{
			if (m_recording)
			{
				m_data.m_dieFrames.AddFrame(new ReplayablePlayerData.PlayerDieKeyFrame(m_replayManager.currentTime));
			}
		}

		/// <summary>
		/// Starts a new recording object, so a replay loaded earlier is never overwritten.
		/// </summary>
		public void StartRecording(ReplayManager replayManager)
		{
			StopReplaying();
			m_replayManager = replayManager;
			m_data = new ReplayablePlayerData();
			m_recording = true;
		}

		public ReplayablePlayerData GetRecordedData()
		{
			return m_data;
		}

		/// <summary>
		/// Null data (a replay with fewer players) leaves this player out of the replay.
		/// </summary>
		public void StartReplaying(ReplayManager replayManager, ReplayablePlayerData replayData)
		{
			StopRecording();
			m_replayManager = replayManager;
			m_replaying = replayData != null;
			if (m_replaying)
			{
				m_data = replayData;
				m_data.StartFromBeginning();
			}
		}

		public void StopRecording()
		{
			m_recording = false;
		}

		public void StopReplaying()
		{
			m_replaying = false;
		}
	}
}
