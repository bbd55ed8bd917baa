/*
 * Adds a one-shot list of explosion times to the base enemy recording. Apply sets off the bomb for
 * a non-null frame. The XmlIgnore list is copied into SerializableReplayableSuperBombData as an
 * array for saving, and FillInfo loads it back.
 */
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
		public ReplayKeyFrameListOneShot<BombExplosionKeyFrame> m_explosionFrames = new ReplayKeyFrameListOneShot<BombExplosionKeyFrame>();

		[Serializable]
		public class BombExplosionKeyFrame : ReplayKeyFrame
		{
			/// <summary>
			/// Parameterless, as XmlSerializer requires for deserialising.
			/// </summary>
			public BombExplosionKeyFrame()
			{
			}

			protected BombExplosionKeyFrame(float time) : base(time)
			{
			}

			public static BombExplosionKeyFrame Generate(float time)
			{
				return new BombExplosionKeyFrame(time);
			}

			public static void Apply(SuperBomb target, BombExplosionKeyFrame keyFrame)
			{
				if (keyFrame != null)
				{
					// A frame holds no player, so the replayed explosion is set off with null.
					target.TriggerExplosion(null);
				}
			}
		}

		[Serializable]
		public class SerializableReplayableSuperBombData : SerializableReplayableEnemyData
		{
			public BombExplosionKeyFrame[] explosionFrames;

			public SerializableReplayableSuperBombData()
			{
			}

			public SerializableReplayableSuperBombData(ReplayableSuperBombData replayData) : base(replayData)
			{
				explosionFrames = replayData.m_explosionFrames.ToArray();
			}

			public override void FillInfo(ReplayableEnemyData replayData)
			{
				// The cast throws when the target isn't a ReplayableSuperBombData.
				base.FillInfo(replayData);
				((ReplayableSuperBombData)replayData).m_explosionFrames.FromArray(explosionFrames);
			}
		}

		public override void Clear()
		{
			base.Clear();
			// The extra list is reset together with the base frames, so no old explosion replays.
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
