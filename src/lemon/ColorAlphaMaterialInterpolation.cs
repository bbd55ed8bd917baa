using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Interpolates only the alpha of a material's colour; red, green and blue are read back each
	/// step so other changes to them are kept.
	/// </summary>
	public class ColorAlphaMaterialInterpolation : FloatInterpolation
	{
		public Material target;
		public bool useCurrentValueAsStart;

		public ColorAlphaMaterialInterpolation(Material target, float end, float time, Ease style)
			: base(target != null ? target.color.a : end, end, time, style)
		{
			this.target = target;
		}

		public ColorAlphaMaterialInterpolation(Material target, float start, float end, float time, Ease style)
			: base(start, end, time, style)
		{
			this.target = target;
		}

		protected override void OnStart()
		{
			if (useCurrentValueAsStart)
			{
				m_start = target.color.a;
			}
			base.OnStart();
		}

		void Apply()
		{
			Color c = target.color;
			c.a = val;
			target.color = c;
		}

		protected override void OnFinish()
		{
			base.OnFinish();
			Apply();
		}

		protected override ActionStatus Step()
		{
			ActionStatus status = base.Step();
			Apply();
			return status;
		}

		public override Action GenerateInverse()
		{
			ColorAlphaMaterialInterpolation action = new ColorAlphaMaterialInterpolation(target, m_end, m_start, GetTime(), Easings.GetOpposite(m_ease));
			action.useCurrentValueAsStart = useCurrentValueAsStart;
			action.CopyAttributes(this);
			return action;
		}
	}
}
