using System;

namespace flatHeroes
{
	/// <summary>
	/// Recording kind named in replay files for this enemy; it carries the base enemy frames, so
	/// files that name it load and play like a plain enemy.
	/// </summary>
	public class ReplayableFollowerTrailBossData : ReplayableEnemyData
	{
		[Serializable]
		public class SerializableReplayableFollowerTrailBossData : SerializableReplayableEnemyData
		{
			public SerializableReplayableFollowerTrailBossData()
			{
			}

			public SerializableReplayableFollowerTrailBossData(ReplayableFollowerTrailBossData replayData) : base(replayData)
			{
			}
		}

		public override void BeforeSerializeIn()
		{
			serializableData = new SerializableReplayableFollowerTrailBossData(this);
		}
	}
}
