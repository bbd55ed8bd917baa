using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Produces a shake offset for duration seconds: each axis swings as a sine of its own speed
	/// and range, with a random phase per axis, and fades out linearly to zero. The owner reads
	/// the offset with GetShake and adds it where it wants.
	/// </summary>
	public class ShakeVector3Action : Action
	{
		public float duration;
		public Vector3 speed;
		public Vector3 range;

		Vector3 m_phase;
		Vector3 m_shake;

		public ShakeVector3Action(float duration, Vector3 speed, Vector3 range)
		{
			Set(duration, speed, range);
		}

		public void Set(float duration, Vector3 speed, Vector3 range)
		{
			this.duration = duration;
			this.speed = speed;
			this.range = range;
		}

		public Vector3 GetShake()
		{
			return m_shake;
		}

		protected override void OnStart()
		{
			m_phase = new Vector3(Random.Range(0f, Mathf.PI * 2f), Random.Range(0f, Mathf.PI * 2f), Random.Range(0f, Mathf.PI * 2f));
			m_shake = Vector3.zero;
		}

		protected override void OnFinish()
		{
			base.OnFinish();
			m_shake = Vector3.zero;
		}

		protected override void OnStop()
		{
			m_shake = Vector3.zero;
		}

		protected override ActionStatus Step()
		{
			float t = GetActiveTime();
			if (t >= duration)
			{
				m_shake = Vector3.zero;
				return ActionStatus.Stopped;
			}
			float fade = 1f - t / duration;
			m_shake = new Vector3(Mathf.Sin(t * speed.x + m_phase.x) * range.x,
			                      Mathf.Sin(t * speed.y + m_phase.y) * range.y,
			                      Mathf.Sin(t * speed.z + m_phase.z) * range.z) * fade;
			return ActionStatus.Started;
		}
	}
}
