using System;
using UnityEngine;

namespace flatHeroes
{
	/// <summary>
	/// Velocity of a body on the play plane at a replay time.
	/// </summary>
	[Serializable]
	public class RigidbodyKeyFrame : ReplayKeyFrame
	{
		public Vector2 m_velocity;

		public RigidbodyKeyFrame()
		{
		}

		protected RigidbodyKeyFrame(float time, Vector2 velocity)
			: base(time)
		{
			m_velocity = velocity;
		}

		public override ReplayKeyFrame InterpolateTo(ReplayKeyFrame next, float t)
		{
			RigidbodyKeyFrame other = next as RigidbodyKeyFrame;
			if (other == null)
			{
				return base.InterpolateTo(next, t);
			}
			return new RigidbodyKeyFrame(Mathf.Lerp(m_time, other.m_time, t), Vector2.Lerp(m_velocity, other.m_velocity, t));
		}
	}
}
