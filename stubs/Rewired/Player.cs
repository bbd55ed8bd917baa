// Stand-in for Rewired's Player: one input user; reads its actions from the controllers assigned to it, with per-frame edges.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Rewired
{
	public class Player
	{
		public int id { get; }
		public string name { get; }
		public ControllerHelper controllers { get; }

		private class ActionState
		{
			public float value, prev, pressStart, hold, prevHold;
		}

		private readonly Dictionary<string, ActionState> m_states = new Dictionary<string, ActionState>();
		private static readonly ActionState s_unknown = new ActionState();

		internal Player(int id, string name)
		{
			this.id = id;
			this.name = name;
			controllers = new ControllerHelper();
			foreach (string action in InputMap.actions) m_states[action] = new ActionState();
		}

		// Called once per frame by ReInput before the first read of that frame.
		internal void Tick(float now)
		{
			foreach (KeyValuePair<string, ActionState> pair in m_states)
			{
				ActionState s = pair.Value;
				s.prev = s.value;
				s.prevHold = s.hold;
				s.value = controllers.ReadAction(pair.Key);
				if (s.value != 0f && s.prev == 0f) s.pressStart = now;
				s.hold = s.value != 0f ? now - s.pressStart : 0f;
			}
		}

		private ActionState State(string actionName)
		{
			// Action states are refreshed on the first read of a frame, not every frame as Rewired
			// does. After frames with no reads, prev holds the last read frame's value, and a
			// press and release inside that gap is never seen.
			ReInput.Tick();
			return actionName != null && m_states.TryGetValue(actionName, out ActionState s) ? s : s_unknown;
		}

		public bool GetButton(string actionName)
		{
			return State(actionName).value != 0f;
		}

		public bool GetButtonDown(string actionName)
		{
			ActionState s = State(actionName);
			return s.value != 0f && s.prev == 0f;
		}

		public bool GetButtonUp(string actionName)
		{
			ActionState s = State(actionName);
			return s.value == 0f && s.prev != 0f;
		}

		// True on the one frame the button's hold time reaches `time` seconds (unscaled).
		public bool GetButtonTimedPressDown(string actionName, float time)
		{
			ActionState s = State(actionName);
			return s.value != 0f && s.hold >= time && (s.prev == 0f || s.prevHold < time);
		}

		public float GetAxis(string actionName)
		{
			return State(actionName).value;
		}

		public bool GetAnyButtonDown()
		{
			ReInput.Tick();
			foreach (ActionState s in m_states.Values)
				if (s.value != 0f && s.prev == 0f) return true;
			return false;
		}

		public class ControllerHelper
		{
			internal Keyboard m_keyboard;
			private readonly List<Joystick> m_joysticks = new List<Joystick>();
			private readonly ReadOnlyCollection<Joystick> m_joysticksView;
			private static readonly ReadOnlyCollection<CustomController> s_noCustom = new List<CustomController>().AsReadOnly();

			public MapHelper maps { get; }
			public int joystickCount { get { return m_joysticks.Count; } }
			public IList<Joystick> Joysticks { get { return m_joysticksView; } }
			/// <summary>
			/// Always empty in this stub; Rewired lists the custom controllers assigned to the
			/// player.
			/// </summary>
			public IList<CustomController> CustomControllers { get { return s_noCustom; } }

			internal ControllerHelper()
			{
				m_joysticksView = m_joysticks.AsReadOnly();
				maps = new MapHelper(this);
			}

			internal void AddJoystick(Joystick joystick)
			{
				m_joysticks.Add(joystick);
			}

			internal bool RemoveJoystick(Joystick joystick)
			{
				return m_joysticks.Remove(joystick);
			}

			internal IEnumerable<Controller> All()
			{
				if (m_keyboard != null) yield return m_keyboard;
				foreach (Joystick j in m_joysticks) yield return j;
			}

			internal float ReadAction(string action)
			{
				float best = 0f;
				foreach (Controller c in All())
				{
					float v = c.ReadAction(action);
					if (Mathf.Abs(v) > Mathf.Abs(best)) best = v;
				}
				return best;
			}

			public class MapHelper
			{
				private readonly ControllerHelper m_owner;

				internal MapHelper(ControllerHelper owner)
				{
					m_owner = owner;
				}

				public void SetAllMapsEnabled(bool state)
				{
					foreach (Controller c in m_owner.All())
						foreach (string map in InputMap.allMaps) c.m_maps[map] = state;
				}

				public void SetMapsEnabled(bool state, ControllerType controllerType, string categoryName, string layoutName)
				{
					if (categoryName != InputMap.category) return;
					foreach (Controller c in m_owner.All())
						if (c.type == controllerType && c.m_maps.ContainsKey(layoutName)) c.m_maps[layoutName] = state;
				}
			}
		}
	}
}
