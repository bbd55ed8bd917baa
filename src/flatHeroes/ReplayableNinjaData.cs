/*
 * Adds a one-shot list of path key frames to the base enemy recording, each frame holding the
 * points of one path. The list is XmlIgnore, so BeforeSerializeIn copies it into a
 * SerializableReplayableNinjaData as an array, and FillInfo loads that array back into a data
 * object. Clear and StartFromBeginning reset the list together with the base frames.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace flatHeroes
{
	/// <summary>
	/// A Ninja's recording: the base frames plus each bouncing path it decided on, so a replay dashes
	/// along the same points.
	/// </summary>
	public class ReplayableNinjaData : ReplayableEnemyData
	{
		[XmlIgnore]
		public ReplayKeyFrameListOneShot<PathKeyFrame> m_pathFrames = new ReplayKeyFrameListOneShot<PathKeyFrame>();

		[Serializable]
		public class PathKeyFrame : ReplayKeyFrame
		{
			public Vector3[] m_points;

			/// <summary>
			/// Parameterless, as XmlSerializer requires for deserialising.
			/// </summary>
			public PathKeyFrame()
			{
			}

			protected PathKeyFrame(float time, List<Vector3> points) : base(time)
			{
				// ToArray copies the points, so later changes to the caller's list don't alter the
				// recording.
				m_points = points.ToArray();
			}

			public static PathKeyFrame Generate(float time, List<Vector3> points)
			{
				return new PathKeyFrame(time, points);
			}

			/// <summary>
			/// Works for both ninja kinds; each gets its own copy of the points.
			/// </summary>
			public static void Apply(Enemy target, PathKeyFrame keyFrame)
			{
				if (keyFrame == null)
				{
					return;
				}
				// A fresh list is built on each apply; null points give an empty path.
				List<Vector3> path = new List<Vector3>(keyFrame.m_points ?? new Vector3[0]);
				// Enemies of any other type are left untouched.
				if (target is Ninja)
				{
					((Ninja)target).SetPath(path);
				}
				else if (target is MegaNinja)
				{
					((MegaNinja)target).SetPath(path);
				}
			}
		}

		[Serializable]
		public class SerializableReplayableNinjaData : SerializableReplayableEnemyData
		{
			public PathKeyFrame[] pathFrames;

			public SerializableReplayableNinjaData()
			{
			}

			public SerializableReplayableNinjaData(ReplayableNinjaData replayData) : base(replayData)
			{
				pathFrames = replayData.m_pathFrames.ToArray();
			}

			public override void FillInfo(ReplayableEnemyData replayData)
			{
				// The cast throws when the target isn't a ReplayableNinjaData.
				base.FillInfo(replayData);
				((ReplayableNinjaData)replayData).m_pathFrames.FromArray(pathFrames);
			}
		}

		public override void Clear()
		{
			base.Clear();
			m_pathFrames.Clear();
		}

		public override void StartFromBeginning()
		{
			base.StartFromBeginning();
			m_pathFrames.StartFromBeginning();
		}

		public override void BeforeSerializeIn()
		{
			serializableData = new SerializableReplayableNinjaData(this);
		}
	}
}
