using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Copies the text of source into target in one step.
	/// </summary>
	public class CopyTextMeshText : Action
	{
		public TextMesh target;
		public TextMesh source;

		public CopyTextMeshText(TextMesh target, TextMesh source)
		{
			this.target = target;
			this.source = source;
		}

		protected override ActionStatus Step()
		{
			target.text = source.text;
			return ActionStatus.Stopped;
		}
	}
}
