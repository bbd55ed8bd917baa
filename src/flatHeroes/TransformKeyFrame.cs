using System;
using UnityEngine;

namespace flatHeroes
{
	/// <summary>
	/// Position on the play plane and the turn around z, local to the parent so a replay plays in
	/// whichever scenario holds it. Depth is left to the object, or given when applying.
	/// </summary>
	[Serializable]
	public class TransformKeyFrame : ReplayKeyFrame
	{
		public Vector2 m_position;
		public float m_angle;

		public TransformKeyFrame()
		{
		}

		protected TransformKeyFrame(float time, Vector2 position, float angle)
			: base(time)
		{
			m_position = position;
			m_angle = angle;
		}

		public static TransformKeyFrame GenerateKeyFrameFor(float time, Transform transform)
		{
			return new TransformKeyFrame(time, transform.localPosition, transform.localRotation.eulerAngles.z);
		}

		/// <summary>
		/// A null frame leaves the transform as it is.
		/// </summary>
		public static void Apply(Transform transform, TransformKeyFrame keyFrame)
		{
			if (keyFrame != null)
			{
				Apply(transform, keyFrame, transform.localPosition.z);
			}
		}

		public static void Apply(Transform transform, TransformKeyFrame keyFrame, float depth)
		{
			if (keyFrame == null)
			{
				return;
			}
			transform.localPosition = new Vector3(keyFrame.m_position.x, keyFrame.m_position.y, depth);
			Vector3 euler = transform.localRotation.eulerAngles;
			transform.localRotation = Quaternion.Euler(euler.x, euler.y, keyFrame.m_angle);
		}

		public override ReplayKeyFrame InterpolateTo(ReplayKeyFrame next, float t)
		{
			TransformKeyFrame other = next as TransformKeyFrame;
			if (other == null)
			{
				return base.InterpolateTo(next, t);
			}
			return new TransformKeyFrame(Mathf.Lerp(m_time, other.m_time, t), Vector2.Lerp(m_position, other.m_position, t), m_angle + (Mathf.Repeat(other.m_angle - m_angle + 180f, 360f) - 180f) * Mathf.Clamp01(t));
		}
	}
}
