using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Interpolates a text mesh's font size; the size is rounded to whole points each step.
	/// </summary>
	public class TextMeshSizeInterpolation : FloatInterpolation
	{
		public TextMesh target;

		public TextMeshSizeInterpolation(TextMesh target, float start, float end, float time, Ease style)
			: base(start, end, time, style)
		{
			this.target = target;
		}

		protected override void OnFinish()
		{
			base.OnFinish();
			target.fontSize = Mathf.RoundToInt(val);
		}

		protected override ActionStatus Step()
		{
			ActionStatus status = base.Step();
			target.fontSize = Mathf.RoundToInt(val);
			return status;
		}

		public override Action GenerateInverse()
		{
			Action action = new TextMeshSizeInterpolation(target, m_end, m_start, GetTime(), Easings.GetOpposite(m_ease));
			action.CopyAttributes(this);
			return action;
		}
	}
}
