using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Makes a collider a trigger or a solid collider in one step.
	/// </summary>
	public class SetTriggerAction : Action
	{
		public Collider target;
		public bool isTrigger;

		public SetTriggerAction(Collider target, bool isTrigger)
		{
			this.target = target;
			this.isTrigger = isTrigger;
		}

		protected override ActionStatus Step()
		{
			target.isTrigger = isTrigger;
			return ActionStatus.Stopped;
		}

		public override Action GenerateInverse()
		{
			Action newAction = new SetTriggerAction(target, !isTrigger);
			newAction.CopyAttributes(this);
			return newAction;
		}
	}
}
