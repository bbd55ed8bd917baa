using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Owns one modifier of each ModifierType, triggers them on demand (a pinned one stays on until
	/// Reset) and runs every modifier in use each frame, including those of add-on icons.
	/// </summary>
	public class ModifierManager : MonoBehaviour
	{
		Modifier[] m_modifiers;
		List<Modifier> m_running = new List<Modifier>();
		GameObject m_iconsParent;
		float m_iconScale = 1.0f;

		static ModifierManager ms_instance = null;

		public bool pin { get; private set; }

		void Awake()
		{
			if (ms_instance == null)
			{
				ms_instance = this;
			}
		}

		public static ModifierManager Get()
		{
			if (ms_instance == null)
			{
				ms_instance = new GameObject("ModifierManager").AddComponent<ModifierManager>();
			}
			return ms_instance;
		}

		public void Init()
		{
			m_iconsParent = new GameObject("modifier icons");
			m_iconsParent.transform.parent = Game.Get().GetScenarioArea().transform;
			m_iconsParent.transform.localPosition = Vector3.zero;
			m_iconsParent.transform.localScale = Vector3.one * m_iconScale;

			m_modifiers = new Modifier[(int)ModifierType.Count];
			m_modifiers[(int)ModifierType.IncreaseSpeed] = new ModifierIncreaseSpeed();
			m_modifiers[(int)ModifierType.SlowMo] = new ModifierSlowMo();
			m_modifiers[(int)ModifierType.SwitchGravity] = new ModifierSwitchGravity();
			m_modifiers[(int)ModifierType.NoGravity] = new ModifierNoGravity();
			m_modifiers[(int)ModifierType.ExtremeBouncing] = new ModifierExtremeBouncing();
			m_modifiers[(int)ModifierType.Peace] = new ModifierPeace();
			m_modifiers[(int)ModifierType.Freeze] = new ModifierFreeze();

			for (int i = 0; i < m_modifiers.Length; i++)
			{
				m_modifiers[i].Init();
				m_modifiers[i].GetIconNode().transform.SetParent(m_iconsParent.transform, false);
			}
			pin = false;
		}

		/// <summary>
		/// A pinned trigger keeps the modifier in use past its time, until the next Reset.
		/// </summary>
		public void Trigger(ModifierType type, PlayerStats player, bool pin)
		{
			Modifier modifier = m_modifiers[(int)type];
			if (modifier.IsActive())
			{
				modifier.UnTrigger();
			}
			this.pin = pin;
			modifier.Trigger(player, pin);
			Run(modifier);
		}

		/// <summary>
		/// Called by each modifier when it is triggered, so it is stepped until it ends.
		/// </summary>
		public void Run(Modifier modifier)
		{
			if (!m_running.Contains(modifier))
			{
				m_running.Add(modifier);
			}
		}

		/// <summary>
		/// Stops every modifier in use and clears the pin.
		/// </summary>
		public void Reset()
		{
			for (int i = 0; i < m_running.Count; i++)
			{
				if (m_running[i].IsActive())
				{
					m_running[i].Stop();
				}
			}
			m_running.Clear();
			pin = false;
		}

		public void SetIconScale(float iconScale)
		{
			m_iconScale = iconScale;
			if (m_iconsParent != null)
			{
				m_iconsParent.transform.localScale = Vector3.one * iconScale;
			}
		}

		public void OnPaletteChange()
		{
			if (m_modifiers == null)
				return;
			for (int i = 0; i < m_modifiers.Length; i++)
			{
				m_modifiers[i].OnPaletteChange();
			}
		}

		void Update()
		{
			for (int i = m_running.Count - 1; i >= 0; i--)
			{
				Modifier modifier = m_running[i];
				modifier.Update();
				if (!modifier.IsActive())
				{
					m_running.Remove(modifier);
				}
			}
		}

		void LateUpdate()
		{
			for (int i = 0; i < m_running.Count; i++)
			{
				m_running[i].LateUpdate();
			}
		}
	}
}
