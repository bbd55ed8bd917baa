using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Shakes a transform around the local position it has when the action starts, in x and y,
	/// for duration seconds (sine swings with a random phase per axis, fading out), and puts it
	/// back there when it ends or is stopped.
	/// </summary>
	public class ShakeAction : Action
	{
		public Transform target;
		public float duration;
		public Vector2 speed;
		public Vector2 range;

		Vector2 m_phase;
		Vector3 m_origin;

		public ShakeAction(Transform target, float duration, Vector2 speed, Vector2 range)
		{
			this.target = target;
			this.duration = duration;
			this.speed = speed;
			this.range = range;
		}

		protected override void OnStart()
		{
			m_origin = target.localPosition;
			m_phase = new Vector2(Random.Range(0f, Mathf.PI * 2f), Random.Range(0f, Mathf.PI * 2f));
		}

		protected override void OnFinish()
		{
			base.OnFinish();
			target.localPosition = m_origin;
		}

		protected override void OnStop()
		{
			target.localPosition = m_origin;
		}

		protected override ActionStatus Step()
		{
			float t = GetActiveTime();
			if (t >= duration)
			{
				return ActionStatus.Stopped;
			}
			float fade = 1f - t / duration;
			target.localPosition = m_origin + new Vector3(Mathf.Sin(t * speed.x + m_phase.x) * range.x, Mathf.Sin(t * speed.y + m_phase.y) * range.y, 0f) * fade;
			return ActionStatus.Started;
		}
	}
}
