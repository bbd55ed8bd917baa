/*
 * Assigns a fixed colour to a TextMesh as a one-step action. Set can replace that colour before
 * the action runs.
 */
using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Sets a text mesh's colour in one step.
	/// </summary>
	public class TextMeshSetColor : Action
	{
		public TextMesh target;
		public Color color;

		public TextMeshSetColor(TextMesh target, Color color)
		{
			this.target = target;
			this.color = color;
		}

		public void Set(Color color)
		{
			this.color = color;
		}

		protected override ActionStatus Step()
		{
			target.color = color;
			// Returning Stopped after the single assignment ends the action in one step.
			return ActionStatus.Stopped;
		}

		public override Action GenerateInverse()
		{
			// The inverse is a copy with the same target and the same colour.
			Action action = new TextMeshSetColor(target, color);
			action.CopyAttributes(this);
			return action;
		}
	}
}
