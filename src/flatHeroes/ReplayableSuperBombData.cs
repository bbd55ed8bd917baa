using System;
using System.Xml.Serialization;

namespace flatHeroes
{
	/// <summary>
	/// A SuperBomb's recording: the base frames plus when it exploded. The player who set it off is not kept.
	/// </summary>
	public class ReplayableSuperBombData : ReplayableEnemyData
	{
		[XmlIgnore]
		public ReplayKeyFrameListOneShot<ExplosionKeyFrame> m_explosionFrames = new ReplayKeyFrameListOneShot<ExplosionKeyFrame>();

		[Serializable]
		public class ExplosionKeyFrame : ReplayKeyFrame
		{
			public ExplosionKeyFrame()
			{
			}

			protected ExplosionKeyFrame(float time) : base(time)
			{
			}

			public static ExplosionKeyFrame Generate(float time)
			{
				return new ExplosionKeyFrame(time);
			}

			public static void Apply(SuperBomb target, ExplosionKeyFrame keyFrame)
			{
				if (keyFrame != null)
				{
					target.TriggerExplosion(null);
				}
			}
		}

		[Serializable]
		public class SerializableReplayableSuperBombData : SerializableReplayableEnemyData
		{
			public ExplosionKeyFrame[] explosionFrames;

			public SerializableReplayableSuperBombData()
			{
			}

			public SerializableReplayableSuperBombData(ReplayableSuperBombData replayData) : base(replayData)
			{
				explosionFrames = replayData.m_explosionFrames.ToArray();
			}

			public override void FillInfo(ReplayableEnemyData replayData)
			{
				base.FillInfo(replayData);
				((ReplayableSuperBombData)replayData).m_explosionFrames.FromArray(explosionFrames);
			}
		}

		public override void Clear()
		{
			base.Clear();
			m_explosionFrames.Clear();
		}

		public override void StartFromBeginning()
		{
			base.StartFromBeginning();
			m_explosionFrames.StartFromBeginning();
		}

		public override void BeforeSerializeIn()
		{
			serializableData = new SerializableReplayableSuperBombData(this);
		}
	}
}
