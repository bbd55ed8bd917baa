// Stand-in for Rewired's Controller: one input device with its own map instances (enabled per map name).
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public abstract class Controller
	{
		public int id { get; internal set; }
		public string name { get; internal set; }
		public ControllerType type { get; }
		public bool enabled { get; set; } = true;

		internal readonly Dictionary<string, bool> m_maps = new Dictionary<string, bool>();

		internal Controller(int id, string name, ControllerType type)
		{
			this.id = id;
			this.name = name;
			this.type = type;
			foreach (string map in InputMap.allMaps) m_maps[map] = false;
			foreach (string map in InputMap.startEnabledMaps) m_maps[map] = true;
		}

		internal bool IsMapEnabled(string map)
		{
			return m_maps.TryGetValue(map, out bool on) && on;
		}

		// The action's value from this device: the element of largest magnitude among bindings in enabled maps.
		internal float ReadAction(string action)
		{
			if (!enabled) return 0f;
			float best = 0f;
			foreach (InputMap.Binding b in Bindings(action))
			{
				if (!IsMapEnabled(b.map)) continue;
				float v = ReadElement(b) * b.sign;
				if (Mathf.Abs(v) > Mathf.Abs(best)) best = v;
			}
			return best;
		}

		internal virtual List<InputMap.Binding> Bindings(string action)
		{
			return InputMap.none;
		}

		internal virtual float ReadElement(InputMap.Binding binding)
		{
			return 0f;
		}
	}

	public class Keyboard : Controller
	{
		internal Keyboard() : base(0, "Keyboard", ControllerType.Keyboard) { }

		internal override List<InputMap.Binding> Bindings(string action)
		{
			return InputMap.KeyBindings(action);
		}

		internal override float ReadElement(InputMap.Binding binding)
		{
			return Input.GetKey(binding.key) ? 1f : 0f;
		}
	}

	// No custom controllers exist in this stand-in; players' lists of them stay empty.
	public sealed class CustomController : Controller
	{
		private CustomController() : base(0, "Custom", ControllerType.Custom) { }
	}
}
