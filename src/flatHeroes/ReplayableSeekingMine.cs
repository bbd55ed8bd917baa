/*
 * Connects a SeekingMine to its recording. RegisterExplosion adds a frame stamped with the current
 * replay time, but only while recording. DoUpdateReplaying passes the next due one-shot frame, or
 * null, to Apply, so it fires at most one explosion per update.
 */
namespace flatHeroes
{
	/// <summary>
	/// Replay driver for a SeekingMine: records when it exploded and sets the explosion off again when
	/// replaying.
	/// </summary>
	public class ReplayableSeekingMine : ReplayableEnemy
	{
		ReplayableSeekingMineData m_castedData;
		SeekingMine m_castedOwner;

		public ReplayableSeekingMine(Enemy owner, ReplayableEnemyManager replayableEnemyManager) : base(owner, replayableEnemyManager)
		{
			m_castedData = new ReplayableSeekingMineData();
			m_currentReplayData = m_castedData;
			// `as` leaves m_castedOwner null if the owner is not a SeekingMine.
			m_castedOwner = owner as SeekingMine;
		}

		public override void DoUpdateReplaying()
		{
			base.DoUpdateReplaying();
			ReplayableSeekingMineData.MineExplosionKeyFrame.Apply(m_castedOwner, m_castedData.m_explosionFrames.GetNextFrameOneShot(m_currentReplayManager.currentTime));
		}

		protected override void SetReplayData(ReplayableEnemyData replayData)
		{
			base.SetReplayData(replayData);
			// Loaded data replaces the fresh object from the constructor, and the cast field
			// tracks it.
			m_castedData = replayData as ReplayableSeekingMineData;
		}

		public void RegisterExplosion()
		{
			if (IsRecording())
			{
				m_castedData.m_explosionFrames.AddFrame(ReplayableSeekingMineData.MineExplosionKeyFrame.Generate(m_currentReplayManager.currentTime));
			}
		}
	}
}
