using System;

namespace flatHeroes
{
	/// <summary>
	/// Recording kind named in replay files for this enemy; it carries the base enemy frames, so
	/// files that name it load and play like a plain enemy.
	/// </summary>
	public class ReplayableMinigunData : ReplayableEnemyData
	{
		[Serializable]
		public class SerializableReplayableMinigunData : SerializableReplayableEnemyData
		{
			public SerializableReplayableMinigunData()
			{
			}

			public SerializableReplayableMinigunData(ReplayableMinigunData replayData) : base(replayData)
			{
			}
		}

		public override void BeforeSerializeIn()
		{
			serializableData = new SerializableReplayableMinigunData(this);
		}
	}
}
