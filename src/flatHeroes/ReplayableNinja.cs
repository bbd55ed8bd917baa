namespace flatHeroes
{
	/// <summary>
	/// Replay driver for a Ninja or MegaNinja: records each decided bouncing path and feeds it back
	/// through SetPath when replaying.
	/// </summary>
	public class ReplayableNinja : ReplayableEnemy
	{
		ReplayableNinjaData m_castedData;

		public ReplayableNinja(Enemy owner, ReplayableEnemyManager replayableEnemyManager) : base(owner, replayableEnemyManager)
		{
			m_castedData = new ReplayableNinjaData();
			m_currentReplayData = m_castedData;
		}

		public override void DoUpdateReplaying()
		{
			base.DoUpdateReplaying();
			ReplayableNinjaData.PathKeyFrame.Apply(m_owner, m_castedData.m_pathFrames.GetNextFrameOneShot(m_currentReplayManager.currentTime));
		}

		protected override void SetReplayData(ReplayableEnemyData replayData)
		{
			base.SetReplayData(replayData);
			m_castedData = replayData as ReplayableNinjaData;
		}

		public void RegisterDecidedPath(System.Collections.Generic.List<UnityEngine.Vector3> path)
		{
			if (IsRecording())
			{
				m_castedData.m_pathFrames.AddFrame(ReplayableNinjaData.PathKeyFrame.Generate(m_currentReplayManager.currentTime, path));
			}
		}
	}
}
