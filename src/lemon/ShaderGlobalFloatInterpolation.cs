/*
 * Interpolates a float and writes it as a global shader float by property id on every step and at
 * the finish. The inverse swaps start and end and uses the opposite ease.
 */
using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Interpolates a global shader float, given by its property id.
	/// </summary>
	public class ShaderGlobalFloatInterpolation : FloatInterpolation
	{
		public int propertyId;

		public ShaderGlobalFloatInterpolation(int propertyId, float start, float end, float time, Ease style)
			: base(start, end, time, style)
		{
			this.propertyId = propertyId;
		}

		protected override void OnFinish()
		{
			base.OnFinish();
			Shader.SetGlobalFloat(propertyId, val);
		}

		protected override ActionStatus Step()
		{
			ActionStatus status = base.Step();
			// A global value reaches every shader that reads this property and has no per-material
			// value of its own.
			Shader.SetGlobalFloat(propertyId, val);
			return status;
		}

		public override Action GenerateInverse()
		{
			Action action = new ShaderGlobalFloatInterpolation(propertyId, m_end, m_start, GetTime(), Easings.GetOpposite(m_ease));
			action.CopyAttributes(this);
			return action;
		}
	}
}
