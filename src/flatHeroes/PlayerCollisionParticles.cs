using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Pooled burst of sparks where a player hits a surface. Harder hits throw more and faster
	/// sparks, and a dash doubles them. The instance returns to its pool once they are gone.
	/// </summary>
	public class PlayerCollisionParticles : LemonObject
	{
		public ParticleSystem particles;

		private ParticleSystem.MainModule m_particlesMainModule;
		private Action m_removeAfterDelayAction;

		protected override void Awake()
		{
			base.Awake();
			if (particles == null)
			{
				particles = gameObject.AddComponent<ParticleSystem>();
			}
			m_particlesMainModule = particles.main;
			m_removeAfterDelayAction = new DelayedAction(new AddInstanceToPoolAction<PlayerCollisionParticles>(InstancePoolManager<PlayerCollisionParticles>.Get(), this), m_particlesMainModule.duration * 1.3f);
		}

		public override void SetColor(Color color)
		{
			particles.startColor = color;
			base.SetColor(color);
		}

		public void Setup(Vector3 point, Vector3 normal, Vector3 relativeVelocity, bool dashed)
		{
			float speed = relativeVelocity.magnitude;
			m_particlesMainModule.startSpeedMultiplier = speed * 0.2f;
			transform.position = point;
			transform.rotation = Quaternion.LookRotation(normal);

			int count = Mathf.Clamp(Mathf.RoundToInt(speed * 3.0f), 2, 40);
			if (dashed)
			{
				count *= 2;
			}
			particles.Emit(count);
			m_removeAfterDelayAction.Execute();
		}
	}
}
