using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Sets only the alpha of a material's colour in one step.
	/// </summary>
	public class SetMaterialColorAlphaAction : Action
	{
		public Material target;
		public float alpha;

		public SetMaterialColorAlphaAction(Material target, float alpha)
		{
			this.target = target;
			this.alpha = alpha;
		}

		protected override ActionStatus Step()
		{
			Color c = target.color;
			c.a = alpha;
			target.color = c;
			return ActionStatus.Stopped;
		}
	}
}
