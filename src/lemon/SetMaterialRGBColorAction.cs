using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Sets the red, green and blue of a material's colour in one step, keeping its alpha.
	/// </summary>
	public class SetMaterialRGBColorAction : Action
	{
		public Material target;
		public Color color;

		public SetMaterialRGBColorAction(Material target, Color color)
		{
			this.target = target;
			this.color = color;
		}

		protected override ActionStatus Step()
		{
			target.color = new Color(color.r, color.g, color.b, target.color.a);
			return ActionStatus.Stopped;
		}
	}
}
