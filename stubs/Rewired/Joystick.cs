// Stand-in for Rewired's Joystick: a virtual gamepad whose buttons the host sets (SetButton by pad element name).
using System.Collections.Generic;
using Rewired.ControllerExtensions;

namespace Rewired
{
	public class Joystick : Controller
	{
		public float vibrationLeftMotor { get; set; }
		public float vibrationRightMotor { get; set; }

		private readonly Dictionary<string, float> m_elements = new Dictionary<string, float>();
		private readonly ControllerExtension m_extension;

		internal Joystick(int id, string name) : base(id, name, ControllerType.Joystick)
		{
			if (name.ToLower().Contains("dualshock 4")) m_extension = new DualShock4Extension();
		}

		// Element names as in InputMap: A B X Y LB RB Back Start Up Down Left Right, and the axes LeftStickX/Y, RightStickX/Y (-1..1).
		public void SetButton(string element, bool pressed)
		{
			m_elements[element] = pressed ? 1f : 0f;
		}

		public T GetExtension<T>() where T : ControllerExtension
		{
			return m_extension as T;
		}

		internal override List<InputMap.Binding> Bindings(string action)
		{
			return InputMap.PadBindings(action);
		}

		internal override float ReadElement(InputMap.Binding binding)
		{
			return m_elements.TryGetValue(binding.padElement, out float v) ? v : 0f;
		}
	}
}
