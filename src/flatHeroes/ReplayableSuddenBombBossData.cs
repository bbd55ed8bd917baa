/*
 * Adds two one-shot lists of position key frames to the base enemy recording: one for mini bomb
 * drops and one for big explosions. Both use PositionKeyFrame, which holds a time and a world
 * position and has no Apply; the replay driver reads m_position itself. BeforeSerializeIn copies
 * both XmlIgnore lists into SerializableReplayableSuddenBombBossData arrays, and FillInfo loads
 * them back.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace flatHeroes
{
	/// <summary>
	/// A SuddenBombBoss's recording: the base frames plus where it dropped each mini bomb and where
	/// its big explosion went off.
	/// </summary>
	public class ReplayableSuddenBombBossData : ReplayableEnemyData
	{
		[XmlIgnore]
		public ReplayKeyFrameListOneShot<PositionKeyFrame> m_spawnBombFrames = new ReplayKeyFrameListOneShot<PositionKeyFrame>();
		[XmlIgnore]
		public ReplayKeyFrameListOneShot<PositionKeyFrame> m_bigExplosionFrames = new ReplayKeyFrameListOneShot<PositionKeyFrame>();

		[Serializable]
		public class PositionKeyFrame : ReplayKeyFrame
		{
			public Vector3 m_position;

			/// <summary>
			/// Parameterless, as XmlSerializer requires for deserialising.
			/// </summary>
			public PositionKeyFrame()
			{
			}

			protected PositionKeyFrame(float time, Vector3 position) : base(time)
			{
				m_position = position;
			}

			public static PositionKeyFrame Generate(float time, Vector3 position)
			{
				return new PositionKeyFrame(time, position);
			}
		}

		[Serializable]
		public class SerializableReplayableSuddenBombBossData : SerializableReplayableEnemyData
		{
			public PositionKeyFrame[] spawnBombFrames;
			public PositionKeyFrame[] bigExplosionFrames;

			public SerializableReplayableSuddenBombBossData()
			{
			}

			public SerializableReplayableSuddenBombBossData(ReplayableSuddenBombBossData replayData) : base(replayData)
			{
				spawnBombFrames = replayData.m_spawnBombFrames.ToArray();
				bigExplosionFrames = replayData.m_bigExplosionFrames.ToArray();
			}

			public override void FillInfo(ReplayableEnemyData replayData)
			{
				base.FillInfo(replayData);
				// The cast throws when the target isn't a ReplayableSuddenBombBossData.
				ReplayableSuddenBombBossData data = (ReplayableSuddenBombBossData)replayData;
				data.m_spawnBombFrames.FromArray(spawnBombFrames);
				data.m_bigExplosionFrames.FromArray(bigExplosionFrames);
			}
		}

		public override void Clear()
		{
			base.Clear();
			// Both extra lists are reset together with the base frames, so no old bomb or
			// explosion replays.
			m_spawnBombFrames.Clear();
			m_bigExplosionFrames.Clear();
		}

		public override void StartFromBeginning()
		{
			base.StartFromBeginning();
			// Each list is rewound on its own, since the two advance separately during a replay.
			m_spawnBombFrames.StartFromBeginning();
			m_bigExplosionFrames.StartFromBeginning();
		}

		public override void BeforeSerializeIn()
		{
			serializableData = new SerializableReplayableSuddenBombBossData(this);
		}
	}
}
