using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Pooled spray of sparks thrown along one direction when an attack is repelled; AttackCircle
	/// fires two of them, one to each side of the contact.
	/// </summary>
	public class AttackRepelParticles : LemonObject
	{
		public ParticleSystem particles;
		public int numParticles = 30;

		private Action m_removeAfterDelayAction;

		protected override void Awake()
		{
			base.Awake();
			if (particles == null)
			{
				particles = gameObject.AddComponent<ParticleSystem>();
			}
			m_removeAfterDelayAction = new DelayedAction(new AddInstanceToPoolAction<AttackRepelParticles>(InstancePoolManager<AttackRepelParticles>.Get(), this), particles.main.duration * 1.3f);
		}

		public override void SetColor(Color color)
		{
			particles.startColor = color;
			base.SetColor(color);
		}

		public void Setup(Vector3 origin, Vector3 direction)
		{
			transform.position = origin;
			transform.rotation = Quaternion.LookRotation(direction);
			particles.Emit(numParticles);
			m_removeAfterDelayAction.Execute();
		}
	}
}
