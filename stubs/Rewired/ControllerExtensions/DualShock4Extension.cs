// Stand-in for Rewired's controller extensions: a pad's light and similar hardware calls keep their last values; no device is driven.
using UnityEngine;

namespace Rewired.ControllerExtensions
{
	public abstract class ControllerExtension
	{
	}

	public class DualShock4Extension : ControllerExtension
	{
		private Color m_lightColor;

		public void SetLightColor(Color color)
		{
			m_lightColor = color;
		}
	}
}
