/*
 * Connects a SuddenBombBoss to its recording. While recording, RegisterSpawnBomb and
 * RegisterBigExplosion store the current replay time together with a position. While replaying,
 * DoUpdateReplaying drains every due frame of each list, so several bombs dropped in one update
 * all spawn again at their recorded places.
 */
using UnityEngine;

namespace flatHeroes
{
	/// <summary>
	/// Replay driver for a SuddenBombBoss: records where it dropped its mini bombs and set off its big
	/// explosion, and repeats both at the same places when replaying.
	/// </summary>
	public class ReplayableSuddenBombBoss : ReplayableEnemy
	{
		ReplayableSuddenBombBossData m_castedData;
		SuddenBombBoss m_castedOwner;

		public ReplayableSuddenBombBoss(Enemy owner, ReplayableEnemyManager replayableEnemyManager) : base(owner, replayableEnemyManager)
		{
			m_castedData = new ReplayableSuddenBombBossData();
			m_currentReplayData = m_castedData;
			// `as` leaves m_castedOwner null if the owner is not a SuddenBombBoss.
			m_castedOwner = owner as SuddenBombBoss;
		}

		public override void DoUpdateReplaying()
		{
			base.DoUpdateReplaying();
			float time = m_currentReplayManager.currentTime;
			ReplayableSuddenBombBossData.PositionKeyFrame frame;
			// Loops until no frame is due, so several frames can be used in one update; within
			// that update the bombs spawn before the explosions.
			while ((frame = m_castedData.m_spawnBombFrames.GetNextFrameOneShot(time)) != null)
			{
				m_castedOwner.SpawnMiniBomb(frame.m_position);
			}
			while ((frame = m_castedData.m_bigExplosionFrames.GetNextFrameOneShot(time)) != null)
			{
				m_castedOwner.TriggerExplosion(frame.m_position);
			}
		}

		protected override void SetReplayData(ReplayableEnemyData replayData)
		{
			base.SetReplayData(replayData);
			// Loaded data replaces the fresh object from the constructor.
			m_castedData = replayData as ReplayableSuddenBombBossData;
		}

		public void RegisterSpawnBomb(Vector3 position)
		{
			if (IsRecording())
			{
				m_castedData.m_spawnBombFrames.AddFrame(ReplayableSuddenBombBossData.PositionKeyFrame.Generate(m_currentReplayManager.currentTime, position));
			}
		}

		public void RegisterBigExplosion(Vector3 position)
		{
			if (IsRecording())
			{
				m_castedData.m_bigExplosionFrames.AddFrame(ReplayableSuddenBombBossData.PositionKeyFrame.Generate(m_currentReplayManager.currentTime, position));
			}
		}
	}
}
