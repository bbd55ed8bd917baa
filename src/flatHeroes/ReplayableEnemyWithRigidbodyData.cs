using System;

namespace flatHeroes
{
	/// <summary>
	/// Recording kind named in replay files for this enemy; it carries the base enemy frames, so
	/// files that name it load and play like a plain enemy.
	/// </summary>
	public class ReplayableEnemyWithRigidbodyData : ReplayableEnemyData
	{
		[Serializable]
		public class SerializableReplayableEnemyWithRigidbodyData : SerializableReplayableEnemyData
		{
			public SerializableReplayableEnemyWithRigidbodyData()
			{
			}

			public SerializableReplayableEnemyWithRigidbodyData(ReplayableEnemyWithRigidbodyData replayData) : base(replayData)
			{
			}
		}

		public override void BeforeSerializeIn()
		{
			serializableData = new SerializableReplayableEnemyWithRigidbodyData(this);
		}
	}
}
