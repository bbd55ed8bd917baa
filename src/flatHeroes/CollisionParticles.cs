/*
 * Two pooled one-shot particle bursts that differ only in speed scaling: the bullet variant
 * multiplies the start speed by 5. Setup places the burst at the origin facing the normal, applies
 * the colour, emits 100 particles and starts a delayed action that returns the instance to its
 * pool. Each nested SetupAction stores the burst parameters; when it runs, it takes an instance
 * from the pool, sets it up and stops after that single step.
 */
using UnityEngine;
using lemon;

namespace flatHeroes {
public class BulletCollisionParticles : LemonObject {

	public ParticleSystem wallCollisionParticles;

	private ParticleSystem.MainModule m_particlesMainModule;

	private Action m_removeAfterDelayAction;

	protected override void Awake()
	{
		base.Awake();

		m_particlesMainModule = wallCollisionParticles.main;

		// Built once and reused for every burst. It returns the instance to the pool after 1.3 ×
		// the particle duration, e.g. 1.3 s for a 1 s system, so the last particles can finish
		// first.
		m_removeAfterDelayAction = new DelayedAction(new AddInstanceToPoolAction<BulletCollisionParticles>(InstancePoolManager<BulletCollisionParticles>.Get(), this), m_particlesMainModule.duration * 1.3F);
	}


	public override void SetColor(Color color)
	{
		wallCollisionParticles.startColor = color;

		base.SetColor(color);
	}

	public void Setup(Vector3 origin, Vector3 normal, Color color)
	{
		Setup(origin, normal, 1f, color);
	}

	public void Setup(Vector3 origin, Vector3 normal, float startSpeedMultiplier, Color color)
	{


		// A multiplier of 1 becomes a start speed multiplier of 5.
		m_particlesMainModule.startSpeedMultiplier = startSpeedMultiplier * 5f;

		transform.position = origin;
		// LookRotation turns the burst's forward axis along the surface normal.
		transform.rotation = Quaternion.LookRotation(normal);
		
		SetColor(color);
		
		wallCollisionParticles.Emit(100);
		
		m_removeAfterDelayAction.Execute();
	}

	public class SetupAction : Action {

		private Vector3 m_origin;
		private Vector3 m_normal;
		private float m_startSpeedMultiplier;
		private Color m_color;

		public SetupAction(Vector3 origin, Vector3 normal, float startSpeedMultiplier, Color color) {
			Set(origin, normal, startSpeedMultiplier, color);
		}


		/// <summary>
		/// Set lets one action object be reused with new values instead of making a new one.
		/// </summary>
		public void Set(Vector3 origin, Vector3 normal, float startSpeedMultiplier, Color color)
		{
			m_origin = origin;
			m_normal = normal;
			m_startSpeedMultiplier = startSpeedMultiplier;
			m_color = color;
		}
		
		protected override ActionStatus Step () {
			BulletCollisionParticles particles = InstancePoolManager<BulletCollisionParticles>.Get().GetInstance();
			particles.Setup(m_origin, m_normal, m_startSpeedMultiplier, m_color);
			
			// Returning Stopped after the first step makes each execution produce exactly one
			// burst.
			return ActionStatus.Stopped;
		}
	}

}

public class CollisionParticles : LemonObject {

	public ParticleSystem wallCollisionParticles;

	private ParticleSystem.MainModule m_particlesMainModule;

	private Action m_removeAfterDelayAction;

	protected override void Awake()
	{
		base.Awake();

		m_particlesMainModule = wallCollisionParticles.main;

		m_removeAfterDelayAction = new DelayedAction(new AddInstanceToPoolAction<CollisionParticles>(InstancePoolManager<CollisionParticles>.Get(), this), m_particlesMainModule.duration * 1.3F);
	}


	public override void SetColor(Color color)
	{
		wallCollisionParticles.startColor = color;

		base.SetColor(color);
	}

	public void Setup(Vector3 origin, Vector3 normal, Color color)
	{
		Setup(origin, normal, 1f, color);
	}

	public void Setup(Vector3 origin, Vector3 normal, float startSpeedMultiplier, Color color)
	{
		// Unlike the bullet variant, the multiplier is applied as given.
		m_particlesMainModule.startSpeedMultiplier = startSpeedMultiplier;

		transform.position = origin;
		transform.rotation = Quaternion.LookRotation(normal);
		
		SetColor(color);
		
		wallCollisionParticles.Emit(100);
		
		m_removeAfterDelayAction.Execute();
	}

	public class SetupAction : Action {

		private Vector3 m_origin;
		private Vector3 m_normal;
		private float m_startSpeedMultiplier;
		private Color m_color;

		public SetupAction(Vector3 origin, Vector3 normal, float startSpeedMultiplier, Color color) {
			Set(origin, normal, startSpeedMultiplier, color);
		}


		public void Set(Vector3 origin, Vector3 normal, float startSpeedMultiplier, Color color)
		{
			m_origin = origin;
			m_normal = normal;
			m_startSpeedMultiplier = startSpeedMultiplier;
			m_color = color;
		}
		
		protected override ActionStatus Step () {
			// Each run takes a fresh pooled instance, which goes back to the pool after its delay.
			CollisionParticles particles = InstancePoolManager<CollisionParticles>.Get().GetInstance();
			particles.Setup(m_origin, m_normal, m_startSpeedMultiplier, m_color);
			
			return ActionStatus.Stopped;
		}
	}

}
}
