using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Sets a text mesh's text in one step. The text is written when the step runs, so a Set made
	/// while the action waits in a list (or in OnStart) is what shows.
	/// </summary>
	public class TextMeshSetText : Action
	{
		public TextMesh target;
		public string text;

		public TextMeshSetText(TextMesh target, string text)
		{
			this.target = target;
			this.text = text;
		}

		public void Set(string text)
		{
			this.text = text;
		}

		protected override ActionStatus Step()
		{
			target.text = text;
			return ActionStatus.Stopped;
		}

		public override Action GenerateInverse()
		{
			Action action = new TextMeshSetText(target, text);
			action.CopyAttributes(this);
			return action;
		}
	}
}
