// Stand-in for Unity's ParticleSystem and the legacy ParticleEmitter/ParticleRenderer: particles are counted
// over their lifetimes (scaled time) and never drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		readonly List<float> m_deaths = new List<float>();
		bool m_playing;
		float m_duration = 5f, m_startSpeedMultiplier = 1f, m_startLifetime = 5f;

		public Color startColor = Color.white;
		public float startSize = 1f;
		public float startRotation;

		public struct MainModule
		{
			readonly ParticleSystem m_system;
			internal MainModule(ParticleSystem system) { m_system = system; }
			public float duration { get { return m_system.m_duration; } }
			public float startSpeedMultiplier { get { return m_system.m_startSpeedMultiplier; } set { m_system.m_startSpeedMultiplier = value; } }
		}

		public MainModule main { get { return new MainModule(this); } }
		public bool isPlaying { get { return m_playing; } }
		public int particleCount { get { m_deaths.RemoveAll(d => d <= Time.time); return m_deaths.Count; } }

		/// <summary>
		/// Play only raises the flag. Unlike Unity, nothing is emitted over time, so particles come
		/// only from Emit.
		/// </summary>
		public void Play() { m_playing = true; }
		public void Stop() { m_playing = false; }
		public void Emit(int count) { for (int i = 0; i < count; i++) m_deaths.Add(Time.time + m_startLifetime); }

		// Restarts the system and runs it forward by t seconds, then leaves it paused, as Unity does.
		public void Simulate(float t, bool withChildren)
		{
			// t is ignored here: particles are cleared and none are emitted, unlike Unity, which
			// advances the system by t.
			m_deaths.Clear();
			m_playing = false;
			if (withChildren)
				foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true)) if (child != this) child.Simulate(t, false);
		}
	}

	public class ParticleEmitter : Component
	{
		readonly List<float> m_deaths = new List<float>();
		public float minEnergy = 3f, maxEnergy = 3f;
		public float minEmission = 50f, maxEmission = 50f;

		public int particleCount { get { m_deaths.RemoveAll(d => d <= Time.time); return m_deaths.Count; } }

		public void Emit() { Emit(Mathf.RoundToInt(Random.Range(minEmission, maxEmission))); }
		public void Emit(int count) { for (int i = 0; i < count; i++) m_deaths.Add(Time.time + Random.Range(minEnergy, maxEnergy)); }
	}

	public class ParticleRenderer : Renderer { }
}
