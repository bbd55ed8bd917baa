/*
 * Connects a SuperBomb to its recording. RegisterExplosion adds a time-stamped frame, but only
 * while recording. DoUpdateReplaying hands the next due frame, or null, to Apply, which fires at
 * most one explosion per update.
 */
namespace flatHeroes
{
	/// <summary>
	/// Replay driver for a SuperBomb: records when it exploded and sets the explosion off again when
	/// replaying.
	/// </summary>
	public class ReplayableSuperBomb : ReplayableEnemy
	{
		ReplayableSuperBombData m_castedData;
		SuperBomb m_castedOwner;

		public ReplayableSuperBomb(Enemy owner, ReplayableEnemyManager replayableEnemyManager) : base(owner, replayableEnemyManager)
		{
			m_castedData = new ReplayableSuperBombData();
			m_currentReplayData = m_castedData;
			// `as` leaves m_castedOwner null if the owner is not a SuperBomb.
			m_castedOwner = owner as SuperBomb;
		}

		public override void DoUpdateReplaying()
		{
			base.DoUpdateReplaying();
			ReplayableSuperBombData.BombExplosionKeyFrame.Apply(m_castedOwner, m_castedData.m_explosionFrames.GetNextFrameOneShot(m_currentReplayManager.currentTime));
		}

		protected override void SetReplayData(ReplayableEnemyData replayData)
		{
			base.SetReplayData(replayData);
			// Loaded data replaces the fresh object from the constructor.
			m_castedData = replayData as ReplayableSuperBombData;
		}

		public void RegisterExplosion()
		{
			if (IsRecording())
			{
				m_castedData.m_explosionFrames.AddFrame(ReplayableSuperBombData.BombExplosionKeyFrame.Generate(m_currentReplayManager.currentTime));
			}
		}
	}
}
