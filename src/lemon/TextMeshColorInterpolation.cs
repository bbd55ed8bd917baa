/*
 * Eases a TextMesh's whole colour, alpha included, through the ColorInterpolation base. Step and
 * OnFinish assign the eased val to target.color, and GenerateInverse swaps the two ends.
 */
using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Interpolates a text mesh's colour, alpha included.
	/// </summary>
	public class TextMeshColorInterpolation : ColorInterpolation
	{
		public TextMesh target;
		public bool useCurrentValueAsStart;

		/// <summary>
		/// With a null target the start falls back to end, which gives one constant colour.
		/// </summary>
		public TextMeshColorInterpolation(TextMesh target, Color end, float time, Ease style)
			: base(target != null ? target.color : end, end, time, style)
		{
			this.target = target;
		}

		public TextMeshColorInterpolation(TextMesh target, Color start, Color end, float time, Ease style)
			: base(start, end, time, style)
		{
			this.target = target;
		}

		protected override void OnStart()
		{
			// When the flag is set, the start becomes the mesh colour at the moment the action
			// begins, replacing the constructor's start.
			if (useCurrentValueAsStart)
			{
				m_start = target.color;
			}
		}

		protected override void OnFinish()
		{
			base.OnFinish();
			target.color = val;
		}

		protected override ActionStatus Step()
		{
			ActionStatus status = base.Step();
			target.color = val;
			return status;
		}

		public override Action GenerateInverse()
		{
			TextMeshColorInterpolation action = new TextMeshColorInterpolation(target, m_end, m_start, GetTime(), Easings.GetOpposite(m_ease));
			// Copies the flag so the inverse also reads its start from the mesh.
			action.useCurrentValueAsStart = useCurrentValueAsStart;
			action.CopyAttributes(this);
			return action;
		}
	}
}
