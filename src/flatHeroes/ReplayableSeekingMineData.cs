/*
 * Adds a one-shot list of explosion times to the base enemy recording. Key frames carry only their
 * time, and Apply sets off the mine for a non-null frame and ignores null. The XmlIgnore list goes
 * through SerializableReplayableSeekingMineData as an array when saving, and FillInfo rebuilds it
 * when loading.
 */
using System;
using System.Xml.Serialization;

namespace flatHeroes
{
	/// <summary>
	/// A SeekingMine's recording: the base frames plus when it exploded.
	/// </summary>
	public class ReplayableSeekingMineData : ReplayableEnemyData
	{
		[XmlIgnore]
		public ReplayKeyFrameListOneShot<MineExplosionKeyFrame> m_explosionFrames = new ReplayKeyFrameListOneShot<MineExplosionKeyFrame>();

		[Serializable]
		public class MineExplosionKeyFrame : ReplayKeyFrame
		{
			/// <summary>
			/// Parameterless, as XmlSerializer requires for deserialising.
			/// </summary>
			public MineExplosionKeyFrame()
			{
			}

			protected MineExplosionKeyFrame(float time) : base(time)
			{
			}

			public static MineExplosionKeyFrame Generate(float time)
			{
				return new MineExplosionKeyFrame(time);
			}

			public static void Apply(SeekingMine target, MineExplosionKeyFrame keyFrame)
			{
				if (keyFrame != null)
				{
					target.TriggerExplosion();
				}
			}
		}

		[Serializable]
		public class SerializableReplayableSeekingMineData : SerializableReplayableEnemyData
		{
			public MineExplosionKeyFrame[] explosionFrames;

			public SerializableReplayableSeekingMineData()
			{
			}

			public SerializableReplayableSeekingMineData(ReplayableSeekingMineData replayData) : base(replayData)
			{
				explosionFrames = replayData.m_explosionFrames.ToArray();
			}

			public override void FillInfo(ReplayableEnemyData replayData)
			{
				// The cast throws when the target isn't a ReplayableSeekingMineData.
				base.FillInfo(replayData);
				((ReplayableSeekingMineData)replayData).m_explosionFrames.FromArray(explosionFrames);
			}
		}

		public override void Clear()
		{
			base.Clear();
			// The extra list must be reset together with the base frames, or old explosions would
			// replay.
			m_explosionFrames.Clear();
		}

		public override void StartFromBeginning()
		{
			base.StartFromBeginning();
			// Rewinds the explosion list so its one-shot frames can fire again from the start.
			m_explosionFrames.StartFromBeginning();
		}

		public override void BeforeSerializeIn()
		{
			serializableData = new SerializableReplayableSeekingMineData(this);
		}
	}
}
