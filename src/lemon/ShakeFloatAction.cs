using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Produces a single shake value for duration seconds: a sine of the given speed and range
	/// with a random phase, fading out linearly to zero. The owner reads it with GetShake.
	/// </summary>
	public class ShakeFloatAction : Action
	{
		public float duration;
		public float speed;
		public float range;

		float m_phase;
		float m_shake;

		public ShakeFloatAction(float duration, float speed, float range)
		{
			Set(duration, speed, range);
		}

		public void Set(float duration, float speed, float range)
		{
			this.duration = duration;
			this.speed = speed;
			this.range = range;
		}

		public float GetShake()
		{
			return m_shake;
		}

		protected override void OnStart()
		{
			m_phase = Random.Range(0f, Mathf.PI * 2f);
			m_shake = 0f;
		}

		protected override void OnFinish()
		{
			base.OnFinish();
			m_shake = 0f;
		}

		protected override void OnStop()
		{
			m_shake = 0f;
		}

		protected override ActionStatus Step()
		{
			float t = GetActiveTime();
			if (t >= duration)
			{
				m_shake = 0f;
				return ActionStatus.Stopped;
			}
			m_shake = Mathf.Sin(t * speed + m_phase) * range * (1f - t / duration);
			return ActionStatus.Started;
		}
	}
}
