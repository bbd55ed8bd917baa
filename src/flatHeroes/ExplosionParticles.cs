/*
 * Pooled burst of wall-collision particles. Awake caches the system's main module and builds a
 * delayed action that hands this instance back to its ExplosionParticles pool. Each Setup call
 * places, orients, scales and colors the object, emits 100 particles and starts that delay.
 */
using UnityEngine;
using System;
using lemon;
using Rewired;

namespace flatHeroes
{
    public class ExplosionParticles : LemonObject
	{
		public ParticleSystem wallCollisionParticles;
        
        private ParticleSystem.MainModule m_particlesMainModule;
		private lemon.Action m_removeAfterDelayAction;

		protected override void Awake()
		{
            base.Awake();

            m_particlesMainModule = wallCollisionParticles.main;
            // Setup
            m_removeAfterDelayAction = new DelayedAction(new AddInstanceToPoolAction<ExplosionParticles>(InstancePoolManager<ExplosionParticles>.Get(), this), m_particlesMainModule.duration * 1.3f);
		}

        public override void SetColor(Color color)
        {
            wallCollisionParticles.startColor = color;

            base.SetColor(color);
        }

		public void Setup(Vector3 origin, Vector3 normal, Color color)
		{
			Setup(origin, 1f, normal, 1f, color);
		}

		public void Setup(Vector3 origin, float particleSize, Vector3 normal, float startSpeedMultiplier, Color color)
		{
            // MainModule is a view onto the live system, so setting the cached copy still takes
            // effect.
            m_particlesMainModule.startSpeedMultiplier = startSpeedMultiplier;

			// Setup position and rotation
			this.transform.position = origin;
			this.transform.rotation = Quaternion.LookRotation(normal);
			this.transform.localScale = Vector3.one*particleSize;
            
            SetColor(color);

            wallCollisionParticles.Emit(100);

            m_removeAfterDelayAction.Execute();
		}
	}
}
