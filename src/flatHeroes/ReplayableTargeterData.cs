/*
 * Adds two one-shot lists to the base enemy recording: the times the targeter exploded and the
 * times it became ready to travel. Each key frame kind holds only a time and has a static Apply
 * that calls the matching targeter method for a non-null frame and does nothing for null.
 * BeforeSerializeIn copies both XmlIgnore lists into SerializableReplayableTargeterData arrays,
 * and FillInfo loads each array back into its own list, so the two kinds stay apart.
 */
using System;
using System.Xml.Serialization;

namespace flatHeroes
{
	/// <summary>
	/// A Targeter's recording: the base frames plus when it aimed (ready to travel) and exploded.
	/// </summary>
	public class ReplayableTargeterData : ReplayableEnemyData
	{
		[XmlIgnore]
		public ReplayKeyFrameListOneShot<ExplosionKeyFrame> m_explosionFrames = new ReplayKeyFrameListOneShot<ExplosionKeyFrame>();
		[XmlIgnore]
		public ReplayKeyFrameListOneShot<ReadyToTravelKeyFrame> m_readyToTravelFrames = new ReplayKeyFrameListOneShot<ReadyToTravelKeyFrame>();

		[Serializable]
		public class ExplosionKeyFrame : ReplayKeyFrame
		{
			/// <summary>
			/// Parameterless, as XmlSerializer requires for deserialising.
			/// </summary>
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

			/// <summary>
			/// Passing the next due frame, or null, fires at most one explosion per call.
			/// </summary>
			public static void Apply(Targeter target, ExplosionKeyFrame keyFrame)
			{
				if (keyFrame != null)
				{
					target.TriggerExplosion();
				}
			}
		}

		[Serializable]
		public class ReadyToTravelKeyFrame : ReplayKeyFrame
		{
			/// <summary>
			/// Parameterless, as XmlSerializer requires for deserialising.
			/// </summary>
			public ReadyToTravelKeyFrame()
			{
			}

			protected ReadyToTravelKeyFrame(float time) : base(time)
			{
			}

			public static ReadyToTravelKeyFrame Generate(float time)
			{
				return new ReadyToTravelKeyFrame(time);
			}

			/// <summary>
			/// Calling this with a null frame does nothing, so it can take the next due frame
			/// directly.
			/// </summary>
			public static void Apply(Targeter target, ReadyToTravelKeyFrame keyFrame)
			{
				if (keyFrame != null)
				{
					target.GetReadyToTravel();
				}
			}
		}

		[Serializable]
		public class SerializableReplayableTargeterData : SerializableReplayableEnemyData
		{
			public ExplosionKeyFrame[] explosionFrames;
			public ReadyToTravelKeyFrame[] readyToTravelFrames;

			public SerializableReplayableTargeterData()
			{
			}

			public SerializableReplayableTargeterData(ReplayableTargeterData replayData) : base(replayData)
			{
				explosionFrames = replayData.m_explosionFrames.ToArray();
				readyToTravelFrames = replayData.m_readyToTravelFrames.ToArray();
			}

			public override void FillInfo(ReplayableEnemyData replayData)
			{
				base.FillInfo(replayData);
				// The cast throws when the target isn't a ReplayableTargeterData.
				ReplayableTargeterData data = (ReplayableTargeterData)replayData;
				data.m_explosionFrames.FromArray(explosionFrames);
				data.m_readyToTravelFrames.FromArray(readyToTravelFrames);
			}
		}

		public override void Clear()
		{
			base.Clear();
			// Both extra lists are reset together with the base frames, so no old event replays.
			m_explosionFrames.Clear();
			m_readyToTravelFrames.Clear();
		}

		public override void StartFromBeginning()
		{
			base.StartFromBeginning();
			// Each list is rewound on its own, since the two advance separately.
			m_explosionFrames.StartFromBeginning();
			m_readyToTravelFrames.StartFromBeginning();
		}

		public override void BeforeSerializeIn()
		{
			serializableData = new SerializableReplayableTargeterData(this);
		}
	}
}
