using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Rings that burst out of a player: a small subtle one (joining) and a wide wave (winning a
	/// match). Each call gives an action that fires a fresh pulse when it runs.
	/// </summary>
	public class PlayerPulseEffects : MonoBehaviour
	{
		public bool initialized { get; private set; }

		private PlayerStats m_owner;
		private Circle m_ring;
		private ActionList m_pulse = new ActionList();

		public void Init(PlayerStats player)
		{
			m_owner = player;
			if (m_ring == null)
			{
				m_ring = Circle.GenerateGameObject();
				m_ring.name = "pulse ring";
				m_ring.numSegments = 48;
				m_ring.space = 0;
				m_ring.gameObject.SetActive(false);
			}
			initialized = true;
		}

		public Action PulseSubtleExecuteAction()
		{
			return new DelegateAction(delegate { Pulse(0.7f, 0.35f); });
		}

		public Action WaveMatchEndExecuteAction()
		{
			return new DelegateAction(delegate { Pulse(3.0f, 0.8f); });
		}

		private void Pulse(float radius, float time)
		{
			m_pulse.Stop();
			m_pulse.Clear();
			m_ring.transform.position = m_owner.transform.position + Vector3.back * 0.01f;
			m_ring.inRadius = 0;
			m_ring.outRadius = 0;
			m_ring.Init();
			m_ring.color = m_owner.GetColor();
			m_pulse.Add(new ActivateGameObject(m_ring.gameObject, true));
			m_pulse.Add(m_ring.Expand(0, 0, radius, radius, time, 1.5f, 0.1f, Ease.OutCubic));
			m_pulse.Add(new ActivateGameObject(m_ring.gameObject, false));
			m_pulse.Execute();
		}
	}
}
