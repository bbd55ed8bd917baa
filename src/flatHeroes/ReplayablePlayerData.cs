using System;
using System.Xml.Serialization;
using UnityEngine;

namespace flatHeroes
{
	/// <summary>
	/// One player's recording: where it was, and when it attacked, dashed (and where to) and died.
	/// The arrays carry the frames in the file; the lists are the ones in use.
	/// </summary>
	public class ReplayablePlayerData : ReplayData
	{
		[XmlIgnore]
		public ReplayKeyFrameListProgress<TransformKeyFrame> m_transformFrames = new ReplayKeyFrameListProgress<TransformKeyFrame>();
		[XmlIgnore]
		public ReplayKeyFrameListOneShot<AttackKeyFrame> m_attackFrames = new ReplayKeyFrameListOneShot<AttackKeyFrame>();
		[XmlIgnore]
		public ReplayKeyFrameListOneShot<DashKeyFrame> m_dashFrames = new ReplayKeyFrameListOneShot<DashKeyFrame>();
		[XmlIgnore]
		public ReplayKeyFrameListOneShot<PlayerDieKeyFrame> m_dieFrames = new ReplayKeyFrameListOneShot<PlayerDieKeyFrame>();

		public TransformKeyFrame[] transformFrames;
		public AttackKeyFrame[] attackFrames;
		public DashKeyFrame[] dashFrames;
		public PlayerDieKeyFrame[] dieFrames;

		[Serializable]
		public class AttackKeyFrame : ReplayKeyFrame
		{
			public AttackKeyFrame()
			{
			}

			public AttackKeyFrame(float time) : base(time)
			{
			}
		}

		[Serializable]
		public class DashKeyFrame : ReplayKeyFrame
		{
			public Vector3 m_direction;

			public DashKeyFrame()
			{
			}

			public DashKeyFrame(float time, Vector3 direction) : base(time)
			{
				m_direction = direction;
			}
		}

		/// <summary>
		/// The killer is not kept: a replayed death names the player itself as killer, with the Replay cause.
		/// </summary>
		[Serializable]
		public class PlayerDieKeyFrame : ReplayKeyFrame
		{
			public PlayerDieKeyFrame()
			{
			}

			public PlayerDieKeyFrame(float time) : base(time)
			{
			}
		}

		public void StartFromBeginning()
		{
			m_transformFrames.StartFromBeginning();
			m_attackFrames.StartFromBeginning();
			m_dashFrames.StartFromBeginning();
			m_dieFrames.StartFromBeginning();
		}

		public override void BeforeSerializeIn()
		{
			transformFrames = m_transformFrames.ToArray();
			attackFrames = m_attackFrames.ToArray();
			dashFrames = m_dashFrames.ToArray();
			dieFrames = m_dieFrames.ToArray();
		}

		public override void AfterSerializeOut()
		{
			m_transformFrames.FromArray(transformFrames);
			m_attackFrames.FromArray(attackFrames);
			m_dashFrames.FromArray(dashFrames);
			m_dieFrames.FromArray(dieFrames);
		}
	}
}
